using System;
using System.ComponentModel;

namespace C1.Document.Export
{
  /// <summary>Provides a base class for all image export filters.</summary>
  public abstract class ImageFilter : ExportFilter
  {
    /// <summary>Returns a value indicating whether the file format is of a paginated type.</summary>
    /// <returns>A value indicating whether the file format is of a paginated type.</returns>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override bool IsPaginated()
    {
      // Image output is always produced page by page.
      return true;
    }

    /// <summary>Indicates whether the document can be exported with a given range.</summary>
    /// <param name="rangeType">Type of range in which to output pages.</param>
    /// <returns>A value indicating whether the document can be partially exported based on a range.</returns>
    public override bool CanExportRange(OutputRangeType rangeType)
    {
      // Every range type is accepted for image export.
      return true;
    }
  }
}
