using C1.Win.C1SuperTooltip;
using System.ComponentModel;
using System.Windows.Forms;

namespace VELVATEC.ZENMEDOR.Core.BidLetting
{
    internal partial class FilterSaveForm
    {
        private IContainer components;

        private TableLayoutPanel _TableLayoutPanel;

        private Label _LabelName;

        private Label _LabelDescription;

        private ComboBox _NameComboBox;

        private TextBox _DescriptionTextBox;

        private Panel _DividerPanel;

        private Button _SaveButton;

        private Button _CancelButton;

        private C1SuperTooltip _SuperTooltip;

        private Button _SaveAsButton;

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._LabelName = new System.Windows.Forms.Label();
            this._NameComboBox = new System.Windows.Forms.ComboBox();
            this._LabelDescription = new System.Windows.Forms.Label();
            this._DescriptionTextBox = new System.Windows.Forms.TextBox();
            this._DividerPanel = new System.Windows.Forms.Panel();
            this._SaveAsButton = new System.Windows.Forms.Button();
            this._SaveButton = new System.Windows.Forms.Button();
            this._CancelButton = new System.Windows.Forms.Button();
            this._SuperTooltip = new C1.Win.C1SuperTooltip.C1SuperTooltip(this.components);
            this._TableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _TableLayoutPanel
            // 
            this._TableLayoutPanel.AutoSize = true;
            this._TableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._TableLayoutPanel.ColumnCount = 3;
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanel.Controls.Add(this._LabelName, 0, 0);
            this._TableLayoutPanel.Controls.Add(this._NameComboBox, 0, 1);
            this._TableLayoutPanel.Controls.Add(this._LabelDescription, 0, 2);
            this._TableLayoutPanel.Controls.Add(this._DescriptionTextBox, 0, 3);
            this._TableLayoutPanel.Controls.Add(this._DividerPanel, 0, 4);
            this._TableLayoutPanel.Controls.Add(this._SaveAsButton, 0, 5);
            this._TableLayoutPanel.Controls.Add(this._SaveButton, 1, 5);
            this._TableLayoutPanel.Controls.Add(this._CancelButton, 2, 5);
            this._TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this._TableLayoutPanel.Name = "_TableLayoutPanel";
            this._TableLayoutPanel.RowCount = 6;
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.Size = new System.Drawing.Size(527, 471);
            this._TableLayoutPanel.TabIndex = 0;
            // 
            // _LabelName
            // 
            this._LabelName.AutoSize = true;
            this._LabelName.Location = new System.Drawing.Point(3, 0);
            this._LabelName.Name = "_LabelName";
            this._LabelName.Size = new System.Drawing.Size(38, 13);
            this._LabelName.TabIndex = 0;
            this._LabelName.Text = "Name:";
            // 
            // _NameComboBox
            // 
            this._NameComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right))));
            this._TableLayoutPanel.SetColumnSpan(this._NameComboBox, 3);
            this._NameComboBox.FormattingEnabled = true;
            this._NameComboBox.Location = new System.Drawing.Point(3, 16);
            this._NameComboBox.MaxLength = 50;
            this._NameComboBox.Name = "_NameComboBox";
            this._NameComboBox.Size = new System.Drawing.Size(521, 21);
            this._NameComboBox.TabIndex = 1;
            this._SuperTooltip.SetToolTip(this._NameComboBox, "The name for this Filter. Hit the drop-down to<br>\r\noverwrite an existing saved F" +
        "ilter.");
            // 
            // _LabelDescription
            // 
            this._LabelDescription.AutoSize = true;
            this._LabelDescription.Location = new System.Drawing.Point(3, 40);
            this._LabelDescription.Name = "_LabelDescription";
            this._LabelDescription.Size = new System.Drawing.Size(109, 13);
            this._LabelDescription.TabIndex = 4;
            this._LabelDescription.Text = "Description (optional):";
            // 
            // _DescriptionTextBox
            // 
            this._DescriptionTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right))));
            this._TableLayoutPanel.SetColumnSpan(this._DescriptionTextBox, 3);
            this._DescriptionTextBox.Location = new System.Drawing.Point(3, 56);
            this._DescriptionTextBox.MaxLength = 500;
            this._DescriptionTextBox.Multiline = true;
            this._DescriptionTextBox.Name = "_DescriptionTextBox";
            this._DescriptionTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this._DescriptionTextBox.Size = new System.Drawing.Size(521, 100);
            this._DescriptionTextBox.TabIndex = 5;
            this._SuperTooltip.SetToolTip(this._DescriptionTextBox, "Optional description for this Filter");
            // 
            // _DividerPanel
            // 
            this._DividerPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right))));
            this._DividerPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._TableLayoutPanel.SetColumnSpan(this._DividerPanel, 3);
            this._DividerPanel.Location = new System.Drawing.Point(3, 162);
            this._DividerPanel.Name = "_DividerPanel";
            this._DividerPanel.Size = new System.Drawing.Size(521, 4);
            this._DividerPanel.TabIndex = 7;
            // 
            // _SaveAsButton
            // 
            this._SaveAsButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this._SaveAsButton.AutoSize = true;
            this._SaveAsButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._SaveAsButton.Image = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.disk_multiple;
            this._SaveAsButton.Location = new System.Drawing.Point(303, 306);
            this._SaveAsButton.Name = "_SaveAsButton";
            this._SaveAsButton.Padding = new System.Windows.Forms.Padding(2);
            this._SaveAsButton.Size = new System.Drawing.Size(77, 27);
            this._SaveAsButton.TabIndex = 8;
            this._SaveAsButton.Text = "Save As";
            this._SaveAsButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._SuperTooltip.SetToolTip(this._SaveAsButton, "Saves changes to this filter<br>\r\nas a new filter.");
            this._SaveAsButton.UseVisualStyleBackColor = true;
            this._SaveAsButton.Click += new System.EventHandler(this._SaveButton_Click);
            // 
            // _SaveButton
            // 
            this._SaveButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this._SaveButton.AutoSize = true;
            this._SaveButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._SaveButton.Image = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.disk;
            this._SaveButton.Location = new System.Drawing.Point(386, 306);
            this._SaveButton.Name = "_SaveButton";
            this._SaveButton.Padding = new System.Windows.Forms.Padding(2);
            this._SaveButton.Size = new System.Drawing.Size(62, 27);
            this._SaveButton.TabIndex = 9;
            this._SaveButton.Text = "Save";
            this._SaveButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._SuperTooltip.SetToolTip(this._SaveButton, "Save this Filter to the database.");
            this._SaveButton.UseVisualStyleBackColor = true;
            this._SaveButton.Click += new System.EventHandler(this._SaveButton_Click);
            // 
            // _CancelButton
            // 
            this._CancelButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._CancelButton.AutoSize = true;
            this._CancelButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._CancelButton.Image = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.cancel;
            this._CancelButton.Location = new System.Drawing.Point(454, 306);
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.Padding = new System.Windows.Forms.Padding(2);
            this._CancelButton.Size = new System.Drawing.Size(70, 27);
            this._CancelButton.TabIndex = 10;
            this._CancelButton.Text = "Cancel";
            this._CancelButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._CancelButton.UseVisualStyleBackColor = true;
            // 
            // _SuperTooltip
            // 
            this._SuperTooltip.Font = new System.Drawing.Font("Tahoma", 8F);
            // 
            // FilterSaveForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CancelButton = this._CancelButton;
            this.ClientSize = new System.Drawing.Size(527, 471);
            this.Controls.Add(this._TableLayoutPanel);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.filter_icon;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FilterSaveForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Save Filter";
            this.Load += new System.EventHandler(this.Form_Load);
            this._TableLayoutPanel.ResumeLayout(false);
            this._TableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
