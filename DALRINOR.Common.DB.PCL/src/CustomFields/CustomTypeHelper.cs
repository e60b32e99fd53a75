namespace DALRINOR.Common.DB.PCL.CustomFields
{
	using System;
	using System.Data;
	using DALRINOR.Common.DB.PCL.CustomFields;

	/// <summary>
	/// This class contains methods and role specific to a custom field value and its type
	/// </summary>
	public static class CustomTypeHelper
	{
		/// <summary>
		/// given a custom type - returns a default SQLType value
		/// </summary>
		/// <param name="type">the SQL type of the custom type</param>
		/// <returns>a string value represnetation of a default of this type</returns>
		public static string GetDefaultValue(SqlDbType type)
		{
			// Returns SQL literal text, not .NET values. Strings and dates come quoted, such as
			// '1/1/1900', and numbers come bare. Unlisted types, such as NVarChar, throw
			// ArgumentOutOfRangeException.
			switch (type)
			{
				case SqlDbType.BigInt:
					return "0";
				case SqlDbType.Binary:
					return "0";
				case SqlDbType.Bit:
					return "0";
				case SqlDbType.Char:
					return "''";
				case SqlDbType.DateTime:
					return "'1/1/1900'";
				case SqlDbType.Decimal:
					return "0";
				case SqlDbType.Float:
					return "0";
				case SqlDbType.Int:
					return "0";
				case SqlDbType.Real:
					return "0.0";
				case SqlDbType.SmallDateTime:
					return "'1/1/1900'";
				case SqlDbType.VarChar:
					return "''";
				case SqlDbType.Date:
					return "'1/1/1900'";
				case SqlDbType.DateTime2:
					return "'1/1/1900'";
				default:
					throw new ArgumentOutOfRangeException(nameof(type), type, null);
			}
		}
	}
}
