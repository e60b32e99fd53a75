/*
 * Static helpers for SQL Server schema work, with TableExists also handling SQLite: existence
 * checks, drops, and script or column lookups for tables, views, indexes, procedures and
 * functions. It also exports and imports delimited tables, maintains indexes and keeps two XML
 * settings files. Most operations form an overload chain: the provider overload opens a connection
 * with a transaction or LocalTransactionScope, the middle overload creates a command on it, and
 * the command overload runs SQL on a Clone of that command. Function, procedure and table drops
 * and the script getters check existence first and return quietly when the object is absent.
 * Settings getters migrate a legacy .dat file to XML before loading.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using DALRINOR.Common.Extensions;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.Common.WinForms;
using DALRINOR.Common.DB.PCL;
using static DALRINOR.Common.DB.PCL.DALUtils;
using DALRINOR.Entity.Storage.TSQL;


namespace VELVATEC.Common.DB {

   public static class CommonDBUtils {
	  /// <summary>
	  /// Cache for InsertCommandRegEx. It is built on first access and then reused by every
	  /// identity-column import.
	  /// </summary>
	  private static Regex _InsertCommandRegEx;

	  /// <summary>
	  /// Opens its own connection and transaction, drops through the transaction overload, then
	  /// commits. An exception before Commit leaves the transaction uncommitted when it is
	  /// disposed.
	  /// </summary>
	  public static void DropFunction(IDBConnectionProvider connectionBuilder, string functionName) {
		 if(connectionBuilder == null)
			throw new ArgumentNullException("connectionBuilder");
		 if(string.IsNullOrEmpty(functionName))
			throw new ArgumentNullException("functionName");

		 using(var conn = connectionBuilder.CreateConnection(true)) {
			conn.Open();

			using(var trans = conn.BeginTransaction()) {
			   CommonDBUtils.DropFunction(trans, functionName);
			   trans.Commit();
			}

			conn.Close();
		 }
	  }

	  public static void DropFunction(DbTransaction transaction, string functionName) {
		 if(transaction == null)
			throw new ArgumentNullException("transaction", "Parameter 'transaction' can not be null.");
		 else if(string.IsNullOrEmpty(functionName))
			throw new ArgumentNullException("functionName", "Parameter 'functionName' can not be null.");

		 using(DbCommand cmd = transaction.Connection.CreateCommand()) {
			// Enlisting is required: SqlClient refuses to run a command without its Transaction
			// set on a connection that has a pending local transaction.
			cmd.Transaction = transaction;
			DropFunction(cmd, functionName);
		 }
	  }

	  /// <summary>
	  /// Returns without error when the function is absent, so calling it twice for the same name
	  /// is harmless. The existence check and the DROP run through the same command, so both see
	  /// the same transaction.
	  /// </summary>
	  public static void DropFunction(DbCommand emptyCommand, string functionName) {
		 if(emptyCommand == null)
			throw new ArgumentNullException("emptyCommand", "Parameter 'emptyCommand' can not be null.");
		 else if(string.IsNullOrEmpty(functionName))
			throw new ArgumentNullException("functionName", "Parameter 'functionName' can not be null.");

		 if(!CommonDBUtils.FunctionExists(emptyCommand, functionName)) {
			return;
		 }

		 using(var cmd = emptyCommand.Clone()) {
			cmd.CommandType = CommandType.Text;
			// The name is inserted verbatim, so it may carry a schema or brackets. For example
			// "dbo.fnX" gives "DROP FUNCTION dbo.fnX".
			cmd.CommandText = "DROP FUNCTION " + functionName;
			cmd.ExecuteNonQuery();
		 }
	  }

	  /// <summary>
	  /// Inside an ambient LocalTransactionScope, the drop runs on a scope built from the provider,
	  /// and that scope is then completed. Otherwise it runs on a fresh provider connection, which
	  /// the connection overload opens and closes. Nothing checks that the index exists, so
	  /// dropping a missing index surfaces the server's error.
	  /// </summary>
	  public static void DropIndex(IDBConnectionProvider connectionProvider, string indexName, string tableName) {
		 if(connectionProvider == null)
			throw new ArgumentNullException("connectionProvider", "Parameter 'connectionProvider' can not be null.");
		 else if(string.IsNullOrEmpty(indexName))
			throw new ArgumentNullException("indexName", "Parameter 'indexName' can not be null.");
		 else if(string.IsNullOrEmpty(tableName))
			throw new ArgumentNullException("tableName", "Parameter 'tableName' can not be null.");

		 if(LocalTransactionScope.IsScopeCurrentlyDefined) {
			using(var scope = new LocalTransactionScope(connectionProvider)) {
			   CommonDBUtils.DropIndex(scope.Connection, indexName, tableName);
			   scope.Complete();
			}
		 } else {
			using(DbConnection connection = connectionProvider.CreateConnection(true)) {
			   CommonDBUtils.DropIndex(connection, indexName, tableName);
			}
		 }
	  }

	  public static void DropIndex(DbConnection connection, string indexName, string tableName) {
		 if(connection == null)
			throw new ArgumentNullException("connection", "Parameter 'connection' can not be null.");
		 else if(string.IsNullOrEmpty(indexName))
			throw new ArgumentNullException("indexName", "Parameter 'indexName' can not be null.");
		 else if(string.IsNullOrEmpty(tableName))
			throw new ArgumentNullException("tableName", "Parameter 'tableName' can not be null.");

		 // Records whether the caller's connection was already open. Only a connection opened here
		 // is closed again, so a connection the caller passed in open stays open afterwards.
		 bool closeConnection = connection.State == ConnectionState.Open;
		 if(!closeConnection)
			connection.Open();

		 using(DbCommand cmd = connection.CreateCommand()) {
			CommonDBUtils.DropIndex(cmd, indexName, tableName);
		 }

		 if(!closeConnection)
			connection.Close();
	  }

	  /// <summary>
	  /// Relies on the CreateCommand extension on the transaction to produce the command that is
	  /// passed on.
	  /// </summary>
	  public static void DropIndex(DbTransaction transaction, string indexName, string tableName) {
		 if(transaction == null)
			throw new ArgumentNullException("connectionProvider", "Parameter 'connectionProvider' can not be null.");
		 else if(string.IsNullOrEmpty(indexName))
			throw new ArgumentNullException("indexName", "Parameter 'indexName' can not be null.");
		 else if(string.IsNullOrEmpty(tableName))
			throw new ArgumentNullException("tableName", "Parameter 'tableName' can not be null.");

		 using(DbCommand cmd = transaction.CreateCommand()) {
			CommonDBUtils.DropIndex(cmd, indexName, tableName);
		 }
	  }

	  public static void DropIndex(DbCommand command, string indexName, string tableName) {
		 if(command == null)
			throw new ArgumentNullException("command", "Parameter 'command' can not be null.");
		 else if(string.IsNullOrEmpty(indexName))
			throw new ArgumentNullException("indexName", "Parameter 'indexName' can not be null.");
		 else if(string.IsNullOrEmpty(tableName))
			throw new ArgumentNullException("tableName", "Parameter 'tableName' can not be null.");

		 // Example: indexName "IX_A" and tableName "dbo.T" give "DROP INDEX IX_A ON dbo.T". Both
		 // names go into the text exactly as given.
		 string sql = "DROP INDEX " + indexName + " ON " + tableName; //no IF EXISTS in Sql-2000 and before

		 DAL.Inline.ExecuteNonQuery(command, sql);
	  }

	  /// <summary>
	  /// Same pattern as DropFunction: a private connection and transaction, committed only when
	  /// the drop succeeds.
	  /// </summary>
	  public static void DropStoredProcedure(IDBConnectionProvider connectionBuilder, string procedureName) {
		 if(connectionBuilder == null)
			throw new ArgumentNullException("connectionBuilder", "Parameter 'connectionBuilder' can not be null.");
		 else if(string.IsNullOrEmpty(procedureName))
			throw new ArgumentNullException("procedureName", "Parameter 'procedureName' can not be null.");

		 using(var conn = connectionBuilder.CreateConnection(true)) {
			conn.Open();

			using(var trans = conn.BeginTransaction()) {
			   CommonDBUtils.DropStoredProcedure(trans, procedureName);
			   trans.Commit();
			}

			conn.Close();
		 }
	  }

	  public static void DropStoredProcedure(DbTransaction transaction, string procedureName) {
		 if(transaction == null)
			throw new ArgumentNullException("transaction", "Parameter 'transaction' can not be null.");
		 else if(string.IsNullOrEmpty(procedureName))
			throw new ArgumentNullException("procedureName", "Parameter 'procedureName' can not be null.");

		 using(DbCommand cmd = transaction.Connection.CreateCommand()) {
			cmd.Transaction = transaction;
			CommonDBUtils.DropStoredProcedure(cmd, procedureName);
		 }
	  }

	  /// <summary>
	  /// The command comes from the scope's connection. The scope is neither completed nor disposed
	  /// here, so its owner decides the outcome.
	  /// </summary>
	  public static void DropStoredProcedure(LocalTransactionScope lts, string procedureName) {
		 if(lts == null)
			throw new ArgumentNullException("lts", "Parameter 'lts' can not be null.");
		 else if(string.IsNullOrEmpty(procedureName))
			throw new ArgumentNullException("procedureName", "Parameter 'procedureName' can not be null.");

		 using(DbCommand cmd = lts.Connection.CreateCommand()) {
			CommonDBUtils.DropStoredProcedure(cmd, procedureName);
		 }
	  }

	  public static void DropStoredProcedure(DbCommand emptyCommand, string procedureName) {
		 if(emptyCommand == null)
			throw new ArgumentNullException("emptyCommand", "Parameter 'emptyCommand' can not be null.");
		 else if(string.IsNullOrEmpty(procedureName))
			throw new ArgumentNullException("procedureName");

		 // The existence check goes through RoutineExists, which strips brackets and accepts
		 // "schema.name". The DROP below still uses the name exactly as passed.
		 if(!CommonDBUtils.StoredProcedureExists(emptyCommand, procedureName)) {
			return;
		 }

		 using(var cmd = emptyCommand.Clone()) {
			cmd.CommandType = CommandType.Text;
			cmd.CommandText = "DROP PROCEDURE " + procedureName;
			cmd.ExecuteNonQuery();
		 }
	  }

	  /// <summary>
	  /// Unlike DropIndex, the no-scope branch wraps the drop in its own transaction and commits
	  /// it. tableName is only validated further down the chain, so a null name throws
	  /// ArgumentNullException only after the connection has been opened.
	  /// </summary>
	  public static void DropTable(IDBConnectionProvider connectionProvider, string tableName) {
		 if(connectionProvider == null)
			throw new ArgumentNullException("connectionProvider");

		 if(LocalTransactionScope.IsScopeCurrentlyDefined) {
			using(LocalTransactionScope scope = new LocalTransactionScope(connectionProvider)) {
			   using(var cmd = scope.CreateCommand()) {
				  CommonDBUtils.DropTable(cmd, tableName);
			   }
			   scope.Complete();
			}
		 } else {
			using(var conn = connectionProvider.CreateConnection(true)) {
			   conn.Open();

			   using(var trans = conn.BeginTransaction()) {
				  CommonDBUtils.DropTable(trans, tableName);
				  trans.Commit();
			   }

			   conn.Close();
			}
		 }
	  }

	  /// <summary>
	  /// Leaves tableName validation to the command overload.
	  /// </summary>
	  public static void DropTable(DbTransaction transaction, string tableName) {
		 if(transaction == null)
			throw new ArgumentNullException("sqlTransaction");

		 using(DbCommand cmd = transaction.Connection.CreateCommand()) {
			cmd.Transaction = transaction;
			CommonDBUtils.DropTable(cmd, tableName);
		 }
	  }

	  public static void DropTable(DbCommand emptyCommand, string tableName) {
		 if(emptyCommand == null)
			throw new ArgumentNullException("emptyCommand", "Parameter 'emptyCommand' can not be null.");
		 else if(string.IsNullOrEmpty(tableName))
			throw new ArgumentNullException("tableName");

		 // Uses the exact-name TableExists. On SQL Server it excludes views, so a view of that
		 // name is not dropped as a table.
		 if(!CommonDBUtils.TableExists(emptyCommand, tableName)) {
			return;
		 }

		 using(DbCommand cmd = emptyCommand.Clone()) {
			cmd.CommandType = CommandType.Text;
			cmd.CommandText = "DROP TABLE " + tableName;
			cmd.ExecuteNonQuery();
		 }
	  }

	  /// <summary>
	  /// Builds the whole file in memory, then writes it in one call, replacing any existing file.
	  /// The argument checks throw directly. Any failure inside the try, such as a missing folder,
	  /// is rethrown as a plain Exception that carries the original as its inner exception.
	  /// </summary>
	  public static void ExportTableToFile(DataTable table, string exportFile, char delimiter, bool includeHeader) {
		 if(table == null)
			throw new ArgumentNullException("table", "Parameter 'table' can not be null.");
		 else if(exportFile.IsNullOrEmpty())
			throw new ArgumentNullException("exportFile", "Parameter 'exportFile' can not be null.");

		 try {
			StringBuilder sb = new StringBuilder();

			if(includeHeader) {
			   // A delimiter goes before every name except the first. For example, columns Id and
			   // Name with ',' give "Id,Name".
			   string headingLine = string.Empty;
			   foreach(DataColumn column in table.Columns) {
				  if(!headingLine.IsNullOrEmpty())
					 headingLine += delimiter.ToString();
				  headingLine += column.ColumnName;
			   }
			   sb.AppendLine(headingLine);
			}

			int columnCount = table.Columns.Count;

			foreach(DataRow row in table.Rows) {
			   string dataLine = string.Empty;

			   for(int colIdx = 0; colIdx < columnCount; colIdx++) {
				  if(colIdx > 0)
					 dataLine += delimiter.ToString();

				  // Each cell is turned into text with ToSafeString before the type-specific
				  // formatting below.
				  string fieldData = row[colIdx].ToSafeString();

				  // Bool cells are written as digits. "True" parses to true and becomes "1". Text
				  // that fails to parse leaves newBool false and becomes "0". The importer reads
				  // only "1" as true, so both sides agree.
				  if(table.Columns[colIdx].DataType == typeof(bool)) {
					 bool newBool;
					 bool.TryParse(fieldData, out newBool);
					 fieldData = newBool ? "1" : "0";
				  }

				  // Quoting applies only to a comma delimiter and only when the value contains a
				  // comma. For example, Smith, J is written as "Smith, J". Tab output is written
				  // unquoted.
				  if(delimiter == ',' && fieldData.Contains(",")) {
					 fieldData = "\"" + fieldData + "\"";
				  }

				  // Environment.NewLine inside a value becomes a single space, so each row stays
				  // on one output line.
				  dataLine += fieldData.Replace(Environment.NewLine, " ");
			   }

			   sb.AppendLine(dataLine);
			}

			// WriteAllText replaces an existing file, and it writes UTF-8 because no encoding is
			// given.
			System.IO.File.WriteAllText(exportFile, sb.ToString());

		 } catch(Exception ex) {
			throw new Exception("Exception exporting table to file.", ex);
		 }
	  }

	  /// <summary>
	  /// Overload with no header line.
	  /// </summary>
	  public static void ExportTableToFile(DataTable table, string exportFile, char delimiter) {
		 CommonDBUtils.ExportTableToFile(table, exportFile, delimiter, false);
	  }

	  /// <summary>
	  /// Tab-delimited overload.
	  /// </summary>
	  public static void ExportTableToFile(DataTable table, string exportFile, bool includeHeader) {
		 CommonDBUtils.ExportTableToFile(table, exportFile, '\t', includeHeader);
	  }

	  /// <summary>
	  /// Tab-delimited, no header.
	  /// </summary>
	  public static void ExportTableToFile(DataTable table, string exportFile) {
		 CommonDBUtils.ExportTableToFile(table, exportFile, '\t', false);
	  }

	  /// <summary>
	  /// The FunctionExists overloads only fix RoutineType.Function. Name parsing and validation
	  /// happen in RoutineExists.
	  /// </summary>
	  public static bool FunctionExists(IDBConnectionProvider connectionProvider, string functionName) {
		 return RoutineExists(connectionProvider, functionName, RoutineType.Function);
	  }

	  public static bool FunctionExists(DbTransaction transaction, string functionName) {
		 return RoutineExists(transaction, functionName, RoutineType.Function);
	  }

	  public static bool FunctionExists(DbCommand emptyCommand, string functionName) {
		 return RoutineExists(emptyCommand, functionName, RoutineType.Function);
	  }

	  /// <summary>
	  /// Defaults to including identity columns.
	  /// </summary>
	  public static string GetCSVTableFields(IDBConnectionProvider connectionBuilder, string tableName) {
		 return GetCSVTableFields(connectionBuilder, tableName, false);
	  }

	  /// <summary>
	  /// Returns the table's columns as a bracketed, comma-separated list such as "[Id],[Name]", or
	  /// an empty string when nothing matches. Inside an ambient scope it uses that scope;
	  /// otherwise it uses a private transaction that is committed afterwards.
	  /// </summary>
	  public static string GetCSVTableFields(IDBConnectionProvider connectionBuilder, string tableName, bool excludeIdentity) {
		 if(connectionBuilder == null)
			throw new ArgumentNullException("connectionBuilder", "Parameter 'connectionBuilder' can not be null.");
		 else if(string.IsNullOrEmpty(tableName))
			throw new ArgumentNullException("tableName", "Parameter 'tableName' can not be null.");

		 string csvFields = null;

		 if(LocalTransactionScope.IsScopeCurrentlyDefined) {
			using(var scope = new LocalTransactionScope(connectionBuilder)) {

			   using(var cmd = scope.CreateCommand()) {
				  csvFields = CommonDBUtils.GetCSVTableFields(cmd, tableName, excludeIdentity);
			   }

			   scope.Complete();
			}
		 } else {
			using(var conn = connectionBuilder.CreateConnection(true)) {
			   conn.Open();

			   using(var trans = conn.BeginTransaction()) {
				  csvFields = CommonDBUtils.GetCSVTableFields(trans, tableName, excludeIdentity);
				  trans.Commit();
			   }

			   conn.Close();
			}
		 }

		 return csvFields;
	  }

	  /// <summary>
	  /// Defaults to including identity columns.
	  /// </summary>
	  public static string GetCSVTableFields(DbTransaction transaction, string tableName) {
		 return GetCSVTableFields(transaction, tableName, false);
	  }

	  public static string GetCSVTableFields(DbTransaction transaction, string tableName, bool excludeIdentity) {
		 if(transaction == null)
			throw new ArgumentNullException("transaction", "Parameter 'transaction' can not be null.");
		 else if(string.IsNullOrEmpty(tableName))
			throw new ArgumentNullException("tableName", "Parameter 'tableName' can not be null.");

		 // The command is enlisted in the caller's transaction so it runs within that transaction.
		 using(DbCommand cmd = transaction.Connection.CreateCommand()) {
			cmd.Transaction = transaction;
			return CommonDBUtils.GetCSVTableFields(cmd, tableName, excludeIdentity);
		 }
	  }

	  /// <summary>
	  /// Defaults to including identity columns.
	  /// </summary>
	  public static string GetCSVTableFields(DbCommand emptyCommand, string tableName) {
		 return CommonDBUtils.GetCSVTableFields(emptyCommand, tableName, false);
	  }

	  /// <summary>
	  /// tableName is compared with TABLE_NAME alone, so it should be the bare name, without schema
	  /// or brackets. No ORDER BY is given, so the column order is whatever the server returns.
	  /// </summary>
	  public static string GetCSVTableFields(DbCommand emptyCommand, string tableName, bool excludeIdentity) {
		 if(emptyCommand == null)
			throw new ArgumentNullException("emptyCommand", "Parameter 'emptyCommand' can not be null.");
		 else if(string.IsNullOrEmpty(tableName))
			throw new ArgumentNullException("tableName", "Parameter 'tableName' can not be null.");

		 string csvFields = string.Empty;

		 using(var cmd = emptyCommand.Clone()) {
			string identityExclusionClause = string.Empty;
			if(excludeIdentity) {
			   // COLUMNPROPERTY(...,'IsIdentity') = 0 keeps only columns that are not identity
			   // columns.
			   identityExclusionClause = " AND COLUMNPROPERTY(object_id(TABLE_NAME), COLUMN_NAME, 'IsIdentity') = 0";
			}

			// FOR XML PATH('') concatenates all result rows into a single string. Each column
			// contributes ",[Name]", so two columns give ",[Id],[Name]".
			string sql = string.Format("SELECT  ',[' + COLUMN_NAME + ']' FROM INFORMATION_SCHEMA.COLUMNS "
									   + "WHERE TABLE_NAME = @tableName{0} FOR XML PATH('')", identityExclusionClause);

			// A result that is null, or is not a string, becomes the empty string. An empty string
			// is returned unchanged by the trim below.
			csvFields = DAL.Inline.GetScalar(cmd, sql, "@tableName", tableName) as string ?? string.Empty;
		 }

		 // Drops only the leading comma: ",[Id],[Name]" becomes "[Id],[Name]".
		 if(csvFields.Length > 0)
			csvFields = csvFields.Remove(0, 1);

		 return csvFields;
	  }

	  /// <summary>
	  /// Returns column metadata, not data. It opens a private connection and transaction, which
	  /// are committed after the read.
	  /// </summary>
	  public static DataTable GetTableSchema(IDBConnectionProvider connectionBuilder, string tableName) {
		 if(connectionBuilder == null)
			throw new ArgumentNullException("connectionBuilder", "Parameter 'connectionBuilder' can not be null.");
		 else if(string.IsNullOrEmpty(tableName))
			throw new ArgumentNullException("tableName", "Parameter 'tableName' can not be null.");

		 DataTable results = null;

		 using(var conn = connectionBuilder.CreateConnection(true)) {
			conn.Open();

			using(var trans = conn.BeginTransaction()) {
			   results = CommonDBUtils.GetTableSchema(trans, tableName);
			   trans.Commit();
			}

			conn.Close();
		 }

		 return results;
	  }

	  public static DataTable GetTableSchema(DbTransaction transaction, string tableName) {
		 if(transaction == null)
			throw new ArgumentNullException("transaction", "Parameter 'transaction' can not be null.");
		 else if(string.IsNullOrEmpty(tableName))
			throw new ArgumentNullException("tableName", "Parameter 'tableName' can not be null.");

		 // The command is enlisted in the caller's transaction so it runs within that transaction.
		 using(DbCommand cmd = transaction.Connection.CreateCommand()) {
			cmd.Transaction = transaction;
			return CommonDBUtils.GetTableSchema(cmd, tableName);
		 }
	  }

	  /// <summary>
	  /// Runs "SELECT TOP 1 *" on the table as named. The result is a schema table with one row per
	  /// column, describing its name, type and size.
	  /// </summary>
	  private static DataTable GetTableSchema(DbCommand emptyCommand, string tableName) {
		 if(emptyCommand == null)
			throw new ArgumentNullException("emptyCommand", "Parameter 'emptyCommand' can not be null.");
		 else if(string.IsNullOrEmpty(tableName))
			throw new ArgumentNullException("tableName", "Parameter 'tableName' can not be null.");

		 DataTable results = null;

		 using(DbCommand cmd = emptyCommand.Clone()) {
			cmd.CommandType = CommandType.Text;
			cmd.CommandText = string.Format("SELECT TOP 1 * FROM {0}", tableName);

			using(DbDataReader reader = cmd.ExecuteReader()) {
			   // GetSchemaTable is read before any Read call. The schema is available even when
			   // the table has no rows.
			   results = reader.GetSchemaTable();
			   reader.Close();
			}
		 }

		 return results;
	  }

	  /// <summary>
	  /// If the legacy file exists, its contents are copied to the XML file and the legacy file is
	  /// deleted. A failed legacy load is ignored, and the file is still deleted, so unreadable
	  /// legacy data is lost. Whenever the XML load returns null, an empty dictionary is returned.
	  /// </summary>
	  public static SerializableDictionary<string, string> GetLastBackupRestorePath() {
		 object loadResults = null;

		 if(File.Exists(CommonDBUtils.LastBackupRestoreFolderSettingsFileLegacy)) {
			try {
			   loadResults = PortableUtils.LoadSavedSettings(CommonDBUtils.LastBackupRestoreFolderSettingsFileLegacy);
			} catch(Exception) { }

			if(loadResults != null) {
			   var tmp = new SerializableDictionary<string, string>();
			   // The legacy object must be a Dictionary<string,string>. Any other type makes this
			   // cast throw outside the try, which leaves the method before the legacy file is
			   // deleted.
			   var srcDictionary = (Dictionary<string, string>) loadResults;
			   foreach(var kvp in srcDictionary) {
				  tmp.Add(kvp.Key, kvp.Value);
			   }

			   // Entries are copied into the SerializableDictionary type that the XML load below
			   // asks for.
			   PortableUtils.SaveSettingsToXmlFile(tmp, LastBackupRestoreFolderSettingsFile);
			}

			try {
			   // A failed delete is only traced, so the migration runs again on the next call.
			   File.Delete(CommonDBUtils.LastBackupRestoreFolderSettingsFileLegacy);
			} catch(Exception ex) {
			   Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") deleting legacy settings file: " + ex.ToString(), typeof(CommonDBUtils).Name);
			}
		 }

		 loadResults = PortableUtils.LoadSavedXmlSettings(CommonDBUtils.LastBackupRestoreFolderSettingsFile, typeof(SerializableDictionary<string, string>));

		 if(loadResults == null) {
			return new SerializableDictionary<string, string>();
		 } else {
			return (SerializableDictionary<string, string>) loadResults;
		 }

	  }

	  /// <summary>
	  /// The lookup only reads. The transaction is disposed without a Commit call.
	  /// </summary>
	  public static string GetFunctionScript(IDBConnectionProvider connectionBuilder, string functionName) {
		 if(connectionBuilder == null)
			throw new ArgumentNullException("connectionBuilder", "Parameter 'connectionBuilder' can not be null.");
		 else if(string.IsNullOrEmpty(functionName))
			throw new ArgumentNullException("functionName", "Parameter 'functionName' can not be null.");

		 var result = string.Empty;

		 using(var conn = connectionBuilder.CreateConnection(true)) {
			conn.Open();

			using(var trans = conn.BeginTransaction()) {
			   result = CommonDBUtils.GetFunctionScript(trans, functionName);
			}

			conn.Close();
		 }

		 return result;
	  }

	  public static string GetFunctionScript(DbTransaction transaction, string functionName) {
		 if(transaction == null)
			throw new ArgumentNullException("transaction", "Parameter 'transaction' can not be null.");
		 else if(string.IsNullOrEmpty(functionName))
			throw new ArgumentNullException("functionName", "Parameter 'functionName' can not be null.");

		 var result = string.Empty;

		 using(DbCommand cmd = transaction.Connection.CreateCommand()) {
			cmd.Transaction = transaction;
			return CommonDBUtils.GetFunctionScript(cmd, functionName);
		 }
	  }

	  /// <summary>
	  /// Returns an empty string for a missing function. Otherwise it returns OBJECT_DEFINITION's
	  /// stored source text, starting with its CREATE statement.
	  /// </summary>
	  public static string GetFunctionScript(DbCommand emptyCommand, string functionName) {
		 if(emptyCommand == null)
			throw new ArgumentNullException("emptyCommand", "Parameter 'emptyCommand' can not be null.");
		 else if(string.IsNullOrEmpty(functionName))
			throw new ArgumentNullException("functionName", "Parameter 'functionName' can not be null.");

		 if(!CommonDBUtils.FunctionExists(emptyCommand, functionName)) {
			return string.Empty;
		 }

		 string scriptTxt = null;

		 using(var cmd = emptyCommand.Clone()) {
			cmd.CommandType = CommandType.Text;
			// OBJECT_ID receives the name exactly as passed, including brackets and schema, while
			// the existence check above stripped brackets first.
			cmd.CommandText = "SELECT OBJECT_DEFINITION(OBJECT_ID(@FunctionName))";
			cmd.AddParameterWithValue("@FunctionName", functionName);

			scriptTxt = (string) cmd.ExecuteScalar();
		 }

		 return scriptTxt;
	  }

	  /// <summary>
	  /// Same flow as GetFunctionScript: a read-only lookup in a transaction that is disposed
	  /// without a Commit call.
	  /// </summary>
	  public static string GetProcedureScript(IDBConnectionProvider connectionBuilder, string storedProc) {
		 if(connectionBuilder == null)
			throw new ArgumentNullException("connectionBuilder", "Parameter 'connectionBuilder' can not be null.");
		 else if(string.IsNullOrEmpty(storedProc))
			throw new ArgumentNullException("storedProc", "Parameter 'storedProc' can not be null.");

		 string script = string.Empty;

		 using(var conn = connectionBuilder.CreateConnection(true)) {
			conn.Open();

			using(var trans = conn.BeginTransaction()) {
			   script = CommonDBUtils.GetProcedureScript(trans, storedProc);
			}

			conn.Close();
		 }

		 return script;
	  }

	  public static string GetProcedureScript(DbTransaction transaction, string storedProc) {
		 if(transaction == null)
			throw new ArgumentNullException("transaction", "Parameter 'transaction' can not be null.");
		 else if(string.IsNullOrEmpty(storedProc))
			throw new ArgumentNullException("storedProc", "Parameter 'storedProc' can not be null.");

		 string script = string.Empty;

		 using(DbCommand cmd = transaction.Connection.CreateCommand()) {
			cmd.Transaction = transaction;
			return CommonDBUtils.GetProcedureScript(cmd, storedProc);
		 }
	  }

	  /// <summary>
	  /// Returns an empty string when RoutineExists finds no procedure with this name. Otherwise it
	  /// returns the OBJECT_DEFINITION text of the name as passed.
	  /// </summary>
	  public static string GetProcedureScript(DbCommand emptyCommand, string storedProc) {
		 if(emptyCommand == null)
			throw new ArgumentNullException("emptyCommand", "Parameter 'emptyCommand' can not be null.");
		 else if(string.IsNullOrEmpty(storedProc))
			throw new ArgumentNullException("storedProc", "Parameter 'storedProc' can not be null.");

		 if(!CommonDBUtils.StoredProcedureExists(emptyCommand, storedProc)) {
			return string.Empty;
		 }

		 string scriptTxt = null;

		 using(var cmd = emptyCommand.Clone()) {
			cmd.CommandType = CommandType.Text;
			cmd.CommandText = "SELECT OBJECT_DEFINITION(OBJECT_ID(@routineName))";
			cmd.AddParameterWithValue("@routineName", storedProc);

			scriptTxt = (string) cmd.ExecuteScalar();
		 }

		 return scriptTxt;
	  }

	  /// <summary>
	  /// Legacy binary file, read only so it can be migrated to RecentServersSettingsFile.
	  /// </summary>
	  private static string RecentServersSettingsFileLegacy {
		 get { return Path.Combine(PortableUtils.LocalAppDataPath, "RecentServers.dat"); }
	  }

	  /// <summary>
	  /// Current XML store for the recent server list, written by SaveRecentServersSettings.
	  /// </summary>
	  private static string RecentServersSettingsFile {
		 get { return Path.Combine(PortableUtils.LocalAppDataPath, "RecentServers.xml"); }
	  }

	  /// <summary>
	  /// Migrates the legacy file as in GetLastBackupRestorePath, except that the loaded object is
	  /// saved as-is, with no type conversion. Returns an empty list when the XML load gives null.
	  /// </summary>
	  public static List<string> GetRecentServersList() {
		 List<string> results;

		 object loadResults = null;

		 if(File.Exists(RecentServersSettingsFileLegacy)) {
			try {
			   loadResults = PortableUtils.LoadSavedSettings(RecentServersSettingsFileLegacy);
			} catch(Exception) { }

			if(loadResults != null) {
			   PortableUtils.SaveSettingsToXmlFile(loadResults, RecentServersSettingsFile);
			}

			try {
			   File.Delete(RecentServersSettingsFileLegacy);
			} catch(Exception ex) {
			   Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") deleting legacy settings file: " + ex.ToString(), typeof(CommonDBUtils).Name);
			}
		 }

		 // The XML file is read as a List<string>. A null result becomes a new empty list below.
		 loadResults = PortableUtils.LoadSavedXmlSettings(RecentServersSettingsFile, typeof(List<string>));

		 if(loadResults == null) {
			results = new List<string>();
		 } else {
			results = (List<string>) loadResults;
		 }

		 return results;
	  }

	  private static Regex InsertCommandRegEx {
		 get {
			if(_InsertCommandRegEx == null) {
			   _InsertCommandRegEx = new Regex(@"^(?<thestart>insert.*\()(?<columns>.*)(?<themiddle>\)\W+values\W+\()(?<columnvalues>.*)(?<theend>\).*$)", RegexOptions.IgnoreCase);
			}
			return _InsertCommandRegEx;
		 }
	  }

	  /// <summary>
	  /// Defaults: no description and append false, so the table is emptied first.
	  /// </summary>
	  public static void ImportTextFileToDatabase(string fileToImport, string delimiter, string tableName, SqlTransaction transaction) {
		 ImportTextFileToDatabase(fileToImport, delimiter, tableName, string.Empty, transaction);
	  }

	  public static void ImportTextFileToDatabase(string fileToImport, string delimiter, string tableName, string importDescription, SqlTransaction transaction) {
		 ImportTextFileToDatabase(fileToImport, delimiter, tableName, importDescription, transaction, false);
	  }

	  public static void ImportTextFileToDatabase(string fileToImport, string delimiter, string tableName, SqlTransaction transaction, bool append) {
		 ImportTextFileToDatabase(fileToImport, delimiter, tableName, string.Empty, transaction, append);
	  }

	  /// <summary>
	  /// Reads the file into lines split on Environment.NewLine using Encoding.Default. Any import
	  /// failure is rewrapped with the file and table names.
	  /// </summary>
	  public static void ImportTextFileToDatabase(string fileToImport, string delimiter, string tableName, string importDescription, SqlTransaction transaction, bool append) {
		 var lines = PortableUtils.ReadWeirdTextFile(fileToImport, Environment.NewLine, Encoding.Default);
		 //There are issues with this code if table has a field of type bit, otherwise it's ok.
		 try {
			ImportTextFileToDatabase(lines.ToArray(), delimiter, tableName, importDescription, transaction, append);
		 } catch(Exception ex) {
			throw new Exception("ImportTextToDatabase Error: Error saving data for file/table:" +
								"\nFile: " + fileToImport +
								"\nTable: " + tableName, ex);
		 }
	  }

	  /// <summary>
	  /// Line-array overloads default the description to empty and append to false.
	  /// </summary>
	  public static void ImportTextFileToDatabase(string[] fileLines, string delimiter, string tableName, SqlTransaction transaction) {
		 ImportTextFileToDatabase(fileLines, delimiter, tableName, string.Empty, transaction);
	  }

	  public static void ImportTextFileToDatabase(string[] fileLines, string delimiter, string tableName, string importDescription, SqlTransaction transaction) {
		 ImportTextFileToDatabase(fileLines, delimiter, tableName, importDescription, transaction, false);
	  }

	  public static void ImportTextFileToDatabase(string[] fileLines, string delimiter, string tableName, SqlTransaction transaction, bool append) {
		 ImportTextFileToDatabase(fileLines, delimiter, tableName, string.Empty, transaction, append);
	  }

	  /// <summary>
	  /// Loads the table and its schema, collects column defaults, builds an INSERT, then maps each
	  /// non-blank line's delimited fields to columns by position and saves through the adapter.
	  /// Emptying and inserting all run in the caller's SqlTransaction, so the caller commits or
	  /// rolls back all of it together.
	  /// </summary>
	  public static void ImportTextFileToDatabase(string[] fileLines, string delimiter, string tableName, string importDescription, SqlTransaction transaction, bool append) {
		 if(fileLines == null) {
			throw new ArgumentNullException("fileLines", "Parameter 'fileLines' can not be null.");
		 } else if(string.IsNullOrEmpty(delimiter)) {
			throw new ArgumentNullException("delimiter", "Parameter 'delimiter' can not be null.");
		 } else if(string.IsNullOrEmpty(tableName)) {
			throw new ArgumentNullException("tableName", "Parameter 'tableName' can not be null.");
		 } else if(transaction == null) {
			throw new ArgumentNullException("transaction", "Parameter 'transaction' can not be null.");
		 }

		 string trySql = string.Empty;

		 // Empty table?
		 if(!append) {
			try {
			   // The emptying statement is a resource string formatted with the table name. On
			   // failure, the message shows the exact SQL tried.
			   trySql = string.Format(Properties.Resources.Util_EmptyTableSQL, tableName);

			   using(var cmd = transaction.Connection.CreateCommand()) {
				  cmd.CommandType = CommandType.Text;
				  cmd.Transaction = transaction;
				  cmd.CommandText = trySql;
				  cmd.ExecuteNonQuery();
			   }
			} catch(Exception ex) {
			   var msg = string.Format("Error while importing data into table '{0}': " +
									  "Unable to empty table using SQL:" +
									  "{2}{2}--------{2}{1}{2}--------", tableName, trySql, Environment.NewLine);

			   throw new Exception(msg, ex);
			}
		 }

		 // Import using SqlDataAdatper
		 using(var adapter = new SqlDataAdapter()) {
			adapter.SelectCommand = transaction.Connection.CreateCommand();
			adapter.SelectCommand.CommandType = CommandType.Text;
			adapter.SelectCommand.Transaction = transaction;
			adapter.SelectCommand.CommandText = "SELECT * FROM " + tableName;
			DataTable dataTable = new DataTable();
			// Fill loads the rows already in the table. They stay Unchanged, so Update inserts
			// only the rows added below. In append mode this still reads the whole table into
			// memory.
			adapter.Fill(dataTable);
			// FillSchema adds the AutoIncrement, AllowDBNull and MaxLength details used later for
			// identity detection and defaults.
			adapter.FillSchema(dataTable, SchemaType.Mapped);
			// Inserts are sent to the server in batches of up to 250 per round trip.
			adapter.UpdateBatchSize = 250;
			adapter.SelectCommand.CommandTimeout = 0;

			//Fill the default dictionary
			Dictionary<string, string> defaults = new Dictionary<string, string>();
			Dictionary<string, string> functionDefaults = new Dictionary<string, string>();
			using(SqlCommand cmd = transaction.Connection.CreateCommand()) {
			   cmd.CommandType = CommandType.Text;
			   cmd.Transaction = transaction;
			   // Defaults are read only for columns that have a default. The schema and name are
			   // resolved from the table name, the same way the table itself is selected.
			   cmd.CommandText = "select COLUMN_NAME, COLUMN_DEFAULT from INFORMATION_SCHEMA.COLUMNS where TABLE_SCHEMA = OBJECT_SCHEMA_NAME(OBJECT_ID(@tableName)) and TABLE_NAME = OBJECT_NAME(OBJECT_ID(@tableName)) and COLUMN_DEFAULT is not null";
			   cmd.Parameters.AddWithValue("@tableName", tableName);
			   using(var rdr = cmd.ExecuteReader()) {
				  if(rdr.HasRows) {
					 while(rdr.Read()) {
						// COLUMN_DEFAULT comes back wrapped, for example "((0))" or "('N')".
						// Stripping every parenthesis and quote turns these into "0" and "N". A
						// default that calls a function, such as "(getdate())", is evaluated on the
						// server below.
						string rawDefaultValue = rdr["COLUMN_DEFAULT"].ToString();
						// The pattern \w\s*\( marks a function call. For example, "(getdate())"
						// matches at "e(", while "((0))" and "('N')" have no word character before
						// "(" and do not match.
						if(Regex.IsMatch(rawDefaultValue, @"\w\s*\(")) functionDefaults.Add(rdr["COLUMN_NAME"].ToString(), rawDefaultValue);
						//These are in the database ((number)), so we need to strip the parentheses
						rawDefaultValue = rawDefaultValue.Replace("(", string.Empty).Replace(")", string.Empty).Replace("'", string.Empty);
						// Function defaults are stored in stripped form here, then overwritten by
						// their evaluated value below.
						defaults.Add(rdr["COLUMN_NAME"].ToString(), rawDefaultValue);
					 }
				  }
			   }

			   // Each function default runs once, as "select " plus its raw text, for example
			   // "select (getdate())". Every row that needs the default gets that single value,
			   // converted to text here and back to the column type later.
			   foreach(var fn in functionDefaults) {
				  // Removes the @tableName parameter, which the default expressions do not use.
				  cmd.Parameters.Clear();
				  cmd.CommandText = "select " + fn.Value;
				  defaults[fn.Key] = Convert.ToString(cmd.ExecuteScalar());
			   }
			}

			//Check for identity columns
			bool usesIdentity = false;
			DataColumn identityColumn = null;
			// Only the first AutoIncrement column is taken. SQL Server allows one identity column
			// per table.
			foreach(DataColumn column in dataTable.Columns) {
			   if(column.AutoIncrement) {
				  usesIdentity = true;
				  identityColumn = column;
				  break;
			   }
			}

			SqlCommand insertCommand;
			using(var cmdBuilder = new SqlCommandBuilder(adapter)) {
			   // Column names become parameter names. The builder leaves the auto-increment column
			   // out of the INSERT, which the identity code below adds back. The command is cloned
			   // so it is independent of the builder, which is disposed when this block ends.
			   insertCommand = cmdBuilder.GetInsertCommand(true).Clone();
			}

			if(usesIdentity) {

			   // Turn ON ident_insert
			   using(SqlCommand cmd = transaction.Connection.CreateCommand()) {
				  cmd.CommandType = CommandType.Text;
				  cmd.Transaction = transaction;
				  // IDENTITY_INSERT lets the file supply identity values. It is switched off again
				  // in the finally block below.
				  cmd.CommandText = "SET IDENTITY_INSERT " + tableName + " ON";
				  cmd.ExecuteNonQuery();
			   }

			   var m = InsertCommandRegEx.Match(insertCommand.CommandText);
			   if(!m.Success)
				  throw new Exception("Failed matching insert-command-reg-ex to '" + insertCommand.CommandText + "'");

			   //NOTE  The following hack depends upon the reg-ex pattern being used... be careful if you change that!

			   string g1 = m.Groups["thestart"].Value;
			   // With identity column Id, "[A], [B]" becomes "[Id], [A], [B]", and "@A, @B"
			   // becomes "@Id, @A, @B" below.
			   string g2 = "[" + identityColumn.ColumnName + "], " + m.Groups["columns"].Value;
			   string g3 = m.Groups["themiddle"].Value;
			   string g4 = "@" + identityColumn.ColumnName + ", " + m.Groups["columnvalues"].Value;
			   string g5 = m.Groups["theend"].Value;
			   insertCommand.CommandText = g1 + g2 + g3 + g4 + g5;

			   var sqlType = SqlDbTypeForDataType(identityColumn.DataType);
			   // The identity parameter's source column binds it to each row's Id value. Inserting
			   // it at index 0 keeps it first, matching its first place in both lists.
			   var idParam = new SqlParameter("@" + identityColumn.ColumnName, sqlType, identityColumn.MaxLength, identityColumn.ColumnName);
			   insertCommand.Parameters.Insert(0, idParam);
			}

			// The insert must be enlisted, because the connection has a pending local transaction.
			insertCommand.Transaction = transaction;
			adapter.InsertCommand = insertCommand;

			string importingData = string.Format("Importing data into table '{0}'...", tableName);
			if(!importDescription.IsNullOrEmpty()) {
			   importingData = string.Format("Importing {0} data...", importDescription);
			}

			using(ProgressHelper progress = new ProgressHelper(importingData)) {
			   int fileLineIdx = 0;
			   try {
				  // Blank and whitespace-only lines are removed before counting. Progress and the
				  // "Bad Line #" in errors therefore count non-blank lines, not file line numbers.
				  fileLines = (from line in fileLines
							   where !string.IsNullOrEmpty(line.Trim())
							   select line).ToArray();

				  string[] delimiters = new string[] { delimiter };

				  int lastPct = 0;
				  foreach(var fileLine in fileLines) {
					 fileLineIdx++;
					 // StringSplitOptions.None keeps empty fields, so "1,,3" gives three items
					 // with an empty middle one. A line with more fields than the table has
					 // columns fails at the first extra field.
					 string[] lineItems = fileLine.Split(delimiters, StringSplitOptions.None);

					 DataRow row = dataTable.NewRow();

					 for(int itemIdx = 0; itemIdx < lineItems.Length; itemIdx++) {
						if(!string.IsNullOrEmpty(lineItems[itemIdx])) {
						   if(dataTable.Columns[itemIdx].DataType == typeof(bool)) {
							  // Only the exact text "1" becomes true. Anything else, including
							  // "True", becomes false.
							  int boolInt = (lineItems[itemIdx] == "1") ? 1 : 0;
							  row[itemIdx] = (boolInt == 1);
						   } else if(dataTable.Columns[itemIdx].DataType == typeof(DateTime)) {
							  DateTime minDateTime = new DateTime(1900, 1, 1, 0, 0, 0);
							  DateTime maxDateTime = new DateTime(2079, 6, 6, 11, 59, 59);

							  // Parsed by Convert.ChangeType with the current culture. A value
							  // below minDateTime is stored as minDateTime, a value above
							  // maxDateTime as maxDateTime, and any other value as parsed.
							  if(DateTime.Compare((DateTime) Convert.ChangeType(lineItems[itemIdx], dataTable.Columns[itemIdx].DataType), minDateTime) < 0) {
								 row[itemIdx] = minDateTime;
							  } else if(DateTime.Compare((DateTime) Convert.ChangeType(lineItems[itemIdx], dataTable.Columns[itemIdx].DataType), maxDateTime) > 0) {
								 row[itemIdx] = maxDateTime;
							  } else {
								 row[itemIdx] = Convert.ChangeType(lineItems[itemIdx], dataTable.Columns[itemIdx].DataType);
							  }
						   } else {
							  // Text that cannot be converted to the column type throws
							  // FormatException, which is reported below with the line index.
							  row[itemIdx] = Convert.ChangeType(lineItems[itemIdx], dataTable.Columns[itemIdx].DataType);
						   }
						} else {
						   // An empty field leaves a nullable column at DBNull. A non-nullable
						   // column gets its default when one is known; otherwise it is left
						   // unassigned here, unlike the loop for missing trailing fields below.
						   DataColumn column = dataTable.Columns[itemIdx];
						   if(!(column.AllowDBNull)) {
							  if(defaults.ContainsKey(column.ColumnName)) {
								 if(dataTable.Columns[itemIdx].DataType == typeof(bool)) {
									int boolInt = (defaults[column.ColumnName] == "1") ? 1 : 0;
									row[itemIdx] = (boolInt == 1);
								 } else {
									row[itemIdx] = Convert.ChangeType(defaults[column.ColumnName], dataTable.Columns[itemIdx].DataType);
								 }
							  }
						   }
						}
					 }

					 // Columns past the end of a short line are filled the same way. A
					 // non-nullable column with no default gets the type's default instance, for
					 // example 0 for int, or an empty string for a string column.
					 for(int itemIdx = lineItems.Length; itemIdx < dataTable.Columns.Count; itemIdx++) {
						DataColumn column = dataTable.Columns[itemIdx];
						if(!(column.AllowDBNull)) {
						   if(defaults.ContainsKey(column.ColumnName)) {
							  if(dataTable.Columns[itemIdx].DataType == typeof(bool)) {
								 int boolInt = (defaults[column.ColumnName] == "1") ? 1 : 0;
								 row[itemIdx] = (boolInt == 1);
							  } else {
								 row[itemIdx] = Convert.ChangeType(defaults[column.ColumnName], dataTable.Columns[itemIdx].DataType);
							  }
						   } else {
							  // string is special-cased because it has no parameterless
							  // constructor for Activator.CreateInstance.
							  row[itemIdx] = dataTable.Columns[itemIdx].DataType == typeof(string) ? string.Empty : Activator.CreateInstance(dataTable.Columns[itemIdx].DataType);
						   }
						}
					 }

					 int currentPct = (fileLineIdx * 100 / fileLines.Length);

					 if(currentPct != lastPct) {
						lastPct = currentPct;
						progress.SetMainStatus(lastPct);
						// With more than 10000 lines, each line moves the percentage by at most
						// one, so 20, 40, 60 and 80 are each reached. At each of these, the
						// pending rows are saved and cleared to bound memory, and the current row
						// joins the next batch. Clearing affects only the DataTable, not the
						// database.
						if(fileLines.Length > 10000 && ((lastPct % 20) == 0) && lastPct != 100) {
						   Trace.WriteLine("Saving data to " + tableName + ", i=" + fileLineIdx + " | " + lastPct + "%...", typeof(CommonDBUtils).Name + ":ImportTextFileToDatabase");
						   adapter.Update(dataTable);
						   dataTable.Rows.Clear();
						}
					 }

					 dataTable.Rows.Add(row);
				  }

				  Trace.WriteLine("Saving data to " + tableName + "...", typeof(CommonDBUtils).Name + ":ImportTextFileToDatabase");
				  importingData = string.Format("Saving data to {0}...", tableName);
				  if(!importDescription.IsNullOrEmpty()) {
					 importingData = string.Format("Saving {0} data...", importDescription);
				  }
				  // Switches the progress display to the saving step at 100 percent before the
				  // final Update.
				  progress.SetMainStatus(importingData, 100);

				  //Write the rows to the table
				  adapter.Update(dataTable);
				  progress.HideMainProgress();

			   } catch(Exception ex) {
				  // fileLineIdx is 0 if the failure came before the first line. If the final
				  // Update failed, it is the count of non-blank lines.
				  string exMsg = string.Format("Error saving data to table:" +
											   "{1}{0}{1}" +
											   "{1}Bad Line #{2}",
											   tableName,
											   Environment.NewLine,
											   fileLineIdx
											   );
				  throw new Exception(exMsg, ex);
			   } finally {
				  // Runs on success and failure alike, so IDENTITY_INSERT is switched off whenever
				  // it was switched on.
				  if(usesIdentity) {
					 // Turn OFF ident_insert
					 using(DbCommand cmd = transaction.Connection.CreateCommand()) {
						cmd.CommandType = CommandType.Text;
						cmd.Transaction = transaction;
						cmd.CommandText = "SET IDENTITY_INSERT " + tableName + " OFF";
						cmd.ExecuteNonQuery();
					 }
				  }
			   }
			}
		 }
	  }

	  /// <summary>
	  /// Uses an ambient LocalTransactionScope when one is defined; otherwise it uses a fresh
	  /// provider connection that the connection overload opens and closes.
	  /// </summary>
	  public static bool IndexExists(IDBConnectionProvider connectionProvider, string indexName) {
		 if(connectionProvider == null)
			throw new ArgumentNullException("connectionProvider", "Parameter 'connectionProvider' can not be null.");
		 else if(string.IsNullOrEmpty(indexName))
			throw new ArgumentNullException("indexName", "Parameter 'indexName' can not be null.");

		 bool results = false;

		 if(LocalTransactionScope.IsScopeCurrentlyDefined) {
			using(var scope = new LocalTransactionScope(connectionProvider)) {
			   results = CommonDBUtils.IndexExists(scope.Connection, indexName);
			   scope.Complete();
			}
		 } else {
			using(DbConnection connection = connectionProvider.CreateConnection(true)) {
			   results = CommonDBUtils.IndexExists(connection, indexName);
			}
		 }

		 return results;
	  }

	  public static bool IndexExists(DbConnection connection, string indexName) {
		 if(connection == null)
			throw new ArgumentNullException("connection", "Parameter 'connection' can not be null.");
		 else if(string.IsNullOrEmpty(indexName))
			throw new ArgumentNullException("indexName", "Parameter 'indexName' can not be null.");

		 bool results = false;

		 bool closeConnection = connection.State == ConnectionState.Open;
		 if(!closeConnection)
			connection.Open();

		 using(DbCommand cmd = connection.CreateCommand()) {
			results = CommonDBUtils.IndexExists(cmd, indexName);
		 }

		 if(!closeConnection)
			connection.Close();

		 return results;
	  }

	  public static bool IndexExists(DbTransaction transaction, string indexName) {
		 if(transaction == null)
			throw new ArgumentNullException("connectionProvider", "Parameter 'connectionProvider' can not be null.");
		 if(string.IsNullOrEmpty(indexName))
			throw new ArgumentNullException("indexName", "Parameter 'indexName' can not be null.");

		 bool results = false;

		 using(DbCommand cmd = transaction.CreateCommand()) {
			results = CommonDBUtils.IndexExists(cmd, indexName);
		 }

		 return results;
	  }

	  /// <summary>
	  /// Searches sysindexes by name alone, so an index of that name on any table counts. The query
	  /// yields 1 or no row, read through ToValueOrDefault&lt;int&gt; and compared with zero.
	  /// </summary>
	  public static bool IndexExists(DbCommand command, string indexName) {
		 if(command == null)
			throw new ArgumentNullException("command", "Parameter 'command' can not be null.");
		 else if(string.IsNullOrEmpty(indexName))
			throw new ArgumentNullException("indexName", "Parameter 'indexName' can not be null.");

		 string sql = "SELECT 1 WHERE EXISTS (SELECT * FROM sysindexes WHERE [Name] = @idxName)"; //For very old Sql-Servers
		 var results = DAL.Inline.GetScalar(command, sql, "@idxName", indexName).ToValueOrDefault<int>();

		 return results > 0;
	  }

	  /// <summary>
	  /// XML file that SaveLastBackupRestorePath writes and GetLastBackupRestorePath reads.
	  /// </summary>
	  private static string LastBackupRestoreFolderSettingsFile {
		 [DebuggerStepThrough]
		 get { return Path.Combine(PortableUtils.LocalAppDataPath, "LastBackupRestoreFolder.xml"); }
	  }

	  /// <summary>
	  /// Legacy binary file, migrated to the XML file and deleted on the next read.
	  /// </summary>
	  private static string LastBackupRestoreFolderSettingsFileLegacy {
		 [DebuggerStepThrough]
		 get { return Path.Combine(PortableUtils.LocalAppDataPath, "LastBackupRestoreFolder.dat"); }
	  }

	  /// <summary>
	  /// Lists tables whose worst index fragmentation exceeds the threshold, most fragmented first.
	  /// Each table gets REBUILD with fill factor 80 above 30 percent, and REORGANIZE otherwise.
	  /// With allTables false the threshold is already 30, so every listed table is rebuilt. A
	  /// SqlException skips only that table; any other exception ends the loop. All errors are
	  /// traced, not thrown.
	  /// </summary>
	  public static void RebuildDatabaseIndexes(SqlDBConnectionInfo connectionInfo, Form invokerForm, bool allTables, int timoutSeconds) {
		 ProgressHelper helper = null;

		 LongProcessStatusForm longProcessForm = invokerForm as LongProcessStatusForm;

		 try {
			try {
			   if(longProcessForm != null) {
				  longProcessForm.SetSubStatus("Rebuilding Database Indexes");
			   } else {
				  // When invokerForm is not a LongProcessStatusForm, a ProgressHelper is created
				  // on the UI thread. The finally block disposes it there too.
				  invokerForm.DoOnUIThread(() => {
					 helper = new ProgressHelper("Rebuilding Indexes...", invokerForm);
				  }, true);
			   }

			   // DEFAULT arguments scan every index of the current database in LIMITED mode.
			   // index_id>0 leaves out heaps, and grouping keeps each table's highest
			   // fragmentation.
			   string fragCountSql = "WITH cte ([object_id],index_id,avg_fragmentation_in_percent,fragment_count,page_count,avg_fragment_size_in_pages) AS ( SELECT object_id, index_id, avg_fragmentation_in_percent, fragment_count,page_count,avg_fragment_size_in_pages  FROM sys.dm_db_index_physical_stats(DB_ID(),DEFAULT,DEFAULT,DEFAULT,DEFAULT) )  SELECT sys.objects.name AS 'Name', sys.schemas.name AS 'schema_name', Max(avg_fragmentation_in_percent) AS avg_fragmentation_in_percent FROM sys.objects INNER JOIN cte ON sys.objects.object_id = cte.object_id INNER JOIN sys.schemas ON sys.objects.Schema_id=sys.schemas.schema_ID WHERE index_id>0 AND avg_fragmentation_in_percent>{0} GROUP BY sys.objects.name, sys.schemas.name ORDER BY avg_fragmentation_in_percent DESC ";

			   string fragmentationThreshhold = "10";
			   if(!allTables) {
				  fragmentationThreshhold = "30";
			   }

			   using(var table = DAL.Inline.GetDataTable(connectionInfo, string.Format(fragCountSql, fragmentationThreshhold))) {
				  int row = 0;
				  int cnt = table.Rows.Count;

				  foreach(DataRow r in table.Rows) {
					 row++;
					 string curName = r["name"].ToString();

					 if(longProcessForm != null) {
						// cnt is at least 1 inside the loop. For example, row 3 of 4 reports 75.
						longProcessForm.UpdateProgress(row * 100 / cnt);
					 } else {
						helper.SetMainStatus("Rebuilding Indexes: " + curName + "...", row * 100 / cnt);
					 }

					 try {
						// A value that fails to parse stays 0, which leads to REORGANIZE.
						decimal curFrag = 0L;
						decimal.TryParse(r["avg_fragmentation_in_percent"].ToString(), out curFrag);

						string reorg;
						if(curFrag > 30L) {
						   reorg = string.Format("ALTER INDEX ALL ON [{0}].[{1}] REBUILD WITH (FILLFACTOR = 80)", r["schema_name"].ToString(), curName);
						} else {
						   reorg = string.Format("ALTER INDEX ALL ON [{0}].[{1}] REORGANIZE", r["schema_name"].ToString(), curName);
						}
						// Each statement uses timoutSeconds as its timeout. The shorter overloads
						// pass 10.
						DAL.Inline.ExecuteNonQuery(connectionInfo, reorg, timoutSeconds);
					 } catch(SqlException ex) {
						Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") Rebuilding index for " + r["name"].ToString() + ": " + ex.ToHumanReadableString(),
										typeof(CommonDBUtils).Name);
					 }

				  }
			   }

			} catch(Exception ex) {
			   Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") exception opening connection to rebuild indexes: " + ex.ToHumanReadableString(), typeof(CommonDBUtils).Name);
			}

		 } finally {
			if(helper != null) {
			   invokerForm.DoOnUIThread(() => {
				  helper.Dispose();
			   }, true);
			}

			if(longProcessForm != null) {
			   // Resets the caller's progress bar, whether the loop finished or not.
			   longProcessForm.UpdateProgress(0);
			}
		 }
	  }

	  /// <summary>
	  /// Uses the 30 percent threshold and a 10-second timeout per statement.
	  /// </summary>
	  public static void RebuildDatabaseIndexes(SqlDBConnectionInfo connectionInfo, Form invokerForm) {
		 CommonDBUtils.RebuildDatabaseIndexes(connectionInfo, invokerForm, false);
	  }

	  /// <summary>
	  /// Uses the 30 percent threshold with a caller-chosen timeout.
	  /// </summary>
	  public static void RebuildDatabaseIndexes(SqlDBConnectionInfo connectionInfo, Form invokerForm, int timoutSeconds) {
		 CommonDBUtils.RebuildDatabaseIndexes(connectionInfo, invokerForm, false, timoutSeconds);
	  }

	  /// <summary>
	  /// Uses a 10-second timeout per statement.
	  /// </summary>
	  public static void RebuildDatabaseIndexes(SqlDBConnectionInfo connectionInfo, Form invokerForm, bool allTables) {
		 CommonDBUtils.RebuildDatabaseIndexes(connectionInfo, invokerForm, allTables, 10);
	  }

	  /// <summary>
	  /// Read-only check in a private transaction that is disposed without a Commit call.
	  /// RoutineType.Unknown is rejected by every overload.
	  /// </summary>
	  public static bool RoutineExists(IDBConnectionProvider connectionBuilder, string routine, RoutineType type) {
		 if(connectionBuilder == null)
			throw new ArgumentNullException("connectionBuilder", "Parameter 'connectionBuilder' can not be null.");
		 else if(string.IsNullOrEmpty(routine))
			throw new ArgumentNullException("routine", "Parameter 'routine' can not be null.");
		 else if(type == RoutineType.Unknown)
			throw new ArgumentException("Parameter 'type' can not be RoutineType.Unknown");

		 bool results = false;

		 using(var conn = connectionBuilder.CreateConnection(true)) {
			conn.Open();

			using(var trans = conn.BeginTransaction()) {
			   results = RoutineExists(trans, routine, type);
			}

			conn.Close();
		 }

		 return results;
	  }

	  public static bool RoutineExists(DbTransaction transaction, string routine, RoutineType type) {
		 if(transaction == null)
			throw new ArgumentNullException("transaction", "Parameter 'transaction' can not be null.");
		 else if(string.IsNullOrEmpty(routine))
			throw new ArgumentNullException("routine", "Parameter 'routine' can not be null.");
		 else if(type == RoutineType.Unknown)
			throw new ArgumentException("Parameter 'type' can not be RoutineType.Unknown");

		 using(DbCommand cmd = transaction.Connection.CreateCommand()) {
			cmd.Transaction = transaction;
			return RoutineExists(cmd, routine, type);
		 }
	  }

	  public static bool RoutineExists(DbCommand emptyCommand, string routine, RoutineType type) {
		 if(emptyCommand == null)
			throw new ArgumentNullException("emptyCommand", "Parameter 'emptyCommand' can not be null.");
		 if(string.IsNullOrEmpty(routine))
			throw new ArgumentNullException("routine", "Parameter 'routine' can not be null.");
		 else if(type == RoutineType.Unknown)
			throw new ArgumentException("Parameter 'type' can not be RoutineType.Unknown");

		 // Brackets are removed first, so "[dbo].[usp_X]" becomes "dbo.usp_X", which splits into
		 // schema "dbo" and name "usp_X".
		 routine = routine.Replace("[", string.Empty).Replace("]", string.Empty);

		 string sql = string.Empty;

		 string routineName = string.Empty;
		 string procSchema = string.Empty;

		 if(routine.Contains(".")) {
			string[] parts = routine.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
			// A name with more than one dot, such as "a.b.c", throws. So does ".x", which leaves
			// one part after empty entries are removed.
			if(parts.Length != 2) {
			   throw new ArgumentException("Specified procedure name '" + routine + "' appears invalid.", "tableName");
			}

			procSchema = parts[0];
			routineName = parts[1];
		 } else {
			routineName = routine;
		 }

		 sql = "SELECT * FROM INFORMATION_SCHEMA.ROUTINES WHERE ROUTINE_NAME = @routineName";

		 // Without a schema, a routine of that name in any schema matches.
		 if(!string.IsNullOrEmpty(procSchema)) {
			sql += " AND ROUTINE_SCHEMA = @schema";
		 }

		 if(type == RoutineType.StoredProcedure) {
			sql += " AND ROUTINE_TYPE = 'PROCEDURE'";
		 } else if(type == RoutineType.Function) {
			sql += " AND ROUTINE_TYPE = 'FUNCTION'";
		 }

		 // The EXISTS wrapper returns a single 1 or no row at all.
		 sql = "SELECT 1 WHERE EXISTS (" + sql + ")";

		 int results = 0;
		 using(var cmd = emptyCommand.Clone()) {
			cmd.CommandText = sql;
			cmd.AddParameterWithValue("@routineName", routineName);
			if(!string.IsNullOrEmpty(procSchema)) {
			   cmd.AddParameterWithValue("@schema", procSchema);
			}

			// ExecuteScalar returns null for no row, which becomes 0.
			results = (int?) cmd.ExecuteScalar() ?? 0;
		 }

		 return results > 0;
	  }

	  /// <summary>
	  /// Overwrites the XML settings file with the given server-to-path map.
	  /// </summary>
	  public static void SaveLastBackupRestorePath(SerializableDictionary<string, string> serverPaths) {
		 PortableUtils.SaveSettingsToXmlFile(serverPaths, LastBackupRestoreFolderSettingsFile);
	  }

	  /// <summary>
	  /// Overwrites the XML file that GetRecentServersList reads.
	  /// </summary>
	  public static void SaveRecentServersSettings(List<string> saveList) {
		 PortableUtils.SaveSettingsToXmlFile(saveList, RecentServersSettingsFile);
	  }

	  /// <summary>
	  /// Switching to single user with ROLLBACK IMMEDIATE disconnects every other session and rolls
	  /// back their open transactions. Multi-user access is restored right after, so the net effect
	  /// is that all other connections are dropped. The connection is built from
	  /// ADONETConnectionString rather than CreateConnection.
	  /// </summary>
	  public static void SetDatabaseToSingleUser(IDBConnectionProvider connectionProvider) {
		 using(var conn = new SqlConnection(connectionProvider.ADONETConnectionString)) {
			conn.Open();
			using(var cmd = conn.CreateCommand()) {
			   cmd.CommandType = CommandType.Text;
			   cmd.CommandText = "ALTER DATABASE [" + connectionProvider.Database + "] SET single_user WITH ROLLBACK IMMEDIATE";
			   cmd.ExecuteNonQuery();

			   cmd.CommandText = "ALTER DATABASE [" + connectionProvider.Database + "] SET multi_user";
			   cmd.ExecuteNonQuery();
			}
			conn.Close();
		 }

		 // Pooled connections that the server has just closed are discarded, so later opens get
		 // fresh connections.
		 SqlConnection.ClearAllPools(); // Needed in order to get results
	  }

	  /// <summary>
	  /// Maps a CLR type to a SqlDbType through DbType names. typeof(int).Name "Int32" parses as
	  /// DbType.Int32, giving SqlDbType.Int. A name that is not a DbType member, such as "Byte[]",
	  /// throws inside the try, and the parameter keeps the type a new SqlParameter starts with.
	  /// </summary>
	  public static SqlDbType SqlDbTypeForDataType(Type type) {
		 SqlParameter sqlParam = new SqlParameter();

		 var dbParamConverter = System.ComponentModel.TypeDescriptor.GetConverter(sqlParam.DbType);
		 if(dbParamConverter.CanConvertFrom(type)) {
			sqlParam.DbType = (DbType) (dbParamConverter.ConvertFrom(type.Name));
		 } else {
			try {
			   sqlParam.DbType = (DbType) (dbParamConverter.ConvertFrom(type.Name));
			} catch(Exception) { //if all else fails we'll use this default value
			}
		 }

		 return sqlParam.SqlDbType;
	  }

	  /// <summary>
	  /// The StoredProcedureExists overloads only fix RoutineType.StoredProcedure for
	  /// RoutineExists.
	  /// </summary>
	  public static bool StoredProcedureExists(IDBConnectionProvider connectionProvider, string storedProc) {
		 return RoutineExists(connectionProvider, storedProc, RoutineType.StoredProcedure);
	  }

	  public static bool StoredProcedureExists(DbTransaction transaction, string storedProc) {
		 return RoutineExists(transaction, storedProc, RoutineType.StoredProcedure);
	  }

	  public static bool StoredProcedureExists(DbCommand emptyCommand, string storedProc) {
		 return RoutineExists(emptyCommand, storedProc, RoutineType.StoredProcedure);
	  }

	  public static bool TableExists(IDBConnectionProvider connectionProvider, string tableName) {
		 return TableExists(connectionProvider, tableName, false);
	  }

	  /// <summary>
	  /// tableName is not checked here. The command overload throws for a null or empty name.
	  /// </summary>
	  public static bool TableExists(IDBConnectionProvider connectionProvider, string tableName, bool useFuzyNameMatch) {
		 if(connectionProvider == null)
			throw new ArgumentNullException("connectionProvider", "Parameter 'connectionProvider' can not be null.");

		 bool results = false;

		 if(LocalTransactionScope.IsScopeCurrentlyDefined) {
			using(LocalTransactionScope scope = new LocalTransactionScope(connectionProvider)) {
			   results = CommonDBUtils.TableExists(scope.Connection, tableName, useFuzyNameMatch);
			   scope.Complete();
			}
		 } else {
			using(DbConnection connection = connectionProvider.CreateConnection(true)) {
			   results = CommonDBUtils.TableExists(connection, tableName, useFuzyNameMatch);
			}
		 }

		 return results;
	  }

	  public static bool TableExists(DbConnection connection, string tableName) {
		 return CommonDBUtils.TableExists(connection, tableName, false);
	  }

	  /// <summary>
	  /// Opens the connection only if it is closed, and closes only a connection it opened.
	  /// </summary>
	  public static bool TableExists(DbConnection connection, string tableName, bool useFuzzyNameMatch) {
		 if(connection == null)
			throw new ArgumentNullException("connection", "Parameter 'connection' can not be null.");

		 bool results = false;

		 bool closeConnection = connection.State == ConnectionState.Open;
		 if(!closeConnection)
			connection.Open();

		 using(DbCommand cmd = connection.CreateCommand()) {
			results = CommonDBUtils.TableExists(cmd, tableName, useFuzzyNameMatch);
		 }

		 if(!closeConnection)
			connection.Close();

		 return results;
	  }

	  public static bool TableExists(DbTransaction transaction, string tableName) {
		 return CommonDBUtils.TableExists(transaction, tableName, false);
	  }

	  /// <summary>
	  /// Enlists the new command in the caller's transaction.
	  /// </summary>
	  public static bool TableExists(DbTransaction transaction, string tableName, bool useFuzyNameMatch) {
		 if(transaction == null)
			throw new ArgumentNullException("transaction");
		 else if(string.IsNullOrEmpty(tableName))
			throw new ArgumentNullException("tableName");

		 using(DbCommand cmd = transaction.Connection.CreateCommand()) {
			cmd.Transaction = transaction;
			return CommonDBUtils.TableExists(cmd, tableName, useFuzyNameMatch);
		 }
	  }

	  public static bool TableExists(DbCommand emptyCommand, string tableName) {
		 return CommonDBUtils.TableExists(emptyCommand, tableName, false);
	  }

	  /// <summary>
	  /// On a SqlConnection it queries INFORMATION_SCHEMA.TABLES without views, optionally filtered
	  /// by schema. On any other connection it queries sqlite_master by name, ignoring the schema.
	  /// Fuzzy matching wraps the name in %, so "Order" also matches "Orders" and "OrderLines", and
	  /// any % or _ in the name act as wildcards.
	  /// </summary>
	  public static bool TableExists(DbCommand emptyCommand, string tableName, bool useFuzyNameMatch) {
		 if(emptyCommand == null)
			throw new ArgumentNullException("emptyCommand", "Parameter 'emptyCommand' can not be null.");
		 else if(string.IsNullOrEmpty(tableName))
			throw new ArgumentNullException("tableName");

		 tableName = tableName.Replace("[", string.Empty).Replace("]", string.Empty);

		 string sql = string.Empty;
		 string layerName = string.Empty;
		 string tableSchema = string.Empty;

		 if(tableName.Contains(".")) {
			string[] parts = tableName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
			if(parts.Length != 2) {
			   throw new ArgumentException("Specified tablename '" + tableName + "' appears invalid.", "tableName");
			}

			tableSchema = parts[0];
			tableName = parts[1];
		 }

		 if(useFuzyNameMatch) {
			if(emptyCommand.Connection is SqlConnection)
			   sql = "SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME LIKE @layername";
			else
			   sql = "SELECT * FROM sqlite_master WHERE name LIKE @layername";
			layerName = string.Format("%{0}%", tableName);
		 } else {
			if(emptyCommand.Connection is SqlConnection)
			   sql = "SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = @layername";
			else
			   sql = "SELECT * FROM sqlite_master WHERE name = @layername";
			layerName = tableName;
		 }

		 if(emptyCommand.Connection is SqlConnection) {
			if(!string.IsNullOrEmpty(tableSchema)) {
			   sql += " AND TABLE_SCHEMA = @schema";
			}

			sql += " AND TABLE_TYPE<>'VIEW'";
		 }

		 sql = "SELECT 1 WHERE EXISTS (" + sql + ")";

		 long results = 0L;
		 using(var cmd = emptyCommand.Clone()) {
			cmd.CommandText = sql;
			cmd.AddParameterWithValue("@layername", layerName);
			if(!string.IsNullOrEmpty(tableSchema)) {
			   if(emptyCommand.Connection is SqlConnection) {
				  cmd.AddParameterWithValue("@schema", tableSchema);
			   }
			}
			// Carries the original command's transaction over to the command that actually runs.
			cmd.Transaction = emptyCommand.Transaction;

			// SQLite returns 1 as a long and SQL Server as an int. Convert.ToInt64 handles both,
			// and a null result counts as 0.
			object executeResults = cmd.ExecuteScalar(); // Leave this as an object please
			results = Convert.ToInt64(executeResults == null ? 0 : executeResults);
		 }

		 return results > 0;
	  }

	  /// <summary>
	  /// IF EXISTS stops at the first row instead of counting. tableName goes into the SQL as
	  /// given, and any failure is rewrapped with the table name.
	  /// </summary>
	  public static bool TableHasRows(string tableName, SqlTransaction sqlTransaction) {
		 try {
			bool tableHasrows = false;

			string sql = "IF EXISTS (SELECT 1 FROM " + tableName + ") " +
						 Environment.NewLine +
						 "   SELECT CAST(1 AS BIT) AS hasData " +
						 Environment.NewLine +
						 "ELSE " +
						 Environment.NewLine +
						 "   SELECT CAST(0 AS BIT) AS hasData";

			var result = DAL.Inline.GetScalar(sqlTransaction, sql);
			if(result == null || result == DBNull.Value)
			   return false;

			// SqlClient returns a bit column as a bool.
			tableHasrows = (bool) result;

			return tableHasrows;

		 } catch(Exception ex) {
			throw new Exception("Exception thrown checking if " + tableName + " table has rows.", ex);
		 }
	  }

	  public static bool TableHasRows(string tableName, IDBConnectionProvider connectionProvider) {
		 // Uses its own SqlConnection from ADONETConnectionString and closes it before returning.
		 using(var conn = new SqlConnection(connectionProvider.ADONETConnectionString)) {
			conn.Open();
			bool results = TableHasRows(tableName, conn);
			conn.Close();

			return results;
		 }
	  }

	  /// <summary>
	  /// Begins a transaction that is disposed without a Commit call. The caller's connection must
	  /// be open, and SqlConnection allows no second pending transaction.
	  /// </summary>
	  public static bool TableHasRows(string tableName, SqlConnection sqlConnection) {
		 using(SqlTransaction sqlTransaction = sqlConnection.BeginTransaction()) {
			return TableHasRows(tableName, sqlTransaction);
		 }
	  }

	  /// <summary>
	  /// OBJECT_ID on tempdb returns the object id or NULL. A local #temp table is visible only to
	  /// the session that created it, so the connection must be that session's connection.
	  /// </summary>
	  public static bool TempTableExists(SqlConnection connection, string tempTableName) {
		 bool exists = false;

		 string sql = "SELECT OBJECT_ID('tempdb..' + @tempTableName)";

		 using(DataTable table = DAL.Inline.GetDataTable(connection, sql, "@tempTableName", tempTableName)) {
			exists = table.Rows.Count > 0 && !(table.Rows[0][0].ToSafeString().IsNullOrEmpty());
		 }

		 return exists;
	  }

	  /// <summary>
	  /// Defaults to exact matching.
	  /// </summary>
	  public static bool ViewExists(IDBConnectionProvider connectionBuilder, string viewName) {
		 return ViewExists(connectionBuilder, viewName, false);
	  }

	  /// <summary>
	  /// Queries INFORMATION_SCHEMA.VIEWS, so only SQL Server is handled. The private transaction
	  /// is disposed without a Commit call.
	  /// </summary>
	  public static bool ViewExists(IDBConnectionProvider connectionBuilder, string viewName, bool useFuzyNameMatch) {
		 if(connectionBuilder == null)
			throw new ArgumentNullException("connectionBuilder", "Parameter 'connectionBuilder' can not be null.");
		 else if(string.IsNullOrEmpty(viewName))
			throw new ArgumentNullException("viewName", "Parameter 'viewName' can not be null.");

		 bool results = false;

		 using(var conn = connectionBuilder.CreateConnection(true)) {
			conn.Open();

			using(var trans = conn.BeginTransaction()) {
			   results = ViewExists(trans, viewName, useFuzyNameMatch);
			}

			conn.Close();
		 }

		 return results;
	  }

	  public static bool ViewExists(DbTransaction transaction, string viewName) {
		 return ViewExists(transaction, viewName, false);
	  }

	  public static bool ViewExists(DbTransaction transaction, string viewName, bool useFuzyNameMatch) {
		 if(transaction == null)
			throw new ArgumentNullException("transaction", "Parameter 'transaction' can not be null.");
		 else if(string.IsNullOrEmpty(viewName))
			throw new ArgumentNullException("viewName", "Parameter 'viewName' can not be null.");

		 using(DbCommand cmd = transaction.Connection.CreateCommand()) {
			cmd.Transaction = transaction;
			return CommonDBUtils.ViewExists(cmd, viewName, useFuzyNameMatch);
		 }
	  }

	  public static bool ViewExists(DbCommand emptyCommand, string viewName) {
		 return CommonDBUtils.ViewExists(emptyCommand, viewName, false);
	  }

	  /// <summary>
	  /// Same name handling as TableExists: brackets are stripped, "schema.view" is split, and more
	  /// than one dot throws. Fuzzy mode wraps the name in %.
	  /// </summary>
	  public static bool ViewExists(DbCommand emptyCommand, string viewName, bool useFuzyNameMatch) {
		 if(emptyCommand == null)
			throw new ArgumentNullException("emptyCommand", "Parameter 'emptyCommand' can not be null.");
		 else if(string.IsNullOrEmpty(viewName))
			throw new ArgumentNullException("viewName", "Parameter 'viewName' can not be null.");

		 viewName = viewName.Replace("[", string.Empty).Replace("]", string.Empty);

		 string sql = string.Empty;
		 string layerName = string.Empty;
		 string viewSchema = string.Empty;

		 if(viewName.Contains(".")) {
			string[] parts = viewName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
			if(parts.Length != 2) {
			   throw new ArgumentException("Specified tablename '" + viewName + "' appears invalid.", "tableName");
			}

			viewSchema = parts[0];
			viewName = parts[1];
		 }

		 if(useFuzyNameMatch) {
			sql = "SELECT * FROM INFORMATION_SCHEMA.VIEWS WHERE TABLE_NAME LIKE @layername";
			layerName = string.Format("%{0}%", viewName);
		 } else {
			sql = "SELECT * FROM INFORMATION_SCHEMA.VIEWS WHERE TABLE_NAME = @layername";
			layerName = viewName;
		 }

		 if(!string.IsNullOrEmpty(viewSchema)) {
			sql += " AND TABLE_SCHEMA = @schema";
		 }

		 sql = "SELECT 1 WHERE EXISTS (" + sql + ")";

		 int results = 0;
		 using(var cmd = emptyCommand.Clone()) {
			cmd.CommandText = sql;
			cmd.AddParameterWithValue("@layername", layerName);
			if(!string.IsNullOrEmpty(viewSchema)) {
			   cmd.AddParameterWithValue("@schema", viewSchema);
			}

			// A missing view gives no row, so ExecuteScalar returns null, which becomes 0.
			results = (int?) cmd.ExecuteScalar() ?? 0;
		 }

		 return results > 0;
	  }

	  #region Collection To Dataset Converters

	  /// <summary>
	  /// Turns any ICollection into a DataSet named "GridDataSet" holding one table,
	  /// "GridDataTable". Each public property of the first element becomes a column, and each
	  /// element becomes a row.
	  /// </summary>
	  public class CollectionToDataSet<T> where T : System.Collections.ICollection {
		 private T _collection;

		 public CollectionToDataSet(T list) {
			_collection = list;
		 }

		 System.Reflection.PropertyInfo[] _propertyCollection = null;

		 /// <summary>
		 /// Computed once, from the first element, on first use. Later changes to the collection's
		 /// element types do not refresh it.
		 /// </summary>
		 private System.Reflection.PropertyInfo[] PropertyCollection {
			get {
			   if(_propertyCollection == null) {
				  _propertyCollection = GetPropertyCollection();
			   }
			   return _propertyCollection;
			}
		 }

		 private System.Reflection.PropertyInfo[] GetPropertyCollection() {
			// The property list comes from the first element only. Later elements must share its
			// type, or at least have properties of those names. An empty collection returns no
			// properties here.
			if(_collection.Count > 0) {
			   var enumerator = _collection.GetEnumerator();
			   enumerator.MoveNext();
			   // Type.GetProperties() returns the public properties of the element's runtime type.
			   return enumerator.Current.GetType().GetProperties();
			} else
			   return new System.Reflection.PropertyInfo[0];
		 }

		 /// <summary>
		 /// Each call builds a new table from the collection's current contents.
		 /// </summary>
		 public DataSet CreateDataSet() {
			DataSet myDataSet = new DataSet("GridDataSet");
			myDataSet.Tables.Add(FillDataTable());
			return myDataSet;
		 }

		 private DataTable FillDataTable() {
			var enumerator = _collection.GetEnumerator();
			DataTable myDataTable = CreateDataTable();

			while(enumerator.MoveNext()) {
			   // Rows are added in enumeration order, one per element.
			   myDataTable.Rows.Add(FillDataRow(myDataTable.NewRow(), enumerator.Current));
			}

			return myDataTable;
		 }

		 private DataRow FillDataRow(DataRow dataRow, object p) {
			foreach(System.Reflection.PropertyInfo _property in PropertyCollection) {
			   dataRow[_property.Name.ToString()] = _property.GetValue(p, null);
			}
			return dataRow;
		 }

		 private DataTable CreateDataTable() {
			DataTable myDataTable = new DataTable("GridDataTable");
			// An empty collection has no properties, so the table gets no columns.
			foreach(System.Reflection.PropertyInfo _property in PropertyCollection) {
			   // Columns.Add with only a name creates a string-typed column.
			   myDataTable.Columns.Add(_property.Name.ToString());
			}
			return myDataTable;
		 }
	  }

	  #endregion

	  #region Nested type: RoutineType

	  /// <summary>
	  /// Unknown is rejected by RoutineExists. The other two values choose the ROUTINE_TYPE filter.
	  /// </summary>
	  public enum RoutineType {
		 Unknown,
		 StoredProcedure,
		 Function
	  }

	  #endregion
   }
}
