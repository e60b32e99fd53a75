using System;

namespace DALRINOR.Common.DB.PCL
{
	/// <summary>
	/// Helper to install an ILanguageService
	/// </summary>
	public static class SQLLanguageService
	{
		/// <summary>
		/// Intalls the service into the specified LanguageInstance
		/// </summary>
		/// <param name="service">The IDBConnectionProvider whose LanguageService will get installed</param>
		/// <param name="language">The language whose LanguageService will get installed</param>
		public static void Install(ISQLLanguageService service, SqlImplementation language)
		{
			// sqlDatabase and MsAccessSChema share the TSQL slot, so installing for either
			// replaces the service for both.
			switch (language)
			{
				case SqlImplementation.sqLite:
					SQLite = service;
					break;
				case SqlImplementation.sqlDatabase:
				case SqlImplementation.MsAccessSChema:
					TSQL= service;
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(language), language, null);
			}
		}

		/// <summary>
		/// Null until Install runs for a matching implementation; a later Install overwrites it.
		/// </summary>
		public static ISQLLanguageService TSQL { get; private set; }
		public static ISQLLanguageService SQLite { get; private set; }

		public static ISQLLanguageService GetImplementation(SqlImplementation implementation)
		{
			switch (implementation)
			{
				case SqlImplementation.sqLite:
					// An implementation that was never installed throws instead of returning null.
					if (SQLite== null) throw new ArgumentOutOfRangeException(nameof(implementation), implementation, $"SQL implementation [{implementation}] not installed.");
					return SQLite;
				case SqlImplementation.sqlDatabase:
				case SqlImplementation.MsAccessSChema:
					if (TSQL == null) throw new ArgumentOutOfRangeException(nameof(implementation), implementation, $"SQL implementation [{implementation}] not installed.");
					return TSQL;
				default:
					throw new ArgumentOutOfRangeException(nameof(implementation), implementation, null);
			}
		}
	}
}
