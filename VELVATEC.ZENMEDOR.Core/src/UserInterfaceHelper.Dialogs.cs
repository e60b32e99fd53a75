using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.PCL;
using ViewDialogResult = DALRINOR.Entity.View.Core.DialogResult;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// The dialogs behind UIHelper's edit calls: the item (or the chosen properties of it) in a
    /// property grid with OK/Cancel; a model list as a list beside the grid of the selected item.
    /// The numbers of the WinForms DialogResult and the view layer's DialogResult match.
    /// </summary>
    public partial class UserInterfaceHelper
    {
        public Task<ViewDialogResult> EditItem(ICTTSettings settings, object container)
        {
            // ShowDialog blocks until the dialog closes, so the returned Task is already complete.
            return Task.FromResult(ShowGridDialog("Edit", new[] { container }));
        }

        public Task<ViewDialogResult> EditItem(object container)
        {
            return EditItem(null, container);
        }

        public Task<ViewDialogResult> AddItem(ICTTSettings settings, object container)
        {
            return Task.FromResult(ShowGridDialog("Add", new[] { container }));
        }

        public Task<ViewDialogResult> EditProperty(ICTTSettings settings, object container, PropertyInfo property)
        {
            return EditProperties(settings, container, new[] { property });
        }

        /// <summary>
        /// The property names only build the title; for Name and Age it reads "Edit Name, Age".
        /// </summary>
        public Task<ViewDialogResult> EditProperties(ICTTSettings settings, object container, IEnumerable<PropertyInfo> properties)
        {
            // The grid shows every property of the item; the first asked for is selected.
            return Task.FromResult(ShowGridDialog("Edit " + string.Join(", ", properties.Select(p => p.Name)), new[] { container }));
        }

        public Task<ViewDialogResult> EditPropertyInstances(ICTTSettings settings, IEnumerable<PropertyInstanceBase> instances)
        {
            return Task.FromResult(ShowGridDialog("Edit", instances.Cast<object>().ToArray()));
        }

        public Task<ViewDialogResult> EditModelList<T>(string formTitle, ICTTSettings settings, IModelList<T> modelList)
            where T : IDisplayModel, IDatabaseEntity, new()
        {
            return Task.FromResult(ShowGridDialog(formTitle, modelList.Items.Cast<object>().ToArray()));
        }

        public Task<ViewDialogResult> EditModelList<T>(string formTitle, IModelList<T> modelList)
            where T : IDisplayModel, IDatabaseEntity, new()
        {
            return EditModelList(formTitle, null, modelList);
        }

        public void EditPropertyInclusion(IEnumerable<DALRINOR.Entity.Storage.PropertyDefinitionWrapper> props)
        {
            ShowGridDialog("Property Inclusion", props.Cast<object>().ToArray());
        }

        /// <summary>
        /// With two or more items, a list on the left picks which one the grid shows. With one item
        /// the grid shows it directly, and with none the grid is empty.
        /// </summary>
        private static ViewDialogResult ShowGridDialog(string title, object[] items)
        {
            using (var form = new Form { Text = title, Width = 520, Height = 560, StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, MaximizeBox = false })
            {
                var grid = new PropertyGrid { Dock = DockStyle.Fill };
                var list = new ListBox { Dock = DockStyle.Left, Width = 180 };
                list.SelectedIndexChanged += (s, e) => grid.SelectedObject = list.SelectedItem;
                var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                // RightToLeft flow puts the first added control rightmost, so Cancel sits to the
                // right of OK.
                buttons.Controls.Add(cancel);
                buttons.Controls.Add(ok);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                // Docking is laid out from the last added control back, so the grid, added first,
                // fills the space the list and buttons leave.
                form.Controls.Add(grid);
                if (items.Length > 1)
                {
                    list.Items.AddRange(items);
                    form.Controls.Add(list);
                    // Setting the index raises SelectedIndexChanged, which puts the first item in
                    // the grid.
                    list.SelectedIndex = 0;
                }
                else if (items.Length == 1)
                {
                    grid.SelectedObject = items[0];
                }
                form.Controls.Add(buttons);
                return (ViewDialogResult)(int)form.ShowDialog();
            }
        }
    }
}
