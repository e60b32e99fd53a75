/*
 * Declares an entity that holds custom field data. It has flags for having, showing and allowing
 * custom fields, events for data and definition changes, the custom data table instance, and a
 * command to edit the fields.
 */
using DALRINOR.Entity.Core;
using DALRINOR.Entity.Storage.Core.CustomFields;
using System;

namespace DALRINOR.Entity.Storage.Core
{
    public interface IInstanceDataEntity
    {
        bool HasCustomFields { get; }

        bool DisplayCustomFields { get; }

        bool AllowCustomization { get; set; }

        bool CustomFieldDefinitionChangeInProgress { get; }

        event EventHandler CustomFieldDataChanged;

        event EventHandler<CustomFieldsDefinitionChangedEventArgs> CustomFieldsDefinitionChanged;

        Action<object, CustomFieldForeignEntityEditEventArgs> EditCustomFieldLookup { get; set; }

        ICustomFieldTableInstance CustomData { get; set; }

        ICTTCommand EditCustomFields { get; }
    }
}
