/*
 * Enumerates comparison operators, with None as zero and therefore the default value.
 */
namespace DALRINOR.Entity.Storage
{
    public enum ComparisonOperator
    {
        None,
        EqualTo,
        NotEqualTo,
        GreaterThan,
        LessThan,
        GreaterThanOrEqualTo,
        LessThanOrEqualTo,
        NotLessThan,
        NotGreaterThan,
    }
}
