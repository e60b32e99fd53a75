using System;

namespace C1.Document.Export
{
  /// <summary>Provides services for exporting document into a different file format.</summary>
	public abstract class ExportProvider
	{
    /// <summary>Initializes a new instance of the <see cref="ExportProvider"/> class.</summary>
    public ExportProvider()
    { }

    /// <summary>Gets the descriptive name of the file format the provider represents.</summary>
    public abstract string FormatName { get; }

    /// <summary>Gets the default extension for the file format the provider represents.</summary>
    public abstract string DefaultExtension { get; }

    /// <summary>Gets the collection of document info fields supported by the provider format.</summary>
    public virtual DocumentInfoFields SupportedDocumentInfoFields
    {
      // Formats that carry no document metadata keep this default, so no info field is offered for
      // them.
      get
      {
        return DocumentInfoFields.None;
      }
    }

    /// <summary>Gets options form class associated with the provider.</summary>
    public virtual Type OptionsFormClass
    {
      // A null form class means the provider has no options dialog, which in turn makes
      // CanShowOptions false.
      get { return null; }
    }

    /// <summary>Gets a value indicating whether the options form could be shown for the provider.</summary>
    public virtual bool CanShowOptions
    {
      // Derived from OptionsFormClass, so an override only needs to supply the form class for the
      // options dialog to be offered.
      get { return OptionsFormClass != null; }
    }

    /// <summary>Instantiates a new filter for exporting documents.</summary>
    public abstract ExportFilter NewExporter();

    #region Provider Instances

    /// <summary>Gets an instance of the provider which enables exporting documents to HTML files.</summary>
    public static readonly HtmlExportProvider HtmlExportProvider = new HtmlExportProvider();

    /// <summary>Gets an instance of the provider which enables exporting documents to PDF files.</summary>
    public static readonly PdfExportProvider PdfExportProvider = new PdfExportProvider();
    /// <summary>Gets an instance of the provider which enables exporting documents to PDF files using C1Pdf pdf exporter.</summary>
    public static readonly C1PdfExportProvider PdfExportProviderC1Pdf = new C1PdfExportProvider();

    /// <summary>Gets an instance of the provider which enables exporting documents to RTF files.</summary>
    public static readonly RtfExportProvider RtfExportProvider = new RtfExportProvider();

    /// <summary>Gets an instance of the provider which enables exporting documents to Microsoft Word files (Docx file format).</summary>
    public static readonly DocxExportProvider DocxExportProvider = new DocxExportProvider();

    /// <summary>Gets an instance of the provider which enables exporting documents to Microsoft Excel files (Xls file format).</summary>
    public static readonly XlsExportProvider XlsExportProvider = new XlsExportProvider();

    /// <summary>Gets an instance of the provider which enables exporting documents to Microsoft Excel files (Xlsx file format).</summary>
    public static readonly XlsxExportProvider XlsxExportProvider = new XlsxExportProvider();

    /// <summary>Gets an instance of the provider which enables exporting documents to CSV files.</summary>
    public static readonly CsvExportProvider CsvExportProvider = new CsvExportProvider();

    /// <summary>Gets an instance of the provider which enables exporting documents to BMP files.</summary>
    public static readonly BmpExportProvider BmpExportProvider = new BmpExportProvider();

    /// <summary>Gets an instance of the provider which enables exporting documents to PNG files.</summary>
    public static readonly PngExportProvider PngExportProvider = new PngExportProvider();

    /// <summary>Gets an instance of the provider which enables exporting documents to JPEG files.</summary>
    public static readonly JpegExportProvider JpegExportProvider = new JpegExportProvider();

    /// <summary>Gets an instance of the provider which enables exporting documents to GIF files.</summary>
    public static readonly GifExportProvider GifExportProvider = new GifExportProvider();
    #endregion
  }
}
