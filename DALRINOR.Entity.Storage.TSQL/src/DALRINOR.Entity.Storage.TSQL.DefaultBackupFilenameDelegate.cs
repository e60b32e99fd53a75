/*
 * Delegate type that turns SQL connection details into a default backup file name.
 */
namespace DALRINOR.Entity.Storage.TSQL
{
	public delegate string DefaultBackupFilenameDelegate(SqlDBConnectionInfo dbConnectionInfo);
}
