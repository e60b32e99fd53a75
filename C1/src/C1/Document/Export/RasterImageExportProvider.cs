namespace C1.Document.Export
{
  /// <summary>Provides a base class for rasterized image export providers.</summary>
  public abstract class RasterImageExportProvider : ExportProvider
  {
    /// <summary>Construct a new instance of the <see cref="RasterImageExportProvider"/> class.</summary>
    protected RasterImageExportProvider()
    { }
  }
}
