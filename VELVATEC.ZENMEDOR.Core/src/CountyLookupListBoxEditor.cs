/*
 * Drop-down list editor that lets a property grid pick a CountyLookupValue from the shared county
 * lookup. The constructor fills the list box once. EditValue preselects the current value, shows
 * the list through the editor service, and returns either the picked item or the original value. A
 * static ItemsUpdated flag, shared by all instances, makes the next fill refresh the lookup from
 * its source first.
 */
using System.Windows.Forms;
using System.Windows.Forms.Design;

using DALRINOR.SmartPropertyGrid;
using DALRINOR.WinForms.Controls;

using System.Linq;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// ListBoxEditor for selecting a CountyLookupValue.
    /// </summary>
    public class CountyLookupListBoxEditor : ListBoxEditor
    {
        #region Private properties

        /// <summary>
        /// Static, so one flag covers every editor instance; SetupListBoxItems clears it after
        /// refreshing.
        /// </summary>
        private static bool _ItemsUpdated = false;
        
        #endregion

        #region Public static properties

        public static bool ItemsUpdated
        {
            get { return _ItemsUpdated; }
            set
            {
                if (_ItemsUpdated != value)
                {
                    _ItemsUpdated = value;
                }
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CountyLookupListBoxEditor"/> class.
        /// </summary>
        public CountyLookupListBoxEditor() : base()
        {
            SetupListBoxItems();
        }

        #endregion

        #region Private methods

        private void SetupListBoxItems()
        {
            // The list shows at most ten rows. With a 13-pixel font and 25 counties the height is
            // 130; with 4 counties it is 52.
            int itemCount = System.Math.Min(10, Lookups.CountyLookup.Count);

            ListBoxControl.SetFontForAllControls();
            ListBoxControl.Size = new System.Drawing.Size(0, ListBoxControl.Font.Height * itemCount);

            ListBoxControl.Items.Clear();
            if (_ItemsUpdated)
            {
                Lookups.CountyLookup.Refresh();
            }
            ListBoxControl.Items.AddRange(Lookups.CountyLookup.ToArray());
            ListBoxControl.DisplayMember = "Description";
            ListBoxControl.ValueMember = "ID";

            _ItemsUpdated = false;
        }

        #endregion

        #region Overridden methods

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            // uses the IWindowsFormsEditorService to display a 
            // drop-down UI in the Properties window
            Service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            
            if (Service == null)
            {
                return value;
            }

            if (value != null)
            {
                if (ItemsUpdated)
                {
                    SetupListBoxItems();
                }
                // The flag is raised only around this programmatic selection, so it can be told
                // apart from the user's own choice.
                IgnoredSelectedIndexChanged = true;
                // Items were added in lookup order, so the lookup index is also the list index. A
                // value not found gives -1, which leaves nothing selected.
                ListBoxControl.SelectedIndex = Lookups.CountyLookup.IndexOf((CountyLookupValue)value);
                IgnoredSelectedIndexChanged = false;
            }

            // Blocks until the drop-down closes.
            Service.DropDownControl(ListBoxControl);

            // Closing the list with nothing selected, or with an item of another type, returns the
            // value passed in unchanged.
            if (ListBoxControl.SelectedItem != null)
            {
                CountyLookupValue lookupValue = ListBoxControl.SelectedItem as CountyLookupValue;
                if (lookupValue != null)
                {
                    return lookupValue;
                }
            }

            return value;
        }

        #endregion
    }
}
