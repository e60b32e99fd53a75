namespace DALRINOR.Common.WinForms
{
    partial class DataTableForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._ClearLoginButton = new System.Windows.Forms.Button();
            this._OKButton = new System.Windows.Forms.Button();
            this._Grid = new System.Windows.Forms.DataGridView();
            this._PromptLabel = new System.Windows.Forms.Label();
            this._CancelButton = new System.Windows.Forms.Button();
            this._TableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._Grid)).BeginInit();
            this.SuspendLayout();
            // 
            // _TableLayoutPanel
            // 
            this._TableLayoutPanel.ColumnCount = 3;
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanel.Controls.Add(this._ClearLoginButton, 0, 2);
            this._TableLayoutPanel.Controls.Add(this._OKButton, 1, 2);
            this._TableLayoutPanel.Controls.Add(this._Grid, 0, 1);
            this._TableLayoutPanel.Controls.Add(this._PromptLabel, 0, 0);
            this._TableLayoutPanel.Controls.Add(this._CancelButton, 2, 2);
            this._TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this._TableLayoutPanel.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
            this._TableLayoutPanel.Name = "_TableLayoutPanel";
            this._TableLayoutPanel.RowCount = 3;
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.Size = new System.Drawing.Size(583, 409);
            this._TableLayoutPanel.TabIndex = 1;
            // 
            // _ClearLoginButton
            // 
            this._ClearLoginButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._ClearLoginButton.AutoSize = true;
            this._ClearLoginButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._ClearLoginButton.DialogResult = System.Windows.Forms.DialogResult.Ignore;
            this._ClearLoginButton.Image = global::DALRINOR.WinForms.Controls.Properties.Resources.application_form_edit;
            this._ClearLoginButton.Location = new System.Drawing.Point(9, 356);
            this._ClearLoginButton.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
            this._ClearLoginButton.Name = "_ClearLoginButton";
            this._ClearLoginButton.Padding = new System.Windows.Forms.Padding(9, 10, 9, 10);
            this._ClearLoginButton.Size = new System.Drawing.Size(143, 43);
            this._ClearLoginButton.TabIndex = 4;
            this._ClearLoginButton.Text = "Clear User Profile(s)";
            this._ClearLoginButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._ClearLoginButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._ClearLoginButton.UseVisualStyleBackColor = true;
            this._ClearLoginButton.Visible = false;
            this._ClearLoginButton.Click += new System.EventHandler(this._ClearLoginButton_Click);
            // 
            // _OKButton
            // 
            this._OKButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this._OKButton.AutoSize = true;
            this._OKButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._OKButton.Image = global::DALRINOR.WinForms.Controls.Properties.Resources.accept;
            this._OKButton.Location = new System.Drawing.Point(406, 356);
            this._OKButton.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
            this._OKButton.Name = "_OKButton";
            this._OKButton.Padding = new System.Windows.Forms.Padding(9, 10, 9, 10);
            this._OKButton.Size = new System.Drawing.Size(66, 43);
            this._OKButton.TabIndex = 2;
            this._OKButton.Text = "OK";
            this._OKButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._OKButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._OKButton.UseVisualStyleBackColor = true;
            this._OKButton.Click += new System.EventHandler(this._OKButton_Click);
            // 
            // _Grid
            // 
            this._Grid.AllowUserToAddRows = false;
            this._Grid.AllowUserToDeleteRows = false;
            this._Grid.AllowUserToResizeRows = false;
            this._Grid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.DisplayedCells;
            this._Grid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCells;
            this._Grid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._TableLayoutPanel.SetColumnSpan(this._Grid, 3);
            this._Grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this._Grid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this._Grid.Location = new System.Drawing.Point(9, 57);
            this._Grid.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
            this._Grid.MultiSelect = false;
            this._Grid.Name = "_Grid";
            this._Grid.ReadOnly = true;
            this._Grid.RowHeadersVisible = false;
            this._Grid.RowHeadersWidth = 102;
            this._Grid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this._Grid.Size = new System.Drawing.Size(565, 279);
            this._Grid.TabIndex = 0;
            // 
            // _PromptLabel
            // 
            this._PromptLabel.AutoSize = true;
            this._TableLayoutPanel.SetColumnSpan(this._PromptLabel, 2);
            this._PromptLabel.Location = new System.Drawing.Point(15, 17);
            this._PromptLabel.Margin = new System.Windows.Forms.Padding(15, 17, 15, 17);
            this._PromptLabel.Name = "_PromptLabel";
            this._PromptLabel.Size = new System.Drawing.Size(90, 13);
            this._PromptLabel.TabIndex = 3;
            this._PromptLabel.Text = "Prompt goes here";
            // 
            // _CancelButton
            // 
            this._CancelButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this._CancelButton.AutoSize = true;
            this._CancelButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._CancelButton.Image = global::DALRINOR.WinForms.Controls.Properties.Resources.cancel;
            this._CancelButton.Location = new System.Drawing.Point(490, 356);
            this._CancelButton.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.Padding = new System.Windows.Forms.Padding(9, 10, 9, 10);
            this._CancelButton.Size = new System.Drawing.Size(84, 43);
            this._CancelButton.TabIndex = 1;
            this._CancelButton.Text = "Cancel";
            this._CancelButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._CancelButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._CancelButton.UseVisualStyleBackColor = true;
            this._CancelButton.Click += new System.EventHandler(this._CancelButton_Click);
            // 
            // DataTableForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(583, 409);
            this.Controls.Add(this._TableLayoutPanel);
            this.Icon = global::DALRINOR.WinForms.Controls.Properties.Resources.text_list_bullets_icon;
            this.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
            this.Name = "DataTableForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DataTableForm";
            this.Load += new System.EventHandler(this.DataTableForm_Load);
            this._TableLayoutPanel.ResumeLayout(false);
            this._TableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._Grid)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DataTableFormArguments _Arguments;

        private System.Windows.Forms.TableLayoutPanel _TableLayoutPanel;
        private System.Windows.Forms.Button _OKButton;
        private System.Windows.Forms.DataGridView _Grid;
        private System.Windows.Forms.Label _PromptLabel;
        private System.Windows.Forms.Button _CancelButton;
        private System.Windows.Forms.Button _ClearLoginButton;
    }
}
