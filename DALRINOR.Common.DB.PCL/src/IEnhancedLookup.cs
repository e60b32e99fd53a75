using DALRINOR.Common.PCL;
using System.Collections;

namespace DALRINOR.Common.DB.PCL
{
    /// <summary>
    /// Fancy enumerable that provides
    /// additional metadata.  The enumerated
    /// values MUST have a non-empty Description,
    /// and unique (non-negative integer) ID.
    /// If these rules are broken, random errors
    /// will potentially come about.
    /// </summary>
    public interface IEnhancedLookup : IEnhancedLookupBase, IEnumerable
    {
        /// <summary>
        /// Source database
        /// </summary>
        IDBConnectionProvider ConnectionProvider { get; }

        /// <summary>
        /// Name of the lookup
        /// </summary>
        string LookupName
        {
            // The name is settable, so any cache keyed on LookupName must be refreshed when it
            // changes.
            get; set;
        }

        /// <summary>
        /// The table in DALRINOR_Rule where this continuum
        /// is stored
        /// </summary>
        string Table { get; }

        /// <summary>
        /// Convenience method for self-fulfillment
        /// </summary>
        /// <returns></returns>
        new System.Object[] ToArray();

        /// <summary>
        /// How many enumerated members there are
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Whether or not the items are editable
        /// </summary>
        bool IsEditable { get; set; }
    }

    /// <summary>
    /// A lookup value that also exposes its sibling values and raises LookupRefreshed when they are
    /// reloaded.
    /// </summary>
    public interface IEnhancedLookupValue : ILookupValue
    {
        /// <summary>
        /// Values
        /// </summary>
        System.Collections.Generic.IEnumerable<ILookupValue> Values { get; }

        /// <summary>
        /// Lookup refreshed
        /// </summary>
        event System.EventHandler LookupRefreshed;
    }
}
