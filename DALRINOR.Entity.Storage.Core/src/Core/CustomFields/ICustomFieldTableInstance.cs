/*
 * Declares what an instance holding user-defined field values exposes: its custom columns, the
 * property instances behind them, identity values, and a dirty flag with change events. It also
 * declares operations to add a field, build lookup values, edit fields and find the field instance
 * for a column.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

using DALRINOR.Common.DB.PCL;
using DALRINOR.Entity.Core;

namespace DALRINOR.Entity.Storage.Core.CustomFields
{
    public interface ICustomFieldTableInstance
    {
        IEnumerable<ICustomColumn> CustomColumns { get; }
        IEnumerable<PropertyInstanceBase> CustomFields { get; set; }
        string Guid { get; set; }
        int ID { get; set; }

        string InstanceKey { get; }

        bool IsDirty { get; set; }

        TableAttribute SourceTable { get; set; }

        event EventHandler DirtyStateChanged;

        event PropertyChangedEventHandler PropertyChanged;

        event EventHandler<CustomFieldForeignEntityEditEventArgs> LookupEditRequested;

        /// <summary>
        /// noInterface defaults to false, and the returned task yields the added column.
        /// </summary>
        Task<ICustomColumn> AddCustomField(string seedName, bool noInterface = false);

        ICustomLookupValue CreateLookupValue(ICustomColumn propInfoCustomColumn, string fieldName);

        void DatabaseStateInitialized();

        Task EditCustomFields();

        PropertyInstanceBase FieldInstanceForColumn(ICustomColumn custColumn);

        /// <summary>
        /// Reads or writes a field value by property name, typed only as object.
        /// </summary>
        object this[string propertyName] { get; set; }
    }
}
