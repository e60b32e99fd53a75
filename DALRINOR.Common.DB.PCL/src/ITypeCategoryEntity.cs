/*
 * Marks a database entity that reports the name of its type category.
 */
namespace DALRINOR.Common.DB.PCL
{
    public interface ITypeCategoryEntity : IDatabaseEntity
    {
        string TypeCategoryName { get; }
    }
}
