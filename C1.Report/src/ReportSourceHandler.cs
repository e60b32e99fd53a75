/*
 * Keeps the data source given at construction and reaches the report through that source's parent
 * report.
 */
using C1.Report;

abstract internal class ReportSourceHandler : DataHandler

{

  private DataSource source;

  public ReportSourceHandler(DataSource source)

  {

    this.source = source;

  }

  public DataSource Source

  {

    get

    {

      return this.source;

    }

  }

  public FlexReport Report

  {

    get

    {

      // Not stored separately; each read returns the source's current parent report.
      return this.source.ParentReport;

    }

  }

}
