using EvoPdf;
using System.Drawing;

namespace BelsaRel.Pdf
{
  /// <summary>
  /// Represents the settings applied to the pages and their content.
  /// </summary>
  public class PageSettings
  {
    /// <summary>
    /// The number of PDF points in an inch.
    /// </summary>
    private const float POINTS_PER_INCH = 72;

    /// <summary>
    /// Gets or sets the paper size.
    /// </summary>
    public PaperSize PaperSize { get; set; } = PaperSize.A4;

    /// <summary>
    /// Gets or sets the page orientation.
    /// </summary>
    public PageOrientation Orientation { get; set; } = PageOrientation.Portrait;

    /// <summary>
    /// Gets or sets the margins around the content.
    /// </summary>
    public PredeterminedMargins PredeterminedMargins { get; set; } = PredeterminedMargins.Normal;

    /// <summary>
    /// Gets or sets the name of the content's font.
    /// </summary>
    public string FontName { get; set; } = "Arial";

    /// <summary>
    /// Gets or sets the size of the content's font, in points.
    /// </summary>
    public int FontSize { get; set; } = 10;

    /// <summary>
    /// Gets or sets a value indicating whether fonts are embedded.
    /// </summary>
    public bool FontsEmbedded { get; set; } = true;

    /// <summary>
    /// Gets or sets a value indicating whether remote content is included.
    /// </summary>
    public bool RemoteContentIncluded { get; set; }

    /// <summary>
    /// Gets the texts shown at the top of every page.
    /// </summary>
    public PageTexts Header { get; } = new PageTexts();

    /// <summary>
    /// Gets the texts shown at the bottom of every page.
    /// </summary>
    public PageTexts Footer { get; } = new PageTexts();

    /// <summary>
    /// Gets the font of headings.
    /// </summary>
    public Font HeadingFont => new Font(FontName, FontSize * 1.6f, FontStyle.Bold);

    /// <summary>
    /// Gets the font of subheadings.
    /// </summary>
    public Font SubheadingFont => new Font(FontName, FontSize * 1.2f);

    /// <summary>
    /// Gets the font of links.
    /// </summary>
    public Font LinkFont => new Font(FontName, FontSize, FontStyle.Underline);

    /// <summary>
    /// Gets the height of the header or footer area.
    /// </summary>
    private float PageTextHeight => FontSize * 2;

    /// <summary>
    /// Gets the margins, with room for a header or footer that has text.
    /// </summary>
    public Margins GetAdjustedMargins()
    {
      float inches;
      // Normal, and any value not listed here, gives half an inch.
      switch (PredeterminedMargins)
      {
        case PredeterminedMargins.None:
          inches = 0;
          break;

        case PredeterminedMargins.Narrow:
          inches = 0.25f;
          break;

        case PredeterminedMargins.Moderate:
          inches = 0.75f;
          break;

        case PredeterminedMargins.Wide:
          inches = 1;
          break;

        default:
          inches = 0.5f;
          break;
      }

      // For example, Normal margins give 0.5 × 72 = 36 points. A header with text and FontSize 10
      // adds 20, so the top margin is 56.
      float margin = inches * POINTS_PER_INCH;
      float top = margin + (Header.HasText ? PageTextHeight : 0);
      float bottom = margin + (Footer.HasText ? PageTextHeight : 0);
      return new Margins(margin, margin, top, bottom);
    }

    /// <summary>
    /// Adds the header and footer texts to the document.
    /// </summary>
    public void ApplyTo(Document document)
    {
      // Templates are added only when there is text, in line with the space GetAdjustedMargins
      // reserves and with ApplyTo(PdfPage).
      if (Header.HasText)
        AddPageTexts(document, document.AddHeaderTemplate(PageTextHeight), Header, 0);

      // Within the 2 × FontSize area, the header text sits at the top and the footer text one
      // FontSize down.
      if (Footer.HasText)
        AddPageTexts(document, document.AddFooterTemplate(PageTextHeight), Footer, FontSize);
    }

    /// <summary>
    /// Shows the document's header and footer on the page when they have text.
    /// </summary>
    public void ApplyTo(PdfPage page)
    {
      // Pages show a header or footer only when it has text, so that the reserved margins and the
      // templates stay in step.
      page.ShowHeader = Header.HasText;
      page.ShowFooter = Footer.HasText;
    }

    /// <summary>
    /// Sets the font of the HTML content.
    /// </summary>
    public void ApplyTo(HtmlToPdfElement htmlElement)
    {
      // The HTML default font uses the body settings, e.g. Arial at 10 points.
      htmlElement.DefaultFont = new Font(FontName, FontSize);
    }

    /// <summary>
    /// Adds the left text and the right-aligned right text to a header or footer template.
    /// </summary>
    private void AddPageTexts(Document document, Template template, PageTexts texts, float top)
    {
      PdfFont font = document.AddFont(new Font(FontName, FontSize), true);

      // The width of the content area, between the margins
      PdfPageSize pageSize = Conversion.ToEvo(PaperSize);
      // In landscape the page's height becomes the width.
      float pageWidth = Orientation == PageOrientation.Landscape ? pageSize.Height : pageSize.Width;
      Margins margins = GetAdjustedMargins();
      // For example, a 612-point-wide page with two 36-point margins leaves 540 points for the
      // text.
      float width = pageWidth - margins.Left - margins.Right;

      if (!string.IsNullOrEmpty(texts.LeftText))
        template.AddElement(new TextElement(0, top, width, texts.LeftText, font, Color.Black));

      if (!string.IsNullOrEmpty(texts.RightText))
      {
        // The right text ends at the right edge of the area: with a width of 540 and text 60
        // points wide, it starts at 480.
        float textWidth = font.GetTextSize(texts.RightText).Width;
        template.AddElement(new TextElement(width - textWidth, top, textWidth, texts.RightText, font, Color.Black));
      }
    }
  }

  /// <summary>
  /// Represents the texts of a header or footer.
  /// </summary>
  public class PageTexts
  {
    /// <summary>
    /// Gets or sets the text on the left.
    /// </summary>
    public string LeftText { get; set; }

    /// <summary>
    /// Gets or sets the text on the right.
    /// </summary>
    public string RightText { get; set; }

    /// <summary>
    /// Gets a value indicating whether there is any text.
    /// </summary>
    public bool HasText => !string.IsNullOrEmpty(LeftText) || !string.IsNullOrEmpty(RightText);
  }
}
