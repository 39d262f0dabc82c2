/*
 * Tests the PBridge program by starting it as a child process and talking to it over its standard
 * input and output, then opening the PDFs it writes with PdfPig to check text, page size,
 * metadata, links and embedded files. Command lines have the form "id Object Command parameters",
 * and the answers are "id OK" or "id BAD message". A command that takes data lines first answers
 * "+ READY", then answers once after its last line. xUnit builds a new BridgeTests for each test,
 * so each test gets its own temp folder, its own fixture files and its own bridge process, and
 * Dispose tears all three down again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Annotations;
using UglyToad.PdfPig.Tokens;
using Xunit;

namespace BelsaRel.PBridge.Tests
{
    /// <summary>
    /// Drives the built PBridge as its client does: one command a line on its input, one answer a line on its output
    /// </summary>
    public sealed class Bridge : IDisposable
    {
        private readonly Process _process;

        public Bridge(string tempFolder)
        {
            // Runs PBridge.dll from the test output folder through the dotnet host. Only input and
            // output are redirected, so the bridge's error stream is not captured.
            ProcessStartInfo startInfo = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "PBridge.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            // On Unix, Path.GetTempPath reads TMPDIR, so pointing it at the test folder lets a
            // test find the log and have it deleted with the folder.
            startInfo.Environment["TMPDIR"] = tempFolder;     // The log goes to the temp folder
            _process = Process.Start(startInfo);
        }

        /// <summary>
        /// Write one line and read the answer
        /// </summary>
        public string Send(string line)
        {
            _process.StandardInput.WriteLine(line);
            // The redirected input is buffered. Without the flush the bridge may never see the
            // line, and ReadLine would block.
            _process.StandardInput.Flush();
            // Reads exactly one answer line. If the bridge has exited, this gives null, and the
            // test's assertion fails instead of hanging.
            return _process.StandardOutput.ReadLine();
        }

        /// <summary>
        /// Write a command that takes data lines, then the lines; the answers are "+ READY" and the last one
        /// </summary>
        public string Send(string command, params string[] lines)
        {
            Assert.Equal("+ READY", Send(command));
            // The bridge answers only after the last data line, so the earlier lines are written
            // without reading anything. At least one line is needed, because Last throws on an
            // empty array.
            foreach (string line in lines.SkipLast(1))
                _process.StandardInput.WriteLine(line);
            return Send(lines.Last());
        }

        public bool HasExited(int milliseconds) => _process.WaitForExit(milliseconds);

        public void Dispose()
        {
            // A failed assertion can leave the bridge running, so it is killed here before the
            // process handle is released.
            if (!_process.HasExited)
                _process.Kill();
            _process.Dispose();
        }
    }

    public class BridgeTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets a uniquely named folder under the system temp path.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory("pbridge").FullName;
        private readonly Bridge _bridge;

        public BridgeTests()
        {
            _bridge = new Bridge(_folder);
            // The title, style and script carry text that the Convert test expects to be left out;
            // only the heading and paragraph text should reach the PDF.
            System.IO.File.WriteAllText(In("mail.html"), "<html><head><title>Not shown</title><style>p{}</style></head><body>" +
                "<h1>Greetings &amp; news</h1><p>First paragraph</p><script>var hidden;</script></body></html>");
            System.IO.File.WriteAllText(In("note.txt"), "attached note");
        }

        public void Dispose()
        {
            _bridge.Dispose();
            Directory.Delete(_folder, true);
        }

        private string In(string name) => Path.Combine(_folder, name);

        private void Exit()
        {
            // The id 99 is arbitrary. The bridge must both answer OK and end within ten seconds,
            // so a bridge that answers but keeps running fails.
            Assert.Equal("99 OK", _bridge.Send("99 App Exit"));
            Assert.True(_bridge.HasExited(10000));
        }

        private static string TextOf(string pdfPath, string password = null)
        {
            using PdfDocument pdf = PdfDocument.Open(pdfPath, new ParsingOptions { Password = password });
            // Pages are joined with newlines and words with spaces. An expected value such as
            // "First\nSecond\n…" therefore also asserts the page count.
            return string.Join("\n", pdf.GetPages().Select(page => string.Join(" ", page.GetWords())));
        }

        [Fact]
        public void SetOptions_ShowInTheWrittenPdf()
        {
            // The count 9 matches the nine data lines. The quotes around the author are expected
            // to be stripped, and the "?comment" line is expected to be skipped without turning
            // the answer into BAD.
            Assert.Equal("1 OK", _bridge.Send("1 App SetOptions 9", "pdftitle=Monthly mail", "pdfauthor=\"Ann Lee\"",
                "papersize=letter", "pageorientation=Landscape", "headertextleft=Top left", "footertextright=Bottom right",
                "passwordowner=owner", "passworduser=user", "?comment=skipped"));
            Assert.Equal("2 OK", _bridge.Send("2 File Create " + In("out.pdf")));
            Assert.Equal("3 OK", _bridge.Send("3 Item Heading Body"));
            Exit();

            // Setting both passwords encrypts the file, so opening it without the user password
            // must fail.
            Assert.ThrowsAny<Exception>(() => PdfDocument.Open(In("out.pdf")));
            using PdfDocument pdf = PdfDocument.Open(In("out.pdf"), new ParsingOptions { Password = "user" });
            Assert.Equal("Monthly mail", pdf.Information.Title);
            Assert.Equal("Ann Lee", pdf.Information.Author);
            // Letter is 612 by 792 points in portrait, so landscape swaps it to 792 by 612.
            Assert.Equal((792, 612), (pdf.GetPage(1).Width, pdf.GetPage(1).Height));
            Assert.Equal("Top left Body Bottom right", string.Join(" ", pdf.GetPage(1).GetWords()));
        }

        [Fact]
        public void SetOptions_TriesEveryLineAndNamesEachFailure()
        {
            // The expected message names the papersize, colour and missing-equals lines but not
            // fontsize or compression. So all five lines are checked, and only the failing ones
            // are reported.
            string answer = _bridge.Send("1 App SetOptions 5", "papersize=Huge", "colour=red", "fontsize=12", "margins", "compression=maximum");

            Assert.StartsWith("1 BAD ", answer);
            Assert.Contains("\"Huge\" is not a valid value for papersize", answer);
            Assert.Contains("\"colour\" is not a valid option", answer);
            Assert.Contains("exactly one equals", answer);
            Assert.DoesNotContain("fontsize", answer);
            Assert.DoesNotContain("compression", answer);
            Exit();
        }

        [Fact]
        public void SetLicense_ReadsTheKeyBytes()
        {
            // The parameter 6 is the length of the key on the next line, "KEY123".
            Assert.Equal("+ READY", _bridge.Send("1 App SetLicense 6"));
            Assert.Equal("1 OK", _bridge.Send("KEY123"));
            Exit();
        }

        [Fact]
        public void SetLicense_KeyIsDecipheredWithTheMutexName()
        {
            Api api = new Api();
            // A key ciphered with the mutex name is expected back in plain form when that same
            // name is passed. With a null name, the key is kept exactly as given.
            api.SetLicenseKey(Tools.Encryption.XorCipher("EVO-KEY-42", "A4M-mutex"), "A4M-mutex");
            Assert.Equal("EVO-KEY-42", api.DocumentSettings.LicenseKey);
            Assert.True(api.IsLicensed);

            api.SetLicenseKey("PLAIN", null);
            Assert.Equal("PLAIN", api.DocumentSettings.LicenseKey);
        }

        [Fact]
        public void SetMutex_ExitsWhenTheClientsMutexIsGone()
        {
            string name = "PBridgeTest" + Guid.NewGuid().ToString("N");
            // The test holds the named mutex while the bridge starts watching it. The one-second
            // check shows the bridge stays up while the mutex exists; disposing it should make the
            // bridge exit on its own.
            using (Mutex mutex = new Mutex(true, name))
            {
                Assert.Equal("1 OK", _bridge.Send("1 App SetMutex " + name));
                Assert.False(_bridge.HasExited(1000));
            }
            Assert.True(_bridge.HasExited(10000));
        }

        [Fact]
        public void LogClientCommunication_WritesTheConversation()
        {
            // The log is expected to pair each client line, prefixed "C: ", with the bridge's
            // answer, prefixed "S: ". The exit exchange is logged too, so the log is written
            // before the process ends.
            Assert.Equal("1 OK", _bridge.Send("1 App LogClientCommunication yes"));
            Assert.Equal("2 BAD Foo is not a valid App command", _bridge.Send("2 App Foo"));
            Exit();

            string log = System.IO.File.ReadAllText(Directory.GetFiles(_folder, "PBridgeLog-*.txt").Single());
            Assert.Contains("C: 2 App Foo\nS: 2 BAD Foo is not a valid App command", log);
            Assert.Contains("C: 99 App Exit\nS: 99 OK", log);
        }

        [Fact]
        public void Exit_SavesTheOpenDocument()
        {
            // No File Save is sent, so the text can only reach the file if Exit saves the open
            // document.
            Assert.Equal("1 OK", _bridge.Send("1 File Create " + In("out.pdf")));
            Assert.Equal("2 OK", _bridge.Send("2 Item Heading Saved"));
            Exit();

            Assert.Equal("Saved", TextOf(In("out.pdf")));
        }

        [Fact]
        public void Convert_WritesTheHtmlTextToANewPdf()
        {
            Assert.Equal("1 OK", _bridge.Send("1 File Convert " + In("mail.html") + " " + In("out.pdf")));
            Exit();

            Assert.Equal("Greetings & news First paragraph", TextOf(In("out.pdf")));
        }

        [Fact]
        public void CreateHeadingAddSave_WriteTheDocument_AndAnExistingFileIsRefused()
        {
            // The space in the folder name needs the quotes to keep the path as one token, and the
            // folder does not exist yet. The expected text puts the added HTML on its own second
            // page.
            string path = In("new folder/out.pdf");
            Assert.Equal("1 OK", _bridge.Send("1 File Create \"" + path + "\""));
            Assert.Equal("2 OK", _bridge.Send("2 Item Heading \"Main title\" \"Sub title\""));
            Assert.Equal("3 OK", _bridge.Send("3 Item Add " + In("mail.html")));
            Assert.Equal("4 OK", _bridge.Send("4 File Save"));
            Assert.Equal("Main title Sub title\nGreetings & news First paragraph", TextOf(path));

            Assert.Equal("5 OK", _bridge.Send("5 File Close"));
            // Closing leaves the saved file in place, and Create refuses to overwrite it.
            Assert.Equal("6 BAD File already exists: " + path, _bridge.Send("6 File Create \"" + path + "\""));
            Exit();
        }

        [Fact]
        public void Open_AddsToNewPagesAndSavesAsNew()
        {
            Assert.Equal("1 OK", _bridge.Send("1 File Create " + In("a.pdf")));
            Assert.Equal("2 OK", _bridge.Send("2 Item Heading First"));
            Assert.Equal("3 OK", _bridge.Send("3 File Close"));
            // The original bytes are kept to prove that Open followed by Close leaves the source
            // untouched. The result is written beside it, with "-NEW" added to the name.
            byte[] original = System.IO.File.ReadAllBytes(In("a.pdf"));

            Assert.Equal("4 OK", _bridge.Send("4 File Open " + In("a.pdf")));
            Assert.Equal("5 OK", _bridge.Send("5 Item Heading Second"));
            Assert.Equal("6 OK", _bridge.Send("6 Item Add " + In("mail.html")));
            // The embedded file's name shows up as a word on the last page, after the HTML text.
            Assert.Equal("7 OK", _bridge.Send("7 Item EmbedAttachments 1", In("note.txt")));
            Assert.Equal("8 OK", _bridge.Send("8 File Close"));
            Assert.StartsWith("9 BAD File doesn't exist", _bridge.Send("9 File Open " + In("missing.pdf")));
            Exit();

            Assert.Equal(original, System.IO.File.ReadAllBytes(In("a.pdf")));
            Assert.Equal("First\nSecond\nGreetings & news First paragraph note.txt", TextOf(In("a-NEW.pdf")));
        }

        [Fact]
        public void LinkAttachments_LinksEachPath()
        {
            Assert.Equal("1 OK", _bridge.Send("1 File Create " + In("out.pdf")));
            Assert.Equal("2 OK", _bridge.Send("2 Item LinkAttachments 2", In("note.txt"), In("mail.html")));
            Exit();

            using PdfDocument pdf = PdfDocument.Open(In("out.pdf"));
            // Reads each link's action (A), then its file specification (F), then that
            // specification's file string (F). The paths must come back in the order they were
            // sent.
            IEnumerable<string> linked = pdf.GetPage(1).GetAnnotations().Where(annotation => annotation.Type == AnnotationType.Link)
                .Select(annotation => ((StringToken)((DictionaryToken)((DictionaryToken)annotation.AnnotationDictionary.Data["A"]).Data["F"]).Data["F"]).Data);
            Assert.Equal(new[] { In("note.txt"), In("mail.html") }, linked);
        }

        [Fact]
        public void EmbedAttachments_EmbedsEachFile_AndRefusesMissingFilesAndPdfA()
        {
            Assert.Equal("1 OK", _bridge.Send("1 File Create " + In("out.pdf")));
            Assert.Equal("2 OK", _bridge.Send("2 Item EmbedAttachments 1", In("note.txt")));
            // A missing file makes the command BAD. The later Single check shows that this failure
            // added no annotation, while the earlier attachment stays.
            Assert.StartsWith("3 BAD One or more files failed to be embedded", _bridge.Send("3 Item EmbedAttachments 1", In("missing.txt")));
            Assert.Equal("4 OK", _bridge.Send("4 File Close"));

            // The PDF/A standard, set after the first document is closed, applies to the next
            // document created.
            Assert.Equal("5 OK", _bridge.Send("5 App SetOptions 1", "filestandard=PDF/A"));
            Assert.Equal("6 OK", _bridge.Send("6 File Create " + In("a.pdf")));
            Assert.Equal("7 BAD One or more files failed to be embedded or linked to: Operation not valid for a PDF/A document",
                _bridge.Send("7 Item EmbedAttachments 1", In("note.txt")));
            Exit();

            using PdfDocument pdf = PdfDocument.Open(In("out.pdf"));
            Annotation attachment = pdf.GetPage(1).GetAnnotations().Single(annotation => annotation.Type == AnnotationType.FileAttachment);
            DictionaryToken fileSpecification = (DictionaryToken)attachment.AnnotationDictionary.Data["FS"];
            Assert.Equal("note.txt", ((StringToken)fileSpecification.Data["F"]).Data);
            // The file specification's EF entry holds an indirect reference to the embedded
            // stream. The stream is looked up and its bytes are compared with the fixture text.
            IndirectReferenceToken file = (IndirectReferenceToken)((DictionaryToken)fileSpecification.Data["EF"]).Data["F"];
            StreamToken stream = (StreamToken)pdf.Structure.GetObject(file.Data).Data;
            Assert.Equal("attached note", System.Text.Encoding.ASCII.GetString(stream.Data.Span));
        }

        [Fact]
        public void RenderAttachments_AddsHtmlFiles_AndAnswersThatWordIsNotSupported()
        {
            // The Word file is refused, but the command goes on to the HTML file. Its text appears
            // in the PDF even though the answer is BAD.
            System.IO.File.WriteAllText(In("letter.docx"), "");
            Assert.Equal("1 OK", _bridge.Send("1 File Create " + In("out.pdf")));
            Assert.Equal("2 BAD One or more files failed to be added: Adding Word files to the PDF document is not yet supported",
                _bridge.Send("2 Item RenderAttachments 2", In("letter.docx"), In("mail.html")));
            Exit();

            Assert.Equal("Greetings & news First paragraph", TextOf(In("out.pdf")));
        }

        [Fact]
        public void Errors_AreAnsweredBad_AndTheProgramGoesOn()
        {
            // Each malformed or invalid line is answered BAD under its own id, and the bridge
            // keeps reading. The closing Exit shows it is still running after all of them.
            Assert.Equal("1 BAD Command lines must have an ID, Object and Command", _bridge.Send("1 App"));
            Assert.Equal("2 BAD Mail is not a valid command-line object", _bridge.Send("2 Mail Send"));
            Assert.Equal("3 BAD Folder is not a valid command-line object", _bridge.Send("3 Folder Open x"));
            Assert.Equal("4 BAD Print is not a valid File command", _bridge.Send("4 File Print"));
            Assert.Equal("5 BAD The Item Heading command requires 1 to 2 parameters", _bridge.Send("5 Item Heading"));
            Assert.Equal("6 BAD PBridge command lines cannot have more than 2 parameters", _bridge.Send("6 Item Heading a b c"));
            // Item commands need a document open, so the bridge refuses this one before any File
            // Create.
            Assert.Equal("7 BAD There is no PDF document open", _bridge.Send("7 Item Heading Early"));
            Assert.Equal("8 BAD File doesn't exist: " + In("none.html"), _bridge.Send("8 Item Add " + In("none.html")));
            // A count must be at least 1, so 0 is refused before any data lines are read.
            Assert.Equal("9 BAD 0 is not a positive integer", _bridge.Send("9 Item LinkAttachments 0"));
            Exit();
        }

        [Fact]
        public void Tokenize_SplitsOnWhiteSpace_KeepingQuotedSpaces()
        {
            // Spaces and tabs separate tokens. Quotes are removed but keep their inner spaces, and
            // an empty pair of quotes yields an empty token. A line of only whitespace yields no
            // tokens.
            Assert.Equal(new[] { "a", "b c", "", "d" }, Tools.String.Tokenize("  a \"b c\"  \"\"\td "));
            Assert.Empty(Tools.String.Tokenize("   "));
        }
    }
}
