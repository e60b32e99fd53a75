/*
 * Compares two objects by the value of one PropertyDescriptor, for sorting in either direction.
 * Compare reads the property from both objects, orders the two values with the ascending rules,
 * and negates that result for a descending sort.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;


namespace DALRINOR.Common.PCL.BindingLists
{
    public class PropertyComparer<T> : System.Collections.Generic.IComparer<T>
    {
        PropertyDescriptor _Property;
        ListSortDirection _SortDirection;

        public PropertyComparer(PropertyDescriptor property, ListSortDirection direction)
        {
            _Property = property;
            _SortDirection = direction;
        }

        /// <summary>
        /// Null sorts before any non-null value, and a comparable x uses its own CompareTo, which
        /// may receive a null y. Otherwise a null y sorts first, equal values tie, and anything
        /// else falls back to comparing the ToString texts. Example: x = null and y = 5 gives -1
        /// ascending and 1 descending.
        /// </summary>
        private int CompareAscending(object xValue, object yValue)
        {
            int result;
            if (xValue == null)
            {
                result = yValue == null ? 0 : -1;
            }
            else if (xValue is IComparable)
            {
                result = ((IComparable)xValue).CompareTo(yValue);
            }
            else if (yValue == null)
            {
                result = 1;
            }
            else if (xValue.Equals(yValue))
            {
                result = 0;
            }
            else
            {
                result = xValue.ToString().CompareTo(yValue.ToString());
            }

            return result;
        }

        private int CompareDescending(object xValue, object yValue)
        {
            return CompareAscending(xValue, yValue) * -1;
        }

        private object GetPropertyValue(T value, PropertyDescriptor property)
        {
            return property.GetValue(value);
        }

        #region IComparer<T> Members

        public int Compare(T xVal, T yVal)
        {
            // compare the values of the configured property.
            object xValue = GetPropertyValue(xVal, _Property);
            object yValue = GetPropertyValue(yVal, _Property);

            if (_SortDirection == ListSortDirection.Ascending)
            {
                return CompareAscending(xValue, yValue);
            }
            else
            {
                return CompareDescending(xValue, yValue);
            }
        }
        #endregion
    }
}
