using EvoPdf;

namespace BelsaRel.Pdf
{
  /// <summary>
  /// Represents the settings applied to a PDF document.
  /// </summary>
  public class DocumentSettings
  {
    /// <summary>
    /// The document to which the settings were applied, until it is let go.
    /// </summary>
    private Document _linkedDocument;

    /// <summary>
    /// Gets or sets the schema to which the PDF will conform.
    /// </summary>
    public FileStandard FileStandard { get; set; }

    /// <summary>
    /// Gets or sets the compression applied to the PDF.
    /// </summary>
    public Compression Compression { get; set; } = Compression.Normal;

    /// <summary>
    /// Gets or sets the mode used to open the PDF in a viewer.
    /// </summary>
    public DisplayMode DisplayMode { get; set; }

    /// <summary>
    /// Gets or sets the Evo PDF license key.
    /// </summary>
    public string LicenseKey { get; set; }

    /// <summary>
    /// Gets the document's metadata.
    /// </summary>
    public DocumentMetadata Metadata { get; } = new DocumentMetadata();

    /// <summary>
    /// Gets the document's passwords and permissions.
    /// </summary>
    public DocumentPermissions Permissions { get; } = new DocumentPermissions();

    /// <summary>
    /// Applies the settings to a new Evo PDF document.
    /// </summary>
    public void LinkDocument(Document document)
    {
      _linkedDocument = document;
      // The settings are copied onto the document at link time, so changes made afterwards do not
      // reach a document that is already linked.
      document.LicenseKey = LicenseKey;

      // None and Maximum are mapped explicitly; every other compression value, including the
      // default Normal, gives normal compression.
      switch (Compression)
      {
        case Compression.None:
          document.CompressionLevel = PdfCompressionLevel.NoCompression;
          break;

        case Compression.Maximum:
          document.CompressionLevel = PdfCompressionLevel.Best;
          break;

        default:
          document.CompressionLevel = PdfCompressionLevel.Normal;
          break;
      }

      // Any display mode other than FullScreen, Outlines and Thumbnails opens the document with no
      // side panel.
      switch (DisplayMode)
      {
        case DisplayMode.FullScreen:
          document.ViewerPreferences.PageMode = ViewerPageMode.FullScreen;
          break;

        case DisplayMode.Outlines:
          document.ViewerPreferences.PageMode = ViewerPageMode.UseOutlines;
          break;

        case DisplayMode.Thumbnails:
          document.ViewerPreferences.PageMode = ViewerPageMode.UseThumbs;
          break;

        default:
          document.ViewerPreferences.PageMode = ViewerPageMode.UseNone;
          break;
      }

      document.DocumentInformation.Author = Metadata.Author;
      document.DocumentInformation.Keywords = Metadata.Keywords;
      document.DocumentInformation.Subject = Metadata.Subject;
      document.DocumentInformation.Title = Metadata.Title;

      // Password becomes the owner password and DocumentOpenPassword the user password. Printing,
      // copying and editing are all allowed unless they have been set to false.
      document.Security.OwnerPassword = Permissions.Password;
      document.Security.UserPassword = Permissions.DocumentOpenPassword;
      document.Security.CanPrint = Permissions.CanPrint;
      document.Security.CanCopyContent = Permissions.CanCopy;
      document.Security.CanEditContent = Permissions.CanEdit;
    }

    /// <summary>
    /// Lets the linked document go.
    /// </summary>
    public void UnlinkDocument()
    {
      _linkedDocument = null;
    }
  }

  /// <summary>
  /// Represents the metadata of a PDF document.
  /// </summary>
  public class DocumentMetadata
  {
    /// <summary>
    /// Gets or sets the author.
    /// </summary>
    public string Author { get; set; }

    /// <summary>
    /// Gets or sets the keywords.
    /// </summary>
    public string Keywords { get; set; }

    /// <summary>
    /// Gets or sets the subject.
    /// </summary>
    public string Subject { get; set; }

    /// <summary>
    /// Gets or sets the title.
    /// </summary>
    public string Title { get; set; }
  }

  /// <summary>
  /// Represents the passwords and permissions of a PDF document.
  /// </summary>
  public class DocumentPermissions
  {
    /// <summary>
    /// Gets or sets the owner password, needed to change the permissions.
    /// </summary>
    public string Password { get; set; }

    /// <summary>
    /// Gets or sets the user password, needed to open the document.
    /// </summary>
    public string DocumentOpenPassword { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the document can be printed.
    /// </summary>
    public bool CanPrint { get; set; } = true;

    /// <summary>
    /// Gets or sets a value indicating whether the content can be copied.
    /// </summary>
    public bool CanCopy { get; set; } = true;

    /// <summary>
    /// Gets or sets a value indicating whether the document can be edited.
    /// </summary>
    public bool CanEdit { get; set; } = true;
  }
}
