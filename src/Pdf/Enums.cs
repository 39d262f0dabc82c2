namespace BelsaRel.Pdf
{
  /// <summary>
  /// Represents the mode used to open the PDF in an Acrobat viewer.
  /// </summary>
  public enum DisplayMode
  {
    /// <summary>
    /// Default mode based on viewer settings.
    /// </summary>
    Default,

    /// <summary>
    /// Fills the entire screen.
    /// </summary>
    FullScreen,

    /// <summary>
    /// Outlines (bookmarks) panel.
    /// </summary>
    Outlines,

    /// <summary>
    /// Thumbnails panel.
    /// </summary>
    Thumbnails
  }

  /// <summary>
  /// Represents the compression method applied to the PDF.
  /// </summary>
  public enum Compression
  {
    /// <summary>
    /// No compression.
    /// </summary>
    None,

    /// <summary>
    /// Compatible with Acrobat 4.
    /// </summary>
    Normal,

    /// <summary>
    ///  Compatible with Acrobat 5.
    /// </summary>
    Maximum
  }

  /// <summary>
  /// Represents the schema to which the PDF will conform.
  /// </summary>
  public enum FileStandard
  {
    /// <summary>
    /// Full PDF.
    /// </summary>
    Full,

    /// <summary>
    /// PDF/A compatible.
    /// </summary>
    PDFA,

    /// <summary>
    /// PDF/X-1a to 2001 standard.
    /// </summary>
    PDFX
  }

  /// <summary>
  /// Represents the orientation of a page.
  /// </summary>
  public enum PageOrientation
  {
    /// <summary>
    /// Portrait orientation.
    /// </summary>
    Portrait,

    /// <summary>
    /// Landscape orientation.
    /// </summary>
    Landscape
  }

  /// <summary>
  /// Represents commonly used paper sizes.
  /// </summary>
  public enum PaperSize
  {
    /// <summary>
    /// ISO A4 paper size (210 x 297 mm).
    /// </summary>
    A4,

    /// <summary>
    /// ISO A6 paper size (105 x 148 mm).
    /// </summary>
    A6,

    /// <summary>
    /// US Letter paper size (8.5 x 11 in).
    /// </summary>
    Letter,

    /// <summary>
    /// US Legal paper size (8.5 x 14 in).
    /// </summary>
    Legal,

    /// <summary>
    /// US Folio paper size (8.5 x 13 in).
    /// </summary>
    Folio
  }

  /// <summary>
  /// Represents the margins predefined in the converter.
  /// </summary>
  public enum PredeterminedMargins
  {
    /// <summary>
    /// Page is edge to edge.
    /// </summary>
    None,

    /// <summary>
    /// 1/4 inch margins.
    /// </summary>
    Narrow,

    /// <summary>
    /// 1/2 inch margins.
    /// </summary>
    Normal,

    /// <summary>
    /// 0.75 inch margins.
    /// </summary>
    Moderate,

    /// <summary>
    /// 1 inch margins.
    /// </summary>
    Wide
  }
}
