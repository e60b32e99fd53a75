using System;
using System.Globalization;
using System.IO;
using System.Linq;
using DALRINOR.Common.AzureStorage;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.Entity.Storage.TSQL;
using VELVATEC.Common.DB;
using DAL = DALRINOR.Common.DB.PCL.DALUtils;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// The core's database helpers around the program's one ZENMEDOROverseer (set at start).
    /// </summary>
    public static class CoreDBUtils
    {
        /// <summary>
        /// Online backups are named like "ZENMEDORBackup_yyyy-MM-dd_HH-mm-ss.zip".
        /// </summary>
        private const string ONLINE_BACKUP_PREFIX = "ZENMEDORBackup_";
        private const string ONLINE_BACKUP_DATE_FORMAT = "yyyy-MM-dd_HH-mm-ss";

        public static ZENMEDOROverseer ZENMEDOROverseer { get; set; }

        /// <summary>
        /// The connection to the program's SQL Server database.
        /// </summary>
        public static SqlDBConnectionInfo DBConnectionProvider
        {
            get { return ZENMEDOROverseer == null ? null : ZENMEDOROverseer.DBConnectionProvider as SqlDBConnectionInfo; }
        }

        /// <summary>
        /// True for the name of a database of this program (one that holds its DBVersion table).
        /// </summary>
        public static Predicate<string> IsMERLDB
        {
            get
            {
                return dbName =>
                {
                    if (dbName.IsNullOrEmpty() || DBConnectionProvider == null)
                        return false;
                    var sql = "SELECT COUNT(*) FROM [" + dbName.Replace("]", "]]") + "].INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME=@TableName";
                    return Convert.ToInt32(DAL.Inline.GetScalar(DBConnectionProvider, sql, "@TableName", Properties.Resources.DBVersionInfo_DBVersion_TableName)) > 0;
                };
            }
        }

        /// <summary>
        /// The login name of the user with this ID, or an empty string when there is none.
        /// </summary>
        public static string GetUserNameForID(int userID)
        {
            return DAL.Inline.GetScalar(DBConnectionProvider, "SELECT UserName FROM dbo.UserInfo WHERE ID=@ID", "@ID", userID).ToSafeString();
        }

        /// <summary>
        /// Days since the newest online backup in the cloud container; 0 when there is none.
        /// </summary>
        public static int GetDaysSinceLastBackup()
        {
            var helper = new AzureStorageHelper(ZENMEDOROverseer.AzureConnectionString);
            // Listed on a pool thread: awaited on the UI thread its continuation would wait for the blocked UI thread.
            var blobs = System.Threading.Tasks.Task.Run(() => helper.GetBlobList(ZENMEDOROverseer.AzureContainerKey, ".zip")).GetAwaiter().GetResult();
            DateTime newest = DateTime.MinValue;
            foreach (var name in blobs.Select(b => Path.GetFileNameWithoutExtension(b)).Where(b => b.StartsWith(ONLINE_BACKUP_PREFIX, StringComparison.OrdinalIgnoreCase)))
            {
                DateTime date;
                if (DateTime.TryParseExact(name.Substring(ONLINE_BACKUP_PREFIX.Length), ONLINE_BACKUP_DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) && date > newest)
                    newest = date;
            }
            return newest == DateTime.MinValue ? 0 : (int)(DateTime.Now - newest).TotalDays;
        }

        /// <summary>
        /// Shows the backup/restore window for the program's database.
        /// </summary>
        public static void ShowBackupForm(SqlDBConnectionInfo connectionInfo, System.Windows.Forms.IWin32Window owner)
        {
            using (var form = new DatabaseBackupForm(connectionInfo, new MERLDBBackupRestorePlugin()))
            {
                form.ShowDialog(owner);
            }
        }
    }
}
