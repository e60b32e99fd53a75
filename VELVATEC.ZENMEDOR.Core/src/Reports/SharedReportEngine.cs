/*
 * Builds bid letting reports from tables the caller passes in, not from a database query. Each
 * Setup method sets the report ID, copies its tables into a new data set in a fixed order, and
 * sets the report file. The report ID then picks the layout variant in GetActualReportID and fills
 * the field text, section visibility, page break and subreport dictionaries. A Setup method must
 * run before the report file is read. Only the two analysis setups assign Contract here.
 */
using DALRINOR.Common.Extensions.PCL;

namespace VELVATEC.ZENMEDOR.Core.Reports;

public class SharedReportEngine : ReportEngine
{
  private string _ReportFile;
  private string _BidderName;
  /// <summary>
  /// Read only for BidSheetByBidder and BidComparison, and the setups for both of these assign it,
  /// so a value left from an earlier report can't change another one.
  /// </summary>
  private bool _HasMultipleCategories;

  public override string ReportFilenameWithoutExtension
  {
    get
    {
      // Throws when no Setup method has assigned a report file yet.
      if (_ReportFile.IsNullOrEmpty()) {
        throw new CoreException("Report file must be defined.");
      }
      return _ReportFile;
    }
  }

  public override string ReportFormTitle => "Bid Letting Reports";

  // The data set is filled by the Setup methods from the bid letting window's tables, so there is
  // nothing to read here: the report has data when its first table has rows.
  protected override bool GenerateReportDataSet(System.Data.SqlClient.SqlConnection connection) =>
    ReportDataSet != null && ReportDataSet.Tables.Count > 0 && ReportDataSet.Tables[0].Rows.Count > 0;

  public override string GetActualReportID()
  {
    string actualReportID = ReportID;
    // With hasMultipleCategories true, BidSheetByBidder becomes BidSheetByBidderProjCatPb and
    // BidComparison becomes BidComparisonCat. When it is false, or for any other ID, ReportID is
    // returned unchanged.
    if (ReportID == "BidSheetByBidder" && _HasMultipleCategories)
    {
      actualReportID = "BidSheetByBidderProjCatPb";
    }
    if (ReportID == "BidComparison" && _HasMultipleCategories)
    {
      actualReportID = "BidComparisonCat";
    }
    return actualReportID;
  }

  protected override void PopulateReportInfoList() { }

  // These reports are set up on a contract the bid letting window already holds; there is no
  // contract to pick here.
  public override bool SelectContract(System.Windows.Forms.Form parentForm) => Contract != null;

  public bool SetupAnalysisDetailsReportData(Contract contract, System.Data.DataTable detailsTable, System.Data.DataTable headerTable)
  {
    ReportID = "AnalysisItemDetails";
    Contract = contract;
    ReportDataSet = new System.Data.DataSet();
    // Copy is needed because a DataTable can belong to only one DataSet, so adding the caller's
    // table would throw if it already sits in one. The copy also keeps later edits in the window
    // out of the report.
    ReportDataSet.Tables.Add(detailsTable.Copy());
    ReportDataSet.Tables.Add(headerTable.Copy());

    _ReportFile = "Bids";

    // Same check as GenerateReportDataSet: true only when the first table, the details or analysis
    // table, has rows. An empty table gives false.
    return ReportDataSet != null && ReportDataSet.Tables.Count > 0 && ReportDataSet.Tables[0].Rows.Count > 0;
  }

  public bool SetupAnalysisReportData(Contract contract, System.Data.DataTable analysisTable, System.Data.DataTable headerTable)
  {
    ReportID = "Analysis";
    Contract = contract;
    ReportDataSet = new System.Data.DataSet();
    ReportDataSet.Tables.Add(analysisTable.Copy());
    ReportDataSet.Tables.Add(headerTable.Copy());

    _ReportFile = "Bids";

    return ReportDataSet != null && ReportDataSet.Tables.Count > 0 && ReportDataSet.Tables[0].Rows.Count > 0;
  }

  public void SetupBidComparisonReportData(System.Data.DataTable detailsTable, System.Data.DataTable headerTable, System.Data.DataTable rankingTable, bool hasMultipleCategories)
  {
    ReportID = "BidComparison";
    ReportDataSet = new System.Data.DataSet();
    ReportDataSet.Tables.Add(detailsTable.Copy());
    ReportDataSet.Tables.Add(headerTable.Copy());
    // The ranking table must be third, because SubreportDataSourceIndexes points SubHeader2 at
    // table index 2.
    ReportDataSet.Tables.Add(rankingTable.Copy());

    _ReportFile = "Bids";
    _HasMultipleCategories = hasMultipleCategories;
  }

  public void SetupBidSheetByBidderReportData(System.Data.DataTable detailsTable, System.Data.DataTable headerTable, string bidderName, bool hasMultipleCategories)
  {
    ReportID = "BidSheetByBidder";
    ReportDataSet = new System.Data.DataSet();
    ReportDataSet.Tables.Add(detailsTable.Copy());
    ReportDataSet.Tables.Add(headerTable.Copy());

    _ReportFile = "Bids";
    // Shown as "Bidder: " plus this name in the HeaderText field.
    _BidderName = bidderName;
    _HasMultipleCategories = hasMultipleCategories;
  }

  public override System.Collections.Generic.Dictionary<string, string> ReportFieldTextValues
  {
    get
    {
      var dict = new System.Collections.Generic.Dictionary<string, string>();
      if (ReportID == "BidSheetByBidder")
      {
        dict.Add("HeaderText", "Bidder: " + _BidderName);
      }
      return dict;
    }
  }

  public override System.Collections.Generic.Dictionary<string, bool> ReportSectionVisibility
  {
    get
    {
      var dict = new System.Collections.Generic.Dictionary<string, bool>();
      // Both the bidder sheet and the summary hide the SubHeader~Detail section.
      if (ReportID == "BidSheetByBidder" || ReportID == "Summary")
      {
        dict.Add("SubHeader~Detail", false);
      }
      return dict;
    }
  }

  public override System.Collections.Generic.Dictionary<string, ForcePageBreak> ReportSectionPageBreaks
  {
    get
    {
      var dict = new System.Collections.Generic.Dictionary<string, ForcePageBreak>();
      // These same two reports also turn off the forced page break on Header.
      if (ReportID == "BidSheetByBidder" || ReportID == "Summary")
      {
        dict.Add("Header", ForcePageBreak.None);
      }
      return dict;
    }
  }

  public override System.Collections.Generic.Dictionary<string, byte> SubreportDataSourceIndexes
  {
    get
    {
      var dict = new System.Collections.Generic.Dictionary<string, byte>();
      if (ReportID == "BidComparison")
      {
        // Index 2 is the ranking table that SetupBidComparisonReportData adds third.
        dict.Add("SubHeader2", 2);
      }
      return dict;
    }
  }

  /// <summary>
  /// These reports have no user options, so nothing is added to the grid.
  /// </summary>
  protected override void SetupReportOptions(VisualHint.SmartPropertyGrid.PropertyGrid propertyGrid, VisualHint.SmartPropertyGrid.PropertyEnumerator rootEnum) { }

  public void SetupSummaryReportData(System.Data.DataTable detailsTable, System.Data.DataTable headerTable)
  {
    ReportID = "Summary";
    ReportDataSet = new System.Data.DataSet();
    ReportDataSet.Tables.Add(detailsTable.Copy());
    ReportDataSet.Tables.Add(headerTable.Copy());

    _ReportFile = "Bids";
  }
}
