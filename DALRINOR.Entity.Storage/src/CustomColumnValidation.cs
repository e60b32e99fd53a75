/*
 * Stores one validation rule for a custom field and rebuilds a DataAnnotations ValidationAttribute
 * from it when asked. The target type is persisted as the string TypeString and resolved with
 * Type.GetType. The attribute's arguments are kept serialized, and ValidationAttribute hands both
 * to the strategy of the selected ValidationType.
 */
using DALRINOR.Common.DB.PCL;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using DALRINOR.Common.DB.PCL.CustomFields;

namespace DALRINOR.Entity.Storage
{
  [TableAttribute("ColumnValidation", "CustomFields", IncludeSettingsTable = false)]
  [DisplayName("Custom Column Validation")]
  public sealed class CustomColumnValidation : DatabaseEntity, ICustomColumnValidation
  {
    #region Properties

    [ForeignAttribute("E1A09AE8-FE26-44FE-A0C4-1B6F322A9051", "ValidationType")]
    public CustomValidationType ValidationType { get; set; } = CustomValidationType.Default;

    [Browsable(false)]
    [ColumnAttribute("TypeString", SqlDbType.VarChar)]
    public string TypeString { get; set; } = "";
    [ColumnAttribute("CustomFieldID", SqlDbType.Int)]
    public int CustomFieldID { get; set; }

    [Browsable(false)]
    public Type Type
    {
      // The name is resolved again on every read. A name that Type.GetType cannot resolve yields
      // null, and that null is what BuildAttribute then receives.
      get { return Type.GetType(TypeString); }
    }

    [DisplayName("Searialized Attribute Arguments")]
    [ColumnAttribute("SerializedAttributeArguments", SqlDbType.VarChar)]
    public string SerializedAttributeArguments { get; set; } = "";

    public ValidationAttribute ValidationAttribute
    {
      get
      {
        // Nothing is cached, so each read resolves Type and asks the strategy again. Edits to
        // TypeString, the arguments or ValidationType take effect on the next read.
        return ValidationType.Strategy.BuildAttribute(Type, SerializedAttributeArguments);
      }
    }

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

    #endregion

    public CustomColumnValidation(CustomFieldDBContext storageContext, DBSet<CustomEntityRelationship> dbSet) : base(storageContext, dbSet) { }
    public CustomColumnValidation() { }

    ICustomValidationType ICustomColumnValidation.ValidationType
    {
      get { return ValidationType; }
      // The cast throws InvalidCastException if a caller assigns any other ICustomValidationType
      // implementation.
      set { ValidationType = (CustomValidationType)value; }
    }
  }
}
