/*
 * Wraps a report data source provider. The second constructor copies the provider's file path,
 * description, names and data keys. ConfigureReportDataSource writes string key-value pairs onto
 * the provider's properties by reflection, then asks the provider to build the primary data
 * source. The parameterless constructor leaves Parameters null, so Parameters must be set before
 * configuring.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace DALRINOR.Common.DB.PCL.Reports
{
	public class ReportGroup
	{
		public ReportGroup()
		{
		}

		public ReportGroup(IReportDataSourceProvider provider, string pathToReports)
		{
			Parameters = provider;
			FilePath = provider.FilePath(pathToReports);
			Description = provider.Description;
			BaseName = provider.ReportBaseName;
			DisplayName = provider.DisplayName;
			// Replaces the empty initial list with whatever list the provider returns.
			DataKeys = provider.DataKeys;
		}


		public IReportDataSourceProvider Parameters { get; set; }
		public List<string> DataKeys { get; } = new List<string>();

		public string DisplayName { get; set; }

		public string BaseName { get; set; }

		private PrimaryDataSource GetDataSource()
		{
			return this.Parameters.ConfigureReport();
		}

		public string ConfiguredReportName()
		{
			return this.Parameters.ConfiguredReportName();
		}


		public string FilePath { get; set; }  //use this to store the actual file path separately from the PRPath
		public string Description { get; set; } // Use this to store the report description

		private void SetParameters(IEnumerable<KeyValuePair<string, string>> parms)
		{
			SetTypeProperties(parms, Parameters);
		}

		private void SetTypeProperties(IEnumerable<KeyValuePair<string, string>> args, object obj)
		{
			foreach (var kvp in args)
			{
				PropertyInfo prop = obj.GetType().GetRuntimeProperty(kvp.Key);

				object v;

				try
				{
					// "42" becomes 42 for an int property. A string cannot be changed to a type
					// such as List<string>, so that case throws InvalidCastException and the value
					// is read as JSON instead. Only that exception falls back: a FormatException,
					// for example "abc" for an int, propagates.
					v = Convert.ChangeType(kvp.Value, prop.PropertyType);
				}
				catch (InvalidCastException)
				{
					v = JsonConvert.DeserializeObject(kvp.Value, prop.PropertyType);
				}

				prop.SetValue(obj, v);
			}
		}

		public C1DataSource ConfigureReportDataSource(IEnumerable<KeyValuePair<string, string>> data)
		{
			SetParameters(data);
			var ds = GetDataSource();

			return ds;
		}
	}

	public class PrimaryDataSource : C1DataSource
	{
		public PrimaryDataSource(string name, System.Data.DataTable table, IReadOnlyCollection<C1DataSource> subDataSources = null) : base(name, table, subDataSources)
		{

		}

		public PrimaryDataSource(string name, System.Data.DataView table, IReadOnlyCollection<C1DataSource> subDataSources = null) : base(name, table, subDataSources)
		{

		}

		private PrimaryDataSource(string name, string text) : base(name, text)
		{
		}
	}
}
