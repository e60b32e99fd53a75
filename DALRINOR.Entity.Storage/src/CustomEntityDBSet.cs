using DALRINOR.Common.DB.PCL;

namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// The set of one user-defined entity kind: CustomEntityInstance rows in the kind's own table.
    /// </summary>
    public class CustomEntityDBSet : DBSet<CustomEntityInstance>
    {
        public CustomEntityDBSet(IDBConnectionProvider connectionProvider, ISQLLanguageService languageService, CustomEntity entityKind)
            : base(connectionProvider, languageService, EntityDBInitializer.GetOrCreate(typeof(CustomEntityInstance), languageService, null, new TableAttribute(entityKind.Table, entityKind.Schema)))
        {
            EntityKind = entityKind;
        }

        public CustomEntity EntityKind { get; }
    }
}
