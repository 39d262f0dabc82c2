using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace BelsaRel.BridgeApp
{
  /// <summary>
  /// Represents a Bridge CLI object.
  /// </summary>
  public abstract class Cli
  {
    /// <summary>
    /// When implemented in a derived class, instantiates the CommandLine class within that type.
    /// </summary>
    protected abstract void CreateCommandLine();

    /// <summary>
    /// When implemented in a derived class, executes the commands under the File
    /// object.
    /// </summary>
    protected abstract void ExecuteFileCommand();

    /// <summary>
    /// When implemented in a derived class, executes the commands under the Folder
    /// object.
    /// </summary>
    protected abstract void ExecuteFolderCommand();

    /// <summary>
    /// When implemented in a derived class, executes the commands under the Item
    /// object.
    /// </summary>
    protected abstract void ExecuteItemCommand();

    /// <summary>
    /// When implemented in a derived class, takes action based on a particular option.
    /// </summary>
    protected abstract void SetOption(string optionName, string optionValue);

    /// <summary>
    /// The command-line object associated with this instance.
    /// </summary>
    protected CommandLine CommandLine { get; set; }

    /// <summary>
    /// The API used by this instance.
    /// </summary>
    protected Api Api { get; set; }

    /// <summary>
    /// Gets the log associated with this instance.
    /// The log is discarded unless logging is turned on.
    /// </summary>
    protected Tools.Log Log { get; private set; }
    
    /// <summary>
    /// Gets the ClientProcessMonitor associated with this instance.
    /// </summary>
    protected Tools.ClientProcessMonitor ClientProcessMonitor { get; private set; }

    /// <summary>
    /// Gets or sets the thread on which the command line is processed.
    /// </summary>
    private Thread ProcessingThread { get; set; }

    /// <summary>
    /// Runs this instance.
    /// </summary>
    public void Run()
    {
      // The command line and the log have to exist before the processing thread starts, because
      // ProcessCommandLine uses both at once.
      CreateCommandLine();
      CreateLog();

      // The processing thread is a background thread, so a thread blocked on reading does not by
      // itself keep the process alive.
      CreateProcessingThread();
      ProcessingThread.Start();

      CreateClientProcessMonitor();
      ClientProcessMonitor.Start();
    }

    /// <summary>
    /// Creates a new ClientProcessMonitor instance.
    /// </summary>
    private void CreateClientProcessMonitor()
    {
      ClientProcessMonitor = new Tools.ClientProcessMonitor();
      ClientProcessMonitor.ClientProcessTerminated += ClientProcessMonitor_ClientProcessTerminated;
    }

    /// <summary>
    /// Processes the command line.
    /// </summary>
    private void ProcessCommandLine()
    {
      // The loop ends only once Api.IsExiting is true, which App.Exit sets. Api must be assigned
      // by the derived class before Run is called.
      while (!Api.IsExiting)
      {
        try
        {
          CommandLine.Read();
          Log.AddEntry("C: " + CommandLine.Content);
          CommandLine.Parse();

          ExecuteCommandLine();

        }
        catch (Exception exception)
        {
          // Every failure becomes one BAD line, and the loop then reads the next line. The
          // response carries the ID only if parsing got as far as setting it, e.g. "a1 BAD Option
          // is missing".
          Respond(Response.Bad, exception.Message);

        }
      }
    }

    /// <summary>
    /// Executes the command line.
    /// </summary>
    private void ExecuteCommandLine()
    {
      if (!CommandLine.IsRead)
        throw new InvalidOperationException("The command line has not been read");

      // Blank lines and comment lines get no response at all, not even OK.
      if (CommandLine.IsBlank || CommandLine.IsComment)
        return;

      // Objects and commands are matched case-insensitively, so "APP", "App" and "app" are all the
      // same object.
      switch (CommandLine.Object.ToLower())
      {
        case "app":

          ExecuteAppCommand();
          break;

        case "file":

          ExecuteFileCommand();
          break;

        case "folder":
      
          ExecuteFolderCommand();
          break;

        case "item":
      
          ExecuteItemCommand();
          break;

        default:
          throw new ArgumentException(CommandLine.Object + " is not a valid command-line object");

      }
    }

    /// <summary>
    /// Executes a Bridge application command.
    /// </summary>
    private void ExecuteAppCommand()
    {
      switch (CommandLine.Command.ToLower())
      {
        // MutexName and SetMutex are two names for the same command.
        case "mutexname":
        case "setmutex":

          App_SetMutex();
          break;

        case "setlicense":

          App_SetLicense();
          break;

        case "setoptions":

          App_SetOptions();
          break;

        case "logclientcommunication":

          App_LogClientCommunication();
          break;

        case "exit":

          App_Exit();
          break;

        default:
          throw new ArgumentException(CommandLine.Command + " is not a valid App command");

      }
    }

    /// <summary>
    /// App object;
    /// MutexName command.
    /// </summary>
    private void App_SetMutex()
    {
      ValidateParameterCount(1);

      // The name is kept for SetLicense, which needs it to decipher the key, so this command must
      // come before SetLicense.
      ClientProcessMonitor.ClientProcess.MutexName = CommandLine.FirstParameter;
      Respond(Response.OK);
    }

    /// <summary>
    /// App object;
    /// SetLicense command.
    /// </summary>
    private void App_SetLicense()
    {
      ValidateParameterCount(1);

      // This is a handshake: the parameter gives the byte count, the bridge answers "+ READY", and
      // only then does the client send exactly that many raw bytes.
      var byteCount = Tools.Conversion.ToPositiveInteger(CommandLine.FirstParameter);
      Respond(Response.Ready);
      // Tools.Console is called directly rather than this class's ReadBytes, so the license bytes
      // get no log entry.
      var bytes = Tools.Console.ReadBytes(byteCount);
      var licenseKey = Encoding.ASCII.GetString(bytes);
      var mutexName = ClientProcessMonitor.ClientProcess.MutexName;

      Api.SetLicenseKey(licenseKey, mutexName);
      Respond(Response.OK);

    }

    /// <summary>
    /// App object;
    /// SetOptions command.
    /// </summary>
    private void App_SetOptions()
    {
      ValidateParameterCount(1);

      // The parameter is the number of option lines that follow the READY response; each line is
      // read and logged before any option is applied.
      var lineCount = Tools.Conversion.ToPositiveInteger(CommandLine.FirstParameter);
      Respond(Response.Ready);

      // process each option
      Tools.String.ProcessMultiple(ReadLines(lineCount), SetOption);

      Respond(Response.OK);

    }

    /// <summary>
    /// App object;
    /// LogClientCommunication command.
    /// </summary>
    private void App_LogClientCommunication()
    {
      ValidateParameterCount(0, 1);

      // With no parameter, logging is turned on with the log's default; with one parameter, that
      // parameter is read as the flush flag.
      if (CommandLine.ParameterCount == 0)
      {      
        // turn on logging by default
        Log.TurnOn();
      }
      else
      {
        bool isFlushable = Tools.Conversion.ToBool(CommandLine.FirstParameter);
        Log.TurnOn(isFlushable);

      }
      Respond(Response.OK);

    }

    /// <summary>
    /// Processes a Bridge option.
    /// </summary>
    /// <param name="option">The Bridge option to process.</param>
    private void SetOption(string option)
    {
      // A blank line inside a SetOptions block is an error, not something to skip.
      if (string.IsNullOrWhiteSpace(option))
        throw new ArgumentException("Option is missing");

      // Lines that begin with "?" are skipped without being parsed.
      if (option.StartsWith("?")) return;

      var optionParts = option.Split('=');

      // A value cannot contain "=": "a=b=c" splits into three parts and is rejected.
      if (optionParts.Length != 2)
        throw new ArgumentException("Option must contain exactly one equals ('=') character");

      var optionName = optionParts[0].Trim();
      var optionValue = optionParts[1].Trim();

      // remove unnecessary quotes.
      if (optionValue.StartsWith("\"") && optionValue.EndsWith("\""))
        optionValue = optionValue.Trim('"');

      // Name and value reach the derived class trimmed, with any surrounding quotes removed.
      SetOption(optionName, optionValue);

    }

    /// <summary>
    /// Creates the processing thread.
    /// </summary>
    private void CreateProcessingThread()
    {
      ThreadStart entryPoint = ProcessCommandLine;
      ProcessingThread = new Thread(entryPoint);
      ProcessingThread.IsBackground = true;
    }

    /// <summary>
    /// Creates a log.
    /// </summary>
    private void CreateLog()
    {
      Log = new Tools.Log();
      Log.Legend = "Legend:\n- Lines beginning with \"C:\" are commands received from Aid4Mail.\n- Lines beginning with \"S:\" are responses from the Bridge app.";

    }
    /// <summary>
    /// Handles the ClientProcessTerminated event of the ClientProcessMonitor instance.
    /// </summary>
    /// <param name="sender">The object that raised the event.</param>
    /// <param name="e">An EventArgs object that contains the event data.</param>
    private void ClientProcessMonitor_ClientProcessTerminated(object sender, EventArgs e)
    {
      // The client has gone, so the whole process ends with code 0, even if the processing thread
      // is blocked waiting for input.
      ClientProcessMonitor.Stop();
      Environment.Exit(0);
    }

    /// <summary>
    /// Reads one line from the command-line.
    /// </summary>
    protected string ReadLine()
    {
      // remove any whitespace padding
      string line = Console.ReadLine().Trim();
      // The logged line is the trimmed one, so the log shows exactly what the caller gets back.
      Log.AddEntry("C: " + line);
      return line;

    }

    /// <summary>
    /// Reads a specified number of lines from the command-line.
    /// </summary>
    protected List<string> ReadLines(int lineCount)
    {
      List<string> lines = new List<string>();
      for (int lineIndex = 0; lineIndex < lineCount; lineIndex++)
      {
        lines.Add(ReadLine());
      }
      return lines;

    }

    /// <summary>
    /// Reads a specified number of bytes from the command-line.
    /// </summary>
    protected byte[] ReadBytes(int byteCount)
    {
      Log.AddEntry("C: [Reading " + byteCount.ToString() + " bytes]");
      return Tools.Console.ReadBytes(byteCount);
    }

    /// <summary>
    /// Writes a blank line to the command-line.
    /// </summary>
    protected void WriteLine()
    {
      // A null string writes just a line terminator, and the log gets a bare "S: " entry.
      WriteLine(null);
    }

    /// <summary>
    /// Writes a line of text to the command-line.
    /// Overloaded.
    /// </summary>
    protected void WriteLine(string text)
    {
      Log.AddEntry("S: " + text);
      Console.WriteLine(text);
    }

    /// <summary>
    /// Writes a specified memory stream to the command-line.
    /// </summary>
    protected void WriteStream(System.IO.MemoryStream stream)
    {
      // The count is the whole length of the stream, whatever its current position.
      long byteCount = stream.Length;
      Log.AddEntry("S: [Writing " + byteCount.ToString() + " bytes]");
      Tools.Console.WriteStream(stream);
    }

    /// <summary>
    /// Respond to Aid4Mail with a standard response.
    /// Overloaded.
    /// </summary>
    protected void Respond(Response response)
    {
      Respond(response, null);
    }

    /// <summary>
    /// Respond to Aid4Mail with a standard response, with an integer.
    /// Overloaded.
    /// </summary>
    protected void Respond(Response response, int value)
    {
      Respond(response, value.ToString());
    }

    /// <summary>
    /// Respond to Aid4Mail with a standard response, with an integer.
    /// Overloaded.
    /// </summary>
    protected void Respond(Response response, long value)
    {
      Respond(response, value.ToString());
    }

    /// <summary>
    /// Respond to Aid4Mail with a standard response and a message, if there is one.
    /// </summary>
    protected void Respond(Response response, string message)
    {
      string line = "";

      // A Ready response is "+ READY", or "+ " followed by the message; it never carries the
      // command ID.
      if (response == Response.Ready)
      {
        line = "+ ";

        if (string.IsNullOrEmpty(message))
          line += "READY";
        else
          line += message;
      }
      else
      {
        // Other responses are "ID NAME message", with the enum name in upper case and missing
        // parts left out, e.g. "a1 OK" or "a1 BAD text".
        line += string.IsNullOrEmpty(CommandLine.ID) ? "" : CommandLine.ID + " ";
        line += response.ToString().ToUpper();
        line += string.IsNullOrEmpty(message) ? "" : " " + message;

      }
      // A dashed separator follows only final responses, so each exchange ends with one line of
      // dashes in the log.
      Log.AddEntry("S: " + line + (response == Response.Ready ? "" : "\n-----"));
      Console.WriteLine(line);

    }

    /// <summary>
    /// Validates the number of parameters in the command line.
    /// Overloaded.
    /// </summary>
    protected void ValidateParameterCount(int numberAllowed)
    {
      ValidateParameterCount(numberAllowed, numberAllowed);
    }

    /// <summary>
    /// Validates the number of parameters in the command line.
    /// </summary>
    protected void ValidateParameterCount(int minimumAllowed, int maximumAllowed)
    {
      int actualCount = CommandLine.ParameterCount;

      // For example, LogClientCommunication allows 0 to 1 parameters, so two parameters fail with
      // "requires 0 to 1 parameters".
      if (actualCount < minimumAllowed || actualCount > maximumAllowed)
      {
        string exceptionMessage = "The " + CommandLine.Object + " " + CommandLine.Command + " command requires ";
        if (minimumAllowed == maximumAllowed)
          exceptionMessage += "exactly " + minimumAllowed.ToString() + " parameter(s)";
        else
          exceptionMessage += minimumAllowed.ToString() + " to " + maximumAllowed.ToString() + " parameters";

        throw new ArgumentException(exceptionMessage);
      }
    }

    /// <summary>
    /// Occurs when the App.Exit command is executed.
    /// </summary>
    protected virtual void App_Exit()
    {
      ValidateParameterCount(0);
      Api.Exit();
      // OK is sent before the monitor stops, so the client still gets its answer; the loop then
      // sees IsExiting and ends.
      Respond(Response.OK);
      ClientProcessMonitor.Stop();
    }
  }
}
