/*
 * Lists filter field value formats numbered from 1, so the default value zero matches no named
 * member.
 */
namespace DALRINOR.Common.PCL
{
    public enum FilterFieldFormatPCL
    {
        Date = 1,
        Decimal = 2,
        Integer = 3,
        String = 4
    }
}
