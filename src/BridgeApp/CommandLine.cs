using System;

namespace BelsaRel.BridgeApp
{
  /// <summary>
  /// Provides members for representing a command object within a CLI
  /// </summary>
  public abstract class CommandLine
  {
    /// <summary>
    /// When implemented in a derived class, parses the parameters of the command line.
    /// </summary>
    protected abstract void ParseParameters(string text);
   
    /// <summary>
    /// Gets or sets the content of this instance.
    /// </summary>
    public string Content { 
      get
      {
        return _content;

      }
      private set
      {
        // A null line stays null. Every set clears the parsed tokens, so nothing from the previous
        // line survives.
        _content = value?.Trim();

        // set the flags to indicate that the command line has been changed
        IsParsed = false;
        ID = null;
        Object = null;
        Command = null;
        FirstParameter = null;
        SecondParameter = null;
      }
    }
    private string _content;

    /// <summary>
    /// Gets the ID Of the command.
    /// </summary>
    public string ID { get; private set; }

    /// <summary>
    /// Gets the Object Of the command.
    /// </summary>
    public string Object { get; private set; }

    /// <summary>
    /// Gets the Command Of this instance.
    /// </summary>
    public string Command { get; private set; }

    /// <summary>
    /// Gets the first Parameter Of this instance.
    /// </summary>
    public string FirstParameter { get; protected set; }

    /// <summary>
    /// Gets the second Parameter Of this instance.
    /// </summary>
    public string SecondParameter { get; protected set; }

    /// <summary>
    /// Gets the number Of command-line parameters.
    /// </summary>
    public int ParameterCount { 
      get
      {
        // The count follows from which parameters are non-null: SecondParameter counts only when
        // FirstParameter is also set.
        if (FirstParameter == null) return 0;
        if (SecondParameter == null) return 1;
        return 2;

      }
    }
 
    /// <summary>
    /// Gets a value indicating whether Bridge is currently reading the command line,
    /// i.e. the most common case when Bridge is waiting for input.
    /// </summary>
    public bool IsReading { get; private set; }

    /// <summary>
    /// Gets a value indicating whether the command line has been read.
    /// </summary>
    public bool IsRead { get; private set; }

    /// <summary>
    /// Gets a value indicating whether Bridge has parsed the command line,
    /// i.e. separated it into its constituent parts.
    /// </summary>
    public bool IsParsed { get; private set; }

    /// <summary>
    /// Gets a value indicating whether the command line is blank.
    /// </summary>
    public bool IsBlank
    {
      get
      {
        return string.IsNullOrWhiteSpace(Content);

      }
    }

    /// <summary>
    /// Gets a value indicating whether the command line is a comment.
    /// </summary>
    public bool IsComment
    {
      get
      {
        return Content?.StartsWith("//") ?? false;

      }
    }

    /// <summary>
    /// Gets a value indicating whether mandatory tokens have been set.
    /// </summary>
    private bool MandatoryTokensSet
    {
      get
      {
        return Command != null;

      }
    }

    /// <summary>
    /// Reads the command line from Aid4Mail.
    /// </summary>
    public void Read()
    {
      // Clearing Content first drops the previous line's tokens before the blocking read begins.
      Content = null;
      IsRead = false;
      IsReading = true; 
      // Console.ReadLine returns null at the end of input; IsBlank is then true.
      Content = System.Console.ReadLine();
      IsReading = false;
      IsRead = true;

    }
    /// <summary>
    /// Parses this instance.
    /// If the command line is invalid, e.g. has unexpected items, then an ArgumentException is thrown.
    /// </summary>
    public void Parse()
    {
      // Blank and comment lines return here and leave IsParsed false.
      if (IsBlank || IsComment)
        return;

      IsParsed = false;


      // initialise the text-processing variables
      int wordStart = -1;

      // The scan stops once ParseParameters has set a parameter, so later words are not treated as
      // tokens.
      for (int characterIndex = 0; characterIndex < Content.Length && ParameterCount == 0; characterIndex++)
      {
        bool isWhiteSpace = char.IsWhiteSpace(Content[characterIndex]);
        bool isEndOfString = characterIndex == Content.Length - 1;

        if ((isWhiteSpace || isEndOfString) && wordStart >= 0)
        {
          // whitespace or end of string: just met a word
          int charsInWord = isEndOfString ? characterIndex - wordStart + 1 : characterIndex - wordStart;
          string word = Content.Substring(wordStart, charsInWord);

          // populate the next mandatory token
          SetMandatoryToken(word);

          // we're at the end of the current word
          wordStart = -1;

        }
        else if (!isWhiteSpace && wordStart < 0)
        {
          // the word has just started
          wordStart = characterIndex;

          // The first word after the Command starts the rest of the line, which goes whole to
          // ParseParameters, e.g. "a1 App SetMutex Name" passes "Name".
          if (MandatoryTokensSet)
          {
            // parse the command and its parameters if we're done with the mandatory token
            var parameters = Content.Substring(wordStart);
            ParseParameters(parameters);
          }
        }
      }
      // IsParsed becomes true even when the check below throws, for example for "a1 App".
      IsParsed = true;

      if (!MandatoryTokensSet)
        throw new ArgumentException("Command lines must have an ID, Object and Command");

    }

    /// <summary>
    /// Populates the next mandatory token of this instance.
    /// </summary>
    private void SetMandatoryToken(string token)
    {
      if (string.IsNullOrWhiteSpace(token))
        throw new ArgumentException("The specified token has no value");

      // Tokens fill in a fixed order: ID, then Object, then Command.
      if (ID == null)
      {
        ID = token;
        return;
      }

      if (Object == null)
      {
        Object = token;
        return;
      }

      if (Command == null)
      {
        Command = token;
        return;
      }

      throw new InvalidOperationException("Mandatory tokens have already been set");

    }

  }
}
