using System;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// A pay item code of a spec year with its description and units; the supplemental
    /// description tells apart items that share a code. Two pay items are equal when year, code
    /// and supplemental description are.
    /// </summary>
    public class PayItem : IEquatable<PayItem>
    {
        public PayItem(string specYear, int payItemCode, string supplementalDescription)
            : this(specYear, payItemCode, string.Empty, string.Empty, false, false, supplementalDescription)
        {
        }

        public PayItem(string specYear, int payItemCode, string description, string units, bool isJALLETECMiscCode, bool isUserDefined, string supplementalDescription)
        {
            SpecYear = specYear;
            PayItemCode = payItemCode;
            Description = description ?? string.Empty;
            Units = units ?? string.Empty;
            IsJALLETECMiscCode = isJALLETECMiscCode;
            IsUserDefined = isUserDefined;
            SupplementalDescription = supplementalDescription ?? string.Empty;
        }

        public string SpecYear { get; private set; }

        public int PayItemCode { get; private set; }

        public string Description { get; private set; }

        public string Units { get; private set; }

        public string SupplementalDescription { get; private set; }

        /// <summary>
        /// A miscellaneous code, whose supplemental description says what the item is.
        /// </summary>
        public bool IsJALLETECMiscCode { get; private set; }

        /// <summary>
        /// A code the user defined, not one of the agency's list.
        /// </summary>
        public bool IsUserDefined { get; private set; }

        /// <summary>
        /// The description followed by the supplemental description on its own line, when there
        /// is one.
        /// </summary>
        public string MergedDescription
        {
            get
            {
                if (string.IsNullOrEmpty(SupplementalDescription))
                    return Description;
                if (string.IsNullOrEmpty(Description))
                    return SupplementalDescription;
                return Description + Environment.NewLine + SupplementalDescription;
            }
        }

        public bool Equals(PayItem other)
        {
            return (object)other != null && PayItemCode == other.PayItemCode && SpecYear == other.SpecYear
                && SupplementalDescription == other.SupplementalDescription;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as PayItem);
        }

        public override int GetHashCode()
        {
            return PayItemCode.GetHashCode() ^ (SpecYear ?? string.Empty).GetHashCode() ^ SupplementalDescription.GetHashCode();
        }

        public static bool operator ==(PayItem lhs, PayItem rhs)
        {
            if ((object)lhs == null)
                return (object)rhs == null;
            return lhs.Equals(rhs);
        }

        public static bool operator !=(PayItem lhs, PayItem rhs)
        {
            return !(lhs == rhs);
        }

        public override string ToString()
        {
            return PayItemCode + " " + MergedDescription;
        }
    }
}
