/*
 * Builds a TableAttribute from a declaring type and one of its properties.
 */
using System.Reflection;

namespace DALRINOR.Entity.Storage.Core
{
    public interface ITableProvider
    {
        TableAttribute BuildTable(System.Type typeWherePropertyIsDefined, PropertyInfo propertyInfo);
    }
}
