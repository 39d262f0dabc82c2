// Stands in for the Evo PDF library, which can't be had here: the members that PBridge calls,
// writing real PDF files through PdfSharpCore. The licence key is kept and nothing more.
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.IO;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;

namespace EvoPdf
{
    /// <summary>
    /// A PDF document, new or opened from a file
    /// </summary>
    public class Document
    {
        private readonly List<PdfPage> _pages = new List<PdfPage>();
        private Template _header;
        private Template _footer;

        /// <summary>
        /// Create a new document (the standard subset's conformance is not written by this stand-in)
        /// </summary>
        public Document(PdfStandardSubset standardSubset) : this(new PdfDocument())
        {
        }

        /// <summary>
        /// Open an existing PDF file, to be saved with additions under another name
        /// </summary>
        public Document(string filePath) : this(PdfReader.Open(filePath, PdfDocumentOpenMode.Modify))
        {
        }

        private Document(PdfDocument pdfDocument)
        {
            PdfDocument = pdfDocument;
            ViewerPreferences = new ViewerPreferences(pdfDocument);
            DocumentInformation = new DocumentInfo(pdfDocument.Info);
        }

        internal PdfDocument PdfDocument { get; }

        public string LicenseKey { get; set; }

        public PdfCompressionLevel CompressionLevel
        {
            set
            {
                PdfDocument.Options.NoCompression = value == PdfCompressionLevel.NoCompression;
                PdfDocument.Options.CompressContentStreams = value != PdfCompressionLevel.NoCompression;
                PdfDocument.Options.FlateEncodeMode = value == PdfCompressionLevel.Best ? PdfFlateEncodeMode.BestCompression : PdfFlateEncodeMode.Default;
            }
        }

        public ViewerPreferences ViewerPreferences { get; }

        public DocumentInfo DocumentInformation { get; }

        /// <summary>
        /// Passwords and permissions, written when the document is saved with a password
        /// </summary>
        public PdfSecurityOptions Security { get; } = new PdfSecurityOptions();

        public PdfPage AddPage(PdfPageSize pageSize, Margins margins, PdfPageOrientation orientation)
        {
            bool isLandscape = orientation == PdfPageOrientation.Landscape;
            return AddPage(isLandscape ? pageSize.Height : pageSize.Width, isLandscape ? pageSize.Width : pageSize.Height, margins);
        }

        internal PdfPage AddPage(float width, float height, Margins margins)
        {
            PdfSharpCore.Pdf.PdfPage pdfPage = PdfDocument.AddPage();
            pdfPage.Width = width;
            pdfPage.Height = height;
            PdfPage page = new PdfPage(this, pdfPage, margins, PdfDocument.PageCount - 1);
            _pages.Add(page);
            return page;
        }

        /// <summary>
        /// Create a font for text elements (PdfSharpCore always embeds the fonts it uses)
        /// </summary>
        public PdfFont AddFont(Font font, bool embedFont)
        {
            return new PdfFont(font);
        }

        /// <summary>
        /// Add a template drawn above the content area of the pages that show a header
        /// </summary>
        public Template AddHeaderTemplate(float height)
        {
            return _header = new Template(height);
        }

        /// <summary>
        /// Add a template drawn below the content area of the pages that show a footer
        /// </summary>
        public Template AddFooterTemplate(float height)
        {
            return _footer = new Template(height);
        }

        public void Save(string filePath)
        {
            // Draw the header and footer once on each added page
            foreach (PdfPage page in _pages)
            {
                if (page.TemplatesDrawn)
                    continue;
                if (page.ShowHeader)
                    _header?.DrawOn(page, page.Margins.Top - _header.Height);
                if (page.ShowFooter)
                    _footer?.DrawOn(page, page.Height - page.Margins.Bottom);
                page.TemplatesDrawn = true;
            }

            // PDF permissions are enforced through encryption, which needs a password
            if (!string.IsNullOrEmpty(Security.OwnerPassword) || !string.IsNullOrEmpty(Security.UserPassword))
            {
                DocumentInformation.SetText("/Creator", "Evo PDF stand-in (PdfSharpCore)");
                PdfDocument.SecuritySettings.OwnerPassword = Security.OwnerPassword;
                PdfDocument.SecuritySettings.UserPassword = Security.UserPassword;
                PdfDocument.SecuritySettings.PermitPrint = Security.CanPrint;
                PdfDocument.SecuritySettings.PermitExtractContent = Security.CanCopyContent;
                PdfDocument.SecuritySettings.PermitModifyDocument = Security.CanEditContent;
            }

            PdfDocument.Save(filePath);
        }

        public void Close()
        {
            PdfDocument.Dispose();
        }
    }

    public enum PdfStandardSubset
    {
        Full,
        Pdf_A_1b,
        Pdf_X_1a
    }

    public enum PdfCompressionLevel
    {
        NoCompression,
        Normal,
        Best
    }

    public enum ViewerPageMode
    {
        UseNone,
        UseOutlines,
        UseThumbs,
        FullScreen,
        UseAttachments
    }

    /// <summary>
    /// How a viewer opens the document
    /// </summary>
    public class ViewerPreferences
    {
        private readonly PdfDocument _pdfDocument;

        internal ViewerPreferences(PdfDocument pdfDocument)
        {
            _pdfDocument = pdfDocument;
        }

        public ViewerPageMode PageMode
        {
            set => _pdfDocument.PageMode = Enum.Parse<PdfPageMode>(value.ToString());
        }
    }

    /// <summary>
    /// The document's metadata
    /// </summary>
    public class DocumentInfo
    {
        private readonly PdfDocumentInformation _information;

        internal DocumentInfo(PdfDocumentInformation information)
        {
            _information = information;
        }

        public string Author { set => SetText("/Author", value); }
        public string Keywords { set => SetText("/Keywords", value); }
        public string Subject { set => SetText("/Subject", value); }
        public string Title { set => SetText("/Title", value); }

        /// <summary>
        /// Set a UTF-16 text with its byte-order mark written as part of the string: PdfSharpCore's own
        /// Unicode strings leave the mark out of the encryption, and are garbled in an encrypted document
        /// </summary>
        internal void SetText(string key, string value)
        {
            if (value == null)
                return;
            byte[] bytes = Encoding.BigEndianUnicode.GetPreamble().Concat(Encoding.BigEndianUnicode.GetBytes(value)).ToArray();
            _information.Elements[key] = new PdfString(Encoding.Latin1.GetString(bytes), PdfStringEncoding.RawEncoding);
        }
    }

    public class PdfSecurityOptions
    {
        public string OwnerPassword { get; set; }
        public string UserPassword { get; set; }
        public bool CanPrint { get; set; } = true;
        public bool CanCopyContent { get; set; } = true;
        public bool CanEditContent { get; set; } = true;
    }

    /// <summary>
    /// Text elements drawn in the same place on every page that shows the template
    /// </summary>
    public class Template
    {
        private readonly List<TextElement> _elements = new List<TextElement>();

        internal Template(float height)
        {
            Height = height;
        }

        internal float Height { get; }

        public void AddElement(TextElement element)
        {
            _elements.Add(element);
        }

        internal void DrawOn(PdfPage page, float top)
        {
            using (var graphics = page.CreateGraphics())
            {
                foreach (TextElement element in _elements)
                    element.DrawAt(graphics, page.Margins.Left, top);
            }
        }
    }
}
