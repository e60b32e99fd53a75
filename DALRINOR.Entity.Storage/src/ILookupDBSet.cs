using DALRINOR.Common.DB.PCL;

namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// This is a special interface that simply reveals the Lookup enum to ef core table configuration.
    /// </summary>
    public interface ILookupDBSet
    {
        /// <summary>
        /// Exposes the lookup so table configuration can read it.
        /// </summary>
        IEnhancedLookup Lookup { get; set; }
    }
}
