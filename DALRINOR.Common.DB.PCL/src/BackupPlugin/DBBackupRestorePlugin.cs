/*
 * Supplies default backup and restore behaviour as virtual properties, so a subclass overrides
 * only what it needs. Each delegate reads the connection's Database name, and where used the local
 * clock, when it is invoked rather than when the property is read.
 */
using System;

namespace DALRINOR.Common.DB.PCL.BackupPlugin
{
    public class DBBackupRestorePlugin : IDBBackupRestorePlugin
    {
        public virtual BackupNameDelegate BackupName => (IDBConnectionProvider dbConn)=>$"{dbConn.Database} Database Backup";

        public virtual BackupVersionIsOkToRestoreDelegate BackupOkToRestore => (backupDescription) => true;

        public virtual DatabaseDescriptionDelegate DatabaseDescription => (IDBConnectionProvider dbConn) => $"{dbConn.Database} backup created: { DateTime.Now}";

        public virtual String DBOwnerUserName => String.Empty;

        public virtual String DBOwnerReversableEncryptedPassword => String.Empty;

        public virtual DefaultBackupFilenameDelegate DefaultBackupFilename => (dbConn) =>
        {
            // A database named Sales gives Sales_yyyy-MM-dd.bak with today's local date.
            var datetime = $"{DateTime.Now:yyyy-MM-dd}";
            return $"{dbConn.Database}_{datetime}.bak";
        };

        /// <summary>
        /// Rejects tempdb and master in any letter case; every other name passes.
        /// </summary>
        public virtual Predicate<string> IsValidDB => (dbName) => (!dbName.Equals("tempdb", StringComparison.OrdinalIgnoreCase) && !dbName.Equals("master", StringComparison.OrdinalIgnoreCase));

    }
}
