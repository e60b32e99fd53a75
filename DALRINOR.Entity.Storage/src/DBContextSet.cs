/*
 * Typed entity set for entity models that have a parameterless constructor. Both constructors pass
 * their arguments unchanged to DBSetInternal<T>, with or without an entity initializer.
 */
using DALRINOR.Common.DB.PCL;


namespace DALRINOR.Entity.Storage
{
	public class DBContextSet<T> : DBSetInternal<T>
		where T : IEntityModel, new()
	{
		public DBContextSet(IDBConnectionProvider connectionProvider, ISQLLanguageService languageService)
			: base(connectionProvider, languageService)
		{}
		public DBContextSet(IDBConnectionProvider connectionProvider, ISQLLanguageService languageService, EntityDBInitializer entityInitializer)
			: base(connectionProvider, languageService, entityInitializer) { }
	}
}
