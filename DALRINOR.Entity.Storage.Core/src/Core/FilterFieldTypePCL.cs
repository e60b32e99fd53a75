/*
 * Enumerates filter field kinds, numbered 1 to 5, so 0 has no name.
 */
namespace DALRINOR.Entity.Storage.Core
{
    public enum FilterFieldTypePCL { EnteredVal = 1, Hidden = 2, Range = 3, ValRange = 4, Value = 5 }
}
