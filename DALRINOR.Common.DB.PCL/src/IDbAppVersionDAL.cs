/*
 * Supplies a name and a creating SQL script for each database object that tracks application
 * versions and sessions. These objects are functions converting versions between bigint and string
 * forms, session and assembly-info tables, views of assembly versions and of the latest one, and
 * session upsert and get procedures. Each Name member pairs with the SQL member that carries the
 * same numeric prefix.
 */
using System.Data.Common;

namespace DALRINOR.Common.DB.PCL
{
	public interface IDbAppVersionDAL : IDAL
	{
        string DBAppVersion_000VersionFunctionName { get; }

        string DBAppVersion_000VersionFunctionSQL { get; }

        string DBAppVersion_00SessionsTableName { get; }

        string DBAppVersion_00SessionsTableSQL { get; }

        string DBAppVersion_01SessionAssemblyInfoTableName { get; }

        string DBAppVersion_01SessionAssemblyInfoTableSQL { get; }

        string DBAppVersion_02BigintVersionToStringFunctionName { get; }

        string DBAppVersion_02BigintVersionToStringFunctionSQL { get; }

        string DBAppVersion_03VersionAsStringFunctionName { get; }

        string DBAppVersion_03VersionAsStringFunctionSQL { get; }

        string DBAppVersion_04VersionAsBigintFunctionName { get; }

        string DBAppVersion_04VersionAsBigintFunctionSQL { get; }

        string DBAppVersion_05AssemblyVersionsViewName { get; }

        string DBAppVersion_05AssemblyVersionsViewSQL { get; }

        string DBAppVersion_06LatestAssemblyVersionViewName { get; }

        string DBAppVersion_06LatestAssemblyVersionViewSQL { get; }

        string DBAppVersion_07SessionUpsertProcName { get; }

        string DBAppVersion_07SessionUpsertProcSQL { get; }

        string DBAppVersion_08SessionGETProcName { get; }

        string DBAppVersion_08SessionGETProcSQL { get; }
    }
}
