namespace DALRINOR.Common.DB.PCL
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Data;
	using System.Reflection;

	/// <summary>
	/// These methods assist with converting structures from one type to another.
	/// </summary>
	public static class SQLToDotNETUtils
	{
		#region SQL to .NET methods

		/// <summary>
		/// Static map of SQL types to .NET types.
		/// </summary>
		public static Dictionary<SqlDbType, Type> SqlToDotNetTypes = new Dictionary<SqlDbType, Type>{
			{SqlDbType.BigInt,           typeof (long)           },
			{SqlDbType.Binary,           typeof (string)         },
			{SqlDbType.Bit,              typeof (bool)           },
			{SqlDbType.Char,             typeof (string)         },
			{SqlDbType.Date,             typeof (DateTime)       },
			{SqlDbType.DateTime,         typeof (DateTime)       },
			{SqlDbType.DateTime2,        typeof (DateTime)       },
			{SqlDbType.DateTimeOffset,   typeof (DateTimeOffset) },
			{SqlDbType.Decimal,          typeof (decimal)        },
			{SqlDbType.Float,            typeof (double)         },
			{SqlDbType.Image,            typeof (string)         },
			{SqlDbType.Int,              typeof (int)            },
			{SqlDbType.Money,            typeof (decimal)        },
			{SqlDbType.NChar,            typeof (string)         },
			{SqlDbType.NText,            typeof (string)         },
			{SqlDbType.NVarChar,         typeof (string)         },
			{SqlDbType.Real,             typeof (float)          },
			{SqlDbType.SmallDateTime,    typeof (DateTime)       },
			{SqlDbType.SmallInt,         typeof (short)          },
			{SqlDbType.SmallMoney,       typeof (decimal)        },
			{SqlDbType.Structured,       typeof (string)         },
			{SqlDbType.Text,             typeof (string)         },
			{SqlDbType.Time,             typeof (string)         },
			{SqlDbType.Timestamp,        typeof (string)         },
			{SqlDbType.TinyInt,          typeof (byte)           },
			{SqlDbType.UniqueIdentifier, typeof (Guid)           },
			{SqlDbType.VarBinary,        typeof (string)         },
			{SqlDbType.VarChar,          typeof (string)         },
			{SqlDbType.Variant,          typeof (string)         },
			{SqlDbType.Xml,              typeof (string)         }
		};

		/// <summary>
		/// Converts a value from SQL (in-data-source) format and converts it to .NET property format.
		/// </summary>
		/// <param name="obj">The SQL value to convert to .NET format.</param>
		/// <param name="type">The SQL type of the value.</param>
		/// <returns>The value in .NET format.</returns>
		public static object ToDotNET(object obj, SqlDbType type)
		{
			// Any IConvertible value, such as a number, string, bool or DateTime, goes through
			// Convert.ChangeType to the mapped .NET type. A type missing from SqlToDotNetTypes,
			// such as Udt, throws KeyNotFoundException. A null obj throws NullReferenceException
			// at GetType.
			if (obj.GetType().GetTypeInfo().ImplementedInterfaces.Any(typ => typ.Name == "IConvertible"))
			{
				// Conversion uses the current culture. Int with "42" gives 42, and Bit with "true"
				// gives true. Binary types map to string, so a string value under VarBinary stays
				// a string.
				return Convert.ChangeType(obj, SqlToDotNetTypes[type]);
			}

			if ((type == SqlDbType.VarBinary) ||
				(type == SqlDbType.Binary) ||
				(type == SqlDbType.Image) ||
				(type == SqlDbType.Timestamp) ||
				(type == SqlDbType.UniqueIdentifier))
			{
				// Byte arrays are not IConvertible. For binary types they come back unchanged.
				return obj;
			}

			// Other non-IConvertible values end here, for example a DateTimeOffset.
			throw new InvalidCastException("This object wasn't convertable; you'll need to handle it manually.");
		}
		#endregion
	}
}
