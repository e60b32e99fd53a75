/*
 * Extends instance-data and database entities in two ways: relationship values can be read and
 * written through a resolver, and foreign item IDs are kept in a bag keyed by property name.
 */
using System.Collections.Generic;

namespace DALRINOR.Entity.Storage.Core.CustomFields
{
    public interface ICustomEntityInstance : IInstanceDataEntity, IDatabaseEntity
    {
        void SetRelationshipValue(IRelationshipResolver rel, object entity);
        object GetRelationshipValue(IRelationshipResolver rel);

        void AddForeignIDValue(string foreignAttributeLeafKeyPropertyName, int itemID);

        IEnumerable<KeyValuePair<string, int>> ForeignIDBag { get; }
    }
}
