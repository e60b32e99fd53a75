namespace DALRINOR.Common.DB.PCL.Reports
{
	using System.Collections.Generic;
	using System.Data;
	using System.Diagnostics;
	using System.Linq;

	/// <summary>
	/// Encapsulates a report data source
	/// </summary>
	[DebuggerDisplay( "Name={Name}, Type={Type.ToString()}" )]
	public class C1DataSource
	{
		/// <summary>
		/// Types of data sources we have
		/// </summary>
		public enum SourceType
		{
			Table,
			View,
			Text,
			NoData
		}
		private bool _Visible;
		private ForcePageBreakEnum _ForcePageBreak;
		private string _Format;

		/// <summary>
		/// Add a data source
		/// </summary>
		/// <param name="dataSource">The data source to add</param>
		public void AddDataSource(C1DataSource dataSource)
		{
			// Appended after any sub-sources passed to the constructor.
			_SubDataSources.Add(dataSource);
		}

		/// <summary>
		/// Gets the specific type of this data source
		/// </summary>
		public SourceType Type { get; }

		/// <summary>
		/// Gets the name of the data source
		/// </summary>
		public string Name { get; }

		/// <summary>
		/// Subdata sources of this one
		/// </summary>
		protected readonly List<C1DataSource> _SubDataSources = new List<C1DataSource>();
		/// <summary>
		/// Names of the configuration setters called at least once. Each name is recorded only
		/// once, in the order first set. Assigning a value equal to the default still counts, so
		/// consumers can apply only explicitly set properties.
		/// </summary>
		private readonly List<string> _ModifiedProperties = new List<string>();

		public C1DataSource( string name, System.Data.DataTable table, IReadOnlyCollection<C1DataSource> subDataSources = null )
		{
			// ToList copies the supplied collection into a new list, so adding to that collection
			// later does not reach this source.
			if( subDataSources != null )
				_SubDataSources = subDataSources.ToList();

			Name = name;
			Table = table;
			// Only the member matching Type is set; DataView and Text stay null for a Table
			// source.
			Type = SourceType.Table;
		}

		public C1DataSource( string name, System.Data.DataView table, IReadOnlyCollection<C1DataSource> subDataSources = null )
		{
			if( subDataSources != null )
				_SubDataSources = subDataSources.ToList();

			Name = name;
			DataView = table;
			Type = SourceType.View;
		}

		/// <summary>
		/// Text sources take no sub-sources at construction, but AddDataSource can still add them.
		/// </summary>
		public C1DataSource( string name, string text )
		{
			Name = name;
			Text = text;
			Type = SourceType.Text;
		}

		/// <summary>
		/// NoData sources carry a name only; Table, DataView and Text all stay null.
		/// </summary>
		public C1DataSource( string name )
		{
			Name = name;
			Type = SourceType.NoData;
		}

		/// <summary>
		/// Gets or sets whether this DataSource will be visible on the report
		/// </summary>
		public bool Visible
		{
			get { return _Visible; }
			set
			{
				_Visible = value;
				// Recorded even when the new value equals the old one.
				if( !_ModifiedProperties.Contains( "Visible" ) )
					_ModifiedProperties.Add( "Visible" );
			}
		}

		/// <summary>
		/// Gets or sets whether the report should generate a page break when this datasource is next output
		/// </summary>
		public ForcePageBreakEnum ForcePageBreak
		{
			get { return _ForcePageBreak; }
			set
			{
				_ForcePageBreak = value;
				if( !_ModifiedProperties.Contains( "ForcePageBreak" ) )
					_ModifiedProperties.Add( "ForcePageBreak" );
			}
		}


		/// <summary>
		/// Get the list of modified configuration properties on this data source
		/// </summary>
		public IReadOnlyCollection<string> ModifiedProperties
		{
			// Returns the live list, so callers also see properties set later.
			get { return _ModifiedProperties; }
		}

		/// <summary>
		/// Gets a list of the subdatasources for this datasource
		/// </summary>
		public IReadOnlyCollection<C1DataSource> SubDataSources
		{
			get { return _SubDataSources; }
		}

		/// <summary>
		/// Gets the table that is the source if this is a table type
		/// </summary>
		public DataTable Table { get; }

		/// <summary>
		/// Gets the views that is the source if this is a view type
		/// </summary>
		public DataView DataView { get; }

		/// <summary>
		/// Gets the text source if this is the text source type
		/// </summary>
		public string Text { get; }

		/// <summary>
		/// Format
		/// </summary>
		public string Format
		{
			get { return _Format; }
			set
			{
				_Format = value;
				if( !_ModifiedProperties.Contains( "Format" ) )
					_ModifiedProperties.Add( "Format" );
			}
		}
	}
}
