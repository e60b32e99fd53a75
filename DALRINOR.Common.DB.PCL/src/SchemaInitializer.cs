/*
 * Wraps a table's schema name and asks the language service for scripts that create or drop that
 * schema; both scripts are rebuilt on every read, with no caching.
 */
namespace DALRINOR.Common.DB.PCL
{
    public class SchemaInitializer
    {
        private readonly ISQLLanguageService _LanguageService;

        public SchemaInitializer(TableAttribute ta, ISQLLanguageService languageService)
        {
            _LanguageService = languageService;
            Schema = ta;
        }

        public TableAttribute Schema { get; }

        public string CreateSqlScript => _LanguageService.EnsureSchemaExists(SchemaName);

        public string SchemaName => Schema.Schema;

        public string DropSqlScript => _LanguageService.EnsureSchemaDropped(SchemaName);
    }
}
