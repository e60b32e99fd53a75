using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.ComponentModel;

namespace DALRINOR.Common.DB.PCL.CustomFields
{
	/// <summary>
	/// This cannot be implemented with a strategy pattern (and instead DTO + converter) because we
	/// have to put these interfaces inside the tableinstance (targetModel) classes which would have to
	/// have direct database value field types (myField1 vs myField)
	/// </summary>
	[TypeConverter(typeof(ToStringTypeConverter))]
	public partial interface ICustomType : IEntityModel, IDatabaseEntity
	{
		/// <summary>
		/// DefaultValue is read-only here; defaults for a particular column are applied through
		/// LoadDefaultFromSettings.
		/// </summary>
		string DisplayName { get; set; }
		string DefaultValue { get; }
		/// <summary>
		/// The actual DB backing type will be next to it as DbType (though the DB value can be null)
		/// </summary>
		/// <remarks>All functionality checking this value should be implemented in some way by the various strategies that correspond to a custom type.</remarks>
		[Obsolete("All functionality checking this value should be implemented in some way by the various strategies that correspond to a custom type.")]
		CustomFieldTypes Type { get; }//This is the imitation type? Such as LookupString/MultipleLookupStrings, SelectString, etc.
		/// <summary>
		/// The property type exposed to the model, which can differ from the SqlDbType actually
		/// stored in the database.
		/// </summary>
		Type ImitationType { get; }
		ViewType ViewType { get; }
		SqlDbType DbType { get; }
		/// <summary>
		/// True for types such as lookups that keep their values in a foreign table, which
		/// BuildForeignTableAttribute then describes.
		/// </summary>
		bool IsForeignEntity { get; }
		/// <summary>
		/// Converts a value of ImitationType into the value stored in the DbType column;
		/// DBColumnValueToImitationType goes the other way, and the database value may be null.
		/// </summary>
		object ImitationTypeToDBColumnValue(object dataValue);
		object DBColumnValueToImitationType(object imitationType);
		IEnumerable<ValidationAttribute> DefaultAttributes();		
		/// <summary>
		/// This should be the strongly typed value from ToDBColumnValue(). For lookup types, for example,
		/// this should place the lookup values and real value in sequence at the end of args.
		/// </summary>
		/// <param name="lInst">Strongly typed Value in lInst.Value</param>
		/// <remarks>AlternateValues must not include the real value (with the exception of empty value)</remarks>
		void ConfigureObjectPropertyInstance(ObjectPropertyInstance lInst);
		/// <summary>
		/// The foreign entity arguments and edit command are optional and only relevant when the
		/// type edits values held in a foreign table.
		/// </summary>
		PropertyInstanceBase CreatePropertyInstance(ICustomColumn col, CustomFieldForeignEntityEditEventArgs customForeignEntityArgs = null, ICTTCommand editForeignEntityValuesCommand = null);
		/// <summary>
		/// Should happen before property change to underlying value will not trigger the custom control custom types changed listener
		/// </summary>
		void LoadDefaultFromSettings(IDBSetSettings settings, ICustomColumn item, PropertyInstanceBase propInst, CustomFieldForeignEntityEditEventArgs lk = null);
		/// <summary>
		/// Whether this type should use a LookupPropertyAttribute (see ients on Property instance for MetaDataStrategy and PCLPropertyInstance in Common.Statistics)
		/// </summary>
		bool IsLookupValueProperty(Object modelInstance, ICustomColumn customColumn, out LookupPropertyAttribute lookupValueAttribute, out IEnhancedLookup internalValues);
		/// <summary>
		/// Parameterless form answers for the type alone, without a model instance or column to
		/// build the lookup attribute from.
		/// </summary>
		bool IsLookupValueProperty();
		/// <summary>
		/// <para>If the type requires a foreign table (e.g. lookup types), a new foreign table attribute will be returned
		/// based on the customFieldsAttribute, otherwise returns this instance.</para>
		/// </summary>
		TableAttribute BuildForeignTableAttribute(TableAttribute customFieldsTa, ICustomColumn col);
		/// <summary>
		/// Generate a new random value of this type using the parameters in the given column
		/// </summary>
		object Random(IEnumerable<ICustomColumnValidation> validations);
	}

}
