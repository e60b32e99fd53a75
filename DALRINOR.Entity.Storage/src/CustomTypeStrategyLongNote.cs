/*
 * Maps a custom column to SQL varchar and .NET string, shown in a LongString editor that starts
 * empty. Writes coerce values to text, reads go through SQLConvert, and random values are
 * letter-and-digit strings. Their length is bounded by the column's string-length validation when
 * it has one, and otherwise by a fixed limit of 49.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.DB.PCL.CustomFields;
using DALRINOR.Common.DB.PCL.DAL;

namespace DALRINOR.Entity.Storage
{
    public sealed class CustomTypeStrategyLongNote : CustomTypeStrategy
    {
        readonly Random _Random = new Random();
        /// <summary>
        /// The alphabet for random strings: 62 upper-case letters, lower-case letters and digits.
        /// </summary>
        const string CHARACTERS = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        public override object Random(IEnumerable<ICustomColumnValidation> validations)
        {
            // Only the first string-length validation is used. Its attribute is cast to
            // StringLengthAttribute, so any other attribute type throws InvalidCastException.
            var hasStringLength = validations.Any(val => val.ValidationType.Strategy is StringLengthValidationStrategy);
            if (hasStringLength)
            {
                var setts = validations.First(val => val.ValidationType.Strategy is StringLengthValidationStrategy);
                var stringLenAttribute = (StringLengthAttribute) setts.ValidationAttribute;
                // Next excludes its upper bound, so a MaximumLength of 10 gives lengths 1 to 9. A
                // maximum of 1 gives 1, and anything below 1 throws ArgumentOutOfRangeException.
                return RandomString(_Random.Next(1, stringLenAttribute.MaximumLength));
            }
            else
            {
                // With no length validation, random strings are 1 to 49 characters long.
                return RandomString(_Random.Next(1, 50));
            }
        }

        private string RandomString(int stringLength)
        {
            char[] stringChars = new char[stringLength];

            for (int i = 0; i < stringLength; i++)
            {
                // Each position draws an index from 0 to 61 uniformly, using the same generator as
                // the length.
                stringChars[i] = CHARACTERS[_Random.Next(CHARACTERS.Length)];
            }

            return new String(stringChars);
        }

        public override bool IsLookupValueProperty(object modelInstance, ICustomColumn customColumn, out LookupPropertyAttribute lookupValueAttribute, out IEnhancedLookup internalValues)
        {
            lookupValueAttribute = null;
            internalValues = null;
            return false;
        }

        public override void LoadDefaultFromSettings(IDBSetSettings settings, ICustomColumn item, PropertyInstanceBase propInst, CustomFieldForeignEntityEditEventArgs lk = null)
        {
            var val = settings.GetValue("Default" + item.Name, propInst.ValueAsObject);
            propInst.ValueAsObject = val;
        }

        public override object DBColumnValueToImitationType(object dbColumnValue)
        {
            // Reading depends on DbType being VarChar and ImitationType being string.
            return SQLConvert.ToDotNet(dbColumnValue, DbType, ImitationType);
        }

        public override bool IsForeignEntity
        {
            get { return false; }
        }

        public override Type ImitationType
        {
            get { return typeof(string); }
        }

        public override ViewType ViewType
        {
            get { return ViewType.LongString; }
        }

        public override string DefaultValue
        {
            // An empty SQL string literal, which matches the "" that CreatePropertyInstance places
            // in the editor.
            get { return "''"; }
        }

        public override SqlDbType DbType
        {
            get { return SqlDbType.VarChar; }
        }

        public override object ImitationTypeToDBColumnValue(object dataValue)
        {
            // Strings pass through. Other values use ToString, so 5 is stored as "5" and null
            // throws NullReferenceException.
            if (dataValue is String)
            {
                return dataValue;
            }
            return dataValue.ToString();
        }

        public override IEnumerable<ValidationAttribute> DefaultAttributes()
        {
            // No default validation is added, so length is limited only by validations set on the
            // column itself.
            return new List<ValidationAttribute>();
        }

        
        public override void ConfigureObjectPropertyInstance(ObjectPropertyInstance instance)
        {
        }

        public override PropertyInstanceBase CreatePropertyInstance(ICustomColumn col, CustomFieldForeignEntityEditEventArgs customForeignEntityArgs = null, ICTTCommand foreignEntityCommand = null)
        {
            // ViewType.LongString selects the long-text editor. Its attributes come from the
            // column's CustomType.
            var p = new StringPropertyInstance(col.DisplayName, col.PropertyName, col.Description, ViewType.LongString, 0, col.CustomType.DefaultAttributes(), 3);
            p.ValueAsObject = "";
            return p;
        }
    }
}
