/*
 * Gives the static DALUtils calls an object form with the command type fixed, so callers pass no
 * CommandType. The abstract DAL lists the overload set shared by both variants. InlineSQLDAL
 * forwards every member with CommandType.Text and ProceduralDAL with CommandType.StoredProcedure,
 * and ProceduralDAL alone adds the ExecuteNonQueryWithOutput family. Members without a timeout
 * parameter, other than the DbCommand ones, forward 0, which the static layer treats as keeping
 * the command's default timeout. None of the three classes declares fields, so the single
 * instances behind DALUtils.Inline and DALUtils.Procs serve all callers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using DALRINOR.Common.DB.PCL;

namespace VELVATEC.Common.DB
{
	public static partial class DALUtils
	{
		#region DAL

		/// <summary>
		/// Declares the overload matrix shared by both command-type variants. Each result kind is
		/// offered over a connection provider, a LocalTransactionScope, an open DbConnection, a
		/// DbTransaction and a prepared DbCommand, with and without a timeout. Reader members take
		/// only a connection, a transaction or a command, so this layer never returns a reader over
		/// a connection it opens and closes itself. In every member, parameters is the flat
		/// alternating name/value array the static layer validates.
		/// </summary>
		public abstract class DAL
		{
			#region ExecuteNonQuery

			/// <summary>
			/// Provider forms let the static layer decide whether to join a current
			/// LocalTransactionScope.
			/// </summary>
			public abstract int ExecuteNonQuery(IDBConnectionProvider connectionProvider, string sql, params Object[] parameters);
			/// <summary>
			/// The timeout lets a long statement run past the provider's default CommandTimeout; 0
			/// keeps that default.
			/// </summary>
			public abstract int ExecuteNonQuery(IDBConnectionProvider connectionProvider, string sql, int commandTimeout, params Object[] parameters);
			/// <summary>
			/// excludeFromDTC true bypasses any current LocalTransactionScope and gives the
			/// statement its own connection, opened and closed inside the call.
			/// </summary>
			public abstract int ExecuteNonQuery(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, params Object[] parameters);
			/// <summary>
			/// All four provider forms end in the same static method; this one sets both options
			/// explicitly.
			/// </summary>
			public abstract int ExecuteNonQuery(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, int commandTimeout, params Object[] parameters);

			/// <summary>
			/// Scope forms run on lts.Connection and leave completing the scope to the caller.
			/// </summary>
			public abstract int ExecuteNonQuery(LocalTransactionScope lts, string sql, params Object[] parameters);
			public abstract int ExecuteNonQuery(LocalTransactionScope lts, string sql, int commandTimeout, params Object[] parameters);

			/// <summary>
			/// Connection forms expect a connection that is already open; nothing in the chain
			/// opens it.
			/// </summary>
			public abstract int ExecuteNonQuery(DbConnection connection, string sql, params Object[] parameters);
			public abstract int ExecuteNonQuery(DbConnection connection, string sql, int commandTimeout, params Object[] parameters);

			/// <summary>
			/// Transaction forms attach the transaction to the created command and use its
			/// Connection.
			/// </summary>
			public abstract int ExecuteNonQuery(DbTransaction transaction, string sql, params Object[] parameters);
			public abstract int ExecuteNonQuery(DbTransaction transaction, string sql, int commandTimeout, params Object[] parameters);

			/// <summary>
			/// The command form reuses the caller's command as it is, including its timeout, and
			/// does not dispose it.
			/// </summary>
			public abstract int ExecuteNonQuery(DbCommand command, string sql, params Object[] parameters);

			#endregion ExecuteNonQuery

			#region GetDataSet

			/// <summary>
			/// expectedTableCount is a byte, so at most 255 result sets get names, Table0 through
			/// Table254.
			/// </summary>
			public abstract DataSet GetDataSet(IDBConnectionProvider connectionProvider, string sql, byte expectedTableCount, params Object[] parameters);
			public abstract DataSet GetDataSet(IDBConnectionProvider connectionProvider, string sql, byte expectedTableCount, int commandTimeout, params Object[] parameters);
			/// <summary>
			/// The excludeFromDTC forms make the same connection choice as ExecuteNonQuery.
			/// </summary>
			public abstract DataSet GetDataSet(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, byte expectedTableCount, params Object[] parameters);
			public abstract DataSet GetDataSet(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, byte expectedTableCount, int commandTimeout, params Object[] parameters);

			/// <summary>
			/// Scope forms fill the DataSet on lts.Connection without completing lts.
			/// </summary>
			public abstract DataSet GetDataSet(LocalTransactionScope lts, string sql, byte expectedTableCount, params Object[] parameters);
			public abstract DataSet GetDataSet(LocalTransactionScope lts, string sql, byte expectedTableCount, int commandTimeout, params Object[] parameters);

			/// <summary>
			/// Connection forms need an open connection and leave it open.
			/// </summary>
			public abstract DataSet GetDataSet(DbConnection connection, string sql, byte expectedTableCount, params Object[] parameters);
			public abstract DataSet GetDataSet(DbConnection connection, string sql, byte expectedTableCount, int commandTimeout, params Object[] parameters);

			/// <summary>
			/// Transaction forms fill the DataSet inside the transaction.
			/// </summary>
			public abstract DataSet GetDataSet(DbTransaction transaction, string sql, byte expectedTableCount, params Object[] parameters);
			public abstract DataSet GetDataSet(DbTransaction transaction, string sql, byte expectedTableCount, int commandTimeout, params Object[] parameters);

			/// <summary>
			/// The command form configures the caller's command and leaves its disposal to the
			/// caller.
			/// </summary>
			public abstract DataSet GetDataSet(DbCommand command, string sql, byte expectedTableCount, params Object[] parameters);

			#endregion GetDataSet

			#region GetDataReader

			/// <summary>
			/// Reader forms return an object still bound to an open connection, so the caller
			/// disposes the reader when done.
			/// </summary>
			public abstract DbDataReader GetDataReader(DbConnection connection, string sql, params Object[] parameters);
			public abstract DbDataReader GetDataReader(DbConnection connection, string sql, int commandTimeout, params Object[] parameters);

			/// <summary>
			/// Transaction forms keep the connection open after the reader closes, so later
			/// statements in the same transaction can still run.
			/// </summary>
			public abstract DbDataReader GetDataReader(DbTransaction transaction, string sql, params Object[] parameters);
			public abstract DbDataReader GetDataReader(DbTransaction transaction, string sql, int commandTimeout, params Object[] parameters);

			/// <summary>
			/// Command form: the reader comes from the caller's own command.
			/// </summary>
			public abstract DbDataReader GetDataReader(DbCommand command, string sql, params Object[] parameters);

			#endregion GetDataReader

			#region GetDataRow

			/// <summary>
			/// Single-row forms return null when the query yields no rows.
			/// </summary>
			public abstract DataRow GetDataRow(IDBConnectionProvider connectionProvider, string sql, params Object[] parameters);
			public abstract DataRow GetDataRow(IDBConnectionProvider connectionProvider, string sql, int commandTimeout, params Object[] parameters);
			/// <summary>
			/// The excludeFromDTC variants choose the connection the same way the provider
			/// row-count members do.
			/// </summary>
			public abstract DataRow GetDataRow(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, params Object[] parameters);
			public abstract DataRow GetDataRow(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, int commandTimeout, params Object[] parameters);

			/// <summary>
			/// Scope forms query lts.Connection; lts itself is not completed.
			/// </summary>
			public abstract DataRow GetDataRow(LocalTransactionScope lts, string sql, params Object[] parameters);
			public abstract DataRow GetDataRow(LocalTransactionScope lts, string sql, int commandTimeout, params Object[] parameters);

			/// <summary>
			/// Connection forms use the open connection as passed.
			/// </summary>
			public abstract DataRow GetDataRow(DbConnection connection, string sql, params Object[] parameters);
			public abstract DataRow GetDataRow(DbConnection connection, string sql, int commandTimeout, params Object[] parameters);

			/// <summary>
			/// Transaction forms see changes already made in that transaction.
			/// </summary>
			public abstract DataRow GetDataRow(DbTransaction transaction, string sql, params Object[] parameters);
			public abstract DataRow GetDataRow(DbTransaction transaction, string sql, int commandTimeout, params Object[] parameters);

			public abstract DataRow GetDataRow(DbCommand command, string sql, params Object[] parameters);

			#endregion GetDataRow

			#region GetDataTable

			/// <summary>
			/// Table forms load the rows of the first result set into a new DataTable.
			/// </summary>
			public abstract DataTable GetDataTable(IDBConnectionProvider connectionProvider, string sql, params Object[] parameters);
			public abstract DataTable GetDataTable(IDBConnectionProvider connectionProvider, string sql, int commandTimeout, params Object[] parameters);
			public abstract DataTable GetDataTable(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, params Object[] parameters);
			public abstract DataTable GetDataTable(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, int commandTimeout, params Object[] parameters);

			/// <summary>
			/// Scope forms leave lts uncompleted.
			/// </summary>
			public abstract DataTable GetDataTable(LocalTransactionScope lts, string sql, params Object[] parameters);
			public abstract DataTable GetDataTable(LocalTransactionScope lts, string sql, int commandTimeout, params Object[] parameters);

			public abstract DataTable GetDataTable(DbConnection connection, string sql, params Object[] parameters);
			public abstract DataTable GetDataTable(DbConnection connection, string sql, int commandTimeout, params Object[] parameters);

			/// <summary>
			/// Transaction forms finish loading before returning, so the table outlives the
			/// transaction.
			/// </summary>
			public abstract DataTable GetDataTable(DbTransaction transaction, string sql, params Object[] parameters);
			public abstract DataTable GetDataTable(DbTransaction transaction, string sql, int commandTimeout, params Object[] parameters);

			public abstract DataTable GetDataTable(DbCommand command, string sql, params Object[] parameters);

			#endregion GetDataTable

			#region GetScalar

			/// <summary>
			/// Scalar forms return the first column of the first row as object, leaving conversion
			/// to the caller.
			/// </summary>
			public abstract object GetScalar(IDBConnectionProvider connectionProvider, string sql, params Object[] parameters);
			public abstract object GetScalar(IDBConnectionProvider connectionProvider, string sql, int commandTimeout, params Object[] parameters);
			/// <summary>
			/// excludeFromDTC true forces a separate connection even under an active scope.
			/// </summary>
			public abstract object GetScalar(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, params Object[] parameters);
			public abstract object GetScalar(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, int commandTimeout, params Object[] parameters);

			public abstract object GetScalar(LocalTransactionScope lts, string sql, params Object[] parameters);
			public abstract object GetScalar(LocalTransactionScope lts, string sql, int commandTimeout, params Object[] parameters);

			public abstract object GetScalar(DbConnection connection, string sql, params Object[] parameters);
			public abstract object GetScalar(DbConnection connection, string sql, int commandTimeout, params Object[] parameters);

			public abstract object GetScalar(DbTransaction transaction, string sql, params Object[] parameters);
			public abstract object GetScalar(DbTransaction transaction, string sql, int commandTimeout, params Object[] parameters);

			/// <summary>
			/// Command form: only CommandType, CommandText and the parameters are set on the passed
			/// command.
			/// </summary>
			public abstract object GetScalar(DbCommand command, string sql, params Object[] parameters);

			#endregion GetScalar
		}

		#endregion DAL

		#region Inline SQL

		/// <summary>
		/// Forwards each DAL member to the matching static DALUtils overload with CommandType.Text,
		/// so sql is sent as statement text and the name/value array supplies the parameters that
		/// text refers to.
		/// </summary>
		public sealed class InlineSQLDAL : DAL
		{
			#region ExecuteNonQuery

			public override int ExecuteNonQuery(IDBConnectionProvider connectionProvider, string sql, params Object[] parameters)
				=> DALUtils.ExecuteNonQuery(connectionProvider, sql, CommandType.Text, 0, parameters);

			/// <summary>
			/// Because commandTimeout is an int placed before the params array, a leading int
			/// argument binds here as the timeout rather than as a parameter item.
			/// </summary>
			public override int ExecuteNonQuery(IDBConnectionProvider connectionProvider, string sql, int commandTimeout, params Object[] parameters)
				=> DALUtils.ExecuteNonQuery(connectionProvider, sql, CommandType.Text, commandTimeout, parameters);

			/// <summary>
			/// excludeFromDTC true skips the ambient scope and passes the flag on to
			/// CreateConnection; timeout 0 keeps the default.
			/// </summary>
			public override int ExecuteNonQuery(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, params Object[] parameters)
				=> DALUtils.ExecuteNonQuery(connectionProvider, excludeFromDTC, sql, CommandType.Text, 0, parameters);


            /// <summary>
            /// Every provider-based ExecuteNonQuery member of this class ends in the static method
            /// this one calls directly.
            /// </summary>
            public override int ExecuteNonQuery(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, int commandTimeout, params Object[] parameters)
				=> DALUtils.ExecuteNonQuery(connectionProvider, excludeFromDTC, sql, CommandType.Text, commandTimeout, parameters);

			/// <summary>
			/// Runs on lts.Connection with the default timeout; lts is null-checked in the static
			/// scope overload.
			/// </summary>
			public override int ExecuteNonQuery(LocalTransactionScope lts, string sql, params Object[] parameters)
				=> DALUtils.ExecuteNonQuery(lts, sql, CommandType.Text, 0, parameters);

			/// <summary>
			/// lts is not completed by this call, so one scope can cover several statements before
			/// the caller completes it.
			/// </summary>
			public override int ExecuteNonQuery(LocalTransactionScope lts, string sql, int commandTimeout, params Object[] parameters)
				=> DALUtils.ExecuteNonQuery(lts, sql, CommandType.Text, commandTimeout, parameters);

			/// <summary>
			/// The connection must already be open; only the command is created and disposed per
			/// call.
			/// </summary>
			public override int ExecuteNonQuery(DbConnection connection, string sql, params Object[] parameters)
				=> DALUtils.ExecuteNonQuery(connection, sql, CommandType.Text, 0, parameters);

			/// <summary>
			/// Example: commandTimeout 120 is set on the new command, while 0 or less keeps the
			/// provider default.
			/// </summary>
			public override int ExecuteNonQuery(DbConnection connection, string sql, int commandTimeout, params Object[] parameters)
				=> DALUtils.ExecuteNonQuery(connection, sql, CommandType.Text, commandTimeout, parameters);

			/// <summary>
			/// The command is enlisted in transaction; committing or rolling it back is up to the
			/// caller.
			/// </summary>
			public override int ExecuteNonQuery(DbTransaction transaction, string sql, params Object[] parameters)
				=> DALUtils.ExecuteNonQuery(transaction, sql, CommandType.Text, 0, parameters);

			/// <summary>
			/// Same as the form above, with a positive timeout applied to the command.
			/// </summary>
			public override int ExecuteNonQuery(DbTransaction transaction, string sql, int commandTimeout, params Object[] parameters)
				=> DALUtils.ExecuteNonQuery(transaction, sql, CommandType.Text, commandTimeout, parameters);

			/// <summary>
			/// CommandType.Text, the text and the parameters are written onto the caller's command
			/// and stay there after the call; its timeout is left untouched.
			/// </summary>
			public override int ExecuteNonQuery(DbCommand command, string sql, params Object[] parameters)
				=> DALUtils.ExecuteNonQuery(command, sql, CommandType.Text, parameters);

			#endregion ExecuteNonQuery

			#region GetDataSet

			/// <summary>
			/// Reaches the static provider overload taking a timeout, which passes excludeFromDTC
			/// false.
			/// </summary>
			public override DataSet GetDataSet(IDBConnectionProvider connectionProvider, string sql, byte expectedTableCount, params Object[] parameters)
				=> DALUtils.GetDataSet(connectionProvider, sql, CommandType.Text, expectedTableCount, 0, parameters);

			/// <summary>
			/// Example: expectedTableCount 2 with commandTimeout 60 names the first two result sets
			/// Table0 and Table1 under a 60-second limit.
			/// </summary>
			public override DataSet GetDataSet(IDBConnectionProvider connectionProvider, string sql, byte expectedTableCount, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetDataSet(connectionProvider, sql, CommandType.Text, expectedTableCount, commandTimeout, parameters);

			/// <summary>
			/// With excludeFromDTC true, the batch runs on a fresh connection even inside a
			/// LocalTransactionScope.
			/// </summary>
			public override DataSet GetDataSet(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, byte expectedTableCount, params Object[] parameters)
				=> DALUtils.GetDataSet(connectionProvider, excludeFromDTC, sql, CommandType.Text, expectedTableCount, 0, parameters);

			/// <summary>
			/// Both options reach the static method unchanged.
			/// </summary>
			public override DataSet GetDataSet(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, byte expectedTableCount, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetDataSet(connectionProvider, excludeFromDTC, sql, CommandType.Text, expectedTableCount, commandTimeout, parameters);

			/// <summary>
			/// Resolves to the static scope overload with a timeout because 0 is passed explicitly;
			/// lts is null-checked there.
			/// </summary>
			public override DataSet GetDataSet(LocalTransactionScope lts, string sql, byte expectedTableCount, params Object[] parameters)
				=> DALUtils.GetDataSet(lts, sql, CommandType.Text, expectedTableCount, 0, parameters);

			/// <summary>
			/// The DataSet is filled on lts.Connection, and lts is left for the caller to complete.
			/// </summary>
			public override DataSet GetDataSet(LocalTransactionScope lts, string sql, byte expectedTableCount, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetDataSet(lts, sql, CommandType.Text, expectedTableCount, commandTimeout, parameters);

			/// <summary>
			/// Needs an open connection, which stays open afterwards.
			/// </summary>
			public override DataSet GetDataSet(DbConnection connection, string sql, byte expectedTableCount, params Object[] parameters)
				=> DALUtils.GetDataSet(connection, sql, CommandType.Text, expectedTableCount, 0, parameters);

			/// <summary>
			/// Only a positive commandTimeout changes the created command.
			/// </summary>
			public override DataSet GetDataSet(DbConnection connection, string sql, byte expectedTableCount, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetDataSet(connection, sql, CommandType.Text, expectedTableCount, commandTimeout, parameters);

			/// <summary>
			/// The batch runs inside transaction; the filled DataSet does not depend on the
			/// transaction afterwards.
			/// </summary>
			public override DataSet GetDataSet(DbTransaction transaction, string sql, byte expectedTableCount, params Object[] parameters)
				=> DALUtils.GetDataSet(transaction, sql, CommandType.Text, expectedTableCount, 0, parameters);

			public override DataSet GetDataSet(DbTransaction transaction, string sql, byte expectedTableCount, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetDataSet(transaction, sql, CommandType.Text, expectedTableCount, commandTimeout, parameters);

			/// <summary>
			/// The caller's command is reused with its own timeout and is not disposed.
			/// </summary>
			public override DataSet GetDataSet(DbCommand command, string sql, byte expectedTableCount, params Object[] parameters)
				=> DALUtils.GetDataSet(command, sql, CommandType.Text, expectedTableCount, parameters);

			#endregion GetDataSet

			#region GetDataReader

			/// <summary>
			/// Goes through the static overload that passes closeConnection false, so disposing the
			/// returned reader leaves the connection open.
			/// </summary>
			public override DbDataReader GetDataReader(DbConnection connection, string sql, params Object[] parameters)
				=> DALUtils.GetDataReader(connection, sql, CommandType.Text, 0, parameters);

			/// <summary>
			/// A positive timeout applies to the command that produces the reader.
			/// </summary>
			public override DbDataReader GetDataReader(DbConnection connection, string sql, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetDataReader(connection, sql, CommandType.Text, commandTimeout, parameters);

			/// <summary>
			/// The reader runs inside transaction and does not close the transaction's connection.
			/// </summary>
			public override DbDataReader GetDataReader(DbTransaction transaction, string sql, params Object[] parameters)
				=> DALUtils.GetDataReader(transaction, sql, CommandType.Text, 0, parameters);

			public override DbDataReader GetDataReader(DbTransaction transaction, string sql, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetDataReader(transaction, sql, CommandType.Text, commandTimeout, parameters);

			/// <summary>
			/// The caller's command produces the reader; neither the command nor the reader is
			/// disposed here.
			/// </summary>
			public override DbDataReader GetDataReader(DbCommand command, string sql, params Object[] parameters)
				=> DALUtils.GetDataReader(command, sql, CommandType.Text, parameters);

			#endregion GetDataReader

			#region GetDataRow

			/// <summary>
			/// Returns the first row or null. Without an active scope, the connection is opened and
			/// closed within the call.
			/// </summary>
			public override DataRow GetDataRow(IDBConnectionProvider connectionProvider, string sql, params Object[] parameters)
				=> DALUtils.GetDataRow(connectionProvider, sql, CommandType.Text, 0, parameters);

			/// <summary>
			/// The static provider overload with a timeout sets excludeFromDTC to false before
			/// choosing a connection.
			/// </summary>
			public override DataRow GetDataRow(IDBConnectionProvider connectionProvider, string sql, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetDataRow(connectionProvider, sql, CommandType.Text, commandTimeout, parameters);

			/// <summary>
			/// excludeFromDTC true gives the query its own connection even when a scope is current.
			/// </summary>
			public override DataRow GetDataRow(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, params Object[] parameters)
				=> DALUtils.GetDataRow(connectionProvider, excludeFromDTC, sql, CommandType.Text, 0, parameters);

			public override DataRow GetDataRow(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetDataRow(connectionProvider, excludeFromDTC, sql, CommandType.Text, commandTimeout, parameters);

			/// <summary>
			/// Queries lts.Connection with the default timeout.
			/// </summary>
			public override DataRow GetDataRow(LocalTransactionScope lts, string sql, params Object[] parameters)
				=> DALUtils.GetDataRow(lts, sql, CommandType.Text, 0, parameters);

			public override DataRow GetDataRow(LocalTransactionScope lts, string sql, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetDataRow(lts, sql, CommandType.Text, commandTimeout, parameters);

			/// <summary>
			/// Uses CommandBehavior.SingleRow, so at most one row is requested from the provider.
			/// </summary>
			public override DataRow GetDataRow(DbConnection connection, string sql, params Object[] parameters)
				=> DALUtils.GetDataRow(connection, sql, CommandType.Text, 0, parameters);

			public override DataRow GetDataRow(DbConnection connection, string sql, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetDataRow(connection, sql, CommandType.Text, commandTimeout, parameters);

			/// <summary>
			/// Reads inside transaction, so rows it has changed but not yet committed are visible.
			/// </summary>
			public override DataRow GetDataRow(DbTransaction transaction, string sql, params Object[] parameters)
				=> DALUtils.GetDataRow(transaction, sql, CommandType.Text, 0, parameters);

			public override DataRow GetDataRow(DbTransaction transaction, string sql, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetDataRow(transaction, sql, CommandType.Text, commandTimeout, parameters);

			/// <summary>
			/// The caller's command is configured and executed; a result with no rows gives null.
			/// </summary>
			public override DataRow GetDataRow(DbCommand command, string sql, params Object[] parameters)
				=> DALUtils.GetDataRow(command, sql, CommandType.Text, parameters);

			#endregion GetDataRow

			#region GetDataTable

			/// <summary>
			/// An active LocalTransactionScope supplies the connection unless a form with
			/// excludeFromDTC is used.
			/// </summary>
			public override DataTable GetDataTable(IDBConnectionProvider connectionProvider, string sql, params Object[] parameters)
				=> DALUtils.GetDataTable(connectionProvider, sql, CommandType.Text, 0, parameters);

			/// <summary>
			/// Timeout form; 0 or a negative value keeps the default.
			/// </summary>
			public override DataTable GetDataTable(IDBConnectionProvider connectionProvider, string sql, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetDataTable(connectionProvider, sql, CommandType.Text, commandTimeout, parameters);

			/// <summary>
			/// excludeFromDTC true creates a separate connection through the provider.
			/// </summary>
			public override DataTable GetDataTable(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, params Object[] parameters)
				=> DALUtils.GetDataTable(connectionProvider, excludeFromDTC, sql, CommandType.Text, 0, parameters);

			public override DataTable GetDataTable(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetDataTable(connectionProvider, excludeFromDTC, sql, CommandType.Text, commandTimeout, parameters);

			/// <summary>
			/// Loads on lts.Connection; the scope stays uncompleted.
			/// </summary>
			public override DataTable GetDataTable(LocalTransactionScope lts, string sql, params Object[] parameters)
				=> DALUtils.GetDataTable(lts, sql, CommandType.Text, 0, parameters);

			public override DataTable GetDataTable(LocalTransactionScope lts, string sql, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetDataTable(lts, sql, CommandType.Text, commandTimeout, parameters);

			/// <summary>
			/// Loads the first result set into a new DataTable; the open connection is left open.
			/// </summary>
			public override DataTable GetDataTable(DbConnection connection, string sql, params Object[] parameters)
				=> DALUtils.GetDataTable(connection, sql, CommandType.Text, 0, parameters);

			public override DataTable GetDataTable(DbConnection connection, string sql, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetDataTable(connection, sql, CommandType.Text, commandTimeout, parameters);

			/// <summary>
			/// The table is completely filled before returning, so it can be used after the
			/// transaction ends.
			/// </summary>
			public override DataTable GetDataTable(DbTransaction transaction, string sql, params Object[] parameters)
				=> DALUtils.GetDataTable(transaction, sql, CommandType.Text, 0, parameters);

			public override DataTable GetDataTable(DbTransaction transaction, string sql, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetDataTable(transaction, sql, CommandType.Text, commandTimeout, parameters);

			/// <summary>
			/// Works on the caller's command. Only a null sql is rejected, so an empty string
			/// reaches the provider.
			/// </summary>
			public override DataTable GetDataTable(DbCommand command, string sql, params Object[] parameters)
				=> DALUtils.GetDataTable(command, sql, CommandType.Text, parameters);

			#endregion GetDataTable

			#region GetScalar

			/// <summary>
			/// Returns the first column of the first row, or null when the query yields no row.
			/// </summary>
			public override object GetScalar(IDBConnectionProvider connectionProvider, string sql, params Object[] parameters)
				=> DALUtils.GetScalar(connectionProvider, sql, CommandType.Text, 0, parameters);

			public override object GetScalar(IDBConnectionProvider connectionProvider, string sql, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetScalar(connectionProvider, sql, CommandType.Text, commandTimeout, parameters);

			/// <summary>
			/// excludeFromDTC true reads the value on a separate connection.
			/// </summary>
			public override object GetScalar(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, params Object[] parameters)
				=> DALUtils.GetScalar(connectionProvider, excludeFromDTC, sql, CommandType.Text, 0, parameters);

			public override object GetScalar(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetScalar(connectionProvider, excludeFromDTC, sql, CommandType.Text, commandTimeout, parameters);

			/// <summary>
			/// Binds to the static scope overload with a timeout, which null-checks lts before
			/// reading its Connection.
			/// </summary>
			public override object GetScalar(LocalTransactionScope lts, string sql, params Object[] parameters)
				=> DALUtils.GetScalar(lts, sql, CommandType.Text, 0, parameters);

			public override object GetScalar(LocalTransactionScope lts, string sql, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetScalar(lts, sql, CommandType.Text, commandTimeout, parameters);

			/// <summary>
			/// The value is read on the caller's open connection, which stays open.
			/// </summary>
			public override object GetScalar(DbConnection connection, string sql, params Object[] parameters)
				=> DALUtils.GetScalar(connection, sql, CommandType.Text, 0, parameters);

			public override object GetScalar(DbConnection connection, string sql, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetScalar(connection, sql, CommandType.Text, commandTimeout, parameters);

			/// <summary>
			/// The value reflects uncommitted work already done in transaction.
			/// </summary>
			public override object GetScalar(DbTransaction transaction, string sql, params Object[] parameters)
				=> DALUtils.GetScalar(transaction, sql, CommandType.Text, 0, parameters);

			public override object GetScalar(DbTransaction transaction, string sql, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetScalar(transaction, sql, CommandType.Text, commandTimeout, parameters);

			/// <summary>
			/// Caller's command; both null and empty sql throw ArgumentNullException in the static
			/// core.
			/// </summary>
			public override object GetScalar(DbCommand command, string sql, params Object[] parameters)
				=> DALUtils.GetScalar(command, sql, CommandType.Text, parameters);

			#endregion GetScalar
		}

		#endregion Inline SQL

		#region Stored Procedures

		/// <summary>
		/// Forwards like InlineSQLDAL but with CommandType.StoredProcedure, so the string is a
		/// procedure name and each name/value pair becomes one procedure parameter. It also adds
		/// ExecuteNonQueryWithOutput overloads that are not part of DAL and are reached through the
		/// ProceduralDAL type, which is what DALUtils.Procs returns.
		/// </summary>
		public sealed class ProceduralDAL : DAL
		{
			#region ExecuteNonQuery

			public override int ExecuteNonQuery(IDBConnectionProvider connectionProvider, string procedureName, params Object[] parameters)
				=> DALUtils.ExecuteNonQuery(connectionProvider, procedureName, CommandType.StoredProcedure, 0, parameters);

			/// <summary>
			/// A positive timeout limits the procedure call; 0 keeps the provider default.
			/// </summary>
			public override int ExecuteNonQuery(IDBConnectionProvider connectionProvider, string procedureName, int commandTimeout, params Object[] parameters)
				=> DALUtils.ExecuteNonQuery(connectionProvider, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);

			/// <summary>
			/// excludeFromDTC true runs the procedure on its own connection, opened and closed
			/// within the call.
			/// </summary>
			public override int ExecuteNonQuery(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string procedureName, params Object[] parameters)
				=> DALUtils.ExecuteNonQuery(connectionProvider, excludeFromDTC, procedureName, CommandType.StoredProcedure, 0, parameters);

			public override int ExecuteNonQuery(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string procedureName, int commandTimeout, params Object[] parameters)
				=> DALUtils.ExecuteNonQuery(connectionProvider, excludeFromDTC, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);

			/// <summary>
			/// Calls the procedure on lts.Connection and leaves lts uncompleted.
			/// </summary>
			public override int ExecuteNonQuery(LocalTransactionScope lts, string procedureName, params Object[] parameters)
				=> DALUtils.ExecuteNonQuery(lts, procedureName, CommandType.StoredProcedure, 0, parameters);

			public override int ExecuteNonQuery(LocalTransactionScope lts, string procedureName, int commandTimeout, params Object[] parameters)
				=> DALUtils.ExecuteNonQuery(lts, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);

			/// <summary>
			/// The open connection is reused, with a command created and disposed around the call.
			/// </summary>
			public override int ExecuteNonQuery(DbConnection connection, string procedureName, params Object[] parameters)
				=> DALUtils.ExecuteNonQuery(connection, procedureName, CommandType.StoredProcedure, 0, parameters);

			public override int ExecuteNonQuery(DbConnection connection, string procedureName, int commandTimeout, params Object[] parameters)
				=> DALUtils.ExecuteNonQuery(connection, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);

			/// <summary>
			/// The procedure call is enlisted in transaction.
			/// </summary>
			public override int ExecuteNonQuery(DbTransaction transaction, string procedureName, params Object[] parameters)
				=> DALUtils.ExecuteNonQuery(transaction, procedureName, CommandType.StoredProcedure, 0, parameters);

			public override int ExecuteNonQuery(DbTransaction transaction, string procedureName, int commandTimeout, params Object[] parameters)
				=> DALUtils.ExecuteNonQuery(transaction, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);

			/// <summary>
			/// Sets CommandType.StoredProcedure on the caller's command, so procedureName must name
			/// a procedure rather than hold statement text.
			/// </summary>
			public override int ExecuteNonQuery(DbCommand command, string procedureName, params Object[] parameters)
				=> DALUtils.ExecuteNonQuery(command, procedureName, CommandType.StoredProcedure, parameters);

			/// <summary>
			/// outputParams are added to the command as they are, so the caller sets their
			/// Direction beforehand and reads their Value once the call returns.
			/// </summary>
			public int ExecuteNonQueryWithOutput(IDBConnectionProvider connectionProvider, string procedureName, List<IDbDataParameter> outputParams, params Object[] parameters)
				=> DALUtils.ExecuteNonQueryWithOutput(connectionProvider, procedureName, CommandType.StoredProcedure, outputParams, 0, parameters);

			/// <summary>
			/// Same as the form above, with a timeout; an empty or null list behaves like
			/// ExecuteNonQuery.
			/// </summary>
			public int ExecuteNonQueryWithOutput(IDBConnectionProvider connectionProvider, string procedureName, List<IDbDataParameter> outputParams, int commandTimeout, params Object[] parameters)
				=> DALUtils.ExecuteNonQueryWithOutput(connectionProvider, procedureName, CommandType.StoredProcedure, outputParams, commandTimeout, parameters);

			/// <summary>
			/// excludeFromDTC true uses a separate connection; output values are available once the
			/// call returns.
			/// </summary>
			public int ExecuteNonQueryWithOutput(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string procedureName, List<IDbDataParameter> outputParams, params Object[] parameters)
				=> DALUtils.ExecuteNonQueryWithOutput(connectionProvider, excludeFromDTC, procedureName, CommandType.StoredProcedure, outputParams, 0, parameters);

			public int ExecuteNonQueryWithOutput(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string procedureName, List<IDbDataParameter> outputParams, int commandTimeout, params Object[] parameters)
				=> DALUtils.ExecuteNonQueryWithOutput(connectionProvider, excludeFromDTC, procedureName, CommandType.StoredProcedure, outputParams, commandTimeout, parameters);

			/// <summary>
			/// Runs on lts.Connection, so output values can be read before lts is completed.
			/// </summary>
			public int ExecuteNonQueryWithOutput(LocalTransactionScope lts, string procedureName, List<IDbDataParameter> outputParams, params Object[] parameters)
				=> DALUtils.ExecuteNonQueryWithOutput(lts, procedureName, CommandType.StoredProcedure, outputParams, 0, parameters);

			public int ExecuteNonQueryWithOutput(LocalTransactionScope lts, string procedureName, List<IDbDataParameter> outputParams, int commandTimeout, params Object[] parameters)
				=> DALUtils.ExecuteNonQueryWithOutput(lts, procedureName, CommandType.StoredProcedure, outputParams, commandTimeout, parameters);

			/// <summary>
			/// The output parameter objects are attached to a per-call command on the open
			/// connection.
			/// </summary>
			public int ExecuteNonQueryWithOutput(DbConnection connection, string procedureName, List<IDbDataParameter> outputParams, params Object[] parameters)
				=> DALUtils.ExecuteNonQueryWithOutput(connection, procedureName, CommandType.StoredProcedure, outputParams, 0, parameters);

			public int ExecuteNonQueryWithOutput(DbConnection connection, string procedureName, List<IDbDataParameter> outputParams, int commandTimeout, params Object[] parameters)
				=> DALUtils.ExecuteNonQueryWithOutput(connection, procedureName, CommandType.StoredProcedure, outputParams, commandTimeout, parameters);

			/// <summary>
			/// Output values come back inside transaction, before it is committed.
			/// </summary>
			public int ExecuteNonQueryWithOutput(DbTransaction transaction, string procedureName, List<IDbDataParameter> outputParams, params Object[] parameters)
				=> DALUtils.ExecuteNonQueryWithOutput(transaction, procedureName, CommandType.StoredProcedure, outputParams, 0, parameters);

			/// <summary>
			/// Sets the timeout on the command before enlisting it in transaction.
			/// </summary>
			public int ExecuteNonQueryWithOutput(DbTransaction transaction, string procedureName, List<IDbDataParameter> outputParams, int commandTimeout, params Object[] parameters)
				=> DALUtils.ExecuteNonQueryWithOutput(transaction, procedureName, CommandType.StoredProcedure, outputParams, commandTimeout, parameters);

			/// <summary>
			/// Adds the output objects to the caller's command after the name/value parameters.
			/// </summary>
			public int ExecuteNonQueryWithOutput(DbCommand command, string procedureName, List<IDbDataParameter> outputParams, params Object[] parameters)
				=> DALUtils.ExecuteNonQueryWithOutput(command, procedureName, CommandType.StoredProcedure, outputParams, parameters);

			#endregion ExecuteNonQuery

			#region GetDataSet

			/// <summary>
			/// A procedure returning several result sets fills Table0, Table1 and so on, up to
			/// expectedTableCount tables.
			/// </summary>
			public override DataSet GetDataSet(IDBConnectionProvider connectionProvider, string sql, byte expectedTableCount, params Object[] parameters)
				=> DALUtils.GetDataSet(connectionProvider, sql, CommandType.StoredProcedure, expectedTableCount, 0, parameters);

			public override DataSet GetDataSet(IDBConnectionProvider connectionProvider, string sql, byte expectedTableCount, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetDataSet(connectionProvider, sql, CommandType.StoredProcedure, expectedTableCount, commandTimeout, parameters);

			/// <summary>
			/// excludeFromDTC true calls the procedure outside the current scope, on its own
			/// connection.
			/// </summary>
			public override DataSet GetDataSet(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, byte expectedTableCount, params Object[] parameters)
				=> DALUtils.GetDataSet(connectionProvider, excludeFromDTC, sql, CommandType.StoredProcedure, expectedTableCount, 0, parameters);

			public override DataSet GetDataSet(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string sql, byte expectedTableCount, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetDataSet(connectionProvider, excludeFromDTC, sql, CommandType.StoredProcedure, expectedTableCount, commandTimeout, parameters);

			/// <summary>
			/// The DataSet is filled on lts.Connection, and lts is not completed.
			/// </summary>
			public override DataSet GetDataSet(LocalTransactionScope lts, string sql, byte expectedTableCount, params Object[] parameters)
				=> DALUtils.GetDataSet(lts, sql, CommandType.StoredProcedure, expectedTableCount, 0, parameters);

			public override DataSet GetDataSet(LocalTransactionScope lts, string sql, byte expectedTableCount, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetDataSet(lts, sql, CommandType.StoredProcedure, expectedTableCount, commandTimeout, parameters);

			/// <summary>
			/// Needs an open connection, which remains open afterwards.
			/// </summary>
			public override DataSet GetDataSet(DbConnection connection, string sql, byte expectedTableCount, params Object[] parameters)
				=> DALUtils.GetDataSet(connection, sql, CommandType.StoredProcedure, expectedTableCount, 0, parameters);

			public override DataSet GetDataSet(DbConnection connection, string sql, byte expectedTableCount, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetDataSet(connection, sql, CommandType.StoredProcedure, expectedTableCount, commandTimeout, parameters);

			/// <summary>
			/// The procedure runs inside transaction.
			/// </summary>
			public override DataSet GetDataSet(DbTransaction transaction, string sql, byte expectedTableCount, params Object[] parameters)
				=> DALUtils.GetDataSet(transaction, sql, CommandType.StoredProcedure, expectedTableCount, 0, parameters);

			public override DataSet GetDataSet(DbTransaction transaction, string sql, byte expectedTableCount, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetDataSet(transaction, sql, CommandType.StoredProcedure, expectedTableCount, commandTimeout, parameters);

			/// <summary>
			/// Reuses the caller's command along with its timeout.
			/// </summary>
			public override DataSet GetDataSet(DbCommand command, string sql, byte expectedTableCount, params Object[] parameters)
				=> DALUtils.GetDataSet(command, sql, CommandType.StoredProcedure, expectedTableCount, parameters);

			#endregion GetDataSet

			#region GetDataReader

			/// <summary>
			/// closeConnection is false on this path, so the connection outlives the reader; the
			/// caller disposes the reader.
			/// </summary>
			public override DbDataReader GetDataReader(DbConnection connection, string procedureName, params Object[] parameters)
				=> DALUtils.GetDataReader(connection, procedureName, CommandType.StoredProcedure, 0, parameters);

			public override DbDataReader GetDataReader(DbConnection connection, string procedureName, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetDataReader(connection, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);

			/// <summary>
			/// The reader runs inside transaction, and closing it leaves the connection open.
			/// </summary>
			public override DbDataReader GetDataReader(DbTransaction transaction, string procedureName, params Object[] parameters)
				=> DALUtils.GetDataReader(transaction, procedureName, CommandType.StoredProcedure, 0, parameters);

			public override DbDataReader GetDataReader(DbTransaction transaction, string procedureName, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetDataReader(transaction, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);

			/// <summary>
			/// Returns the reader produced by the caller's command.
			/// </summary>
			public override DbDataReader GetDataReader(DbCommand command, string procedureName, params Object[] parameters)
				=> DALUtils.GetDataReader(command, procedureName, CommandType.StoredProcedure, parameters);

			#endregion GetDataReader

			#region GetDataRow

			/// <summary>
			/// Returns the procedure's first row, or null when it yields none.
			/// </summary>
			public override DataRow GetDataRow(IDBConnectionProvider connectionProvider, string procedureName, params Object[] parameters)
				=> DALUtils.GetDataRow(connectionProvider, procedureName, CommandType.StoredProcedure, 0, parameters);

			public override DataRow GetDataRow(IDBConnectionProvider connectionProvider, string procedureName, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetDataRow(connectionProvider, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);

			/// <summary>
			/// excludeFromDTC true queries on a separate connection.
			/// </summary>
			public override DataRow GetDataRow(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string procedureName, params Object[] parameters)
				=> DALUtils.GetDataRow(connectionProvider, excludeFromDTC, procedureName, CommandType.StoredProcedure, 0, parameters);

			public override DataRow GetDataRow(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string procedureName, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetDataRow(connectionProvider, excludeFromDTC, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);

			/// <summary>
			/// Queries lts.Connection without completing lts.
			/// </summary>
			public override DataRow GetDataRow(LocalTransactionScope lts, string procedureName, params Object[] parameters)
				=> DALUtils.GetDataRow(lts, procedureName, CommandType.StoredProcedure, 0, parameters);

			public override DataRow GetDataRow(LocalTransactionScope lts, string procedureName, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetDataRow(lts, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);

			/// <summary>
			/// SingleRow behavior limits the read to one row.
			/// </summary>
			public override DataRow GetDataRow(DbConnection connection, string procedureName, params Object[] parameters)
				=> DALUtils.GetDataRow(connection, procedureName, CommandType.StoredProcedure, 0, parameters);

			public override DataRow GetDataRow(DbConnection connection, string procedureName, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetDataRow(connection, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);

			/// <summary>
			/// Reads inside transaction.
			/// </summary>
			public override DataRow GetDataRow(DbTransaction transaction, string procedureName, params Object[] parameters)
				=> DALUtils.GetDataRow(transaction, procedureName, CommandType.StoredProcedure, 0, parameters);

			public override DataRow GetDataRow(DbTransaction transaction, string procedureName, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetDataRow(transaction, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);

			/// <summary>
			/// Works on the caller's command, which is not disposed.
			/// </summary>
			public override DataRow GetDataRow(DbCommand command, string procedureName, params Object[] parameters)
				=> DALUtils.GetDataRow(command, procedureName, CommandType.StoredProcedure, parameters);

			#endregion GetDataRow

			#region GetDataTable

			/// <summary>
			/// Loads the procedure's first result set into a new DataTable through the provider
			/// path.
			/// </summary>
			public override DataTable GetDataTable(IDBConnectionProvider connectionProvider, string procedureName, params Object[] parameters)
				=> DALUtils.GetDataTable(connectionProvider, procedureName, CommandType.StoredProcedure, 0, parameters);

			public override DataTable GetDataTable(IDBConnectionProvider connectionProvider, string procedureName, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetDataTable(connectionProvider, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);

			/// <summary>
			/// excludeFromDTC true loads through a connection of its own.
			/// </summary>
			public override DataTable GetDataTable(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string procedureName, params Object[] parameters)
				=> DALUtils.GetDataTable(connectionProvider, excludeFromDTC, procedureName, CommandType.StoredProcedure, 0, parameters);

			public override DataTable GetDataTable(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string procedureName, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetDataTable(connectionProvider, excludeFromDTC, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);

			/// <summary>
			/// Loads on lts.Connection; lts stays open for the caller.
			/// </summary>
			public override DataTable GetDataTable(LocalTransactionScope lts, string procedureName, params Object[] parameters)
				=> DALUtils.GetDataTable(lts, procedureName, CommandType.StoredProcedure, 0, parameters);

			public override DataTable GetDataTable(LocalTransactionScope lts, string procedureName, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetDataTable(lts, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);

			/// <summary>
			/// The open connection is used and then left open.
			/// </summary>
			public override DataTable GetDataTable(DbConnection connection, string procedureName, params Object[] parameters)
				=> DALUtils.GetDataTable(connection, procedureName, CommandType.StoredProcedure, 0, parameters);

			public override DataTable GetDataTable(DbConnection connection, string procedureName, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetDataTable(connection, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);

			/// <summary>
			/// Loads inside transaction before returning.
			/// </summary>
			public override DataTable GetDataTable(DbTransaction transaction, string procedureName, params Object[] parameters)
				=> DALUtils.GetDataTable(transaction, procedureName, CommandType.StoredProcedure, 0, parameters);

			public override DataTable GetDataTable(DbTransaction transaction, string procedureName, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetDataTable(transaction, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);

			/// <summary>
			/// Configures and runs the caller's command.
			/// </summary>
			public override DataTable GetDataTable(DbCommand command, string procedureName, params Object[] parameters)
				=> DALUtils.GetDataTable(command, procedureName, CommandType.StoredProcedure, parameters);

			#endregion GetDataTable

			#region GetScalar

			/// <summary>
			/// Returns the first column of the procedure's first row, or null when it returns no
			/// row.
			/// </summary>
			public override object GetScalar(IDBConnectionProvider connectionProvider, string procedureName, params Object[] parameters)
				=> DALUtils.GetScalar(connectionProvider, procedureName, CommandType.StoredProcedure, 0, parameters);

			public override object GetScalar(IDBConnectionProvider connectionProvider, string procedureName, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetScalar(connectionProvider, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);

			/// <summary>
			/// excludeFromDTC true reads the value outside the current scope.
			/// </summary>
			public override object GetScalar(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string procedureName, params Object[] parameters)
				=> DALUtils.GetScalar(connectionProvider, excludeFromDTC, procedureName, CommandType.StoredProcedure, 0, parameters);

			public override object GetScalar(IDBConnectionProvider connectionProvider, bool excludeFromDTC, string procedureName, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetScalar(connectionProvider, excludeFromDTC, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);

			/// <summary>
			/// Reaches the null-checked static scope overload because 0 is passed.
			/// </summary>
			public override object GetScalar(LocalTransactionScope lts, string procedureName, params Object[] parameters)
				=> DALUtils.GetScalar(lts, procedureName, CommandType.StoredProcedure, 0, parameters);

			public override object GetScalar(LocalTransactionScope lts, string procedureName, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetScalar(lts, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);

			/// <summary>
			/// Reads the value on the caller's open connection.
			/// </summary>
			public override object GetScalar(DbConnection connection, string procedureName, params Object[] parameters)
				=> DALUtils.GetScalar(connection, procedureName, CommandType.StoredProcedure, 0, parameters);

			public override object GetScalar(DbConnection connection, string procedureName, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetScalar(connection, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);

			/// <summary>
			/// Reads the value inside transaction.
			/// </summary>
			public override object GetScalar(DbTransaction transaction, string procedureName, params Object[] parameters)
				=> DALUtils.GetScalar(transaction, procedureName, CommandType.StoredProcedure, 0, parameters);

			public override object GetScalar(DbTransaction transaction, string procedureName, int commandTimeout, params Object[] parameters)
				=> DALUtils.GetScalar(transaction, procedureName, CommandType.StoredProcedure, commandTimeout, parameters);

			/// <summary>
			/// Sets CommandType.StoredProcedure on the caller's command before ExecuteScalar runs.
			/// </summary>
			public override object GetScalar(DbCommand command, string sql, params Object[] parameters)
				=> DALUtils.GetScalar(command, sql, CommandType.StoredProcedure, parameters);

			#endregion GetScalar
		}
		#endregion Stored Procedures
	}
}
