using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;

namespace DALRINOR.Common.Extensions.PCL
{
    /// <summary>
    ///  Defines the sort property and sort order the method is to use.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SortAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SortAttribute"/> class.
        /// </summary>
        /// <param name="priority">The priority.</param>
        /// <param name="sortDirection">The sort direction.</param>
        public SortAttribute(int priority, ListSortDirection sortDirection)
        {
            Sorting = sortDirection;
            Priority = priority;
        }

        /// <summary>
        /// Specifies how the underlying list is to be sorted.  
        /// </summary>
        /// <value>The priority.</value>
        public int Priority { get; set; }

        /// <summary>
        /// Gets or sets the sorting.
        /// </summary>
        /// <value>The sorting.</value>
        public ListSortDirection Sorting { get; set; }
    }

    public static class EnumerableExtensions
    {
        #region Statistical Extensions

        public static double StandardDeviation(this IEnumerable<double> values)
        {
            double ret = 0;
            // With fewer than two values the result is 0, because the sample formula divides by n
            // - 1.
            if (values.Count() > 1)
            {
                //Compute the Average      
                var avg = values.Average();
                //Perform the Sum of (value-avg)^2      
                var sum = values.Sum(d => Math.Pow(d - avg, 2));
                //Put it all together      
                ret = Math.Sqrt((sum) / (values.Count() - 1));
            }
            return ret;
        }

        #endregion Statistical Extensions

        public static bool IsEmpty<T>(this IEnumerable<T> list)
        {
            // A null sequence counts as empty, so callers need no separate null check.
            if (list == null)
            {
                return true;
            }
            else
            {
                // The Count of a collection is used where one is available, so the source is not
                // enumerated; otherwise Any() reads at most one item.
                var collection = list as ICollection<T>;
                if (collection != null)
                {
                    return (collection.Count == 0);
                }
                else if (list is ICollection)
                {
                    var nonGENcollection = (ICollection)list;
                    return (nonGENcollection.Count == 0);
                }
                else
                {
                    return !list.Any();
                }
            }
        }

        /// <summary>
        /// Moves an item in the list from it's current index
        /// to the specified index.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source">The list being updated</param>
        /// <param name="item">The item being moved</param>
        /// <param name="index">The new index for the item</param>
        /// <exception cref="ArgumentException">If the item
        /// is not in the list</exception>
        /// <exception cref="IndexOutOfRangeException">If the
        /// new index is not a valid index</exception>
        public static void Move<T>(this IList<T> source, T item,
                                   int index)
        {
            // IndexOf finds the first equal item, so with duplicates the first one is moved.
            int _itemPosition = source.IndexOf(item);
            if (_itemPosition == -1)
            {
                throw new ArgumentException
                    ("Specified item (" + item +
                     ") not found in collection.");
            }
            // Valid targets are 0 to Count - 1; an index equal to Count is rejected.
            if (index < 0 || index > source.Count - 1)
            {
                throw new IndexOutOfRangeException
                    ("index (" + index + ") is invalid (Count="
                     + source.Count + ")");
            }
            source.Move(_itemPosition, index);
        }

        /// <summary>
        /// Moves an item in the list from it's current index
        /// to the specified index.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source">The list being updated</param>
        /// <param name="fromIndex">The index of the item to be
        /// moved</param>
        /// <param name="toIndex">The new index for the item</param>
        /// <exception cref="IndexOutOfRangeException">If either
        /// index is out of range</exception>
        public static void Move<T>(this IList<T> source,
                                   int fromIndex, int toIndex)
        {
            // Returning early here means an invalid index equal to itself is not reported.
            if (fromIndex == toIndex)
            {
                return;
            }
            if (fromIndex < 0 || fromIndex > source.Count - 1)
            {
                throw new IndexOutOfRangeException
                    ("fromIndex (" + fromIndex + ") is invalid (Count="
                     + source.Count + ")");
            }
            if (toIndex < 0 || toIndex > source.Count - 1)
            {
                throw new IndexOutOfRangeException
                    ("fromIndex (" + toIndex + ") is invalid (Count="
                     + source.Count + ")");
            }
            // Because the item is removed before it is inserted, toIndex is its final position:
            // moving from 0 to 2 in [a, b, c] gives [b, c, a].
            T _fromItem = source[fromIndex];
            source.RemoveAt(fromIndex);
            source.Insert(toIndex, _fromItem);
        }

        /// <summary>
        /// The largest value, or default(T) when there are none.
        /// </summary>
        public static T MaxOrDefault<T>(this IEnumerable<T> source)
        {
            return source.Any() ? source.Max() : default(T);
        }

        /// <summary>
        /// A view of a copy of the table whose rows stand in the order comparison gives.
        /// </summary>
        public static DataView ApplyCustomSort(this DataTable table, Comparison<DataRow> comparison)
        {
            var rows = table.Rows.Cast<DataRow>().ToList();
            rows.Sort(comparison);
            var sorted = table.Clone();
            foreach (var row in rows)
            {
                sorted.ImportRow(row);
            }
            return sorted.DefaultView;
        }

        public static DataTable ToDataTable<T>(this IEnumerable<T> data)
        {
            // One column is created for each readable property, including properties of base
            // classes.
            PropertyInfo[] _Properties = typeof (T).GetRuntimeProperties().Where(prop => prop.CanRead).ToArray();
            var _Table = new DataTable();

            foreach (PropertyInfo _Property in _Properties)
            {
                // DataTable columns cannot hold a Nullable<T> type, so the underlying type is
                // used; a null value is stored as DBNull.
                Type _type = Nullable.GetUnderlyingType(_Property.PropertyType) ?? _Property.PropertyType;
                _Table.Columns.Add(_Property.Name, _type);
            }

            foreach (T _Item in data)
            {
                DataRow _Row = _Table.NewRow();

                foreach (PropertyInfo _Property in _Properties)
                {
                    // A null property value falls back to the [DefaultValue] of the property, if
                    // it has one.
                    object _DefaultValue =
                        _Property.GetValue(_Item) ?? _Property.GetCustomAttribute<DefaultValueAttribute>()?.Value ?? DBNull.Value;

                    // DataRow does not accept null, so a value that is still null here is stored
                    // as DBNull.
                    _Row[_Property.Name] = _DefaultValue;
                }
                _Table.Rows.Add(_Row);
            }
            return _Table;
        }

        /// <summary>
        /// This extension method helps to sort a list of objects, though the objects
        /// must have properties decorated with the 'SortAttribute' attribute.  
        /// This method will then allow you to sort on sortable properties in a list
        /// by the sort priority in the SortAttribute
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <returns></returns>
        public static IOrderedEnumerable<T> ByLowestSortPriority<T>(this IEnumerable<T> list)
        {
            // Only properties marked with [Sort] take part in the ordering.
            var sortableProperties = typeof (T).GetRuntimeProperties()
                                               .Where(prop => prop.HasAttribute<SortAttribute>())
                                               .OrderBy(prop => prop.GetCustomAttribute<SortAttribute>().Priority);

            if (!sortableProperties.Any())
            {
                // A constant key keeps the original order but still returns an IOrderedEnumerable.
                return list.OrderBy(x => 1);
            }

            Func<IEnumerable<T>, PropertyInfo, IOrderedEnumerable<T>> sort = (l, p) =>
                {
                    switch (p.GetCustomAttribute<SortAttribute>().Sorting)
                    {
                        case ListSortDirection.Ascending:
                            return (l as IOrderedEnumerable<T>).ThenBy(val => (IComparable)p.GetValue(val));

                        case ListSortDirection.Descending:
                            return (l as IOrderedEnumerable<T>).ThenByDescending(val => (IComparable)p.GetValue(val));

                        default:
                            return (l as IOrderedEnumerable<T>);
                    }
                };

            // The first property starts a fresh OrderBy, and every later property is added with
            // ThenBy, so the earlier ordering is kept.
            var list1 = new[]
                            {
                                sortableProperties.Take(1).OrderBy(prop => prop.GetCustomAttribute<SortAttribute>().Sorting),
                                sortableProperties.Skip(1)
                                   .OrderBy(prop => prop.GetCustomAttribute<SortAttribute>().Sorting)
                            };

            // The dictionary is keyed by Priority, so two [Sort] properties with the same priority
            // make ToDictionary throw an ArgumentException.
            var sortsByPriority = list1[0].ToDictionary(kvp => kvp.GetCustomAttribute<SortAttribute>().Priority,
                                            kvp =>
                                                {
                                                    Func<IEnumerable<T>, PropertyInfo, IOrderedEnumerable<T>> sort2 =
                                                        (l, p) =>
                                                            {
                                                                switch (p.GetCustomAttribute<SortAttribute>().Sorting)
                                                                {
                                                                    case ListSortDirection.Ascending:
                                                                        return
                                                                            l.OrderBy(val => (IComparable)p.GetValue(val));

                                                                    case ListSortDirection.Descending:
                                                                        return
                                                                            l.OrderByDescending(
                                                                                val => (IComparable)p.GetValue(val));

                                                                    default:
                                                                        return (l as IOrderedEnumerable<T>);
                                                                }
                                                            };

                                                    return sort2;
                                                }
                                            )
                              .Union(list1[1].ToDictionary(kvp => kvp.GetCustomAttribute<SortAttribute>().Priority,
                                                           _ => sort))
                              .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

            // The constant starting key keeps the original order until the property sorts are
            // applied.
            IOrderedEnumerable<T> ret = list.OrderBy(x => 1);

            foreach (
                var prop in
                    list1.SelectMany(propinfo => propinfo).OrderBy(propinfo => propinfo.GetCustomAttribute<SortAttribute>().Priority))
            {
                ret = sortsByPriority[prop.GetCustomAttribute<SortAttribute>().Priority].Invoke(ret, prop);
            }

            return ret;
        }
    }
}
