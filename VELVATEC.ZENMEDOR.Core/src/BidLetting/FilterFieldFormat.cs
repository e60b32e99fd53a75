/*
 * Four value formats numbered 1 to 4, so a default zero matches no member.
 */
using VELVATEC.Common;

namespace VELVATEC.ZENMEDOR.Core.BidLetting
{
    public enum FilterFieldFormat
    {
        Date = 1,
        Decimal = 2,
        Integer = 3,
        String = 4
    }
}
