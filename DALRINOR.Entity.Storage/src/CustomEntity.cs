/*
 * Describes a user-defined entity in the CustomFields schema: the schema and table it maps to, a
 * display name and a description with length limits, a category drawn from a lookup table, and
 * collections of relationships and columns. The Category lookup finds the property it belongs to
 * through the nested CategoryProperty redirect. Category is the one property here whose setter
 * raises a change notification. Undefined gives a fresh blank instance each time it is read.
 */
using DALRINOR.Common.Extensions;
using DALRINOR.Common.DB.PCL;
using ForeignLookupAttribute = DALRINOR.Common.DB.PCL.Beta.ForeignLookupAttribute;
using DALRINOR.Common.DB.PCL.CustomFields;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data;

namespace DALRINOR.Entity.Storage
{
  [TableAttribute("Entity", "CustomFields", IncludeSettingsTable = false)]
  [DisplayName("Custom Entity")]
  public sealed class CustomEntity : DatabaseEntity
  {

    #region Properties

    [Browsable(false)]
    [ColumnAttribute("Schema", SqlDbType.VarChar, 127)]
    public string Schema { get; set; } = "";
    [Browsable(false)]
    [ColumnAttribute("Table", SqlDbType.VarChar, 127)]
    public string Table { get; set; } = "";
    [DisplayName("Name")]
    [ColumnAttribute("DisplayName", SqlDbType.VarChar, 25)]
    [StringLength(25, MinimumLength = 3)]
    public string DisplayName { get; set; } = "";

    [DisplayName("Description")]
    [ColumnAttribute("Description", SqlDbType.VarChar, 1000)]
    [StringLength(1000, MinimumLength = 25)]
    public string Description { get; set; } = "";

    /// <summary>
    /// Starts as the Undefined lookup value, so the getter returns Undefined rather than null until
    /// a category is set.
    /// </summary>
    private EntityStorageLookupValue<CategoryProperty> _Category = EntityStorageLookupValue<CategoryProperty>.Undefined;
    [ForeignLookupAttribute(ENTITY_CATEGORY_LOOKUP_VALUE_TABLE, "CustomFields")]
    public EntityStorageLookupValue<CategoryProperty> Category
    {
      get { return _Category; }
      set
      {
        _Category = value;
        // Bound views learn of a new category through this call; the auto-properties in this class
        // raise no such notice.
        OnPropertyChanged("Category");
      }
    }

    [ForeignAttribute("3EE4C5BA-D44F-475A-AE7C-581A5B71D29C", "Relations")]
    public ObservableCollection<CustomEntityRelationship> Relations { get; set; } = new ObservableCollection<CustomEntityRelationship>();

      [ForeignAttribute("3EE4C5BA-D44F-475A-AE7C-581A5B71D29C", "Columnns")]
    public ObservableCollection<CustomColumn> Columns { get; set; } = new ObservableCollection<CustomColumn>();

    [Browsable(false)]
    [ColumnAttribute("IsActive", SqlDbType.Bit)]
    public bool IsActive { get; set; } = true;

    [ColumnAttribute("IsPrimaryEntity", SqlDbType.Bit)]
    public bool IsPrimaryEntity { get; set; } = false;

    #region Base Provided
    [DisplayName("Is New")]
    [ColumnAttribute("IsNew", SqlDbType.Bit)]
    public bool IsNew { get; set; }
    [DisplayName("Is Deleted")]
    [ColumnAttribute("IsDeleted", SqlDbType.Bit)]
    public bool IsDeleted { get; set; }
    [DisplayName("Is Updated")]
    [ColumnAttribute("IsUpdated", SqlDbType.Bit)]
    public bool IsUpdated { get; set; }
    #endregion

    public const string ENTITY_CATEGORY_LOOKUP_VALUE_TABLE = "CustomEntity_Category";
    /// <summary>
    /// Tells the lookup code that values of this type belong to CustomEntity.Category, which ties
    /// the lookup table named above to that property.
    /// </summary>
    public class CategoryProperty : EntityStorageLookupValue<CategoryProperty>.IPropertyNameRedirect
    {
      public Type Type
      {
        get { return typeof(CustomEntity); }
      }

      public string PropertyName => "Category";
    }


    #endregion

    public CustomEntity(CustomFieldDBContext storageContext, DBSet<CustomEntity> dbSet) : base(storageContext, dbSet)
    {
    }
    public CustomEntity() { }

    public static CustomEntity Undefined
    {
      // A new object is built on every read, so two reads never share a reference, and changing
      // one returned instance leaves later reads blank.
      get { return new CustomEntity(); }
    }
  }
}
