/*
 * Holds the SQL texts for one relationship constraint: drop, create, its name, and the presence
 * checks. Note that the constructor takes drop before create, which is the reverse of the property
 * order.
 */
namespace DALRINOR.Entity.Storage.Core
{
	public struct RelationshipQueries
	{
		public RelationshipQueries(string drop, string create, string name, string isRelationshipPresent,
			string isRelationshipNotPresent)
		{
			DropRelationship = drop;
			CreateRelationship = create;
			Name = name;
			IsRelationshipPresent = isRelationshipPresent;
			IsRelationshipNotPresent = isRelationshipNotPresent;
		}

		public string CreateRelationship { get; }
		public string DropRelationship { get; }
		public string Name { get; }
		public string IsRelationshipPresent { get; }
		public string IsRelationshipNotPresent { get; }
	}
}
