/*
 * Wraps DBContext so callers get a CustomEntityDBSet by looking up the base set with a
 * CustomEntity's table and schema.
 */
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.PCL;

namespace DALRINOR.Entity.Storage
{
    public class CustomModuleDBContext : DBContext
    {
        protected internal CustomModuleDBContext(IDBConnectionProvider connectionProvider, ISQLLanguageService languageService) : base(connectionProvider, languageService)
        {
        }

        public CustomEntityDBSet GetDBSet(CustomEntity entityKind)
        {
            // If the base returns an object of another type, this cast throws
            // InvalidCastException.
            return (CustomEntityDBSet)base.GetDBSet(new TableAttribute(entityKind.Table, entityKind.Schema));
        }
    }
}
