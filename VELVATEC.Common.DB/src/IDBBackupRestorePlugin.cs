using System;
using System.Windows.Forms;

using DALRINOR.Entity.Storage.TSQL;

namespace VELVATEC.Common.DB {
	/// <summary>
	/// Decides whether a backup, known by its description, may be restored; the owner window is
	/// there for any question the decision has to ask the user.
	/// </summary>
	public delegate bool BackupVersionIsOkToRestoreDelegate(string backupDescription, IWin32Window ownerFormWindow);

	/// <summary>
	/// What DatabaseBackupForm asks of the program about its databases: which ones it may list, and
	/// the names and descriptions backups get. DBBackupRestorePlugin is the default.
	/// </summary>
	public interface IDBBackupRestorePlugin {
		BackupNameDelegate BackupName { get; }
		BackupVersionIsOkToRestoreDelegate BackupOkToRestore { get; }
		DatabaseDescriptionDelegate DatabaseDescription { get; }
		DefaultBackupFilenameDelegate DefaultBackupFilename { get; }
		Predicate<string> IsValidDB { get; }
		string DBOwnerUserName { get; }
		string DBOwnerReversableEncryptedPassword { get; }
	}
}
