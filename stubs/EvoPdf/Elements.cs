// Stands in for the Evo PDF library, which can't be had here: the elements added to pages. Text is wrapped to
// its width and flows on to new pages; the HTML renderer is a plain stand-in that lays out the HTML's text.
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.Annotations;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;

namespace EvoPdf
{
    /// <summary>
    /// Content added to a page
    /// </summary>
    public abstract class PageElement
    {
        internal abstract AddElementResult AddTo(PdfPage page);

        /// <summary>
        /// Draw the text in lines wrapped to the width, starting at x-y; lines that don't fit go on new pages
        /// </summary>
        internal static AddElementResult AddLines(PdfPage page, float x, float y, float width, string text, XFont font, Color color)
        {
            width = Math.Min(width, page.ContentWidth - x);
            float lineHeight = (float)font.GetHeight();
            XSolidBrush brush = ToBrush(color);
            float top = y;
            XGraphics graphics = page.CreateGraphics();
            try
            {
                foreach (string line in WrapLines(text, font, width))
                {
                    // A line is moved to a new page unless it's already at the top of one
                    if (y + lineHeight > page.ContentHeight && y > 0)
                    {
                        graphics.Dispose();
                        page = page.AddNextPage();
                        graphics = page.CreateGraphics();
                        top = y = 0;
                    }
                    graphics.DrawString(line, font, brush, page.Margins.Left + x, page.Margins.Top + y, XStringFormats.TopLeft);
                    y += lineHeight;
                }
            }
            finally
            {
                graphics.Dispose();
            }
            return new AddElementResult(page, new RectangleF(x, top, width, y - top));
        }

        internal static XSolidBrush ToBrush(Color color)
        {
            return new XSolidBrush(XColor.FromArgb(color.A, color.R, color.G, color.B));
        }

        private static IEnumerable<string> WrapLines(string text, XFont font, float width)
        {
            foreach (string paragraph in text.Split('\n'))
            {
                string line = "";
                foreach (string word in paragraph.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                {
                    string longerLine = line == "" ? word : line + " " + word;
                    if (line != "" && PdfFont.MeasureWidth(longerLine, font) > width + 0.01)
                    {
                        yield return line;
                        line = word;
                    }
                    else
                        line = longerLine;
                }
                yield return line;
            }
        }
    }

    /// <summary>
    /// Text in a font and colour, wrapped to a width
    /// </summary>
    public class TextElement : PageElement
    {
        public TextElement(float x, float y, float width, string text, PdfFont font, Color color)
        {
            X = x;
            Y = y;
            Width = width;
            Text = text;
            Font = font;
            Color = color;
        }

        internal float X { get; }
        internal float Y { get; }
        internal float Width { get; }
        internal string Text { get; }
        internal PdfFont Font { get; }
        internal Color Color { get; }

        internal override AddElementResult AddTo(PdfPage page)
        {
            return AddLines(page, X, Y, Width, Text, Font.XFont, Color);
        }

        /// <summary>
        /// Draw the text on one line, relative to the left-top point (as in a template)
        /// </summary>
        internal void DrawAt(XGraphics graphics, float left, float top)
        {
            graphics.DrawString(Text, Font.XFont, ToBrush(Color), left + X, top + Y, XStringFormats.TopLeft);
        }
    }

    /// <summary>
    /// The content of an HTML file, laid out as its text (tags dropped, script and style left out)
    /// </summary>
    public class HtmlToPdfElement : PageElement
    {
        public HtmlToPdfElement(float x, float y, string urlToConvert)
        {
            X = x;
            Y = y;
            Url = urlToConvert;
        }

        internal float X { get; }
        internal float Y { get; }
        internal string Url { get; }

        /// <summary>
        /// Font of the HTML's text
        /// </summary>
        public Font DefaultFont { get; set; }

        internal override AddElementResult AddTo(PdfPage page)
        {
            string text = ToText(File.ReadAllText(Url));
            return AddLines(page, X, Y, page.ContentWidth - X, text, PdfFont.ToXFont(DefaultFont), Color.Black);
        }

        private static string ToText(string html)
        {
            const RegexOptions options = RegexOptions.IgnoreCase | RegexOptions.Singleline;
            html = Regex.Replace(html, @"<!--.*?-->|<(head|script|style)\b.*?</\1\s*>", "", options);
            html = Regex.Replace(html, @"\s+", " ");
            html = Regex.Replace(html, @"<(br|/?(p|div|h[1-6]|li|ul|ol|tr|table|blockquote|pre|hr))\b[^>]*>", "\n", options);
            html = WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", ""));
            return Regex.Replace(html, @" *\n[\s]*", "\n").Trim();
        }
    }

    /// <summary>
    /// A link that opens a file
    /// </summary>
    public class FileLinkElement : PageElement
    {
        public FileLinkElement(RectangleF bounds, string filePath)
        {
            Bounds = bounds;
            FilePath = filePath;
        }

        internal RectangleF Bounds { get; }
        internal string FilePath { get; }

        internal override AddElementResult AddTo(PdfPage page)
        {
            page.SharpPage.AddFileLink(page.ToPdfRectangle(Bounds), FilePath);
            return new AddElementResult(page, Bounds);
        }
    }

    public enum FileAttachmentIcon
    {
        Graph
    }

    /// <summary>
    /// A file embedded in the document, shown as an icon
    /// </summary>
    public class FileAttachmentElement : PageElement
    {
        public FileAttachmentElement(RectangleF bounds, string filePath)
        {
            Bounds = bounds;
            FilePath = filePath;
        }

        internal RectangleF Bounds { get; }
        internal string FilePath { get; }
        public FileAttachmentIcon IconType { get; set; }
        public Color IconColor { get; set; }

        internal override AddElementResult AddTo(PdfPage page)
        {
            PdfDocument pdfDocument = page.Document.PdfDocument;
            string fileName = Path.GetFileName(FilePath);

            // The embedded file stream, its file specification and the annotation that shows it
            PdfDictionary embeddedFile = new PdfDictionary(pdfDocument);
            embeddedFile.Elements.SetName("/Type", "/EmbeddedFile");
            embeddedFile.CreateStream(File.ReadAllBytes(FilePath));
            pdfDocument.Internals.AddObject(embeddedFile);

            PdfDictionary fileStreams = new PdfDictionary(pdfDocument);
            fileStreams.Elements.SetReference("/F", embeddedFile);
            PdfDictionary fileSpecification = new PdfDictionary(pdfDocument);
            fileSpecification.Elements.SetName("/Type", "/Filespec");
            fileSpecification.Elements["/F"] = new PdfString(fileName);
            fileSpecification.Elements["/UF"] = new PdfString(fileName, PdfStringEncoding.Unicode);
            fileSpecification.Elements["/EF"] = fileStreams;

            FileAttachmentAnnotation annotation = new FileAttachmentAnnotation(pdfDocument);
            annotation.Elements.SetName("/Name", "/" + IconType);
            annotation.Elements["/FS"] = fileSpecification;
            annotation.Rectangle = page.ToPdfRectangle(Bounds);
            annotation.Color = XColor.FromArgb(IconColor.A, IconColor.R, IconColor.G, IconColor.B);
            annotation.Contents = fileName;
            page.SharpPage.Annotations.Add(annotation);

            return new AddElementResult(page, Bounds);
        }

        private class FileAttachmentAnnotation : PdfAnnotation
        {
            public FileAttachmentAnnotation(PdfDocument document) : base(document)
            {
                Elements.SetName("/Subtype", "/FileAttachment");
            }
        }
    }
}
