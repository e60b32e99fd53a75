/*
 * Runs ADO.NET commands for callers at four levels: an IDBConnectionProvider, an open
 * DbConnection, a DbTransaction or a ready DbCommand. Calls narrow level by level. Provider
 * overloads either pass the work to the RunInCurrentScope hook or open and close a connection of
 * their own. Connection and transaction overloads create and dispose a command and apply any
 * positive timeout. Command overloads validate, set type and text, bind name/value pairs, trace
 * and execute. The nested InlineSQLDAL and ProceduralDAL, reached through Inline and Procs, fix
 * the command type and forward into these static methods. RunInCurrentScope is the only shared
 * mutable state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using DALRINOR.Common.Extensions.PCL;

namespace DALRINOR.Common.DB.PCL {
    /// <summary>
    /// Each static operation comes as a ladder of overloads: provider, connection, transaction and
    /// command. Shorter overloads fill in a commandTimeout of 0 and, at provider level,
    /// excludeFromDTC false, then call the full overload. Work happens only in the full provider
    /// overload, the connection and transaction overloads that create commands, and the
    /// command-level method. A change of behaviour therefore belongs in one of those, not in the
    /// thin forwarding overloads.
    /// </summary>
    public static class DALUtils {
        /// <summary>
        /// The single instance behind Inline. Neither InlineSQLDAL nor its DAL base declares
        /// fields, so one object created with this class serves every caller.
        /// </summary>
        private static readonly InlineSQLDAL _InlineSQLDAL = new InlineSQLDAL( );
        public static InlineSQLDAL Inline {
            // Keeps the debugger from stepping into this one-line getter; the Procs getter below
            // does the same.
            [DebuggerStepThrough]
            get { return _InlineSQLDAL; }
        }

        /// <summary>
        /// The single instance behind Procs. Like the inline one it carries no state, so all
        /// callers share this object.
        /// </summary>
        private static readonly ProceduralDAL _ProcedureDAL = new ProceduralDAL( );
        public static ProceduralDAL Procs {
            [DebuggerStepThrough]
            get { return _ProcedureDAL; }
        }

        /// <summary>
        /// Set by VELVATEC.Common.DB's LocalTransactionScope while a scope is defined: runs a call in a scope nested on
        /// the scope's one connection, so the provider overloads join its transaction (unless excludeFromDTC) rather
        /// than enlist a second connection, which would promote it to a distributed one.
        /// </summary>
        public static Func<IDBConnectionProvider, Func<DbConnection, object>, object> RunInCurrentScope { get; set; }

        /// <summary>
        /// Writes "Executing &lt;CommandText&gt;(&lt;args&gt;)" through Trace, with the category
        /// "DALUtils" taken from typeof(DALUtils).Name. It does so only while a debugger is
        /// attached, so runs without one skip all formatting. The args are the raw pair array that
        /// PopulateParameters binds, so names and values alternate in the output, joined by commas.
        /// </summary>
        private static void DoTrace(DbCommand command, params object[] parameters) {
            if (Debugger.IsAttached) {
                var paramString = string.Empty;
                var paramOutput = string.Empty;
                // A null params array leaves paramString empty, so the trace reads "Executing
                // <text>()".
                if (parameters != null) {
                    var sb = new System.Text.StringBuilder();
                    for (var i = 0; i < parameters.Length; i++) {
                        // A null element prints as the literal "null" without calling
                        // ToSafeString. A null value in a pair therefore shows up in the trace
                        // instead of failing it.
                        paramOutput = parameters[i] == null ? "null" : parameters[i].ToSafeString( );
                        if (sb.Length > 0) { sb.Append(","); }
                        sb.Append(paramOutput);
                        // The loop stops as soon as the text passes 1024 characters, but the
                        // element that crossed the limit has already been appended whole. So the
                        // buffer can exceed 1024 characters. For example, if eight elements bring
                        // it to 1030 characters, the loop ends here and the next step keeps the
                        // first 1024.
                        if (sb.Length > 1024) { break; }
                    }
                    // The cut keeps the trace line bounded even when one argument, such as a long
                    // string value, is far larger than the limit.
                    if (sb.Length > 1024) {
                        paramString = sb.ToString().Substring(0, 1024);
                    } else {
                        paramString = sb.ToString();
                    }
                }
                // Every caller sets CommandText before calling DoTrace, so the line shows the SQL
                // text or procedure name actually being run.
                Trace.WriteLine(string.Format("Executing {0}({1})", command.CommandText, paramString), typeof(DALUtils).Name);
            }
        }

        #region Misc
        /// <summary>
        /// The command-level non-query that the connection and transaction overloads end in. It
        /// returns the value of DbCommand.ExecuteNonQuery, normally the number of rows affected. It
        /// changes the caller's command in place: CommandType and CommandText are overwritten.
        /// Parameters already on the command are not cleared here, so a reused command keeps its
        /// earlier parameters next to the new ones.
        /// </summary>
        public static int ExecuteNonQuery(DbCommand command, string sql, CommandType sqlType, params object[] parameters) {
            if (command == null) { throw new ArgumentNullException("command", "Parameter 'command' can not be null."); }
            // Both null and empty text are rejected, so an empty string fails before the command
            // is touched.
            if (string.IsNullOrEmpty(sql)) { throw new ArgumentNullException("procedureName", "Parameter 'procedureName' can not be null."); }
            // Parameters arrive as a flat array of name/value pairs, so its length must be even.
            // ("@a", 1, "@b") has length 3 and throws here, before the command changes. A null
            // array is allowed and means no parameters.
            if ((parameters != null) && ((parameters.Length % 2) != 0)) { throw new ArgumentException("Invalid number of parameters specified."); }
            // Type and text are set before binding and tracing, because DoTrace reads CommandText.
            // The same method runs both plain SQL and procedure names, depending on sqlType.
            command.CommandType = sqlType;
            command.CommandText = sql;
            PopulateParameters(command, parameters);

            DoTrace(command, parameters);
            // The provider's own exceptions, such as SQL errors or timeouts, pass through
            // unwrapped.
            return command.ExecuteNonQuery( );
        }

        /// <summary>
        /// Convenience overloads: this and the next two fill in excludeFromDTC false, a
        /// commandTimeout of 0, or both. They then call the full provider overload. The lower
        /// layers treat 0 as "keep the command's default timeout".
        /// </summary>
        public static int ExecuteNonQuery(IDBConnectionProvider connectionProvider, string sql, CommandType sqlType, int commandTimeout, params object[] parameters) {
            return ExecuteNonQuery(connectionProvider, false, sql, sqlType, commandTimeout, parameters);
        }
        public static int ExecuteNonQuery(IDBConnectionProvider connectionProvider, string sql, CommandType sqlType, params object[] parameters) {
            return ExecuteNonQuery(connectionProvider, false, sql, sqlType, parameters);
        }
        public static int ExecuteNonQuery(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, CommandType sqlType, params object[] parameters) {
            return ExecuteNonQuery(connectionProvider, excludeFromDTC, sql, sqlType, 0, parameters);
        }
        /// <summary>
        /// The full provider overload. If excludeFromDTC is false and a RunInCurrentScope hook is
        /// set, the hook takes over and receives a callback that does the work on whatever
        /// connection it supplies. Otherwise the method owns a connection for this one statement
        /// only: it creates, opens, uses and disposes it.
        /// </summary>
        public static int ExecuteNonQuery(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, CommandType sqlType, int commandTimeout, params object[] parameters) {
            if (connectionProvider == null) { throw new ArgumentNullException("connectionProvider", "Parameter 'connectionProvider' can not be null."); }
            // The lambda calls the DbConnection overload, so inside a scope no connection is
            // created or opened here. The hook returns object, and the boxed int from the callback
            // is unboxed back. Passing excludeFromDTC true skips this branch even while a scope is
            // set.
            if (!excludeFromDTC && RunInCurrentScope != null) { return (int)RunInCurrentScope(connectionProvider, c => ExecuteNonQuery(c, sql, sqlType, commandTimeout, parameters)); }
            // -1 is only a starting value. The command's result replaces it unless an exception
            // leaves the method first.
            var retVal = -1;
            // The flag is handed on to the provider's CreateConnection. The using block disposes
            // the connection even when the statement throws.
            using (var connection = connectionProvider.CreateConnection(excludeFromDTC)) {
                // The connection overload never opens connections, so this one must be opened
                // before the command runs.
                connection.Open();
                retVal = ExecuteNonQuery(connection, sql, sqlType, commandTimeout, parameters);
                // Runs only on success. On an exception this line is skipped, and the Dispose at
                // the end of the using block closes the connection instead.
                connection.Close();
            }
            return retVal;
        }
        public static int ExecuteNonQuery(DbConnection connection, string sql, CommandType sqlType, params object[] parameters) {
            return ExecuteNonQuery(connection, sql, sqlType, 0, parameters);
        }
        /// <summary>
        /// Creates a command on the caller's connection and disposes it once the statement
        /// finishes. The caller keeps control of the connection's state, and must have opened it
        /// beforehand.
        /// </summary>
        public static int ExecuteNonQuery(DbConnection connection, string sql, CommandType sqlType, int commandTimeout, params object[] parameters) {
            if (connection == null) { throw new ArgumentNullException("connection", "Parameter 'connection' can not be null."); }
            int            retVal;
            using (var command = connection.CreateCommand()) {
                // Only a positive timeout is applied. A 0, which all shorter overloads pass, or a
                // negative value leaves the command's default in place. So 0 here never means
                // ADO.NET's "no time limit".
                if (commandTimeout > 0) { command.CommandTimeout = commandTimeout; }
                retVal = ExecuteNonQuery(command, sql, sqlType, parameters);
            }
            return retVal;
        }
        public static int ExecuteNonQuery(DbTransaction transaction, string sql, CommandType sqlType, params object[] parameters) {
            return ExecuteNonQuery(transaction, sql, sqlType, 0, parameters);
        }
        /// <summary>
        /// Same steps as the connection overload, but the command comes from CreateCommand on the
        /// transaction. DbTransaction declares no such method, so it is an extension method.
        /// Nothing here commits or rolls back; that stays with the caller.
        /// </summary>
        public static int ExecuteNonQuery(DbTransaction transaction, string sql, CommandType sqlType, int commandTimeout, params object[] parameters) {
            if (transaction == null) { throw new ArgumentNullException("transaction", "Parameter 'transaction' can not be null."); }
            int retVal;
            using (var command = transaction.CreateCommand()) {
                if (commandTimeout > 0) { command.CommandTimeout = commandTimeout; }
                retVal = ExecuteNonQuery(command, sql, sqlType, parameters);
            }
            return retVal;
        }

        /// <summary>
        /// Like the command-level ExecuteNonQuery, but it also attaches parameter objects built by
        /// the caller, such as ones whose Direction is output. The input pairs are bound first and
        /// the outputParams are appended after them. Add stores the objects themselves on the
        /// command, so after the call the caller reads the values the provider wrote back from the
        /// same objects in its list.
        /// </summary>
        public static int ExecuteNonQueryWithOutput(DbCommand command, string sql, CommandType sqlType, List<IDbDataParameter> outputParams, params object[] parameters) {
            if (command == null) { throw new ArgumentNullException("command", "Parameter 'command' can not be null."); }
            if (string.IsNullOrEmpty(sql)) { throw new ArgumentNullException("procedureName", "Parameter 'procedureName' can not be null."); }
            if ((parameters != null) && ((parameters.Length % 2) != 0)) { throw new ArgumentException("Invalid number of parameters specified."); }
            command.CommandType = sqlType;
            command.CommandText = sql;
            PopulateParameters(command, parameters);
            // A null list is allowed and adds nothing, which makes the call behave like plain
            // ExecuteNonQuery.
            if (outputParams != null) { foreach (var o in outputParams) { command.Parameters.Add(o); } }

            DoTrace(command, parameters);
            return command.ExecuteNonQuery( );
        }

        /// <summary>
        /// Convenience overloads: these fill in excludeFromDTC false, a commandTimeout of 0, or
        /// both, before calling the full provider overload below.
        /// </summary>
        public static int ExecuteNonQueryWithOutput(IDBConnectionProvider connectionProvider, string sql, CommandType sqlType, List<IDbDataParameter> outputParams, params object[] parameters) {
            return ExecuteNonQueryWithOutput(connectionProvider, false, sql, sqlType, outputParams, 0, parameters);
        }
        public static int ExecuteNonQueryWithOutput(IDBConnectionProvider connectionProvider, string sql, CommandType sqlType, List<IDbDataParameter> outputParams, int commandTimeout, params object[] parameters) {
            return ExecuteNonQueryWithOutput(connectionProvider, false, sql, sqlType, outputParams, commandTimeout, parameters);
        }
        public static int ExecuteNonQueryWithOutput(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, CommandType sqlType, List<IDbDataParameter> outputParams, params object[] parameters) {
            return ExecuteNonQueryWithOutput(connectionProvider, excludeFromDTC, sql, sqlType, outputParams, 0, parameters);
        }
        public static int ExecuteNonQueryWithOutput(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, CommandType sqlType, List<IDbDataParameter> outputParams, int commandTimeout, params object[] parameters) {
            if (connectionProvider == null) { throw new ArgumentNullException("connectionProvider", "Parameter 'connectionProvider' can not be null."); }
            // As in ExecuteNonQuery, an active scope gets a callback into the DbConnection
            // overload. The lambda captures outputParams, so the same parameter objects are
            // attached to the command on the scope's connection.
            if (!excludeFromDTC && RunInCurrentScope != null) { return (int)RunInCurrentScope(connectionProvider, c => ExecuteNonQueryWithOutput(c, sql, sqlType, outputParams, commandTimeout, parameters)); }
            var retVal = -1;
            using (var connection = connectionProvider.CreateConnection(excludeFromDTC)) {
                connection.Open();
                retVal = ExecuteNonQueryWithOutput(connection, sql, sqlType, outputParams, commandTimeout, parameters);
                connection.Close();
            }
            return retVal;
        }
        public static int ExecuteNonQueryWithOutput(DbConnection connection, string sql, CommandType sqlType, List<IDbDataParameter> outputParams, params object[] parameters) {
            return ExecuteNonQueryWithOutput(connection, sql, sqlType, outputParams, 0, parameters);
        }
        /// <summary>
        /// Creates the command on the caller's open connection, applies a timeout only if it is
        /// positive, and disposes the command afterwards. Output values are already in the
        /// parameter objects when the method returns.
        /// </summary>
        public static int ExecuteNonQueryWithOutput(DbConnection connection, string sql, CommandType sqlType, List<IDbDataParameter> outputParams, int commandTimeout, params object[] parameters) {
            if (connection == null) { throw new ArgumentNullException("connection", "Parameter 'connection' can not be null."); }
            int retVal;
            using (var command = connection.CreateCommand()) {
                if (commandTimeout > 0) { command.CommandTimeout = commandTimeout; }
                retVal = ExecuteNonQueryWithOutput(command, sql, sqlType, outputParams, parameters);
            }
            return retVal;
        }
        public static int ExecuteNonQueryWithOutput(DbTransaction transaction, string sql, CommandType sqlType, List<IDbDataParameter> outputParams, params object[] parameters) {
            return ExecuteNonQueryWithOutput(transaction, sql, sqlType, outputParams, 0, parameters);
        }
        /// <summary>
        /// The transaction counterpart. The command comes from the transaction's CreateCommand
        /// extension, and the transaction's outcome stays with the caller.
        /// </summary>
        public static int ExecuteNonQueryWithOutput(DbTransaction transaction, string sql, CommandType sqlType, List<IDbDataParameter> outputParams, int commandTimeout, params object[] parameters) {
            if (transaction == null) { throw new ArgumentNullException("transaction", "Parameter 'transaction' can not be null."); }
            int retVal;
            using (var command = transaction.CreateCommand()) {
                if (commandTimeout > 0) { command.CommandTimeout = commandTimeout; }
                retVal = ExecuteNonQueryWithOutput(command, sql, sqlType, outputParams, parameters);
            }
            return retVal;
        }

        /// <summary>
        /// Loads every result set the command returns into a new DataSet. Tables are named "Table0"
        /// to "Table{n-1}" from expectedTableCount: 3 gives Table0, Table1 and Table2. Callers can
        /// then reach each result set by that name or by position.
        /// </summary>
        public static DataSet GetDataSet(DbCommand command, string sql, CommandType sqlType, byte expectedTableCount, params object[] parameters) {
            if (command == null) { throw new ArgumentNullException("command", "Parameter 'command' can not be null."); }
            if (string.IsNullOrEmpty(sql)) { throw new ArgumentNullException("procedureName", "Parameter 'procedureName' can not be null."); }
            if ((parameters != null) && ((parameters.Length % 2) != 0)) { throw new ArgumentException("Invalid number of parameters specified."); }
            command.CommandType = sqlType;
            command.CommandText = sql;
            PopulateParameters(command, parameters);
            var retVal = new DataSet(  );
            // expectedTableCount is a byte, so at most 255 names. The byte counter stops at
            // expectedTableCount - 1, at most 254, so it cannot wrap.
            var tableNames = new string[expectedTableCount];
            for (byte i = 0; i < expectedTableCount; i++) { tableNames[i] = "Table" + i; }

            DoTrace(command, parameters);
            // DataSet.Load fills the named tables from the reader's result sets in order.
            // LoadOption.OverwriteChanges writes incoming values as both the current and the
            // original version, so the returned rows carry no pending changes. The reader is
            // disposed before the calling overload disposes the command.
            using (var sva = command.ExecuteReader()) { retVal.Load(sva, LoadOption.OverwriteChanges, tableNames); }

            return retVal;
        }

        /// <summary>
        /// Convenience overloads: these fill in excludeFromDTC false, a commandTimeout of 0, or
        /// both, and keep expectedTableCount unchanged.
        /// </summary>
        public static DataSet GetDataSet(IDBConnectionProvider connectionProvider, string sql, CommandType sqlType, byte expectedTableCount, params object[] parameters) {
            return GetDataSet(connectionProvider, false, sql, sqlType, expectedTableCount, 0, parameters);
        }
        public static DataSet GetDataSet(IDBConnectionProvider connectionProvider, string sql, CommandType sqlType, byte expectedTableCount, int commandTimeout, params object[] parameters) {
            return GetDataSet(connectionProvider, false, sql, sqlType, expectedTableCount, commandTimeout, parameters);
        }
        public static DataSet GetDataSet(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, CommandType sqlType, byte expectedTableCount, params object[] parameters) {
            return GetDataSet(connectionProvider, excludeFromDTC, sql, sqlType, expectedTableCount, 0, parameters);
        }
        public static DataSet GetDataSet(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, CommandType sqlType, byte expectedTableCount, int commandTimeout, params object[] parameters) {
            if (connectionProvider == null) { throw new ArgumentNullException("connectionProvider", "Parameter 'connectionProvider' can not be null."); }
            // Inside a scope, the DataSet built on the scope's connection comes back as object and
            // is cast to DataSet.
            if (!excludeFromDTC && RunInCurrentScope != null) { return (DataSet)RunInCurrentScope(connectionProvider, c => GetDataSet(c, sql, sqlType, expectedTableCount, commandTimeout, parameters)); }
            var ret = new DataSet();
            using (var connection = connectionProvider.CreateConnection(excludeFromDTC)) {
                connection.Open();
                ret = GetDataSet(connection, sql, sqlType, expectedTableCount, commandTimeout, parameters);
                connection.Close();
            }
            return ret;
        }
        public static DataSet GetDataSet(DbConnection connection, string sql, CommandType sqlType, byte expectedTableCount, params object[] parameters) {
            return GetDataSet(connection, sql, sqlType, expectedTableCount, 0, parameters);
        }
        /// <summary>
        /// Owns the command only while the load runs. The DataSet is fully loaded before the reader
        /// and command are disposed, so it stays usable afterwards.
        /// </summary>
        public static DataSet GetDataSet(DbConnection connection, string sql, CommandType sqlType, byte expectedTableCount, int commandTimeout, params object[] parameters) {
            if (connection == null) { throw new ArgumentNullException("connection", "Parameter 'connection' can not be null."); }
            DataSet          retVal = null;
            using (var command = connection.CreateCommand()) {
                if(commandTimeout > 0) { command.CommandTimeout = commandTimeout; }
                retVal = GetDataSet(command, sql, sqlType, expectedTableCount, parameters);
            }
            return retVal;
        }
        public static DataSet GetDataSet(DbTransaction transaction, string sql, CommandType sqlType, byte expectedTableCount, params object[] parameters) {
            return GetDataSet(transaction, sql, sqlType, expectedTableCount, 0, parameters);
        }
        /// <summary>
        /// Transaction form of the same load. The command comes from the transaction's
        /// CreateCommand extension, and a positive timeout applies to it.
        /// </summary>
        public static DataSet GetDataSet(DbTransaction transaction, string sql, CommandType sqlType, byte expectedTableCount, int commandTimeout, params object[] parameters) {
            if (transaction == null) { throw new ArgumentNullException("transaction", "Parameter 'transaction' can not be null."); }
            DataSet retVal = null;
            using (var command = transaction.CreateCommand()) {
                if (commandTimeout > 0) { command.CommandTimeout = commandTimeout; }
                retVal = GetDataSet(command, sql, sqlType, expectedTableCount, parameters);
            }
            return retVal;
        }

        /// <summary>
        /// Returns the first row of the command's first result, or null when there are no rows.
        /// CommandBehavior.SingleRow tells the provider that only one row is wanted. The row is
        /// loaded through a DataTable, so its columns follow the reader's schema.
        /// </summary>
        public static DataRow GetDataRow(DbCommand command, string sql, CommandType sqlType, params object[] parameters) {
            if (command == null) { throw new ArgumentNullException("command", "Parameter 'command' can not be null."); }
            // Only null is rejected here. The ExecuteNonQuery, ExecuteNonQueryWithOutput,
            // GetDataSet and GetScalar paths also reject an empty string.
            if (sql == null) { throw new ArgumentNullException("sql", "Parameter 'sql' can not be null."); }
            if ((parameters != null) && ((parameters.Length % 2) != 0)) { throw new ArgumentException("Invalid number of parameters specified."); }
            command.CommandType = sqlType;
            command.CommandText = sql;
            PopulateParameters(command, parameters);
            DataRow retVal = null;
            using (var dt = new DataTable()) {
                DoTrace(command, parameters);
                using (var sva = command.ExecuteReader(CommandBehavior.SingleRow)) {
                    dt.Load(sva);
                    // An empty result leaves retVal null, so callers check for null rather than
                    // catch an exception.
                    if (dt.Rows.Count > 0) {
                        retVal = dt.Rows[0];
                    }
                }
            }
            return retVal;
        }
        /// <summary>
        /// Overloads that take the flag. This one fills in a commandTimeout of 0, and the two
        /// further down without the flag pass false.
        /// </summary>
        public static DataRow GetDataRow(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, CommandType sqlType, params object[] parameters) {
            return GetDataRow(connectionProvider, excludeFromDTC, sql, sqlType, 0, parameters);
        }
        public static DataRow GetDataRow(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, CommandType sqlType, int commandTimeout, params object[] parameters) {
            if (connectionProvider == null) { throw new ArgumentNullException("connectionProvider", "Parameter 'connectionProvider' can not be null."); }
            // Same routing as ExecuteNonQuery. When the hook is set and not excluded, it runs the
            // DbConnection overload, and its object result is cast to DataRow.
            if (!excludeFromDTC && RunInCurrentScope != null) { return (DataRow)RunInCurrentScope(connectionProvider, c => GetDataRow(c, sql, sqlType, commandTimeout, parameters)); }
            DataRow retVal = null;
            using (var connection = connectionProvider.CreateConnection(excludeFromDTC)) {
                connection.Open();
                retVal = GetDataRow(connection, sql, sqlType, commandTimeout, parameters);
                connection.Close();
            }
            return retVal;
        }
        public static DataRow GetDataRow(IDBConnectionProvider connectionProvider, string sql, CommandType sqlType, params object[] parameters) {
            return GetDataRow(connectionProvider, false, sql, sqlType, parameters);
        }
        public static DataRow GetDataRow(IDBConnectionProvider connectionProvider, string sql, CommandType sqlType, int commandTimeout, params object[] parameters) {
            return GetDataRow(connectionProvider, false, sql, sqlType, commandTimeout, parameters);
        }
        public static DataRow GetDataRow(DbConnection connection, string sql, CommandType sqlType, params object[] parameters) {
            return GetDataRow(connection, sql, sqlType, 0, parameters);
        }
        /// <summary>
        /// Creates and disposes a command on the caller's open connection. A timeout is applied
        /// only if it is positive.
        /// </summary>
        public static DataRow GetDataRow(DbConnection connection, string sql, CommandType sqlType, int commandTimeout, params object[] parameters) {
            if (connection == null) { throw new ArgumentNullException("connection", "Parameter 'connection' can not be null."); }
            DataRow retVal = null;
            using (var command = connection.CreateCommand()) {
                if (commandTimeout > 0) { command.CommandTimeout = commandTimeout; }
                retVal = GetDataRow(command, sql, sqlType, parameters);
            }
            return retVal;
        }
        public static DataRow GetDataRow(DbTransaction transaction, string sql, CommandType sqlType, params object[] parameters) {
            return GetDataRow(transaction, sql, sqlType, 0, parameters);
        }
        /// <summary>
        /// Transaction form: a command from the transaction's CreateCommand extension, with the
        /// same timeout rule.
        /// </summary>
        public static DataRow GetDataRow(DbTransaction transaction, string sql, CommandType sqlType, int commandTimeout, params object[] parameters) {
            if (transaction == null) { throw new ArgumentNullException("transaction", "Parameter 'transaction' can not be null."); }
            DataRow retVal = null;
            using (var command = transaction.CreateCommand()) { 
                if(commandTimeout > 0) { command.CommandTimeout = commandTimeout; }
                retVal = GetDataRow(command, sql, sqlType, parameters);
            }
            return retVal;
        }
        /// <summary>
        /// Returns an open reader on the caller's command. The caller owns the reader and must
        /// dispose it, and the connection stays busy until then. Readers are offered only on a
        /// connection, transaction or command that the caller supplies, as the DAL declarations
        /// also show. So the caller always decides when that connection closes.
        /// </summary>
        public static DbDataReader GetDataReader(DbCommand command, string sql, CommandType sqlType, bool closeConnection, params object[] parameters) {
            if (command == null) { throw new ArgumentNullException("command", "Parameter 'command' can not be null."); }
            if (sql == null) { throw new ArgumentNullException("sql", "Parameter 'sql' can not be null."); }
            if ((parameters != null) && ((parameters.Length % 2) != 0)) { throw new ArgumentException("Invalid number of parameters specified."); }
            command.CommandType = sqlType;
            command.CommandText = sql;
            PopulateParameters(command, parameters);

            DoTrace(command, parameters);
            // When closeConnection is true, CommandBehavior.CloseConnection closes the command's
            // connection as soon as the reader is closed. Code that receives only the reader can
            // then release the connection without holding a reference to it.
            if (closeConnection) { return command.ExecuteReader(CommandBehavior.CloseConnection); }
            return command.ExecuteReader();
        }
        public static DbDataReader GetDataReader(DbCommand command, string sql, CommandType sqlType, params object[] parameters) {
            return GetDataReader(command, sql, sqlType, false, parameters);
        }
        /// <summary>
        /// Connection form with both a timeout and the closeConnection choice. The connection must
        /// already be open, since nothing here opens it.
        /// </summary>
        public static DbDataReader GetDataReader(DbConnection connection, string sql, CommandType sqlType, int commandTimeout, bool closeConnection, params object[] parameters) {
            if (connection == null) { throw new ArgumentNullException("connection", "Parameter 'connection' can not be null."); }
            using (var command = connection.CreateCommand()) {
                if (commandTimeout > 0) { command.CommandTimeout = commandTimeout; }
                return GetDataReader(command, sql, sqlType, closeConnection, parameters);
            }
        }
        /// <summary>
        /// Shorter form that passes closeConnection false, so the connection stays open after the
        /// reader closes.
        /// </summary>
        public static DbDataReader GetDataReader(DbConnection connection, string sql, CommandType sqlType, int commandTimeout, params object[] parameters) {
            return GetDataReader(connection, sql, sqlType, commandTimeout, false, parameters);
        }
        public static DbDataReader GetDataReader(DbTransaction transaction, string sql, CommandType sqlType, params object[] parameters) {
            return GetDataReader(transaction, sql, sqlType, 0, parameters);
        }
        /// <summary>
        /// Transaction forms offer no closeConnection choice. They resolve to the command overload
        /// that passes false, so the reader always leaves the connection open.
        /// </summary>
        public static DbDataReader GetDataReader(DbTransaction transaction, string sql, CommandType sqlType, int commandTimeout, params object[] parameters) {
            if (transaction == null) { throw new ArgumentNullException("transaction", "Parameter 'transaction' can not be null."); }
            using (var command = transaction.CreateCommand()) {
                if (commandTimeout > 0) { command.CommandTimeout = commandTimeout; }
                return GetDataReader(command, sql, sqlType, parameters);
            }
        }
        
        /// <summary>
        /// Loads the command's first result into a standalone DataTable. Loading happens inside a
        /// temporary DataSet with EnforceConstraints off, so constraints that the load derives from
        /// the reader's schema are not checked while rows arrive. The table is then removed from
        /// the DataSet, so it can be returned after the DataSet is disposed.
        /// </summary>
        public static DataTable GetDataTable(DbCommand command, string sql, CommandType sqlType, params object[] parameters) {
            if (command == null) { throw new ArgumentNullException("command", "Parameter 'command' can not be null."); }
            if (sql == null) { throw new ArgumentNullException("sql", "Parameter 'sql' can not be null."); }
            if ((parameters != null) && ((parameters.Length%2) != 0)) { throw new ArgumentException("Invalid number of parameters specified."); }
            command.CommandType = sqlType;
            command.CommandText = sql;
            PopulateParameters(command, parameters);
            var dataTable = new DataTable();

            DoTrace(command, parameters);
            // The reader is opened outside the try block. A failure while executing the command
            // therefore propagates as the provider's own exception, and only failures while
            // loading rows are wrapped below.
            using (var dataReader = command.ExecuteReader()) {
                 try {
                    using (var ds = new DataSet()){
                        ds.EnforceConstraints = false;
                        ds.Tables.Add(dataTable);
                        dataTable.Load(dataReader);
                        // Removal detaches the table, so the returned DataTable has no owning
                        // DataSet and the temporary one is disposed empty.
                        ds.Tables.Remove(dataTable);
                    }
                    
                } catch(Exception ex) {
                    // Load failures are rethrown as a plain Exception whose message is the SQL
                    // text or procedure name, with the original as InnerException. Callers that
                    // catch specific exception types see only Exception from this step.
                    var msg = sql;
                    throw new Exception(msg, ex);
                }
            }
            return dataTable;
        }

        /// <summary>
        /// Convenience overloads: these fill in a commandTimeout of 0 here, or excludeFromDTC false
        /// in the two overloads further down.
        /// </summary>
        public static DataTable GetDataTable(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, CommandType sqlType, params object[] parameters) {
            return GetDataTable(connectionProvider, excludeFromDTC, sql, sqlType, 0, parameters);
        }
        public static DataTable GetDataTable(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, CommandType sqlType, int commandTimeout, params object[] parameters) {
            if (connectionProvider == null) { throw new ArgumentNullException("connectionProvider", "Parameter 'connectionProvider' can not be null."); }
            // Inside a scope, the table loaded on the scope's connection comes back as object and
            // is cast to DataTable.
            if (!excludeFromDTC && RunInCurrentScope != null) { return (DataTable)RunInCurrentScope(connectionProvider, c => GetDataTable(c, sql, sqlType, commandTimeout, parameters)); }
            var retVal = new DataTable();
            using (var connection = connectionProvider.CreateConnection(excludeFromDTC)) {
                connection.Open();
                retVal = GetDataTable(connection, sql, sqlType, commandTimeout, parameters);
                connection.Close();
            }
            return retVal;
        }
        public static DataTable GetDataTable(IDBConnectionProvider connectionProvider, string sql, CommandType sqlType, params object[] parameters) {
            return GetDataTable(connectionProvider, false, sql, sqlType, parameters);
        }
        public static DataTable GetDataTable(IDBConnectionProvider connectionProvider, string sql, CommandType sqlType, int commandTimeout, params object[] parameters) {
            return GetDataTable(connectionProvider, false, sql, sqlType, commandTimeout, parameters);
        }
        public static DataTable GetDataTable(DbConnection connection, string sql, CommandType sqlType, params object[] parameters) {
            return GetDataTable(connection, sql, sqlType, 0, parameters);
        }
        /// <summary>
        /// Creates and disposes a command on the caller's open connection. The reader has been
        /// disposed before the table is returned.
        /// </summary>
        public static DataTable GetDataTable(DbConnection connection, string sql, CommandType sqlType, int commandTimeout, params object[] parameters) {
            if (connection == null) { throw new ArgumentNullException("connection", "Parameter 'connection' can not be null."); }
            DataTable retVal = null;
            using (var command = connection.CreateCommand()) {
                if (commandTimeout > 0) { command.CommandTimeout = commandTimeout; }
                retVal = GetDataTable(command, sql, sqlType, parameters);
            }
            return retVal;
        }
        public static DataTable GetDataTable(DbTransaction transaction, string sql, CommandType sqlType, params object[] parameters) {
            return GetDataTable(transaction, sql, sqlType, 0, parameters);
        }
        /// <summary>
        /// Transaction form, using a command from the transaction's CreateCommand extension.
        /// </summary>
        public static DataTable GetDataTable(DbTransaction transaction, string sql, CommandType sqlType, int commandTimeout, params object[] parameters) {
            if (transaction == null) { throw new ArgumentNullException("transaction", "Parameter 'transaction' can not be null."); }
            DataTable retVal = null;
            using (var command = transaction.CreateCommand()) {
                if (commandTimeout > 0) { command.CommandTimeout = commandTimeout; }
                retVal = GetDataTable(command, sql, sqlType, parameters);
            }
            return retVal;
        }
        /// <summary>
        /// Returns the result of DbCommand.ExecuteScalar: the first column of the first row. It is
        /// null when no rows come back and DBNull.Value when that column holds a database null.
        /// Callers must handle both before casting, because (int)GetScalar(...) throws on either.
        /// </summary>
        public static object GetScalar(DbCommand command, string sql, CommandType sqlType, params object[] parameters) {
            if (command == null) { throw new ArgumentNullException("command", "Parameter 'command' can not be null."); }
            if (string.IsNullOrEmpty(sql)) { throw new ArgumentNullException("procedureName", "Parameter 'procedureName' can not be null."); }
            if ((parameters != null) && ((parameters.Length % 2) != 0)) { throw new ArgumentException("Invalid number of parameters specified."); }
            command.CommandType = sqlType;
            command.CommandText = sql;
            PopulateParameters(command, parameters);

            DoTrace(command, parameters);
            return command.ExecuteScalar();
        }
        /// <summary>
        /// Convenience overloads: these fill in excludeFromDTC false, a commandTimeout of 0, or
        /// both, before calling the full provider overload.
        /// </summary>
        public static object GetScalar(IDBConnectionProvider connectionProvider, string sql, CommandType sqlType, params object[] parameters) {
            return GetScalar(connectionProvider, false, sql, sqlType, 0, parameters);
        }
        public static object GetScalar(IDBConnectionProvider connectionProvider, string sql, CommandType sqlType, int commandTimeout, params object[] parameters) {
            return GetScalar(connectionProvider, false, sql, sqlType, commandTimeout, parameters);
        }
        public static object GetScalar(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, CommandType sqlType, params object[] parameters) {
            return GetScalar(connectionProvider, excludeFromDTC, sql, sqlType, 0, parameters);
        }
        public static object GetScalar(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, CommandType sqlType, int commandTimeout, params object[] parameters) {
            if (connectionProvider == null) { throw new ArgumentNullException("connectionProvider", "Parameter 'connectionProvider' can not be null."); }
            // No cast is needed here, because the hook's object result is returned as it is.
            if (!excludeFromDTC && RunInCurrentScope != null) { return RunInCurrentScope(connectionProvider, c => GetScalar(c, sql, sqlType, commandTimeout, parameters)); }
            object retVal = null;
            using (var connection = connectionProvider.CreateConnection(excludeFromDTC)) {
                connection.Open();
                retVal = GetScalar(connection, sql, sqlType, commandTimeout, parameters);
                connection.Close();
            }
            return retVal;
        }
        public static object GetScalar(DbConnection connection, string sql, CommandType sqlType, params object[] parameters) {
            return GetScalar(connection, sql, sqlType, 0, parameters);
        }
        /// <summary>
        /// Creates a command on the caller's open connection, applies a positive timeout, and
        /// disposes the command after reading the single value.
        /// </summary>
        public static object GetScalar(DbConnection connection, string sql, CommandType sqlType, int commandTimeout, params object[] parameters) {
            if (connection == null) { throw new ArgumentNullException("connection", "Parameter 'connection' can not be null."); }
            object retVal;
            using (var command = connection.CreateCommand()) {
                if (commandTimeout > 0) { command.CommandTimeout = commandTimeout; }
                retVal = GetScalar(command, sql, sqlType, parameters);
            }
            return retVal;
        }
        public static object GetScalar(DbTransaction transaction, string sql, CommandType sqlType, params object[] parameters) {
            return GetScalar(transaction, sql, sqlType, 0, parameters);
        }
        /// <summary>
        /// Transaction form of the scalar read, using the transaction's CreateCommand extension.
        /// </summary>
        public static object GetScalar(DbTransaction transaction, string sql, CommandType sqlType, int commandTimeout, params object[] parameters) {
            if (transaction == null) { throw new ArgumentNullException("transaction", "Parameter 'transaction' can not be null."); }
            object retVal = null;
            using (var command = transaction.CreateCommand()) {
                if (commandTimeout > 0) { command.CommandTimeout = commandTimeout; }
                retVal = GetScalar(command, sql, sqlType, parameters);
            }
            return retVal;
        }
        #endregion

        private static void PopulateParameters(DbCommand command, params object[] parameters) {
            // A null array binds nothing, matching the null case that the callers' even-length
            // check lets through.
            if (parameters == null) { return; }
            for (var i = 0; i < parameters.Length; i += 2) { 
                // A name must be a string. Any other type at an even index throws
                // InvalidCastException, while a null name passes the cast as null.
                var parameterExp = (string)parameters[i]; 
                var parameterVal = parameters[i + 1]; 
                // AddParameterWithValue is an extension method, since DbCommand has none by that
                // name. It decides how each name and value become a parameter on the command.
                command.AddParameterWithValue(parameterExp, parameterVal);
            }
        }

        // ========================
        #region DAL
        public abstract class DAL {
            /// <summary>
            /// The contract shared by InlineSQLDAL and ProceduralDAL: the same operations as the
            /// static methods, without the CommandType argument, which each subclass supplies.
            /// Output-parameter calls are not declared here. ProceduralDAL adds them as its own
            /// members, so they are reachable through DALUtils.Procs but not through a DAL
            /// reference.
            /// </summary>
            public abstract int ExecuteNonQuery(IDBConnectionProvider connectionProvider, string sql, params object[] parameters);
            public abstract int ExecuteNonQuery(IDBConnectionProvider connectionProvider, string sql, int commandTimeout, params object[] parameters);
            public abstract int ExecuteNonQuery(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, params object[] parameters);
            public abstract int ExecuteNonQuery(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, int commandTimeout, params object[] parameters);
            public abstract int ExecuteNonQuery(DbConnection connection, string sql, params object[] parameters);
            public abstract int ExecuteNonQuery(DbConnection connection, string sql, int commandTimeout, params object[] parameters);
            public abstract int ExecuteNonQuery(DbTransaction transaction, string sql, params object[] parameters);
            public abstract int ExecuteNonQuery(DbTransaction transaction, string sql, int commandTimeout, params object[] parameters);
            public abstract int ExecuteNonQuery(DbCommand command, string sql, params object[] parameters);

            /// <summary>
            /// expectedTableCount keeps its meaning from the static GetDataSet: it names the loaded
            /// tables Table0 onward.
            /// </summary>
            public abstract DataSet GetDataSet(IDBConnectionProvider connectionProvider, string sql, byte expectedTableCount, params object[] parameters);
            public abstract DataSet GetDataSet(IDBConnectionProvider connectionProvider, string sql, byte expectedTableCount, int commandTimeout, params object[] parameters);
            public abstract DataSet GetDataSet(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, byte expectedTableCount, params object[] parameters);
            public abstract DataSet GetDataSet(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, byte expectedTableCount, int commandTimeout, params object[] parameters);
            public abstract DataSet GetDataSet(DbConnection connection, string sql, byte expectedTableCount, params object[] parameters);
            public abstract DataSet GetDataSet(DbConnection connection, string sql, byte expectedTableCount, int commandTimeout, params object[] parameters);
            public abstract DataSet GetDataSet(DbTransaction transaction, string sql, byte expectedTableCount, params object[] parameters);
            public abstract DataSet GetDataSet(DbTransaction transaction, string sql, byte expectedTableCount, int commandTimeout, params object[] parameters);
            public abstract DataSet GetDataSet(DbCommand command, string sql, byte expectedTableCount, params object[] parameters);

            /// <summary>
            /// Reader methods take only a connection, transaction or command, never a provider or a
            /// closeConnection flag. Both subclasses resolve them to static overloads that pass
            /// false, so a reader from a DAL never closes its connection.
            /// </summary>
            public abstract DbDataReader GetDataReader(DbConnection connection, string sql, params object[] parameters);
            public abstract DbDataReader GetDataReader(DbConnection connection, string sql, int commandTimeout, params object[] parameters);
            public abstract DbDataReader GetDataReader(DbTransaction transaction, string sql, params object[] parameters);
            public abstract DbDataReader GetDataReader(DbTransaction transaction, string sql, int commandTimeout, params object[] parameters);
            public abstract DbDataReader GetDataReader(DbCommand command, string sql, params object[] parameters);

            /// <summary>
            /// GetDataRow returns null when no row comes back, as in the static version.
            /// </summary>
            public abstract DataRow GetDataRow(IDBConnectionProvider connectionProvider, string sql, params object[] parameters);
            public abstract DataRow GetDataRow(IDBConnectionProvider connectionProvider, string sql, int commandTimeout, params object[] parameters);
            public abstract DataRow GetDataRow(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, params object[] parameters);
            public abstract DataRow GetDataRow(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, int commandTimeout, params object[] parameters);
            public abstract DataRow GetDataRow(DbConnection connection, string sql, params object[] parameters);
            public abstract DataRow GetDataRow(DbConnection connection, string sql, int commandTimeout, params object[] parameters);
            public abstract DataRow GetDataRow(DbTransaction transaction, string sql, params object[] parameters);
            public abstract DataRow GetDataRow(DbTransaction transaction, string sql, int commandTimeout, params object[] parameters);
            public abstract DataRow GetDataRow(DbCommand command, string sql, params object[] parameters);

            /// <summary>
            /// GetDataTable wraps load failures in an Exception carrying the SQL text or procedure
            /// name.
            /// </summary>
            public abstract DataTable GetDataTable(IDBConnectionProvider connectionProvider, string sql, params object[] parameters);
            public abstract DataTable GetDataTable(IDBConnectionProvider connectionProvider, string sql, int commandTimeout, params object[] parameters);
            public abstract DataTable GetDataTable(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, params object[] parameters);
            public abstract DataTable GetDataTable(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, int commandTimeout, params object[] parameters);
            public abstract DataTable GetDataTable(DbConnection connection, string sql, params object[] parameters);
            public abstract DataTable GetDataTable(DbConnection connection, string sql, int commandTimeout, params object[] parameters);
            public abstract DataTable GetDataTable(DbTransaction transaction, string sql, params object[] parameters);
            public abstract DataTable GetDataTable(DbTransaction transaction, string sql, int commandTimeout, params object[] parameters);
            public abstract DataTable GetDataTable(DbCommand command, string sql, params object[] parameters);

            /// <summary>
            /// GetScalar results may be null or DBNull.Value, as in the static version.
            /// </summary>
            public abstract object GetScalar(IDBConnectionProvider connectionProvider, string sql, params object[] parameters);
            public abstract object GetScalar(IDBConnectionProvider connectionProvider, string sql, int commandTimeout, params object[] parameters);
            public abstract object GetScalar(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, params object[] parameters);
            public abstract object GetScalar(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, int commandTimeout, params object[] parameters);
            public abstract object GetScalar(DbConnection connection, string sql, params object[] parameters);
            public abstract object GetScalar(DbConnection connection, string sql, int commandTimeout, params object[] parameters);
            public abstract object GetScalar(DbTransaction transaction, string sql, params object[] parameters);
            public abstract object GetScalar(DbTransaction transaction, string sql, int commandTimeout, params object[] parameters);
            public abstract object GetScalar(DbCommand command, string sql, params object[] parameters);
        }

        #endregion

        // ========================
        #region InlineSQLDAL
        public sealed class InlineSQLDAL : DAL {
            /// <summary>
            /// Each InlineSQLDAL member forwards to the matching static overload with
            /// CommandType.Text, so sql runs as a text batch. Overloads without a timeout pass 0,
            /// which keeps the command's default. Provider overloads without excludeFromDTC end up
            /// passing false, so they join a scope whenever RunInCurrentScope is set.
            /// </summary>
            public override int ExecuteNonQuery(IDBConnectionProvider connectionProvider, string sql, params object[] parameters) {
                return DALUtils.ExecuteNonQuery(connectionProvider, sql, CommandType.Text, 0, parameters);
            }
            public override int ExecuteNonQuery(IDBConnectionProvider connectionProvider, string sql, int commandTimeout, params object[] parameters) {
                return DALUtils.ExecuteNonQuery(connectionProvider, sql, CommandType.Text, commandTimeout, parameters);
            }
            public override int ExecuteNonQuery(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, params object[] parameters) {
                return DALUtils.ExecuteNonQuery(connectionProvider, excludeFromDTC, sql, CommandType.Text, 0, parameters);
            }
            public override int ExecuteNonQuery(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, int commandTimeout, params object[] parameters) {
                return DALUtils.ExecuteNonQuery(connectionProvider, excludeFromDTC, sql, CommandType.Text, commandTimeout, parameters);
            }
            /// <summary>
            /// Connection overloads run on the caller's open connection and never consult
            /// RunInCurrentScope.
            /// </summary>
            public override int ExecuteNonQuery(DbConnection connection, string sql, params object[] parameters) {
                return DALUtils.ExecuteNonQuery(connection, sql, CommandType.Text, 0, parameters);
            }
            public override int ExecuteNonQuery(DbConnection connection, string sql, int commandTimeout, params object[] parameters) {
                return DALUtils.ExecuteNonQuery(connection, sql, CommandType.Text, commandTimeout, parameters);
            }
            /// <summary>
            /// Transaction overloads also bypass the scope hook. The statement runs on a command
            /// from the given transaction.
            /// </summary>
            public override int ExecuteNonQuery(DbTransaction transaction, string sql, params object[] parameters) {
                return DALUtils.ExecuteNonQuery(transaction, sql, CommandType.Text, 0, parameters);
            }
            public override int ExecuteNonQuery(DbTransaction transaction, string sql, int commandTimeout, params object[] parameters) {
                return DALUtils.ExecuteNonQuery(transaction, sql, CommandType.Text, commandTimeout, parameters);
            }
            /// <summary>
            /// The command overload reconfigures the caller's command: its type becomes Text and
            /// its text is replaced.
            /// </summary>
            public override int ExecuteNonQuery(DbCommand command, string sql, params object[] parameters) {
                return DALUtils.ExecuteNonQuery(command, sql, CommandType.Text, parameters);
            }
            /// <summary>
            /// expectedTableCount is passed through unchanged. For sql that returns two result
            /// sets, a count of 2 gives the tables Table0 and Table1.
            /// </summary>
            public override DataSet GetDataSet(IDBConnectionProvider connectionProvider, string sql, byte expectedTableCount, params object[] parameters) {
                return DALUtils.GetDataSet(connectionProvider, sql, CommandType.Text, expectedTableCount, 0, parameters);
            }
            public override DataSet GetDataSet(IDBConnectionProvider connectionProvider, string sql, byte expectedTableCount, int commandTimeout, params object[] parameters) {
                return DALUtils.GetDataSet(connectionProvider, sql, CommandType.Text, expectedTableCount, commandTimeout, parameters);
            }
            public override DataSet GetDataSet(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, byte expectedTableCount, params object[] parameters) {
                return DALUtils.GetDataSet(connectionProvider, excludeFromDTC, sql, CommandType.Text, expectedTableCount, 0, parameters);
            }
            public override DataSet GetDataSet(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, byte expectedTableCount, int commandTimeout, params object[] parameters) {
                return DALUtils.GetDataSet(connectionProvider, excludeFromDTC, sql, CommandType.Text, expectedTableCount, commandTimeout, parameters);
            }
            public override DataSet GetDataSet(DbConnection connection, string sql, byte expectedTableCount, params object[] parameters) {
                return DALUtils.GetDataSet(connection, sql, CommandType.Text, expectedTableCount, 0, parameters);
            }
            public override DataSet GetDataSet(DbConnection connection, string sql, byte expectedTableCount, int commandTimeout, params object[] parameters) {
                return DALUtils.GetDataSet(connection, sql, CommandType.Text, expectedTableCount, commandTimeout, parameters);
            }
            public override DataSet GetDataSet(DbTransaction transaction, string sql, byte expectedTableCount, params object[] parameters) {
                return DALUtils.GetDataSet(transaction, sql, CommandType.Text, expectedTableCount, 0, parameters);
            }
            public override DataSet GetDataSet(DbTransaction transaction, string sql, byte expectedTableCount, int commandTimeout, params object[] parameters) {
                return DALUtils.GetDataSet(transaction, sql, CommandType.Text, expectedTableCount, commandTimeout, parameters);
            }
            public override DataSet GetDataSet(DbCommand command, string sql, byte expectedTableCount, params object[] parameters) {
                return DALUtils.GetDataSet(command, sql, CommandType.Text, expectedTableCount, parameters);
            }
            /// <summary>
            /// The returned reader is open, and the caller must dispose it. The connection stays
            /// open after the reader closes.
            /// </summary>
            public override DbDataReader GetDataReader(DbConnection connection, string sql, params object[] parameters) {
                return DALUtils.GetDataReader(connection, sql, CommandType.Text, 0, parameters);
            }
            public override DbDataReader GetDataReader(DbConnection connection, string sql, int commandTimeout, params object[] parameters) {
                return DALUtils.GetDataReader(connection, sql, CommandType.Text, commandTimeout, parameters);
            }
            public override DbDataReader GetDataReader(DbTransaction transaction, string sql, params object[] parameters) {
                return DALUtils.GetDataReader(transaction, sql, CommandType.Text, 0, parameters);
            }
            public override DbDataReader GetDataReader(DbTransaction transaction, string sql, int commandTimeout, params object[] parameters) {
                return DALUtils.GetDataReader(transaction, sql, CommandType.Text, commandTimeout, parameters);
            }
            public override DbDataReader GetDataReader(DbCommand command, string sql, params object[] parameters) {
                return DALUtils.GetDataReader(command, sql, CommandType.Text, parameters);
            }
            /// <summary>
            /// Returns null for an empty result instead of throwing.
            /// </summary>
            public override DataRow GetDataRow(IDBConnectionProvider connectionProvider, string sql, params object[] parameters) {
                return DALUtils.GetDataRow(connectionProvider, sql, CommandType.Text, 0, parameters);
            }
            public override DataRow GetDataRow(IDBConnectionProvider connectionProvider, string sql, int commandTimeout, params object[] parameters) {
                return DALUtils.GetDataRow(connectionProvider, sql, CommandType.Text, commandTimeout, parameters);
            }
            public override DataRow GetDataRow(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, params object[] parameters) {
                return DALUtils.GetDataRow(connectionProvider, excludeFromDTC, sql, CommandType.Text, 0, parameters);
            }
            public override DataRow GetDataRow(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, int commandTimeout, params object[] parameters) {
                return DALUtils.GetDataRow(connectionProvider, excludeFromDTC, sql, CommandType.Text, commandTimeout, parameters);
            }
            public override DataRow GetDataRow(DbConnection connection, string sql, params object[] parameters) {
                return DALUtils.GetDataRow(connection, sql, CommandType.Text, 0, parameters);
            }
            public override DataRow GetDataRow(DbConnection connection, string sql, int commandTimeout, params object[] parameters) {
                return DALUtils.GetDataRow(connection, sql, CommandType.Text, commandTimeout, parameters);
            }
            public override DataRow GetDataRow(DbTransaction transaction, string sql, params object[] parameters) {
                return DALUtils.GetDataRow(transaction, sql, CommandType.Text, 0, parameters);
            }
            public override DataRow GetDataRow(DbTransaction transaction, string sql, int commandTimeout, params object[] parameters) {
                return DALUtils.GetDataRow(transaction, sql, CommandType.Text, commandTimeout, parameters);
            }
            public override DataRow GetDataRow(DbCommand command, string sql, params object[] parameters) {
                return DALUtils.GetDataRow(command, sql, CommandType.Text, parameters);
            }
            /// <summary>
            /// Load errors come back as an Exception whose message is the sql text.
            /// </summary>
            public override DataTable GetDataTable(IDBConnectionProvider connectionProvider, string sql, params object[] parameters) {
                return DALUtils.GetDataTable(connectionProvider, sql, CommandType.Text, 0, parameters);
            }
            public override DataTable GetDataTable(IDBConnectionProvider connectionProvider, string sql, int commandTimeout, params object[] parameters) {
                return DALUtils.GetDataTable(connectionProvider, sql, CommandType.Text, commandTimeout, parameters);
            }
            public override DataTable GetDataTable(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, params object[] parameters) {
                return DALUtils.GetDataTable(connectionProvider, excludeFromDTC, sql, CommandType.Text, 0, parameters);
            }
            public override DataTable GetDataTable(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, int commandTimeout, params object[] parameters) {
                return DALUtils.GetDataTable(connectionProvider, excludeFromDTC, sql, CommandType.Text, commandTimeout, parameters);
            }
            public override DataTable GetDataTable(DbConnection connection, string sql, params object[] parameters) {
                return DALUtils.GetDataTable(connection, sql, CommandType.Text, 0, parameters);
            }
            public override DataTable GetDataTable(DbConnection connection, string sql, int commandTimeout, params object[] parameters) {
                return DALUtils.GetDataTable(connection, sql, CommandType.Text, commandTimeout, parameters);
            }
            public override DataTable GetDataTable(DbTransaction transaction, string sql, params object[] parameters) {
                return DALUtils.GetDataTable(transaction, sql, CommandType.Text, 0, parameters);
            }
            public override DataTable GetDataTable(DbTransaction transaction, string sql, int commandTimeout, params object[] parameters) {
                return DALUtils.GetDataTable(transaction, sql, CommandType.Text, commandTimeout, parameters);
            }
            public override DataTable GetDataTable(DbCommand command, string sql, params object[] parameters) {
                return DALUtils.GetDataTable(command, sql, CommandType.Text, parameters);
            }
            /// <summary>
            /// Provider overloads here resolve to the static overload that takes an explicit
            /// timeout, so 0 flows through to the full overload as "keep the default".
            /// </summary>
            public override object GetScalar(IDBConnectionProvider connectionProvider, string sql, params object[] parameters) {
                return DALUtils.GetScalar(connectionProvider, sql, CommandType.Text, 0, parameters);
            }
            public override object GetScalar(IDBConnectionProvider connectionProvider, string sql, int commandTimeout, params object[] parameters) {
                return DALUtils.GetScalar(connectionProvider, sql, CommandType.Text, commandTimeout, parameters);
            }
            public override object GetScalar(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, params object[] parameters) {
                return DALUtils.GetScalar(connectionProvider, excludeFromDTC, sql, CommandType.Text, 0, parameters);
            }
            public override object GetScalar(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, int commandTimeout, params object[] parameters) {
                return DALUtils.GetScalar(connectionProvider, excludeFromDTC, sql, CommandType.Text, commandTimeout, parameters);
            }
            public override object GetScalar(DbConnection connection, string sql, params object[] parameters) {
                return DALUtils.GetScalar(connection, sql, CommandType.Text, 0, parameters);
            }
            public override object GetScalar(DbConnection connection, string sql, int commandTimeout, params object[] parameters) {
                return DALUtils.GetScalar(connection, sql, CommandType.Text, commandTimeout, parameters);
            }
            public override object GetScalar(DbTransaction transaction, string sql, params object[] parameters) {
                return DALUtils.GetScalar(transaction, sql, CommandType.Text, 0, parameters);
            }
            public override object GetScalar(DbTransaction transaction, string sql, int commandTimeout, params object[] parameters) {
                return DALUtils.GetScalar(transaction, sql, CommandType.Text, commandTimeout, parameters);
            }
            /// <summary>
            /// Sets the caller's command to Text and runs ExecuteScalar. The returned object may be
            /// null or DBNull.Value.
            /// </summary>
            public override object GetScalar(DbCommand command, string sql, params object[] parameters) {
                return DALUtils.GetScalar(command, sql, CommandType.Text, parameters);
            }
        }

        #endregion

        // ========================
        #region ProceduralDAL
        public sealed class ProceduralDAL : DAL {
            /// <summary>
            /// Each ProceduralDAL member forwards with CommandType.StoredProcedure. The string
            /// argument is a procedure name placed in CommandText, and the pairs become its named
            /// parameters. An empty name is rejected only on the ExecuteNonQuery,
            /// ExecuteNonQueryWithOutput, GetDataSet and GetScalar paths. The row, reader and table
            /// paths reject only null.
            /// </summary>
            public override int ExecuteNonQuery(IDBConnectionProvider connectionProvider, string procedureName, params object[] parameters) {
                return DALUtils.ExecuteNonQuery(connectionProvider, procedureName, CommandType.StoredProcedure, 0, parameters);
            }
            public override int ExecuteNonQuery(IDBConnectionProvider connectionProvider, string procedureName, int commandTimeout, params object[] parameters) {
                return DALUtils.ExecuteNonQuery(connectionProvider, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);
            }
            public override int ExecuteNonQuery(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string procedureName, params object[] parameters) {
                return DALUtils.ExecuteNonQuery(connectionProvider, excludeFromDTC, procedureName, CommandType.StoredProcedure, 0, parameters);
            }
            public override int ExecuteNonQuery(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string procedureName, int commandTimeout, params object[] parameters) {
                return DALUtils.ExecuteNonQuery(connectionProvider, excludeFromDTC, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);
            }
            /// <summary>
            /// Runs the procedure on the caller's open connection, outside the scope hook.
            /// </summary>
            public override int ExecuteNonQuery(DbConnection connection, string procedureName, params object[] parameters) {
                return DALUtils.ExecuteNonQuery(connection, procedureName, CommandType.StoredProcedure, 0, parameters);
            }
            public override int ExecuteNonQuery(DbConnection connection, string procedureName, int commandTimeout, params object[] parameters) {
                return DALUtils.ExecuteNonQuery(connection, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);
            }
            public override int ExecuteNonQuery(DbTransaction transaction, string procedureName, params object[] parameters) {
                return DALUtils.ExecuteNonQuery(transaction, procedureName, CommandType.StoredProcedure, 0, parameters);
            }
            public override int ExecuteNonQuery(DbTransaction transaction, string procedureName, int commandTimeout, params object[] parameters) {
                return DALUtils.ExecuteNonQuery(transaction, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);
            }
            /// <summary>
            /// Reconfigures the caller's command as a stored-procedure call; earlier parameters on
            /// it are not cleared.
            /// </summary>
            public override int ExecuteNonQuery(DbCommand command, string procedureName, params object[] parameters) {
                return DALUtils.ExecuteNonQuery(command, procedureName, CommandType.StoredProcedure, parameters);
            }
            /// <summary>
            /// Output overloads exist only on ProceduralDAL. Inputs arrive as name/value pairs, and
            /// outputParams are appended after them. After the call, the caller reads the output
            /// values from its own parameter objects. Overloads without excludeFromDTC pass false
            /// and join an active scope.
            /// </summary>
            public int ExecuteNonQueryWithOutput(IDBConnectionProvider connectionProvider, string procedureName, List<IDbDataParameter> outputParams, params object[] parameters) {
                return DALUtils.ExecuteNonQueryWithOutput(connectionProvider, procedureName, CommandType.StoredProcedure, outputParams, 0, parameters);
            }
            public int ExecuteNonQueryWithOutput(IDBConnectionProvider connectionProvider, string procedureName, List<IDbDataParameter> outputParams, int commandTimeout, params object[] parameters) {
                return DALUtils.ExecuteNonQueryWithOutput(connectionProvider, procedureName, CommandType.StoredProcedure, outputParams, commandTimeout, parameters);
            }
            public int ExecuteNonQueryWithOutput(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string procedureName, List<IDbDataParameter> outputParams, params object[] parameters) {
                return DALUtils.ExecuteNonQueryWithOutput(connectionProvider, excludeFromDTC, procedureName, CommandType.StoredProcedure, outputParams, 0, parameters);
            }
            /// <summary>
            /// The full form. A true excludeFromDTC skips the scope hook and passes the flag to the
            /// provider's CreateConnection.
            /// </summary>
            public int ExecuteNonQueryWithOutput(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string procedureName, List<IDbDataParameter> outputParams, int commandTimeout, params object[] parameters) {
                return DALUtils.ExecuteNonQueryWithOutput(connectionProvider, excludeFromDTC, procedureName, CommandType.StoredProcedure, outputParams, commandTimeout, parameters);
            }
            /// <summary>
            /// Connection and transaction forms do not consult the scope hook; the caller supplies
            /// the connection or transaction.
            /// </summary>
            public int ExecuteNonQueryWithOutput(DbConnection connection, string procedureName, List<IDbDataParameter> outputParams, params object[] parameters) {
                return DALUtils.ExecuteNonQueryWithOutput(connection, procedureName, CommandType.StoredProcedure, outputParams, 0, parameters);
            }
            public int ExecuteNonQueryWithOutput(DbConnection connection, string procedureName, List<IDbDataParameter> outputParams, int commandTimeout, params object[] parameters) {
                return DALUtils.ExecuteNonQueryWithOutput(connection, procedureName, CommandType.StoredProcedure, outputParams, commandTimeout, parameters);
            }
            public int ExecuteNonQueryWithOutput(DbTransaction transaction, string procedureName, List<IDbDataParameter> outputParams, params object[] parameters) {
                return DALUtils.ExecuteNonQueryWithOutput(transaction, procedureName, CommandType.StoredProcedure, outputParams, 0, parameters);
            }
            public int ExecuteNonQueryWithOutput(DbTransaction transaction, string procedureName, List<IDbDataParameter> outputParams, int commandTimeout, params object[] parameters) {
                return DALUtils.ExecuteNonQueryWithOutput(transaction, procedureName, CommandType.StoredProcedure, outputParams, commandTimeout, parameters);
            }
            /// <summary>
            /// The command form sets the caller's command to StoredProcedure, binds the input
            /// pairs, then appends outputParams.
            /// </summary>
            public int ExecuteNonQueryWithOutput(DbCommand command, string procedureName, List<IDbDataParameter> outputParams, params object[] parameters) {
                return DALUtils.ExecuteNonQueryWithOutput(command, procedureName, CommandType.StoredProcedure, outputParams, parameters);
            }
            /// <summary>
            /// The procedure name travels in sql. Each result set the procedure returns fills
            /// Table0, Table1 and so on, up to expectedTableCount names.
            /// </summary>
            public override DataSet GetDataSet(IDBConnectionProvider connectionProvider, string sql, byte expectedTableCount, params object[] parameters) {
                return DALUtils.GetDataSet(connectionProvider, sql, CommandType.StoredProcedure, expectedTableCount, 0, parameters);
            }
            public override DataSet GetDataSet(IDBConnectionProvider connectionProvider, string sql, byte expectedTableCount, int commandTimeout, params object[] parameters) {
                return DALUtils.GetDataSet(connectionProvider, sql, CommandType.StoredProcedure, expectedTableCount, commandTimeout, parameters);
            }
            public override DataSet GetDataSet(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, byte expectedTableCount, params object[] parameters) {
                return DALUtils.GetDataSet(connectionProvider, excludeFromDTC, sql, CommandType.StoredProcedure, expectedTableCount, 0, parameters);
            }
            public override DataSet GetDataSet(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, byte expectedTableCount, int commandTimeout, params object[] parameters) {
                return DALUtils.GetDataSet(connectionProvider, excludeFromDTC, sql, CommandType.StoredProcedure, expectedTableCount, commandTimeout, parameters);
            }
            public override DataSet GetDataSet(DbConnection connection, string sql, byte expectedTableCount, params object[] parameters) {
                return DALUtils.GetDataSet(connection, sql, CommandType.StoredProcedure, expectedTableCount, 0, parameters);
            }
            public override DataSet GetDataSet(DbConnection connection, string sql, byte expectedTableCount, int commandTimeout, params object[] parameters) {
                return DALUtils.GetDataSet(connection, sql, CommandType.StoredProcedure, expectedTableCount, commandTimeout, parameters);
            }
            public override DataSet GetDataSet(DbTransaction transaction, string sql, byte expectedTableCount, params object[] parameters) {
                return DALUtils.GetDataSet(transaction, sql, CommandType.StoredProcedure, expectedTableCount, 0, parameters);
            }
            public override DataSet GetDataSet(DbTransaction transaction, string sql, byte expectedTableCount, int commandTimeout, params object[] parameters) {
                return DALUtils.GetDataSet(transaction, sql, CommandType.StoredProcedure, expectedTableCount, commandTimeout, parameters);
            }
            public override DataSet GetDataSet(DbCommand command, string sql, byte expectedTableCount, params object[] parameters) {
                return DALUtils.GetDataSet(command, sql, CommandType.StoredProcedure, expectedTableCount, parameters);
            }
            /// <summary>
            /// Reader forms never close the connection, because they resolve to the static
            /// overloads with closeConnection false.
            /// </summary>
            public override DbDataReader GetDataReader(DbConnection connection, string procedureName, params object[] parameters) {
                return DALUtils.GetDataReader(connection, procedureName, CommandType.StoredProcedure, 0, parameters);
            }
            public override DbDataReader GetDataReader(DbConnection connection, string procedureName, int commandTimeout, params object[] parameters) {
                return DALUtils.GetDataReader(connection, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);
            }
            public override DbDataReader GetDataReader(DbTransaction transaction, string procedureName, params object[] parameters) {
                return DALUtils.GetDataReader(transaction, procedureName, CommandType.StoredProcedure, 0, parameters);
            }
            public override DbDataReader GetDataReader(DbTransaction transaction, string procedureName, int commandTimeout, params object[] parameters) {
                return DALUtils.GetDataReader(transaction, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);
            }
            public override DbDataReader GetDataReader(DbCommand command, string procedureName, params object[] parameters) {
                return DALUtils.GetDataReader(command, procedureName, CommandType.StoredProcedure, parameters);
            }
            /// <summary>
            /// Single-row forms return null when the procedure yields no rows.
            /// </summary>
            public override DataRow GetDataRow(IDBConnectionProvider connectionProvider, string procedureName, params object[] parameters) {
                return DALUtils.GetDataRow(connectionProvider, procedureName, CommandType.StoredProcedure, 0, parameters);
            }
            public override DataRow GetDataRow(IDBConnectionProvider connectionProvider, string procedureName, int commandTimeout, params object[] parameters) {
                return DALUtils.GetDataRow(connectionProvider, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);
            }
            public override DataRow GetDataRow(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string procedureName, params object[] parameters) {
                return DALUtils.GetDataRow(connectionProvider, excludeFromDTC, procedureName, CommandType.StoredProcedure, 0, parameters);
            }
            public override DataRow GetDataRow(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string procedureName, int commandTimeout, params object[] parameters) {
                return DALUtils.GetDataRow(connectionProvider, excludeFromDTC, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);
            }
            public override DataRow GetDataRow(DbConnection connection, string procedureName, params object[] parameters) {
                return DALUtils.GetDataRow(connection, procedureName, CommandType.StoredProcedure, 0, parameters);
            }
            public override DataRow GetDataRow(DbConnection connection, string procedureName, int commandTimeout, params object[] parameters) {
                return DALUtils.GetDataRow(connection, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);
            }
            public override DataRow GetDataRow(DbTransaction transaction, string procedureName, params object[] parameters) {
                return DALUtils.GetDataRow(transaction, procedureName, CommandType.StoredProcedure, 0, parameters);
            }
            public override DataRow GetDataRow(DbTransaction transaction, string procedureName, int commandTimeout, params object[] parameters) {
                return DALUtils.GetDataRow(transaction, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);
            }
            public override DataRow GetDataRow(DbCommand command, string procedureName, params object[] parameters) {
                return DALUtils.GetDataRow(command, procedureName, CommandType.StoredProcedure, parameters);
            }
            /// <summary>
            /// Table forms load the procedure's first result. Load errors arrive wrapped, with the
            /// procedure name as the message.
            /// </summary>
            public override DataTable GetDataTable(IDBConnectionProvider connectionProvider, string procedureName, params object[] parameters) {
                return DALUtils.GetDataTable(connectionProvider, procedureName, CommandType.StoredProcedure, 0, parameters);
            }
            public override DataTable GetDataTable(IDBConnectionProvider connectionProvider, string procedureName, int commandTimeout, params object[] parameters) {
                return DALUtils.GetDataTable(connectionProvider, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);
            }
            public override DataTable GetDataTable(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string procedureName, params object[] parameters) {
                return DALUtils.GetDataTable(connectionProvider, excludeFromDTC, procedureName, CommandType.StoredProcedure, 0, parameters);
            }
            public override DataTable GetDataTable(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string procedureName, int commandTimeout, params object[] parameters) {
                return DALUtils.GetDataTable(connectionProvider, excludeFromDTC, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);
            }
            public override DataTable GetDataTable(DbConnection connection, string procedureName, params object[] parameters) {
                return DALUtils.GetDataTable(connection, procedureName, CommandType.StoredProcedure, 0, parameters);
            }
            public override DataTable GetDataTable(DbConnection connection, string procedureName, int commandTimeout, params object[] parameters) {
                return DALUtils.GetDataTable(connection, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);
            }
            public override DataTable GetDataTable(DbTransaction transaction, string procedureName, params object[] parameters) {
                return DALUtils.GetDataTable(transaction, procedureName, CommandType.StoredProcedure, 0, parameters);
            }
            public override DataTable GetDataTable(DbTransaction transaction, string procedureName, int commandTimeout, params object[] parameters) {
                return DALUtils.GetDataTable(transaction, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);
            }
            public override DataTable GetDataTable(DbCommand command, string procedureName, params object[] parameters) {
                return DALUtils.GetDataTable(command, procedureName, CommandType.StoredProcedure, parameters);
            }
            /// <summary>
            /// Scalar forms return the first column of the first row the procedure selects, or null
            /// or DBNull.Value. They do not return the procedure's return value; reading that needs
            /// a parameter with ParameterDirection.ReturnValue passed through
            /// ExecuteNonQueryWithOutput.
            /// </summary>
            public override object GetScalar(IDBConnectionProvider connectionProvider, string procedureName, params object[] parameters) {
                return DALUtils.GetScalar(connectionProvider, procedureName, CommandType.StoredProcedure, 0, parameters);
            }
            public override object GetScalar(IDBConnectionProvider connectionProvider, string procedureName, int commandTimeout, params object[] parameters) {
                return DALUtils.GetScalar(connectionProvider, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);
            }
            public override object GetScalar(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string procedureName, params object[] parameters) {
                return DALUtils.GetScalar(connectionProvider, excludeFromDTC, procedureName, CommandType.StoredProcedure, 0, parameters);
            }
            public override object GetScalar(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string procedureName, int commandTimeout, params object[] parameters) {
                return DALUtils.GetScalar(connectionProvider, excludeFromDTC, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);
            }
            public override object GetScalar(DbConnection connection, string procedureName, params object[] parameters) {
                return DALUtils.GetScalar(connection, procedureName, CommandType.StoredProcedure, 0, parameters);
            }
            public override object GetScalar(DbConnection connection, string procedureName, int commandTimeout, params object[] parameters) {
                return DALUtils.GetScalar(connection, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);
            }
            public override object GetScalar(DbTransaction transaction, string procedureName, params object[] parameters) {
                return DALUtils.GetScalar(transaction, procedureName, CommandType.StoredProcedure, 0, parameters);
            }
            public override object GetScalar(DbTransaction transaction, string procedureName, int commandTimeout, params object[] parameters) {
                return DALUtils.GetScalar(transaction, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);
            }
            /// <summary>
            /// The command's type is overwritten with StoredProcedure even if the caller had set it
            /// to Text.
            /// </summary>
            public override object GetScalar(DbCommand command, string sql, params object[] parameters) {
                return DALUtils.GetScalar(command, sql, CommandType.StoredProcedure, parameters);
            }
        }
        #endregion
    }
}
