/*
 * Supplies default backup and restore behaviour, mostly as delegates that are built anew each time
 * a property is read. The backup name, description and default file name come from the
 * connection's database name. Every backup is accepted for restore, the owner credentials and
 * default database name are empty, and database names are filtered by prefix. Each member is
 * virtual, so a subclass can replace any one of them.
 */
using System;
using System.Windows.Forms;

using DALRINOR.Entity.Storage.TSQL;

namespace VELVATEC.Common.DB {
	public class DBBackupRestorePlugin : IDBBackupRestorePlugin {
		#region Properties
		public virtual BackupNameDelegate BackupName {
			get {
				return delegate(SqlDBConnectionInfo dbConn) {
					return dbConn.Database + " Database Backup";
				};
			}
		}
		public virtual BackupVersionIsOkToRestoreDelegate BackupOkToRestore {
			get {
				return delegate(string backupDescription, IWin32Window ownerFormWindow) {
					return true;
				};
			}
		}
		public virtual DatabaseDescriptionDelegate DatabaseDescription {
			get {
				return delegate(SqlDBConnectionInfo dbConn) {
					// DateTime.Now is read when the delegate runs, not when the property is read,
					// so each description carries the local time of its own call in the current
					// culture's format.
					return dbConn.Database + " backup created: " + DateTime.Now.ToString();
				};
			}
		}
		public virtual string DBOwnerUserName {
			get { return string.Empty; }
		}
		public virtual string DBOwnerReversableEncryptedPassword {
			get { return string.Empty; }
		}
		public virtual DefaultBackupFilenameDelegate DefaultBackupFilename {
			get {
				return delegate(SqlDBConnectionInfo dbConn) {
					string dateString = string.Format("{0:yyyy-MM-dd}", DateTime.Now);
					// For a database named Sales the result is "Sales_", then the local date as
					// year-month-day, then ".bak".
					return string.Format("{0}_{1}.bak", dbConn.Database, dateString);
				};
			}
		}
		public virtual string DefaultDatabaseName {
			get { return string.Empty; }
		}
		public virtual Predicate<string> IsValidDB {
			get {
				return delegate(string dbName) {
					// Only databases whose name begins with "rs" or "ixlelio", ignoring case,
					// qualify; a null name throws.
					return dbName.StartsWith("rs", StringComparison.OrdinalIgnoreCase) || dbName.StartsWith("ixlelio", StringComparison.OrdinalIgnoreCase);
				};
			}
		}
		#endregion
	}
}
