/*
 * Five field kinds numbered 1 to 5, so a default zero matches no member.
 */
using VELVATEC.Common;

namespace VELVATEC.ZENMEDOR.Core.BidLetting
{
    public enum FilterFieldType
    {
        EnteredVal = 1,
        Hidden = 2,
        Range = 3,
        ValRange = 4,
        Value = 5
    }
}
