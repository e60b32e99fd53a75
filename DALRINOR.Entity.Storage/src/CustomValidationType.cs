using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.DB.PCL.CustomFields;

namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// A kind of validation a custom field column can carry, stored by Guid; its strategy builds
    /// the ValidationAttribute and its editor.
    /// </summary>
    [Table("ValidationType", "CustomFields", IncludeSettingsTable = false, IncludeCustomFieldsTable = false)]
    [DisplayName("Custom Validation Type")]
    public sealed class CustomValidationType : StrategyModel<CustomValidationType, ValidationTypeStrategy>, ICustomValidationType
    {
        static CustomValidationType()
        {
            StringLength = ToolBox.Register(new CustomValidationType(StringLengthValidationStrategy.ATTRIBUTE_TAG, "String Length"), new StringLengthValidationStrategy());
            Range = ToolBox.Register(new CustomValidationType(RangeValidationStrategy.ATTRIBUTE_TAG, "Range"), new RangeValidationStrategy());
        }

        public CustomValidationType()
        {
        }

        private CustomValidationType(string guid, string displayName) : base(guid, displayName)
        {
        }

        public static CustomValidationType StringLength { get; }

        public static CustomValidationType Range { get; }

        /// <summary>
        /// The validation a new column validation starts with.
        /// </summary>
        public static CustomValidationType Default => StringLength;

        [Column("Description", SqlDbType.VarChar)]
        public string Description { get; set; } = "";

        [Browsable(false)]
        public bool IsNew { get; set; }

        [Browsable(false)]
        public bool IsDeleted { get; set; }

        [Browsable(false)]
        public UInt16 CustomTypeValidationID
        {
            get { return (UInt16)ID; }
            set { ID = value; }
        }

        /// <summary>
        /// A validation type holds no arguments, so it builds no attribute of its own; a column
        /// validation builds it from its arguments.
        /// </summary>
        [Browsable(false)]
        public ValidationAttribute ValidationAttribute => null;

        IValidationTypeStrategy ICustomValidationType.Strategy => Strategy;
    }
}
