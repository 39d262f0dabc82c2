using EvoPdf;
using System;

namespace BelsaRel.Pdf
{
  /// <summary>
  /// Provides conversions from option values to the PDF types, and from those to Evo PDF types.
  /// </summary>
  public static class Conversion
  {
    /// <summary>
    /// Converts a file standard name (any case) to a FileStandard.
    /// </summary>
    public static FileStandard ToFileStandard(string value)
    {
      return ToEnum<FileStandard>(value);
    }

    /// <summary>
    /// Converts a compression name (any case) to a Compression.
    /// </summary>
    public static Compression ToCompression(string value)
    {
      return ToEnum<Compression>(value);
    }

    /// <summary>
    /// Converts a display mode name (any case) to a DisplayMode.
    /// </summary>
    public static DisplayMode ToDisplayMode(string value)
    {
      return ToEnum<DisplayMode>(value);
    }

    /// <summary>
    /// Converts a paper size name (any case) to a PaperSize.
    /// </summary>
    public static PaperSize ToPaperSize(string value)
    {
      return ToEnum<PaperSize>(value);
    }

    /// <summary>
    /// Converts a page orientation name (any case) to a PageOrientation.
    /// </summary>
    public static PageOrientation ToPageOrientation(string value)
    {
      return ToEnum<PageOrientation>(value);
    }

    /// <summary>
    /// Converts a margins name (any case) to PredeterminedMargins.
    /// </summary>
    public static PredeterminedMargins ToPredeterminedMargins(string value)
    {
      return ToEnum<PredeterminedMargins>(value);
    }

    /// <summary>
    /// Converts a FileStandard to the Evo PDF standard subset.
    /// </summary>
    public static PdfStandardSubset ToEvo(FileStandard value)
    {
      switch (value)
      {
        case FileStandard.PDFA:
          // Only PDFA and PDFX map to a restricted subset, namely PDF/A-1b and PDF/X-1a; every
          // other standard gives full PDF.
          return PdfStandardSubset.Pdf_A_1b;

        case FileStandard.PDFX:
          return PdfStandardSubset.Pdf_X_1a;

        default:
          return PdfStandardSubset.Full;
      }
    }

    /// <summary>
    /// Converts a PaperSize to the Evo PDF page size.
    /// </summary>
    public static PdfPageSize ToEvo(PaperSize value)
    {
      // A4 and any unlisted paper size both give the A4 page size.
      switch (value)
      {
        case PaperSize.A6:
          return PdfPageSize.A6;

        case PaperSize.Letter:
          return PdfPageSize.Letter;

        case PaperSize.Legal:
          return PdfPageSize.Legal;

        case PaperSize.Folio:
          return PdfPageSize.Folio;

        default:
          return PdfPageSize.A4;
      }
    }

    /// <summary>
    /// Converts a PageOrientation to the Evo PDF page orientation.
    /// </summary>
    public static PdfPageOrientation ToEvo(PageOrientation value)
    {
      // Any orientation other than Landscape gives Portrait.
      return value == PageOrientation.Landscape ? PdfPageOrientation.Landscape : PdfPageOrientation.Portrait;
    }

    /// <summary>
    /// Converts a name (any case) to the enum member of that name; any other value is refused.
    /// </summary>
    private static T ToEnum<T>(string value) where T : struct, Enum
    {
      // Only member names match, and in any case, so "pdfa" is accepted but numeric text such as
      // "1" is refused.
      foreach (string name in Enum.GetNames<T>())
      {
        if (string.Equals(name, value, StringComparison.OrdinalIgnoreCase))
          return Enum.Parse<T>(name);
      }

      // A null value matches no name, so it also ends here with ArgumentException.
      throw new ArgumentException(value + " is not a valid " + typeof(T).Name);
    }
  }
}
