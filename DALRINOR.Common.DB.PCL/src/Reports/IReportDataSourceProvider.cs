using DALRINOR.Common.PCL;
using System;
using System.Collections.Generic;

namespace DALRINOR.Common.DB.PCL.Reports
{
	/// <summary>
	/// Supplies the primary data source and naming for one report implementation.
	/// </summary>
	public interface IReportDataSourceProvider : ISettingsContainer
	{
		PrimaryDataSource ConfigureReport();
		/// <summary>
		/// A specific report implementation (selected from the available implementations for this application)
		/// </summary>
		string Type { get; }
		/// <summary>
		/// Description and DisplayName are user-facing text, while Type picks the implementation.
		/// </summary>
		string Description { get; }
		/// <summary>
		/// The base name of the report. The report available for display / output options
		/// should start this way. E.g., 'abc.rdlc' should have a .reportName called 'abc.report' residing
		/// in the same folder that has 'xyz' property that corresponds to the path to the abc.rdlc file
		/// and the same for the __settings suffixed file. You should then prepare to name the report
		/// abc_Skin.rdlc and abc_Skin__settings. Any number of skins can be present as long as the above is done,
		/// and the configure report results and DisabledReportColumns.
		/// </summary>
		string ReportBaseName { get; }
		/// <summary>
		/// A friendly (user) name for this report provider
		/// </summary>
		string DisplayName { get; }
		/// <summary>
		/// A list of property (or column names) of the tableinstance type of the primary data source that
		/// will be used in reporting settings (e.g., column known as varname used in groupings)
		/// </summary>
		List<string> DataKeys { get; }

		/// <summary>
		/// Builds the report file location from the given reports folder and ReportBaseName.
		/// </summary>
		string FilePath(string pathToReports);

		/// <summary>
		/// Name of the configured report, which per ReportBaseName may carry a skin suffix such as
		/// abc_Skin.
		/// </summary>
		string ConfiguredReportName();
	}
}
