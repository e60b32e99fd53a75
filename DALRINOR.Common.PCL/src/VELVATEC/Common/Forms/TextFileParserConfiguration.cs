using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;

namespace VELVATEC.Common.Forms
{
	/// <summary>
	/// TextFileParserConfiguration defines the configuration
	/// needed to parse a tab-delimited or comma-delimited
	/// file.
	/// </summary>
	[Serializable]
	public class TextFileParserConfiguration
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="TextFileParserConfiguration"/> class.
		/// </summary>
		/// <param name="columnDelimiter">The column delimiter.</param>
		/// <param name="columnMapping">The column mapping.</param>
		/// <param name="firstRowContainsHeaders">if set to <c>true</c> [first row contains headers].</param>
		public TextFileParserConfiguration(string columnDelimiter,
										   List<TextFileParserColumnMapping> columnMapping,
										   bool firstRowContainsHeaders)
		{
			// The list is stored as passed, not copied, so later changes by the caller show
			// through ColumnMapping.
			this._ColumnDelimiter = columnDelimiter;
			this._ColumnMapping = columnMapping;
			this._FirstRowContainsHeaders = firstRowContainsHeaders;
		}

		#endregion Constructors

		#region Fields
		private string _ColumnDelimiter = null;
		private List<TextFileParserColumnMapping> _ColumnMapping = null;
		private bool _FirstRowContainsHeaders = false;

		#endregion Fields

		#region Instance Properties

		[DataMember()]
		public string ColumnDelimiter
		{
			[DebuggerStepThrough]
			get { return this._ColumnDelimiter; }
			set
			{
				if(this._ColumnDelimiter != value)
				{
					this._ColumnDelimiter = value;
				}
			}
		}

		/// <summary>
		/// There is no setter, so the mapping list can only be replaced through the constructor;
		/// its contents can still be edited in place.
		/// </summary>
		[DataMember()]
		public List<TextFileParserColumnMapping> ColumnMapping
		{
			[DebuggerStepThrough]
			get { return this._ColumnMapping; }
		}

		[DataMember()]
		public bool FirstRowContainsHeaders
		{
			[DebuggerStepThrough]
			get { return this._FirstRowContainsHeaders; }
			set
			{
				if(this._FirstRowContainsHeaders != value)
				{
					this._FirstRowContainsHeaders = value;
				}
			}
		}

		#endregion Instance Properties

		#region Static Methods
		/// <summary>
		/// Loads the saved <see cref="TextFileParserConfiguration"/> file.
		/// </summary>
		/// <param name="fileName">Name of the file containing the TextFileParserConfiguration
		/// object.</param>
		/// <returns></returns>
		public static TextFileParserConfiguration Load(string fileName)
		{
			// Checking first gives a FileNotFoundException that carries the path, instead of
			// whatever the settings loader would throw.
			if(!File.Exists(fileName))
			{
				throw new FileNotFoundException("File not found: " + fileName, fileName);
			}

			TextFileParserConfiguration tfpc = null;

			object o = PortableUtils.LoadSavedSettings(fileName);

			// The "as" cast returns null when the file holds some other type, so callers must
			// check for null rather than expect an exception.
			tfpc = o as TextFileParserConfiguration;

			return tfpc;
		}

		#endregion Static Methods

		#region Instance Methods
		/// <summary>
		/// Saves the TextFileParserConfiguration object to a file.
		/// </summary>
		/// <param name="fileName">Full name and path of the file you 
		/// wish to save the object to.  If the file exists, it will
		/// be overwritten.</param>
		public void Save(string fileName)
		{
			// An existing file at this path is overwritten.
			PortableUtils.SaveSettingsToFile(this, fileName);
		}

		#endregion Instance Methods
	}
}
