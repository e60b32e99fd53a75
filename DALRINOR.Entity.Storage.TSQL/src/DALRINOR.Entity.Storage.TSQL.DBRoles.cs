/*
 * Enum whose members carry the names of SQL Server's fixed database roles, such as db_owner and
 * db_datareader.
 */
namespace DALRINOR.Entity.Storage.TSQL
{
	public enum DBRoles
	{
		db_owner,
		db_accessadmin,
		db_backupoperator,
		db_datareader,
		db_datawriter,
		db_ddladmin,
		db_denydatareader,
		db_denydatawriter,
		db_securityadmin
	}

}
