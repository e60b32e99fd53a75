// Stand-in for the VisualHint SmartPropertyGrid library: the attribute giving a row's value the
// list of choices it offers (strings or objects, shown by their text).
using System;
using System.Collections;
using System.Linq;

namespace VisualHint.SmartPropertyGrid
{
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyValueDisplayedAsAttribute : Attribute
    {
        public PropertyValueDisplayedAsAttribute(IEnumerable values) : this(false, values)
        {
        }

        /// <param name="sorted">true to offer the choices sorted by their text.</param>
        public PropertyValueDisplayedAsAttribute(bool sorted, IEnumerable values)
        {
            var list = values == null ? new object[0] : values.Cast<object>().ToArray();
            Values = sorted ? list.OrderBy(v => Convert.ToString(v)).ToArray() : list;
        }

        internal object[] Values { get; }
    }
}
