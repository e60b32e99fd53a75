/*
 * Declares a helper that ties custom field definitions to a host DB set. It exposes both sets,
 * reports whether custom fields exist and declares changing and changed events for definitions. It
 * can also add fields asynchronously, either from a seed name or from a prepared column.
 */
using System.Threading.Tasks;
using System;
using System.Reflection;

namespace DALRINOR.Entity.Storage.Core.CustomFields
{
    public interface ICustomFieldHelper
    {
        ICustomFieldsDBSet CustomFieldsDBSet { get; }

        IDBSet HostDBSet { get; }

        bool HasCustomFields { get; }

        event EventHandler<CustomFieldsDefinitionChangingEventArgs> CustomFieldsDefinitionChanging;
        event EventHandler<CustomFieldsDefinitionChangedEventArgs> CustomFieldsDefinitionChanged;

        Task EditCustomFields();

        Task<ICustomColumn> AddCustomField(string seedName, bool noInterface = false);

        Task<ICustomColumn> AddCustomField(ICustomColumn newColumn, bool noInterface = false);


        void CallCustomFieldUpdateTriggers();

        bool HasCustomField(PropertyInfo propi, out ICustomColumn cust);
    }
}
