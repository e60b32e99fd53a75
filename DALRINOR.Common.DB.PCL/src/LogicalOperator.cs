/*
 * Enumerates SQL logical operators, numbered from 0, where None stands for no operator.
 */
namespace DALRINOR.Common.DB.PCL
{
    /// <summary>
    /// SQL logical operators
    /// </summary>
    public enum LogicalOperator
    {
        None = 0,
        All = 1,
        And = 2,
        Any = 3,
        Between = 4,
        Exists = 5,
        In = 6,
        Like = 7,
        Not = 8,
        Or = 9,
        Some = 10
    }
}
