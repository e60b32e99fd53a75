namespace DALRINOR.Common.DB.PCL.BackupPlugin
{
    using System;

    /// <summary>
    /// DBBackupRestorePlugin implements this. Its defaults name backups after the database and
    /// accept every backup for restore. They also return empty owner credentials and reject tempdb
    /// and master as backup targets.
    /// </summary>
    public interface IDBBackupRestorePlugin
    {   

        /// <summary>
        /// The name of the backup backup displayed in the user list 
        /// </summary>
        BackupNameDelegate BackupName{ get; }

        /// <summary>
        /// Determine if a backup is valid to restore given a string which is returned from the IDbBackupPlugin.BackupName delegate
        ///  in the user when selecting a backup to restore
        /// </summary>
        BackupVersionIsOkToRestoreDelegate BackupOkToRestore { get; }

        /// <summary>
        /// Returns a string describing the backup
        /// </summary>
        DatabaseDescriptionDelegate DatabaseDescription { get; }

        /// <summary>
        /// return the user name of the Owner of the database, 
        /// If String.Empty is returned ""sa" will be used
        /// </summary>
        String DBOwnerUserName { get; }

        /// <summary>
        /// return the encrypted password for the dbowner, use the same password decryption algorythem to decrypt this password as was used to encrypt it
        /// see the default implementation for an implementation example
        /// </summary>
        String DBOwnerReversableEncryptedPassword { get; }

        /// <summary>
        /// return the default backup filename for the database, presented in the default savefile dialog
        /// </summary>
        DefaultBackupFilenameDelegate DefaultBackupFilename { get; }

        /// <summary>
        /// returns if the database name backups can be created for
        /// </summary>
        Predicate <String> IsValidDB { get; }
              
    }
}
