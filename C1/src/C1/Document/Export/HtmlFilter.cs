using System;
using System.ComponentModel;

namespace C1.Document.Export
{
  /// <summary>Provides services for exporting documents to HTML format.</summary>
  public class HtmlFilter : HtmlFilterBase
  {
    /// <summary>Gets or sets a value indicating whether the document generated should be paginated or not.</summary>
    public bool Paged;

    internal override int CountPages()
    {
      return Pages.Count;
    }
    #region overrides

    /// <summary>Gets export provider for the filter.</summary>
    public override ExportProvider ExportProvider
    {
      get { return ExportProvider.HtmlExportProvider; }
    }

    /// <summary>Returns a value indicating whether the file format is of a paginated type.</summary>
    /// <returns>A value indicating whether the file format is of a paginated type.</returns>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override bool IsPaginated()
    {
      // Without a source, or when the source supports both modes, the Paged field decides.
      if (DocumentSource == null || (DocumentSource.Features.SupportsPaginated && DocumentSource.Features.SupportsNonPaginated))
      {
        return Paged;
      }
      return DocumentSource.Features.SupportsPaginated;
    }

    /// <summary>Indicates whether the document can be exported with a given range.</summary>
    /// <param name="rangeType">Type of range in which to output pages.</param>
    /// <returns>A value indicating whether the document can be partially exported based on a range.</returns>
    public override bool CanExportRange(OutputRangeType rangeType)
    {
      // Only paged output can export a page range.
      return Paged;
    }

    #endregion //overrides

    /// <summary>Specifies positions for the rendering in output's navigator.</summary>
    public enum NavigatorPositions
    {
      /// <summary>Navigator placed at the left side.</summary>
      Left,
      /// <summary>Navigator placed at the right side.</summary>
      Right
    }
  }
}
