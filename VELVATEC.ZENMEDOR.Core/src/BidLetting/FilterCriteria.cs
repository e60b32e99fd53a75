using System;
using System.Collections.Generic;

namespace VELVATEC.ZENMEDOR.Core.BidLetting
{
    /// <summary>
    /// One condition of a bid letting filter: a field, an operator and the values it is compared
    /// with (DisplayValues holds, at the same index, the text shown for each value).
    /// </summary>
    [Serializable]
    public class FilterCriteria
    {
        public FilterCriteria(FilterField field, string op, List<string> values, List<string> displayValues)
        {
            Field = field;
            Operator = op;
            Values = values ?? new List<string>();
            DisplayValues = displayValues ?? new List<string>(Values);
        }

        public FilterField Field { get; private set; }

        public string Operator { get; private set; }

        public List<string> Values { get; private set; }

        public List<string> DisplayValues { get; private set; }

        /// <summary>
        /// The field's description, shown in the criteria grid.
        /// </summary>
        public string FieldName
        {
            get { return Field.Description; }
        }

        /// <summary>
        /// The display values joined for the grid: "a and b" for a range, else "a or b or c".
        /// </summary>
        public string DisplayValuesAsString
        {
            get { return string.Join(Filter.IsBetween(Operator) ? " and " : " or ", DisplayValues); }
        }

        public FilterCriteria Clone()
        {
            return new FilterCriteria(Field, Operator, new List<string>(Values), new List<string>(DisplayValues));
        }

        public override string ToString()
        {
            return string.Format("{0} {1} {2}", FieldName, Operator, DisplayValuesAsString);
        }
    }
}
