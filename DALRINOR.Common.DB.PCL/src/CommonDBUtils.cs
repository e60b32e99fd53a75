using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Reflection;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.Common.PCL.Gui;
using static DALRINOR.Common.DB.PCL.DALUtils;

namespace DALRINOR.Common.DB.PCL
{
    /// <summary>
    /// A class for common data access tasks.
    /// </summary>
    public static partial class CommonDBUtils
    {
        #region Methods

        #region Drop Xxx

        /// <summary>
        /// Drops a function.
        /// </summary>
        /// <param name="connectionBuilder">The SQL connection builder.</param>
        /// <param name="functionName">The function name.</param>
        public static void DropFunction(IDBConnectionProvider connectionBuilder, string functionName)
        {
            if (connectionBuilder == null)
                throw new ArgumentNullException(@"connectionBuilder");

            if (String.IsNullOrEmpty(functionName))
                throw new ArgumentNullException(@"functionName");

            // The drop runs in its own transaction, committed after the drop succeeds. If the drop
            // throws, the using block rolls it back.
            using (DbConnection conn = connectionBuilder.CreateConnection(true))
            {
                conn.Open();
                using (DbTransaction transaction = conn.BeginTransaction())
                {
                    DropFunction(transaction, functionName);
                    transaction.Commit();
                }
                conn.Close();
            }
        }

        /// <summary>
        /// Drops a function.
        /// </summary>
        /// <param name="transaction">The SQL transaction.</param>
        /// <param name="functionName">The function name.</param>
        public static void DropFunction(DbTransaction transaction, string functionName)
        {
            if (transaction == null)
                throw new ArgumentNullException("transaction", @"Parameter 'transaction' can not be null.");

            if (String.IsNullOrEmpty(functionName))
                throw new ArgumentNullException("functionName", @"Parameter 'functionName' can not be null.");

            using (DbCommand cmd = transaction.CreateCommand())
            {
                DropFunction(cmd, functionName);
            }
        }

        /// <summary>
        /// Drops the index.
        /// </summary>
        /// <param name="connectionProvider">The SQL connection builder.</param>
        /// <param name="indexName">Name of the index.</param>
        public static void DropIndex(IDBConnectionProvider connectionProvider, string indexName, string tableName)
        {
            if (connectionProvider == null)
                throw new ArgumentNullException("connectionProvider", @"Parameter 'connectionProvider' can not be null.");

            if (String.IsNullOrEmpty(indexName))
                throw new ArgumentNullException("indexName", @"Parameter 'indexName' can not be null.");

            if (String.IsNullOrEmpty(tableName))
                throw new ArgumentNullException("tableName", @"Parameter 'tableName' can not be null.");

            using (DbConnection connection = connectionProvider.CreateConnection(true))
            {
                DropIndex(connection, indexName, tableName);
            }
        }

        /// <summary>
        /// Drops the index.
        /// </summary>
        /// <param name="connection">The SQL connection builder.</param>
        /// <param name="indexName">Name of the index.</param>
        public static void DropIndex(DbConnection connection, string indexName, string tableName)
        {
            if (connection == null)
                throw new ArgumentNullException("connection", @"Parameter 'connection' can not be null.");

            if (String.IsNullOrEmpty(indexName))
                throw new ArgumentNullException("indexName", @"Parameter 'indexName' can not be null.");

            if (String.IsNullOrEmpty(tableName))
                throw new ArgumentNullException("tableName", @"Parameter 'tableName' can not be null.");

            // The connection is left in the state it was found. It is opened and closed here only
            // if it was closed on entry.
            bool wasOpen = connection.State == ConnectionState.Open;

            if (!wasOpen)
                connection.Open();

            using (DbCommand cmd = connection.CreateCommand())
            {
                DropIndex(cmd, indexName, tableName);
            }

            if (!wasOpen)
                connection.Close();
        }

        /// <summary>
        /// Drops the index.
        /// </summary>
        /// <param name="transaction">The SQL transaction.</param>
        /// <param name="indexName">Name of the index.</param>
        public static void DropIndex(DbTransaction transaction, string indexName, string tableName)
        {
            if (transaction == null)
                throw new ArgumentNullException("connectionProvider", @"Parameter 'connectionProvider' can not be null.");

            if (String.IsNullOrEmpty(indexName))
                throw new ArgumentNullException("indexName", @"Parameter 'indexName' can not be null.");

            if (String.IsNullOrEmpty(tableName))
                throw new ArgumentNullException("tableName", @"Parameter 'tableName' can not be null.");

            using (DbCommand cmd = transaction.CreateCommand())
            {
                DropIndex(cmd, indexName, tableName);
            }
        }

        /// <summary>
        /// Drops the index.
        /// </summary>
        /// <param name="command">The SQL command to use.  Note that it will be cloned and not modified.</param>
        /// <param name="indexName">Name of the index.</param>
        public static void DropIndex(DbCommand command, string indexName, string tableName)
        {
            if (command == null)
                throw new ArgumentNullException("command", @"Parameter 'command' can not be null.");

            if (String.IsNullOrEmpty(indexName))
                throw new ArgumentNullException("indexName", @"Parameter 'indexName' can not be null.");

            if (String.IsNullOrEmpty(tableName))
                throw new ArgumentNullException("tableName", @"Parameter 'tableName' can not be null.");

            // Unlike the table, procedure and function drops, there is no existence check, so a
            // missing index makes this throw.
            string sql = @"DROP INDEX " + indexName + @" ON " + tableName;

            Inline.ExecuteNonQuery(command, sql);
        }

        /// <summary>
        /// Drops a stored procedure.
        /// </summary>
        /// <param name="connectionBuilder">The SQL connection builder.</param>
        /// <param name="procedureName">The procedure name.</param>
        public static void DropStoredProcedure(IDBConnectionProvider connectionBuilder, string procedureName)
        {
            if (connectionBuilder == null)
                throw new ArgumentNullException("connectionBuilder", @"Parameter 'connectionBuilder' can not be null.");

            if (String.IsNullOrEmpty(procedureName))
                throw new ArgumentNullException("procedureName", @"Parameter 'procedureName' can not be null.");

            // The drop and commit follow the same pattern as DropFunction. A failed drop is rolled
            // back by dispose.
            using (DbConnection conn = connectionBuilder.CreateConnection(true))
            {
                conn.Open();
                using (DbTransaction transaction = conn.BeginTransaction())
                {
                    DropStoredProcedure(transaction, procedureName);
                    transaction.Commit();
                }
                conn.Close();
            }
        }

        /// <summary>
        /// Drops a stored procedure.
        /// </summary>
        /// <param name="transaction">The SQL transaction.</param>
        /// <param name="procedureName">The procedure name.</param>
        public static void DropStoredProcedure(DbTransaction transaction, string procedureName)
        {
            if (transaction == null)
                throw new ArgumentNullException("transaction", @"Parameter 'transaction' can not be null.");

            if (String.IsNullOrEmpty(procedureName))
                throw new ArgumentNullException("procedureName", @"Parameter 'procedureName' can not be null.");

            using (DbCommand cmd = transaction.CreateCommand())
            {
                DropStoredProcedure(cmd, procedureName);
            }
        }

        /// <summary>
        /// Drops a table.
        /// </summary>
        /// <param name="connectionProvider">The SQL connection builder.</param>
        /// <param name="tableName">The table name.</param>
        public static void DropTable(IDBConnectionProvider connectionProvider, string tableName)
        {
            if (connectionProvider == null)
                throw new ArgumentNullException("connectionProvider");

            // tableName is checked only further down, in DropTable(DbCommand, ...).
            using (DbConnection conn = connectionProvider.CreateConnection(true))
            {
                conn.Open();
                using (DbTransaction transaction = conn.BeginTransaction())
                {
                    DropTable(transaction, tableName);
                    transaction.Commit();
                }
                conn.Close();
            }
        }

        /// <summary>
        /// Drops a table.
        /// </summary>
        /// <param name="transaction">The SQL transaction.</param>
        /// <param name="tableName">Name of the table.</param>
        public static void DropTable(DbTransaction transaction, string tableName)
        {
            if (transaction == null)
                throw new ArgumentNullException("sqlTransaction");

            using (DbCommand cmd = transaction.CreateCommand())
            {
                DropTable(cmd, tableName);
            }
        }
        #endregion

        /// <summary>
        /// Exports the given <see cref="DataTable"/> to the given file using the given <paramref name="delimiter"/>.
        /// </summary>
        /// <param name="table">The <see cref="DataTable"/>.</param>
        /// <param name="exportFile">The export file.</param>
        /// <param name="delimiter">The delimiter.</param>
        public static void ExportTableToFile(DataTable table, string exportFile, char delimiter, bool includeHeader)
        {
            if (table == null)
                throw new ArgumentNullException("table", @"Parameter 'table' can not be null.");

            if (exportFile.IsNullOrEmpty())
                throw new ArgumentNullException("exportFile", @"Parameter 'exportFile' can not be null.");

            try
            {
                StringBuilder exportContents = new StringBuilder();
                // When includeHeader is true, the header line lists column names in column order,
                // joined by the delimiter.
                if (includeHeader)
                {
                    string columns = String.Empty;
                    foreach (DataColumn column in table.Columns)
                    {
                        if (!columns.IsNullOrEmpty())
                            columns += delimiter.ToString();

                        columns += column.ColumnName;
                    }

                    exportContents.AppendLine(columns);
                }

                int colCount = table.Columns.Count;
                foreach (DataRow dr in table.Rows)
                {
                    string columns = String.Empty;
                    for (int index = 0; index < colCount; index++)
                    {
                        if (index > 0)
                            columns += delimiter.ToString();

                        string rowValueStr = dr[index].ToString();

                        // Boolean columns are written as "1" or "0". Text that parses as an
                        // integer maps non-zero to "1". For example, "True" becomes "1" and "5"
                        // becomes "1". Anything else is written as is.
                        if (table.Columns[index].DataType == typeof(Boolean))
                        {
                            bool boolVal;
                            if (Boolean.TryParse(rowValueStr, out boolVal) == false)
                            {
                                int intVal;
                                if (Int32.TryParse(rowValueStr, out intVal))
                                    rowValueStr = (intVal != 0 ? @"1" : @"0");
                            }
                            else
                                rowValueStr = boolVal ? @"1" : @"0";
                        }
                        
                        // Only comma-delimited output wraps values in quotes, and only when a
                        // value contains a comma. For example, a,b becomes "a,b". Tab output is
                        // never quoted.
                        if (delimiter == ',')
                        {
                            // Field value can't contain delimiter for CSV formatted output
                            if (rowValueStr.Contains(@","))
                                rowValueStr = "\"" + rowValueStr + "\"";
                        }

                        // Line breaks inside a value become spaces, so each row stays on one line.
                        columns += rowValueStr.Replace(Environment.NewLine, " ");
                    }

                    exportContents.AppendLine(columns);
                }

                // The file is overwritten with all rows at once. Any error, including a write
                // failure, is wrapped.
                File.WriteAllText(exportFile, exportContents.ToString());
            }
            catch (Exception e)
            {
                throw new DALRINORCommonPortableException("Exception exporting table to file.", e);
            }
        }

        /// <summary>
        /// Exports the given <see cref="DataTable"/> to the given file using the given <paramref name="delimiter"/>.
        /// </summary>
        /// <param name="table">The <see cref="DataTable"/>.</param>
        /// <param name="exportFile">The export file.</param>
        /// <param name="delimiter">The delimiter.</param>
        public static void ExportTableToFile(DataTable table, string exportFile, char delimiter)
        {
            ExportTableToFile(table, exportFile, delimiter, false);
        }

        /// <summary>
        /// Exports the given <see cref="DataTable"/> to the given file using a tab delimiter.<para/>
        /// Default is not to include control-names on the first line.
        /// </summary>
        /// <param name="table">The <see cref="DataTable"/>.</param>
        /// <param name="exportFile">The export file.</param>
        /// <param name="includeHeader">Whether to include the column names on the first line.</param>
        public static void ExportTableToFile(DataTable table, string exportFile, bool includeHeader)
        {
            ExportTableToFile(table, exportFile, '\t', includeHeader);
        }

        /// <summary>
        /// Exports the given <see cref="DataTable"/> to the given file using a tab delimiter.
        /// </summary>
        /// <param name="table">The <see cref="DataTable"/>.</param>
        /// <param name="exportFile">The export file.</param>
        public static void ExportTableToFile(DataTable table, string exportFile)
        {
            ExportTableToFile(table, exportFile, '\t', false);
        }

        #region Existence

        /// <summary>
        /// Indicates whether a function exists.
        /// </summary>
        /// <param name="connectionProvider">The SQL connection builder.</param>
        /// <param name="functionName">The function name.</param>
        /// <returns>TRUE = The function exists.  FALSE = The function does not exist.</returns>
        public static bool FunctionExists(IDBConnectionProvider connectionProvider, string functionName)
        {
            return RoutineExists(connectionProvider, functionName, RoutineType.Function);
        }

        /// <summary>
        /// Indicates whether a function exists.
        /// </summary>
        /// <param name="transaction">The SQL transaction.</param>
        /// <param name="functionName">The function name.</param>
        /// <returns>TRUE = The function exists.  FALSE = The function does not exist.</returns>
        public static bool FunctionExists(DbTransaction transaction, string functionName)
        {
            return RoutineExists(transaction, functionName, RoutineType.Function);
        }

        /// <summary>
        /// Indicates whether a function exists.
        /// </summary>
        /// <param name="emptyCommand">The empty command.</param>
        /// <param name="functionName">Name of the function.</param>
        /// <returns><c>true</c> if the it exists; otherwise, <c>false</c>.</returns>
        public static bool FunctionExists(DbCommand emptyCommand, string functionName)
        {
            return RoutineExists(emptyCommand, functionName, RoutineType.Function);
        }

        #endregion

        #region GetCSVTableFields / GetTableSchema

        /// <summary>
        /// Gets a CSV list of all the columns in a given table.
        /// </summary>
        /// <param name="connectionBuilder">The SQL connection builder.</param>
        /// <param name="tableName">The table name.</param>
        /// <returns>A CSV list of all field names.</returns>
        public static string GetCSVTableFields(IDBConnectionProvider connectionBuilder, string tableName)
        {
            return GetCSVTableFields(connectionBuilder, tableName, false);
        }

        /// <summary>
        /// Gets a CSV list of all the columns in a given table.
        /// </summary>
        /// <param name="connectionBuilder">The SQL connection builder.</param>
        /// <param name="tableName">The table name.</param>
        /// <param name="excludeIdentity">Whether to exclude identity column from the CSV list.</param>
        /// <returns>A CSV list of all field names.</returns>
        public static string GetCSVTableFields(IDBConnectionProvider connectionBuilder, string tableName, bool excludeIdentity)
        {
            if (connectionBuilder == null)
                throw new ArgumentNullException("connectionBuilder", @"Parameter 'connectionBuilder' can not be null.");

            if (String.IsNullOrEmpty(tableName))
                throw new ArgumentNullException("tableName", @"Parameter 'tableName' can not be null.");

            string csv = null;

            using (DbConnection connection = connectionBuilder.CreateConnection(true))
            {
                connection.Open();
                using (DbTransaction transaction = connection.BeginTransaction())
                {
                    csv = GetCSVTableFields(transaction, tableName, excludeIdentity);
                    transaction.Commit();
                }
                connection.Close();
            }

            return csv;
        }

        /// <summary>
        /// Gets a CSV list of all the columns in a given table.
        /// </summary>
        /// <param name="transaction">The SQL transaction.</param>
        /// <param name="tableName">The table name.</param>
        /// <returns>A CSV list of all field names.</returns>
        public static string GetCSVTableFields(DbTransaction transaction, string tableName)
        {
            return GetCSVTableFields(transaction, tableName, false);
        }

        /// <summary>
        /// Gets a CSV list of all the columns in a given table.
        /// </summary>
        /// <param name="transaction">The SQL transaction.</param>
        /// <param name="tableName">The table name.</param>
        /// <param name="excludeIdentity">Whether to exclude identity column from the CSV list.</param>
        /// <returns>A CSV list of all field names.</returns>
        public static string GetCSVTableFields(DbTransaction transaction, string tableName, bool excludeIdentity)
        {
            if (transaction == null)
                throw new ArgumentNullException("transaction", @"Parameter 'transaction' can not be null.");

            if (String.IsNullOrEmpty(tableName))
                throw new ArgumentNullException("tableName", @"Parameter 'tableName' can not be null.");

            using (DbCommand cmd = transaction.CreateCommand())
            {
                return GetCSVTableFields(cmd, tableName, excludeIdentity);
            }
        }

        /// <summary>
        /// Gets a CSV list of all the columns in a given table.
        /// </summary>
        /// <param name="emptyCommand">
        /// The SQL command to use.  Note that it will be cloned and 
        /// not modified.
        /// </param>
        /// <param name="tableName">The table name.</param>
        /// <returns>A CSV list of all field names.</returns>
        public static string GetCSVTableFields(DbCommand emptyCommand, string tableName)
        {
            return GetCSVTableFields(emptyCommand, tableName, false);
        }

        /// <summary>
        /// Gets a CSV list of all the columns in a given table.
        /// </summary>
        /// <param name="emptyCommand">
        /// The SQL command to use.  Note that it will be cloned and
        /// not modified.
        /// </param>
        /// <param name="tableName">The table name.</param>
        /// <param name="excludeIdentity">Whether to exclude identity column from the CSV list.</param>
        /// <returns>A CSV list of all field names.</returns>
        public static string GetCSVTableFields(DbCommand emptyCommand, string tableName, bool excludeIdentity)
        {
            if (emptyCommand == null)
                throw new ArgumentNullException("emptyCommand", @"Parameter 'emptyCommand' can not be null.");

            if (String.IsNullOrEmpty(tableName))
                throw new ArgumentNullException("tableName", @"Parameter 'tableName' can not be null.");

            // The command is cloned so the caller's command text and parameters are left
            // unchanged. That is why the command type must implement ICloneable.
            if (!typeof(ICloneable).GetTypeInfo().IsAssignableFrom(emptyCommand.GetType().GetTypeInfo()))
                throw new ArgumentException(@"'emptyCommand' does not implement ICloneable");

            string csv = string.Empty;
            using (DbCommand cmd = (DbCommand)((ICloneable)emptyCommand).Clone())
            {
                string excludeField = string.Empty;

                // COLUMNPROPERTY with 'IsIdentity' = 0 drops the identity column from the list.
                if (excludeIdentity)
                    excludeField = @" AND COLUMNPROPERTY(object_id(TABLE_NAME), COLUMN_NAME, 'IsIdentity') = 0";

                // FOR XML PATH('') joins the rows into one string. For example, columns A and B
                // give ",[A],[B]". Table names are matched in any schema.
                string sql = String.Format(@"SELECT  ',[' + COLUMN_NAME + ']' FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = @tableName{0} FOR XML PATH('')", excludeField);

                csv = Inline.GetScalar(cmd, sql, "@tableName", tableName) as string ?? string.Empty;
            }
            // The leading comma is removed. For example, ",[A],[B]" becomes "[A],[B]". A
            // zero-length result is returned as is.
            if (csv.Length > 0)
                csv = csv.Remove(0, 1);

            return csv;
        }

        /// <summary>
        /// Returns the schema of given <paramref name="tableName"/>
        /// </summary>
        /// <param name="connectionBuilder">The connection.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <returns>The <see cref="DataTable"/>.</returns>
        public static DataTable GetTableSchema(IDBConnectionProvider connectionBuilder, string tableName)
        {
            if (connectionBuilder == null)
                throw new ArgumentNullException("connectionBuilder", @"Parameter 'connectionBuilder' can not be null.");

            if (String.IsNullOrEmpty(tableName))
                throw new ArgumentNullException("tableName", @"Parameter 'tableName' can not be null.");

            DataTable schemaTable = null;

            using (DbConnection connection = connectionBuilder.CreateConnection(true))
            {
                connection.Open();
                using (DbTransaction transaction = connection.BeginTransaction())
                {
                    schemaTable = GetTableSchema(transaction, tableName);
                    transaction.Commit();
                }
                connection.Close();
            }

            return schemaTable;
        }

        /// <summary>
        /// Returns the schema of given <paramref name="tableName"/>
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <returns>The <see cref="DataTable"/>.</returns>
        public static DataTable GetTableSchema(DbTransaction transaction, string tableName)
        {
            if (transaction == null)
                throw new ArgumentNullException("transaction", @"Parameter 'transaction' can not be null.");

            if (String.IsNullOrEmpty(tableName))
                throw new ArgumentNullException("tableName", @"Parameter 'tableName' can not be null.");

            using (DbCommand cmd = transaction.CreateCommand())
            {
                return GetTableSchema(cmd, tableName);
            }
        }

        /// <summary>
        /// Returns the schema of given <paramref name="tableName"/>
        /// </summary>
        /// <param name="emptyCommand">The command.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <returns>The <see cref="DataTable"/> schema.</returns>
        static DataTable GetTableSchema(DbCommand emptyCommand, String tableName)
        {
            if (emptyCommand == null)
                throw new ArgumentNullException("emptyCommand", @"Parameter 'emptyCommand' can not be null.");

            if (String.IsNullOrEmpty(tableName))
                throw new ArgumentNullException("tableName", @"Parameter 'tableName' can not be null.");

            if (!typeof(ICloneable).GetTypeInfo().IsAssignableFrom(emptyCommand.GetType().GetTypeInfo()))
                throw new ArgumentException(@"'emptyCommand' does not implement ICloneable");

            DataTable schemaTable = null;

            using (DbCommand cmd = (DbCommand)((ICloneable)emptyCommand).Clone())
            {
                cmd.CommandType = CommandType.Text;
                // SELECT TOP 1 is used only so the reader exposes column metadata. GetSchemaTable
                // describes the columns, not the row.
                cmd.CommandText = String.Format(@"SELECT TOP 1 * FROM {0}", tableName);
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    schemaTable = reader.GetSchemaTable();

                    reader.Close();
                }
            }

            return schemaTable;
        }

        #endregion

        #region Backup + Restore Stuff
        static string LastBackupRestoreFolderSettingsFile
        {
            [DebuggerStepThrough]
            get
            {
                // The settings file lives under the local app-data path and holds a
                // server-to-folder dictionary.
                return Path.Combine(PortableUtils.LocalAppDataPath, "LastBackupRestoreFolder.dat");
            }
        }

        /// <summary>
        /// Gets the last backup/restore paths from the last time these functions were called.
        /// </summary>
        /// <returns>A dictionary containing server names and the backup/restore paths.</returns>
        public static Dictionary<string, string> GetLastBackupRestorePath()
        {
            // When no settings have been saved yet, an empty dictionary is returned.
            object thePaths = PortableUtils.LoadSavedSettings(LastBackupRestoreFolderSettingsFile);
            if (thePaths == null)
                return new Dictionary<string, string>();

            // The stored object must be a Dictionary<string, string>. Any other type makes this
            // cast throw.
            return (Dictionary<string, string>)thePaths;
        }

        /// <summary>
        /// Gets a T-SQL scripted representation of the given function.
        /// </summary>
        /// <param name="connectionBuilder">The SQL connection builder.</param>
        /// <param name="functionName">The function name.</param>
        /// <returns>The T-SQL representation of the function.</returns>
        public static string GetFunctionScript(IDBConnectionProvider connectionBuilder, string functionName)
        {
            if (connectionBuilder == null)
                throw new ArgumentNullException("connectionBuilder", @"Parameter 'connectionBuilder' can not be null.");

            if (String.IsNullOrEmpty(functionName))
                throw new ArgumentNullException("functionName", @"Parameter 'functionName' can not be null.");

            string sqlCreateFunc = String.Empty;

            using (DbConnection connection = connectionBuilder.CreateConnection(true))
            {
                connection.Open();
                using (DbTransaction transaction = connection.BeginTransaction())
                {
                    // There is no commit here, unlike the drop methods. The transaction rolls back
                    // when disposed, which is harmless because this only reads.
                    sqlCreateFunc = GetFunctionScript(transaction, functionName);
                }
                connection.Close();
            }
            return sqlCreateFunc;
        }

        /// <summary>
        /// Gets a T-SQL scripted representation of the given function.
        /// </summary>
        /// <param name="transaction">The SQL transaction.</param>
        /// <param name="functionName">The function name.</param>
        /// <returns>The T-SQL representation of the function.</returns>
        public static string GetFunctionScript(DbTransaction transaction, string functionName)
        {
            if (transaction == null)
                throw new ArgumentNullException("transaction", @"Parameter 'transaction' can not be null.");

            if (String.IsNullOrEmpty(functionName))
                throw new ArgumentNullException("functionName", @"Parameter 'functionName' can not be null.");

            string sqlCreateFunc = String.Empty;

            using (DbCommand cmd = transaction.CreateCommand())
            {
                return GetFunctionScript(cmd, functionName);
            }
        }

        /// <summary>
        /// Gets a T-SQL scripted representation of the given function.
        /// </summary>
        /// <param name="emptyCommand">The emptyCommand.</param>
        /// <param name="functionName">The function name.</param>
        /// <returns>The T-SQL representation of the function.</returns>
        public static string GetFunctionScript(DbCommand emptyCommand, string functionName)
        {
            if (emptyCommand == null)
                throw new ArgumentNullException("emptyCommand", @"Parameter 'emptyCommand' can not be null.");

            if (String.IsNullOrEmpty(functionName))
                throw new ArgumentNullException("functionName", @"Parameter 'functionName' can not be null.");

            if (!typeof(ICloneable).GetTypeInfo().IsAssignableFrom(emptyCommand.GetType().GetTypeInfo()))
                throw new ArgumentException(@"'emptyCommand' does not implement ICloneable");

            // If the function does not exist, just return an empty string...
            if (!FunctionExists(emptyCommand, functionName))
                return string.Empty;

            using (DbCommand cmd = (DbCommand)((ICloneable)emptyCommand).Clone())
            {
                cmd.CommandType = CommandType.Text;
                // OBJECT_DEFINITION returns the CREATE text stored by the server. The function
                // name is passed as a parameter.
                cmd.CommandText = "SELECT OBJECT_DEFINITION(OBJECT_ID(@FunctionName))";

                cmd.AddParameterWithValue("@FunctionName", functionName);
                
                return (string)cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Gets a representation of the given stored procedure's definition.
        /// </summary>
        /// <param name="connectionBuilder">The SQL connection builder.</param>
        /// <param name="storedProc">The stored procedure name.</param>
        /// <returns>The T-SQL representation of the stored procedure.</returns>
        public static string GetProcedureScript(IDBConnectionProvider connectionBuilder, string storedProc)
        {
            if (connectionBuilder == null)
                throw new ArgumentNullException("connectionBuilder", @"Parameter 'connectionBuilder' can not be null.");

            if (String.IsNullOrEmpty(storedProc))
                throw new ArgumentNullException("storedProc", @"Parameter 'storedProc' can not be null.");

            string sqlCreateProc = String.Empty;

            using (DbConnection connection = connectionBuilder.CreateConnection(true))
            {
                connection.Open();
                using (DbTransaction transaction = connection.BeginTransaction())
                {
                    // There is no commit here, same as for functions. The transaction only exists
                    // so the read runs inside one.
                    sqlCreateProc = GetProcedureScript(transaction, storedProc);
                }
                connection.Close();
            }
            return sqlCreateProc;
        }

        /// <summary>
        /// Gets a representation of the given stored procedure's definition.
        /// </summary>
        /// <param name="transaction">The SQL transaction.</param>
        /// <param name="storedProc">The stored procedure name.</param>
        /// <returns>The T-SQL representation of the stored procedure.</returns>
        public static string GetProcedureScript(DbTransaction transaction, string storedProc)
        {
            if (transaction == null)
                throw new ArgumentNullException("transaction", @"Parameter 'transaction' can not be null.");

            if (String.IsNullOrEmpty(storedProc))
                throw new ArgumentNullException("storedProc", @"Parameter 'storedProc' can not be null.");

            string sqlCreateProc = String.Empty;

            using (DbCommand cmd = transaction.CreateCommand())
            {
                return GetProcedureScript(cmd, storedProc);
            }
        }

        /// <summary>
        /// Gets a T-SQL scripted representation of the given stored procedure.
        /// </summary>
        /// <param name="emptyCommand">The command.</param>
        /// <param name="storedProc">The stored procedure.</param>
        /// <returns>The T-SQL representation of the stored procedure.</returns>
        public static string GetProcedureScript(DbCommand emptyCommand, string storedProc)
        {
            if (emptyCommand == null)
                throw new ArgumentNullException("emptyCommand", @"Parameter 'emptyCommand' can not be null.");

            if (String.IsNullOrEmpty(storedProc))
                throw new ArgumentNullException("storedProc", @"Parameter 'storedProc' can not be null.");

            if (!typeof(ICloneable).GetTypeInfo().IsAssignableFrom(emptyCommand.GetType().GetTypeInfo()))
                throw new ArgumentException(@"'emptyCommand' does not implement ICloneable");

            // If the stored procedure does not exists, just return an empty string...
            if (!StoredProcedureExists(emptyCommand, storedProc))
                return string.Empty;

            using (DbCommand cmd = (DbCommand)((ICloneable)emptyCommand).Clone())
            {
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "SELECT OBJECT_DEFINITION(OBJECT_ID(@routineName))";

                cmd.AddParameterWithValue("@routineName", storedProc);

                return (string)cmd.ExecuteScalar();
            }
        }
        #endregion

        #region ImportTextFileToDatabase

        /// <summary>
        /// The regular expression to help identity parts of an "Insert" command text.
        /// </summary>
        public static Regex InsertCommandRegEx
        {
            // Groups: thestart runs through the first "(", columns is the column list, themiddle
            // is ") VALUES (", columnvalues is the parameter list, and theend is the closing ")"
            // and anything after it. The regex is created once, on first use.
            get { return _InsertCommandRegEx ?? (_InsertCommandRegEx = new Regex(@"^(?<thestart>insert.*\()(?<columns>.*)(?<themiddle>\)\W+values\W+\()(?<columnvalues>.*)(?<theend>\).*$)", RegexOptions.IgnoreCase)); }// Compiled is not supported in our PCLs :(
        }
        static Regex _InsertCommandRegEx;

        /// <summary>
        /// Imports the contents of the given file into the given table using the given 
        /// <paramref name="delimiter"/>.
        /// </summary>
        /// <param name="fileToImport">The file to import, file is expected to have a header row that matches the exiting table schema.</param>
        /// <param name="delimiter">The delimiter used by the import file.</param>
        /// <param name="tableName">The table to inerst the data into.</param>
        public static void ImportTextFileToDatabase(string fileToImport, string delimiter, string tableName, DbTransaction transaction)
        {
            ImportTextFileToDatabase(fileToImport, delimiter, tableName, string.Empty, transaction);
        }

        /// <summary>
        /// Imports the contents of the given file into the given table using the given 
        /// <paramref name="delimiter"/>.
        /// </summary>
        /// <param name="fileToImport">The file to import, file is expected to have a header row that matches the exiting table schema.</param>
        /// <param name="delimiter">The delimiter used by the import file.</param>
        /// <param name="tableName">The table to inerst the data into.</param>
        public static void ImportTextFileToDatabase(string fileToImport, string delimiter, string tableName, string importDescription, DbTransaction transaction)
        {
            ImportTextFileToDatabase(fileToImport, delimiter, tableName, importDescription, transaction, false);
        }

        /// <summary>
        /// Imports the contents of the given file into the given table using the given 
        /// <paramref name="delimiter"/>.
        /// </summary>
        /// <param name="fileToImport">The file to import, file is expected to have a header row that matches the exiting table schema.</param>
        /// <param name="delimiter">The delimiter used by the import file.</param>
        /// <param name="tableName">The table to inerst the data into.</param>
        public static void ImportTextFileToDatabase(string fileToImport, string delimiter, string tableName, DbTransaction transaction,
            bool append)
        {
            ImportTextFileToDatabase(fileToImport, delimiter, tableName, string.Empty, transaction, append);
        }

        /// <summary>
        /// Imports the contents of the given file into the given table using the given 
        /// <paramref name="delimiter"/>.
        /// </summary>
        /// <param name="fileToImport">The file to import, file is expected to have a header row that matches the exiting table schema.</param>
        /// <param name="delimiter">The delimiter used by the import file.</param>
        /// <param name="tableName">The table to inerst the data into.</param>
        public static void ImportTextFileToDatabase(string fileToImport, string delimiter, string tableName, string importDescription, DbTransaction transaction,
            bool append)
        {
            // The file is read with Encoding.Default and split on Environment.NewLine. Any read
            // failure happens before the try, so it is not wrapped in the file/table message.
            IList<string> fileLines = PortableUtils.ReadWeirdTextFile(fileToImport, Environment.NewLine, Encoding.Default);

            try
            {
                // Failures are wrapped once more with the file and table names. The inner
                // exception keeps the bad-line message.
                ImportTextFileToDatabase(fileLines.ToArray(), delimiter, tableName, importDescription, transaction, append);
            }
            catch (Exception ex)
            {
                throw new DALRINORCommonPortableException("ImportTextToDatabase Error: Error saving data for file/table:\n" +
                                                     "File: " + fileToImport + "\nTable: " + tableName, ex);
            }
        }

        /// <summary>
        /// Imports the contents of the given file into the given table using the given 
        /// <paramref name="delimiter"/>.
        /// </summary>
        /// <param name="fileLines">The set of lines of CSV data to import.</param>
        /// <param name="delimiter">The delimiter used by the import file.</param>
        /// <param name="tableName">The table to insert the data into.</param>
        public static void ImportTextFileToDatabase(string[] fileLines, string delimiter, string tableName, DbTransaction transaction)
        {
            ImportTextFileToDatabase(fileLines, delimiter, tableName, string.Empty, transaction);
        }

        /// <summary>
        /// Imports the contents of the given file into the given table using the given 
        /// <paramref name="delimiter"/>.
        /// </summary>
        /// <param name="fileLines">The set of lines of CSV data to import.</param>
        /// <param name="delimiter">The delimiter used by the import file.</param>
        /// <param name="tableName">The table to insert the data into.</param>
        public static void ImportTextFileToDatabase(string[] fileLines, string delimiter, string tableName, string importDescription, DbTransaction transaction)
        {
            ImportTextFileToDatabase(fileLines, delimiter, tableName, importDescription, transaction, false);
        }

        /// <summary>
        /// Imports the contents of the given file into the given table using the given 
        /// <paramref name="delimiter"/>.
        /// </summary>
        /// <param name="fileLines">The set of lines of CSV data to import.</param>
        /// <param name="delimiter">The delimiter used by the import file.</param>
        /// <param name="tableName">The table to insert the data into.</param>
        public static void ImportTextFileToDatabase(string[] fileLines, string delimiter, string tableName, DbTransaction transaction, bool append)
        {
            ImportTextFileToDatabase(fileLines, delimiter, tableName, string.Empty, transaction, append);
        }

        /// <summary>
        /// Imports the contents of the given file into the given table using the given 
        /// <paramref name="delimiter"/>.
        /// </summary>
        /// <param name="fileLines">The set of lines of CSV data to import.</param>
        /// <param name="delimiter">The delimiter used by the import file.</param>
        /// <param name="tableName">The table to insert the data into.</param>
        public static void ImportTextFileToDatabase(string[] fileLines, string delimiter, string tableName, string importDescription, DbTransaction transaction, bool append)
        {
            if (fileLines == null)
                throw new ArgumentNullException("fileLines", @"Parameter 'fileLines' can not be null.");

            if (String.IsNullOrEmpty(delimiter))
                throw new ArgumentNullException("delimiter", @"Parameter 'delimiter' can not be null.");

            if (String.IsNullOrEmpty(tableName))
                throw new ArgumentNullException("tableName", @"Parameter 'tableName' can not be null.");

            if (transaction == null)
                throw new ArgumentNullException("transaction", @"Parameter 'transaction' can not be null.");

            String sql = String.Empty;

            // When append is true, existing rows are kept and the file rows are added after them.
            if (!append)
            {
                try
                {
                    // Delete data from the table
                    sql = @"DECLARE @tableName NVARCHAR(MAX)
                     SET @tableName = '" + tableName + @"'
                     DECLARE @ID INT 
                     SET @ID = OBJECT_ID(@tableName) 

                     IF EXISTS(SELECT * FROM sys.foreign_key_columns as fkc WHERE fkc.[parent_object_id] = @ID OR fkc.[referenced_object_id] = @ID) BEGIN 
                        SET @tableName = 'DELETE FROM ' + @tableName
                     END ELSE BEGIN 
                        SET @tableName = 'TRUNCATE TABLE ' + @tableName
                     END

                     EXEC sp_executesql @tableName";

                    using (DbCommand cmd = transaction.CreateCommand())
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = sql;
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    string errorMessage = string.Format(@"Error while importing data into table '{0}': "
                        + @"Unable to empty table using SQL:{2}{2}--------{2}{1}{2}--------",
                        tableName, sql, Environment.NewLine);

                    throw new DALRINORCommonPortableException(errorMessage, ex);
                }
            }

            // Add the data into the table
            using (DbDataAdapter adapter = new Microsoft.Data.SqlClient.SqlDataAdapter())
            {
                // The select command is created from the transaction, so the Fill, the schema read
                // and the later inserts all run in the caller's transaction.
                adapter.SelectCommand = transaction.CreateCommand();
                adapter.SelectCommand.CommandType = CommandType.Text;
                adapter.SelectCommand.CommandText = "SELECT * FROM " + tableName;

                DataTable table = new DataTable();
                // Fill is run before FillSchema because FillSchema alone does not give the CLR
                // column types this import converts to. FillSchema then adds keys, AllowDBNull and
                // AutoIncrement, which the code below reads.
                adapter.Fill(table);   // This is needed to discover CLR types (DataColumns have default types assigned @ that time...)
                adapter.FillSchema(table, SchemaType.Mapped);   // So we have to re-retrieve the schema here...
                
                adapter.UpdateBatchSize = 250;   // Necessary to get updates to work...

                // This setting is on the select command only. The insert command keeps its own
                // timeout.
                adapter.SelectCommand.CommandTimeout = 0;   // 0 = infinity

                // Capture information about columns with default values
                var columnsWithDefaults = new Dictionary<string, string>();
                var functionDefaults = new Dictionary<string, string>();
                // The schema and name are resolved from the table name, the same way the table
                // itself is selected.
                using (Microsoft.Data.SqlClient.SqlCommand defaultCommand = (Microsoft.Data.SqlClient.SqlCommand)transaction.CreateCommand())
                {
                    defaultCommand.CommandType = CommandType.Text;
                    defaultCommand.CommandText = "select COLUMN_NAME, COLUMN_DEFAULT from INFORMATION_SCHEMA.COLUMNS where TABLE_SCHEMA = OBJECT_SCHEMA_NAME(OBJECT_ID(@tableName)) " +
                                    "and TABLE_NAME = OBJECT_NAME(OBJECT_ID(@tableName)) and COLUMN_DEFAULT is not null";
                    defaultCommand.Parameters.AddWithValue("@tableName", tableName);
                    using (Microsoft.Data.SqlClient.SqlDataReader defaultReader = defaultCommand.ExecuteReader())
                    {
                        if (defaultReader.HasRows)
                        {
                            while (defaultReader.Read())
                            {
                                var value = defaultReader["COLUMN_DEFAULT"].ToString();
                                if (Regex.IsMatch(value, @"\w\s*\(")) functionDefaults.Add(defaultReader["COLUMN_NAME"].ToString(), value);
                                // Parentheses and single quotes are removed from the stored
                                // default expression. For example "((0))" becomes "0" and "('N')"
                                // becomes "N". A default that calls a function, such as
                                // "(getdate())", is evaluated on the server below; one of a
                                // uniqueidentifier column, such as "(newid())", is made per row.
                                value = value.Replace("(", string.Empty).Replace(")", string.Empty).Replace("'", string.Empty);
                                columnsWithDefaults.Add(defaultReader["COLUMN_NAME"].ToString(), value);
                            }
                        }
                    }

                    foreach (var fn in functionDefaults)
                    {
                        if (table.Columns[fn.Key].DataType == typeof(Guid)) continue;
                        defaultCommand.Parameters.Clear();
                        defaultCommand.CommandText = "select " + fn.Value;
                        columnsWithDefaults[fn.Key] = Convert.ToString(defaultCommand.ExecuteScalar());
                    }
                }


                // Find out if the table has an auto-incremented column...
                bool autoIncrementColumn = false;
                DataColumn autoIncColumn = null;
                foreach (DataColumn dc in table.Columns)
                {
                    if (dc.AutoIncrement)
                    {
                        autoIncrementColumn = true;
                        autoIncColumn = dc;
                        break;
                    }
                }

                // Build our command to do inserts from our adapter...
                Microsoft.Data.SqlClient.SqlCommand insertCommand;
                using (var commandBuilder = new Microsoft.Data.SqlClient.SqlCommandBuilder((Microsoft.Data.SqlClient.SqlDataAdapter)adapter))
                {
                    // GetInsertCommand(true) names parameters after columns. The result is cloned
                    // so the insert command is still usable after the builder is disposed at the
                    // end of this using block.
                    insertCommand = commandBuilder.GetInsertCommand(true).Clone();
                }
                if (autoIncrementColumn)
                {
                    // If the table had an auto column, then do inserts with first setting
                    // identity insert mode...
                    using (DbCommand command = transaction.CreateCommand())
                    {
                        command.CommandType = CommandType.Text;
                        command.CommandText = "SET IDENTITY_INSERT " + tableName + " ON";
                        command.ExecuteNonQuery();
                    }

                    // The builder's insert text leaves out the identity column, so when identity
                    // insert is on, the text is split with InsertCommandRegEx and that column is
                    // put first in both the column list and the values list. For example, "INSERT
                    // INTO [T] ([A], [B]) VALUES (@p1, @p2)" with identity column Id becomes
                    // "INSERT INTO [T] ([Id], [A], [B]) VALUES (@Id, @p1, @p2)".
                    Match m = InsertCommandRegEx.Match(insertCommand.CommandText);

                    // If the builder's text does not have the shape "insert ... ( columns ) values
                    // ( values )", the import stops here. The finally block further down is not
                    // reached from this point, so identity insert is still on when this exception
                    // leaves.
                    if (!m.Success)
                        throw new DALRINORCommonPortableException(@"Failed matching insert-command-reg-ex to '" + insertCommand.CommandText + @"'"); 

                    var insertCmdTextFirstPart = m.Groups["thestart"].Value;
                    var insertCmdTextColumnsPart = @"[" + autoIncColumn.ColumnName + @"], " +
                                            m.Groups["columns"].Value;
                    var insertCmdTextMiddlePart = m.Groups["themiddle"].Value;
                    var insertCmdTextValuesPart = @"@" + autoIncColumn.ColumnName + @", " +
                                              m.Groups["columnvalues"].Value;
                    var insertCmdTextLastPart = m.Groups["theend"].Value;

                    insertCommand.CommandText = insertCmdTextFirstPart + insertCmdTextColumnsPart +
                                                insertCmdTextMiddlePart + insertCmdTextValuesPart +
                                                insertCmdTextLastPart;

                    var dbType = SqlDbTypeForDataType(autoIncColumn.DataType);
                    // The source column is the identity column's name, so the adapter fills @Id
                    // from each row's own identity value and does not generate a new one.
                    var param = new Microsoft.Data.SqlClient.SqlParameter(@"@" + autoIncColumn.ColumnName, dbType, autoIncColumn.MaxLength,
                                                     autoIncColumn.ColumnName);

                    // The parameter goes first to match where the column was put in the text.
                    insertCommand.Parameters.Insert(0, param);
                }

                // SqlClient requires the insert command to carry the connection's pending
                // transaction. The command cloned from the builder does not carry it on its own.
                insertCommand.Transaction = (Microsoft.Data.SqlClient.SqlTransaction)transaction;

                adapter.InsertCommand = insertCommand;

                string importLabel = string.Format(@"Importing data into table '{0}'...", tableName);

                if (!importDescription.IsNullOrEmpty())
                {
                    importLabel = string.Format(@"Importing {0} data...", importDescription);
                }

                // The progress helper is disposed after the catch/finally, so it is released even
                // when the import throws.
                using (ProgressHelper progressHelper = new ProgressHelper(importLabel))
                {
                    // This is 1-based. It stays at 0 if the failure happens before the first line.
                    int i = 0; // Bad line counter

                    try
                    {
                        // Blank or whitespace-only lines are removed before counting. The "Bad
                        // Line #" in errors counts non-blank lines, not physical file lines.
                        fileLines = fileLines.Where(line => !string.IsNullOrEmpty(line.Trim())).ToArray();

                        var lineDelims = new[] { delimiter };

                        // Init this to values that won't be saved in the main progress so that we always save the userstate value 
                        // when we do receive our first line (even if the save on a new line is an extremely small percentage more than 0)
                        int lastProcentage = 0;
                        foreach (string line in fileLines)
                        {
                            i++;

                            // StringSplitOptions.None keeps empty fields, so field positions line
                            // up with table column positions. A line with more fields than the
                            // table has columns fails on table.Columns[j].
                            string[] parts = line.Split(lineDelims, StringSplitOptions.None);
                            DataRow row = table.NewRow();
                            for (int j = 0; j < parts.Length; j++)
                            {
                                if (!string.IsNullOrEmpty(parts[j]))
                                {
                                    // For bool columns, only "1" counts as true. Any other
                                    // non-empty text, including "True", is stored as false.
                                    if (table.Columns[j].DataType == typeof(bool))
                                    {
                                        row[j] = parts[j] == @"1";
                                    }
                                    else if (table.Columns[j].DataType == typeof(DateTime))
                                    {
                                        // Dates are clamped to 1900-01-01 00:00:00 through
                                        // 2079-06-06 11:59:59. For example, "1850-03-01" is stored
                                        // as 1900-01-01. A text that does not parse as a date
                                        // throws here.
                                        DateTime tmpDtMinValue = new DateTime(1900, 1, 1, 0, 0, 0);
                                        DateTime tmpDtMaxValue = new DateTime(2079, 6, 6, 11, 59, 59);

                                        // SQL Server only supports dates between 1/1/1900 and 6/6/2079.  Leaving
                                        // a value outside of this will cause the modules that do the file import
                                        // to crash.

                                        if (DateTime.Compare((DateTime)Convert.ChangeType(parts[j], table.Columns[j].DataType), tmpDtMinValue) < 0)
                                        {
                                            row[j] = tmpDtMinValue;
                                        }
                                        else if (DateTime.Compare((DateTime)Convert.ChangeType(parts[j], table.Columns[j].DataType), tmpDtMaxValue) > 0)
                                        {
                                            row[j] = tmpDtMaxValue;
                                        }
                                        else
                                        {
                                            row[j] = Convert.ChangeType(parts[j], table.Columns[j].DataType);
                                        }
                                    }
                                    else
                                    {
                                        row[j] = Convert.ChangeType(parts[j], table.Columns[j].DataType);
                                    }
                                }
                                else
                                {
                                    DataColumn col = table.Columns[j];
                                    // For an empty field, a value is filled in only when the
                                    // column is not nullable and has a known default. Otherwise
                                    // the field stays DBNull.
                                    if (!col.AllowDBNull && columnsWithDefaults.ContainsKey(col.ColumnName))
                                    {
                                        if (table.Columns[j].DataType == typeof(bool))
                                        {
                                            // colDefaults stores an "on"/"off" (1/0) rather than true/false, so conversion is necessary...
                                            row[j] = (columnsWithDefaults[col.ColumnName] == "1");
                                        }
                                        else if (table.Columns[j].DataType == typeof(Guid))
                                        {
                                            // Convert.ChangeType makes no Guid from text, and each row needs its own new GUID.
                                            row[j] = functionDefaults.ContainsKey(col.ColumnName) ? Guid.NewGuid() : new Guid(columnsWithDefaults[col.ColumnName]);
                                        }
                                        else
                                        {
                                            row[j] = Convert.ChangeType(columnsWithDefaults[col.ColumnName], table.Columns[j].DataType);
                                        }
                                    }
                                }
                            }

                            // Fill in any colums with null values that don't allow this...
                            for (int j = parts.Length; j < table.Columns.Count; j++)
                            {
                                DataColumn col = table.Columns[j];
                                if (!col.AllowDBNull)
                                {
                                    if (columnsWithDefaults.ContainsKey(col.ColumnName))
                                    {
                                        if (table.Columns[j].DataType == typeof(bool))
                                        {
                                            // colDefaults stores an "on"/"off" (1/0) rather than true/false, so conversion is necessary...
                                            row[j] = (columnsWithDefaults[col.ColumnName] == @"1");
                                        }
                                        else if (table.Columns[j].DataType == typeof(Guid))
                                        {
                                            // Convert.ChangeType makes no Guid from text, and each row needs its own new GUID.
                                            row[j] = functionDefaults.ContainsKey(col.ColumnName) ? Guid.NewGuid() : new Guid(columnsWithDefaults[col.ColumnName]);
                                        }
                                        else
                                        {
                                            row[j] = Convert.ChangeType(columnsWithDefaults[col.ColumnName], table.Columns[j].DataType);
                                        }
                                    }
                                    else
                                    {
                                        row[j] = table.Columns[j].DataType == typeof(string) ? string.Empty : Activator.CreateInstance(table.Columns[j].DataType);
                                    }
                                }
                            }

                            // Progress is worked out on the non-blank line count. For example,
                            // with 25000 lines, line 5000 gives 20%. The status is only pushed
                            // when the whole percent changes, so there are at most 100 updates.
                            int currentProcentage = (i * 100) / fileLines.Length;
                            if (currentProcentage != lastProcentage)
                            {
                                lastProcentage = currentProcentage;
                                progressHelper.SetMainStatus(lastProcentage);

                                // On files of more than 10000 lines, the rows gathered so far are
                                // written and then cleared at 20, 40, 60 and 80 percent, so the
                                // DataTable never holds the whole file. At 100% nothing is flushed
                                // here, because the final Update after the loop does that.
                                if (fileLines.Length > 10000 // if more than 10K records, and...
                                    && lastProcentage % 20 == 0 // every 20th %, but not when 100% then...
                                    && lastProcentage != 100)
                                {
                                    // Sync changes to existing table (so we can handle (very) large CSV files (with some help from the GC)
                                    Trace.WriteLine(@"Saving data to " + tableName + @", i=" + i + @" | " + lastProcentage + @"%...",
                                        typeof(CommonDBUtils).Name + @":ImportTextFileToDatabase");

                                    adapter.Update(table);
                                    // Clearing is safe only after Update, because Update has
                                    // already sent the added rows. If Update throws, the rows are
                                    // kept and the catch block reports the line count.
                                    table.Rows.Clear();
                                }
                            }

                            // The row is added after the flush check, so the line that crosses a
                            // 20% mark goes into the next batch.
                            table.Rows.Add(row);
                        }

                        Trace.WriteLine(@"Saving data to " + tableName + @"...", typeof(CommonDBUtils).Name + @":ImportTextFileToDatabase");

                        importLabel = string.Format(@"Saving data to {0}...", tableName);
                        if (!importDescription.IsNullOrEmpty())
                        {
                            importLabel = string.Format(@"Saving {0} data...", importDescription);
                        }
                        // The label switches to "Saving" at 100% before the last Update, which can
                        // be the slowest step.
                        progressHelper.SetMainStatus(importLabel, 100);

                        adapter.Update(table);

                        progressHelper.HideMainProgress();
                    }
                    catch (Exception ex)
                    {
                        string errorMsg = string.Format(@"Error saving data to table:{1}{0}{1}{1}Bad Line #{2}", tableName, Environment.NewLine, i);
                        throw new DALRINORCommonPortableException(errorMsg, ex);
                    }
                    finally
                    {
                        // Identity insert is turned off again whether the import succeeds or
                        // fails, so later statements on this session use generated identity values
                        // again.
                        if (autoIncrementColumn)
                        {
                            // Set the table back to normal identity mode...
                            using (DbCommand command = transaction.CreateCommand())
                            {
                                command.CommandType = CommandType.Text;
                                command.CommandText = @"SET IDENTITY_INSERT " + tableName + @" OFF";
                                command.ExecuteNonQuery();
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region IndexExists

        /// <summary>
        /// Indicates whether a index exists.
        /// </summary>
        /// <param name="connectionProvider">The SQL connection builder.</param>
        /// <param name="indexName">Name of the index.</param>
        /// <returns>TRUE = The index exists.  FALSE = The index does not exist.</returns>
        public static bool IndexExists(IDBConnectionProvider connectionProvider, string indexName)
        {
            if (connectionProvider == null)
                throw new ArgumentNullException("connectionProvider", @"Parameter 'connectionProvider' can not be null.");

            if (String.IsNullOrEmpty(indexName))
                throw new ArgumentNullException("indexName", @"Parameter 'indexName' can not be null.");

            bool result = false;

            using (DbConnection connection = connectionProvider.CreateConnection(true))
            {
                result = IndexExists(connection, indexName);
            }

            return result;
        }

        /// <summary>
        /// Indicates whether a index exists.
        /// </summary>
        /// <param name="connection">The SQL connection builder.</param>
        /// <param name="indexName">Name of the index.</param>
        /// <returns>TRUE = The index exists.  FALSE = The index does not exist.</returns>
        public static bool IndexExists(DbConnection connection, string indexName)
        {
            if (connection == null)
                throw new ArgumentNullException("connection", @"Parameter 'connection' can not be null.");

            if (String.IsNullOrEmpty(indexName))
                throw new ArgumentNullException("indexName", @"Parameter 'indexName' can not be null.");

            bool result = false;
            // The connection is opened only when needed, so an open connection passed by the
            // caller stays open.
            bool wasOpen = connection.State == ConnectionState.Open;

            if (!wasOpen)
                connection.Open();

            using (DbCommand cmd = connection.CreateCommand())
            {
                result = IndexExists(cmd, indexName);
            }

            if (!wasOpen)
                connection.Close();

            return result;
        }

        /// <summary>
        /// Indicates whether a index exists.
        /// </summary>
        /// <param name="transaction">The SQL transaction.</param>
        /// <param name="indexName">Name of the index.</param>
        /// <returns>TRUE = The index exists.  FALSE = The index does not exist.</returns>
        public static bool IndexExists(DbTransaction transaction, string indexName)
        {
            if (transaction == null)
                throw new ArgumentNullException("connectionProvider", @"Parameter 'connectionProvider' can not be null.");

            if (String.IsNullOrEmpty(indexName))
                throw new ArgumentNullException("indexName", @"Parameter 'indexName' can not be null.");

            bool result = false;

            using (DbCommand cmd = transaction.CreateCommand())
            {
                result = IndexExists(cmd, indexName);
            }

            return result;
        }

        /// <summary>
        /// Indicates whether a index exists.
        /// </summary>
        /// <param name="command">The SQL command to use.  Note that it will be cloned and not modified.</param>
        /// <param name="indexName">Name of the index.</param>
        /// <returns>TRUE = The index exists.  FALSE = The index does not exist.</returns>
        public static bool IndexExists(DbCommand command, string indexName)
        {
            if (command == null)
                throw new ArgumentNullException("command", @"Parameter 'command' can not be null.");

            if (String.IsNullOrEmpty(indexName))
                throw new ArgumentNullException("indexName", @"Parameter 'indexName' can not be null.");

            // sysindexes is searched by name across all tables, so an index with that name on any
            // table counts.
            string cmdtext = @"SELECT 1 WHERE EXISTS (SELECT * FROM sysindexes WHERE [Name] = @idxName)";

            // A missing row becomes the default of int, 0, which means the index does not exist.
            int exists = Inline.GetScalar(command, cmdtext, "@idxName", indexName).ToValueOrDefault<int>();

            return exists > 0;
        }

        #endregion

        /// <summary>
        /// Rebuilds the indexes on all tables within a database.<para/>
        /// This version does not rebuild ALL tables, just the ones that had a lot of data loaded
        /// </summary>
        /// <param name="connectionInfo">The SQL connection builder.</param>
        public static void RebuildDatabaseIndexes(IDBConnectionProvider connectionInfo, object invokerForm)
        {
            RebuildDatabaseIndexes(connectionInfo, invokerForm, false);
        }

        /// <summary>
        /// Rebuilds the indexes on all tables within a database.<para/>
        /// This version does not rebuild ALL tables, just the ones that had a lot of data loaded
        /// </summary>
        /// <param name="connectionInfo">The SQL connection builder.</param>
        public static void RebuildDatabaseIndexes<TF>(IDBConnectionProvider connectionInfo, TF invokerForm, int timoutSeconds)
            where TF : ILongProcessNotifier
        {
            RebuildDatabaseIndexes(connectionInfo, invokerForm, false);
        }

        /// <summary>
        /// Rebuilds the indexes on all tables within a database.
        /// </summary>
        /// <param name="connectionInfo">The SQL connection builder.</param>
        public static void RebuildDatabaseIndexes(IDBConnectionProvider connectionInfo, object invokerForm, bool allTables)
        {
            // If no count is given, 10 is passed on.
            DbDAL.Db.RebuildDatabaseIndexes(connectionInfo, invokerForm, allTables, 10);
        }

        /// <summary>
        /// Indicates whether a routine exists.
        /// </summary>
        /// <param name="connectionBuilder">The SQL connection builder.</param>
        /// <param name="routine">The routine to check for.</param>
        /// <param name="type">The type of routine to check for.</param>
        /// <returns>TRUE = The routine exists.  FALSE = The routine does not exist.</returns>
        public static bool RoutineExists(IDBConnectionProvider connectionBuilder, string routine, RoutineType type)
        {
            if (connectionBuilder == null)
                throw new ArgumentNullException("connectionBuilder", @"Parameter 'connectionBuilder' can not be null.");

            if (String.IsNullOrEmpty(routine))
                throw new ArgumentNullException("routine", @"Parameter 'routine' can not be null.");

            if (type == RoutineType.Unknown)
                throw new ArgumentException("Parameter 'type' can not be RoutineType.Unknown");

            bool result = false;

            using (DbConnection connection = connectionBuilder.CreateConnection(true))
            {
                connection.Open();
                // The transaction is disposed without a commit. Nothing is written here, so the
                // rollback changes nothing.
                using (DbTransaction transaction = connection.BeginTransaction())
                {
                    result = RoutineExists(transaction, routine, type);
                }

                connection.Close();
            }

            return result;
        }

        /// <summary>
        /// Indicates whether a routine exists.
        /// </summary>
        /// <param name="transaction">The SQL transaction.</param>
        /// <param name="routine">The routine to check for.</param>
        /// <param name="type">The type of routine to check for.</param>
        /// <returns>TRUE = The routine exists.  FALSE = The routine does not exist.</returns>
        public static bool RoutineExists(DbTransaction transaction, string routine, RoutineType type)
        {
            if (transaction == null)
                throw new ArgumentNullException("transaction", @"Parameter 'transaction' can not be null.");

            if (String.IsNullOrEmpty(routine))
                throw new ArgumentNullException("routine", @"Parameter 'routine' can not be null.");

            if (type == RoutineType.Unknown)
                throw new ArgumentException("Parameter 'type' can not be RoutineType.Unknown");

            using (DbCommand cmd = transaction.CreateCommand())
            {
                return RoutineExists(cmd, routine, type);
            }
        }

       /// <summary>
        /// Indicates whether a routine exists.
        /// </summary>
        /// <param name="emptyCommand">The command.</param>
        /// <param name="routine">The routine to check for.</param>
        /// <param name="type">The type of routine to check for.</param>
        /// <returns>TRUE = The routine exists.  FALSE = The routine does not exist.</returns>
        public static bool RoutineExists(DbCommand emptyCommand, string routine, RoutineType type)
        {
            if (emptyCommand == null)
                throw new ArgumentNullException("emptyCommand", @"Parameter 'emptyCommand' can not be null.");

            if (String.IsNullOrEmpty(routine))
                throw new ArgumentNullException("routine", @"Parameter 'routine' can not be null.");

            if (type == RoutineType.Unknown)
                throw new ArgumentException("Parameter 'type' can not be RoutineType.Unknown");

            if (!typeof(ICloneable).GetTypeInfo().IsAssignableFrom(emptyCommand.GetType().GetTypeInfo()))
                throw new ArgumentException(@"'emptyCommand' does not implement ICloneable");

            // Remove special characters...
            routine = routine.Replace(@"[", string.Empty).Replace("]", string.Empty);

            string sqlStmt = string.Empty;
            string storedProc = String.Empty;
            string schema = String.Empty;

            if (routine.Contains(@"."))
            {
                string[] name = routine.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                if (name.Length != 2)
                    throw new ArgumentException(@"Specified procedure name '" + routine + @"' appears invalid.", @"tableName");

                schema = name[0];
                storedProc = name[1];
            }
            else
            {
                storedProc = routine;
            }

            sqlStmt = @"SELECT * FROM INFORMATION_SCHEMA.ROUTINES WHERE ROUTINE_NAME = @routineName";

            if (!string.IsNullOrEmpty(schema))
                sqlStmt += @" AND ROUTINE_SCHEMA = @schema";

            // RoutineType.Unknown is rejected above, so exactly one ROUTINE_TYPE filter is always
            // added.
            if (type == RoutineType.StoredProcedure)
                sqlStmt += " AND ROUTINE_TYPE = 'PROCEDURE'";
            else if (type == RoutineType.Function)
                sqlStmt += " AND ROUTINE_TYPE = 'FUNCTION'";

            // Wrapping in SELECT 1 WHERE EXISTS gives either one row with 1 or no row. No row
            // comes back as null, which is treated as 0.
            sqlStmt = @"SELECT 1 WHERE EXISTS (" + sqlStmt + ")";

            int result = 0;

            using (DbCommand cmd = (DbCommand)((ICloneable)emptyCommand).Clone())
            {
                cmd.CommandText = sqlStmt;

                cmd.AddParameterWithValue(@"@routineName", storedProc);
                if (!string.IsNullOrEmpty(schema))
                    cmd.AddParameterWithValue(@"@schema", schema);

                result = (int?)cmd.ExecuteScalar() ?? 0;
            }

            return result > 0;
        }

        /// <summary>
        /// Saves the last backup/restore path of the given server.
        /// </summary>
        /// <param name="serverPaths">Dictionary object containing the last used backup paths.</param>
        public static void SaveLastBackupRestorePath(Dictionary<string, string> serverPaths)
        {
            // Save the latest used backup/restore folders...
            PortableUtils.SaveSettingsToFile(serverPaths, LastBackupRestoreFolderSettingsFile);
        }

        /// <summary>
        /// Sets the given SQL database to single user mode and immediately rolls back
        /// any transactions.
        /// </summary>
        /// <param name="connectionProvider">The database connection provider.</param>
        public static void SetDatabaseToSingleUser(IDBConnectionProvider connectionProvider)
        {
            // This opens its own connection, using the ADONET connection string form, rather than
            // CreateConnection(true).
            using (DbConnection connection = connectionProvider.CreateConnection(ConnectionString.ADONET))
            {
                connection.Open();
                using (DbCommand command = connection.CreateCommand())
                {
                    command.CommandType = CommandType.Text;
                    // Single-user mode with ROLLBACK IMMEDIATE disconnects every other session and
                    // rolls back their open transactions. Multi-user is restored right after, so
                    // the net effect is forcing everyone off.
                    command.CommandText = @"ALTER DATABASE [" + connectionProvider.Database + @"] SET single_user WITH ROLLBACK IMMEDIATE";
                    command.ExecuteNonQuery();
                    
                    command.CommandText = @"ALTER DATABASE [" + connectionProvider.Database + @"] SET multi_user";
                    command.ExecuteNonQuery();
                }

                connection.Close();
            }

            // Pooled connections were cut by the server, so the pools are cleared to stop later
            // callers from getting a dead connection.
            connectionProvider.ClearAllPools();
        }

        /// <summary>
        /// Gets the SQL DB type for the given base type.
        /// </summary>
        /// <param name="type">The native type.</param>
        /// <returns>The corresponding SQL DB type.</returns>
        public static SqlDbType SqlDbTypeForDataType(Type type)
        {
            var param = new Microsoft.Data.SqlClient.SqlParameter();
            // The DbType converter turns type names into DbType values. For example, "Int32"
            // becomes DbType.Int32, which the parameter maps to SqlDbType.Int.
            var tc = System.ComponentModel.TypeDescriptor.GetConverter(param.DbType);
            if (tc.CanConvertFrom(type))
            {
                param.DbType = (DbType)tc.ConvertFrom(type.Name);
            }
            else
            {
                try
                {
                    param.DbType = (DbType)tc.ConvertFrom(type.Name);
                }
                catch (Exception)
                {
                    // Do nothing...
                }
            }

            return param.SqlDbType;
        }

        /// <summary>
        /// Indicates whether a stored procedure exists.
        /// </summary>
        /// <param name="connectionProvider">The SQL connection builder.</param>
        /// <param name="storedProc">Name of the stored procecure.</param>
        /// <returns>TRUE = The stored procedure exists.  FALSE = The stored procedure does not exist.</returns>
        public static bool StoredProcedureExists(IDBConnectionProvider connectionProvider, string storedProc)
        {
            return RoutineExists(connectionProvider, storedProc, RoutineType.StoredProcedure);
        }

        /// <summary>
        /// Indicates whether a stored procedure exists.
        /// </summary>
        /// <param name="transaction">The SQL transaction.</param>
        /// <param name="storedProc">Name of the stored procecure.</param>
        /// <returns>TRUE = The stored procedure exists.  FALSE = The stored procedure does not exist.</returns>
        public static bool StoredProcedureExists(DbTransaction transaction, string storedProc)
        {
            return RoutineExists(transaction, storedProc, RoutineType.StoredProcedure);
        }

        /// <summary>
        /// Indicates whether a stored procedure exists.
        /// </summary>
        /// <param name="emptyCommand">The SQL command.</param>
        /// <param name="storedProc">Name of the stored procecure.</param>
        /// <returns>TRUE = The stored procedure exists.  FALSE = The stored procedure does not exist.</returns>
        public static bool StoredProcedureExists(DbCommand emptyCommand, string storedProc)
        {
            return RoutineExists(emptyCommand, storedProc, RoutineType.StoredProcedure);
        }

        #region TableExists

        /// <summary>
        /// Indicates whether a table exists.
        /// </summary>
        /// <param name="connectionProvider">The SQL connection builder.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <returns>TRUE = The table exists.  FALSE = The table does not exist.</returns>
        public static bool TableExists(IDBConnectionProvider connectionProvider, string tableName)
        {
            return TableExists(connectionProvider, tableName, false);
        }

        /// <summary>
        /// Indicates whether a table exists.
        /// </summary>
        /// <param name="connectionProvider">The SQL connection builder.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="useFuzyNameMatch">if set to <c>true</c> [use fuzy name match].</param>
        /// <returns>TRUE = The table exists.  FALSE = The table does not exist.</returns>
        public static bool TableExists(IDBConnectionProvider connectionProvider, string tableName, bool useFuzyNameMatch)
        {
            if (connectionProvider == null)
                throw new ArgumentNullException("connectionProvider", @"Parameter 'connectionProvider' can not be null.");

            bool result = false;

            using (DbConnection connection = connectionProvider.CreateConnection(true))
            {
                result = TableExists(connection, tableName, useFuzyNameMatch);
            }

            return result;
        }

        /// <summary>
        /// Indicates whether a table exists.
        /// </summary>
        /// <param name="connection">The SQL connection builder.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <returns>TRUE = The table exists.  FALSE = The table does not exist.</returns>
        public static bool TableExists(DbConnection connection, string tableName)
        {
            return TableExists(connection, tableName, false);    
        }

        /// <summary>
        /// Indicates whether a table exists.
        /// </summary>
        /// <param name="connection">The SQL connection builder.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="useFuzzyNameMatch">if set to <c>true</c> [use fuzzy name match].</param>
        /// <returns>TRUE = The table exists.  FALSE = The table does not exist.</returns>
        public static bool TableExists(DbConnection connection, string tableName, bool useFuzzyNameMatch)
        {
            if (connection == null)
                throw new ArgumentNullException("connection", @"Parameter 'connection' can not be null.");

            bool result = false;
            // The connection's state is kept for the caller, same as in IndexExists.
            bool wasOpen = connection.State == ConnectionState.Open;

            if (!wasOpen)
                connection.Open();

            using (DbCommand cmd = connection.CreateCommand())
            {
                result = TableExists(cmd, tableName, useFuzzyNameMatch);
            }

            if (!wasOpen)
                connection.Close();

            return result;
        }

        /// <summary>
        /// Indicates whether a table exists.
        /// </summary>
        /// <param name="transaction">The SQL transaction.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <returns>TRUE = The table exists.  FALSE = The table does not exist.</returns>
        public static bool TableExists(DbTransaction transaction, string tableName)
        {
            return TableExists(transaction, tableName, false);
        }

        /// <summary>
        /// Indicates whether a table exists.
        /// </summary>
        /// <param name="transaction">The SQL transaction.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="useFuzyNameMatch">if set to <c>true</c> [use fuzy name match].</param>
        /// <returns>TRUE = The table exists.  FALSE = The table does not exist.</returns>
        public static bool TableExists(DbTransaction transaction, string tableName, bool useFuzyNameMatch)
        {
            if (transaction == null)
                throw new ArgumentNullException("transaction");

            if (String.IsNullOrEmpty(tableName))
                throw new ArgumentNullException("tableName");

            using (DbCommand cmd = transaction.CreateCommand())
            {
                return TableExists(cmd, tableName, useFuzyNameMatch);
            }
        }

        /// <summary>
        /// Indicates whether a table exists.
        /// </summary>
        /// <param name="emptyCommand">The SQL command.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <returns>TRUE = The table exists.  FALSE = The table does not exist.</returns>
        public static bool TableExists(DbCommand emptyCommand, string tableName)
        {
            return TableExists(emptyCommand, tableName, false);
        }

        /// <summary>
        /// Indicates whether a table exists.
        /// </summary>
        /// <param name="emptyCommand">The emptyCommand.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="useFuzyNameMatch">if set to <c>true</c> [use fuzzy name match].</param>
        /// <returns>TRUE = The table exists.  FALSE = The table does not exist.</returns>
        public static bool TableExists(DbCommand emptyCommand, string tableName, bool useFuzyNameMatch)
        {
            if (emptyCommand == null)
                throw new ArgumentNullException("emptyCommand", @"Parameter 'emptyCommand' can not be null.");

            if (String.IsNullOrEmpty(tableName))
                throw new ArgumentNullException("tableName");

            // Remove special characters...
            tableName = tableName.Replace(@"[", String.Empty).Replace("]", String.Empty);

            string sqlStmt = string.Empty;
            string layerName = string.Empty;
            string schema = String.Empty;
            // Any connection that is not a SqlClient connection is treated as SQLite and queried
            // through sqlite_master.
            bool isSqlServer = emptyCommand.Connection is Microsoft.Data.SqlClient.SqlConnection || emptyCommand.Connection is System.Data.SqlClient.SqlConnection;

            // If table contains a "." figure out the schema...
            if (tableName.Contains(@"."))
            {
                string[] name = tableName.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                if (name.Length != 2)
                    throw new ArgumentException(@"Specified tablename '" + tableName + @"' appears invalid.", @"tableName");

                schema = name[0];
                tableName = name[1];
            }

            if (useFuzyNameMatch)
            {
                if (isSqlServer)
                    sqlStmt = @"SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME LIKE @layername";
                else
                    sqlStmt = @"SELECT * FROM sqlite_master WHERE name LIKE @layername";
                // Fuzzy matching is a contains-match. For example, "Roads" becomes "%Roads%",
                // which also matches "MainRoads".
                layerName = string.Format("%{0}%", tableName);
            }
            else
            {
                if (isSqlServer)
                    sqlStmt = @"SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = @layername";
                else
                    sqlStmt = @"SELECT * FROM sqlite_master WHERE name = @layername";
                layerName = tableName;
            }

            if (isSqlServer)
            {
                if (!string.IsNullOrEmpty(schema))
                    sqlStmt += @" AND TABLE_SCHEMA = @schema";

                // Views are left out, so a view with the given name does not count as a table. The
                // SQLite path has no such filter.
                sqlStmt += @" AND TABLE_TYPE<>'VIEW'";
            }

            sqlStmt = @"SELECT 1 WHERE EXISTS (" + sqlStmt + ")";

            long result = 0;

            // This overload calls Clone() on the DbCommand directly and has no ICloneable check,
            // unlike the others.
            using (DbCommand cmd = emptyCommand.Clone())
            {
                cmd.CommandText = sqlStmt;

                cmd.AddParameterWithValue(@"@layername", layerName);
                if (!string.IsNullOrEmpty(schema))
                {
                    if (isSqlServer)
                        cmd.AddParameterWithValue(@"@schema", schema);
                }

                // The transaction is copied onto the clone, so the query runs in the caller's
                // transaction when there is one.
                cmd.Transaction = emptyCommand.Transaction;
                object res = cmd.ExecuteScalar();
                
                // Convert.ToInt64 is used because the scalar can come back as Int32 from SQL
                // Server or Int64 from SQLite. A missing row counts as 0.
                result = System.Convert.ToInt64(res ?? 0);
            }

            return result > 0;
        }
        #endregion

        /// <summary>
        /// Checks if atable has rows, without using a SqlTransaction.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="sqlTransaction">The SQL transaction.</param>
        /// <returns>True if the table has rows False otherwise.</returns>
        public static bool TableHasRows(string tableName, DbTransaction sqlTransaction)
        {
            try
            {
                bool hasRows = false;
                string checkHasRowsCmd = "IF EXISTS (SELECT 1 FROM " + tableName + ") " + Environment.NewLine +
                                         "   SELECT CAST(1 AS BIT) AS hasData " + Environment.NewLine +
                                         "ELSE " + Environment.NewLine +
                                         "   SELECT CAST(0 AS BIT) AS hasData";

                object result = Inline.GetScalar(sqlTransaction, checkHasRowsCmd);
                // A null or DBNull scalar is reported as no rows.
                if (result == null || result == DBNull.Value)
                    return false;

                hasRows = (bool)result;

                return hasRows;
            }
            catch (Exception e)
            {
                throw new DALRINORCommonPortableException("Exception thrown checking if " + tableName + " table has rows.", e);
            }
        }

        /// <summary>
        /// Tables the has rows.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="connectionProvider">The SQL connection builder.</param>
        /// <returns>True if table has rows, False otherwise.</returns>
        public static bool TableHasRows(string tableName, IDBConnectionProvider connectionProvider)
        {
            // This uses CreateConnection() without the argument that the other provider overloads
            // pass.
            using (DbConnection connection = connectionProvider.CreateConnection())
            {
                connection.Open();

                bool hasRows = TableHasRows(tableName, connection);

                connection.Close();

                return hasRows;
            }
        }

        /// <summary>
        /// Checks if atable has rows.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="sqlConnection">The SQL connection.</param>
        /// <returns>True if the table has rows False otherwise.</returns>
        public static bool TableHasRows(string tableName, DbConnection sqlConnection)
        {
            // The transaction is disposed without a commit. The check only reads, so the rollback
            // changes nothing. The connection must already be open.
            using (DbTransaction sqlTransaction = sqlConnection.BeginTransaction())
            {
                return TableHasRows(tableName, sqlTransaction);
            }
        }

        /// <summary>
        /// Indicates whether a temp table exists.
        /// </summary>
        /// <param name="connection">The SQL connection.</param>
        /// <param name="tempTableName">Name of the temp table.</param>
        /// <returns>TRUE = The table exists.  FALSE = The table does not exist.</returns>
        public static bool TempTableExists(DbConnection connection, string tempTableName)
        {
            bool result = false;
            // OBJECT_ID always returns one row, NULL when the temp table is missing. So the value
            // is checked, not the row count. tempTableName is expected to include its leading "#".
            String sqlStmt = @"SELECT OBJECT_ID('tempdb..' + @tempTableName)";

            using (DataTable dt = Inline.GetDataTable(connection, sqlStmt, "@tempTableName", tempTableName))
            {
                result = dt.Rows.Count > 0
                         && !dt.Rows[0][0].ToSafeString().IsNullOrEmpty();
            }
            return result;
        }

        #region ViewExists

        /// <summary>
        /// Indicates whether a view exists.
        /// </summary>
        /// <param name="connectionBuilder">The SQL connection builder.</param>
        /// <param name="viewName">Name of the view.</param>
        /// <returns>TRUE = The view exists.  FALSE = The view does not exist.</returns>
        public static bool ViewExists(IDBConnectionProvider connectionBuilder, string viewName)
        {
            return ViewExists(connectionBuilder, viewName, false);
        }

        /// <summary>
        /// Indicates whether a view exists.
        /// </summary>
        /// <param name="connectionBuilder">The SQL connection builder.</param>
        /// <param name="viewName">Name of the view.</param>
        /// <param name="useFuzyNameMatch">if set to <c>true</c> [use fuzzy name match].</param>
        /// <returns>TRUE = The view exists.  FALSE = The view does not exist.</returns>
        public static bool ViewExists(IDBConnectionProvider connectionBuilder, string viewName, bool useFuzyNameMatch)
        {
            if (connectionBuilder == null)
                throw new ArgumentNullException("connectionBuilder", @"Parameter 'connectionBuilder' can not be null.");

            if (String.IsNullOrEmpty(viewName))
                throw new ArgumentNullException("viewName", @"Parameter 'viewName' can not be null.");

            bool result = false;

            using (DbConnection connection = connectionBuilder.CreateConnection(true))
            {
                connection.Open();
                using (DbTransaction transaction = connection.BeginTransaction())
                {
                    result = ViewExists(transaction, viewName, useFuzyNameMatch);
                }
                connection.Close();
            }

            return result;
        }

        /// <summary>
        /// Indicates whether a view exists.
        /// </summary>
        /// <param name="transaction">The SQL transaction.</param>
        /// <param name="viewName">Name of the view.</param>
        /// <returns>TRUE = The view exists.  FALSE = The view does not exist.</returns>
        public static bool ViewExists(DbTransaction transaction, string viewName)
        {
            return ViewExists(transaction, viewName, false);
        }

        /// <summary>
        /// Indicates whether a view exists.
        /// </summary>
        /// <param name="transaction">The SQL transaction.</param>
        /// <param name="viewName">Name of the view.</param>
        /// <param name="useFuzyNameMatch">if set to <c>true</c> [use fuzzy name match].</param>
        /// <returns>TRUE = The view exists.  FALSE = The view does not exist.</returns>
        public static bool ViewExists(DbTransaction transaction, string viewName, bool useFuzyNameMatch)
        {
            if (transaction == null)
                throw new ArgumentNullException("transaction", @"Parameter 'transaction' can not be null.");

            if (String.IsNullOrEmpty(viewName))
                throw new ArgumentNullException("viewName", @"Parameter 'viewName' can not be null.");

            using (DbCommand cmd = transaction.CreateCommand())
            {
                return ViewExists(cmd, viewName, useFuzyNameMatch);
            }
        }

        /// <summary>
        /// Indicates whether a view exists.
        /// </summary>
        /// <param name="emptyCommand">The SQL command.</param>
        /// <param name="viewName">Name of the view.</param>
        /// <returns>TRUE = The view exists.  FALSE = The view does not exist.</returns>
        public static bool ViewExists(DbCommand emptyCommand, string viewName)
        {
            return ViewExists(emptyCommand, viewName, false);
        }

        /// <summary>
        /// Indicates whether a view exists.
        /// </summary>
        /// <param name="emptyCommand">The emptyCommand.</param>
        /// <param name="viewName">Name of the view.</param>
        /// <param name="useFuzyNameMatch">if set to <c>true</c> [use fuzy name match].</param>
        /// <returns>TRUE = The view exists.  FALSE = The view does not exist.</returns>
        public static bool ViewExists(DbCommand emptyCommand, string viewName, bool useFuzyNameMatch)
        {
            if (emptyCommand == null)
                throw new ArgumentNullException("emptyCommand", @"Parameter 'emptyCommand' can not be null.");

            if (String.IsNullOrEmpty(viewName))
                throw new ArgumentNullException("viewName", @"Parameter 'viewName' can not be null.");

            if (!typeof(ICloneable).GetTypeInfo().IsAssignableFrom(emptyCommand.GetType().GetTypeInfo()))
                throw new ArgumentException(@"'emptyCommand' does not implement ICloneable");


            // Remove special characters...
            viewName = viewName.Replace("[", "").Replace("]", "");

            string sqlStmt = string.Empty;
            string layerName = string.Empty;
            string schema = String.Empty;

            if (viewName.Contains(@"."))
            {
                string[] name = viewName.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                if (name.Length != 2)
                    throw new ArgumentException(@"Specified tablename '" + viewName + @"' appears invalid.", @"tableName");

                schema = name[0];
                viewName = name[1];
            }

            if (useFuzyNameMatch)
            {
                sqlStmt = @"SELECT * FROM INFORMATION_SCHEMA.VIEWS WHERE TABLE_NAME LIKE @layername";
                layerName = string.Format("%{0}%", viewName);
            }
            else
            {
                sqlStmt = @"SELECT * FROM INFORMATION_SCHEMA.VIEWS WHERE TABLE_NAME = @layername";
                layerName = viewName;
            }

            if (!string.IsNullOrEmpty(schema))
                sqlStmt += @" AND TABLE_SCHEMA = @schema";

            sqlStmt = @"SELECT 1 WHERE EXISTS (" + sqlStmt + ")";

            int result = 0;

            using (DbCommand cmd = (DbCommand)((ICloneable)emptyCommand).Clone())
            {
                cmd.CommandText = sqlStmt;

                cmd.AddParameterWithValue(@"@layername", layerName);
                if (!string.IsNullOrEmpty(schema))
                    cmd.AddParameterWithValue(@"@schema", schema);

                result = (int?)cmd.ExecuteScalar() ?? 0;
            }

            return result > 0;
        }
        #endregion

        /// <summary>
        /// Drops a table.
        /// </summary>
        /// <param name="emptyCommand">The empty command.</param>
        /// <param name="tableName">Name of the table.</param>
        public static void DropTable(DbCommand emptyCommand, string tableName)
        {
            if (emptyCommand == null)
                throw new ArgumentNullException(@"emptyCommand", @"Parameter 'emptyCommand' can not be null.");

            if (String.IsNullOrEmpty(tableName))
                throw new ArgumentNullException(@"tableName");

            if (!typeof(ICloneable).GetTypeInfo().IsAssignableFrom(emptyCommand.GetType().GetTypeInfo()))
                throw new ArgumentException(@"'emptyCommand' does not implement ICloneable");

            // If the table does NOT exist...
            if (!TableExists(emptyCommand, tableName))
                return;

            using (DbCommand cmd = (DbCommand)((ICloneable)emptyCommand).Clone())
            {
                cmd.CommandType = CommandType.Text;
                // tableName is used as given, with any brackets and schema, while the existence
                // check strips brackets.
                cmd.CommandText = @"DROP TABLE " + tableName;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Drops a stored procedure.
        /// </summary>
        /// <param name="emptyCommand">The emptyCommand.</param>
        /// <param name="procedureName">Name of the procedure.</param>
        public static void DropStoredProcedure(DbCommand emptyCommand, string procedureName)
        {
            if (emptyCommand == null)
                throw new ArgumentNullException("emptyCommand", @"Parameter 'emptyCommand' can not be null.");

            if (String.IsNullOrEmpty(procedureName))
                throw new ArgumentNullException(@"procedureName");

            if (!typeof(ICloneable).GetTypeInfo().IsAssignableFrom(emptyCommand.GetType().GetTypeInfo()))
                throw new ArgumentException(@"'emptyCommand' does not implement ICloneable");

            // If the stored procedure does NOT exist...
            if (!StoredProcedureExists(emptyCommand, procedureName))
                return;

            using (DbCommand cmd = (DbCommand)((ICloneable)emptyCommand).Clone())
            {
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = @"DROP PROCEDURE " + procedureName;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Drops the function.
        /// </summary>
        /// <param name="emptyCommand">The emptyCommand.</param>
        /// <param name="functionName">Name of the function.</param>
        public static void DropFunction(DbCommand emptyCommand, string functionName)
        {
            if (emptyCommand == null)
                throw new ArgumentNullException("emptyCommand", @"Parameter 'emptyCommand' can not be null.");

            if (String.IsNullOrEmpty(functionName))
                throw new ArgumentNullException("functionName", @"Parameter 'functionName' can not be null.");

            if (!typeof(ICloneable).GetTypeInfo().IsAssignableFrom(emptyCommand.GetType().GetTypeInfo()))
                throw new ArgumentException(@"'emptyCommand' does not implement ICloneable");

            // If the function does NOT exist...
            if (!FunctionExists(emptyCommand, functionName))
                return;

            using (DbCommand cmd = (DbCommand)((ICloneable)emptyCommand).Clone())
            {
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = @"DROP FUNCTION " + functionName;
                cmd.ExecuteNonQuery();
            }
        }
        #endregion

        #region Utility Classes

        /// <summary>
        /// Utility class to export collection to a dataset.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public class CollectionToDataSet<T> where T : ICollection
        {
            /// <summary>
            /// Holds incomming collection
            /// </summary>
            private readonly T _Collection;

            public CollectionToDataSet(T list)
            {
                _Collection = list;
            }

            #region Private Property

            private IEnumerable<PropertyInfo> _PropertyCollection;
            /// <summary>
            /// Gets the property collection of type.
            /// </summary>
            /// <value>The property collection.</value>
            private IEnumerable<PropertyInfo> PropertyCollection
            {
                get
                {
                    // The property list is read once and reused for the columns and every row.
                    if (_PropertyCollection == null)
                    {
                        _PropertyCollection = GetPropertyCollection();
                    }
                    return _PropertyCollection;
                }
            }
            #endregion

            #region Private Method
            /// <summary>
            /// Fetches the list of PropertyInfo based on typeof parameter.
            /// </summary>
            /// <returns></returns>
            private IEnumerable<PropertyInfo> GetPropertyCollection()
            {
                // Properties are taken from the runtime type of the first element only. An empty
                // collection gives no properties.
                if (_Collection.Count > 0)
                {
                    var item = _Collection;
                    var enumerator = item.GetEnumerator();
                    enumerator.MoveNext();
                    return enumerator.Current.GetType().GetRuntimeProperties();
                }
                return Enumerable.Empty<PropertyInfo>();
            }
            #endregion

            #region Public Method

            /// <summary>
            /// Creates the dataset.
            /// </summary>
            /// <returns></returns>
            public DataSet CreateDataSet()
            {
                var dataSet = new DataSet("GridDataSet");
                dataSet.Tables.Add(FillDataTable());
                return dataSet;
            }

            /// <summary>
            /// Fill's out the datatable with the list of objects of type.
            /// </summary>
            /// <returns></returns>
            private DataTable FillDataTable()
            {
                var enumerator = _Collection.GetEnumerator();
                var dataTable = CreateDataTable();
                while (enumerator.MoveNext())
                {
                    var current = enumerator.Current;
                    dataTable.Rows.Add(FillDataRow(dataTable.NewRow(), current));
                }
                return dataTable;
            }

            /// <summary>
            /// Fills the item property value into the datarow
            /// </summary>
            /// <param name="dataRow"></param>
            /// <param name="p"></param>
            private DataRow FillDataRow(DataRow dataRow, object p)
            {
                foreach (var pi in PropertyCollection)
                {
                    // Each property value is set by column name, so every element must expose the
                    // properties of the first element's type.
                    dataRow[pi.Name.ToString()] = pi.GetValue(p, null);
                }
                return dataRow;
            }

            /// <summary>
            /// Created the data table for the list of objects of type.
            /// </summary>
            /// <returns></returns>
            private DataTable CreateDataTable()
            {
                //Create the datatable to return.
                var dataTable = new DataTable("GridDataTable");
                foreach (var pi in PropertyCollection)
                {
                    // Columns are added without a type, so they default to string, and property
                    // values are converted when stored.
                    dataTable.Columns.Add(pi.Name.ToString());
                }
                return dataTable;
            }

            #endregion
        }
        #endregion

        /// <summary>
        /// Indicates what kind of database routine a caller is interested in.<para/>
        /// Note that this really just corresponds to: SQLServerValidation.ObjectType,
        /// but since we need to make this class PCL compliant, and SQLServerValidation.ObjectType
        /// is not, we could not use that class
        /// </summary>
        public enum RoutineType
        {
            /// <summary>
            /// Unknown is the enum's default value, and every RoutineExists overload rejects it.
            /// </summary>
            Unknown = 0,
            StoredProcedure = 1,
            Function = 2
        }
    }
}
