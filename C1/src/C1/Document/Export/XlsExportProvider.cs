using System.Resources;

namespace C1.Document.Export
{
	/// <summary>
	/// Exports <see cref="RenderDocument"/> to XLS format
	/// </summary>
	public class XlsExportProvider : ExportProvider
	{
		/// <summary>
		/// New exporter
		/// </summary>
		public override ExportFilter NewExporter()
		{
			// Both providers share XlsFilter; OpenXml false selects the old binary format.
			return new XlsFilter { OpenXml = false };
		}

		/// <summary>
		/// Get default extension without '.' for file without extension.
		/// </summary>
		public override string DefaultExtension
		{
			get { return "xls"; }
		}

		/// <summary>
		/// Gets name of provider.
		/// </summary>
		public override string FormatName
		{
			get { return Strings.ExportXls; }
		}

		/// <summary>
		/// Supported document info fields
		/// </summary>
		public override DocumentInfoFields SupportedDocumentInfoFields
		{
			// Only the author field is reported as supported.
			get { return DocumentInfoFields.Author; }
		}
	}
}
