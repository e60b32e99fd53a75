using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Windows.Forms;
using DALRINOR.Common.Utils;

namespace VELVATEC.ZENMEDOR
{
    /// <summary>
    /// Settings / Settings...: the program's settings (Properties.Settings, those meant for the user) in a property grid.
    /// OK saves them; Cancel puts back the values they had when the window opened.
    /// </summary>
    internal class SettingsForm : Core.ZENMEDORBaseForm
    {
        #region Private Locals

        private Label _InfoLabel;
        private PropertyGrid _SettingsGrid;
        private Button _OKButton;
        private Button _CancelButton;
        private readonly Dictionary<string, object> _OriginalValues = new Dictionary<string, object>();

        #endregion

        public SettingsForm()
        {
            this.InitializeComponent();
            foreach (SettingsProperty property in Properties.Settings.Default.Properties)
            {
                this._OriginalValues[property.Name] = Properties.Settings.Default[property.Name];
            }
            // The grid edits Settings.Default in place, so a change is live at once and Cancel has
            // to undo it.
            this._SettingsGrid.SelectedObject = Properties.Settings.Default;
        }

        private void InitializeComponent()
        {
            this._InfoLabel = new Label();
            this._SettingsGrid = new PropertyGrid();
            this._OKButton = new Button();
            this._CancelButton = new Button();
            this.SuspendLayout();
            // 
            // _InfoLabel
            // 
            this._InfoLabel.Location = new Point(12, 9);
            this._InfoLabel.Size = new Size(400, 30);
            this._InfoLabel.Text = "Changes to the database connection and the theme take effect when ZENMEDOR restarts.";
            // 
            // _SettingsGrid
            // 
            this._SettingsGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this._SettingsGrid.Location = new Point(12, 42);
            this._SettingsGrid.Size = new Size(400, 340);
            this._SettingsGrid.ToolbarVisible = false;
            this._SettingsGrid.PropertySort = PropertySort.Alphabetical;
            this._SettingsGrid.Name = "_SettingsGrid";
            // 
            // _OKButton
            // 
            this._OKButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this._OKButton.Location = new Point(256, 390);
            this._OKButton.Size = new Size(75, 23);
            this._OKButton.Text = "OK";
            this._OKButton.Click += new EventHandler(this._OKButton_Click);
            // 
            // _CancelButton
            // 
            this._CancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this._CancelButton.DialogResult = DialogResult.Cancel;
            this._CancelButton.Location = new Point(337, 390);
            this._CancelButton.Size = new Size(75, 23);
            this._CancelButton.Text = "Cancel";
            // 
            // SettingsForm
            // 
            this.AcceptButton = this._OKButton;
            this.CancelButton = this._CancelButton;
            this.ClientSize = new Size(424, 425);
            this.Controls.Add(this._InfoLabel);
            this.Controls.Add(this._SettingsGrid);
            this.Controls.Add(this._OKButton);
            this.Controls.Add(this._CancelButton);
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Icon = Properties.Resources.tools_icon;
            this.Name = "SettingsForm";
            this.Text = "Settings";
            this.FormClosed += new FormClosedEventHandler(this.SettingsForm_FormClosed);
            this.ResumeLayout(false);
        }

        private void _OKButton_Click(object sender, EventArgs e)
        {
            try
            {
                Properties.Settings.Default.Save();
                // DialogResult is set only after Save succeeds. A failed save leaves the window
                // open, and if it is then closed the values are put back.
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception exc)
            {
                exc.DisplayException(this);
            }
        }

        private void SettingsForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                // On OK the values were already saved, so nothing is put back.
                if (this.DialogResult == DialogResult.OK) { return; }
                // Cancelled: only what was changed here goes back.
                foreach (var original in this._OriginalValues)
                {
                    // object.Equals handles a null on either side.
                    if (!object.Equals(Properties.Settings.Default[original.Key], original.Value))
                    {
                        Properties.Settings.Default[original.Key] = original.Value;
                    }
                }
            }
            catch (Exception exc)
            {
                exc.DisplayException(this);
            }
        }
    }
}
