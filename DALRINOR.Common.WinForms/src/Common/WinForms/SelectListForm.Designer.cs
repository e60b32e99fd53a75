namespace DALRINOR.Common.WinForms
{
    partial class SelectListForm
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
            this.components = new System.ComponentModel.Container();
            this._TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._Grid = new System.Windows.Forms.DataGridView();
            this._PromptLabel = new System.Windows.Forms.Label();
            this._CancelButton = new System.Windows.Forms.Button();
            this._OKButton = new System.Windows.Forms.Button();
            this._SelectContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this._SelectAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._SelectNoneMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._InvertSelectionMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this._CopyToClipboardMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._TableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._Grid)).BeginInit();
            this._SelectContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _TableLayoutPanel
            // 
            this._TableLayoutPanel.ColumnCount = 3;
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanel.Controls.Add(this._Grid, 0, 1);
            this._TableLayoutPanel.Controls.Add(this._PromptLabel, 0, 0);
            this._TableLayoutPanel.Controls.Add(this._CancelButton, 2, 2);
            this._TableLayoutPanel.Controls.Add(this._OKButton, 1, 2);
            this._TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this._TableLayoutPanel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this._TableLayoutPanel.Name = "_TableLayoutPanel";
            this._TableLayoutPanel.RowCount = 3;
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.Size = new System.Drawing.Size(545, 374);
            this._TableLayoutPanel.TabIndex = 0;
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
            this._Grid.Location = new System.Drawing.Point(4, 29);
            this._Grid.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this._Grid.MultiSelect = false;
            this._Grid.Name = "_Grid";
            this._Grid.ReadOnly = true;
            this._Grid.RowHeadersVisible = false;
            this._Grid.RowHeadersWidth = 102;
            this._Grid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this._Grid.Size = new System.Drawing.Size(537, 302);
            this._Grid.TabIndex = 0;
            this._Grid.DoubleClick += new System.EventHandler(this._OKButton_Click);
            this._Grid.KeyDown += new System.Windows.Forms.KeyEventHandler(this._Grid_KeyDown);
            // 
            // _PromptLabel
            // 
            this._PromptLabel.AutoSize = true;
            this._TableLayoutPanel.SetColumnSpan(this._PromptLabel, 3);
            this._PromptLabel.Location = new System.Drawing.Point(6, 6);
            this._PromptLabel.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this._PromptLabel.Name = "_PromptLabel";
            this._PromptLabel.Size = new System.Drawing.Size(90, 13);
            this._PromptLabel.TabIndex = 3;
            this._PromptLabel.Text = "Prompt goes here";
            // 
            // _CancelButton
            // 
            this._CancelButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this._CancelButton.AutoSize = true;
            this._CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._CancelButton.Image = global::DALRINOR.WinForms.Controls.Properties.Resources.cancel;
            this._CancelButton.Location = new System.Drawing.Point(464, 339);
            this._CancelButton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.Padding = new System.Windows.Forms.Padding(1);
            this._CancelButton.Size = new System.Drawing.Size(77, 31);
            this._CancelButton.TabIndex = 1;
            this._CancelButton.Text = "Cancel";
            this._CancelButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._CancelButton.UseVisualStyleBackColor = true;
            this._CancelButton.Click += new System.EventHandler(this._CancelButton_Click);
            // 
            // _OKButton
            // 
            this._OKButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this._OKButton.AutoSize = true;
            this._OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._OKButton.Image = global::DALRINOR.WinForms.Controls.Properties.Resources.accept;
            this._OKButton.Location = new System.Drawing.Point(397, 339);
            this._OKButton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this._OKButton.MinimumSize = new System.Drawing.Size(59, 0);
            this._OKButton.Name = "_OKButton";
            this._OKButton.Padding = new System.Windows.Forms.Padding(1);
            this._OKButton.Size = new System.Drawing.Size(59, 31);
            this._OKButton.TabIndex = 2;
            this._OKButton.Text = "OK";
            this._OKButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._OKButton.UseVisualStyleBackColor = true;
            this._OKButton.Click += new System.EventHandler(this._OKButton_Click);
            // 
            // _SelectContextMenuStrip
            // 
            this._SelectContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._SelectAllMenuItem,
            this._SelectNoneMenuItem,
            this.toolStripSeparator1,
            this._InvertSelectionMenuItem,
            this.toolStripSeparator2,
            this._CopyToClipboardMenuItem});
            this._SelectContextMenuStrip.Name = "_ContextMenuStrip";
            this._SelectContextMenuStrip.Size = new System.Drawing.Size(172, 104);
            // 
            // _SelectAllMenuItem
            // 
            this._SelectAllMenuItem.Image = global::DALRINOR.WinForms.Controls.Properties.Resources.check;
            this._SelectAllMenuItem.Name = "_SelectAllMenuItem";
            this._SelectAllMenuItem.Size = new System.Drawing.Size(171, 22);
            this._SelectAllMenuItem.Text = "Select All";
            this._SelectAllMenuItem.Click += new System.EventHandler(this._SelectMenuItem_Click);
            // 
            // _SelectNoneMenuItem
            // 
            this._SelectNoneMenuItem.Image = global::DALRINOR.WinForms.Controls.Properties.Resources.uncheck;
            this._SelectNoneMenuItem.Name = "_SelectNoneMenuItem";
            this._SelectNoneMenuItem.Size = new System.Drawing.Size(171, 22);
            this._SelectNoneMenuItem.Text = "Select None";
            this._SelectNoneMenuItem.Click += new System.EventHandler(this._SelectMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(168, 6);
            // 
            // _InvertSelectionMenuItem
            // 
            this._InvertSelectionMenuItem.Image = global::DALRINOR.WinForms.Controls.Properties.Resources.arrow_refresh_small;
            this._InvertSelectionMenuItem.Name = "_InvertSelectionMenuItem";
            this._InvertSelectionMenuItem.Size = new System.Drawing.Size(171, 22);
            this._InvertSelectionMenuItem.Text = "Invert Selection";
            this._InvertSelectionMenuItem.Click += new System.EventHandler(this._InvertSelectionMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(168, 6);
            // 
            // _CopyToClipboardMenuItem
            // 
            this._CopyToClipboardMenuItem.Name = "_CopyToClipboardMenuItem";
            this._CopyToClipboardMenuItem.Size = new System.Drawing.Size(171, 22);
            this._CopyToClipboardMenuItem.Text = "Copy to Clipboard";
            this._CopyToClipboardMenuItem.Click += new System.EventHandler(this._CopyToClipboardMenuItem_Click);
            // 
            // SelectListForm
            // 
            this.AcceptButton = this._OKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._CancelButton;
            this.ClientSize = new System.Drawing.Size(545, 374);
            this.Controls.Add(this._TableLayoutPanel);
            this.Icon = global::DALRINOR.WinForms.Controls.Properties.Resources.text_list_bullets_icon;
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectListForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "SelectListForm";
            this._TableLayoutPanel.ResumeLayout(false);
            this._TableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._Grid)).EndInit();
            this._SelectContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel _TableLayoutPanel;
        private System.Windows.Forms.DataGridView _Grid;
        private System.Windows.Forms.Label _PromptLabel;
        private System.Windows.Forms.ContextMenuStrip _SelectContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem _SelectAllMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _SelectNoneMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem _InvertSelectionMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem _CopyToClipboardMenuItem;
        private System.Windows.Forms.Button _CancelButton;
        private System.Windows.Forms.Button _OKButton;
    }
}
