/*
 * Maps a custom column to SQL bit and .NET bool. Writes coerce the value to bool, reads go through
 * SQLConvert, editing uses an ObjectPropertyInstance that starts as false, and defaults from
 * settings are read as integers where zero means false. It never reports itself as a lookup or a
 * foreign entity.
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
    public sealed class CustomTypeStrategyBoolean : CustomTypeStrategy
    {
        readonly Random _Random = new Random();

        public override object DBColumnValueToImitationType(object dbColumnValue)
        {
            // Reading depends on DbType being Bit and ImitationType being bool, so changing either
            // property changes how stored values come back.
            return SQLConvert.ToDotNet(dbColumnValue, DbType, ImitationType);
        }

        public override bool IsForeignEntity
        {
            get { return false; }
        }

        public override Type ImitationType
        {
            get { return typeof(bool); }
        }

        public override ViewType ViewType
        {
            get { return ViewType.Boolean; }
        }

        public override string DefaultValue
        {
            get { return CustomTypeHelper.GetDefaultValue(SqlDbType.Bit); }
        }

        public override SqlDbType DbType
        {
            get { return SqlDbType.Bit; }
        }

        public override object ImitationTypeToDBColumnValue(object dataValue)
        {
            // A boxed bool passes straight through. Anything else goes to Convert.ToBoolean, so 0
            // gives false, any other number gives true, "True" or "false" parse, and other strings
            // throw FormatException.
            if (dataValue is bool)
            {
                return dataValue;
            }
            return Convert.ToBoolean(dataValue);
        }

        public override IEnumerable<ValidationAttribute> DefaultAttributes()
        {
            return new List<ValidationAttribute>();
        }
        
        public override void ConfigureObjectPropertyInstance(ObjectPropertyInstance instance)
        {
        }

        public override PropertyInstanceBase CreatePropertyInstance(ICustomColumn col, CustomFieldForeignEntityEditEventArgs customForeignEntityArgs = null, ICTTCommand foreignEntityCommand = null)
        {
            // The validation attributes come from the column's own CustomType, not from this
            // instance.
            var p = new ObjectPropertyInstance(col.DisplayName, col.PropertyName, col.Description, ViewType.Boolean, 0, col.CustomType.DefaultAttributes(), 3);
            // Starting at false means the editor holds a bool before any settings default is
            // applied.
            p.ValueAsObject = false;
            return p;
        }

        public override void LoadDefaultFromSettings(IDBSetSettings settings, ICustomColumn item, PropertyInstanceBase propInst, CustomFieldForeignEntityEditEventArgs lk = null)
        {
            // The key is "Default" plus the column name, so a column named Active reads
            // "DefaultActive" and falls back to the editor's current value.
            var val = settings.GetValue("Default" + item.Name, propInst.ValueAsObject);
            // The value becomes an int first, so a stored 1 or "1" gives true, 0 gives false, and
            // a bool fallback of false becomes 0 and stays false.
            val = Convert.ChangeType(val, typeof(int));
            val = ((int) val == 0) ? false : true;
            propInst.ValueAsObject = val;
        }

        public override bool IsLookupValueProperty(object modelInstance, ICustomColumn customColumn, out LookupPropertyAttribute lookupValueAttribute, out IEnhancedLookup internalValues)
        {
            lookupValueAttribute = null;
            internalValues = null;
            return false;
        }

        public override object Random(IEnumerable<ICustomColumnValidation> validations)
        {
            // Next(0,2) returns 0 or 1, so true and false come out about equally often. The
            // validations are ignored.
            return _Random.Next(0,2) == 0 ? false : true;
        }
    }
}
