using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.DB.PCL.CustomFields;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;

namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// The type of a custom field column (the class CustomType; CustomType.cs holds some of its
    /// strategies). Each type is a stored row paired by Guid with the strategy that gives its SQL
    /// type, .NET type, editor and conversions. The default types keep the IDs of the
    /// CustomFieldTypes values they replace.
    /// </summary>
    [Table("CustomColumnTypeLookup", "CustomFields", IncludeSettingsTable = false, IncludeCustomFieldsTable = false)]
    [DisplayName("Custom Type")]
    public sealed class CustomType : StrategyModel<CustomType, CustomTypeStrategy>, ICustomType
    {
        /// <summary>
        /// Set once by the static constructor, which runs before any member of CustomType is first
        /// used, so DefaultCustomTypes and Default never read null.
        /// </summary>
        private static readonly CustomType _Lookup;
        private static readonly CustomType _Integer;
        private static readonly CustomType _RealNumber;
        private static readonly CustomType _String;
        private static readonly CustomType _LongNote;
        private static readonly CustomType _DateTime;
        private static readonly CustomType _Boolean;

        static CustomType()
        {
            // The Guid pairs a stored type row with its strategy, so these values must not change
            // once rows exist.
            _Lookup = ToolBox.Register(new CustomType("0298002D-FDBB-45D4-9DC5-581E489BE8C8", "Lookup", CustomFieldTypes.Lookup), new CustomTypeStrategyLookup());
            _Integer = ToolBox.Register(new CustomType("F3E9DDE3-0E6E-48E6-8235-3C0908FAEECA", "Integer", CustomFieldTypes.Integer), new CustomTypeStrategyInteger());
            _RealNumber = ToolBox.Register(new CustomType("AB3D5532-BDEC-409B-94A6-65359274F2F4", "Real Number", CustomFieldTypes.RealNumber), new CustomTypeStrategyRealNumber());
            _String = ToolBox.Register(new CustomType("B354998D-B54C-4902-A6AA-0B181924C69F", "String", CustomFieldTypes.String), new CustomTypeStrategyString());
            _LongNote = ToolBox.Register(new CustomType("F2988A54-3829-4474-9108-4F6EE9F2FC9A", "Long Note", CustomFieldTypes.LongNote), new CustomTypeStrategyLongNote());
            _DateTime = ToolBox.Register(new CustomType("93BF9323-8AFA-44F1-9B08-0C1A1C78B6FF", "Date Time", CustomFieldTypes.DateTime), new CustomTypeStrategyDateTime());
            _Boolean = ToolBox.Register(new CustomType("ABE3AA7E-3E61-42CF-89E4-59580B926DEA", "Boolean", CustomFieldTypes.Boolean), new CustomTypeStrategyBoolean());
        }

        public CustomType()
        {
            // Deleting only flags IsDeleted; the command is disabled while IsNew is true.
            DeleteCommand = new WinCommand(o => IsDeleted = true, o => !IsNew);
        }

        private CustomType(string guid, string displayName, CustomFieldTypes type) : base(guid, displayName)
        {
            Type = type;
            // Built-in types take their CustomFieldTypes value as ID, so those enum values must
            // stay fixed to match stored rows.
            ID = (int)type;
            DeleteCommand = new WinCommand(o => IsDeleted = true, o => !IsNew);
        }

        public static class DefaultCustomTypes
        {
            public static CustomType LookupType => _Lookup;
            public static CustomType Integer => _Integer;
            public static CustomType RealNumber => _RealNumber;
            public static CustomType String => _String;
            public static CustomType LongNote => _LongNote;
            public static CustomType DateTime => _DateTime;
            public static CustomType Boolean => _Boolean;
        }

        /// <summary>
        /// The type a new custom field starts with.
        /// </summary>
        public static CustomType Default => _String;

        public static IEnumerable<CustomType> TypeValues => ToolBox.Models;

        [Column("DetailedDescription", SqlDbType.VarChar)]
        public string Description { get; set; } = "";

        [Browsable(false)]
        [Obsolete("All functionality checking this value should be implemented in some way by the various strategies that correspond to a custom type.")]
        public CustomFieldTypes Type { get; }

        [Browsable(false)]
        public bool IsNew { get; set; }

        [Browsable(false)]
        public bool IsDeleted { get; set; }

        [Browsable(false)]
        public UInt32 CustomTypeID
        {
            // In an unchecked context the casts keep the bits: an ID of -1 reads as 4294967295,
            // and a value above int.MaxValue is stored as a negative ID.
            get { return (UInt32)ID; }
            set { ID = (int)value; }
        }

        [Browsable(false)]
        public ICTTCommand DeleteCommand { get; }

        [Browsable(false)]
        public IEnumerable<ICustomColumnValidation> Validations { get; } = new List<ICustomColumnValidation>();

        /// <summary>
        /// A new attribute is built from DisplayName on every read, so renaming a type changes the
        /// column name it produces.
        /// </summary>
        [Browsable(false)]
        public ColumnAttribute ColumnAttribute => new ColumnAttribute(DisplayName.ToDatabaseSafeName(), DbType);

        public bool IsValidFor(ColumnAttribute fieldType)
        {
            // Only the SQL type is compared; a column's length or precision is ignored.
            return fieldType.Type == DbType;
        }

        #region Strategy

        [Browsable(false)]
        public string DefaultValue => Strategy.DefaultValue;

        [Browsable(false)]
        public Type ImitationType => Strategy.ImitationType;

        [Browsable(false)]
        public ViewType ViewType => Strategy.ViewType;

        [Browsable(false)]
        public SqlDbType DbType => Strategy.DbType;

        [Browsable(false)]
        public bool IsForeignEntity => Strategy.IsForeignEntity;

        public object ImitationTypeToDBColumnValue(object dataValue) => Strategy.ImitationTypeToDBColumnValue(dataValue);

        public object DBColumnValueToImitationType(object imitationType) => Strategy.DBColumnValueToImitationType(imitationType);

        public IEnumerable<ValidationAttribute> DefaultAttributes() => Strategy.DefaultAttributes();

        public void ConfigureObjectPropertyInstance(ObjectPropertyInstance lInst) => Strategy.ConfigureObjectPropertyInstance(lInst);

        public PropertyInstanceBase CreatePropertyInstance(ICustomColumn col, CustomFieldForeignEntityEditEventArgs customForeignEntityArgs = null, ICTTCommand editForeignEntityValuesCommand = null)
            => Strategy.CreatePropertyInstance(col, customForeignEntityArgs, editForeignEntityValuesCommand);

        public void LoadDefaultFromSettings(IDBSetSettings settings, ICustomColumn item, PropertyInstanceBase propInst, CustomFieldForeignEntityEditEventArgs lk = null)
            => Strategy.LoadDefaultFromSettings(settings, item, propInst, lk);

        public bool IsLookupValueProperty(object modelInstance, ICustomColumn customColumn, out LookupPropertyAttribute lookupValueAttribute, out IEnhancedLookup internalValues)
            => Strategy.IsLookupValueProperty(modelInstance, customColumn, out lookupValueAttribute, out internalValues);

        public bool IsLookupValueProperty() => Strategy.IsLookupValueProperty();

        /// <summary>
        /// Only foreign entity types keep their values in a table of their own.
        /// </summary>
        public TableAttribute BuildForeignTableAttribute(TableAttribute customFieldsTa, ICustomColumn col)
        {
            if (Strategy is CustomTypeStrategyForeignEntity foreignEntity)
            {
                return foreignEntity.BuildForeignTableAttribute(customFieldsTa, col);
            }

            throw new NotSupportedException(DisplayName + " values are not kept in a foreign table.");
        }

        public object Random(IEnumerable<ICustomColumnValidation> validations) => Strategy.Random(validations);

        #endregion Strategy
    }
}
