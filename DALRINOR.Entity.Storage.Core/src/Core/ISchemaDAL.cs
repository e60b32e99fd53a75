/*
 * Declares operations that run against a database through a connection provider. They check
 * whether a database, schema or table exists, create a database for a given edition, and execute a
 * schema change or a script given as a file argument or as a list of commands.
 */
using System.Collections.Generic;

using DALRINOR.Common.DB.PCL;

namespace DALRINOR.Entity.Storage.Core
{
    public interface ISchemaDAL
    {
        bool DatabaseExists(IDBConnectionProvider connProvider);

        void ExecuteSchemaChange(IDBConnectionProvider connectionProvider, string query);

        bool TableExists(IDBConnectionProvider connectionProvider, string schemaName, string tableName);

        void ExecuteSqlScriptFile(IDBConnectionProvider connectionProvider, string file);
        void ExecuteSqlScriptFile(IDBConnectionProvider connectionProvider, IEnumerable<string> commands);

        bool SchemaExists(IDBConnectionProvider connectionProvider, string schemaName);

        void CreateDatabase(IDBConnectionProvider connProvider, string databaseEdition);
    }
}
