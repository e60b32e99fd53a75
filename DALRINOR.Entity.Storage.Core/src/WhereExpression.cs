/*
 * Represents a WHERE condition as a tree of column, constant, logical and comparison nodes, chosen
 * by the constructor used. Reading WhereString walks the tree, left before right. It builds the
 * SQL text and fills a fresh list of alternating parameter names and values, which Arguments then
 * copies. Constants never appear inline, only as @parmN placeholders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DALRINOR.Entity.Storage.Core;

namespace DALRINOR.Entity.Storage
{
    [DebuggerDisplay("Where={WhereString}")]
    public class WhereExpression
    {
        private List<object> _Arguments;

        public object[] Arguments
        {
            get { return _Arguments.ToArray(); }
        }

        /// <summary>
        /// Each read replaces the argument list and rebuilds the text. The DebuggerDisplay view
        /// reads this too, so it also rebuilds the list.
        /// </summary>
        public string WhereString
        {
            get
            {
                _Arguments = new List<object>();
                return BuildWhereString(_Arguments);
            }
        }

        /// <summary>
        /// Recursive worker shared by the whole tree. Child nodes add to the same list, so each
        /// placeholder's number is the list's count at the moment it is made.
        /// </summary>
        private string BuildWhereString(List<object> arguments)
        {
            string s = "";
            switch (Kind)
            {
                case OperatorKind.Column:

                    // Renders as the initializer's TableKey followed by the bracketed column name,
                    // e.g. TableKey.[Name].
                    s += Entity.TableKey + ".[" + Column.Name + "]";
                    break;

                case OperatorKind.Constant:
                    // Strings are excluded because they implement IEnumerable but must bind as one
                    // value.
                    if (Value.GetType() != typeof (string) && Value.GetType().GetInterfaces().Contains(typeof (IEnumerable)))
                    {
                        IEnumerable list = Value as IEnumerable;
                        // Each item gets its own placeholder. The count grows by two per item, so
                        // a list {1, 2} at the start renders "(@parm0,@parm2)". An empty
                        // collection renders "()".
                        return (list.Cast<object>().Aggregate("(", (current, value) =>
                        {
                            string listArg = string.Format("@parm{0}", arguments.Count);
                            arguments.Add(listArg);
                            arguments.Add(value);
                            return current + listArg + ",";
                        })).Trim(new[] {','}) +
                               ")";
                    }
                    // A single value adds its placeholder name and then the value: two entries per
                    // constant.
                    string arg = string.Format("@parm{0}", arguments.Count);
                    arguments.Add(arg);
                    arguments.Add(Value);
                    s += arg;
                    break;

                case OperatorKind.Logical:
                    // Left renders before right, so parameter numbers follow reading order.
                    string l = Left.BuildWhereString(arguments);
                    string r = Right.BuildWhereString(arguments);

                    switch (LogicalOperator)
                    {
                        case LogicalOperator.All:
                            throw new NotImplementedException();

                        case LogicalOperator.And:
                            s += "(" + l + " AND " + r + ")";
                            break;

                        case LogicalOperator.Any:
                            throw new NotImplementedException();

                        case LogicalOperator.Between:
                            s += "BETWEEN " + l + " AND " + r;
                            break;

                        case LogicalOperator.Exists:
                            throw new NotImplementedException();

                        case LogicalOperator.In:
                            // A list constant on the right already renders its own parentheses,
                            // giving e.g. T.[Id] IN (@parm0,@parm2).
                            s += l + " IN " + r;
                            break;

                        case LogicalOperator.Like:
                            // Wraps the right operand in string concatenation with '%' on both
                            // sides, a substring match: (T.[Name] LIKE '%' + @parm0 + '%').
                            s += "(" + l + " LIKE '%' + " + r + " + '%')";
                            break;

                        case LogicalOperator.Not:
                            s += "NOT " + l;
                            break;

                        case LogicalOperator.Or:
                            s += "(" + l + " OR " + r + ")";
                            break;

                        case LogicalOperator.Some:
                            throw new NotImplementedException();

                        case LogicalOperator.None:
                            // None, or any value not listed, throws ArgumentOutOfRangeException.
                            // All, Any, Exists and Some throw NotImplementedException.
                            throw new ArgumentOutOfRangeException();

                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    break;

                case OperatorKind.Comparison:
                    l = Left.BuildWhereString(arguments);
                    r = Right.BuildWhereString(arguments);

                    // Every comparison is wrapped in parentheses so nesting keeps its grouping.
                    // NotLessThan and NotGreaterThan emit !< and !>.
                    switch (ComparisonOperator)
                    {
                        case ComparisonOperator.EqualTo:
                            s += "(" + l + "=" + r + ")";
                            break;

                        case ComparisonOperator.NotEqualTo:
                            s += "(" + l + "<>" + r + ")";
                            break;

                        case ComparisonOperator.GreaterThan:
                            s += "(" + l + ">" + r + ")";
                            break;

                        case ComparisonOperator.LessThan:
                            s += "(" + l + "<" + r + ")";
                            break;

                        case ComparisonOperator.GreaterThanOrEqualTo:
                            s += "(" + l + ">=" + r + ")";
                            break;

                        case ComparisonOperator.LessThanOrEqualTo:
                            s += "(" + l + "<=" + r + ")";
                            break;

                        case ComparisonOperator.NotLessThan:
                            s += "(" + l + "!<" + r + ")";
                            break;

                        case ComparisonOperator.NotGreaterThan:
                            s += "(" + l + "!>" + r + ")";
                            break;

                        case ComparisonOperator.None:
                            throw new ArgumentOutOfRangeException();

                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            return s;
        }

        /// <summary>
        /// Set only by the constructors, and decides which members BuildWhereString reads: Column
        /// uses Entity and Column, Constant uses Value, and the other two use Left and Right.
        /// </summary>
        protected OperatorKind Kind { get; }

        /// <summary>
        /// For Comparison operators.
        /// </summary>
        public WhereExpression(WhereExpression left, WhereExpression right, ComparisonOperator ope)
        {
            Left = left;
            Right = right;
            ComparisonOperator = ope;
            Kind = OperatorKind.Comparison;
        }

        /// <summary>
        /// For the TableColumn operator.
        /// As such it must have the tableName in the constructor.
        /// </summary>
        public WhereExpression(Core.IEntityDBInitializer initializer, ColumnAttribute column)
        {
            Entity = initializer;
            Column = column;
            Kind = OperatorKind.Column;
        }

        /// <summary>
        /// For the Constant operator
        /// </summary>
        public WhereExpression(object constValue)
        {
            Value = constValue;
            Kind = OperatorKind.Constant;
        }

        /// <summary>
        /// For the Logical operators.
        /// </summary>
        public WhereExpression(WhereExpression left, WhereExpression right, LogicalOperator oper)
        {
            Left = left;
            Right = right;
            LogicalOperator = oper;
            Kind = OperatorKind.Logical;
        }

        public enum OperatorKind
        {
            Column,
            Constant,
            Logical,
            Comparison
        };

        /// <summary>
        /// Both operator properties stay settable, but Kind never changes, so setting the operator
        /// for the other kind does not change the output.
        /// </summary>
        public ComparisonOperator ComparisonOperator { get; set; }
        public LogicalOperator LogicalOperator { get; set; }
        public Core.IEntityDBInitializer Entity { get; }
        public ColumnAttribute Column { get; }
        public object Value { get; }
        public WhereExpression Left { get; set; }
        public WhereExpression Right { get; set; }
    }
}
