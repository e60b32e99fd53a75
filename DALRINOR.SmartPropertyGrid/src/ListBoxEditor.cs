/*
 * Shows a borderless list box as a drop-down value editor in a property grid and returns the item
 * the user picks. EditValue gets the editor service and blocks in DropDownControl until the
 * drop-down closes. The list box's selection handler closes the drop-down and flags that an item
 * was chosen. Derived editors fill the list and can set the suppress flag to change the selection
 * in code without closing the drop-down.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using DALRINOR.Common.DB.PCL;
using VisualHint.SmartPropertyGrid;

namespace DALRINOR.SmartPropertyGrid
{
    public class ListBoxEditor : System.Drawing.Design.UITypeEditor
    {
        private ListBox _ListBoxControl;
        private IWindowsFormsEditorService _Service;
        /// <summary>
        /// When true, selection changes made in code neither close the drop-down nor count as a
        /// choice.
        /// </summary>
        private bool _IgnoredSelectedIndexChanged;
        /// <summary>
        /// EditValue resets this before each drop-down so that a selection from an earlier edit is
        /// not returned.
        /// </summary>
        private bool _ItemChosen;

        public ListBoxEditor()
        {
            _ListBoxControl = new ListBox();
            _ListBoxControl.BorderStyle = BorderStyle.None;
            _ListBoxControl.SelectedIndexChanged += new EventHandler(OnSelectedIndexChanged);
        }

        protected bool IgnoredSelectedIndexChanged { get => _IgnoredSelectedIndexChanged; set => _IgnoredSelectedIndexChanged = value; }
        protected ListBox ListBoxControl { get => _ListBoxControl; set => _ListBoxControl = value; }
        protected IWindowsFormsEditorService Service { get => _Service; set => _Service = value; }
        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            if (_IgnoredSelectedIndexChanged)
            {
                return;
            }

            if (_Service != null)
            {
                _ItemChosen = true;
                _Service.CloseDropDown();
                // With the service cleared, later selection events do nothing until EditValue runs
                // again.
                _Service = null;
            }
        }

        public override System.Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, System.Object value)
        {
            _Service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

            if (_Service == null)
            {
                return value;
            }

            _ItemChosen = false;
            _Service.DropDownControl(_ListBoxControl);

            // If the drop-down closed without a selection event, for example by clicking away, the
            // original value is kept.
            if (_ItemChosen && _ListBoxControl.SelectedItem != null)
            {
                return _ListBoxControl.SelectedItem;
            }

            return value;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context != null && context.Instance != null)
            {
                if (context.PropertyDescriptor.IsReadOnly)
                {
                    return UITypeEditorEditStyle.None;
                }

                return UITypeEditorEditStyle.DropDown;
            }

            return base.GetEditStyle(context);
        }
    }
}
