using DALRINOR.Common.PCL;

using System.Collections.Generic;

namespace DALRINOR.Common.DB.PCL.CustomFields
{
    /// <summary>
    /// Interface for implementing a wholesale custom fields defintion style
    /// on any type that wants to do that.  When implementing this, you will
    /// have to handle the interface implementations on a per-instance basis.
    /// </summary>
    public interface ICustomEntityInstance : IInstanceDataEntity, IDatabaseEntity
    {
        /// <summary>
        /// Stores the related value inside the instance data rather than in a property.
        /// </summary>
        void SetRelationshipValue(IRelationshipResolver rel, object entity);

        object GetRelationshipValue(IRelationshipResolver rel);

        /// <summary>
        /// Records the foreign id under the name of its leaf key property.
        /// </summary>
        void AddForeignIDValue(string foreignAttributeLeafKeyPropertyName, int itemID);

        /// <summary>
        /// Pairs of key property name and foreign id, gathered through AddForeignIDValue.
        /// </summary>
        IEnumerable<KeyValuePair<string, int>> ForeignIDBag { get; }
    }
}
