// Stand-in for the VisualHint SmartPropertyGrid library: validators a row's value runs before a
// typed or picked value is committed.
using System;
using System.Globalization;

namespace VisualHint.SmartPropertyGrid
{
    public abstract class PropertyValidatorBase
    {
        /// <summary>True when value may be stored in the row propEnum points at.</summary>
        public abstract bool Check(PropertyEnumerator propEnum, object value, bool modifyValue);
    }

    public class PropertyValidatorStringLength : PropertyValidatorBase
    {
        private readonly int _MinLength;
        private readonly int _MaxLength;

        public PropertyValidatorStringLength(int maxLength) : this(0, maxLength)
        {
        }

        public PropertyValidatorStringLength(int minLength, int maxLength)
        {
            _MinLength = minLength;
            _MaxLength = maxLength;
        }

        public override bool Check(PropertyEnumerator propEnum, object value, bool modifyValue)
        {
            var length = value == null ? 0 : Convert.ToString(value, CultureInfo.CurrentCulture).Length;
            return length >= _MinLength && length <= _MaxLength;
        }
    }

    public class PropertyValidatorMinMax : PropertyValidatorBase
    {
        private readonly IComparable _Min;
        private readonly IComparable _Max;

        public PropertyValidatorMinMax(IComparable min, IComparable max)
        {
            _Min = min;
            _Max = max;
        }

        public override bool Check(PropertyEnumerator propEnum, object value, bool modifyValue)
        {
            if (value == null)
                return false;
            try
            {
                var min = value.GetType() == _Min.GetType() ? value : Convert.ChangeType(value, _Min.GetType(), CultureInfo.CurrentCulture);
                var max = value.GetType() == _Max.GetType() ? value : Convert.ChangeType(value, _Max.GetType(), CultureInfo.CurrentCulture);
                return _Min.CompareTo(min) <= 0 && _Max.CompareTo(max) >= 0;
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
            {
                return false;
            }
        }
    }
}
