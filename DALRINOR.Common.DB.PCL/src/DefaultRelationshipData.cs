/*
 * Concrete, sealed form of RelationshipTypeData that adds nothing, so the abstract base's
 * properties can be used on an instance.
 */
namespace DALRINOR.Common.DB.PCL
{
    public sealed class DefaultRelationshipData: RelationshipTypeData
    {
        public DefaultRelationshipData() : base()
        {
        }
    }
}
