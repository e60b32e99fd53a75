/*
 * Stores user-defined relationships between a host table and a foreign table, together with the
 * key columns that join them, as entities mapped through column and table attributes.
 * CustomEntityRelationship holds per-relationship switches for browsing, reports, filters,
 * import/export and which actions cross the relationship, plus the host, foreign and join-table
 * names. Its ForeignAttribute property rebuilds these settings into a ForeignAttribute, the same
 * kind of attribute that decorates its own ForeignKeys and KeyColumns collections. Each key column
 * row points back to its relationship through RelationshipID.
 */
using System.Collections.Generic;
using System.Data;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using DALRINOR.Common.DB.PCL;

namespace DALRINOR.Entity.Storage
{
   /// <summary>
   /// Maps to the EntityRelationship table with "CustomFields" as the second argument, and with
   /// IncludeSettingsTable and IncludeCustomFieldsTable both switched off.
   /// </summary>
   [TableAttribute("EntityRelationship", "CustomFields", IncludeSettingsTable = false, IncludeCustomFieldsTable = false)]
    [DisplayName("Custom Entity Relationship")]
    public sealed class CustomEntityRelationship: DatabaseEntity
    {
        /// <summary>
        /// Every bool from here through IsActive defaults to true, so a new relationship allows all
        /// four actions and appears everywhere until a flag is cleared. The flags declared after
        /// the constructors default to false instead.
        /// </summary>
        [ColumnAttribute("IsBrowsable", SqlDbType.Bit)]
        public bool IsBrowsable { get; set; } = true;

        [ColumnAttribute("IsReadOnly", SqlDbType.Bit)]
        public bool IsReadOnly { get; set; } = true;

        [ColumnAttribute("IncludeInReports", SqlDbType.Bit)]
        public bool IncludeInReports { get; set; } = true;

        [ColumnAttribute("IncludeInAnnotations", SqlDbType.Bit)]
        public bool IncludeInAnnotations { get; set; } = true;

        [ColumnAttribute("IncludeImportExport", SqlDbType.Bit)]
        public bool IncludeImportExport { get; set; } = true;

        [ColumnAttribute("IncludeInFilters", SqlDbType.Bit)]
        public bool IncludeInFilters { get; set; } = true;

        [ColumnAttribute("CreateForeignKey", SqlDbType.Bit)]
        public bool CreateForeignKey { get; set; } = true;

        /// <summary>
        /// Unlike the 127-character name columns below, this column and RelationshipName give no
        /// length. This value feeds both LeafKeyPropertyName and OneToOneForeignColumnName of the
        /// built ForeignAttribute.
        /// </summary>
        [ColumnAttribute("ForeignPropertyKeyName", SqlDbType.VarChar)]
        public string ForeignPropertyKeyName { get; set; } = "";

        [ColumnAttribute("RelationshipName", SqlDbType.VarChar)]
        public string RelationshipName { get; set; } = "";

        [ColumnAttribute("CreateEntityAcrossRelationship", SqlDbType.Bit)]
        public bool CreateEntityAcrossRelationship { get; set; } = true;

        [ColumnAttribute("RetrieveEntityAcrossRelationship", SqlDbType.Bit)]
        public bool RetrieveEntityAcrossRelationship { get; set; } = true;

        [ColumnAttribute("UpdateEntityAcrossRelationship", SqlDbType.Bit)]
        public bool UpdateEntityAcrossRelationship { get; set; } = true;

        [ColumnAttribute("DeleteEntityAcrossRelationship", SqlDbType.Bit)]
        public bool DeleteEntityAcrossRelationship { get; set; } = true;

        [ColumnAttribute("IsCollection", SqlDbType.Bit)]
        public bool IsCollection { get; set; } = true;

        [ColumnAttribute("HostEntityDisplayName", SqlDbType.VarChar, 127)]
        public string HostEntityDisplayName { get; set; } = "";

        [ColumnAttribute("HostEntityTable", SqlDbType.VarChar, 127)]
        public string HostEntityTable { get; set; } = "";

        [ColumnAttribute("HostEntitySchema", SqlDbType.VarChar, 127)]
        public string HostEntitySchema { get; set; } = "";

        [ColumnAttribute("ForeignEntityDisplayName" , SqlDbType.VarChar, 127)]
        public string ForeignEntityDisplayName { get; set; } = "";

        [ColumnAttribute("ForeignEntityTable", SqlDbType.VarChar, 127)]
        public string ForeignEntityTable { get; set; } = "";

        [ColumnAttribute("ForeignEntitySchema", SqlDbType.VarChar, 127)]
        public string ForeignEntitySchema { get; set; } = "";

        /// <summary>
        /// Starts as Undefined until a type is assigned or loaded.
        /// </summary>
        [ForeignAttribute("E1A09AE8-FE26-44FE-A0C4-1B6F322A9051", "RelationshipType")]
        public CustomEntityRelationshipType RelationshipType { get; set; } = CustomEntityRelationshipType.Undefined;

        /// <summary>
        /// ForeignKeys and KeyColumns share the same first attribute argument but match children on
        /// different leaf properties: EntityRelationshipID here and RelationshipID for KeyColumns.
        /// Both collections start empty rather than null, so items can be added without a check.
        /// </summary>
        [ForeignAttribute("BB772DAE-5B88-448C-A87E-1DD78133585B", "ForeignKeys", LeafKeyPropertyName = "EntityRelationshipID")]
        public ObservableCollection<CustomEntityRelationshipForeignKey> ForeignKeys { get; set; } = new ObservableCollection<CustomEntityRelationshipForeignKey>();

        [ColumnAttribute("JoinTableName", SqlDbType.VarChar, 127)]
        public string JoinTableName { get; set; } = "";

        [ColumnAttribute("JoinTableSchema", SqlDbType.VarChar, 127)]
        public string JoinTableSchema { get; set; } = "";

        [ForeignAttribute("BB772DAE-5B88-448C-A87E-1DD78133585B", "KeyColumns", LeafKeyPropertyName = "RelationshipID")]
        public ObservableCollection<CustomEntityRelationshipKeyColumn> KeyColumns { get; set; } = new ObservableCollection<CustomEntityRelationshipKeyColumn>();

        [ColumnAttribute("IsActive", SqlDbType.Bit), Browsable(false)]
        public bool IsActive { get; set; } = true;

        /// <summary>
        /// Binds the entity to a CustomFieldDBContext and its set. The parameterless constructor
        /// below leaves that binding to the base class and is the one Default uses.
        /// </summary>
        public CustomEntityRelationship(CustomFieldDBContext storageContext, DBSet<CustomEntityRelationship> dbSet) : base(storageContext, dbSet)
        {
        }

        public CustomEntityRelationship() : base()
        {
        }

        /// <summary>
        /// Unlike the flags above, this flag and the four after it default to false.
        /// </summary>
        [ColumnAttribute("IsJoinTableEntity", SqlDbType.Bit)]
        public bool IsJoinTableEntity { get; set; } = default;

        [DisplayName("Is New"), ColumnAttribute("IsNew", SqlDbType.Bit)]
        public bool IsNew { get; set; } = default;

        [DisplayName("Is Deleted"), ColumnAttribute("IsDeleted", SqlDbType.Bit)]
        public bool IsDeleted { get; set; } = default;

        [DisplayName("Show Collection Form"), ColumnAttribute("ShowCollectionForm", SqlDbType.Bit)]
        public bool ShowCollectionForm { get; set; } = default;

        [DisplayName("Is Updated"), ColumnAttribute("IsUpdated", SqlDbType.Bit)]
        public bool IsUpdated { get; set; } = default;

        /// <summary>
        /// Built anew on every read and never cached, so changes to RelationshipName,
        /// ForeignPropertyKeyName, CreateForeignKey or the four across-relationship switches show
        /// up at once. Browsable(false) hides it from property grids.
        /// </summary>
        [Browsable(false)]
        public ForeignAttribute ForeignAttribute => new ForeignAttribute(Guid, RelationshipName)
        {
            LeafKeyPropertyName = ForeignPropertyKeyName, OneToOneForeignColumnName = ForeignPropertyKeyName, CreateForeignKey = CreateForeignKey, Actions = Actions
        };

        /// <summary>
        /// ORs the enabled across-relationship switches together, checked in the order Read,
        /// Create, Update, Delete. With none enabled, the result stays Read. Otherwise it starts
        /// from the first enabled action and ORs every one in, including that first one again,
        /// which leaves the value unchanged. For example, with only Create and Delete on, action
        /// starts as Create and ends as Create | Delete.
        /// </summary>
        public ForeignAttribute.RelationalAction Actions
        {
            get
            {
                ForeignAttribute.RelationalAction action = ForeignAttribute.RelationalAction.Read;

                List<ForeignAttribute.RelationalAction> actions = new List<ForeignAttribute.RelationalAction>();

                if (RetrieveEntityAcrossRelationship)
                {
                    actions.Add(ForeignAttribute.RelationalAction.Read);
                }

                if (CreateEntityAcrossRelationship)
                {
                    actions.Add(ForeignAttribute.RelationalAction.Create);
                }

                if (UpdateEntityAcrossRelationship)
                {
                    actions.Add(ForeignAttribute.RelationalAction.Update);
                }

                if (DeleteEntityAcrossRelationship)
                {
                    actions.Add(ForeignAttribute.RelationalAction.Delete);
                }

                if (actions.Any())
                {
                    action = actions.First();
                }

                foreach (ForeignAttribute.RelationalAction add in actions)
                {
                    action |= add;
                }

                return action;
            }
        }

        /// <summary>
        /// A single shared instance built with the parameterless constructor, so it carries every
        /// default above. Because its properties are settable, a change made through Default is
        /// seen by every caller.
        /// </summary>
        [Browsable(false)]
        public static CustomEntityRelationship Default { get; } = new CustomEntityRelationship();
    }

    /// <summary>
    /// One named key column of a relationship, stored in EntityRelationshipKeyColumn with the same
    /// CustomFields argument and side-table switches as its parent.
    /// </summary>
    [TableAttribute("EntityRelationshipKeyColumn", "CustomFields", IncludeSettingsTable = false, IncludeCustomFieldsTable = false)]
    [DisplayName("Custom Entity Relationship Key Column")]
    public sealed class CustomEntityRelationshipKeyColumn : DatabaseEntity
    {
        /// <summary>
        /// Limited to 80 characters, shorter than the relationship's 127-character name columns.
        /// </summary>
        [ColumnAttribute("KeyColumn", SqlDbType.VarChar, 80)]
        public string KeyColumn { get; set; } = "";

        /// <summary>
        /// Mirrors the parent's two constructors: one bound to a context and set, one bare.
        /// </summary>
        public CustomEntityRelationshipKeyColumn(CustomFieldDBContext storageContext,
            DBSet<CustomEntityRelationshipKeyColumn> dbSet)
            : base(storageContext, dbSet)
        {
        }

        public CustomEntityRelationshipKeyColumn() : base()
        {
        }

        /// <summary>
        /// The owning relationship's KeyColumns attribute names it as the leaf key; its column has
        /// the name that relationship gives its leaf column, after the EntityRelationship table.
        /// </summary>
        [ColumnAttribute("EntityRelationshipID", SqlDbType.Int)]
        public int RelationshipID { get; set; }
    }
}
