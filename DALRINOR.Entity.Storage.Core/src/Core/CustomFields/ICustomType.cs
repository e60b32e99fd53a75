using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;

using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Entity.Core;

namespace DALRINOR.Entity.Storage.Core.CustomFields
{
    /// <summary>
    /// Converted to text through its ToString form, so it can be shown and bound as a plain value.
    /// </summary>
    [TypeConverter(typeof(ToStringTypeConverter))]
    public interface ICustomType : IEntityModel, IDatabaseEntity, IDisplayModel, INotifyPropertyChanged, IDisposable, IEnhancedLookupValue, ILookupValue
    {
        string DisplayName { get; set; }

        /// <summary>
        ///     The darn default value gets persisted as a string because going from string-to-typed is easy, typed-to-string is
        ///     hell.
        /// </summary>
        string DefaultValue { get; }

        /// <summary>
        /// The .NET type that values of this custom type are handled as in memory.
        /// </summary>
        Type ImitationType { get; }

        [Obsolete("All functionality checking this value should be implemented in some way by the various strategies that correspond to a custom type.")]
        CustomFieldTypes Type { get; }

        ViewType ViewType { get; }

        SqlDbType DbType { get; }

        bool IsForeignEntity { get; }

        /// <summary>
        /// Converts an in-memory value to the form stored in the database column; the next method
        /// reverses it.
        /// </summary>
        object ImitationTypeToDBColumnValue(object dataValue);

        object DBColumnValueToImitationType(object imitationType);
        /// <summary>
        /// Validation attributes that every field of this type gets before any column-specific
        /// rules.
        /// </summary>
        System.Collections.Generic.IEnumerable<ValidationAttribute> DefaultAttributes();

        void ConfigureObjectPropertyInstance(ObjectPropertyInstance lInst);

        PropertyInstanceBase CreatePropertyInstance(ICustomColumn col,
            CustomFieldForeignEntityEditEventArgs customForeignEntityArgs = null,
            ICTTCommand editForeignEntityValuesCommand = null);

        /// <summary>
        /// Sets a new field's starting value from the stored settings, using the lookup arguments
        /// for foreign entity fields.
        /// </summary>
        void LoadDefaultFromSettings(IDBSetSettings settings, ICustomColumn item, PropertyInstanceBase propInst, CustomFieldForeignEntityEditEventArgs lk = null);

        /// <summary>
        /// Reports whether the column on the given model is a lookup, returning its attribute and
        /// values through the out parameters.
        /// </summary>
        bool IsLookupValueProperty(object modelInstance, ICustomColumn customColumn, out LookupPropertyAttribute lookupValueAttribute, out IEnhancedLookup internalValues);
        bool IsLookupValueProperty();

        /// <summary>
        ///     New polymorphic location for logic that was in CustomField outside of CustomType.
        /// </summary>
        TableAttribute BuildForeignTableAttribute(TableAttribute customFieldsTa, ICustomColumn col);

        /// <summary>
        ///     Stateless method returns a valid random value, specific to the implementing type, instance, and its
        ///     <see cref="System.ComponentModel.DataAnnotations.ValidationAttribute" />s.
        /// </summary>
        object Random(System.Collections.Generic.IEnumerable<ICustomColumnValidation> validations);
    }
}
