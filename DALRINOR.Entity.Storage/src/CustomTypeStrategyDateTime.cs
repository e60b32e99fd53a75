/*
 * Maps a custom column to SQL datetime and .NET DateTime. Writes coerce to DateTime, reads go
 * through SQLConvert, and editing uses a DateTimePropertyInstance that starts at 1 January 1900,
 * which matches the SQL default literal. Default validation limits values to the range a SQL
 * datetime column can store, and random values fall within about thirty years of the current time.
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
    public sealed class CustomTypeStrategyDateTime : CustomTypeStrategy
    {
        readonly Random _Random = new Random();

        public override bool IsLookupValueProperty(object modelInstance, ICustomColumn customColumn, out LookupPropertyAttribute lookupValueAttribute, out IEnhancedLookup internalValues)
        {
            lookupValueAttribute = null;
            internalValues = null;
            return false;
        }

        public override void ConfigureObjectPropertyInstance(ObjectPropertyInstance instance)
        {
        }

        public override PropertyInstanceBase CreatePropertyInstance(ICustomColumn col, CustomFieldForeignEntityEditEventArgs customForeignEntityArgs = null, ICTTCommand foreignEntityCommand = null)
        {
	        // The editor is given ViewType.DateTime, and its attributes come from the column's
	        // CustomType.
	        var p = new DateTimePropertyInstance(col.DisplayName, col.PropertyName, col.Description, ViewType.DateTime, 0, col.CustomType.DefaultAttributes(), 1);
            p.ValueAsObject = new DateTime(1900, 1, 1);
            return p;
        }

        public override void LoadDefaultFromSettings(IDBSetSettings settings, ICustomColumn item, PropertyInstanceBase propInst, CustomFieldForeignEntityEditEventArgs lk = null)
        {
            var val = settings.GetValue("Default" + item.Name, propInst.ValueAsObject);
            // The settings value must convert to DateTime, so a string has to parse as a date or
            // ChangeType throws.
            val = Convert.ChangeType(val, typeof(DateTime));
            propInst.ValueAsObject = val;
        }

        public override object DBColumnValueToImitationType(object dbColumnValue)
        {
            return SQLConvert.ToDotNet(dbColumnValue, DbType, ImitationType);
        }

        public override bool IsForeignEntity
        {
            get { return false; }
        }

        public override Type ImitationType
        {
            get { return typeof(DateTime); }
        }

        public override ViewType ViewType
        {
            get { return ViewType.DateTime; }
        }

        public override string DefaultValue
        {
            // This is a quoted SQL literal for the same date that CreatePropertyInstance puts in
            // the editor.
            get { return "'1/1/1900'"; }
        }

        public override SqlDbType DbType
        {
            get { return SqlDbType.DateTime; }
        }

        public override object ImitationTypeToDBColumnValue(object dataValue)
        {
            // A DateTime passes through. Other values go to Convert.ToDateTime, which parses
            // strings using the current culture.
            if (dataValue is DateTime)
            {
                return dataValue;
            }
            return Convert.ToDateTime(dataValue);
        }

        public override IEnumerable<ValidationAttribute> DefaultAttributes()
        {
            // The lower bound of 1753-01-01 stops dates that a SQL datetime column rejects, even
            // though .NET allows them.
            yield return new RangeAttribute(typeof(DateTime), "1753-01-01", "9999-12-31");
        }

        public override object Random(IEnumerable<ICustomColumnValidation> validations)
        {
            // Starts from the current local time and shifts it by random offsets. Next's upper
            // bound is exclusive, so seconds range from -59 to 58 and years from -30 to 29, giving
            // a result within roughly 31 years either side of now. The validations are ignored.
            var retVal = DateTime.Now;
            retVal = retVal.AddSeconds(_Random.Next(-59, 59));
            retVal = retVal.AddMinutes(_Random.Next(-59, 59));
            retVal = retVal.AddHours(_Random.Next(-23, 23));
            retVal = retVal.AddDays(_Random.Next(-30, 30));
            retVal = retVal.AddMonths(_Random.Next(-12, 12));
            retVal = retVal.AddYears(_Random.Next(-30, 30));
            return retVal;
        }
    }
}
