/*
 * Eight regions numbered 0 to 7; State, at 0, is also the default value.
 */
using DALRINOR.Common.PCL;

namespace VELVATEC.ZENMEDOR.Core
{
    public enum JALLETECRegion
    {
        State = 0,
        Superior = 1,
        North = 2,
        Grand = 3,
        Bay = 4,
        Southwest = 5,
        University = 6,
        Metro = 7
    }
}
