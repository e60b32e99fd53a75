using System;
using System.Data;

namespace DALRINOR.Common.DB.PCL.DAL
{
	/// <summary>
	/// Represents methods used for SQL database type conversions.
	/// </summary>
	public static class SQLConvert
	{
		/// <summary>
		/// Converts a value received from the SQL database (and, in this case, what we'd consider to be a 'raw value')
		/// and casts it as a type appropriate for a .NET object.
		/// </summary>
		/// <param name="value">The database value to cast.</param>
		/// <param name="dbType">The value database's type.</param>
		/// <param name="piPropertyType">The .NET type of the object we're trying to put the value into.</param>
		/// <returns>The value converted for the .NET property.</returns>
		public static object ToDotNet(object value, SqlDbType dbType, System.Type piPropertyType)
		{
			// Every branch calls value.ToString() or tests the value's type, so a null value
			// throws. DBNull turns into an empty string.
			switch (dbType)
			{
				case SqlDbType.Int:
					int i;
					// Text that does not parse, including DBNull's empty string, yields 0.
					if (int.TryParse(value.ToString(), out i))
						return i;
					else
						return 0;
				case SqlDbType.VarChar:
					return value.ToString();
				case SqlDbType.SmallDateTime:
					System.DateTime s;
					// Parsing uses the current culture. Failures fall back to 1/1/1900, the same
					// default CustomTypeHelper writes for date columns.
					if (System.DateTime.TryParse(value.ToString(), out s))
						return s;
					else
						return System.DateTime.Parse( "1/1/1900" );
				case SqlDbType.DateTime:
					System.DateTime dt;
					if (value is System.DateTime)
						return value;
					if (System.DateTime.TryParse(value.ToString(), out dt))
						return dt;
					else
						return System.DateTime.Parse( "1/1/1900" );
				case SqlDbType.TinyInt:
					byte b;
					if( byte.TryParse( value.ToString(), out b ) )
						return b;
					else
						return (byte)0;
				case SqlDbType.Bit:
					// Numeric bits are true only when exactly 1, so 2 gives false. Strings must
					// read True or False, in any case; the string "1" throws FormatException.
					if (value is long)
						return (long)value == 1;
					if (value is int)
						return (int)value == 1;
					if (value is string)
						return bool.Parse((string) value);
					if (value is DBNull)
						return false;
					return bool.Parse(value.ToString());
				case SqlDbType.SmallInt:
					short sh;
					if (short.TryParse(value.ToString(), out sh))
						return sh;
					else
						return (short)0;
				case SqlDbType.Decimal:
					// piPropertyType is consulted only here. A decimal property gets a decimal;
					// any other property type gets a double.
					if( value is DBNull )
						return piPropertyType == typeof( decimal ) ? (object)0m : 0d;
					if( piPropertyType == typeof( decimal ) )
						return decimal.Parse( value.ToString() );
					else
						return double.Parse( value.ToString() );
				// Binary data passes through unconverted.
				case SqlDbType.Binary:
					return value;
				case SqlDbType.VarBinary:
					return value;
				case SqlDbType.Float:
					double f;
					if (double.TryParse(value.ToString(), out f))
						return f;
					else
						return 0d;
				// These types are listed but not converted; they throw just like unknown types.
				case SqlDbType.BigInt:
				case SqlDbType.Char:
				case SqlDbType.Image:
				case SqlDbType.Money:
				case SqlDbType.NChar:
				case SqlDbType.NText:
				case SqlDbType.NVarChar:
				case SqlDbType.Real:
				case SqlDbType.UniqueIdentifier:
				case SqlDbType.SmallMoney:
				case SqlDbType.Text:
				case SqlDbType.Timestamp:
				case SqlDbType.Variant:
				case SqlDbType.Xml:
				case SqlDbType.Udt:
				case SqlDbType.Structured:
				case SqlDbType.Date:
				case SqlDbType.Time:
				case SqlDbType.DateTime2:
				case SqlDbType.DateTimeOffset:
					throw new ArgumentOutOfRangeException(nameof(dbType), dbType, null);
				default:
					throw new ArgumentOutOfRangeException(nameof(dbType), dbType, null);
			}
		}
	}
}
