using EvoPdf;
using System.Drawing;

namespace BelsaRel.Pdf
{
  /// <summary>
  /// Represents where content was placed: its page and its bounds on that page.
  /// </summary>
  public class ContentPlacement
  {
    /// <summary>
    /// Initializes a placement from the content's location and size.
    /// </summary>
    public ContentPlacement(PdfPage page, PointF location, SizeF size)
      : this(page, new RectangleF(location, size))
    {
    }

    /// <summary>
    /// Initializes a placement from the content's bounds.
    /// </summary>
    public ContentPlacement(PdfPage page, RectangleF bounds)
    {
      // The location-and-size constructor forwards here; for example, location (10, 20) with size
      // (100, 50) gives bounds from x 10 to 110 and from y 20 to 70.
      Page = page;
      Bounds = bounds;
    }

    /// <summary>
    /// Gets the page on which the content is placed.
    /// </summary>
    public PdfPage Page { get; private set; }

    /// <summary>
    /// Gets the bounds of the content on its page.
    /// </summary>
    public RectangleF Bounds { get; private set; }
  }
}
