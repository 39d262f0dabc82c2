// Stands in for the Evo PDF library, which can't be had here: pages, their sizes and margins, and where
// an added element ended. Coordinates are points from the top left of the page's content area.
using PdfSharpCore;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using System.Drawing;

namespace EvoPdf
{
    /// <summary>
    /// A page added to the document, with the margins around its content area
    /// </summary>
    public class PdfPage
    {
        internal PdfPage(Document document, PdfSharpCore.Pdf.PdfPage pdfPage, Margins margins, int index)
        {
            Document = document;
            SharpPage = pdfPage;
            Margins = margins;
            Index = index;
        }

        public int Index { get; }

        /// <summary>
        /// Show the document's header template on this page
        /// </summary>
        public bool ShowHeader { get; set; }

        /// <summary>
        /// Show the document's footer template on this page
        /// </summary>
        public bool ShowFooter { get; set; }

        internal Document Document { get; }
        internal PdfSharpCore.Pdf.PdfPage SharpPage { get; }
        internal Margins Margins { get; }
        internal bool TemplatesDrawn { get; set; }
        internal float Width => (float)SharpPage.Width.Point;
        internal float Height => (float)SharpPage.Height.Point;
        internal float ContentWidth => Width - Margins.Left - Margins.Right;
        internal float ContentHeight => Height - Margins.Top - Margins.Bottom;

        /// <summary>
        /// Add the element; what doesn't fit flows on to new pages like this one
        /// </summary>
        public AddElementResult AddElement(PageElement element)
        {
            return element.AddTo(this);
        }

        /// <summary>
        /// Add a page of this page's size, margins, header and footer after the last page
        /// </summary>
        internal PdfPage AddNextPage()
        {
            PdfPage page = Document.AddPage(Width, Height, Margins);
            page.ShowHeader = ShowHeader;
            page.ShowFooter = ShowFooter;
            return page;
        }

        internal XGraphics CreateGraphics()
        {
            return XGraphics.FromPdfPage(SharpPage, XGraphicsPdfPageOptions.Append);
        }

        /// <summary>
        /// Convert bounds in the content area to a rectangle in PDF coordinates (from the bottom left of the page)
        /// </summary>
        internal PdfRectangle ToPdfRectangle(RectangleF bounds)
        {
            return new PdfRectangle(new XRect(Margins.Left + bounds.X, Height - Margins.Top - bounds.Bottom, bounds.Width, bounds.Height));
        }
    }

    /// <summary>
    /// A page size in points, portrait
    /// </summary>
    public class PdfPageSize
    {
        public static readonly PdfPageSize A4 = new PdfPageSize(PageSize.A4);
        public static readonly PdfPageSize A6 = new PdfPageSize(PageSize.A6);
        public static readonly PdfPageSize Letter = new PdfPageSize(PageSize.Letter);
        public static readonly PdfPageSize Legal = new PdfPageSize(PageSize.Legal);
        public static readonly PdfPageSize Folio = new PdfPageSize(PageSize.Folio);

        private PdfPageSize(PageSize pageSize)
        {
            XSize size = PageSizeConverter.ToSize(pageSize);
            Width = (float)size.Width;
            Height = (float)size.Height;
        }

        public float Width { get; }
        public float Height { get; }
    }

    public enum PdfPageOrientation
    {
        Portrait,
        Landscape
    }

    /// <summary>
    /// Page margins in points
    /// </summary>
    public class Margins
    {
        public Margins(float left, float right, float top, float bottom)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        public float Left { get; }
        public float Right { get; }
        public float Top { get; }
        public float Bottom { get; }
    }

    /// <summary>
    /// Where an added element ended: its last page and the bounds of its part on that page
    /// </summary>
    public class AddElementResult
    {
        internal AddElementResult(PdfPage endPdfPage, RectangleF endPageBounds)
        {
            EndPdfPage = endPdfPage;
            EndPageBounds = endPageBounds;
        }

        public PdfPage EndPdfPage { get; }
        public int EndPageIndex => EndPdfPage.Index;
        public RectangleF EndPageBounds { get; }
    }
}
