/*
 * Chooses an inner or left outer join, with Inner as the default value.
 */
namespace DALRINOR.Entity.Storage
{
    public enum JoinType
    {
        Inner,
        LeftOuter
    }
}
