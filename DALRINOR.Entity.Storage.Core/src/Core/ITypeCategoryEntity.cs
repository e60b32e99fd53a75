/*
 * Database entity that also exposes a read-only type category name.
 */
namespace DALRINOR.Entity.Storage.Core
{
    public interface ITypeCategoryEntity : IDatabaseEntity
    {
        string TypeCategoryName { get; }
    }
}
