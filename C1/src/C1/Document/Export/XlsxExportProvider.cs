namespace C1.Document.Export
{
	/// <summary>
	/// Exports <see cref="RenderDocument"/> to XLSX format
	/// </summary>
	public class XlsxExportProvider : XlsExportProvider
	{
		/// <summary>
		/// New exporter
		/// </summary>
		public override ExportFilter NewExporter()
		{
			// OpenXml true makes the shared filter write the newer format.
			return new XlsFilter { OpenXml = true };
		}

		/// <summary>
		/// Get default extension without '.' for file without extension.
		/// </summary>
		public override string DefaultExtension
		{
			// Overrides the inherited extension so files without one get xlsx.
			get { return "xlsx"; }
		}

		/// <summary>
		/// Gets name of provider.
		/// </summary>
		public override string FormatName
		{
			get { return Strings.ExportXlsx; }
		}
	}
}
