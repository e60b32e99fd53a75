using System.ComponentModel;
using DALRINOR.Common.DB.PCL;

namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// A kind of relationship between entities, stored by Guid; its strategy maps, joins and loads
    /// the relationship. The built-in kinds carry their strategy's ATTRIBUTE_TAG as Guid.
    /// </summary>
    [Table("EntityRelationshipType", "CustomFields", IncludeSettingsTable = false, IncludeCustomFieldsTable = false)]
    [DisplayName("Custom Entity Relationship Type")]
    public sealed class CustomEntityRelationshipType : StrategyModel<CustomEntityRelationshipType, RelationshipTypeStrategy>
    {
        static CustomEntityRelationshipType()
        {
            ToolBox.Register(new CustomEntityRelationshipType(OneToOneIDInHostStrategy.ATTRIBUTE_TAG, "One To One (ID In Host)"), new OneToOneIDInHostStrategy());
            ToolBox.Register(new CustomEntityRelationshipType(OneToOneIDInForeignStrategy.ATTRIBUTE_TAG, "One To One (ID In Foreign)"), new OneToOneIDInForeignStrategy());
            ToolBox.Register(new CustomEntityRelationshipType(OneToManyIDInForeignStrategy.ATTRIBUTE_TAG, "One To Many (ID In Foreign)"), new OneToManyIDInForeignStrategy());
            ToolBox.Register(new CustomEntityRelationshipType(OneToManyIDInHostStrategy.ATTRIBUTE_TAG, "One To Many (ID In Host)"), new OneToManyIDInHostStrategy());
            ToolBox.Register(new CustomEntityRelationshipType(OneToManyJunctionTableStrategy.ATTRIBUTE_TAG, "One To Many (Junction Table)"), new OneToManyJunctionTableStrategy());
            ToolBox.Register(new CustomEntityRelationshipType(ManyToManyStrategy.ATTRIBUTE_TAG, "Many To Many"), new ManyToManyStrategy());
        }

        public CustomEntityRelationshipType()
        {
        }

        private CustomEntityRelationshipType(string guid, string displayName) : base(guid, displayName)
        {
        }

        /// <summary>
        /// No kind chosen yet: ID 0 and no strategy. A new instance on every read.
        /// </summary>
        public static CustomEntityRelationshipType Undefined => new CustomEntityRelationshipType { ID = 0, DisplayName = "Undefined" };
    }
}
