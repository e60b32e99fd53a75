/*
 * SQLLanguageService is a static registry with two slots for dialect services. Install fills a
 * slot by dialect, and GetImplementation returns it, throwing when the slot is still empty, so
 * Install has to run first. SQLToDotNETUtils maps SqlDbType values to .NET types and converts
 * values to them. Binary, character and time types map to String.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using DALRINOR.Common.DB.PCL;

namespace DALRINOR.Entity.Storage.Core
{
	public static class SQLLanguageService
	{
		public static void Install(ISQLLanguageService service, SqlImplementation language)
		{
			switch (language)
			{
				// Unknown is stored as the SQLite service. TSQL and MySql share one slot, so
				// whichever of the two is installed last replaces the other, and any repeated
				// install overwrites its slot.
				case SqlImplementation.Unknown:
					SQLite = service;
					return;

				case SqlImplementation.TSQL:
				case SqlImplementation.MySql:
					TSQL = service;
					return;

				default:
					throw new ArgumentOutOfRangeException(nameof(language), language, null);
			}
		}

		public static ISQLLanguageService TSQL { get; private set; }
		public static ISQLLanguageService SQLite { get; private set; }

		public static ISQLLanguageService GetImplementation(SqlImplementation implementation)
		{
			switch (implementation)
			{
				// This uses the same slot mapping as Install, so asking for MySql returns the
				// service held in the TSQL slot.
				case SqlImplementation.Unknown:
					if (SQLite == null)
						throw new ArgumentOutOfRangeException(nameof(implementation), implementation,
							$"SQL implementation [{implementation}] not installed.");
					return SQLite;

				case SqlImplementation.TSQL:
				case SqlImplementation.MySql:
					if (TSQL == null)
						throw new ArgumentOutOfRangeException(nameof(implementation), implementation,
							$"SQL implementation [{implementation}] not installed.");
					return TSQL;

				default:
					throw new ArgumentOutOfRangeException(nameof(implementation), implementation, null);
			}
		}
	}

	public static class SQLToDotNETUtils
	{
		public static Dictionary<System.Data.SqlDbType, Type> SqlToDotNetTypes = new Dictionary
			<System.Data.SqlDbType, Type>
			{
				{System.Data.SqlDbType.BigInt, typeof(Int64)},
				{System.Data.SqlDbType.Binary, typeof(String)}, //byte[]
				{System.Data.SqlDbType.Bit, typeof(Boolean)},
				{System.Data.SqlDbType.Char, typeof(String)}, //char[]
				{System.Data.SqlDbType.Date, typeof(DateTime)},
				{System.Data.SqlDbType.DateTime, typeof(DateTime)},
				{System.Data.SqlDbType.DateTime2, typeof(DateTime)},
				{System.Data.SqlDbType.DateTimeOffset, typeof(DateTimeOffset)},
				{System.Data.SqlDbType.Decimal, typeof(Decimal)},
				{System.Data.SqlDbType.Float, typeof(Double)},
				{System.Data.SqlDbType.Image, typeof(String)}, //byte[]
				{System.Data.SqlDbType.Int, typeof(Int32)},
				{System.Data.SqlDbType.Money, typeof(Decimal)},
				{System.Data.SqlDbType.NChar, typeof(String)}, //char[]
				{System.Data.SqlDbType.NText, typeof(String)}, //char[]
				{System.Data.SqlDbType.NVarChar, typeof(String)}, //char[]
				{System.Data.SqlDbType.Real, typeof(Single)},
				{System.Data.SqlDbType.SmallDateTime, typeof(DateTime)},
				{System.Data.SqlDbType.SmallInt, typeof(Int16)},
				{System.Data.SqlDbType.SmallMoney, typeof(Decimal)},
				{System.Data.SqlDbType.Structured, typeof(String)},
				{System.Data.SqlDbType.Text, typeof(String)}, //char[]
				{System.Data.SqlDbType.Time, typeof(String)}, //TimeSpan
				{System.Data.SqlDbType.Timestamp, typeof(String)}, //byte[]
				{System.Data.SqlDbType.TinyInt, typeof(Byte)},
				{System.Data.SqlDbType.UniqueIdentifier, typeof(Guid)},
				{System.Data.SqlDbType.VarBinary, typeof(String)}, //byte[]
				{System.Data.SqlDbType.VarChar, typeof(String)}, //char[]
				{System.Data.SqlDbType.Variant, typeof(String)}, //Object
				{System.Data.SqlDbType.Xml, typeof(String)}, //Xml
			};

		/// <summary>
		/// Any value that implements IConvertible is converted with Convert.ChangeType to the
		/// mapped type. For example, "12" with Int gives 12, and 5 with Bit gives true. A type that
		/// is not in the table, such as Udt, throws KeyNotFoundException. A null obj throws when
		/// GetType is called.
		/// </summary>
		public static object ToDotNET(object obj, System.Data.SqlDbType type)
		{
			var types = obj.GetType().GetTypeInfo().ImplementedInterfaces;

			foreach (var t in types)
			{
				if (t.Name == "IConvertible")
					return Convert.ChangeType(obj, SqlToDotNetTypes[type]);
			}

			// Values that are not convertible, such as byte[] or Guid, are returned unchanged only
			// for the binary, timestamp and unique-identifier types. Any other type throws
			// InvalidCastException.
			switch (type)
			{
				case System.Data.SqlDbType.VarBinary:
				case System.Data.SqlDbType.Binary:
				case System.Data.SqlDbType.Image:
				case System.Data.SqlDbType.Timestamp:
				case System.Data.SqlDbType.UniqueIdentifier:
					return obj;

				default:
					throw new InvalidCastException("This object wasn't convertable; you'll need to handle it manually.");
			}
		}
	}
}
