/*
 * Shows a modal dialog that adds or edits one EstimateCategory, binding its ID, Description1 and
 * Section to the controls so edits reach the object as the user types. On load the form picks add
 * or edit mode by whether the category's Description is empty. The OK handler runs
 * ValidateCategory and closes with DialogResult.OK only when it passes, so a failed check leaves
 * the dialog open. Validation rejects a non-positive ID, an empty Description, and an ID or
 * case-insensitive description already used by another entry in the supplied list; in edit mode
 * the values captured at construction stay allowed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;

using DALRINOR.Common.Utils;
using DALRINOR.Common.PCL.BindingLists;
using DALRINOR.Common.Extensions.PCL;

namespace VELVATEC.ZENMEDOR.Core
{
    public class CategoryEditForm : ZENMEDORBaseForm
    {
        #region --> Data

        /// <summary>
        /// The object under edit; the bindings write into it directly, so ValidateCategory reads
        /// its properties rather than the controls.
        /// </summary>
        private EstimateCategory _Category;
        /// <summary>
        /// Set only in Form_Load; false means edit mode, where the original ID and description are
        /// exempt from the duplicate checks.
        /// </summary>
        private bool _IsNew;
        private IList<EstimateCategory> _ExistingCategories;
        /// <summary>
        /// Captured in the constructor before any binding exists, so these hold the pre-edit values
        /// used by the edit-mode duplicate exemption.
        /// </summary>
        private int _OriginalCategoryID;
        private string _OriginalCategoryDescription;

        #endregion

        #region --> Constructor

        public CategoryEditForm(EstimateCategory category, IList<EstimateCategory> existingCategories)
        {
            if (category == null) { throw new ArgumentNullException("category", "Parameter 'category' can not be null."); }

            InitializeComponent();

            _Category = category;
            _ExistingCategories = existingCategories;
            _OriginalCategoryID = category.ID;
            _OriginalCategoryDescription = category.Description1;
        }

        #endregion

        #region --> UI Event Handlers

        /// <summary>
        /// Closes without validating; the designer also makes this button the form's CancelButton,
        /// so Escape takes the same path.
        /// </summary>
        private void _CancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void Form_Load(object sender, EventArgs e)
        {
            try
            {
                // An empty Description marks a new category; anything else is treated as an edit.
                if (_Category.Description.IsNullOrEmpty())
                {
                    this.Text = "Add New Category";
                    _IsNew = true;
                }
                else
                { this.Text = "Edit Existing Category"; }

                // OnPropertyChanged pushes each keystroke into _Category, which lets validation
                // read the object directly. The KeyPress filter and MaxLength 4 limit typed IDs to
                // at most four digits.
                _IDTextBox.DataBindings.Add("Text", _Category, "ID", false, DataSourceUpdateMode.OnPropertyChanged);
                _DescriptionTextBox.DataBindings.Add("Text", _Category, "Description1", false, DataSourceUpdateMode.OnPropertyChanged);

                // Pairs each CategorySection value with its description, showing Key and binding
                // Value. The data source is assigned before SelectedValue is bound so the
                // category's current Section can select an item.
                BindingList<KeyValuePair<string, CategorySection>> sectionBindingList = BindingListHelper.GenerateEnumerationDescriptionBindingList<CategorySection>();
                _SectionComboBox.DisplayMember = "Key";
                _SectionComboBox.ValueMember = "Value";
                _SectionComboBox.DataSource = sectionBindingList;
                _SectionComboBox.DataBindings.Add("SelectedValue", _Category, "Section", false, DataSourceUpdateMode.OnPropertyChanged);
            }
            catch (Exception exc)
            { CommonUtils.DisplayException(exc, this); }
        }

        private void _IDTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {

            try
            {
                // Keep the key presses to just digits and control keys.
                if (char.IsControl(e.KeyChar) == false && char.IsDigit(e.KeyChar) == false)
                { e.Handled = true; }
            }
            catch (Exception ex)
            { CommonUtils.DisplayException(ex, this); }

        }

        private void _OKButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The OK button has no DialogResult of its own, so the dialog stays open when
                // validation fails. As AcceptButton, Enter also comes here.
                if (ValidateCategory() == false) { return; }

                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception exc)
            { CommonUtils.DisplayException(exc, this); }
        }

        #endregion

        #region --> Private Functions

        private bool ValidateCategory()
        {
            // Checks run in order and stop at the first failure, focusing the control that needs
            // changing.
            if (_Category.ID <= 0)
            {
                _IDTextBox.Focus();
                // Formatted balloon tooltip anchored at the text box location for 2000 ms.
                C1SuperTooltip.Show("<table><tr>" +
                                    "  <td><parm img='warningicon16' /></td>" +
                                    "  <td><b><parm>ID is Required</parm></b></td>" +
                                    "</tr></table>" +
                                    "<parm line='yes' />" +
                                    "<div style='margin:1 12'><parm>" +
                                    "  ID is required and must be > 0." +
                                    "</parm></div>" +
                                    "<parm line='yes' />" +
                                    "<table><tr>" +
                                    "  <td><parm img='information_16px' /></td>" +
                                    "  <td><b><parm></parm></b></td>" +
                                    "</tr></table>", this, _IDTextBox.Location, 2000);
                return false;
            }

            if (_Category.Description.IsNullOrEmpty())
            {
                _DescriptionTextBox.Focus();
                C1SuperTooltip.Show("<table><tr>" +
                                    "  <td><parm img='warningicon16' /></td>" +
                                    "  <td><b><parm>Description is required</parm></b></td>" +
                                    "</tr></table>" +
                                    "<parm line='yes' />" +
                                    "<div style='margin:1 12'><parm>" +
                                    "  Description cannot be empty." +
                                    "</parm></div>" +
                                    "<parm line='yes' />" +
                                    "<table><tr>" +
                                    "  <td><parm img='information_16px' /></td>" +
                                    "  <td><b><parm></parm></b></td>" +
                                    "</tr></table>", this, _DescriptionTextBox.Location, 2000);
                return false;
            }

            // Validate ID.
            List<int> existingIDs = _ExistingCategories.Where(c => !ReferenceEquals(c, _Category)).Select(c => c.ID).ToList();
            // Other categories are filtered out by reference, so the edited object never collides
            // with itself. Example: the others hold IDs 3 and 7; a new category with 7 fails,
            // while an edited one whose original ID was 7 may keep 7 but cannot move to 3.
            if ((_IsNew && existingIDs.Contains(_Category.ID))
                || (!_IsNew && existingIDs.Contains(_Category.ID) && _Category.ID != _OriginalCategoryID))
            {
                MessageBox.Show(this, "The ID you have entered is being used for another category.  Please change the ID.", "ID is Duplicate", 
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                _IDTextBox.Focus();
                return false;
            }

            // Validate Description.
            List<string> existingDescriptions = _ExistingCategories.Where(c => !ReferenceEquals(c, _Category)).Select(c => c.Description1.ToLower()).ToList();
            // Same rule for descriptions, compared lower-cased: if another category is named
            // "Labor", entering "labor" fails unless the edited category's original description
            // already matched it ignoring case.
            if ((_IsNew && existingDescriptions.Contains(_Category.Description1.ToLower()))
                || (!_IsNew && existingDescriptions.Contains(_Category.Description1.ToLower())
                    && !_Category.Description1.EqualsIgnoreCase(_OriginalCategoryDescription)))
            {
                MessageBox.Show(this, "The Description you have entered is being used for another category.  Please change the Description.", 
                    "Description is Duplicate", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                _DescriptionTextBox.Focus();
                return false;
            }

            return true;
        }
        #endregion

        #region --> Designer

        private IContainer components;
        private TableLayoutPanel _TableLayoutPanel;
        private Button _OKButton;
        private Button _CancelButton;
        private Label _LabelID;
        private TextBox _IDTextBox;
        private Label _LabelDescription;
        private TextBox _DescriptionTextBox;
        private Panel _DividerPanel;
        private C1.Win.C1SuperTooltip.C1SuperTooltip C1SuperTooltip;
        private Label _LabelSection;
        private ComboBox _SectionComboBox;

        /// <summary>
        /// Disposes the designer container, which owns the tooltip created with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            { components.Dispose(); }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out an 8-row, 2-column table: ID, description, section, a divider, then OK and
        /// Cancel on the last row.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this._TableLayoutPanel = new TableLayoutPanel();
            this._LabelID = new Label();
            this._IDTextBox = new TextBox();
            this._LabelDescription = new Label();
            this._DescriptionTextBox = new TextBox();
            this._DividerPanel = new Panel();
            this._CancelButton = new Button();
            this._OKButton = new Button();
            this.C1SuperTooltip = new C1.Win.C1SuperTooltip.C1SuperTooltip(this.components);
            this._LabelSection = new Label();
            this._SectionComboBox = new ComboBox();
            this._TableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _TableLayoutPanel
            // 
            this._TableLayoutPanel.AutoSize = true;
            this._TableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this._TableLayoutPanel.ColumnCount = 2;
            this._TableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this._TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this._TableLayoutPanel.Controls.Add(this._LabelID, 0, 0);
            this._TableLayoutPanel.Controls.Add(this._IDTextBox, 0, 1);
            this._TableLayoutPanel.Controls.Add(this._LabelDescription, 0, 2);
            this._TableLayoutPanel.Controls.Add(this._DescriptionTextBox, 0, 3);
            this._TableLayoutPanel.Controls.Add(this._DividerPanel, 0, 6);
            this._TableLayoutPanel.Controls.Add(this._CancelButton, 1, 7);
            this._TableLayoutPanel.Controls.Add(this._OKButton, 0, 7);
            this._TableLayoutPanel.Controls.Add(this._LabelSection, 0, 4);
            this._TableLayoutPanel.Controls.Add(this._SectionComboBox, 0, 5);
            this._TableLayoutPanel.Dock = DockStyle.Fill;
            this._TableLayoutPanel.Location = new Point(0, 0);
            this._TableLayoutPanel.Name = "_TableLayoutPanel";
            this._TableLayoutPanel.RowCount = 8;
            this._TableLayoutPanel.RowStyles.Add(new RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new RowStyle());
            this._TableLayoutPanel.Size = new Size(411, 262);
            this._TableLayoutPanel.TabIndex = 0;
            // 
            // _LabelID
            // 
            this._LabelID.AutoSize = true;
            this._LabelID.Location = new Point(3, 0);
            this._LabelID.Name = "_LabelID";
            this._LabelID.Size = new Size(21, 13);
            this._LabelID.TabIndex = 0;
            this._LabelID.Text = "ID:";
            // 
            // _IDTextBox
            // 
            this._IDTextBox.Location = new Point(3, 16);
            this._IDTextBox.MaxLength = 4;
            this._IDTextBox.Name = "_IDTextBox";
            this._IDTextBox.Size = new Size(58, 20);
            this._IDTextBox.TabIndex = 1;
            this._IDTextBox.KeyPress += new KeyPressEventHandler(this._IDTextBox_KeyPress);
            // 
            // _LabelDescription
            // 
            this._LabelDescription.AutoSize = true;
            this._LabelDescription.Location = new Point(3, 42);
            this._LabelDescription.Margin = new Padding(3, 3, 3, 0);
            this._LabelDescription.Name = "_LabelDescription";
            this._LabelDescription.Size = new Size(63, 13);
            this._LabelDescription.TabIndex = 2;
            this._LabelDescription.Text = "Description:";
            // 
            // _DescriptionTextBox
            // 
            this._DescriptionTextBox.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this._TableLayoutPanel.SetColumnSpan(this._DescriptionTextBox, 2);
            this._DescriptionTextBox.Location = new Point(3, 58);
            this._DescriptionTextBox.MaxLength = 60;
            this._DescriptionTextBox.Name = "_DescriptionTextBox";
            this._DescriptionTextBox.Size = new Size(405, 20);
            this._DescriptionTextBox.TabIndex = 3;
            // 
            // _DividerPanel
            // 
            this._DividerPanel.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this._DividerPanel.BorderStyle = BorderStyle.Fixed3D;
            this._TableLayoutPanel.SetColumnSpan(this._DividerPanel, 2);
            this._DividerPanel.Location = new Point(3, 127);
            this._DividerPanel.Name = "_DividerPanel";
            this._DividerPanel.Size = new Size(405, 4);
            this._DividerPanel.TabIndex = 4;
            // 
            // _CancelButton
            // 
            this._CancelButton.Anchor = AnchorStyles.Right;
            this._CancelButton.AutoSize = true;
            this._CancelButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this._CancelButton.DialogResult = DialogResult.Cancel;
            this._CancelButton.Image = Properties.Resources.cancel;
            this._CancelButton.Location = new Point(336, 183);
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.Padding = new Padding(3);
            this._CancelButton.Size = new Size(72, 29);
            this._CancelButton.TabIndex = 5;
            this._CancelButton.Text = "&Cancel";
            this._CancelButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            this._CancelButton.UseVisualStyleBackColor = true;
            this._CancelButton.Click += new EventHandler(this._CancelButton_Click);
            // 
            // _OKButton
            // 
            this._OKButton.Anchor = AnchorStyles.Right;
            this._OKButton.AutoSize = true;
            this._OKButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this._OKButton.Image = Properties.Resources.accept;
            this._OKButton.Location = new Point(276, 183);
            this._OKButton.Name = "_OKButton";
            this._OKButton.Padding = new Padding(3);
            this._OKButton.Size = new Size(54, 29);
            this._OKButton.TabIndex = 6;
            this._OKButton.Text = "&OK";
            this._OKButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            this._OKButton.UseVisualStyleBackColor = true;
            this._OKButton.Click += new EventHandler(this._OKButton_Click);
            // 
            // C1SuperTooltip
            // 
            this.C1SuperTooltip.Font = new Font("Tahoma", 8F);
            this.C1SuperTooltip.IsBalloon = true;
            // 
            // _LabelSection
            // 
            this._LabelSection.AutoSize = true;
            this._LabelSection.Location = new Point(3, 84);
            this._LabelSection.Margin = new Padding(3, 3, 3, 0);
            this._LabelSection.Name = "_LabelSection";
            this._LabelSection.Size = new Size(46, 13);
            this._LabelSection.TabIndex = 7;
            this._LabelSection.Text = "Section:";
            // 
            // _SectionComboBox
            // 
            this._SectionComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this._SectionComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this._SectionComboBox.FormattingEnabled = true;
            this._SectionComboBox.Location = new Point(3, 100);
            this._SectionComboBox.Name = "_SectionComboBox";
            this._SectionComboBox.Size = new Size(327, 21);
            this._SectionComboBox.TabIndex = 8;
            // 
            // CategoryEditForm
            // 
            this.AcceptButton = this._OKButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.CancelButton = this._CancelButton;
            this.ClientSize = new Size(411, 262);
            this.Controls.Add(this._TableLayoutPanel);
            this.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = Properties.Resources.category_icon;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CategoryEditForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Add/Edit Category";
            this.Load += new EventHandler(this.Form_Load);
            this._TableLayoutPanel.ResumeLayout(false);
            this._TableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
