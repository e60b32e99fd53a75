/*
 * Turns a raw database value into a .NET value chosen by its SqlDbType, mostly by parsing
 * value.ToString().
 */
using System;

namespace DALRINOR.Entity.Storage.Core.DAL
{
	public static class SQLConvert
	{
		public static object ToDotNet(object value, System.Data.SqlDbType dbType, Type piPropertyType)
		{
			switch (dbType)
			{
				case System.Data.SqlDbType.Int:
					int intVal;
					// Int and TinyInt fall back to 0 when parsing fails, and the two date types
					// fall back to 1/1/1900. SmallInt, Decimal and Float use Parse, so bad text
					// throws FormatException.
					if (Int32.TryParse(value.ToString(), out intVal))
						return intVal;

					return 0;
				case System.Data.SqlDbType.VarChar:
					return value.ToString();
				case System.Data.SqlDbType.SmallDateTime:
					DateTime shortDateVal;
					if (DateTime.TryParse(value.ToString(), out shortDateVal))
						return shortDateVal;

					return DateTime.Parse("1/1/1900");
				case System.Data.SqlDbType.DateTime:
					DateTime dateVal;
					if (DateTime.TryParse(value.ToString(), out dateVal))
						return dateVal;

					return DateTime.Parse("1/1/1900");
				case System.Data.SqlDbType.TinyInt:
					byte bVal;
					if (Byte.TryParse(value.ToString(), out bVal))
						return bVal;

					return (byte) 0;
				case System.Data.SqlDbType.Bit:
					// Numeric bits are true only when they equal 1, so 2L gives false. Text must
					// parse as a Boolean word, so "1" throws.
					if (value is long)
						return (long) value == 1;
					if (value is int)
						return (int) value == 1;
					if (value is string)
						return Boolean.Parse((string) value);

					return Boolean.Parse(value.ToString());
				case System.Data.SqlDbType.SmallInt:
					return Int16.Parse(value.ToString());
				case System.Data.SqlDbType.Decimal:
					// Decimal columns become decimal only when the target property is decimal. Any
					// other target type gets a double.
					if (piPropertyType == typeof(decimal))
						return Decimal.Parse(value.ToString());

					return Double.Parse(value.ToString());
				case System.Data.SqlDbType.Binary:
					return value;
				case System.Data.SqlDbType.VarBinary:
					return value;
				case System.Data.SqlDbType.Float:
					return Double.Parse(value.ToString());
				default:
					throw new ArgumentOutOfRangeException(nameof(dbType), dbType, null);
			}
		}
	}
}
