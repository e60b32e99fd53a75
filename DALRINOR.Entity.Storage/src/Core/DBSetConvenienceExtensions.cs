/*
 * Finds the column attribute that a set's entity initializer maps to a property, which is looked
 * up by name through reflection on the entity type.
 */
using DALRINOR.Common.DB.PCL;
using System.Reflection;

namespace DALRINOR.Entity.Storage.Core
{
    public static class DBSetConvenienceExtensions
    {
        public static ColumnAttribute ColumnByPropertyName(this IDBSet dbSet, string propertyName)
        {
            var pi = dbSet.EntityInitializer.Type.GetRuntimeProperty(propertyName);

            ColumnAttribute columnAttribute = null;

            // The try result is ignored, and whatever the out value holds is returned.
            dbSet.EntityInitializer.TryGetColumn(pi, out columnAttribute);

            return columnAttribute;
        }
    }
}
