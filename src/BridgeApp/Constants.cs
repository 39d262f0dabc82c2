namespace BelsaRel.BridgeApp
{
  /// <summary>
  /// Represents a response that a CLI will use to respond to Aid4Mail.
  /// </summary>
  public enum Response
  {
    /// <summary>
    /// A negative response.
    /// </summary>
    No,

    /// <summary>
    /// The command completed successfully.
    /// </summary>
    OK,

    /// <summary>
    /// Ready to receive data.
    /// </summary>
    Ready,

    /// <summary>
    /// The command failed.
    /// </summary>
    Bad
  }
}
