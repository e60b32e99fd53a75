/*
 * Enumerates two field layouts: delimited and fixed width.
 */
namespace DALRINOR.Common.PCL
{
    public enum FieldType
    {
        Delimited,
        FixedWidth
    }
}
