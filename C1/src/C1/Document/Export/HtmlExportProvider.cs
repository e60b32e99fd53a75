namespace C1.Document.Export
{
  /// <summary>Provides services for exporting documents to HTML files.</summary>
  public class HtmlExportProvider : ExportProvider
  {
    /// <summary>Instantiates a new filter for exporting documents to HTML.</summary>
    public override ExportFilter NewExporter()
    {
      // Each call returns a fresh filter, so settings made on one export do not carry over to the
      // next.
      return new HtmlFilter();
    }

    /// <summary>Gets the default extension for HTML.</summary>
    public override string DefaultExtension
    {
      // Given without a leading dot.
      get { return "html"; }
    }

    /// <summary>Gets the descriptive name of the file format the provider represents.</summary>
    public override string FormatName
    {
      get { return Strings.ExportHtml; }
    }
  }
}
