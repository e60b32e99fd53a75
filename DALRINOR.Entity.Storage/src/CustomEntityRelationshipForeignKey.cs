using System.ComponentModel;
using System.Data;
using DALRINOR.Common.DB.PCL;

namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// Each row names one foreign key column of a relationship, at most 80 characters.
    /// </summary>
    [TableAttribute("EntityRelationshipForeignKey", "CustomFields", IncludeSettingsTable = false)]
    [DisplayName("Custom Entity Relationship Foreign Key")]
    public sealed class CustomEntityRelationshipForeignKey : DatabaseEntity
    {
        [ColumnAttribute("ForeignKeyColumn", SqlDbType.VarChar, 80)]
        public string ForeignKeyColumn { get; set; } = "";

        /// <summary>
        /// The owning relationship's ForeignKeys attribute names it as the leaf key.
        /// </summary>
        public int EntityRelationshipID { get; set; }
    }
}
