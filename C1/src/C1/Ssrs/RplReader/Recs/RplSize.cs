/*
 * A measurement with a unit, parsed from text such as "12pt" and printed back in the same form.
 * Parsing and printing both use the unit's position in _sizeTypeNames as its RplSizeType value.
 * RplSizeRec throws when the text does not parse.
 */
using System;
using System.Globalization;
namespace C1.Ssrs.RplReader.Recs
{
    public struct RplSize
    {
        public static readonly RplSize Empty = new RplSize(0f, RplSizeType.pt);
        public static readonly RplSize Def_1pt = new RplSize(1f, RplSizeType.pt);

        public static readonly RplSize Def_FontSize = new RplSize(12f, RplSizeType.pt);

        private float m_value;
        private RplSizeType m_type;

        /// <summary>
        /// The index order must line up with RplSizeType: parsing casts the matching index to the
        /// enum, and ToString indexes back by it.
        /// </summary>
        static string[] _sizeTypeNames = new string[] { "pt", "pc", "in", "mm", "cm" };

        public RplSize(float value, RplSizeType type)
        {
            m_value = value;
            m_type = type;
        }

        public float Value
        {
            get
            {
                return m_value;
            }
        }
        public RplSizeType Type
        {
            get
            {
                return m_type;
            }
        }
        public bool IsZero()
        {
            return m_value == 0;
        }
        /// <summary>
        /// Scans leading digits, dots and commas as the number and treats the trimmed rest as the
        /// unit. For example, in "2.5 in" the scan stops at index 3, "2.5" parses to 2.5, and "in"
        /// matches index 2.
        /// </summary>
        public static bool TryParse(string s, out RplSize value)
        {
            value = Empty;
            if (string.IsNullOrEmpty(s) == true)
            {
                return false;
            }
            int loc = 0;
            while (loc < s.Length && (char.IsDigit(s, loc) == true || s[loc] == '.' || s[loc] == ','))
            {
                ++loc;
            }
            // Text with no unit, such as "12", fails; so does a leading sign, because the number
            // part is then empty and can't parse.
            if (loc >= s.Length)
            {
                return false;
            }
            if (float.TryParse(s.Substring(0, loc), System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out value.m_value) == false)
            {
                return false;
            }
            string type = s.Substring(loc).Trim();
            for (loc = 0; loc < _sizeTypeNames.Length; loc++)
            {
                // Units compare case-insensitively, so "PT" is accepted.
                if (string.Compare(_sizeTypeNames[loc], type, StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    value.m_type = (RplSizeType)loc;
                    return true;
                }
            }
            return false;
        }

        public override string ToString()
        {
            return m_value.ToString(System.Globalization.CultureInfo.InvariantCulture) + _sizeTypeNames[(int)m_type];
        }
    }

    public class RplSizeRec : RplValueRec<RplSize>
    {
        protected override void Read(RplReader rr)
        {
            string value = rr.m_a();
            if (RplSize.TryParse(value, out this.Value) == false)
            {
                throw new RplParsingException(Strings.RplReaderInvalidRplSize, value);
            }
        }
    }
}
