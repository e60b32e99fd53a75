namespace C1.Document.Export
{
  /// <summary>Provides a base class for image export providers.</summary>
  public abstract class ImageExportProvider : ExportProvider
  {
    /// <summary>Construct a new instance of the <see cref="ImageExportProvider"/> class.</summary>
    protected ImageExportProvider()
    { }
  }
}
