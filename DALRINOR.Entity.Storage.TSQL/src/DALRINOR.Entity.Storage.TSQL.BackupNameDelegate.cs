/*
 * Delegate type that turns SQL connection details into a backup name string.
 */
namespace DALRINOR.Entity.Storage.TSQL
{
	public delegate string BackupNameDelegate(SqlDBConnectionInfo dbConnectionInfo);
}
