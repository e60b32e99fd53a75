using System;
using System.Reflection;
using System.Threading.Tasks;

namespace DALRINOR.Common.DB.PCL.CustomFields
{
    /// <summary>
    /// Helper class for the interface
    /// </summary>
    public interface ICustomFieldHelper
    {
        /// <summary>
        /// DB set that stores the definitions of the extra fields.
        /// </summary>
        ICustomFieldsDBSet CustomFieldsDBSet { get; }

        /// <summary>
        /// DB set of the entity that owns the extra fields.
        /// </summary>
        IDBSet HostDBSet { get; }

        bool HasCustomFields { get; }

        /// <summary>
        /// Changing is raised before a definition change and Changed after it.
        /// </summary>
        event EventHandler<CustomFieldsDefinitionChangingEventArgs> CustomFieldsDefinitionChanging;
        event EventHandler<CustomFieldsDefinitionChangedEventArgs> CustomFieldsDefinitionChanged;

        /// <summary>
        /// Edit (View) Custom Fields Command Executed
        /// </summary>
        Task EditCustomFields();

        /// <summary>
        /// Add a new custom field
        /// </summary>
        /// <param name="seedName"></param>
        /// <returns></returns>
        Task<ICustomColumn> AddCustomField(string seedName, bool noInterface = false);

        /// <summary>
        /// Add a new custom field
        /// </summary>
        /// <param name="newColumn"></param>
        /// <returns></returns>
        Task<ICustomColumn> AddCustomField(ICustomColumn newColumn, bool noInterface = false);

        /// <summary>
        /// Runs the update triggers after the extra fields have changed.
        /// </summary>
        void CallCustomFieldUpdateTriggers();

        /// <summary>
        /// Returns true, with the column, when the property is backed by an extra field.
        /// </summary>
        bool HasCustomField(PropertyInfo propi, out ICustomColumn cust);
    }
}
