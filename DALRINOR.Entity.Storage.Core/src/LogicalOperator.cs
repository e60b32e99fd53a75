/*
 * Enumerates logical and set operators, with None as zero.
 */
namespace DALRINOR.Entity.Storage
{
    public enum LogicalOperator
    {
        None,
        All,
        And,
        Any,
        Between,
        Exists,
        In,
        Like,
        Not,
        Or,
        Some
    }
}
