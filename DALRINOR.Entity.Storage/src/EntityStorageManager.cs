/*
 * Holds one process-wide custom field context. On initialization it creates that context's
 * database when it does not exist yet, then hands the relationship-type and custom-type sets to
 * their strategy toolboxes. Applying upgrades puts the given context in the static property only
 * for the length of the upgrade call when none is set yet, and clears it again afterward.
 */
using System.Data.SqlClient;
using DALRINOR.Common.DB.PCL;
using System.Reflection;

namespace DALRINOR.Entity.Storage
{
    public static class EntityStorageManager
    {
        public static CustomFieldDBContext CustomFieldDBContext { get; private set; }

        public static void Initialize(CustomFieldDBContext dbContext)
        {
            CustomFieldDBContext = dbContext;

            if (!dbContext.Exists())
            {
                var custManager = new DBContextManager(dbContext, dbContext.LanguageService);

                custManager.EnsureDBContextExists();
            }

            // The entity type's table attribute picks its set out of the context, and the cast
            // expects GetDBSet to return the typed set for that entity.
            var tableAttr = typeof(CustomEntityRelationshipType).GetCustomAttribute<TableAttribute>();
            var dbset = dbContext.GetDBSet(tableAttr);
            StrategyModel<CustomEntityRelationshipType, RelationshipTypeStrategy>.ToolBox.Initialize((DBSet<CustomEntityRelationshipType>)dbset);

            tableAttr = typeof(CustomType).GetCustomAttribute<TableAttribute>();
            dbset = dbContext.GetDBSet(tableAttr);
            StrategyModel<CustomType, CustomTypeStrategy>.ToolBox.Initialize((DBSet<CustomType>)dbset);
        }

        public static void ApplyApplicableDBUpgrades(CustomFieldDBContext dbContext)
        {
            // Records whether this call put the context in place, so only a context set here is
            // cleared and one set by Initialize stays.
            var custDBSet = false;
            if (CustomFieldDBContext == null)
            {
                //We only need to define it for this one instance
                custDBSet = true;
                CustomFieldDBContext = dbContext;
            }

            CustomFieldDBUpgrades.ApplyApplicableDBUpgrades(dbContext);

            if (custDBSet)
            {
                CustomFieldDBContext = null;
            }
        }
    }
}
