/*
 * Moves contract data between the central SQL Server database and cloud blob storage, using one
 * temp folder for every local file. For export, CreateSqliteFile names a file and calls
 * CreateLiteDatabase, which wipes and recreates the folder and builds a SQLite file holding the
 * export and version tables. SQLiteExportUtils then creates and fills the contract tables, and
 * SendToCloud removes older blobs for the same contract before uploading. For import,
 * ImportAvailableContracts downloads the XML blobs and ImportFile reads one into a DataSet.
 * ImportPosting then checks its JobPosting key against the database, asks the user how to handle a
 * duplicate, imports the posting and removes the file locally and in the container.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using DALRINOR.Common.AzureStorage;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.Utils;
using DALRINOR.Common.WinForms;
using DALRINOR.Entity.Storage.SQLite;
using DALRINOR.Entity.Storage.TSQL;
using System.Data.SqlClient;
using System.Threading.Tasks;
using DALUtils = DALRINOR.Common.DB.PCL.DALUtils;

namespace VELVATEC.ZENMEDOR.Core
{
	/// <summary>
	/// Exports one contract into a local SQLite file and uploads it to the blob container, and
	/// downloads posting XML files and imports them into the central database. Every local file
	/// goes to the same temp folder, "ZENMEDOR" under the temp path.
	/// </summary>
	public class CloudServices
	{
		private const string TABLE_DBVERSION =
			@"CREATE TABLE DBVersion (Version varchar(20));
                                               INSERT INTO zlkExportTables VALUES (1,'DBVersion','AAA','')";
		private const string TABLE_EXPORTTABLES =
			@"CREATE TABLE zlkExportTables (OrderNumber INTEGER, Name varchar(50), DataType varchar(25), FilterClause TEXT DEFAULT '') ";

		/// <summary>
		/// Container key passed as the first argument to every blob helper call.
		/// </summary>
		private readonly string _AzureKey;


		private readonly AzureStorageHelper _Helper;

		/// <summary>
		/// Overwritten by each CreateSqliteFile call with the newest export's name.
		/// </summary>
		private string _DBNameMinusExtension;

		/// <summary>
		/// Filled by CreateLiteDatabase through its out parameter; it is null if creation failed.
		/// </summary>
		private SQLiteConnectionInfo _LiteConnectionInfo;

		public CloudServices()
		{
			_AzureKey = CoreDBUtils.ZENMEDOROverseer.AzureContainerKey;
			_Helper = new AzureStorageHelper(ZENMEDOROverseer.AzureConnectionString);
		}

		/// <summary>
		/// Deletes the central JobPosting rows that match the posting being imported. The key is
		/// the PostingDate and ProjectID of the first JobPosting row, plus the given contract's ID
		/// rather than any ContractID in the file. It throws if the DataSet has no JobPosting table
		/// or that table has no rows.
		/// </summary>
		private void DeletePosting(DataSet dataSet, Contract contract)
		{
			DateTime postingDate = DateTime.Parse(dataSet.Tables["JobPosting"].Rows[0]["PostingDate"].ToString());
			var projectId = int.Parse(dataSet.Tables["JobPosting"].Rows[0]["ProjectID"].ToString());
			DALUtils.Inline.ExecuteNonQuery(CoreDBUtils.DBConnectionProvider, "DELETE FROM JobPosting WHERE PostingDate=@PostingDate AND ContractID=@ContractID AND ProjectID=@ProjectID", "@PostingDate", postingDate, "@ContractID", contract.ID, "@ProjectID", projectId);
		}

		/// <summary>
		/// Uses the same three-part key as DeletePosting, so a true result means DeletePosting will
		/// find rows to remove.
		/// </summary>
		private bool PostingExists(DataSet dataSet, Contract contract)
		{
			DateTime postingDate = DateTime.Parse(dataSet.Tables["JobPosting"].Rows[0]["PostingDate"].ToString());
			var projectId = int.Parse(dataSet.Tables["JobPosting"].Rows[0]["ProjectID"].ToString());
            return DALUtils.Inline.GetDataTable(CoreDBUtils.DBConnectionProvider,
                "SELECT TOP 1 * FROM JobPosting WHERE PostingDate=@PostingDate AND ContractID=@ContractID AND ProjectID=@ProjectID", "@PostingDate", postingDate, "@ContractID", contract.ID, "@ProjectID", projectId).Rows.Count > 0;
        }

		/// <summary>
		/// On failure it shows the exception, sets the connection info to null and returns false.
		/// On success the new file holds only zlkExportTables and DBVersion. zlkExportTables must
		/// be created first because the version SQL inserts a row into it.
		/// </summary>
		public static bool CreateLiteDatabase(string dbNameMinusExtension, SqlDBConnectionInfo rsConnectionInfo, out SQLiteConnectionInfo liteConnectionInfo)
		{
			try
			{
				string dbNameFull = dbNameMinusExtension + ZENMEDORFileExtension.Zenmedor5Contract;
				string strFilePath = Path.Combine(Path.GetTempPath(), "ZENMEDOR\\");
				if (Directory.Exists(strFilePath))
				{
					// Deleting the whole folder also removes any downloaded posting files or
					// earlier exports left in it.
					Directory.Delete(strFilePath, true);
				}
				Directory.CreateDirectory(strFilePath);
				string fullPath = Path.Combine(strFilePath, dbNameFull);
				liteConnectionInfo = new SQLiteConnectionInfo(fullPath);
				liteConnectionInfo.CreateDatabaseFile();
				SQLiteExportUtils.CreateDBTable(liteConnectionInfo, TABLE_EXPORTTABLES, "zlkExportTables");
				PopulateVersionTable(liteConnectionInfo, rsConnectionInfo);
			}
			catch (Exception exception)
			{
				CommonUtils.DisplayException(exception);
				liteConnectionInfo = null;
				return false;
			}
			return true;
		}

		public FileInfo CreateSqliteFile(Contract contract, string extension, LongProcessStatusForm statusForm)
		{
			// Builds Contract_year_month_day_hour_minute_CID_ followed by the exported contract
			// number. Month, day, hour and minute are padded to two digits, so month 3 becomes
			// "03". SendToCloud splits names on the "CID_" marker to find older uploads of the
			// same contract.
			_DBNameMinusExtension = string.Format("Contract_{0}_{1}_{2}_{3}_{4}_{5}", DateTime.Now.Year, DateTime.Now.Month.ToString("0#"), DateTime.Now.Day.ToString("0#"), DateTime.Now.Hour.ToString("0#"), DateTime.Now.Minute.ToString("0#"), "CID_" + Contract.ExportContractFileName(contract.ContractNumber));
			// Strips every space from the name, including any inside the contract number part.
			_DBNameMinusExtension = _DBNameMinusExtension.Replace(" ", string.Empty);
			if (!CreateLiteDatabase(_DBNameMinusExtension, CoreDBUtils.DBConnectionProvider, out _LiteConnectionInfo))
			{
				throw new Exception("Sqlite database not created successfully.");
			}
			SQLiteExportUtils.CreateContractTables(_LiteConnectionInfo);

			statusForm.SetStatusComplete("Creating Job Database");
			using (var connection = new SqlConnection(CoreDBUtils.DBConnectionProvider.ADONETConnectionString))
			{
				connection.Open();
				// When population reports false, the method returns null instead of a FileInfo.
				if (!SQLiteExportUtils.PopulateContract(_LiteConnectionInfo, CoreDBUtils.DBConnectionProvider, connection, contract, statusForm))
				{
					connection.Close();
					return null;
				}
				connection.Close();
			}
			return new FileInfo(_LiteConnectionInfo.DatabaseFile);
		}



		public async Task<List<FileInfo>> ImportAvailableContracts()
		{
			var files = new List<FileInfo>();
			// Lists blobs with the "xml" filter and saves each one under its blob name. A local
			// file's Name therefore matches the blob that RemoveLocalAndCloudFile deletes. The
			// folder is created only if missing, so files already in it are kept.
			var blobs = await _Helper.GetBlobList(this._AzureKey, "xml");
			string dbStagingPath = Path.Combine(Path.GetTempPath(), "ZENMEDOR\\");
			if (!Directory.Exists(dbStagingPath))
			{
				Directory.CreateDirectory(dbStagingPath);
			}
			foreach (var name in blobs)
			{
				await _Helper.DownloadFileFromContainer(this._AzureKey, name, dbStagingPath);
				var f = new FileInfo(Path.Combine(dbStagingPath, name));
				files.Add(f);

			}
			
			return files;
		}

		public DataSet ImportFile(FileInfo file)
		{
			var dataSet = new DataSet();
			// ReadXml builds the tables from the file; ImportPosting later needs a JobPosting
			// table with at least one row.
			dataSet.ReadXml(file.FullName);
			return dataSet;
		}

		/// <summary>
		/// If the posting already exists, the user chooses. Replacing deletes the central rows and
		/// then imports. Declining asks whether to delete the download from both the folder and the
		/// container or only locally, and imports nothing. A new posting is imported without any
		/// prompt. The counter is raised before the import call, and after the import the file is
		/// removed locally and in the container.
		/// </summary>
		public void ImportPosting(DataSet dataSet, FileInfo file, Contract contract, ref int postingsImported)
		{
			DialogResult yesNo;
			if (PostingExists(dataSet, contract))
			{
				yesNo = MessageBox.Show("Posting already exists in database, would you like to replace the posting?", "Posting Already Exists!", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
				if (yesNo == DialogResult.No)
				{
					if (MessageBox.Show("Would you like to delete the downloaded posting?", "Delete New Posting?", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
					{
						RemoveLocalAndCloudFile(file);
					}
					else
					{
						RemoveLocal(file);
					}
				}
				else
				{
					DeletePosting(dataSet, contract);
				}
			}
			else
			{
				yesNo = DialogResult.Yes;
			}
			if (yesNo == DialogResult.Yes)
			{
				postingsImported++;
				Contract.ImportDailyPostingFromCloud(dataSet);
				RemoveLocalAndCloudFile(file);
			}
		}

		public static void PopulateVersionTable(SQLiteConnectionInfo connectionInfo, SqlDBConnectionInfo rsConnectionInfo)
		{
			if (connectionInfo == null)
			{
				throw new ArgumentNullException("connectionInfo", "Parameter 'connectionInfo' can not be null.");
			}
			// The statements create DBVersion, register it in zlkExportTables and insert the
			// current version string as its single row.
			var createSql = @"CREATE TABLE DBVersion (Version varchar(20));
                                               INSERT INTO zlkExportTables VALUES (1,'DBVersion','AAA',''); INSERT INTO DBVersion VALUES ('" + CoreUtils.VERSION50 + @"'); ";
            SQLiteExportUtils.CreateDBTable(connectionInfo, createSql, "DBVersion");
		}

		public void RemoveLocal(FileInfo file)
		{
			File.Delete(file.FullName);
		}

		public void RemoveLocalAndCloudFile(FileInfo file)
		{
			File.Delete(file.FullName);
			// Uses the file name alone as the blob name.
			_Helper.DeleteFileFromContainer(this._AzureKey, file.Name);
		}

		public async Task<bool> SendToCloud(FileInfo file, string contractID)
		{
			var blobs = await _Helper.GetBlobList(this._AzureKey, "zenmedor5contract");
			foreach (var f in blobs)
			{
			    // Compares the text after "CID_" in each blob name, without extension, with
			    // contractID, ignoring case. Matching blobs are deleted before the new upload, so
			    // older exports of the same contract are removed.
			    if (Path.GetFileNameWithoutExtension(f).Split(new[] { "CID_" }, StringSplitOptions.None)[1].EqualsIgnoreCase(contractID))
			    {
                    _Helper.DeleteFileFromContainer(this._AzureKey, f);
			    }
			}
			await _Helper.UploadFileToContainer(this._AzureKey, file.FullName);
			// Returns true whenever it completes; failures surface as exceptions.
			return true;
		}
	}
}
