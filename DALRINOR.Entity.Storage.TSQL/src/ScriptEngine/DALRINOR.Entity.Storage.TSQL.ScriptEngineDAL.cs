/*
 * Runs the script engine's SQL against SQL Server and maintains its history table. BootstrapDB and
 * ExecuteScripts each open their own connection and wrap it in an SMO ServerConnection. Each then
 * switches to the provider's database and does all its work in one transaction, which is committed
 * only if no step threw. ExecuteScripts reports progress and errors through the engine it is
 * given, and after a commit it stores the version reached. EditHistoryTable shows the history rows
 * in a form and writes any edits back through a data adapter.
 */
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.Entity.View.Core;
using Microsoft.SqlServer.Management.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;

namespace DALRINOR.Entity.Storage.TSQL.ScriptEngine
{
	public class ScriptEngineDAL : DALBase, IScriptEngineDAL
	{
		#region Public/Internal Methods

		public ScriptEngineDAL(IDBConnectionProvider connectionProvider)
			: base(connectionProvider) { }

		/// <summary>
		/// Checks for the table and the procedure separately and creates only what is missing, with
		/// both creations in one transaction.
		/// </summary>
		public void BootstrapDB(IDBConnectionProvider connectionStringProvider)
		{
			bool historyTableNeeded = !CommonDBUtils.TableExists(connectionStringProvider, DbScripts.ScriptEngine_HistoryTableName);
			bool crupNeeded = !CommonDBUtils.StoredProcedureExists(connectionStringProvider, DbScripts.ScriptEngine_CRUProcName);
			// Bootstrap only executes if we need to do something.
			if (!historyTableNeeded && !crupNeeded)
			{
				return;
			}
			// And then we proceed to use SMO to do it, all transacted and whatnot.
			using (Microsoft.Data.SqlClient.SqlConnection adoDbConnection = new Microsoft.Data.SqlClient.SqlConnection(connectionStringProvider.ADONETConnectionString))
			{
				bool transactionHadIssues = false;
				ServerConnection serverConnection = new ServerConnection(adoDbConnection);
				try
				{
					serverConnection.BeginTransaction();
					// Closing brackets are doubled so the name stays one bracketed identifier: a]b
					// becomes USE [a]]b]. A null database name gives USE [].
					string useText = "USE [" + (connectionStringProvider.Database ?? String.Empty).Replace("]", "]]") + "]";
					serverConnection.ExecuteNonQuery(useText);
					if (historyTableNeeded)
					{
						serverConnection.ExecuteNonQuery(DbScripts.ScriptEngine_HistoryTableSQL);
					}
					if (crupNeeded)
					{
						serverConnection.ExecuteNonQuery(DbScripts.ScriptEngine_CRUProcSQL);
					}
				}
				catch (Exception ex)
				{
					// The flag makes finally roll back instead of commit, and the wrapping
					// exception still propagates once finally has run.
					transactionHadIssues = true;
					throw new DALRINORCommonPortableException("Failed executing bootstrap scripts.", ex);
				}
				finally
				{
					if (transactionHadIssues)
					{
						serverConnection.RollBackTransaction();
					}
					else
					{
						serverConnection.CommitTransaction();
					}
					serverConnection.Disconnect();
				}
			}
		}

		/// <summary>
		/// Runs the scripts in the order given, in one transaction, and writes a history row after
		/// each one. Progress is reported before each script using the count already done. Four
		/// scripts therefore report 0, 25, 50 and 75 percent, and 100 is reported only after the
		/// commit.
		/// </summary>
		public void ExecuteScripts<T>(ScriptEngine<T> scriptEngine, IEnumerable<T> scripts) where T : Script, new()
		{
			using (Microsoft.Data.SqlClient.SqlConnection adoDbConnection = new Microsoft.Data.SqlClient.SqlConnection(scriptEngine.ConnectionStringProvider.ADONETConnectionString))
			{
				bool transactionHadIssues = false;
				ServerConnection serverConnection = new ServerConnection(adoDbConnection);
				try
				{
					serverConnection.BeginTransaction();
					string useText = "USE [" + (scriptEngine.ConnectionStringProvider.Database ?? String.Empty).Replace("]", "]]") + "]";
					serverConnection.ExecuteNonQuery(useText);
					int current = 0;
					int count = scripts.Count();
					foreach (T script in scripts)
					{
						scriptEngine.OnProgressChanged(script.Name, current++, count);
						try
						{
							serverConnection.ExecuteNonQuery(script.Contents);
						}
						catch (Exception ex)
						{
							// The wrapped exception names the failing script's relative path, and
							// the outer catch wraps it once more.
							throw new DALRINORCommonPortableException("Exception was thrown executing script: " + script.RelativePath.RelativePath, ex);
						}
						// Single quotes in the path are doubled before the path is placed in
						// ScriptEngine_CRUExec, so a'b.sql becomes a''b.sql.
						string historyText = String.Format(DbScripts.ScriptEngine_CRUExec,
							(script.RelativePath.RelativePath ?? String.Empty).Replace("'", "''"), script.DBVersion);
						serverConnection.ExecuteNonQuery(historyText);
					}
				}
				catch (Exception ex)
				{
					transactionHadIssues = true;
					// AsyncException handlers see the error before the rethrow, while the
					// transaction is still open.
					scriptEngine.OnAsyncException(ex);
					throw new DALRINORCommonPortableException("Failed executing scripts.", ex);
				}
				finally
				{
					if (transactionHadIssues)
					{
						serverConnection.RollBackTransaction();
					}
					else
					{
						serverConnection.CommitTransaction();
					}
					serverConnection.Disconnect();
					// The version is stored only after a commit, so a rolled-back run leaves it
					// unchanged. Last throws on an empty sequence, which the engine's empty-list
					// branch keeps from reaching this point.
					if (!transactionHadIssues)
					{
						scriptEngine.OnProgressChanged("DBVersionInfo Update", 100, 100);
						// The stored version becomes the last script's version. GetScriptsToRun
						// yields scripts in ascending order, so that is the highest one run.
						scriptEngine.DBVersionProvider.SetVersion(scripts.Last().DBVersion);
					}
				}
			}
		}

		/// <summary>
		/// Loads the history rows through the procedure and shows them in the edit form. Changes
		/// are written back only when the form returns OK: Update sends each added, changed or
		/// deleted row to the insert, update or delete command.
		/// </summary>
		public void EditHistoryTable(IDBConnectionProvider connectionProvider)
		{
			// We are creating a new connection because we are in "raw database mode".
			using (DataTable dt = new DataTable())
			{
				using (SqlConnection connection = (SqlConnection)connectionProvider.CreateConnection(true))
				{
					connection.Open();
					// Create a command for get a custom command for the datagrid with a DataTable
					// Select Command
					using (SqlCommand selectCommand = connection.CreateCommand())
					{
						selectCommand.CommandType = CommandType.StoredProcedure;
						selectCommand.CommandText = DbScripts.ScriptEngine_CRUProcName;

						// Update Command
						using (SqlCommand updateCommand = connection.CreateCommand())
						{

							updateCommand.CommandType = CommandType.StoredProcedure;
							updateCommand.CommandText = DbScripts.ScriptEngine_CRUProcName;
							// Note that we are losing the datetime information here as a result
							// of handling all as string.  Ehh.
							updateCommand.AddParameter("@path", DbType.String, 512, "Path");
							updateCommand.AddParameter("@version", DbType.String, 30, "Version");

							// Insert Command
							using (SqlCommand insertCommand = connection.CreateCommand())
							{
								insertCommand.CommandType = CommandType.StoredProcedure;
								insertCommand.CommandText = DbScripts.ScriptEngine_CRUProcName;
								insertCommand.AddParameter("@path", DbType.String, 512, "Path");
								insertCommand.AddParameter("@version", DbType.String, 30, "Version");

								// Delete Command
								using (SqlCommand deleteCommand = connection.CreateCommand())
								{
									deleteCommand.CommandType = CommandType.Text;
									// A row is deleted only where both path and version match the
									// row's values.
									deleteCommand.CommandText = String.Format("DELETE FROM {0} WHERE [path] = @path and [version] = @version",
										DbScripts.ScriptEngine_HistoryTableName);
									deleteCommand.AddParameter("@path", DbType.String, 512, "Path");
									deleteCommand.AddParameter("@version", DbType.String, 30, "Version");

									// Attach the select and update commands to the adapter
									using (DbDataAdapter adapter = (SqlDataAdapter)connectionProvider.CreateDataAdapter())
									{
										adapter.SelectCommand = selectCommand;
										adapter.UpdateCommand = updateCommand;
										adapter.InsertCommand = insertCommand;
										adapter.DeleteCommand = deleteCommand;

										// Fill the datatable and draw the grid
										adapter.Fill(dt);
										View.Core.DialogResult result = CAL.Common.ShowScriptHistoryEditForm(dt);
										if (result == View.Core.DialogResult.OK)
										{
											adapter.Update(dt);
										}
									}
								}
							}
						}
					}
					connection.Close();
				}
			}
		}

		/// <summary>
		/// Returns the rows the procedure gives when it is called without parameters;
		/// DEBUG_ExcludeDeveloperExecutedScripts reads their Path column.
		/// </summary>
		public DataTable GetHistoryTable(IDBConnectionProvider connectionStringProvider)
		{
			return DALUtils.Procs.GetDataTable(connectionStringProvider, true, DbScripts.ScriptEngine_CRUProcName);
		}
		#endregion
	}
}
