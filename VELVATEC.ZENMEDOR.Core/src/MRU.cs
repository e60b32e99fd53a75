using System;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// A contract in a plugin's most recently used list.
    /// </summary>
    [Serializable]
    public class MRU : IEquatable<MRU>
    {
        public MRU(string contractNumber, string location)
        {
            ContractNumber = contractNumber;
            Location = location;
        }

        public string ContractNumber { get; private set; }

        public string Location { get; private set; }

        /// <summary>
        /// Only the contract number is compared, ignoring case, so the same contract at two
        /// locations counts as equal.
        /// </summary>
        public bool Equals(MRU other)
        {
            return other != null && string.Equals(ContractNumber, other.ContractNumber, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as MRU);
        }

        public override int GetHashCode()
        {
            // It is upper-cased to agree with the case-insensitive Equals, and a null number
            // hashes like an empty one.
            return (ContractNumber ?? string.Empty).ToUpperInvariant().GetHashCode();
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Location) ? ContractNumber : ContractNumber + " - " + Location;
        }
    }
}
