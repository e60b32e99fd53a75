/*
 * Lists filter field kinds with explicit values 1 to 5, so zero names no member.
 */
namespace DALRINOR.Common.PCL
{
    public enum FilterFieldTypePCL
    {
        EnteredVal = 1,
        Hidden = 2,
        Range = 3,
        ValRange = 4,
        Value = 5
    }
}
