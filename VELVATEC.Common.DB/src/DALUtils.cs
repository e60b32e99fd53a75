/*
 * Runs SQL text or stored procedures through ADO.NET and returns a row count, DataSet, DataTable,
 * single DataRow, open reader or scalar. Each public overload ends in one DbCommand core per
 * result kind. That core sets CommandType and CommandText, turns a flat name/value array into
 * parameters through PopulateParameters, traces through DoTrace when a debugger is attached, then
 * executes. Provider overloads choose between a current LocalTransactionScope and a connection
 * opened for the call. Connection and transaction overloads create a disposable command and apply
 * a timeout only when it is positive. The static Inline and Procs instances offer the same calls
 * with the command type fixed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.Extensions.PCL;
using System.Diagnostics;

namespace VELVATEC.Common.DB
{
	[Obsolete("Use the DALUtils in DALRINOR.Common.DB.PCL")]
	public static partial class DALUtils
	{
		/// <summary>
		/// Built once when DALUtils is initialized and shared by all callers. Neither nested class
		/// declares fields, so one instance of each is enough.
		/// </summary>
		private static InlineSQLDAL _InlineSQLDAL = new InlineSQLDAL();
		private static ProceduralDAL _ProcedureDAL = new ProceduralDAL();

		/// <summary>
		/// Entry points for the object form. Inline sends sql as CommandType.Text and Procs as
		/// CommandType.StoredProcedure, and both end in the static overloads of this class.
		/// </summary>
		public static DALUtils.InlineSQLDAL Inline { get { return _InlineSQLDAL; } }
		public static DALUtils.ProceduralDAL Procs { get { return _ProcedureDAL; } }


		/// <summary>
		/// Writes one trace line naming the command text and its parameter array, for use while
		/// debugging. It reads the flat array as given, so names and values appear interleaved in
		/// their original order. It must run after CommandText is set, because that text is what it
		/// prints.
		/// </summary>
		private static void DoTrace(DbCommand command, params Object[] parameters)
		{
			// Without an attached debugger nothing is built or written, so normal runs pay only
			// for this check.
			if (System.Diagnostics.Debugger.IsAttached)
			{
                string traceValue = string.Empty;
                string val = string.Empty;
                // A null array leaves traceValue empty, so the line shows the command text
                // followed by empty parentheses.
                if (parameters != null)
                {
                    var sb = new System.Text.StringBuilder();
                    for (int i = 0; i < parameters.Length; i++)
                    {
                        // Null items print as the literal null; everything else goes through the
                        // ToSafeString extension.
                        val = parameters[i] == null ? "null" : parameters[i].ToSafeString();
                        if (sb.Length > 0)
                        {
                            sb.Append(",");
                        }
                        sb.Append(val);
                        // Stops collecting once the text passes 512 characters, so a very large
                        // array is not fully joined. Example: if the ninth piece takes the length
                        // from 500 to 540, the loop ends there and later items are never rendered.
                        if (sb.Length > 512)
                        {
                            break;
                        }
                    }
                    // The last piece can overshoot the limit, so the text is cut back to exactly
                    // 512 characters; the 540 characters in the example above become the first
                    // 512.
                    if (sb.Length > 512)
                    {
                        traceValue = sb.ToString().Substring(0, 512);
                    }
                    else
                    {
                        traceValue = sb.ToString();
                    }
                }
				// The category is the type name DALUtils. The message is the word Executing, the
				// command text, then the joined pieces inside parentheses.
				System.Diagnostics.Trace.WriteLine(string.Format("Executing {0}({1})", command.CommandText, traceValue), typeof(DALUtils).Name);
			}
		}

		#region ExecuteNonQuery

		/// <summary>
		/// Core for row-count execution; every other ExecuteNonQuery overload ends here. It
		/// validates its input, configures the caller's command in place, adds the parameters,
		/// traces and runs the command, and returns whatever the provider's ExecuteNonQuery
		/// reports. The command is not disposed here, so ownership stays with whoever created it.
		/// </summary>
		public static int ExecuteNonQuery(DbCommand command, string sql, CommandType sqlType, params Object[] parameters)
		{
			if (command == null) { throw new ArgumentNullException("command", "Parameter 'command' can not be null."); }

			// Both null and empty text are rejected here, each with an ArgumentNullException.
			if (string.IsNullOrEmpty(sql)) { throw new ArgumentNullException("procedureName", "Parameter 'procedureName' can not be null."); }
			// parameters must alternate name and value. Example: {"@Id", 7, "@Name", "x"} has
			// length 4 and yields two parameters. Length 3 would leave a name without a value, and
			// it is refused before the command is touched.
			if ((parameters != null) && (parameters.Length % 2) != 0) { throw new ArgumentException("Invalid number of parameters specified."); }

			// These settings and the added parameters stay on the passed command after the call,
			// so a reused command carries them into its next use.
			command.CommandType = sqlType;
			command.CommandText = sql;

			PopulateParameters(command, parameters);

			// Tracing comes before execution, so a failing statement still leaves its trace line.
			DoTrace(command, parameters);
			// The count is whatever the provider returns, for example the number of rows an UPDATE
			// affected.
			return command.ExecuteNonQuery();
		}

		/// <summary>
		/// Convenience overloads: a missing excludeFromDTC means false and a missing timeout means
		/// 0, both resolved in the provider method below.
		/// </summary>
		public static int ExecuteNonQuery(IDBConnectionProvider connectionProvider, string sql, CommandType sqlType, int commandTimeout, params Object[] parameters)
			=> ExecuteNonQuery(connectionProvider, false, sql, sqlType, commandTimeout, parameters);

		public static int ExecuteNonQuery(IDBConnectionProvider connectionProvider, string sql, CommandType sqlType, params Object[] parameters)
			=> ExecuteNonQuery(connectionProvider, false, sql, sqlType, parameters);

        public static int ExecuteNonQuery(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, CommandType sqlType, params Object[] parameters)
            => ExecuteNonQuery(connectionProvider, excludeFromDTC, sql, sqlType, 0, parameters);

        /// <summary>
        /// Picks where the statement runs. When a LocalTransactionScope is current and the caller
        /// has not opted out, a new scope object wraps connectionProvider and its connection is
        /// used. Otherwise a connection is created, opened, used and closed within this call.
        /// Either way the work ends in the DbConnection overload, so timeout handling and command
        /// disposal are the same in both branches.
        /// </summary>
        public static int ExecuteNonQuery(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, CommandType sqlType, int commandTimeout, params Object[] parameters)
        {
            if (connectionProvider == null) { throw new ArgumentNullException("connectionProvider", "Parameter 'connectionProvider' can not be null."); }

            int retVal = -1;
            // excludeFromDTC true skips the ambient scope even when one is defined, which forces a
            // separate connection.
            if (!excludeFromDTC && LocalTransactionScope.IsScopeCurrentlyDefined)
            {
                using (LocalTransactionScope lts = new LocalTransactionScope(connectionProvider))
                {
                    retVal = DALUtils.ExecuteNonQuery(lts.Connection, sql, sqlType, commandTimeout, parameters);
                    // Complete runs only if the statement returned without throwing. An exception
                    // leaves the using block with the scope disposed but not completed.
                    lts.Complete();
                }
            }
            else
            {
                // The provider's result is cast to DbConnection, so a provider returning another
                // IDbConnection type fails here with InvalidCastException. excludeFromDTC is
                // passed to CreateConnection as given.
                using (DbConnection conn = (DbConnection)connectionProvider.CreateConnection(excludeFromDTC))
                {
                    // Opened here because the DbConnection overload never opens the connection it
                    // receives.
                    conn.Open();
                    retVal = DALUtils.ExecuteNonQuery(conn, sql, sqlType, commandTimeout, parameters);
                    // Close is explicit on the normal path; if execution throws, the using block
                    // still disposes the connection.
                    conn.Close();
                }
            }
            return retVal;
        }

		/// <summary>
		/// Runs on the scope's connection with the command's default timeout and does not call
		/// Complete, so finishing the scope is the caller's job.
		/// </summary>
		public static int ExecuteNonQuery(LocalTransactionScope lts, string sql, CommandType sqlType, params Object[] parameters)
		{
			if (lts == null) { throw new ArgumentNullException("lts", "Parameter 'lts' can not be null."); }

			return DALUtils.ExecuteNonQuery(lts.Connection, sql, sqlType, parameters);
		}

		public static int ExecuteNonQuery(LocalTransactionScope lts, string sql, CommandType sqlType, int commandTimeout, params Object[] parameters)
		{
			if (lts == null) { throw new ArgumentNullException("lts", "Parameter 'lts' can not be null."); }

			return DALUtils.ExecuteNonQuery(lts.Connection, sql, sqlType, commandTimeout, parameters);
		}

		public static int ExecuteNonQuery(DbConnection connection, string sql, CommandType sqlType, params Object[] parameters)
			=> DALUtils.ExecuteNonQuery(connection, sql, sqlType, 0, parameters);

		/// <summary>
		/// Creates a command on the given connection, which is not opened here, and disposes that
		/// command once the row count is back.
		/// </summary>
		public static int ExecuteNonQuery(DbConnection connection, string sql, CommandType sqlType, int commandTimeout, params Object[] parameters)
		{
			if (connection == null) { throw new ArgumentNullException("connection", "Parameter 'connection' can not be null."); }

			int retVal = -1;
			using (DbCommand command = connection.CreateCommand())
			{
				// Only a positive timeout is applied; 0 or a negative value leaves the provider's
				// default CommandTimeout. Example: 30 sets 30 seconds, while 0 keeps the default.
				if (commandTimeout > 0)
				{
					command.CommandTimeout = commandTimeout;
				}
				// The command core does the validation; this layer only owns the command's
				// lifetime and timeout.
				retVal = ExecuteNonQuery(command, sql, sqlType, parameters);
			}
			return retVal;
		}

		public static int ExecuteNonQuery(DbTransaction transaction, string sql, CommandType sqlType, params Object[] parameters)
			=> ExecuteNonQuery(transaction, sql, sqlType, 0, parameters);

		/// <summary>
		/// Builds the command from transaction.Connection and enlists it before execution. Commit
		/// or rollback is left to the caller.
		/// </summary>
		public static int ExecuteNonQuery(DbTransaction transaction, string sql, CommandType sqlType, int commandTimeout, params Object[] parameters)
		{
			if (transaction == null) { throw new ArgumentNullException("transaction", "Parameter 'transaction' can not be null."); }

			int retVal = -1;
			using (DbCommand command = transaction.Connection.CreateCommand())
			{
				// Without this assignment the command would not be part of transaction.
				command.Transaction = transaction;
				if (commandTimeout > 0)
				{
					command.CommandTimeout = commandTimeout;
				}

				retVal = ExecuteNonQuery(command, sql, sqlType, parameters);
			}
			return retVal;
		}

		#endregion ExecuteNonQuery

		#region ExecuteNonQueryWithOutput

		/// <summary>
		/// Same steps as the ExecuteNonQuery core, plus caller-built parameters appended after the
		/// name/value ones. The objects in outputParams are added as they are, so the caller sets
		/// their Direction and reads their Value after the call returns. They are not listed by
		/// DoTrace, which only sees the name/value array.
		/// </summary>
		public static int ExecuteNonQueryWithOutput(DbCommand command, string sql, CommandType sqlType, List<IDbDataParameter> outputParams, params Object[] parameters)
		{
			if (command == null) { throw new ArgumentNullException("command", "Parameter 'command' can not be null."); }

			if (string.IsNullOrEmpty(sql)) { throw new ArgumentNullException("procedureName", "Parameter 'procedureName' can not be null."); }
			if ((parameters != null) && (parameters.Length % 2) != 0) { throw new ArgumentException("Invalid number of parameters specified."); }

			command.CommandType = sqlType;
			command.CommandText = sql;

			PopulateParameters(command, parameters);

			// A null list adds nothing, which makes the call equivalent to ExecuteNonQuery.
			if (outputParams != null)
			{
				foreach (IDbDataParameter param in outputParams)
				{
					// Appended after the name/value parameters, so the final collection lists
					// inputs first and output objects last.
					command.Parameters.Add(param);
				}
			}

			DoTrace(command, parameters);
			return command.ExecuteNonQuery();
		}

		/// <summary>
		/// Default chain: a missing excludeFromDTC means false and a missing timeout means 0, both
		/// ending in the provider method below.
		/// </summary>
		public static int ExecuteNonQueryWithOutput(IDBConnectionProvider connectionProvider, string sql, CommandType sqlType, List<IDbDataParameter> outputParams, int commandTimeout, params Object[] parameters)
            => ExecuteNonQueryWithOutput(connectionProvider, false, sql, sqlType, outputParams, commandTimeout, parameters);

		public static int ExecuteNonQueryWithOutput(IDBConnectionProvider connectionProvider, string sql, CommandType sqlType, List<IDbDataParameter> outputParams, params Object[] parameters)
            => ExecuteNonQueryWithOutput(connectionProvider, false, sql, sqlType, outputParams, parameters);

        public static int ExecuteNonQueryWithOutput(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, CommandType sqlType, List<IDbDataParameter> outputParams, params Object[] parameters)
            => ExecuteNonQueryWithOutput(connectionProvider, excludeFromDTC, sql, sqlType, outputParams, 0, parameters);

        /// <summary>
        /// Makes the same scope-or-new-connection choice as the ExecuteNonQuery provider method.
        /// The output parameter list travels unchanged to the DbConnection overload.
        /// </summary>
        public static int ExecuteNonQueryWithOutput(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, CommandType sqlType, List<IDbDataParameter> outputParams, int commandTimeout, params Object[] parameters)
        {
            if (connectionProvider == null) { throw new ArgumentNullException("connectionProvider", "Parameter 'connectionProvider' can not be null."); }

            int retVal = -1;
            if (!excludeFromDTC && LocalTransactionScope.IsScopeCurrentlyDefined)
            {
                using(LocalTransactionScope lts = new LocalTransactionScope(connectionProvider))
                {
                    retVal = ExecuteNonQueryWithOutput(lts.Connection, sql, sqlType, outputParams, commandTimeout, parameters);
                    lts.Complete();
                }
            }
            else
            {
                using(DbConnection conn = (DbConnection)connectionProvider.CreateConnection(excludeFromDTC))
                {
                    conn.Open();
                    retVal = ExecuteNonQueryWithOutput(conn, sql, sqlType, outputParams, commandTimeout, parameters);
                    conn.Close();
                }
            }
            return retVal;
        }

		/// <summary>
		/// Scope overload without a timeout; the scope is not completed here.
		/// </summary>
		public static int ExecuteNonQueryWithOutput(LocalTransactionScope lts, string sql, CommandType sqlType, List<IDbDataParameter> outputParams, params Object[] parameters)
		{
			if (lts == null) { throw new ArgumentNullException("lts", "Parameter 'lts' can not be null."); }

			return DALUtils.ExecuteNonQueryWithOutput(lts.Connection, sql, sqlType, outputParams, parameters);
		}

		public static int ExecuteNonQueryWithOutput(LocalTransactionScope lts, string sql, CommandType sqlType, List<IDbDataParameter> outputParams, int commandTimeout, params Object[] parameters)
		{
			if (lts == null) { throw new ArgumentNullException("lts", "Parameter 'lts' can not be null."); }

			return DALUtils.ExecuteNonQueryWithOutput(lts.Connection, sql, sqlType, outputParams, commandTimeout, parameters);
		}

		public static int ExecuteNonQueryWithOutput(DbConnection connection, string sql, CommandType sqlType, List<IDbDataParameter> outputParams, params Object[] parameters)
			=> DALUtils.ExecuteNonQueryWithOutput(connection, sql, sqlType, outputParams, 0, parameters);

		/// <summary>
		/// Creates and disposes a command on the open connection, applying the timeout only when it
		/// is positive.
		/// </summary>
		public static int ExecuteNonQueryWithOutput(DbConnection connection, string sql, CommandType sqlType, List<IDbDataParameter> outputParams, int commandTimeout, params Object[] parameters)
		{
			if (connection == null) { throw new ArgumentNullException("connection", "Parameter 'connection' can not be null."); }

			int retVal = -1;
			using (DbCommand command = connection.CreateCommand())
			{
				if (commandTimeout > 0)
				{
					command.CommandTimeout = commandTimeout;
				}
				retVal = ExecuteNonQueryWithOutput(command, sql, sqlType, outputParams, parameters);
			}
			return retVal;
		}

		public static int ExecuteNonQueryWithOutput(DbTransaction transaction, string sql, CommandType sqlType, List<IDbDataParameter> outputParams, params Object[] parameters)
			=> ExecuteNonQueryWithOutput(transaction, sql, sqlType, outputParams, 0, parameters);

		/// <summary>
		/// Enlists the command in transaction. Output values can be read as soon as this returns,
		/// before the transaction is committed.
		/// </summary>
		public static int ExecuteNonQueryWithOutput(DbTransaction transaction, string sql, CommandType sqlType, List<IDbDataParameter> outputParams, int commandTimeout, params Object[] parameters)
		{
			if (transaction == null) { throw new ArgumentNullException("transaction", "Parameter 'transaction' can not be null."); }

			int retVal = -1;
			using (DbCommand command = transaction.Connection.CreateCommand())
			{
				if (commandTimeout > 0)
				{
					command.CommandTimeout = commandTimeout;
				}
				command.Transaction = transaction;
				retVal = ExecuteNonQueryWithOutput(command, sql, sqlType, outputParams, parameters);
			}
			return retVal;
		}

		#endregion ExecuteNonQueryWithOutput

		#region get DataSet

		/// <summary>
		/// Loads every result set of the command into a new DataSet, naming the tables in order. As
		/// in the other cores, the command stays with the caller.
		/// </summary>
		public static DataSet GetDataSet(System.Data.Common.DbCommand command, string sql, CommandType sqlType, byte expectedTableCount, params Object[] parameters)
		{
			if (command == null) { throw new ArgumentNullException("command", "Parameter 'command' can not be null."); }

			if (string.IsNullOrEmpty(sql)) { throw new ArgumentNullException("procedureName", "Parameter 'procedureName' can not be null."); }
			if ((parameters != null) && (parameters.Length % 2) != 0) { throw new ArgumentException("Invalid number of parameters specified."); }

			command.CommandType = sqlType;
			command.CommandText = sql;

			PopulateParameters(command, parameters);

			DataSet retVal = new DataSet();
			// Names run Table0, Table1 and so on, up to expectedTableCount minus one. Example: 3
			// gives Table0, Table1 and Table2, matched to result sets in the order the query
			// returns them. Because the count is a byte, the loop stops at i = 255 at most,
			// without the counter wrapping.
			string[] tableNames = new string[expectedTableCount];
			for (byte i = 0; i < expectedTableCount; i++)
			{
				tableNames[i] = "Table" + i.ToString();
			}

			DoTrace(command, parameters);
			// The reader is disposed as soon as Load returns.
			using (DbDataReader reader = command.ExecuteReader())
			{
				// OverwriteChanges writes the loaded values as both current and original versions,
				// so the returned rows carry no pending changes.
				retVal.Load(reader, LoadOption.OverwriteChanges, tableNames);
			}
			return retVal;
		}

		public static DataSet GetDataSet(IDBConnectionProvider connectionProvider, string sql, CommandType sqlType, byte expectedTableCount, params Object[] parameters)
			=> GetDataSet(connectionProvider, false, sql, sqlType, expectedTableCount, 0, parameters);

		public static DataSet GetDataSet(IDBConnectionProvider connectionProvider, string sql, CommandType sqlType, byte expectedTableCount, int commandTimeout, params Object[] parameters)
			=> GetDataSet(connectionProvider, false, sql, sqlType, expectedTableCount, commandTimeout, parameters);

		public static DataSet GetDataSet(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, CommandType sqlType, byte expectedTableCount, params Object[] parameters)
			=> GetDataSet(connectionProvider, excludeFromDTC, sql, sqlType, expectedTableCount, 0, parameters);

		/// <summary>
		/// Same connection selection as ExecuteNonQuery. The initial empty DataSet is replaced by
		/// whichever branch runs.
		/// </summary>
		public static DataSet GetDataSet(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, CommandType sqlType, byte expectedTableCount, int commandTimeout, params Object[] parameters)
		{
			if (connectionProvider == null) { throw new ArgumentNullException("connectionProvider", "Parameter 'connectionProvider' can not be null."); }

			DataSet ds = new DataSet();
			if (!excludeFromDTC && LocalTransactionScope.IsScopeCurrentlyDefined)
			{
				using (LocalTransactionScope lts = new LocalTransactionScope(connectionProvider))
				{
					// Runs on the scope's connection with the given timeout, before the scope is
					// completed.
					ds = DALUtils.GetDataSet(lts.Connection, sql, sqlType, expectedTableCount, commandTimeout, parameters);
					lts.Complete();
				}
			}
			else
			{
				using (DbConnection conn = (DbConnection)connectionProvider.CreateConnection(excludeFromDTC))
				{
					conn.Open();
					ds = DALUtils.GetDataSet(conn, sql, sqlType, expectedTableCount, commandTimeout, parameters);
					conn.Close();
				}
			}
			return ds;
		}

		/// <summary>
		/// Uses lts.Connection with the default timeout and leaves the scope uncompleted.
		/// </summary>
		public static DataSet GetDataSet(LocalTransactionScope lts, string sql, CommandType sqlType, byte expectedTableCount, params Object[] parameters)
		{
			if (lts == null) { throw new ArgumentNullException("lts", "Parameter 'lts' can not be null."); }

			return DALUtils.GetDataSet(lts.Connection, sql, sqlType, expectedTableCount, parameters);
		}

		public static DataSet GetDataSet(LocalTransactionScope lts, string sql, CommandType sqlType, byte expectedTableCount, int commandTimeout, params Object[] parameters)
		{
			if (lts == null) { throw new ArgumentNullException("lts", "Parameter 'lts' can not be null."); }

			return DALUtils.GetDataSet(lts.Connection, sql, sqlType, expectedTableCount, commandTimeout, parameters);
		}

		public static DataSet GetDataSet(DbConnection connection, string sql, CommandType sqlType, byte expectedTableCount, params Object[] parameters)
			=> DALUtils.GetDataSet(connection, sql, sqlType, expectedTableCount, 0, parameters);

		/// <summary>
		/// Wraps the core in a per-call command on a connection that is already open.
		/// </summary>
		public static DataSet GetDataSet(DbConnection connection, string sql, CommandType sqlType, byte expectedTableCount, int commandTimeout, params Object[] parameters)
		{
			if (connection == null) { throw new ArgumentNullException("connection", "Parameter 'connection' can not be null."); }

			DataSet retVal = null;
			using (DbCommand command = connection.CreateCommand())
			{
				if (commandTimeout > 0)
				{
					command.CommandTimeout = commandTimeout;
				}
				retVal = GetDataSet(command, sql, sqlType, expectedTableCount, parameters);
			}
			return retVal;
		}

		public static DataSet GetDataSet(DbTransaction transaction, string sql, CommandType sqlType, byte expectedTableCount, params Object[] parameters)
			=> GetDataSet(transaction, sql, sqlType, expectedTableCount, 0, parameters);

		/// <summary>
		/// Runs inside transaction. The DataSet is fully filled before this returns, so it stays
		/// usable after commit or rollback.
		/// </summary>
		public static DataSet GetDataSet(DbTransaction transaction, string sql, CommandType sqlType, byte expectedTableCount, int commandTimeout, params Object[] parameters)
		{
			if (transaction == null) { throw new ArgumentNullException("transaction", "Parameter 'transaction' can not be null."); }

			DataSet retVal = null;
			using (DbCommand command = transaction.Connection.CreateCommand())
			{
				if (commandTimeout > 0)
				{
					command.CommandTimeout = commandTimeout;
				}
				command.Transaction = transaction;
				retVal = GetDataSet(command, sql, sqlType, expectedTableCount, parameters);
			}
			return retVal;
		}

		#endregion get DataSet

		#region Get DataRow

		/// <summary>
		/// Returns only the first row of the first result, or null when there is none. The row
		/// stays attached to the local DataTable it was loaded into, which remains reachable
		/// through its Table property.
		/// </summary>
		public static DataRow GetDataRow(DbCommand command, string sql, CommandType sqlType, params Object[] parameters)
		{
			if (command == null) { throw new ArgumentNullException("command", "Parameter 'command' can not be null."); }

			// Unlike the ExecuteNonQuery core, only null is rejected here; an empty string reaches
			// the provider.
			if (sql == null) { throw new ArgumentNullException("sql", "Parameter 'sql' can not be null."); }
			if ((parameters != null) && (parameters.Length % 2) != 0) { throw new ArgumentException("Invalid number of parameters specified."); }

			command.CommandType = sqlType;
			command.CommandText = sql;

			PopulateParameters(command, parameters);

			DataRow retVal = null;
			using (DataTable dt = new DataTable())
			{
				DoTrace(command, parameters);
				// CommandBehavior.SingleRow asks the provider for at most one row, so Load
				// normally yields zero or one row. Index 0 is read only when Count is above zero.
				using (DbDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow))
				{
					// Load builds the table's columns from the reader's schema before adding the
					// row.
					dt.Load(reader);
					if (dt.Rows.Count > 0)
					{
						retVal = dt.Rows[0];
					}
				}
			}
			return retVal;
		}

		public static DataRow GetDataRow(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, CommandType sqlType, params Object[] parameters)
			=> GetDataRow(connectionProvider, excludeFromDTC, sql, sqlType, 0, parameters);

		/// <summary>
		/// Connection selection follows the ExecuteNonQuery provider method. With an active scope,
		/// the row is read on the scope's connection and the inner scope is completed.
		/// </summary>
		public static DataRow GetDataRow(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, CommandType sqlType, int commandTimeout, params Object[] parameters)
		{
			if (connectionProvider == null) { throw new ArgumentNullException("connectionProvider", "Parameter 'connectionProvider' can not be null."); }

			DataRow retVal = null;
			if (!excludeFromDTC && LocalTransactionScope.IsScopeCurrentlyDefined)
			{
				using (LocalTransactionScope lts = new LocalTransactionScope(connectionProvider))
				{
					retVal = GetDataRow(lts.Connection, sql, sqlType, commandTimeout, parameters);
					lts.Complete();
				}
			}
			else
			{
				using (DbConnection conn = (DbConnection)connectionProvider.CreateConnection(excludeFromDTC))
				{
					conn.Open();
					retVal = GetDataRow(conn, sql, sqlType, commandTimeout, parameters);
					conn.Close();
				}
			}
			return retVal;
		}

		public static DataRow GetDataRow(IDBConnectionProvider connectionProvider, string sql, CommandType sqlType, params Object[] parameters)
			=> GetDataRow(connectionProvider, false, sql, sqlType, parameters);

		public static DataRow GetDataRow(IDBConnectionProvider connectionProvider, string sql, CommandType sqlType, int commandTimeout, params Object[] parameters)
			=> GetDataRow(connectionProvider, false, sql, sqlType, commandTimeout, parameters);

		/// <summary>
		/// Reads on lts.Connection without completing the scope.
		/// </summary>
		public static DataRow GetDataRow(LocalTransactionScope lts, string sql, CommandType sqlType, params Object[] parameters)
		{
			if (lts == null) { throw new ArgumentNullException("lts", "Parameter 'lts' can not be null."); }

			return DALUtils.GetDataRow(lts.Connection, sql, sqlType, parameters);
		}

		public static DataRow GetDataRow(LocalTransactionScope lts, string sql, CommandType sqlType, int commandTimeout, params Object[] parameters)
		{
			if (lts == null) { throw new ArgumentNullException("lts", "Parameter 'lts' can not be null."); }

			return DALUtils.GetDataRow(lts.Connection, sql, sqlType, commandTimeout, parameters);
		}

		public static DataRow GetDataRow(DbConnection connection, string sql, CommandType sqlType, params Object[] parameters)
			=> DALUtils.GetDataRow(connection, sql, sqlType, 0, parameters);

		/// <summary>
		/// Per-call command on the open connection; only a positive timeout is applied.
		/// </summary>
		public static DataRow GetDataRow(DbConnection connection, string sql, CommandType sqlType, int commandTimeout, params Object[] parameters)
		{
			if (connection == null) { throw new ArgumentNullException("connection", "Parameter 'connection' can not be null."); }

			DataRow retVal = null;
			using (DbCommand command = connection.CreateCommand())
			{
				if (commandTimeout > 0)
				{
					command.CommandTimeout = commandTimeout;
				}
				retVal = GetDataRow(command, sql, sqlType, parameters);
			}

			return retVal;
		}

		public static DataRow GetDataRow(DbTransaction transaction, string sql, CommandType sqlType, params Object[] parameters)
			=> GetDataRow(transaction, sql, sqlType, 0, parameters);

		/// <summary>
		/// Reads within transaction, so uncommitted changes made in it are visible to the query.
		/// </summary>
		public static DataRow GetDataRow(DbTransaction transaction, string sql, CommandType sqlType, int commandTimeout, params Object[] parameters)
		{
			if (transaction == null) { throw new ArgumentNullException("transaction", "Parameter 'transaction' can not be null."); }

			DataRow retVal = null;
			using (DbCommand command = transaction.Connection.CreateCommand())
			{
				command.Transaction = transaction;
				if (commandTimeout > 0)
				{
					command.CommandTimeout = commandTimeout;
				}
				retVal = GetDataRow(command, sql, sqlType, parameters);
			}

			return retVal;
		}

		#endregion Get DataRow

		#region get DataReader

		/// <summary>
		/// Executes the command and hands back the open reader, which the caller must read and
		/// dispose. With closeConnection true, the reader is opened with
		/// CommandBehavior.CloseConnection, so closing it also closes the command's connection.
		/// Otherwise the connection stays open for the caller.
		/// </summary>
		public static DbDataReader GetDataReader(DbCommand command, string sql, CommandType sqlType, bool closeConnection, params Object[] parameters)
		{
			if (command == null) { throw new ArgumentNullException("command", "Parameter 'command' can not be null."); }

			// Only null is rejected; empty text goes to the provider.
			if (sql == null) { throw new ArgumentNullException("sql", "Parameter 'sql' can not be null."); }
			if ((parameters != null) && (parameters.Length % 2) != 0) { throw new ArgumentException("Invalid number of parameters specified."); }

			command.CommandType = sqlType;
			command.CommandText = sql;

			PopulateParameters(command, parameters);

			DoTrace(command, parameters);
			if (closeConnection)
			{
				return command.ExecuteReader(CommandBehavior.CloseConnection);
			}
			else
			{
				return command.ExecuteReader();
			}
		}

		/// <summary>
		/// Default form: the connection stays open when the reader is closed.
		/// </summary>
		public static DbDataReader GetDataReader(DbCommand command, string sql, CommandType sqlType, params Object[] parameters)
			=> GetDataReader(command, sql, sqlType, false, parameters);

		/// <summary>
		/// The caller supplies the open connection and decides through closeConnection whether
		/// closing the reader also closes that connection.
		/// </summary>
		public static DbDataReader GetDataReader(DbConnection connection, string sql, CommandType sqlType, int commandTimeout, bool closeConnection, params Object[] parameters)
		{
			if (connection == null) { throw new ArgumentNullException("connection", "Parameter 'connection' can not be null."); }

			using (DbCommand command = connection.CreateCommand())
			{
				if (commandTimeout > 0)
				{
					command.CommandTimeout = commandTimeout;
				}

				return GetDataReader(command, sql, sqlType, closeConnection, parameters);
			}
		}

		public static DbDataReader GetDataReader(DbConnection connection, string sql, CommandType sqlType, int commandTimeout, params Object[] parameters)
			=> GetDataReader(connection, sql, sqlType, commandTimeout, false, parameters);

		public static DbDataReader GetDataReader(DbTransaction transaction, string sql, CommandType sqlType, params Object[] parameters)
			=> GetDataReader(transaction, sql, sqlType, 0, parameters);

		/// <summary>
		/// Enlists the command in transaction and returns the reader with closeConnection false, so
		/// the transaction's connection stays open after the reader closes.
		/// </summary>
		public static DbDataReader GetDataReader(DbTransaction transaction, string sql, CommandType sqlType, int commandTimeout, params Object[] parameters)
		{
			if (transaction == null) { throw new ArgumentNullException("transaction", "Parameter 'transaction' can not be null."); }

			using (DbCommand command = transaction.Connection.CreateCommand())
			{
				command.Transaction = transaction;
				if (commandTimeout > 0)
				{
					command.CommandTimeout = commandTimeout;
				}

				return GetDataReader(command, sql, sqlType, parameters);
			}
		}

		#endregion get DataReader

		#region GetDataTable

		/// <summary>
		/// Loads the first result set into a new DataTable and disposes the reader. Only a null sql
		/// is rejected, so empty text is passed to the provider.
		/// </summary>
		public static DataTable GetDataTable(DbCommand command, string sql, CommandType sqlType, params Object[] parameters)
		{
			if (command == null) { throw new ArgumentNullException("command", "Parameter 'command' can not be null."); }

			if (sql == null) { throw new ArgumentNullException("sql", "Parameter 'sql' can not be null."); }
			if ((parameters != null) && (parameters.Length % 2) != 0) { throw new ArgumentException("Invalid number of parameters specified."); }

			command.CommandType = sqlType;
			command.CommandText = sql;

			PopulateParameters(command, parameters);

			DataTable retVal = new DataTable();

			DoTrace(command, parameters);
			using (DbDataReader reader = command.ExecuteReader())
			{
				retVal.Load(reader);
			}
			return retVal;
		}

		public static DataTable GetDataTable(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, CommandType sqlType, params Object[] parameters)
			=> GetDataTable(connectionProvider, excludeFromDTC, sql, sqlType, 0, parameters);

		/// <summary>
		/// Same connection choice as the other provider methods. The pre-built empty table is
		/// replaced by the result of whichever branch runs.
		/// </summary>
		public static DataTable GetDataTable(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, CommandType sqlType, int commandTimeout, params Object[] parameters)
		{
			if (connectionProvider == null) { throw new ArgumentNullException("connectionProvider", "Parameter 'connectionProvider' can not be null."); }

			DataTable retVal = new DataTable();
			if (!excludeFromDTC && LocalTransactionScope.IsScopeCurrentlyDefined)
			{
				using (LocalTransactionScope lts = new LocalTransactionScope(connectionProvider))
				{
					retVal = GetDataTable(lts.Connection, sql, sqlType, commandTimeout, parameters);
					lts.Complete();
				}
			}
			else
			{
				using (DbConnection conn = (DbConnection)connectionProvider.CreateConnection(excludeFromDTC))
				{
					conn.Open();
					retVal = GetDataTable(conn, sql, sqlType, commandTimeout, parameters);
					conn.Close();
				}
			}
			return retVal;
		}

		public static DataTable GetDataTable(IDBConnectionProvider connectionProvider, string sql, CommandType sqlType, params Object[] parameters)
			=> GetDataTable(connectionProvider, false, sql, sqlType, parameters);

		public static DataTable GetDataTable(IDBConnectionProvider connectionProvider, string sql, CommandType sqlType, int commandTimeout, params Object[] parameters)
			=> GetDataTable(connectionProvider, false, sql, sqlType, commandTimeout, parameters);

		/// <summary>
		/// Reads on lts.Connection and does not complete the scope.
		/// </summary>
		public static DataTable GetDataTable(LocalTransactionScope lts, string sql, CommandType sqlType, params Object[] parameters)
		{
			if (lts == null) { throw new ArgumentNullException("lts", "Parameter 'lts' can not be null."); }

			return DALUtils.GetDataTable(lts.Connection, sql, sqlType, parameters);
		}

		public static DataTable GetDataTable(LocalTransactionScope lts, string sql, CommandType sqlType, int commandTimeout, params Object[] parameters)
		{
			if (lts == null) { throw new ArgumentNullException("lts", "Parameter 'lts' can not be null."); }

			return DALUtils.GetDataTable(lts.Connection, sql, sqlType, commandTimeout, parameters);
		}

		public static DataTable GetDataTable(DbConnection connection, string sql, CommandType sqlType, params Object[] parameters)
			=> DALUtils.GetDataTable(connection, sql, sqlType, 0, parameters);

		/// <summary>
		/// Per-call command on a connection that is already open.
		/// </summary>
		public static DataTable GetDataTable(DbConnection connection, string sql, CommandType sqlType, int commandTimeout, params Object[] parameters)
		{
			if (connection == null) { throw new ArgumentNullException("connection", "Parameter 'connection' can not be null."); }

			DataTable retVal = null;
			using (DbCommand command = connection.CreateCommand())
			{
				if (commandTimeout > 0)
				{
					command.CommandTimeout = commandTimeout;
				}
				retVal = GetDataTable(command, sql, sqlType, parameters);
			}
			return retVal;
		}

		public static DataTable GetDataTable(DbTransaction transaction, string sql, CommandType sqlType, params Object[] parameters)
			=> GetDataTable(transaction, sql, sqlType, 0, parameters);

		/// <summary>
		/// The command is enlisted in transaction, and the table is fully loaded before the method
		/// returns.
		/// </summary>
		public static DataTable GetDataTable(DbTransaction transaction, string sql, CommandType sqlType, int commandTimeout, params Object[] parameters)
		{
			if (transaction == null) { throw new ArgumentNullException("transaction", "Parameter 'transaction' can not be null."); }

			DataTable retVal = null;
			using (DbCommand command = transaction.Connection.CreateCommand())
			{
				command.Transaction = transaction;
				if (commandTimeout > 0)
				{
					command.CommandTimeout = commandTimeout;
				}
				retVal = GetDataTable(command, sql, sqlType, parameters);
			}
			return retVal;
		}

		#endregion GetDataTable()

		#region GetScalar

		/// <summary>
		/// Runs the command with ExecuteScalar, which returns the first column of the first row and
		/// ignores the rest; a query with no rows gives null. Both null and empty sql throw
		/// ArgumentNullException.
		/// </summary>
		public static object GetScalar(DbCommand command, string sql, CommandType sqlType, params Object[] parameters)
		{
			if (command == null) { throw new ArgumentNullException("command", "Parameter 'command' can not be null."); }

			if (string.IsNullOrEmpty(sql)) { throw new ArgumentNullException("procedureName", "Parameter 'procedureName' can not be null."); }
			if ((parameters != null) && (parameters.Length % 2) != 0) { throw new ArgumentException("Invalid number of parameters specified."); }

			command.CommandType = sqlType;
			command.CommandText = sql;

			PopulateParameters(command, parameters);

			DoTrace(command, parameters);
			return command.ExecuteScalar();
		}

		public static object GetScalar(IDBConnectionProvider connectionProvider, string sql, CommandType sqlType, params Object[] parameters)
			=> GetScalar(connectionProvider, false, sql, sqlType, 0, parameters);

		public static object GetScalar(IDBConnectionProvider connectionProvider, string sql, CommandType sqlType, int commandTimeout, params Object[] parameters)
			=> GetScalar(connectionProvider, false, sql, sqlType, commandTimeout, parameters);

		public static object GetScalar(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, CommandType sqlType, params Object[] parameters)
			=> GetScalar(connectionProvider, excludeFromDTC, sql, sqlType, 0, parameters);

		/// <summary>
		/// Same connection choice as the other provider methods. The scalar comes from the scope's
		/// connection when a scope is active and not excluded.
		/// </summary>
		public static object GetScalar(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, CommandType sqlType, int commandTimeout, params Object[] parameters)
		{
			if (connectionProvider == null) { throw new ArgumentNullException("connectionProvider", "Parameter 'connectionProvider' can not be null."); }

			object retVal = null;
			if (!excludeFromDTC && LocalTransactionScope.IsScopeCurrentlyDefined)
			{
				using (LocalTransactionScope lts = new LocalTransactionScope(connectionProvider))
				{
					retVal = GetScalar(lts.Connection, sql, sqlType, commandTimeout, parameters);
					lts.Complete();
				}
			}
			else
			{
				using (DbConnection conn = (DbConnection)connectionProvider.CreateConnection(excludeFromDTC))
				{
					conn.Open();
					retVal = GetScalar(conn, sql, sqlType, commandTimeout, parameters);
					conn.Close();
				}
			}
			return retVal;
		}

		/// <summary>
		/// This form reads lts.Connection without its own null check, so a null lts raises
		/// NullReferenceException here rather than the ArgumentNullException of the timeout form.
		/// </summary>
		public static object GetScalar(LocalTransactionScope lts, string sql, CommandType sqlType, params Object[] parameters)
			=> GetScalar(lts.Connection, sql, sqlType, 0, parameters);

		public static object GetScalar(LocalTransactionScope lts, string sql, CommandType sqlType, int commandTimeout, params Object[] parameters)
		{
			if (lts == null) { throw new ArgumentNullException("lts", "Parameter 'lts' can not be null."); }

			return DALUtils.GetScalar(lts.Connection, sql, sqlType, commandTimeout, parameters);
		}

		public static object GetScalar(DbConnection connection, string sql, CommandType sqlType, params Object[] parameters)
			=> GetScalar(connection, sql, sqlType, 0, parameters);

		/// <summary>
		/// Per-call command on the open connection; only a positive timeout is applied.
		/// </summary>
		public static object GetScalar(DbConnection connection, string sql, CommandType sqlType, int commandTimeout, params Object[] parameters)
		{
			if (connection == null) { throw new ArgumentNullException("connection", "Parameter 'connection' can not be null."); }

			object retVal = null;
			using (DbCommand command = connection.CreateCommand())
			{
				if (commandTimeout > 0)
				{
					command.CommandTimeout = commandTimeout;
				}
				retVal = GetScalar(command, sql, sqlType, parameters);
			}
			return retVal;
		}

		public static object GetScalar(DbTransaction transaction, string sql, CommandType sqlType, params Object[] parameters)
			=> GetScalar(transaction, sql, sqlType, 0, parameters);

		/// <summary>
		/// Applies the timeout, then the transaction, then calls the scalar core. The transaction
		/// stays open for the caller.
		/// </summary>
		public static object GetScalar(DbTransaction transaction, string sql, CommandType sqlType, int commandTimeout, params Object[] parameters)
		{
			if (transaction == null) { throw new ArgumentNullException("transaction", "Parameter 'transaction' can not be null."); }

			object retVal = null;
			using (DbCommand command = transaction.Connection.CreateCommand())
			{
				if (commandTimeout > 0)
				{
					command.CommandTimeout = commandTimeout;
				}
				command.Transaction = transaction;
				retVal = GetScalar(command, sql, sqlType, parameters);
			}
			return retVal;
		}

		#endregion GetScalar

		#region Utilities

		private static void PopulateParameters(DbCommand command, params Object[] parameters)
		{
			if (parameters == null) { return; }

			for (int i = 0; i < parameters.Length; i += 2)
			{
				// A name that is not a string fails this cast with InvalidCastException; a null
				// name passes as a null string to AddParameterWithValue.
				string parameterName = (string)parameters[i];
				Object parameterValue = parameters[i + 1];
				command.AddParameterWithValue(parameterName, parameterValue);
			}
		}

		#endregion Utilities
	}
}
