using System;
using System.Data.Common;

namespace DALRINOR.Common.DB.PCL
{
	// These interfaces drive DB connections so they shouldn't have anything SQL Server Specific

	/// <summary>
	/// An interface used to create a connection to a database with the ability to clear the connection pool.
	/// </summary>
	public interface IDBConnectionProvider : ICloneable
	{
		/// <summary>
		/// Gets the legacy ADODB-specific connection string.
		/// </summary>
		string LegacyADODBConnectionString { get; }
		/// <summary>
		/// Gets the ADO.NET connection string.
		/// </summary>
		string ADONETConnectionString { get; }
		/// <summary>
		/// Gets the ADO.NET connection string safe for multi-threading when using DTC.
		/// </summary>
		string ADONETDTCSafeConnectionString { get; }

		// We can't really have DAL code or language services general w/r/t database implementation if we're going to include implementation-specific implementation methods
		SqlImplementation Implementation { get; }

		/// <summary>
		/// Creates a connection to the SqlDatabase.
		/// </summary>
		/// <returns>
		/// A SqlConnection to the SqlDatabase.
		/// </returns>
		DbConnection CreateConnection();
		/// <summary>
		/// Chooses among ADONET, ADONETDTCSafe and LegacyADODB, matching the three connection
		/// string properties above. The bool overload below chooses only between the two ADO.NET
		/// strings.
		/// </summary>
		DbConnection CreateConnection(ConnectionString conStringType);
		/// <summary>
		/// Creates a database connection (not Sql Database specific).
		/// </summary>
		/// <param name="dtcSafeConnection">If true will create a connection that is safe to run in multithreaded enviroments where a non DTC aware connection might blow up MSDTC.</param>
		/// <returns>A database connection</returns>
		DbConnection CreateConnection(bool dtcSafeConnection);
		/// <summary>
		/// Callers get a DbDataAdapter from the provider, so they need no provider-specific adapter
		/// type. SQLite and T-SQL implementations both sit behind this interface.
		/// </summary>
		DbDataAdapter CreateDataAdapter();
		/// <summary>
		/// selectCommand becomes the adapter's select command. Build it on a connection from this
		/// same provider so Fill runs against the intended database.
		/// </summary>
		DbDataAdapter CreateDataAdapter(DbCommand selectCommand);
		/// <summary>
		/// Gets the server.
		/// </summary>
		string Server { get; }
		/// <summary>
		/// Gets the database to use for this connection.
		/// </summary>
		string Database { get; }
		/// <summary>
		/// Gets the login user name for this datbase connection.
		/// </summary>
		string Username { get; }
		/// <summary>
		/// Gets the login password for this database connection.
		/// </summary>
		string Password { get; }
		/// <summary>
		/// Clear the connection pool
		/// </summary>
		void ClearAllPools();
		/// <summary>
		/// create A connectionProvider
		/// </summary>
		/// <param name="server">the server to connect to</param>
		/// <returns>a connection provider</returns>
		IDBConnectionProvider Clone(string server);
		/// <summary>
		/// create A connectionProvider
		/// </summary>
		/// <param name="server">the server to connect to</param>
		/// <param name="username">the username for accessing the database</param>
		/// <param name="password">the password for accessing the database</param>
		/// <returns>a connection provider</returns>
		IDBConnectionProvider Clone(string server, string username, string password);
		/// <summary>
		/// create A connectionProvider
		/// </summary>
		/// <param name="server">the server to connect to</param>
		/// <param name="database">the database</param>
		/// <param name="username">the username for accessing the database</param>
		/// <param name="password">the password for accessing the database</param>
		/// <returns>a connection provider</returns>
		IDBConnectionProvider Clone(string server, string database, string username, string password);
		/// <summary>
		/// Gets the Langauge Service
		/// </summary>
		ILanguageService LanguageService { get; }
	}
}
