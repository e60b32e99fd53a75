/*
 * Defines how three kinds of custom field behave: a lookup stored as an integer ID that points
 * into its own lookup table, a real number, and a free string. Each strategy overrides the same
 * CustomTypeStrategy members. It pairs a SQL column type with a .NET imitation type and converts
 * between them in DBColumnValueToImitationType and ImitationTypeToDBColumnValue.
 * CreatePropertyInstance builds a field's editor, and LoadDefaultFromSettings then replaces its
 * value with the setting named "Default" plus the column name. IsLookupValueProperty tells callers
 * whether the editor picks from a list, and the real-number and string strategies' Random methods
 * produce sample values.
 */
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.Common.DB.PCL.CustomFields;
using DALRINOR.Common.DB.PCL.DAL;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;

namespace DALRINOR.Entity.Storage
{
	/// <summary>
	/// Base for custom types whose values live in a separate table, adding a way to derive that
	/// table's TableAttribute from the custom-fields table.
	/// </summary>
	public abstract class CustomTypeStrategyForeignEntity : CustomTypeStrategy
	{
		public abstract TableAttribute BuildForeignTableAttribute(TableAttribute customFieldsTA, ICustomColumn col);
	}

	/// <summary>
	/// Lookup field: the column holds an int ID and the editor offers the entries of a per-field
	/// lookup table.
	/// </summary>
	public sealed class CustomTypeStrategyLookup : CustomTypeStrategyForeignEntity
	{
		readonly Random _Random = new Random();

		/// <summary>
		/// The lookup table takes the custom-fields table's schema and name, so fields "Color" on
		/// "Orders_CF" give "Orders_CF_LK_Color"; no custom-fields or settings table is attached to
		/// it.
		/// </summary>
		public override TableAttribute BuildForeignTableAttribute(TableAttribute customFieldsTA, ICustomColumn col)
		{
			TableAttribute customLookupTA;

			{
				// use lw name as Foreign Table Name
				string name = customFieldsTA.Name + "_LK_" + col.Name;

				customLookupTA = new TableAttribute(name, customFieldsTA.Schema);
				customLookupTA.IncludeCustomFieldsTable = false;
				customLookupTA.IncludeSettingsTable = false;
			}

			return customLookupTA;
		}

		public override Object Random(IEnumerable<ICustomColumnValidation> validations)
		{
			throw new NotImplementedException();
		}

		public override Boolean IsLookupValueProperty()
		{
			return true;
		}

		public override void ConfigureObjectPropertyInstance(ObjectPropertyInstance instance)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Reads args.Lookup and args.DBSet, so callers must pass args for this type despite the
		/// null default.
		/// </summary>
		public override PropertyInstanceBase CreatePropertyInstance(ICustomColumn col,
																		 CustomFieldForeignEntityEditEventArgs args = null,
																		 ICTTCommand foreignEntityCommand = null)
		{
			ObjectPropertyInstance mainPi = new ObjectPropertyInstance(col.DisplayName, col.PropertyName, col.Description, ViewType.LookupEditor, 0, null);

			// The picker reads its choices from the ValueOptions property, the same name
			// IsLookupValueProperty reports.
			mainPi.PickerOptions = "ValueOptions";
			mainPi.ValueOptions = args.Lookup;
			// Starts on the undefined entry of the lookup until LoadDefaultFromSettings or stored
			// data sets a real one.
			mainPi.Value = CustomLookupValue.Undefined((EntityMirrorLookup<CustomLookupValue>)args.Lookup);
			mainPi.PickerEditable = (true);


			// The "Edit Lookup" child that runs foreignEntityCommand is added for every provider
			// except Access.
			if (args.DBSet.ConnectionProvider.Implementation != SqlImplementation.Access)
			{
				ObjectPropertyInstance editPi = new ObjectPropertyInstance("Edit Lookup", "EditLookup", "", ViewType.ICommand, 0, null);
				editPi.Value = foreignEntityCommand;

				mainPi.ChildNodes.Add(editPi);
			}

			return mainPi;
		}

		public override void LoadDefaultFromSettings(IDBSetSettings settings, ICustomColumn item,
													 PropertyInstanceBase propInst,
													 CustomFieldForeignEntityEditEventArgs lk)
		{
			// The current entry's ID is the fallback, so a missing setting keeps the value; the
			// setting is forced to int because the column stores IDs.
			int a = (int)Convert.ChangeType(settings.GetValue("Default" + item.Name, ((LookupValue)propInst.ValueAsObject).ID), typeof(int));

			// An ID of zero or less leaves the value untouched.
			if (a > 0)
			{
				LookupValue lkVal = ((EntityMirrorLookup<CustomLookupValue>)lk.Lookup).GetByID(a);

				// A stored ID that no longer exists, e.g. 7 after entry 7 was deleted, falls back
				// to the first lookup entry.
				if (lkVal != null)
					propInst.ValueAsObject = lkVal;
				else
					propInst.ValueAsObject = ((EntityMirrorLookup<CustomLookupValue>)lk.Lookup).First();
			}
		}

		// ICustomTypeStrategy_ValueOptions
		public override Boolean IsLookupValueProperty(Object modelInstance,
													  ICustomColumn customColumn, out LookupPropertyAttribute lookupValueAttribute,
													  out IEnhancedLookup internalValues)
		{
			// Names ValueOptions as the list property, matching the PickerOptions set in
			// CreatePropertyInstance.
			lookupValueAttribute = new LookupPropertyAttribute("ValueOptions", true);

			IInstanceDataEntity bm = (IInstanceDataEntity)modelInstance;
			// The field's instance must be the ObjectPropertyInstance built by
			// CreatePropertyInstance, whose ValueOptions hold args.Lookup.
			ObjectPropertyInstance pib = (ObjectPropertyInstance)bm.CustomData.FieldInstanceForColumn(customColumn);
			internalValues = (IEnhancedLookup<EnhancedLookupValue>)pib.ValueOptions;

			return true;
		}

		/// <summary>
		/// Yields the int ID from the column, the same value ImitationTypeToDBColumnValue writes.
		/// </summary>
		public override Object DBColumnValueToImitationType(Object dbColumnValue)
		{
			return SQLConvert.ToDotNet(dbColumnValue, DbType, typeof(int));
		}

		#region "CustomType Interface"

		public override Boolean IsForeignEntity
		{
			get { return true; }
		}

		public override Type ImitationType
		{
			get { return typeof(LookupValue); }
		}

		public override ViewType ViewType
		{
			get { return ViewType.LookupEditor; }
		}

		public override String DefaultValue
		{
			get { return "0"; }
		}

		public override SqlDbType DbType
		{
			get { return SqlDbType.Int; }
		}

		/// <summary>
		/// Only a LookupValue can be stored, as its ID; any other value throws.
		/// </summary>
		public override Object ImitationTypeToDBColumnValue(Object dataValue)
		{
			if (dataValue is LookupValue)
				return ((LookupValue)dataValue).ID;
			throw new NotImplementedException();
		}

		public override IEnumerable<System.ComponentModel.DataAnnotations.ValidationAttribute> DefaultAttributes()
		{
			// validation for foreign entity is on BD of parent table
			List<ValidationAttribute> val = new List<ValidationAttribute>();
			return val;
		}

		#endregion "CustomType Interface"
	}

	public sealed class CustomTypeStrategyRealNumber : CustomTypeStrategy
	{
		private readonly Random _Random = new Random();

		/// <summary>
		/// Ignores validations and returns a value in [0, 1).
		/// </summary>
		public override Object Random(IEnumerable<ICustomColumnValidation> validations)
		{
			return _Random.NextDouble();
		}

		// ICustomTypeStrategy_ValueOptions
		public override Boolean IsLookupValueProperty(Object modelInstance, ICustomColumn customColumn, out LookupPropertyAttribute lookupValueAttribute, out IEnhancedLookup internalValues)
		{
			lookupValueAttribute = null;
			internalValues = null;
			return false;
		}

		/// <summary>
		/// The current value is the fallback passed to settings, so an absent default leaves it as
		/// it was.
		/// </summary>
		public override void LoadDefaultFromSettings(IDBSetSettings settings, ICustomColumn item,
													 PropertyInstanceBase propInst,
													 CustomFieldForeignEntityEditEventArgs lk)
		{
			Object value = settings.GetValue("Default" + item.Name, propInst.ValueAsObject);
			propInst.ValueAsObject = value;
		}

		public override PropertyInstanceBase CreatePropertyInstance(ICustomColumn col,
																		 CustomFieldForeignEntityEditEventArgs customForeignEntityArgs = null,
																		 ICTTCommand foreignEntityCommand = null)
		{
			// The editor is a string editor starting at "0", checked by the type's default Range
			// over all doubles.
			var pi = new StringPropertyInstance(col.DisplayName, col.PropertyName, col.Description, ViewType.Default, 0, col.CustomType.DefaultAttributes()) { ValueAsObject = "0" };

			return pi;
		}

		public override Object DBColumnValueToImitationType(Object dbColumnValue)
		{
			return SQLConvert.ToDotNet(dbColumnValue, DbType, ImitationType);
		}

		#region "CustomType Interface"

		public override Boolean IsForeignEntity
		{
			get { return false; }
		}

		public override Type ImitationType
		{
			get { return typeof(Double); }
		}

		public override ViewType ViewType
		{
			get { return ViewType.Default; }
		}

		public override String DefaultValue
		{
			get { return "0.0"; }
		}

		public override SqlDbType DbType
		{
			get { return SqlDbType.Decimal; }
		}

		/// <summary>
		/// Non-double input is converted, e.g. the string "3.5" becomes 3.5, using the current
		/// culture's number format.
		/// </summary>
		public override Object ImitationTypeToDBColumnValue(Object dataValue)
		{
			if (dataValue is Double)
				return dataValue;

			return Convert.ToDouble(dataValue);
		}

		public override IEnumerable<System.ComponentModel.DataAnnotations.ValidationAttribute> DefaultAttributes()
		{
			yield return new RangeAttribute(Double.MinValue, Double.MaxValue);
		}

		public override void ConfigureObjectPropertyInstance(ObjectPropertyInstance instance)
		{
			throw new NotImplementedException();
		}

		#endregion "CustomType Interface"
	}

	public sealed class CustomTypeStrategyString : CustomTypeStrategy
	{
		private const String CHARACTERS = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

		private readonly Random _Random = new Random();

		/// <summary>
		/// The upper bound of Random.Next is exclusive, so a StringLength of 10 yields 1 to 9
		/// characters and no such rule yields 1 to 49.
		/// </summary>
		public override Object Random(IEnumerable<ICustomColumnValidation> validations)
		{
			if (validations.Any(val => val.ValidationType.Strategy is StringLengthValidationStrategy))
			{
				ICustomColumnValidation lenVal = validations.First(val => val.ValidationType.Strategy is StringLengthValidationStrategy);
				StringLengthAttribute maxLen = (StringLengthAttribute)lenVal.ValidationAttribute;
				return RandomString(_Random.Next(1, maxLen.MaximumLength));
			}
			return RandomString(_Random.Next(1, 50));
		}

		/// <summary>
		/// Each character is drawn independently from CHARACTERS, giving ASCII letters and digits
		/// only.
		/// </summary>
		private String RandomString(int stringLength)
		{
			char[] chars = new char[stringLength];
			for (int i = 0; i < stringLength; i++)
			{
				chars[i] = CHARACTERS[_Random.Next(CHARACTERS.Length)];
			}
			return new String(chars);
		}

		// ICustomTypeStrategy_ValueOptions
		public override Boolean IsLookupValueProperty(Object modelInstance, ICustomColumn customColumn, out LookupPropertyAttribute lookupValueAttribute, out IEnhancedLookup internalValues)
		{
			lookupValueAttribute = null;
			internalValues = null;
			return false;
		}

		public override void LoadDefaultFromSettings(IDBSetSettings settings, ICustomColumn item,
													 PropertyInstanceBase propInst,
													 CustomFieldForeignEntityEditEventArgs lk)
		{
			// As with the real-number type, the current value is the fallback for a missing
			// default.
			Object value = settings.GetValue("Default" + item.Name, propInst.ValueAsObject);
			propInst.ValueAsObject = value;
		}

		public override Object DBColumnValueToImitationType(Object dbColumnValue)
		{
			return SQLConvert.ToDotNet(dbColumnValue, DbType, typeof(String));
		}

		#region "CustomType Interface"

		public override Boolean IsForeignEntity
		{
			get { return false; }
		}

		public override Type ImitationType
		{
			get { return typeof(String); }
		}

		public override ViewType ViewType
		{
			get { return ViewType.Default; }
		}

		public override String DefaultValue
		{
			get { return "''"; }
		}

		public override SqlDbType DbType
		{
			get { return SqlDbType.VarChar; }
		}

		/// <summary>
		/// Any other object is stored as its ToString text.
		/// </summary>
		public override Object ImitationTypeToDBColumnValue(Object dataValue)
		{
			if (dataValue is String)
				return dataValue;

			return dataValue.ToString();
		}

		public override IEnumerable<System.ComponentModel.DataAnnotations.ValidationAttribute> DefaultAttributes()
		{
			// Every string field gets an 80-character limit by default, which Random also picks up
			// when it is among the validations.
			yield return new StringLengthAttribute(80);
		}

		public override void ConfigureObjectPropertyInstance(ObjectPropertyInstance instance)
		{
			throw new NotImplementedException();
		}

		public override PropertyInstanceBase CreatePropertyInstance(ICustomColumn col,
																		 CustomFieldForeignEntityEditEventArgs customForeignEntityArgs = null,
																		 ICTTCommand foreignEntityCommand = null)
		{
			// Starts empty and carries the default StringLength so edits are checked against it.
			var pi = new StringPropertyInstance(col.DisplayName, col.PropertyName, col.Description, ViewType.Default, 0, col.CustomType.DefaultAttributes()) { ValueAsObject = "" };

			return pi;
		}

		#endregion "CustomType Interface"
	}
}
