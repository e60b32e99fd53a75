/*
 * Immutable bundle of the SQL strings for one relationship: drop, create, name and two presence
 * checks.
 */
namespace DALRINOR.Common.DB.PCL
{
    public struct RelationshipQueries
    {
        /// <summary>
        /// Parameters arrive in drop-then-create order, the reverse of the property listing, so
        /// positional callers must follow this order.
        /// </summary>
        public RelationshipQueries(string drop, string create, string name, string isRelationshipPresent, string isRelationshipNotPresent)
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
