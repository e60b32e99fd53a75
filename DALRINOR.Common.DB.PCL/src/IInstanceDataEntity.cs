/*
 * Declares how an entity carries custom field data: whether it has, shows and allows custom
 * fields, the CustomData holding the values, and a command for editing the definitions. It raises
 * events when data or definitions change, and EditCustomFieldLookup is a settable callback for
 * lookup edits.
 */
using DALRINOR.Common.DB.PCL.CustomFields;
using DALRINOR.Common.PCL;
using System;

namespace DALRINOR.Common.DB.PCL
{
	public interface IInstanceDataEntity
	{
        bool HasCustomFields { get; }

        bool DisplayCustomFields { get; }

        bool AllowCustomization { get; set; }

        bool CustomFieldDefinitionChangeInProgress { get; }

        event EventHandler CustomFieldDataChanged;

        event EventHandler<CustomFieldsDefinitionChangedEventArgs> CustomFieldsDefinitionChanged;

        Action<object, CustomFieldForeignEntityEditEventArgs> EditCustomFieldLookup
		{
			get;
			set;
		}

		ICustomFieldTableInstance CustomData
		{
			get;
			set;
		}

        ICTTCommand EditCustomFields { get; }
    }
}
