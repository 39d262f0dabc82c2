// Stands in for the Evo PDF library, which can't be had here: a font for text elements, measured by PdfSharpCore.
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using System.Drawing;

namespace EvoPdf
{
    /// <summary>
    /// A font in which text is measured and drawn
    /// </summary>
    public class PdfFont
    {
        private static readonly XGraphics MeasureContext = XGraphics.CreateMeasureContext(new XSize(1000, 1000), XGraphicsUnit.Point, XPageDirection.Downwards);

        internal PdfFont(Font font)
        {
            XFont = ToXFont(font);
        }

        internal XFont XFont { get; }

        /// <summary>
        /// The width of the text on one line, and the height of the line
        /// </summary>
        public SizeF GetTextSize(string text)
        {
            return new SizeF((float)MeasureWidth(text, XFont), (float)XFont.GetHeight());
        }

        internal static double MeasureWidth(string text, XFont font)
        {
            return MeasureContext.MeasureString(text, font).Width;
        }

        internal static XFont ToXFont(Font font)
        {
            // System.Drawing's font styles have the same flags as PdfSharpCore's
            return new XFont(font.Name, font.SizeInPoints, (XFontStyle)font.Style, new XPdfFontOptions(PdfFontEncoding.Unicode));
        }
    }
}
