/*
 * Declares schema work against a connection. It checks whether a database, schema or table exists,
 * creates a database for a named edition, and runs a schema-change query or scripts given as a
 * file path or as a sequence of commands.
 */
namespace DALRINOR.Common.DB.PCL
{
    public interface ISchemaDAL
    {
        bool DatabaseExists(IDBConnectionProvider connProvider);
        void ExecuteSchemaChange(IDBConnectionProvider connectionProvider, string query);
        bool TableExists(IDBConnectionProvider connectionProvider, string schemaName, string tableName);
        void ExecuteSqlScriptFile(IDBConnectionProvider connectionProvider, string file);
        void ExecuteSqlScriptFile(IDBConnectionProvider connectionProvider, System.Collections.Generic.IEnumerable<string> commands);
        bool SchemaExists(IDBConnectionProvider connectionProvider, string schemaName);
        void CreateDatabase(IDBConnectionProvider connProvider, string databaseEdition);
    }
}
