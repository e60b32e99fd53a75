/*
 * Concrete relationship data with nothing added, so every setting starts at its default.
 */
namespace DALRINOR.Entity.Storage.Core
{
	public sealed class DefaultRelationshipData : RelationshipTypeData
	{
		public DefaultRelationshipData()
		{
		}
	}
}
