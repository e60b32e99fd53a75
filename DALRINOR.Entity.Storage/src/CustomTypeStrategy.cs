/*
 * Sets the contract that every custom column type meets: the .NET type it stands for, its SQL
 * column type and default literal, conversion both ways between stored and in-memory values,
 * default validation, editor creation, defaults loaded from settings, lookup detection and random
 * sample values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.DB.PCL.CustomFields;

namespace DALRINOR.Entity.Storage
{
    public abstract class CustomTypeStrategy
    {
        public abstract bool IsForeignEntity { get; }

        public abstract Type ImitationType { get; }

        public abstract ViewType ViewType { get; }

        public abstract string DefaultValue { get; }

        public abstract SqlDbType DbType { get; }

        /// <summary>
        /// Converts an in-memory value into what is written to the column, and
        /// DBColumnValueToImitationType below reverses it, so the two must agree for a value to
        /// round-trip.
        /// </summary>
        public abstract object ImitationTypeToDBColumnValue(object dataValue);

        public abstract object DBColumnValueToImitationType(object dbColumnValue);

        public abstract IEnumerable<ValidationAttribute> DefaultAttributes();

        public abstract void ConfigureObjectPropertyInstance(ObjectPropertyInstance instance);

        public abstract PropertyInstanceBase CreatePropertyInstance(ICustomColumn col, CustomFieldForeignEntityEditEventArgs customForeignEntityArgs = null, ICTTCommand editForeignEntityValuesCommand = null);

        public abstract void LoadDefaultFromSettings(IDBSetSettings settings, ICustomColumn item, PropertyInstanceBase propInst, CustomFieldForeignEntityEditEventArgs lk = null);

        public abstract bool IsLookupValueProperty(object modelInstance, ICustomColumn customColumn, out LookupPropertyAttribute lookupValueAttribute, out IEnhancedLookup internalValues);

        public abstract object Random(IEnumerable<ICustomColumnValidation> validations);

        /// <summary>
        /// A separate overload from the out-parameter one above, and it answers false unless a
        /// subclass overrides it.
        /// </summary>
        public virtual bool IsLookupValueProperty()
        {
            return false;
        }
    }
}
