/*
 * Represents a WHERE clause as a tree of nodes: a column reference, a constant, a logical operator
 * or a comparison, chosen by which constructor built the node. Reading WhereString walks the tree
 * depth first, left before right. The walk writes SQL text and collects constants into a fresh
 * argument list as name and value pairs. Arguments returns a copy of that list, so it reflects the
 * most recent WhereString read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace DALRINOR.Common.DB.PCL
{
    [DebuggerDisplay("Where={WhereString}")]
    public class WhereExpression
    {
        /// <summary>
        /// Throws until WhereString has been read once, since the list is only created there. The
        /// array alternates parameter name and value.
        /// </summary>
        public object[] Arguments => _Arguments.ToArray();

        private string BuildWhereString(List<object> arguments)
        {
            string tempString = "";
            switch (Kind)
            {
                case OperatorKind.Column:
                    // Column nodes add no arguments; the entity's table key qualifies the
                    // bracketed column name.
                    tempString += $"{Entity.TableKey}.[{Column.Name}]";
                    break;
                case OperatorKind.Constant:
                    // Strings are excluded because they implement IEnumerable of char. Any other
                    // enumerable becomes a parenthesised list with one parameter per element, and
                    // an empty one gives () with no arguments.
                    if (Value.GetType() != typeof(string) && Value.GetType().GetInterfaces().Contains(typeof(IEnumerable)))
                    {
                        var listParms = new List<string>();
                        foreach (var listValue in ((IEnumerable)Value).Cast<object>())
                        {
                            var listParm = $"@parm{arguments.Count}";
                            arguments.Add(listParm);
                            arguments.Add(listValue);
                            listParms.Add(listParm);
                        }
                        return "(" + string.Join(",", listParms) + ")";
                    }
                    var parm = $"@parm{arguments.Count}";
                    arguments.Add(parm);
                    arguments.Add(Value);
                    tempString += parm;
                    break;
                case OperatorKind.Logical:
                    {
                        // Both sides are built before the operator is looked at, so every logical
                        // node, Not included, needs a non-null Right. Constants on the right still
                        // add arguments.
                        var left = Left.BuildWhereString(arguments);
                        var right = Right.BuildWhereString(arguments);
                        switch (LogicalOperator)
                        {
                            case LogicalOperator.All:
                                throw new NotImplementedException();
                            case LogicalOperator.And:
                                tempString += "(" + left + " AND " + right + ")";
                                break;
                            case LogicalOperator.Any:
                                throw new NotImplementedException();
                            case LogicalOperator.Between:
                                tempString += "BETWEEN " + left + " AND " + right;
                                break;
                            case LogicalOperator.Exists:
                                throw new NotImplementedException();
                            case LogicalOperator.In:
                                tempString += left + " IN " + right;
                                break;
                            case LogicalOperator.Like:
                                // The right side is concatenated with % on both ends inside the
                                // SQL, so its value matches anywhere within the left value.
                                tempString += "(" + left + " LIKE '%' + " + right + " + '%')";
                                break;
                            case LogicalOperator.Not:
                                tempString += "NOT " + left;
                                break;
                            case LogicalOperator.Or:
                                tempString += "(" + left + " OR " + right + ")";
                                break;
                            case LogicalOperator.Some:
                                throw new NotImplementedException();
                            case LogicalOperator.None:
                                throw new ArgumentOutOfRangeException();
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                    break;
                case OperatorKind.Comparison:
                    {
                        // Uses the same left-then-right order as the logical case, which fixes the
                        // parameter numbering.
                        var left = Left.BuildWhereString(arguments);
                        var right = Right.BuildWhereString(arguments);
                        switch (ComparisonOperator)
                        {
                            case ComparisonOperator.EqualTo:
                                tempString += "(" + left + "=" + right + ")";
                                break;
                            case ComparisonOperator.NotEqualTo:
                                tempString += "(" + left + "<>" + right + ")";
                                break;
                            case ComparisonOperator.GreaterThan:
                                tempString += "(" + left + ">" + right + ")";
                                break;
                            case ComparisonOperator.LessThan:
                                tempString += "(" + left + "<" + right + ")";
                                break;
                            case ComparisonOperator.GreaterThanOrEqualTo:
                                tempString += "(" + left + ">=" + right + ")";
                                break;
                            case ComparisonOperator.LessThanOrEqualTo:
                                tempString += "(" + left + "<=" + right + ")";
                                break;
                            case ComparisonOperator.NotLessThan:
                                // !< and !> are the not-less-than and not-greater-than comparison
                                // operators.
                                tempString += "(" + left + "!<" + right + ")";
                                break;
                            case ComparisonOperator.NotGreaterThan:
                                tempString += "(" + left + "!>" + right + ")";
                                break;
                            case ComparisonOperator.None:
                                throw new ArgumentOutOfRangeException();
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return tempString;
        }

        /// <summary>
        /// Each read discards the previous argument list and rebuilds both the text and the
        /// arguments. Read Arguments after the WhereString whose parameters it should match.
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
        /// Set once by the constructor; it decides which of the other properties BuildWhereString
        /// reads.
        /// </summary>
        protected OperatorKind Kind { get; }

        /// <summary>
        /// Comparison node; BuildWhereString builds both operands, so neither may be null.
        /// </summary>
        public WhereExpression(WhereExpression left, WhereExpression right, ComparisonOperator ope)
        {
            Left = left;
            Right = right;
            ComparisonOperator = ope;
            Kind = OperatorKind.Comparison;
        }

        public WhereExpression(IEntityDBInitializer initializer, ColumnAttribute column)
        {
            Entity = initializer;
            Column = column;
            Kind = OperatorKind.Column;
        }

        /// <summary>
        /// Constant node; Value must be non-null, since its type is inspected when the string is
        /// built.
        /// </summary>
        public WhereExpression(object constValue)
        {
            Value = constValue;
            Kind = OperatorKind.Constant;
        }

        public WhereExpression(WhereExpression left, WhereExpression right, LogicalOperator oper)
        {
            Left = left;
            Right = right;
            LogicalOperator = oper;
            Kind = OperatorKind.Logical;
        }

        private List<object> _Arguments;

        public enum OperatorKind
        {
            Column = 0,
            Constant = 1,
            Logical = 2,
            Comparison = 3
        }

        public ComparisonOperator ComparisonOperator { get; set; }

        public LogicalOperator LogicalOperator { get; set; }

        public IEntityDBInitializer Entity { get; }

        public ColumnAttribute Column { get; }

        public object Value { get; }

        /// <summary>
        /// Left and Right stay settable after construction, so a node's operands can be replaced
        /// before the next WhereString read.
        /// </summary>
        public WhereExpression Left { get; set; }

        public WhereExpression Right { get; set; }
    }
}
