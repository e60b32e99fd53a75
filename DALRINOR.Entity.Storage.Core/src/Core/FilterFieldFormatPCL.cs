/*
 * Enumerates filter field formats, numbered from 1, so 0 has no name.
 */
namespace DALRINOR.Entity.Storage.Core
{
    public enum FilterFieldFormatPCL { Date = 1, Decimal = 2, Integer = 3, String = 4 }
}
