namespace DALRINOR.Common.DB.PCL
{
	using System;
	using System.Data;
	using System.Data.Common;
	using System.Data.SqlClient;

	/// <summary>
	/// Interface for DB methods that aren't table-specific
	/// should eventually be consolodated with a lot of the ICommonDAL stuff
	/// </summary>
	public interface ICommonDbDAL : IDAL
	{
		void ImportTextFileToDatabase(string[] fileLines, string delimiter, string tableName, string importDescription, DbTransaction transaction, bool append);
		/// <summary>
		/// Maps a .NET type to the SqlDbType for a column of that type, the reverse direction of
		/// SQLToDotNETUtils.SqlToDotNetTypes.
		/// </summary>
		SqlDbType SqlDbTypeForDataType(Type type);
		bool TableExists(DbCommand emptyCommand, string tableName, bool useFuzyNameMatch);
		void RebuildDatabaseIndexes(IDBConnectionProvider connectionInfo, object invokerForm, bool allTables, int timoutSeconds );
	}
}
