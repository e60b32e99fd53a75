/*
 * Supplies a SQL Server backup/restore plugin that names backups, builds default backup file names
 * and descriptions from the database version, and warns before restoring backups older than a
 * minimum version. The name, file name and description delegates share a per-instance cache of the
 * last connection string, version text and full version info, so a version is loaded again only
 * when the connection changes or the cached value is empty. A restore check reads the version back
 * out of a backup description with a regex and compares it against the minimum.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Entity.Storage.TSQL;
using VELVATEC.Common.DB;

namespace VELVATEC.ZENMEDOR.Core
{
	/// <summary>
	/// Supplies uniquely identifiable names and descriptions for backups of this type of database.
	/// </summary>
	/// <remarks>
	/// Used in file save dialog.
	/// </remarks>
	public class MERLDBBackupRestorePlugin : DBBackupRestorePlugin
	{
		#region Public Overrides

		/// <summary>
		/// Restore is allowed without asking when the description is empty, holds no dotted number,
		/// or that number won't parse; the user is asked only for versions below the minimum.
		/// </summary>
		public override BackupVersionIsOkToRestoreDelegate BackupOkToRestore
		{
			get
			{
				return
					delegate ( string backupDescription, IWin32Window ownerFormWindow )
					{
						var retVal = true;

						if (!string.IsNullOrEmpty(backupDescription))
						{
							// Takes the first dotted number in the description, e.g. "ZENMEDOR
							// 4.1.3 Database Backup" yields "4.1.3".
							var m = DBVersionRegex.Match(backupDescription);
							if (m.Success)
							{
								Version ver = null;
								try
								{
									ver = new Version(m.Value);
								}
								catch (Exception)
								{
									// The pattern can match text such as a lone "." that Version
									// rejects, so an unreadable version permits the restore.
									return true;
								}
								// For example, 4.1.3 is below 4.2 and prompts, while 4.2.0 is not
								// below 4.2 and passes.
								if (ver < _MinDBVer)
								{
									var msg = string.Format(
										"Backup Database Version ({0}) appears to be older than {1} and may not be usable.\n\nRestore Anyway?",
										ver,
										_MinDBVer
									);
									// Button2 makes "No" the default, so pressing Enter declines
									// the restore.
									retVal = MessageBox.Show(
										ownerFormWindow,
										msg,
										"Restore Older Database?",
										MessageBoxButtons.YesNo,
										MessageBoxIcon.Question,
										MessageBoxDefaultButton.Button2
									) == DialogResult.Yes;
								}
							}
						}
						return retVal;
					};
			}
		}

		public override BackupNameDelegate BackupName
		{
			get
			{
				return
					delegate ( SqlDBConnectionInfo dbConn )
					{
						try
						{
							// Clearing _dbVerInfo on a reload forces DatabaseDescription to fetch
							// fresh info for the new connection.
							if (dbConn.ADONETConnectionString != _connStr || string.IsNullOrEmpty(_dbVer))
							{
								var dbVer = DBVersionInfo.Load(dbConn);
								_dbVer = dbVer.CurrentDBVersion.ToString();
								_dbVerInfo = null;
							}
							// If the load throws, this line is skipped and the previous connection
							// string stays cached.
							_connStr = dbConn.ADONETConnectionString;
						}
						catch (Exception ex)
						{
							Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") Getting BackupNameDelegate: " + ex, typeof(CoreDBUtils).Name);
							// Clearing the cache makes the next call retry the load; the name then
							// has an empty version, e.g. "ZENMEDOR  Database Backup".
							_dbVer = string.Empty;
						}
						return string.Format("{0} {1} Database Backup", dbConn.Database, _dbVer);
					};
			}
		}

		public override string DBOwnerUserName
		{
			get { return "ZENMEDORUser"; }
		}

		public override string DBOwnerReversableEncryptedPassword
		{
			get { return "ENCRYPTED_PASSWORD_PLACEHOLDER"; }
		}

		public override DefaultBackupFilenameDelegate DefaultBackupFilename
		{
			get
			{
				return delegate(SqlDBConnectionInfo dbConn)
				{
                    try
                    {
                        // Uses the same cache rules as BackupName, so either delegate may perform
                        // the load.
                        if (dbConn.ADONETConnectionString != _connStr || string.IsNullOrEmpty(_dbVer))
                        {
                            var dbVer = DBVersionInfo.Load(dbConn);
                            _dbVer = dbVer.CurrentDBVersion.ToString();
                            _dbVerInfo = null;
                        }
                        _connStr = dbConn.ADONETConnectionString;

                        // Dots become dashes so the file name holds one extension, e.g. "4.2.1"
                        // gives "ZENMEDOR_4-2-1_2024-05-01.bak".
                        var ver = _dbVer.Replace(".", "-");
                        // The date comes from the local clock, so the same database backed up on
                        // two days gets two file names.
                        var today = String.Format("{0:yyyy-MM-dd}", DateTime.Now);
                        var defaultBackupFilename = string.Format("{0}_{1}_{2}.bak", dbConn.Database, ver, today);
                        return defaultBackupFilename;
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") getting DefaultBackupFilenameDelegate: " + ex, typeof(CoreDBUtils).Name);
                        _dbVer = string.Empty;
                        // A failed load clears the cached version so the next call retries, and
                        // the file name comes from the base plugin instead.
                        return base.DefaultBackupFilename(dbConn);
                    }
				};
			}
		}

		public override string DefaultDatabaseName
		{
			get { return "ZENMEDOR"; }
		}

		public override DatabaseDescriptionDelegate DatabaseDescription
		{
			get
			{
				return
					delegate ( SqlDBConnectionInfo dbConn )
					{
						// This timestamped text is returned only when loading the version info
						// fails.
						var description = string.Concat(dbConn.Database, " backup created: ", DateTime.Now.ToString());
						try
						{
							// Unlike the other delegates, an empty _dbVerInfo also triggers a
							// reload here, since those delegates clear it.
							if (dbConn.ADONETConnectionString != _connStr || string.IsNullOrEmpty(_dbVer) || string.IsNullOrEmpty(_dbVerInfo))
							{
								var dbVer = DBVersionInfo.Load(dbConn);
								_dbVerInfo = dbVer.ToString();
								_dbVer = dbVer.CurrentDBVersion.ToString();
							}
							_connStr = dbConn.ADONETConnectionString;

							return _dbVerInfo;
						}
						catch (Exception ex)
						{
							Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") Getting FW and DB Version Info: " + ex, typeof(CoreDBUtils).Name);
							return description;
						}
					};
			}
		}

		public override Predicate<string> IsValidDB
		{
			get { return CoreDBUtils.IsMERLDB; }
		}

		#endregion Public Overrides

		#region Private Members

		/// <summary>
		/// Backups whose parsed version compares below this value trigger the restore prompt.
		/// </summary>
		readonly Version _MinDBVer = new Version("4.2");

		private Regex _DBVersionRegex;
		/// <summary>
		/// These three fields form the version cache shared by the name, file name and description
		/// delegates.
		/// </summary>
		private string _connStr;
		private string _dbVer;
		private string _dbVerInfo;

		private Regex DBVersionRegex
		{
			get
			{
				if (_DBVersionRegex == null)
				{
					_DBVersionRegex = new Regex(@"(?<Major>\d*)\.(?<Minor>\d*)(\.(?<Build>\d*)(\.(?<Revision>\d*))?)?");
				}
				return _DBVersionRegex;
			}
		}

		#endregion Private Members
	}
}
