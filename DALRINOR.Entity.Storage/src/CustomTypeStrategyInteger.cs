/*
 * Maps a custom column to SQL int and .NET int. Editing goes through a string property that starts
 * as "0", and values read back are turned into text. Writes coerce to int, and settings defaults
 * are copied in without conversion.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.DB.PCL.CustomFields;
using DALRINOR.Common.DB.PCL.DAL;

namespace DALRINOR.Entity.Storage
{
    public sealed class CustomTypeStrategyInteger : CustomTypeStrategy
    {
        readonly Random _Random = new Random();

        public override bool IsLookupValueProperty(object modelInstance, ICustomColumn customColumn, out LookupPropertyAttribute lookupValueAttribute, out IEnhancedLookup internalValues)
        {
            lookupValueAttribute = null;
            internalValues = null;
            return false;
        }

        public override object Random(IEnumerable<ICustomColumnValidation> validations)
        {
            // Next excludes its upper bound, so int.MaxValue is never produced. The validations
            // are ignored.
            return _Random.Next(int.MinValue, int.MaxValue);
        }

        public override void ConfigureObjectPropertyInstance(ObjectPropertyInstance instance)
        {
        }

        public override PropertyInstanceBase CreatePropertyInstance(ICustomColumn col, CustomFieldForeignEntityEditEventArgs customForeignEntityArgs = null, ICTTCommand foreignEntityCommand = null)
        {
	        // A plain string editor with ViewType.None. Its text is only checked against the range
	        // attribute.
	        var p = new StringPropertyInstance(col.DisplayName, col.PropertyName, col.Description, ViewType.None, 0, col.CustomType.DefaultAttributes(), 3);
            p.ValueAsObject = "0";
            return p;
        }

        public override void LoadDefaultFromSettings(IDBSetSettings settings, ICustomColumn item, PropertyInstanceBase propInst, CustomFieldForeignEntityEditEventArgs lk = null)
        {
            // Unlike the bool and date strategies, the settings value is assigned as it is, with
            // no type conversion.
            var val = settings.GetValue("Default" + item.Name, propInst.ValueAsObject);
            propInst.ValueAsObject = val;
        }

        public override object DBColumnValueToImitationType(object dbColumnValue)
        {
            // Returns text rather than an int, so 42 becomes "42" to suit the string editor.
            // DBNull becomes an empty string, and null throws NullReferenceException.
            return dbColumnValue.ToString();
        }

        public override bool IsForeignEntity
        {
            get { return false; }
        }

        public override Type ImitationType
        {
            get { return typeof(int); }
        }

        public override ViewType ViewType
        {
            get { return ViewType.None; }
        }

        public override string DefaultValue
        {
            get { return CustomTypeHelper.GetDefaultValue(SqlDbType.Int); }
        }

        public override SqlDbType DbType
        {
            get { return SqlDbType.Int; }
        }

        public override object ImitationTypeToDBColumnValue(object dataValue)
        {
            // Convert.ToInt32 parses "42" to 42. It throws FormatException for "4.5" and
            // OverflowException for values outside the int range.
            if (dataValue is int)
            {
                return dataValue;
            }
            return Convert.ToInt32(dataValue);
        }

        public override IEnumerable<ValidationAttribute> DefaultAttributes()
        {
            // The range covers every int, so it only rejects numeric input beyond the 32-bit
            // limits.
            yield return new RangeAttribute(Int32.MinValue, Int32.MaxValue);
        }
    }
}
