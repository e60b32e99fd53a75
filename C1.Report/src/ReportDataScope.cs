/// <summary>
/// Exposes a ReportSourceHandler through the DataScope base: the handler's source becomes Source,
/// that source's name becomes Name, and the handler itself becomes DataHandler.
/// </summary>
internal class ReportDataScope : C1.Report.DataScope
{
	private ReportSourceHandler handler;

	public ReportDataScope(ReportSourceHandler handler)
	{
		this.handler = handler;
	}

	public override object Source
	{
		get
		{
			return this.handler.Source;
		}
	}

	public override string Name
	{
		get
		{
			// Read anew on each access, so Name always matches whichever source the handler holds
			// at that moment.
			return this.handler.Source.Name;
		}
	}

	public override C1.Report.DataHandler DataHandler
	{
		get
		{
			return this.handler;
		}
	}
}
