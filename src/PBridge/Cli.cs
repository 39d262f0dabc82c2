/*
 * Maps PBridge command lines and options onto the Api object that the constructor creates. File
 * commands (convert, create, open, save, close) and item commands (add, heading and the three
 * attachment commands) each check their parameter count, call one Api method, and then respond OK.
 * If the Api throws, the exception leaves before OK is sent. Options write into the Api's
 * DocumentSettings and PageSettings, which the Api reads when it creates a document or adds a
 * page. The attachment commands use a two-step exchange: a line count, a Ready response, that many
 * lines of file paths, and then OK.
 */
using BelsaRel.BridgeApp;
using BelsaRel.Tools;
using System;
using System.Collections.Generic;

namespace BelsaRel.PBridge
{
    public class Cli : BridgeApp.Cli
    {
        #region Constructor

        /// <summary>
        /// Initialise the command-line provider for this app
        /// </summary>
        public Cli()
        {
            // Api is the base-class property; every handler below casts it back to this
            // namespace's Api with "as", so it must hold this type or those casts give null.
            Api = new Api();
        }

        #endregion Constructor


        #region Commands

        /// <summary>
        /// Execute a file-level command
        /// </summary>
        protected override void ExecuteFileCommand()
        {
            // Lowercasing makes command matching case-insensitive, so "Create" and "CREATE" both
            // reach File_Create.
            switch (CommandLine.Command.ToLower())
            {
                case "convert":
                    File_Convert();
                    break;

                case "create":
                    File_Create();
                    break;

                case "open":
                    File_Open();
                    break;

                case "save":
                    File_Save();
                    break;

                case "close":
                    File_Close();
                    break;

                default:
                    // The error message uses the command as typed, not the lowercased form.
                    throw new ArgumentException(CommandLine.Command + " is not a valid File command");
            }
        }

        /// <summary>
        /// Execute a folder-level command
        /// </summary>
        protected override void ExecuteFolderCommand()
        {
            // No folder command exists in PBridge, so any folder-level command line ends here.
            throw new ArgumentException("Folder is not a valid command-line object");
        }

        /// <summary>
        /// Execute a file content-level command
        /// </summary>
        protected override void ExecuteItemCommand()
        {
            // Item commands act on the document left open by an earlier create or open command;
            // the Api throws InvalidOperationException if none is open.
            switch (CommandLine.Command.ToLower())
            {
                case "add":
                    Item_Add();
                    break;

                case "heading":
                    Item_Heading();
                    break;

                case "linkattachments":
                    Item_LinkAttachments();
                    break;

                case "embedattachments":
                    Item_EmbedAttachments();
                    break;

                case "renderattachments":
                    Item_RenderAttachments();
                    break;

                default:
                    throw new ArgumentException(CommandLine.Command + " is not a valid Item command");
            }
        }

        /// <summary>
        /// Set the specified command-line option (save the value if valid)
        /// </summary>
        protected override void SetOption(string optionName, string optionValue)
        {
            // The option name is lowercased once so that it matches the case labels; error
            // messages show this lowercased name.
            optionName = optionName.ToLower();
            // The exception filter below reads this flag. The unknown-name ArgumentException
            // leaves unwrapped, while a failed conversion for a known name is rewrapped as an
            // invalid-value error.
            bool isValidName = true;     // For error reporting in the catch block below

            try
            {
                Api api = Api as Api;   // Use explicit Api type to simplify code

                switch (optionName)
                {
                    // File options
                    case "filestandard":
                        // Slashes are stripped before conversion, so "PDF/A" arrives as "PDFA".
                        optionValue = optionValue.Replace("/", "");
                        api.DocumentSettings.FileStandard = Pdf.Conversion.ToFileStandard(optionValue);
                        break;

                    case "compression":
                        api.DocumentSettings.Compression = Pdf.Conversion.ToCompression(optionValue);
                        break;

                    case "displaymode":
                        // Spaces are stripped before conversion, so a value written as separate
                        // words is matched as one word.
                        optionValue = optionValue.Replace(" ", "");
                        api.DocumentSettings.DisplayMode = Pdf.Conversion.ToDisplayMode(optionValue);
                        break;

                    case "pdfauthor":
                        api.DocumentSettings.Metadata.Author = optionValue;
                        break;

                    case "pdfkeywords":
                        api.DocumentSettings.Metadata.Keywords = optionValue;
                        break;

                    case "pdfsubject":
                        api.DocumentSettings.Metadata.Subject = optionValue;
                        break;

                    case "pdftitle":
                        api.DocumentSettings.Metadata.Title = optionValue;
                        break;

                    case "encrypt":
                        break;

                    case "passwordowner":
                        // The owner password is stored in Permissions.Password, and the user
                        // password below is stored in DocumentOpenPassword.
                        api.DocumentSettings.Permissions.Password = optionValue;
                        break;

                    case "passworduser":
                        api.DocumentSettings.Permissions.DocumentOpenPassword = optionValue;
                        break;

                    case "allowprinting":
                        api.DocumentSettings.Permissions.CanPrint = Tools.Conversion.ToBool(optionValue);
                        break;

                    case "allowcopying":
                        api.DocumentSettings.Permissions.CanCopy = Tools.Conversion.ToBool(optionValue);
                        break;

                    case "allowediting":
                        api.DocumentSettings.Permissions.CanEdit = Tools.Conversion.ToBool(optionValue);
                        break;

                    case "allowembeddedattachments":
                        break;

                    // PAGE OPTIONS
                    case "papersize":
                        // Page options only change PageSettings; the Api applies them when it
                        // creates a page, so they affect pages added after this call.
                        api.PageSettings.PaperSize = Pdf.Conversion.ToPaperSize(optionValue);
                        break;

                    case "pageorientation":
                        api.PageSettings.Orientation = Pdf.Conversion.ToPageOrientation(optionValue);
                        break;

                    case "margins":
                        api.PageSettings.PredeterminedMargins = Pdf.Conversion.ToPredeterminedMargins(optionValue);
                        break;

                    case "fontname":
                        api.PageSettings.FontName = optionValue;
                        break;

                    case "fontsize":
                        // int.Parse throws on input such as "12pt", and the catch turns this into:
                        // "12pt" is not a valid value for fontsize.
                        api.PageSettings.FontSize = int.Parse(optionValue);
                        break;

                    case "allowembeddedfonts":
                        api.PageSettings.FontsEmbedded = Tools.Conversion.ToBool(optionValue);
                        break;

                    case "allowremotecontent":
                        api.PageSettings.RemoteContentIncluded = Tools.Conversion.ToBool(optionValue);
                        break;

                    case "showheader":
                        break;

                    case "headertextleft":
                        api.PageSettings.Header.LeftText = optionValue;
                        break;

                    case "headertextright":
                        api.PageSettings.Header.RightText = optionValue;
                        break;

                    case "showfooter":
                        break;

                    case "footertextleft":
                        api.PageSettings.Footer.LeftText = optionValue;
                        break;

                    case "footertextright":
                        api.PageSettings.Footer.RightText = optionValue;
                        break;

                    default:
                        // The flag is cleared before the throw so that the filter lets this
                        // exception pass through unchanged.
                        isValidName = false;
                        throw new ArgumentException("\"" + optionName + "\" is not a valid option");
                }
            }
            catch (Exception ex) when (isValidName)
            {
                // The original exception is kept as the inner exception, so the conversion's own
                // reason is not lost.
                throw new ArgumentException("\"" + optionValue + "\" is not a valid value for " + optionName, ex);
            }
        }

        #endregion Commands


        #region Protected methods

        /// <summary>
        /// Create application-specific command line
        /// </summary>
        protected override void CreateCommandLine()
        {
            // This CommandLine's parser rejects more than two tokens, which is why handlers only
            // ever read FirstParameter and SecondParameter.
            CommandLine = new CommandLine();
        }
        #endregion Protected methods


        #region File commands

        /// <summary>
        /// Convert the specified HTML file to a PDF
        /// </summary>
        private void File_Convert()
        {
            // Convert runs create, add and save in one step. Because CreatePdfDocument closes any
            // open document first, a document left open by earlier commands is saved if needed and
            // closed, and no document is open afterwards.
            ValidateParameterCount(2);

            // Convert the HTML file to PDF
            string htmlFilePath = CommandLine.FirstParameter;
            string pdfFilePath = CommandLine.SecondParameter;
            (Api as Api).ConvertHtmlToPdf(htmlFilePath, pdfFilePath);

            // This line is only reached when conversion, saving and closing all succeeded.
            Respond(Response.OK);
        }

        /// <summary>
        /// Create a new PDF document using the specified file path
        /// </summary>
        private void File_Create()
        {
            // Create fails if the target file already exists; any document already open is saved
            // if unsaved and then closed before the new one starts.
            ValidateParameterCount(1);
            string filePath = CommandLine.FirstParameter;
            (Api as Api).CreatePdfDocument(filePath);
            Respond(Response.OK);
        }

        /// <summary>
        /// Open an existing PDF document
        /// </summary>
        private void File_Open()
        {
            // Edits are saved beside the source with "-NEW" added, so "a.pdf" is saved as
            // "a-NEW.pdf"; opening fails if that file already exists.
            ValidateParameterCount(1);
            string filePath = CommandLine.FirstParameter;
            (Api as Api).OpenPdfDocument(filePath);
            Respond(Response.OK);
        }

        /// <summary>
        /// Save the open PDF document
        /// </summary>
        private void File_Save()
        {
            // Save writes to the path chosen by create or open, and creates its folder if that
            // folder is missing.
            ValidateParameterCount(0);
            (Api as Api).SaveDocument();
            Respond(Response.OK);
        }

        /// <summary>
        /// Close the open PDF document
        /// </summary>
        private void File_Close()
        {
            // Close saves first when there is unsaved content, and then clears the document and
            // page state.
            ValidateParameterCount(0);
            (Api as Api).CloseDocument();
            Respond(Response.OK);
        }

        #endregion File commands


        #region Item commands

        /// <summary>
        /// Add an HTML file to the open PDF document
        /// </summary>
        private void Item_Add()
        {
            // Only HTML is added here: this calls AddFromHtmlFile directly, not the
            // extension-based AddFromFile that renderattachments uses.
            ValidateParameterCount(1);
            string filePath = CommandLine.FirstParameter;
            (Api as Api).AddFromHtmlFile(filePath);
            Respond(Response.OK);
        }

        /// <summary>
        /// Add a text heading to the open PDF document
        /// </summary>
        private void Item_Heading()
        {
            // The first parameter is the heading and the optional second is a subheading; if both
            // are empty, nothing is added and no space is reserved.
            ValidateParameterCount(1, 2);
            string text = CommandLine.FirstParameter;

            // Check if there is a second parameter (subheading)
            if (CommandLine.ParameterCount == 1)
                (Api as Api).AddTextHeading(text);
            else
            {
                // The subheading is drawn in gray below the heading, with a small gap between
                // them.
                string subtext = CommandLine.SecondParameter;
                (Api as Api).AddTextHeading(text, subtext);
            }

            Respond(Response.OK);
        }

        /// <summary>
        /// Add links to a list of provided file paths
        /// </summary>
        private void Item_LinkAttachments()
        {
            // The single parameter is the number of file-path lines the client will send next.
            ValidateParameterCount(1);
            int lineCount = Conversion.ToPositiveInteger(CommandLine.FirstParameter);
            // Ready tells the client to start sending the lines; reading only begins after this
            // response.
            Respond(Response.Ready);

            // Read and add the attachments
            List<string> lines = ReadLines(lineCount);
            (Api as Api).AddExternalFileLinks(lines);

            // Send final response upon success
            Respond(Response.OK);
        }

        /// <summary>
        /// Embed the provided file attachments into the PDF document
        /// </summary>
        private void Item_EmbedAttachments()
        {
            // Embedding is refused per file when the document standard is PDF/A, so every line
            // fails and all the messages are joined in one exception.
            ValidateParameterCount(1);
            int lineCount = Conversion.ToPositiveInteger(CommandLine.FirstParameter);
            // The same Ready-then-lines exchange as linkattachments.
            Respond(Response.Ready);

            // Read and add the attachments
            List<string> lines = ReadLines(lineCount);
            (Api as Api).AddEmbeddedFileLinks(lines);

            // Send final response upon success
            Respond(Response.OK);
        }
        
        /// <summary>
        /// Add the content of the specified files to the PDF
        /// </summary>
        private void Item_RenderAttachments()
        {
            // Each line is sent by its extension through AddFromFile. Failures are collected and
            // reported together after every line has been tried, so the files that worked are
            // still in the document.
            ValidateParameterCount(1);
            int lineCount = Conversion.ToPositiveInteger(CommandLine.FirstParameter);
            // The same Ready-then-lines exchange as the other attachment commands.
            Respond(Response.Ready);

            // Read and add the attachments
            List<string> lines = ReadLines(lineCount);
            (Api as Api).AddFromFiles(lines);

            // Send final response upon success
            Respond(Response.OK);
        }

        #endregion Item commands
    }
}
