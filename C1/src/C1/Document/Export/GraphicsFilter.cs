using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace C1.Document.Export
{
  /// <summary>Provides basic functionality for exporting documents with initialization and deinitialization methods.</summary>
  public abstract class GraphicsFilter : ExportFilter
  {
    /// <summary>Returns a value indicating whether the file format is of a paginated type.</summary>
    /// <returns>A value indicating whether the file format is of a paginated type.</returns>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override bool IsPaginated()
    {
      return true;
    }

    #region Export logic

    /// <summary>Initializes the export filter.</summary>
    protected abstract void Init();
    /// <summary>Deinitializes the export filter.</summary>
    protected abstract void Deinit();
    /// <summary>Finishes the export filter.</summary>
    protected abstract void ExportFinished();

    /// <summary>Exports a page to the target format.</summary>
    /// <param name="page">Page to be exported.</param>
    protected abstract void ExportPage(C1Page page);

    /// <summary>Exports pages of a document to a target format.</summary>
    protected override void InternalExport(IExecutionContext context)
    {
      Init();
      try
      {
        // The count feeds only the progress ratio; with three selected pages progress reports 1/3,
        // 2/3 and 1.
        int count = Range.GetPageCount(1, Pages.Count);
        int i = 1;
        // Range numbers pages from 1, so each number is shifted down by one when indexing Pages.
        IEnumerator<int> pageNumbers = Range.GetEnumerator(1, Pages.Count);
        while (pageNumbers.MoveNext())
        {
          ExportPage(Pages[pageNumbers.Current - 1]);
          // Cancellation is checked after each page, so a cancelled export stops between pages and
          // still runs Deinit.
          context.LongOperationThrowIfCancelled((double)i / (double)count);
          ++i;
        }
        // Runs only when every page was exported; on cancellation or error the closing markup is
        // skipped.
        ExportFinished();
      }
      finally
      {
        // Always runs, even after a failure, so the output writer is released.
        Deinit();
      }
    }

    #endregion
  }
}
