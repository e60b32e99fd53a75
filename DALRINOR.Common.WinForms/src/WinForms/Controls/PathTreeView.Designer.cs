namespace DALRINOR.WinForms.Controls
{
	partial class PathTreeView
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private C1.Win.C1FlexGrid.C1FlexGrid _TreeViewGrid;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PathTreeView));
			this._TreeViewGrid = new C1.Win.C1FlexGrid.C1FlexGrid();
			((System.ComponentModel.ISupportInitialize)(this._TreeViewGrid)).BeginInit();
			this.SuspendLayout();
			// 
			// _TreeViewGrid
			// 
			this._TreeViewGrid.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
			this._TreeViewGrid.AllowEditing = false;
			this._TreeViewGrid.ColumnInfo = resources.GetString("_TreeViewGrid.ColumnInfo");
			this._TreeViewGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this._TreeViewGrid.EditOptions = C1.Win.C1FlexGrid.EditFlags.None;
			this._TreeViewGrid.ExtendLastCol = true;
			this._TreeViewGrid.Location = new System.Drawing.Point(0, 0);
			this._TreeViewGrid.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
			this._TreeViewGrid.Name = "_TreeViewGrid";
			this._TreeViewGrid.Rows.DefaultSize = 19;
			this._TreeViewGrid.SelectionMode = C1.Win.C1FlexGrid.SelectionModeEnum.ListBox;
			this._TreeViewGrid.Size = new System.Drawing.Size(685, 596);
			this._TreeViewGrid.TabIndex = 0;
			this._TreeViewGrid.Tree.Column = 0;
			this._TreeViewGrid.Tree.Indent = 22;
			this._TreeViewGrid.Tree.NodeImageCollapsed = global::DALRINOR.WinForms.Controls.Properties.Resources.bullet_toggle_plus;
			this._TreeViewGrid.Tree.NodeImageExpanded = global::DALRINOR.WinForms.Controls.Properties.Resources.bullet_toggle_minus;
			// 
			// PathTreeView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(16F, 31F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._TreeViewGrid);
			this.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
			this.Name = "PathTreeView";
			this.Size = new System.Drawing.Size(685, 596);
			((System.ComponentModel.ISupportInitialize)(this._TreeViewGrid)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
