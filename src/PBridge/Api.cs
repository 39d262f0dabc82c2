using EvoPdf;
using BelsaRel.BridgeApp;
using BelsaRel.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace BelsaRel.PBridge
{
    /// <summary>
    /// Provides support for the PBridge API
    /// </summary>
    public class Api : BridgeApp.Api
    {
        #region Constructor

        public Api()
        {
            DocumentSettings = new Pdf.DocumentSettings();
            PageSettings = new Pdf.PageSettings();

        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Evo PDF document
        /// </summary>
        public Document Document { get; private set; }

        /// <summary>
        /// File path for the PDF being written to or opened for editing (to be saved)
        /// </summary>
        public string DocumentFilePath { get; private set; }

        /// <summary>
        /// Is the PDF document open?
        /// </summary>
        public bool DocumentIsOpen { get { return Document != null; } }

        /// <summary>
        /// Has the PDF document been saved?
        /// </summary>
        public bool DocumentIsSaved { get; private set; }

        /// <summary>
        /// The page that's being written to
        /// </summary>
        public PdfPage CurrentPage { get; private set; }

        /// <summary>
        /// Vertical position for the end of the the page content
        /// </summary>
        public float EndOfContent { get; private set; }

        /// <summary>
        /// Settings applied to the PDF document
        /// </summary>
        public Pdf.DocumentSettings DocumentSettings { get; private set; }

        /// <summary>
        /// Settings applied to the content
        /// </summary>
        public Pdf.PageSettings PageSettings { get; private set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Set the Evo PDF license key and indicate that PDFs can be converted
        /// </summary>
        /// <param name="licenseKey"></param>
        public override void SetLicenseKey(string licenseKey)
        {
            DocumentSettings.LicenseKey = licenseKey;
            IsLicensed = true;
        }

        /// <summary>
        /// Convert an HTML file to a PDF file
        /// </summary>
        /// <param name="htmlFilePath"></param>
        /// <param name="pdfFilePath"></param>
        public void ConvertHtmlToPdf(string htmlFilePath, string pdfFilePath)
        {
            try
            {
                CreatePdfDocument(pdfFilePath);
                AddFromHtmlFile(htmlFilePath);
                SaveDocument();
            }
            finally
            {
                CloseDocument();
            }
        }

        /// <summary>
        /// Create a new PDF document
        /// </summary>
        /// <param name="filePath"></param>
        public void CreatePdfDocument(string filePath)
        {
            Tools.File.ThrowIfExists(filePath);

            if (DocumentIsOpen)
                CloseDocument();

            try
            {
                DocumentFilePath = filePath;

                // Create the Evo document to which we'll be writing
                PdfStandardSubset fileStandard = Pdf.Conversion.ToEvo(DocumentSettings.FileStandard);
                Document = new Document(fileStandard);
                DocumentSettings.LinkDocument(Document);

                // Add the first page
                if (Document != null)
                {
                    CreateNewPage();
                    PageSettings.ApplyTo(Document);
                }

                DocumentIsSaved = false;
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to create the PDF file", ex);
            }
        }

        /// <summary>
        /// Open an existing PDF document for outputting
        /// </summary>
        /// <param name="filePath"></param>
        public void OpenPdfDocument(string filePath)
        {
            Tools.File.ThrowIfDoesNotExist(filePath);

            // Check that we can write the updated file
            string newFilePath = filePath.Replace(".pdf", "-NEW.pdf");
            Tools.File.ThrowIfExists(newFilePath);

            if (DocumentIsOpen)
                CloseDocument();

            try
            {
                DocumentFilePath = newFilePath;

                // Open the Evo document
                Document = new Document(filePath);
                CreateNewPage();

                DocumentIsSaved = true;
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to open the PDF file", ex);
            }
        }

        /// <summary>
        /// Add output from one or more HTML, PDF, Word or Excel files
        /// </summary>
        /// <param name="filePaths"></param>
        public void AddFromFiles(List<string> filePaths)
        {
            bool successful = true;
            string errorMessage = "";

            foreach (string path in filePaths)
            {
                try
                {
                    AddFromFile(path);
                }
                catch (Exception ex)
                {
                    successful = false;
                    errorMessage += (errorMessage == "" ? "" : "; ") + ex.Message;
                }
            }

            // Throw an exception if there was a problem
            if (!successful)
                throw new Exception("One or more files failed to be added: " + errorMessage);
        }

        /// <summary>
        /// Add PDF output from an HTML, PDF, Word or Excel file
        /// </summary>
        /// <param name="filePath"></param>
        public void AddFromFile(string filePath)
        {
            if (Tools.File.HasExtension(filePath, "doc", "docx"))
                AddFromWordFile(filePath);
            else if (Tools.File.HasExtension(filePath, "xls", "xlsx"))
                AddFromExcelFile(filePath);
            else if (Tools.File.HasExtension(filePath, "pdf"))
                AddFromPdfFile(filePath);
            else if (Tools.File.HasExtension(filePath, "html", "htm"))
                AddFromHtmlFile(filePath);
            else
                throw new ArgumentException("File path does not have the correct extension");
        }

        /// <summary>
        /// Add PDF output from an HTML file
        /// </summary>
        /// <param name="filePath"></param>
        public void AddFromHtmlFile(string filePath)
        {
            Tools.File.ThrowIfDoesNotExist(filePath);
            ThrowIfDocumentNotOpen();

            try
            {
                DocumentIsSaved = false;

                AddPageBreak();
                if (CurrentPage != null)
                {
                    float left = 0;
                    float top = EndOfContent;
                    HtmlToPdfElement htmlElement = new HtmlToPdfElement(left, top, filePath);
                    PageSettings.ApplyTo(htmlElement);
                    AddPageContent(htmlElement);

                    AddVerticalSpace(12);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to add the HTML content to the PDF document", ex);
            }
        }

        /// <summary>
        /// Add PDF output from a Word file
        /// </summary>
        /// <param name="filePath"></param>
        public void AddFromWordFile(string filePath)
        {
            throw new NotImplementedException("Adding Word files to the PDF document is not yet supported");
        }

        /// <summary>
        /// Add PDF output from an Excel file
        /// </summary>
        /// <param name="filePath"></param>
        public void AddFromExcelFile(string filePath)
        {
            throw new NotImplementedException("Adding Excel files to the PDF document is not yet supported");
        }

        /// <summary>
        /// Add PDF output from a PDF file
        /// </summary>
        /// <param name="filePath"></param>
        public void AddFromPdfFile(string filePath)
        {
            throw new NotImplementedException("Adding PDF files to the PDF document is not yet supported");
        }

        /// <summary>
        /// Add a text heading
        /// </summary>
        /// <param name="heading"></param>
        public void AddTextHeading(string heading)
        {
            AddTextHeading(heading, null);
        }

        /// <summary>
        /// Add a text heading with a subheading
        /// </summary>
        /// <param name="heading"></param>
        /// <param name="subheading"></param>
        public void AddTextHeading(string heading, string subheading)
        {
            ThrowIfDocumentNotOpen();

            try
            {
                bool hasHeading = !string.IsNullOrEmpty(heading);
                bool hasSubheading = !string.IsNullOrEmpty(subheading);

                // Start with the heading, if there is one
                if (hasHeading)
                {
                    AddText(heading, PageSettings.HeadingFont, Color.Black);
                    if (hasSubheading)
                        AddVerticalSpace(2);
                }

                // Next add the subheading, if there is one
                if (hasSubheading)
                    AddText(subheading, PageSettings.SubheadingFont, Color.Gray);

                // Add vertical space at the end (only if there was something added)
                if (hasHeading || hasSubheading)
                    AddVerticalSpace(14);
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to add the text heading", ex);
            }
        }

        /// <summary>
        /// Add PDF output with links to one or more files (file path is used as the link text)
        /// </summary>
        /// <param name="filePaths"></param>
        public void AddExternalFileLinks(List<string> filePaths)
        {
            bool successful = true;
            string errorMessage = "";

            foreach (string path in filePaths)
            {
                try
                {
                    AddExternalFileLink(path);
                }
                catch (Exception ex)
                {
                    successful = false;
                    errorMessage += (errorMessage == "" ? "" : "; ") + ex.Message;
                }
            }

            // Throw an exception if there was a problem
            if (!successful)
                throw new Exception("One or more file links failed to be added: " + errorMessage);
        }

        /// <summary>
        /// Add PDF output with a link to a file (file path is used as the link text)
        /// </summary>
        /// <param name="filePath"></param>
        public void AddExternalFileLink(string filePath)
        {
            AddExternalFileLink(filePath, filePath);
        }

        /// <summary>
        /// Add PDF output with a link to a file using the specified link text
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="linkText"></param>
        public void AddExternalFileLink(string filePath, string linkText)
        {
            ThrowIfDocumentNotOpen();

            try
            {
                Pdf.ContentPlacement placement = AddText(linkText, PageSettings.LinkFont, Color.Blue);
                AddExternalFileLink(placement.Page, placement.Bounds, filePath);
                AddVerticalSpace(10);
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to add a link to the specified file", ex);
            }
        }

        /// <summary>
        /// Add embedded file links with icons
        /// </summary>
        /// <param name="filePaths"></param>
        public void AddEmbeddedFileLinks(List<string> filePaths)
        {
            bool successful = true;
            string errorMessage = "";

            foreach (string path in filePaths)
            {
                try
                {
                    AddEmbeddedFileLink(path);
                }
                catch (Exception ex)
                {
                    successful = false;
                    errorMessage += (errorMessage == "" ? "" : "; ") + ex.Message;
                }
            }

            // Throw an exception if there was a problem
            if (!successful)
                throw new Exception("One or more files failed to be embedded or linked to: " + errorMessage);
        }

        /// <summary>
        /// Embed files with clickable links
        /// </summary>
        /// <param name="filePath"></param>
        public void AddEmbeddedFileLink(string filePath)
        {
            string fileName = Path.GetFileName(filePath);
            AddEmbeddedFileLink(filePath, fileName);
        }

        /// <summary>
        /// Embed files with clickable links
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="linkText"></param>
        public void AddEmbeddedFileLink(string filePath, string linkText)
        {
            ThrowIfDocumentNotOpen();
            ThrowIfPdfA();

            try
            {
                // Add the link with the icon adjacent to the link text
                SizeF iconSize = new SizeF(8.4f, 14.0f);
                Font font = new Font(PageSettings.LinkFont, FontStyle.Regular);
                Pdf.ContentPlacement placement = AddText(linkText, font, Color.Black, iconSize.Width + 3);
                float iconTop = placement.Bounds.Bottom - iconSize.Height;
                RectangleF bounds = new RectangleF(0, iconTop, iconSize.Width, iconSize.Height);
                AddEmbeddedFileLink(placement.Page, bounds, filePath);
                AddVerticalSpace(10);

                // Set the best PDF file mode for links to local attachments
                Document.ViewerPreferences.PageMode = ViewerPageMode.UseAttachments;
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to embed the specified file and add a link to it", ex);
            }
        }

        /// <summary>
        /// Add the specified number of pixels as a vertical space for subsequent content
        /// </summary>
        /// <param name="pixels"></param>
        public void AddVerticalSpace(float pixels)
        {
            ThrowIfDocumentNotOpen();

            EndOfContent += pixels;
        }

        /// <summary>
        /// Add a page break
        /// </summary>
        public void AddPageBreak()
        {
            AddPageBreak(false);
        }

        /// <summary>
        /// Add a page break - optionally allowing a blank page to be inserted
        /// </summary>
        public void AddPageBreak(bool blankPageAllowed)
        {
            ThrowIfDocumentNotOpen();

            try
            {
                // A new page is added unless the current one is the first page and is blank
                if (blankPageAllowed || EndOfContent > 0)
                    CreateNewPage();
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to create a new PDF page", ex);
            }
        }

        /// <summary>
        /// Save the PDF document
        /// </summary>
        public void SaveDocument()
        {
            ThrowIfDocumentNotOpen();

            try
            {
                Tools.Directory.CreateIfMissing(DocumentFilePath);
                Document.Save(DocumentFilePath);
                DocumentIsSaved = true;
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to save the PDF file", ex);
            }
        }

        /// <summary>
        /// Close the Evo PDF document
        /// </summary>
        public void CloseDocument()
        {
            try
            {
                // Save the PDF document if it has new content
                if (DocumentIsOpen && !DocumentIsSaved)
                    SaveDocument();
            }
            finally
            {
                // Release the Evo PDF document and clear document-level properties
                Document?.Close();
                DocumentSettings.UnlinkDocument();
                Document = null;
                DocumentFilePath = null;
                DocumentIsSaved = false;

                // Clear page-level properties
                CurrentPage = null;
                EndOfContent = 0;
            }
        }

        /// <summary>
        /// Close open files and stop the interface
        /// </summary>
        public override void Exit()
        {
            CloseDocument();
            base.Exit();
        }

        /// <summary>
        /// Create a new page in the Evo PDF document
        /// </summary>
        private void CreateNewPage()
        {
            DocumentIsSaved = false;

            Margins evoMargins = PageSettings.GetAdjustedMargins();
            PdfPageSize evoPageSize = Pdf.Conversion.ToEvo(PageSettings.PaperSize);
            PdfPageOrientation evoOrientation = Pdf.Conversion.ToEvo(PageSettings.Orientation);
            CurrentPage = Document.AddPage(evoPageSize, evoMargins, evoOrientation);
            PageSettings.ApplyTo(CurrentPage);

            EndOfContent = 0;
        }

        /// <summary>
        /// Add a link to an external file
        /// </summary>
        /// <param name="page"></param>
        /// <param name="bounds"></param>
        /// <param name="filePath"></param>
        private void AddExternalFileLink(PdfPage page, RectangleF bounds, string filePath)
        {
            FileLinkElement element = new FileLinkElement(bounds, filePath);
            page.AddElement(element);
        }

        /// <summary>
        /// Embed a file and add a link to the embedded file
        /// </summary>
        /// <param name="page"></param>
        /// <param name="bounds"></param>
        /// <param name="filePath"></param>
        private void AddEmbeddedFileLink(PdfPage page, RectangleF bounds, string filePath)
        {
            FileAttachmentElement element = new FileAttachmentElement(bounds, filePath);
            element.IconType = FileAttachmentIcon.Graph;
            element.IconColor = Color.Blue;
            page.AddElement(element);
        }

        /// <summary>
        /// Add text as a PDF element and see where it's placed; returns x-y coordinates for the start of the text
        /// </summary>
        /// <param name="text"></param>
        /// <param name="font"></param>
        private Pdf.ContentPlacement AddText(string text, Font font)
        {
            return AddText(text, font, Color.Black);
        }

        /// <summary>
        /// Add text as a PDF element and see where it's placed; returns x-y coordinates for the start of the text
        /// </summary>
        /// <param name="text"></param>
        /// <param name="font"></param>
        private Pdf.ContentPlacement AddText(string text, Font font, Color color)
        {
            PointF location = new PointF(0, EndOfContent);
            return AddText(location, text, font, color);
        }

        /// <summary>
        /// Add text as a PDF element and see where it's placed; returns x-y coordinates for the start of the text
        /// </summary>
        /// <param name="text"></param>
        /// <param name="font"></param>
        private Pdf.ContentPlacement AddText(string text, Font font, Color color, float indent)
        {
            PointF location = new PointF(indent, EndOfContent);
            return AddText(location, text, font, color);
        }

        /// <summary>
        /// Add text as a PDF element and see where it's placed; returns x-y coordinates for the start of the text
        /// </summary>
        /// <param name="text"></param>
        /// <param name="font"></param>
        private Pdf.ContentPlacement AddText(PointF location, string text, Font font, Color color)
        {
            if (string.IsNullOrEmpty(text))
                return null;

            // Create an Evo font and measure the text
            PdfFont evoFont = Document.AddFont(font, true);
            SizeF size = evoFont.GetTextSize(text);

            // Set default placement values and an element for rendering the text
            Pdf.ContentPlacement intendedPlacement = new Pdf.ContentPlacement(CurrentPage, location, size);
            TextElement element = new TextElement(location.X, location.Y, size.Width, text, evoFont, color);

            // Add the text in this case to determine how it is rendered
            AddElementResult addResult = AddPageContent(element);

            // Adjust the actual placement of the content when it doesn't fit on the page
            Pdf.ContentPlacement actualPlacement = DetermineActualPlacement(intendedPlacement, addResult);
            return actualPlacement;
        }

        /// <summary>
        /// Determine the actual placement of the content relative to what was intended, as it may be different due to page-fitting adjustments
        /// </summary>
        /// <param name="intendedPlacement"></param>
        /// <param name="addResult"></param>
        /// <returns></returns>
        private Pdf.ContentPlacement DetermineActualPlacement(Pdf.ContentPlacement intendedPlacement, AddElementResult addResult)
        {
            const float MARGIN_OF_ERROR = 0.1f;
            bool pageWasAdded = intendedPlacement.Page.Index != addResult.EndPageIndex;
            bool fitsOnNextPage = addResult.EndPageBounds.Height >= intendedPlacement.Bounds.Height - MARGIN_OF_ERROR;

            // Create a object with content placement data when the required space differs
            if (pageWasAdded && fitsOnNextPage)
                return new Pdf.ContentPlacement(addResult.EndPdfPage, addResult.EndPageBounds);

            return intendedPlacement;
        }

        /// <summary>
        /// Add content (element) to the current page of the Evo PDF document
        /// </summary>
        /// <param name="element"></param>
        private AddElementResult AddPageContent(PageElement element)
        {
            DocumentIsSaved = false;
            AddElementResult result = CurrentPage.AddElement(element);
            CurrentPage = result.EndPdfPage;
            EndOfContent = result.EndPageBounds.Bottom;
            return result;
        }

        private void ThrowIfDocumentNotOpen()
        {
            if (!DocumentIsOpen)
                throw new InvalidOperationException("There is no PDF document open");
        }

        private void ThrowIfPdfA()
        {
            if (DocumentSettings.FileStandard == Pdf.FileStandard.PDFA)
                throw new InvalidOperationException("Operation not valid for a PDF/A document");
        }

        #endregion Methods
    }
}
