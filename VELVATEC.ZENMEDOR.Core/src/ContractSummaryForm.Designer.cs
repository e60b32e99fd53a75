namespace VELVATEC.ZENMEDOR.Core
{
  partial class ContractSummaryForm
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
      this._PropertyGrid = new VisualHint.SmartPropertyGrid.PropertyGrid();
      ((System.ComponentModel.ISupportInitialize)(this._PropertyGrid)).BeginInit();
      this.SuspendLayout();
      // 
      // _PropertyGrid
      // 
      this._PropertyGrid.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this._PropertyGrid.DisabledForeColor = System.Drawing.Color.DarkGreen;
      this._PropertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
      this._PropertyGrid.GridColor = System.Drawing.Color.DarkSeaGreen;
      this._PropertyGrid.Location = new System.Drawing.Point(0, 0);
      this._PropertyGrid.Name = "_PropertyGrid";
      this._PropertyGrid.NavigationKeyMode = VisualHint.SmartPropertyGrid.PropertyGrid.NavigationKeyModes.NavigationKeys;
      this._PropertyGrid.NeedsControlKeyForHyperlinks = true;
      this._PropertyGrid.PropertyLabelBackColor = System.Drawing.SystemColors.Window;
      this._PropertyGrid.PropertyValueBackColor = System.Drawing.SystemColors.Window;
      this._PropertyGrid.ReadOnlyForeColor = System.Drawing.Color.Black;
      this._PropertyGrid.SelectedNotFocusedBackColor = System.Drawing.Color.DarkSeaGreen;
      this._PropertyGrid.Size = new System.Drawing.Size(545, 362);
      this._PropertyGrid.TabIndex = 1;
      this._PropertyGrid.TabKeyNavigationMode = VisualHint.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes.Control;
      this._PropertyGrid.Text = "propertyGrid1";
      // 
      // ContractSummaryForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(545, 362);
      this.Controls.Add(this._PropertyGrid);
      this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
      this.Icon = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.application_view_detail_icon;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ContractSummaryForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Contract Summary";
      this.Load += new System.EventHandler(this.Form_Load);
      this.Shown += new System.EventHandler(this.Form_Shown);
      ((System.ComponentModel.ISupportInitialize)(this._PropertyGrid)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion

    private VisualHint.SmartPropertyGrid.PropertyGrid _PropertyGrid;
  }
}
