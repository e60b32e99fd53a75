/*
 * Collects a name and an optional description for the Filter passed in and saves it, either over
 * an existing saved filter or as a new one. Form_Load fills the name drop-down from dbo.BL_Filter
 * and pre-fills both fields from the Filter. Save and Save As both run ValidateEntryAndSave, which
 * picks the target ID, confirms any overwrite and calls Filter.Save.
 */
namespace VELVATEC.ZENMEDOR.Core.BidLetting
{
    using DALRINOR.Common.DB.PCL;
    using DALRINOR.Common.Extensions.PCL;
    using DALRINOR.Common.Utils;
    using System;
    using System.Data;
    using System.Windows.Forms;

    internal partial class FilterSaveForm : ZENMEDORBaseForm
    {
        private Filter _FilterBuilder;

        public FilterSaveForm(Filter filterBuilder)
        {
            this.InitializeComponent();
            this._FilterBuilder = filterBuilder;
        }

        private void Form_Load(object sender, EventArgs e)
        {
            try
            {
                this._NameComboBox.DisplayMember = "Name";
                this._NameComboBox.DataSource = DALUtils.Inline.GetDataTable(CoreDBUtils.DBConnectionProvider, "SELECT ID, Name, Description FROM dbo.BL_Filter ORDER BY Name", null);
                this._NameComboBox.Text = this._FilterBuilder.Name;
                this._DescriptionTextBox.Text = this._FilterBuilder.Description;
                // Save As is offered only for a filter that already has an ID above 0.
                this._SaveAsButton.Visible = this._FilterBuilder.ID > 0;
            }
            catch (Exception exception)
            {
                CommonUtils.DisplayException(exception, this);
                // The load error is shown and Save is disabled.
                this._SaveButton.Enabled = false;
            }
        }

        private void _SaveButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Both buttons share this handler; the sender tells them apart.
                bool saveAs = sender == this._SaveAsButton;
                if (this.ValidateEntryAndSave(saveAs))
                {
                    base.DialogResult = DialogResult.OK;
                    base.Close();
                }
            }
            catch (Exception exception)
            {
                CommonUtils.DisplayException(exception, this);
            }
        }

        /// <summary>
        /// Returns false to keep the dialog open whenever a check fails or the user answers No.
        /// </summary>
        private bool ValidateEntryAndSave(bool saveAs)
        {
            short id;
            string name = this._NameComboBox.Text.Trim();
            if (name.IsNullOrEmpty())
            {
                MessageBox.Show(this, "Filter Name is required", "Save Filter", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                this._NameComboBox.Focus();
                return false;
            }
            string description = this._DescriptionTextBox.Text.Trim();
            // Choosing the target ID: a row picked from the drop-down overwrites that filter.
            // Otherwise Save reuses the Filter's own ID and Save As uses 0. For example, with
            // Filter ID 7 and typed text, Save gives id 7 and the overwrite prompt, while Save As
            // gives id 0 and no prompt.
            DataRowView selectedItem = this._NameComboBox.SelectedItem as DataRowView;
            if (selectedItem != null)
            {
                id = (short) selectedItem["ID"];
                saveAs = id == this._FilterBuilder.ID;
            }
            else if (!saveAs)
            {
                id = this._FilterBuilder.ID;
            }
            else
            {
                id = 0;
            }
            if ((id != 0) && (MessageBox.Show(this, "Overwrite existing Filter?", "Save Filter", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No))
            {
                return false;
            }
            // A positive result is taken as the ID of another filter that clashes with this name;
            // if the user agrees, that filter becomes the save target instead.
            short duplicateID = this._FilterBuilder.IsDuplicate(name, id);
            if (duplicateID > 0)
            {
                if (MessageBox.Show(this, "Duplicate Filter exists with this name/layer." + Environment.NewLine + "Do you want to overwrite?", "Save Filter", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    this._NameComboBox.Focus();
                    return false;
                }
                id = duplicateID;
            }
            // Reached only after every prompt was accepted; id is still 0 only on the Save As path
            // when nothing was picked and no duplicate was found.
            this._FilterBuilder.Save(name, description, id);
            return true;
        }
    }
}
