/*
 * Describes one expected column of a delimited text file and validates raw values read for it.
 * Every constructor chains into the five-argument one. The shorter ones default the index to
 * NO_COLUMN_INDEX, required to false, the type to object and the length limit to 0. IsExpectedType
 * checks that a value parses as the expected type, and StringIsLessThanMaxLength checks the length
 * of string values.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;

namespace VELVATEC.Common.Forms
{
	/// <summary>
	/// TextFileParserColumnMapping defines each column
	/// that is expected to be found in a tab-delimited
	/// or comma-delimited file.
	/// </summary>
	[Serializable]
	public class TextFileParserColumnMapping
	{
		/// <summary>
		/// Value -1 marks a column that has no position in the text file; the index field and the
		/// index-less constructors start from it.
		/// </summary>
		public static readonly int NO_COLUMN_INDEX = -1;

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="TextFileParserColumnMapping"/> class.
		/// </summary>
		/// <param name="columnName">Name of the column.</param>
		/// <param name="textFileColumnIndex">Index of the text file column.</param>
		/// <param name="required">if set to <c>true</c> [required].</param>
		/// <param name="expectedType">The expected type of the column values.</param>
		/// <param name="maxStringLength">The maximum string length.</param>
		public TextFileParserColumnMapping(string columnName, int textFileColumnIndex, bool required, Type expectedType,
										   short maxStringLength)
		{
			this._ColumnName = columnName;
			this._TextFileColumnIndex = textFileColumnIndex;
			this._Required = required;
			this._ExpectedType = expectedType;
			// A maxStringLength of 0 means no limit, since StringIsLessThanMaxLength then returns
			// true.
			this._MaxStringLength = maxStringLength;
		}

		/// <summary>
		/// Without an explicit index the column starts unplaced, and TextFileColumnIndex can be set
		/// later.
		/// </summary>
		public TextFileParserColumnMapping(string columnName, bool required)
			:
			this(columnName, NO_COLUMN_INDEX, required, typeof (object), 0)
		{
		}

		public TextFileParserColumnMapping(string columnName, bool required, Type expectedType)
			:
			this(columnName, NO_COLUMN_INDEX, required, expectedType, 0)
		{
		}

		public TextFileParserColumnMapping(string columnName, bool required, Type expectedType, short maxStringLength)
			:
			this(columnName, NO_COLUMN_INDEX, required, expectedType, maxStringLength)
		{
		}

		public TextFileParserColumnMapping(string columnName)
			:
			this(columnName, NO_COLUMN_INDEX, false, typeof (object), 0)
		{
		}

		public TextFileParserColumnMapping(string columnName, int textFileColumnIndex)
			:
			this(columnName, textFileColumnIndex, false, typeof (object), 0)
		{
		}

		public TextFileParserColumnMapping(string columnName, int textFileColumnIndex, Type expectedType)
			:
			this(columnName, textFileColumnIndex, false, expectedType, 0)
		{
		}

		public TextFileParserColumnMapping(string columnName, int textFileColumnIndex, Type expectedType,
										   short maxStringLength)
			:
			this(columnName, textFileColumnIndex, false, expectedType, maxStringLength)
		{
		}

		#endregion Constructors

		#region Fields
		private string _ColumnName = null;
		private Type _ExpectedType = null;
		private short _MaxStringLength = 0;
		private bool _Required = false;
		private int _TextFileColumnIndex = NO_COLUMN_INDEX;

		#endregion Fields

		#region Instance Properties

		[DataMember()]
		public string ColumnName
		{
			[DebuggerStepThrough]
			get { return this._ColumnName; }
			set
			{
				if(this._ColumnName != value)
				{
					this._ColumnName = value;
				}
			}
		}

		[DataMember()]
		public Type ExpectedType
		{
			[DebuggerStepThrough]
			get { return this._ExpectedType; }
			set
			{
				if(this._ExpectedType != value)
				{
					this._ExpectedType = value;
				}
			}
		}

		[DataMember()]
		public short MaxStringLength
		{
			[DebuggerStepThrough]
			get { return this._MaxStringLength; }
			set
			{
				if(this._MaxStringLength != value)
				{
					this._MaxStringLength = value;
				}
			}
		}

		/// <summary>
		/// Required has no setter, so it stays as the constructor set it.
		/// </summary>
		[DataMember()]
		public bool Required
		{
			[DebuggerStepThrough]
			get { return this._Required; }
		}

		[DataMember()]
		public int TextFileColumnIndex
		{
			[DebuggerStepThrough]
			get { return this._TextFileColumnIndex; }
			set
			{
				if(this._TextFileColumnIndex != value)
				{
					this._TextFileColumnIndex = value;
				}
			}
		}

		#endregion Instance Properties

		#region Instance Methods
		/// <summary>
		/// Determines whether [is expected type] [the specified value].
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>
		/// 	<c>true</c> if [is expected type] [the specified value]; otherwise, <c>false</c>.
		/// </returns>
		public bool IsExpectedType(object value)
		{
			string valueStr = value.ToSafeString();

			// An empty value passes for an optional column whatever the expected type. For a
			// required column it falls through, so an empty string fails the numeric, bool and
			// date checks but still passes for string or object.
			if(valueStr.IsNullOrEmpty() && !this._Required)
			{
				return true;
			}

			if(this._ExpectedType == typeof (int))
			{
				int intVal;
				// Only parse success matters; the parsed value is discarded, and TryParse follows
				// the current culture's number and date formats.
				return (int.TryParse(valueStr, out intVal));
			}

			if(this._ExpectedType == typeof (short))
			{
				short shortVal;
				return (short.TryParse(valueStr, out shortVal));
			}

			if(this._ExpectedType == typeof (byte))
			{
				byte bteVal;
				// Range counts: "300" passes the int and short checks but fails here, since byte
				// holds 0 to 255.
				return (byte.TryParse(valueStr, out bteVal));
			}

			if(this._ExpectedType == typeof (bool))
			{
				bool blnValue;
				// bool.TryParse accepts "true" or "false" in any letter case; "1" or "yes" fail.
				return (bool.TryParse(valueStr, out blnValue));
			}

			if(this._ExpectedType == typeof (decimal))
			{
				decimal dValue;
				return (decimal.TryParse(valueStr, out dValue));
			}

			if(this._ExpectedType == typeof (DateTime))
			{
				DateTime dtVal;
				return (DateTime.TryParse(valueStr, out dtVal));
			}

			if(this._ExpectedType == typeof (string))
			{
				return true;
			}

			if(this._ExpectedType == typeof (object))
			{
				return true;
			}

			// Any other expected type, such as long or double, throws here instead of returning
			// false.
			throw new DALRINORCommonPortableException(String.Format("Unexpected type: {0} has not been accounted for.",
																	   this._ExpectedType));
		}

		/// <summary>
		/// Strings the is less than max length.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public bool StringIsLessThanMaxLength(object value)
		{
			// Zero means unlimited, and columns not typed as string are never length-checked.
			if(_MaxStringLength == 0)
			{
				return true;
			}

			if(this._ExpectedType != typeof (string))
			{
				return true;
			}

			string valueStr = value.ToSafeString();

			// The limit is inclusive: with MaxStringLength 5, "abcde" passes and "abcdef" fails.
			return (valueStr.Length <= _MaxStringLength);
		}
		public override string ToString()
		{
			// An unplaced column shows as, for example, "Name: Id, TextCol: -1".
			return String.Format("Name: {0}, TextCol: {1}", this._ColumnName, this._TextFileColumnIndex);
		}

		#endregion Instance Methods
	}
}
