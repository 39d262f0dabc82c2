namespace BelsaRel.BridgeApp
{
  /// <summary>
  /// Represents the API of a Bridge app, which does the work asked for by the CLI.
  /// </summary>
  public abstract class Api
  {
    /// <summary>
    /// When implemented in a derived class, sets the deciphered license key of the app's library.
    /// </summary>
    public abstract void SetLicenseKey(string licenseKey);

    /// <summary>
    /// Gets a value indicating whether the app is exiting, i.e. Exit has been called.
    /// </summary>
    public bool IsExiting { get; private set; }

    /// <summary>
    /// Gets or sets a value indicating whether a license key has been set.
    /// </summary>
    public bool IsLicensed { get; protected set; }

    /// <summary>
    /// Deciphers the license key, which Aid4Mail ciphers with the mutex name, and sets it.
    /// </summary>
    /// <param name="licenseKey">The license key, ciphered unless no mutex name was set.</param>
    /// <param name="mutexName">The mutex name used as the cipher key.</param>
    public void SetLicenseKey(string licenseKey, string mutexName)
    {
      // The mutex name is the cipher key, so the client has to send it before the license key for
      // this call to get back the key it ciphered.
      SetLicenseKey(Tools.Encryption.XorCipher(licenseKey, mutexName));
    }

    /// <summary>
    /// Stops the app.
    /// </summary>
    public virtual void Exit()
    {
      // This only raises the flag. The command loop checks it before each read, so it ends after
      // the current command has finished and answered.
      IsExiting = true;
    }
  }
}
