/*
 * Builds and fills the per-contract SQLite tables for an export. CreateContractTables drops and
 * recreates one table per ContractTables member from the embedded SQL. PopulateContractTables then
 * runs one stored procedure, whose result sets must arrive in enum order, and loads each set into
 * a DataTable. It hands each DataTable to InsertDataToDatabase, which copies rows by column
 * position into the local table inside a transaction. InsertCommandRegEx and DbTypeForDataType let
 * the generated INSERT carry an auto-increment column.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Text.RegularExpressions;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.Utils;
using DALRINOR.Common.WinForms;
using DALRINOR.Entity.Storage.SQLite;
using DALRINOR.Entity.Storage.TSQL;

namespace VELVATEC.ZENMEDOR.Core
{
	public class SQLiteExportUtils
	{
		#region UI Support Embedded SQL Statements

		/// <summary>
		/// Column types use SQL Server notation, which SQLite accepts through type affinity. Each
		/// table's column order must match its stored procedure result set, because rows are copied
		/// by position.
		/// </summary>
		private const string TABLE_CONTRACT =
			@"CREATE TABLE Contract([ID] [INTEGER] NOT NULL PRIMARY KEY,
            [ContractID] [varchar](15) NULL,
            [Description] [text] NULL,
            [Inactive] [bit] NOT NULL,
            [ContractYear] [smallint] NOT NULL,
            [Location1] [varchar](60) NULL,
            [Location2] [varchar](60) NULL,
            [WorkType] [tinyint] NOT NULL,
            [Server_CheckedOut] [bit] NOT NULL,
            [Server_User] [int] NULL,
            [Grp] [varchar](50) NULL,
            [JALLETEC] [bit] NOT NULL)";
		private const string TABLE_ESTIMATE =
			@"CREATE TABLE Estimate(
            [ContractID] [int] NOT NULL,
            [ProjectID] [int] NOT NULL,
            [ID] [int] NOT NULL,
            [DateCreated] [smalldatetime] NOT NULL,
            [DateLastEdit] [smalldatetime] NOT NULL,
            [ProjectEngineer] [varchar](100) NULL,
            [SortCol1] [tinyint] NOT NULL,
            [SortCol2] [tinyint] NOT NULL,
            [SortCol3] [tinyint] NOT NULL,
            [DefaultEstimate] [bit] NOT NULL,
            [Server_CheckedOut] [bit] NOT NULL,
            [Server_User] [int] NULL,
            [Description] [varchar](255) NULL, 
            PRIMARY KEY(ContractID, ProjectID, ID))";
		private const string TABLE_ESTIMATE_CATEGORY =
			@"CREATE TABLE EstimateCategory(
            [ContractID] [int] NOT NULL,
            [ProjectID] [int] NOT NULL,
            [EstimateID] [int] NOT NULL,
            [ID] [int] NOT NULL,
            [Description1] [varchar](60) NULL,
            [Description2] [varchar](60) NULL,
            [Section] [varchar](4) NULL, 
            PRIMARY KEY(ContractID, ProjectID, EstimateID, ID))";
		private const string TABLE_ESTIMATE_ITEM =
			@"CREATE TABLE EstimateItem(
            [ContractID] [int] NOT NULL,
            [ProjectID] [int] NOT NULL,
            [EstimateID] [int] NOT NULL,
            [ID] [int] NOT NULL,
            [PayItemCode] [int] NOT NULL,
            [SpecYear] [varchar](31) NOT NULL,
            [SupplementalDescription] [varchar](80) NULL,
            [Quantity] [decimal](11, 3) NOT NULL,
            [UnitPrice] [decimal](11, 3) NOT NULL,
            [CategoryID] [int] NOT NULL,
            [BreakdownID] [varchar](50) NULL,
            [Note] [varchar](255) NULL, 
            PRIMARY KEY(ContractID, ProjectID, EstimateID, ID))";
		private const string TABLE_JOB =
			@"CREATE TABLE Job(
            [ContractID] [int] NOT NULL,
            [Server_CheckedOut] [bit] NOT NULL,
            [Server_User] [int] NULL,
            [VendorID] [varchar](14) NULL,
            [ExcludedProjectIDs] [varchar](100) NULL, 
            PRIMARY KEY(ContractID));";
		private const string TABLE_JOB_ITEMS =
			@"CREATE TABLE JobItems(
            [ContractID] [int] NOT NULL,
            [ItemID] [int] NOT NULL,
            [ProjectID] [int] NOT NULL,
            [PayItemCode] [int] NOT NULL,
            [SpecYear] [varchar](31) NOT NULL,
            [SupplementalDescription] [varchar](80) NULL,
            [Quantity] [decimal](11, 3) NOT NULL,
            [Price] [decimal](11, 3) NOT NULL,
            [QtyPlaced] [decimal](10, 3) NOT NULL,
            [QtyPaid] [decimal](10, 3) NOT NULL,
            [QtyWithheld] [decimal](10, 3) NOT NULL,
            PRIMARY KEY(ContractID, ItemID));";
		private const string TABLE_JOB_POSTING =
			@"CREATE TABLE JobPosting(
            [ContractID] [int] NOT NULL,
            [PostingID] INTEGER NOT NULL,
            [ProjectID] [int] NOT NULL,
            [PostingDate] [smalldatetime] NOT NULL,
            [FBNo] [varchar](50) NULL,
            [Notes] [text] NULL,
            [Committed] [bit] NOT NULL,
            PRIMARY KEY(ContractID, PostingID));";
		private const string TABLE_JOB_POSTING_ITEM =
			@"CREATE TABLE JobPostingItem(
            [ContractID] [int] NOT NULL,
            [PostingID] [int] NOT NULL,
            [ProjItemID] [int] NOT NULL,
            [Qty] [decimal](10, 3) NOT NULL,
            PRIMARY KEY(ContractID, PostingID, ProjItemID));";
		private const string TABLE_PROJECT =
			@"CREATE TABLE Project(
            [ID] [int] NOT NULL,
            [ContractID] [int] NOT NULL,
            [ProjectNumber] [varchar](50) NOT NULL,
            [Location1] [varchar](60) NULL,
            [Location2] [varchar](60) NULL,
            [Description] [varchar](255) NULL,
            [FedStateNumber] [varchar](50) NULL,
            [FedItem] [varchar](50) NULL,
            [ControlSection] [varchar](50) NULL,
            [ProjectType] [tinyint] NULL,
            [Status] [varchar](50) NULL,
            [Server_CheckedOut] [bit] NOT NULL,
            [Server_User] [int] NULL,
            PRIMARY KEY(ContractID, ID));";
		private const string TABLE_USER_PAY_ITEM_CODES =
			@"CREATE TABLE UserPayItemCodes(
            [ID] [int] NOT NULL,
            [CodeGroup] [varchar](25) NOT NULL,
            [PayItemCode] [int] NOT NULL,
            [Description] [varchar](130) NULL,
            [Units] [varchar](7) NOT NULL,
            [AUP] [decimal](10, 2) NOT NULL,
            [Obsolete] [bit] NOT NULL,
            PRIMARY KEY(ID));";
		private const string TABLE_ZLK_FED_CONST_CLASS =
			@"CREATE TABLE zlkFedConstClass(
            [Code] [varchar](4) NOT NULL,
            [Description] [varchar](35) NOT NULL,
            PRIMARY KEY(Code));";
		private const string TABLE_ZLK_PAY_ITEM_CODES =
			@"CREATE TABLE zlkPayItemCodes(
            [SpecYear] [varchar](30) NOT NULL,
            [PayItemCode] [int] NOT NULL,
            [Description] [varchar](130) NOT NULL,
            [Units] [varchar](7) NOT NULL,
            [Obsolete] [bit] NOT NULL,
            [NoteRequired] [bit] NOT NULL,
            PRIMARY KEY(SpecYear, PayItemCode));";
		private const string TABLE_ZLK_PROJECT_TYPE =
			@"CREATE TABLE zlkProjectType(
            [Code] [tinyint] NOT NULL,
            [Description] [varchar](50) NOT NULL,
            [Abbreviation] [varchar](4) NOT NULL,
            PRIMARY KEY(Code));";
		private const string TABLE_ZLK_WORK_TYPE =
			@"CREATE TABLE zlkWorkType(
            [ID] [tinyint] NOT NULL,
            [Description] [varchar](50) NOT NULL,
            PRIMARY KEY(ID));";

		#endregion

		private static Regex _InsertCommandRegEx;
		public static Regex InsertCommandRegEx
		{
			get
			{
				if (_InsertCommandRegEx == null)
				{
					_InsertCommandRegEx = new Regex(@"^(?'thestart'insert.*\()(?'columns'.*)(?'themiddle'\)\W+values\W+\()(?'columnvalues'.*)(?'theend'\).*$)", RegexOptions.IgnoreCase);
				}
				return _InsertCommandRegEx;
			}
		}

        /// <summary>
        /// Drops the table if present, then runs createSql on the same command and connection, so
        /// repeated calls leave a fresh empty table. createSql may hold several statements, as
        /// PopulateVersionTable's does. Any failure is rethrown wrapped with the table name.
        /// </summary>
        internal static void CreateDBTable(SQLiteConnectionInfo connectionInfo, string createSql, string table)
        {
            try
            {
                string sql = "DROP TABLE IF EXISTS " + table;
                using (var connection = new SQLiteConnection(connectionInfo.ADONETConnectionString))
                {
                    connection.Open();
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.Text;
                        command.CommandText = sql;
                        command.ExecuteNonQuery();
                        Trace.WriteLine("Executing: " + createSql, typeof(SQLiteExportUtils).Name);
                        command.CommandText = createSql;
                        command.ExecuteNonQuery();
                    }
                    connection.Close();
                }
            }
            catch (Exception exception)
            {
                throw new Exception(string.Format("An exception occurred while creating {0} Database table.", table), exception);
            }
        }

		/// <summary>
		/// Table names come from the enum names, the same strings PopulateContractTables uses as
		/// insert targets, so every result set has a table to land in.
		/// </summary>
		public static void CreateContractTables(SQLiteConnectionInfo connectionInfo)
		{
			if (connectionInfo == null)
			{
				throw new ArgumentNullException("connectionInfo", "Parameter 'connectionInfo' can not be null.");
			}
			CreateDBTable(connectionInfo, TABLE_CONTRACT, ContractTables.Contract.ToString());
			CreateDBTable(connectionInfo, TABLE_ESTIMATE, ContractTables.Estimate.ToString());
			CreateDBTable(connectionInfo, TABLE_ESTIMATE_CATEGORY, ContractTables.EstimateCategory.ToString());
			CreateDBTable(connectionInfo, TABLE_ESTIMATE_ITEM, ContractTables.EstimateItem.ToString());
			CreateDBTable(connectionInfo, TABLE_JOB, ContractTables.Job.ToString());
			CreateDBTable(connectionInfo, TABLE_JOB_ITEMS, ContractTables.JobItems.ToString());
			CreateDBTable(connectionInfo, TABLE_JOB_POSTING, ContractTables.JobPosting.ToString());
			CreateDBTable(connectionInfo, TABLE_JOB_POSTING_ITEM, ContractTables.JobPostingItem.ToString());
			CreateDBTable(connectionInfo, TABLE_PROJECT, ContractTables.Project.ToString());
			CreateDBTable(connectionInfo, TABLE_USER_PAY_ITEM_CODES, ContractTables.UserPayItemCodes.ToString());
			CreateDBTable(connectionInfo, TABLE_ZLK_FED_CONST_CLASS, ContractTables.zlkFedConstClass.ToString());
			CreateDBTable(connectionInfo, TABLE_ZLK_PAY_ITEM_CODES, ContractTables.zlkPayItemCodes.ToString());
			CreateDBTable(connectionInfo, TABLE_ZLK_PROJECT_TYPE, ContractTables.zlkProjectType.ToString());
			CreateDBTable(connectionInfo, TABLE_ZLK_WORK_TYPE, ContractTables.zlkWorkType.ToString());
		}

		/// <summary>
		/// Maps a .NET type to the DbType member with the same name, so typeof(string) gives
		/// "String" and then DbType.String. Both branches do the same conversion; only the second
		/// swallows a failure, which leaves the DbType that a new SQLiteParameter starts with.
		/// </summary>
		public static DbType DbTypeForDataType(Type type)
		{
			var parameter = new SQLiteParameter();
			var converter = TypeDescriptor.GetConverter(parameter.DbType);
			if (converter.CanConvertFrom(type))
			{
				parameter.DbType = (DbType)converter.ConvertFrom(type.Name);
			}
			else
			{
				try
				{
					parameter.DbType = (DbType)converter.ConvertFrom(type.Name);
				}
				catch (Exception)
				{ }
			}
			return parameter.DbType;
		}

		/// <summary>
		/// Reads the destination's current rows and schema through SELECT *, and
		/// SQLiteCommandBuilder derives the INSERT from that schema. The source rows are added as
		/// new rows and saved with one adapter Update on the caller's transaction. Rows already in
		/// the table come back unchanged and are not written again.
		/// </summary>
		public static void InsertDataToDatabase(DataTable dataTable, string tableName, SQLiteTransaction transaction, bool append)
		{
			if (dataTable == null)
			{
				throw new ArgumentNullException("fileLines", "Parameter 'fileLines' can not be null.");
			}
			if (string.IsNullOrEmpty(tableName))
			{
				throw new ArgumentNullException("tableName", "Parameter 'tableName' can not be null.");
			}
			if (transaction == null)
			{
				throw new ArgumentNullException("transaction", "Parameter 'transaction' can not be null.");
			}
			using (var dataAdapter = new SQLiteDataAdapter())
			{
				dataAdapter.SelectCommand = transaction.Connection.CreateCommand();
				dataAdapter.SelectCommand.CommandType = CommandType.Text;
				dataAdapter.SelectCommand.Transaction = transaction;
				dataAdapter.SelectCommand.CommandText = "SELECT * FROM " + tableName;
				var dataTableSchema = new DataTable();
				// Fill gives the columns in the table's own order; FillSchema adds key and
				// constraint information to the same table.
				dataAdapter.Fill(dataTableSchema);
				dataAdapter.FillSchema(dataTableSchema, SchemaType.Mapped);

				// Only the first auto-increment column of the source is considered.
				bool isAutoIncrement = false;
				DataColumn autoIncrementColumn = null;
				foreach (DataColumn column in dataTable.Columns)
				{
					if (column.AutoIncrement)
					{
						isAutoIncrement = true;
						autoIncrementColumn = column;
						break;
					}
				}
				using (var commandBuilder = new SQLiteCommandBuilder(dataAdapter))
				{
					try
					{
						var insertCommand = commandBuilder.GetInsertCommand(true);
						// Puts the auto-increment column first in both the column and value lists
						// and inserts its parameter at index 0. The parameter uses the column name
						// as its source column, so the source's own values are written rather than
						// left out. It throws if the INSERT text does not fit the regex.
						if (isAutoIncrement)
						{
							var m = InsertCommandRegEx.Match(insertCommand.CommandText);
							if (!m.Success)
							{
								throw new Exception();
							}
							string strStart = m.Groups["thestart"].Value;
							string cols = "[" + autoIncrementColumn.ColumnName + "], " + m.Groups["columns"].Value;
							string strMiddle = m.Groups["themiddle"].Value;
							string colvals = "@" + autoIncrementColumn.ColumnName + ", " + m.Groups["columnvalues"].Value;
							string strEnd = m.Groups["theend"].Value;
							insertCommand.CommandText = strStart + cols + strMiddle + colvals + strEnd;
							var param = DbTypeForDataType(autoIncrementColumn.DataType);
							// The size is the source column's MaxLength, which DataColumn reports
							// as -1 for non-string columns.
							var sqliteParam = new SQLiteParameter("@" + autoIncrementColumn.ColumnName, param, autoIncrementColumn.MaxLength, autoIncrementColumn.ColumnName);
							insertCommand.Parameters.Insert(0, sqliteParam);
						}

						insertCommand.Transaction = transaction;

						dataAdapter.InsertCommand = insertCommand;
						try
						{
							foreach (DataRow row in dataTable.Rows)
							{
								// Copies by ordinal, so source column i goes to local column i.
								// The source must not have more columns than the local table, and
								// the two column orders must agree.
								DataRow insertRow = dataTableSchema.NewRow();
								for (int i = 0; i < dataTable.Columns.Count; i++)
								{
									insertRow[i] = row[i];
								}
								dataTableSchema.Rows.Add(insertRow);
							}
							// Update runs the INSERT once for each added row.
							dataAdapter.Update(dataTableSchema);
						}
						catch (Exception exception)
						{
							// The format puts a line break before the table name.
							throw new Exception(string.Format("Error saving data to table:{1}{0}", tableName, Environment.NewLine), exception);
						}
					}
					finally
					{
						if (commandBuilder != null)
						{
							commandBuilder.Dispose();
						}
					}
				}
			}
		}

		public static bool PopulateContract(SQLiteConnectionInfo liteConnectionInfo, SqlDBConnectionInfo rsConnectionInfo, SqlConnection connection, Contract contract, LongProcessStatusForm statusForm)
		{
			// Passes straight through to PopulateContractTables.
			return PopulateContractTables(liteConnectionInfo, rsConnectionInfo, connection, contract, statusForm);
		}

		/// <summary>
		/// Runs the stored procedure with a 300-second timeout and walks the ContractTables names
		/// in value order. Each DataTable.Load consumes one result set and moves the reader to the
		/// next, so the procedure must return its sets in that order. Each table gets its own
		/// connection and commit, so a failure leaves the earlier tables filled. On failure the
		/// exception names the table being processed; when the method does return, the result is
		/// true.
		/// </summary>
		private static bool PopulateContractTables(SQLiteConnectionInfo liteConnectionInfo, SqlDBConnectionInfo rsConnectionInfo, SqlConnection connection, Contract contract, LongProcessStatusForm statusForm)
		{
			bool result = false;
            string table = string.Empty;
			try
			{
				statusForm.SetStatus("Populating data tables");
                DataTable dataTable = null;
				using (SqlCommand cmdGetData = connection.CreateCommand())
				{
					cmdGetData.CommandTimeout = 300;
					cmdGetData.CommandType = CommandType.StoredProcedure;
					cmdGetData.CommandText = "dbo.MDC_Contract_GetContract";
					cmdGetData.Parameters.Add("@ContractID", SqlDbType.Int).Value = contract.ID;
					using (SqlDataReader reader = cmdGetData.ExecuteReader())
					{
						// Enum.GetNames returns the names ordered by their underlying values.
						string[] tables = Enum.GetNames(typeof(ContractTables));
						int iTables = 0;
						int cntTables = tables.Length;
						foreach (string strTable in tables)
						{
                            table = strTable;
                            iTables++;
							statusForm.SetSubStatus(strTable);
							// Progress is the whole percentage of tables started, so the 7th of 14
							// shows 7 * 100 / 14 = 50.
							statusForm.UpdateProgress(iTables * 100 / cntTables);
							dataTable = new DataTable();
							dataTable.Load(reader);
							using (var sqliteConnection = new SQLiteConnection(liteConnectionInfo.ADONETConnectionString))
							{
								sqliteConnection.Open();
								using (var transaction = sqliteConnection.BeginTransaction())
								{
									InsertDataToDatabase(dataTable, strTable, transaction, false);
									transaction.Commit();
								}
								sqliteConnection.Close();
							}
						}
					}
				}
				statusForm.SetStatusComplete("Populating data tables");
				result = true;
			}
			catch (Exception exception)
			{
				throw new Exception("An exception occurred while populating Cloud Data (" + table + ").", exception);
			}
			return result;
		}
		/// <summary>
		/// Values 1 to 14 set the order in which result sets are read, and the names double as the
		/// SQLite table names.
		/// </summary>
		public enum ContractTables
		{
			Contract = 1,
			Estimate = 2,
			EstimateCategory = 3,
			EstimateItem = 4,
			Job = 5,
			JobItems = 6,
			JobPosting = 7,
			JobPostingItem = 8,
			Project = 9,
			UserPayItemCodes = 10,
			zlkFedConstClass = 11,
			zlkPayItemCodes = 12,
			zlkProjectType = 13,
			zlkWorkType = 14,
		}
	}
}
