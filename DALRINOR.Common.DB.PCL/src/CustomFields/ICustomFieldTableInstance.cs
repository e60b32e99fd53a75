/*
 * Declares the holder of custom field values for one table row: its column definitions, field
 * instances, identity, dirty state and a string indexer keyed by property name. Consumers read and
 * write values through the indexer and can watch DirtyStateChanged and PropertyChanged, while
 * LookupEditRequested asks the host to edit a foreign entity.
 */
using System;
using System.Collections.Generic;
using DALRINOR.Common.PCL;
using System.Threading.Tasks;

namespace DALRINOR.Common.DB.PCL.CustomFields
{
    public interface ICustomFieldTableInstance
	{
        event EventHandler<CustomFieldForeignEntityEditEventArgs> LookupEditRequested;

        IEnumerable<ICustomColumn> CustomColumns
        {
            get;
        }

        IEnumerable<PropertyInstanceBase> CustomFields
        {
            get;
            set;
        }

        string Guid
        {
            get;
            set;
        }

        int ID
        {
            get;
            set;
        }

        string InstanceKey
        {
            get;
        }

        bool IsDirty
        {
            get;
            set;
        }

        TableAttribute SourceTable
        {
            get;
            set;
        }

        event EventHandler DirtyStateChanged;
        event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        Task<ICustomColumn> AddCustomField(string seedName, bool noInterface = false);

        ICustomLookupValue CreateLookupValue(ICustomColumn propInfoCustomColumn, string fieldName);

        void DatabaseStateInitialized();

        Task EditCustomFields();

        /// <summary>
        /// Maps a column definition to its matching field instance, linking the column list to the
        /// value list.
        /// </summary>
        PropertyInstanceBase FieldInstanceForColumn(ICustomColumn custColumn);

        object this[string propertyName]
        {
            get;
            set;
        }
    }
}
