/*
 * Extends the list-box drop-down editor so that it picks among lookup values read from the edited
 * object's own property and writes the choice back to that property. The first GetEditStyle call
 * reads the property's IEnhancedLookupValue through reflection and loads its Values into the list.
 * After that, EditValue reloads the list only when ItemsUpdated is set. Once the drop-down closes,
 * the selection is validated, the grid is notified of the result, and on success the property is
 * set directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using DALRINOR.Common.DB.PCL;
using VisualHint.SmartPropertyGrid;

namespace DALRINOR.SmartPropertyGrid
{
    public class LookupListBoxEditor : ListBoxEditor
    {
        private bool _ItemsUpdated = false;
        private LookupListBoxEditor _Me;
        private bool _IsInitialized = false;
        private IEnumerable<ILookupValue> _Lookup;

        /// <summary>
        /// Callers set this so that the next EditValue reloads the list; SetupListBoxItems clears
        /// it.
        /// </summary>
        public bool ItemsUpdated
        {
            get => _ItemsUpdated;
            set
            {
                if (_ItemsUpdated != value)
                {
                    _ItemsUpdated = value;
                }
            }
        }

        public LookupListBoxEditor() : base()
        {
            _Me = this;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // The list is loaded here once per editor instance, so later lookup changes reach it
            // only through ItemsUpdated.
            if (!_IsInitialized)
            {
                SetupListBoxItems(context);
                _IsInitialized = true;
            }

            return base.GetEditStyle(context);
        }

        private void SetupListBoxItems(ITypeDescriptorContext context)
        {
            // This cast requires the grid's own context type, and the property's value must
            // implement IEnhancedLookupValue.
            PropertyTypeDescriptorContext context2 = (PropertyTypeDescriptorContext)context;
            object instance = context2.Instance;

            PropertyInfo listsInfo = instance.GetType().GetProperty(context2.PropertyDescriptor.Name);
            IEnhancedLookupValue plv = (IEnhancedLookupValue)listsInfo.GetValue(instance);
            _Lookup = plv.Values;

            if (instance is Control controlInstance)
            {
                ListBoxControl.Font = controlInstance.Font;
            }
            int numListElements = _Lookup.Count();
            // The height fits at most ten rows: 25 values give 10 font heights, and 3 values give
            // 3.
            int visibleListBoxElements = Math.Min(10, numListElements);
            ListBoxControl.Size = new System.Drawing.Size(0, ListBoxControl.Font.Height * visibleListBoxElements);

            ListBoxControl.Items.Clear();
            ListBoxControl.Items.AddRange(_Lookup.ToArray());

            // Each value is shown by its Description, and its ID serves as the value.
            ListBoxControl.DisplayMember = "Description";
            ListBoxControl.ValueMember = "ID";

            _ItemsUpdated = false;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            Service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

            if (Service == null)
            {
                return value;
            }

            if (value != null)
            {
                if (ItemsUpdated)
                {
                    SetupListBoxItems(context);
                }

                // Suppressing the base handler keeps this selection made in code from closing the
                // drop-down before it opens.
                IgnoredSelectedIndexChanged = true;
                ListBoxControl.SelectedItem = value;
                IgnoredSelectedIndexChanged = false;
            }

            Service.DropDownControl(ListBoxControl);

            if (ListBoxControl.SelectedItem != null)
            {
                PropertyTypeDescriptorContext context2 = (PropertyTypeDescriptorContext)context;
                ILookupValue lookup = ListBoxControl.SelectedItem as ILookupValue;
                object instance = context2.Instance;

                PropertyInfo correctInstanceInfo = instance.GetType().GetProperty(context2.PropertyDescriptor.Name);

                PropertyEnumerator pe;
                PropertyValue.ValueValidationResult result = PropertyValue.ValueValidationResult.Ok;
                // Validation runs before the write so the grid is told of a failure; the write
                // below happens only when validation succeeds.
                if (!context2.OwnerPropertyEnumerator.Property.Value.ValidateValue(lookup, out pe))
                {
                    result = PropertyValue.ValueValidationResult.PropertyUpdateFail;
                }

                ValueValidationEventArgs eventArgs = new ValueValidationEventArgs(pe, pe, lookup, result);
                context2.PropertyGrid.NotifyValueValidation(eventArgs);

                // The interface comparison is by reference, so picking the object the property
                // already holds skips the write and returns the original value.
                if (result == PropertyValue.ValueValidationResult.Ok && lookup != null && (ILookupValue)correctInstanceInfo.GetValue(instance) != lookup)
                {
                    correctInstanceInfo.SetValue(instance, lookup);
                    return lookup;
                }
            }

            return value;
        }
    }
}
