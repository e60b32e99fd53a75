/*
 * Delegate type that turns SQL connection details into a database description string.
 */
namespace DALRINOR.Entity.Storage.TSQL
{
	public delegate string DatabaseDescriptionDelegate(SqlDBConnectionInfo dbConnectioninfo);
}
