/*
 * Wraps a table's schema name. On every read, the create and drop scripts are requested afresh
 * from the language service and are not cached.
 */
namespace DALRINOR.Entity.Storage.Core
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
