namespace VELVATEC.Common.DB
{
	partial class ScriptVersioningForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this._AssemblyFileDirectoryChooser = new DALRINOR.WinForms.Controls.FileDirectoryChooser();
			this._ScriptTypesListBox = new System.Windows.Forms.ListBox();
			this._UseScriptTypeButton = new System.Windows.Forms.Button();
			this._ScriptsFileDirectoryChooser = new DALRINOR.WinForms.Controls.FileDirectoryChooser();
			this._UseScriptsLocationButton = new System.Windows.Forms.Button();
			this._RootSplitContainer = new System.Windows.Forms.SplitContainer();
			this._AssemblyTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this._NestedSplitContainer = new System.Windows.Forms.SplitContainer();
			this._ScriptsLocationTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this._BackToTypeButton = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this._ScriptsAttributionTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.label4 = new System.Windows.Forms.Label();
			this._ScriptTreeView = new VELVATEC.Common.DB.ScriptTreeView();
			this._AttributionContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this._SetToVersionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this._NewVersionToolStripTextBox = new System.Windows.Forms.ToolStripTextBox();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
			this._BackToLocationButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this._RootSplitContainer)).BeginInit();
			this._RootSplitContainer.Panel1.SuspendLayout();
			this._RootSplitContainer.Panel2.SuspendLayout();
			this._RootSplitContainer.SuspendLayout();
			this._AssemblyTableLayoutPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._NestedSplitContainer)).BeginInit();
			this._NestedSplitContainer.Panel1.SuspendLayout();
			this._NestedSplitContainer.Panel2.SuspendLayout();
			this._NestedSplitContainer.SuspendLayout();
			this._ScriptsLocationTableLayoutPanel.SuspendLayout();
			this._ScriptsAttributionTableLayoutPanel.SuspendLayout();
			this._AttributionContextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// _AssemblyFileDirectoryChooser
			// 
			this._AssemblyFileDirectoryChooser.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this._AssemblyFileDirectoryChooser.AutoSize = true;
			this._AssemblyFileDirectoryChooser.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this._AssemblyFileDirectoryChooser.BrowseCaption = "Please locate your assembly that defines your VELVATEC.Common.DB.Script-derived business object.";
			this._AssemblyFileDirectoryChooser.BrowseFileFilter = "Assemblies (*.exe,*.dll)|*.exe;*.dll|All Files (*.*)|*.*";
			this._AssemblyTableLayoutPanel.SetColumnSpan(this._AssemblyFileDirectoryChooser, 2);
			this._AssemblyFileDirectoryChooser.Label = "";
			this._AssemblyFileDirectoryChooser.Location = new System.Drawing.Point(3, 13);
			this._AssemblyFileDirectoryChooser.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
			this._AssemblyFileDirectoryChooser.MinimumSize = new System.Drawing.Size(128, 30);
			this._AssemblyFileDirectoryChooser.Name = "_AssemblyFileDirectoryChooser";
			this._AssemblyFileDirectoryChooser.Size = new System.Drawing.Size(495, 30);
			this._AssemblyFileDirectoryChooser.TabIndex = 1;
			this._AssemblyFileDirectoryChooser.PathChanged += new System.EventHandler(this._FileDirectoryChooser_PathChanged);
			// 
			// _ScriptTypesListBox
			// 
			this._ScriptTypesListBox.FormattingEnabled = true;
			this._ScriptTypesListBox.Location = new System.Drawing.Point(199, 49);
			this._ScriptTypesListBox.Name = "_ScriptTypesListBox";
			this._ScriptTypesListBox.Size = new System.Drawing.Size(299, 56);
			this._ScriptTypesListBox.TabIndex = 2;
			this._ScriptTypesListBox.SelectedIndexChanged += new System.EventHandler(this._ScriptTypesListBox_SelectedIndexChanged);
			// 
			// _UseScriptTypeButton
			// 
			this._UseScriptTypeButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this._UseScriptTypeButton.AutoSize = true;
			this._UseScriptTypeButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this._UseScriptTypeButton.Enabled = false;
			this._UseScriptTypeButton.Image = global::VELVATEC.Common.DB.Properties.Resources.bullet_arrow_down;
			this._UseScriptTypeButton.Location = new System.Drawing.Point(437, 111);
			this._UseScriptTypeButton.Name = "_UseScriptTypeButton";
			this._UseScriptTypeButton.Size = new System.Drawing.Size(61, 23);
			this._UseScriptTypeButton.TabIndex = 3;
			this._UseScriptTypeButton.Text = "Use []";
			this._UseScriptTypeButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this._UseScriptTypeButton.UseVisualStyleBackColor = true;
			this._UseScriptTypeButton.Click += new System.EventHandler(this._UseScriptTypeButton_Click);
			// 
			// _ScriptsFileDirectoryChooser
			// 
			this._ScriptsFileDirectoryChooser.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this._ScriptsFileDirectoryChooser.BrowseCaption = "Locate your top-level scripts folder:";
			this._ScriptsFileDirectoryChooser.BrowseFileFilter = "Assemblies (*.exe,*.dll)|*.exe;*.dll|All Files (*.*)|*.*";
			this._ScriptsFileDirectoryChooser.BrowseType = DALRINOR.WinForms.Controls.FileDirectoryChooser.BrowsingType.Folder;
			this._ScriptsFileDirectoryChooser.Label = "Scripts Location:";
			this._ScriptsFileDirectoryChooser.Location = new System.Drawing.Point(3, 45);
			this._ScriptsFileDirectoryChooser.MinimumSize = new System.Drawing.Size(128, 30);
			this._ScriptsFileDirectoryChooser.Name = "_ScriptsFileDirectoryChooser";
			this._ScriptsFileDirectoryChooser.Size = new System.Drawing.Size(495, 30);
			this._ScriptsFileDirectoryChooser.TabIndex = 4;
			this._ScriptsFileDirectoryChooser.PathChanged += new System.EventHandler(this._ScriptsFileDirectoryChooser_PathChanged);
			// 
			// _UseScriptsLocationButton
			// 
			this._UseScriptsLocationButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this._UseScriptsLocationButton.AutoSize = true;
			this._UseScriptsLocationButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this._UseScriptsLocationButton.Enabled = false;
			this._UseScriptsLocationButton.Image = global::VELVATEC.Common.DB.Properties.Resources.bullet_arrow_down;
			this._UseScriptsLocationButton.Location = new System.Drawing.Point(357, 81);
			this._UseScriptsLocationButton.Name = "_UseScriptsLocationButton";
			this._UseScriptsLocationButton.Size = new System.Drawing.Size(141, 23);
			this._UseScriptsLocationButton.TabIndex = 5;
			this._UseScriptsLocationButton.Text = "Use Selected Location";
			this._UseScriptsLocationButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this._UseScriptsLocationButton.UseVisualStyleBackColor = true;
			this._UseScriptsLocationButton.Click += new System.EventHandler(this._UseScriptsLocationButton_Click);
			// 
			// _RootSplitContainer
			// 
			this._RootSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this._RootSplitContainer.Location = new System.Drawing.Point(0, 0);
			this._RootSplitContainer.Name = "_RootSplitContainer";
			this._RootSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this._RootSplitContainer.Panel1.Controls.Add(this._AssemblyTableLayoutPanel);
			this._RootSplitContainer.Panel2.Controls.Add(this._NestedSplitContainer);
			this._RootSplitContainer.Size = new System.Drawing.Size(501, 777);
			this._RootSplitContainer.SplitterDistance = 140;
			this._RootSplitContainer.TabIndex = 6;
			// 
			// _AssemblyTableLayoutPanel
			// 
			this._AssemblyTableLayoutPanel.AutoSize = true;
			this._AssemblyTableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this._AssemblyTableLayoutPanel.ColumnCount = 2;
			this._AssemblyTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this._AssemblyTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this._AssemblyTableLayoutPanel.Controls.Add(this._AssemblyFileDirectoryChooser, 0, 1);
			this._AssemblyTableLayoutPanel.Controls.Add(this.label1, 0, 0);
			this._AssemblyTableLayoutPanel.Controls.Add(this._ScriptTypesListBox, 1, 2);
			this._AssemblyTableLayoutPanel.Controls.Add(this._UseScriptTypeButton, 1, 3);
			this._AssemblyTableLayoutPanel.Controls.Add(this.label2, 0, 2);
			this._AssemblyTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this._AssemblyTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this._AssemblyTableLayoutPanel.Name = "_AssemblyTableLayoutPanel";
			this._AssemblyTableLayoutPanel.RowCount = 4;
			this._AssemblyTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._AssemblyTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._AssemblyTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._AssemblyTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._AssemblyTableLayoutPanel.Size = new System.Drawing.Size(501, 140);
			this._AssemblyTableLayoutPanel.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this._AssemblyTableLayoutPanel.SetColumnSpan(this.label1, 2);
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(3, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(429, 13);
			this.label1.TabIndex = 2;
			this.label1.Text = "Specify the Assembly that defines your VELVATEC.Common.DB.Script derivation:";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(3, 46);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(154, 13);
			this.label2.TabIndex = 3;
			this.label2.Text = "Select your Script-derived type:";
			// 
			// _NestedSplitContainer
			// 
			this._NestedSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this._NestedSplitContainer.Location = new System.Drawing.Point(0, 0);
			this._NestedSplitContainer.Name = "_NestedSplitContainer";
			this._NestedSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this._NestedSplitContainer.Panel1.Controls.Add(this._ScriptsLocationTableLayoutPanel);
			this._NestedSplitContainer.Panel2.Controls.Add(this._ScriptsAttributionTableLayoutPanel);
			this._NestedSplitContainer.Size = new System.Drawing.Size(501, 633);
			this._NestedSplitContainer.SplitterDistance = 116;
			this._NestedSplitContainer.TabIndex = 7;
			// 
			// _ScriptsLocationTableLayoutPanel
			// 
			this._ScriptsLocationTableLayoutPanel.AutoSize = true;
			this._ScriptsLocationTableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this._ScriptsLocationTableLayoutPanel.ColumnCount = 1;
			this._ScriptsLocationTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this._ScriptsLocationTableLayoutPanel.Controls.Add(this._BackToTypeButton, 0, 0);
			this._ScriptsLocationTableLayoutPanel.Controls.Add(this._UseScriptsLocationButton, 0, 3);
			this._ScriptsLocationTableLayoutPanel.Controls.Add(this.label3, 0, 1);
			this._ScriptsLocationTableLayoutPanel.Controls.Add(this._ScriptsFileDirectoryChooser, 0, 2);
			this._ScriptsLocationTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this._ScriptsLocationTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this._ScriptsLocationTableLayoutPanel.Name = "_ScriptsLocationTableLayoutPanel";
			this._ScriptsLocationTableLayoutPanel.RowCount = 4;
			this._ScriptsLocationTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._ScriptsLocationTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._ScriptsLocationTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._ScriptsLocationTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._ScriptsLocationTableLayoutPanel.Size = new System.Drawing.Size(501, 116);
			this._ScriptsLocationTableLayoutPanel.TabIndex = 0;
			// 
			// _BackToTypeButton
			// 
			this._BackToTypeButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this._BackToTypeButton.AutoSize = true;
			this._BackToTypeButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this._BackToTypeButton.Image = global::VELVATEC.Common.DB.Properties.Resources.bullet_arrow_up;
			this._BackToTypeButton.Location = new System.Drawing.Point(423, 3);
			this._BackToTypeButton.Name = "_BackToTypeButton";
			this._BackToTypeButton.Size = new System.Drawing.Size(75, 23);
			this._BackToTypeButton.TabIndex = 5;
			this._BackToTypeButton.Text = "Go Back";
			this._BackToTypeButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this._BackToTypeButton.UseVisualStyleBackColor = true;
			this._BackToTypeButton.Click += new System.EventHandler(this._BackToTypeButton_Click);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label3.Location = new System.Drawing.Point(3, 29);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(221, 13);
			this.label3.TabIndex = 3;
			this.label3.Text = "Locate your top-level scripts location:";
			// 
			// _ScriptsAttributionTableLayoutPanel
			// 
			this._ScriptsAttributionTableLayoutPanel.AutoSize = true;
			this._ScriptsAttributionTableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this._ScriptsAttributionTableLayoutPanel.ColumnCount = 2;
			this._ScriptsAttributionTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this._ScriptsAttributionTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this._ScriptsAttributionTableLayoutPanel.Controls.Add(this.label4, 0, 1);
			this._ScriptsAttributionTableLayoutPanel.Controls.Add(this._ScriptTreeView, 0, 2);
			this._ScriptsAttributionTableLayoutPanel.Controls.Add(this._BackToLocationButton, 1, 0);
			this._ScriptsAttributionTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this._ScriptsAttributionTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this._ScriptsAttributionTableLayoutPanel.Name = "_ScriptsAttributionTableLayoutPanel";
			this._ScriptsAttributionTableLayoutPanel.RowCount = 4;
			this._ScriptsAttributionTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._ScriptsAttributionTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._ScriptsAttributionTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this._ScriptsAttributionTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this._ScriptsAttributionTableLayoutPanel.Size = new System.Drawing.Size(501, 513);
			this._ScriptsAttributionTableLayoutPanel.TabIndex = 0;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this._ScriptsAttributionTableLayoutPanel.SetColumnSpan(this.label4, 2);
			this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label4.Location = new System.Drawing.Point(3, 29);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(218, 13);
			this.label4.TabIndex = 7;
			this.label4.Text = "Select scripts, right click to attribute.";
			// 
			// _ScriptTreeView
			// 
			this._ScriptsAttributionTableLayoutPanel.SetColumnSpan(this._ScriptTreeView, 2);
			this._ScriptTreeView.ContextMenuStrip = this._AttributionContextMenuStrip;
			this._ScriptTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this._ScriptTreeView.Location = new System.Drawing.Point(3, 45);
			this._ScriptTreeView.Name = "_ScriptTreeView";
			this._ScriptTreeView.SelectedViewMode = VELVATEC.Common.DB.ScriptTreeView.ViewModes.ScriptsToRun;
			this._ScriptTreeView.Size = new System.Drawing.Size(495, 445);
			this._ScriptTreeView.TabIndex = 0;
			// 
			// _AttributionContextMenuStrip
			// 
			this._AttributionContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this._SetToVersionToolStripMenuItem,
			this.toolStripSeparator1,
			this.toolStripMenuItem1,
			this._NewVersionToolStripTextBox,
			this.toolStripMenuItem2});
			this._AttributionContextMenuStrip.Name = "_AttributionContextMenuStrip";
			this._AttributionContextMenuStrip.Size = new System.Drawing.Size(201, 107);
			// 
			// _SetToVersionToolStripMenuItem
			// 
			this._SetToVersionToolStripMenuItem.Image = global::VELVATEC.Common.DB.Properties.Resources.text_list_bullets;
			this._SetToVersionToolStripMenuItem.Name = "_SetToVersionToolStripMenuItem";
			this._SetToVersionToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
			this._SetToVersionToolStripMenuItem.Text = "Set To Version";
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(197, 6);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Image = global::VELVATEC.Common.DB.Properties.Resources.pencil;
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(200, 22);
			this.toolStripMenuItem1.Text = "Enter A Version Below:";
			// 
			// _NewVersionToolStripTextBox
			// 
			this._NewVersionToolStripTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this._NewVersionToolStripTextBox.Name = "_NewVersionToolStripTextBox";
			this._NewVersionToolStripTextBox.Size = new System.Drawing.Size(100, 23);
			this._NewVersionToolStripTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this._NewVersionToolStripTextBox_KeyDown);
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			this.toolStripMenuItem2.Size = new System.Drawing.Size(197, 6);
			// 
			// _BackToLocationButton
			// 
			this._BackToLocationButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this._BackToLocationButton.AutoSize = true;
			this._BackToLocationButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this._BackToLocationButton.Image = global::VELVATEC.Common.DB.Properties.Resources.bullet_arrow_up;
			this._BackToLocationButton.Location = new System.Drawing.Point(423, 3);
			this._BackToLocationButton.Name = "_BackToLocationButton";
			this._BackToLocationButton.Size = new System.Drawing.Size(75, 23);
			this._BackToLocationButton.TabIndex = 6;
			this._BackToLocationButton.Text = "Go Back";
			this._BackToLocationButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this._BackToLocationButton.UseVisualStyleBackColor = true;
			this._BackToLocationButton.Click += new System.EventHandler(this._BackToLocationButton_Click);
			// 
			// ScriptVersioningForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(501, 777);
			this.Controls.Add(this._RootSplitContainer);
			this.Icon = global::VELVATEC.Common.DB.Properties.Resources.script_gear_icon;
			this.MinimizeBox = false;
			this.Name = "ScriptVersioningForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Script Version Attribution Utility";
			this.Shown += new System.EventHandler(this.ScriptVersioningForm_Shown);
			this._RootSplitContainer.Panel1.ResumeLayout(false);
			this._RootSplitContainer.Panel1.PerformLayout();
			this._RootSplitContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this._RootSplitContainer)).EndInit();
			this._RootSplitContainer.ResumeLayout(false);
			this._AssemblyTableLayoutPanel.ResumeLayout(false);
			this._AssemblyTableLayoutPanel.PerformLayout();
			this._NestedSplitContainer.Panel1.ResumeLayout(false);
			this._NestedSplitContainer.Panel1.PerformLayout();
			this._NestedSplitContainer.Panel2.ResumeLayout(false);
			this._NestedSplitContainer.Panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this._NestedSplitContainer)).EndInit();
			this._NestedSplitContainer.ResumeLayout(false);
			this._ScriptsLocationTableLayoutPanel.ResumeLayout(false);
			this._ScriptsLocationTableLayoutPanel.PerformLayout();
			this._ScriptsAttributionTableLayoutPanel.ResumeLayout(false);
			this._ScriptsAttributionTableLayoutPanel.PerformLayout();
			this._AttributionContextMenuStrip.ResumeLayout(false);
			this._AttributionContextMenuStrip.PerformLayout();
			this.ResumeLayout(false);
		}

		private VELVATEC.Common.DB.ScriptTreeView _ScriptTreeView;
		private DALRINOR.WinForms.Controls.FileDirectoryChooser _AssemblyFileDirectoryChooser;
		private System.Windows.Forms.ListBox _ScriptTypesListBox;
		private System.Windows.Forms.Button _UseScriptTypeButton;
		private DALRINOR.WinForms.Controls.FileDirectoryChooser _ScriptsFileDirectoryChooser;
		private System.Windows.Forms.Button _UseScriptsLocationButton;
		private System.Windows.Forms.TableLayoutPanel _AssemblyTableLayoutPanel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.SplitContainer _RootSplitContainer;
		private System.Windows.Forms.SplitContainer _NestedSplitContainer;
		private System.Windows.Forms.TableLayoutPanel _ScriptsLocationTableLayoutPanel;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button _BackToTypeButton;
		private System.Windows.Forms.TableLayoutPanel _ScriptsAttributionTableLayoutPanel;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button _BackToLocationButton;
		private System.Windows.Forms.ContextMenuStrip _AttributionContextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem _SetToVersionToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripTextBox _NewVersionToolStripTextBox;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
	}
}
