namespace VELVATEC.ZENMEDOR.Core
{
	partial class PayItemSelectForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.TableLayoutPanel _TableLayoutPanel;
		private System.Windows.Forms.Button _SelectButton;
		private System.Windows.Forms.Panel _DividerPanel;
		private PayItemListControl _PayItemListControl;
		private System.Windows.Forms.ToolTip _ToolTip;
		private System.Windows.Forms.ContextMenuStrip _ContextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem _MenuViewAUP;

		#region Windows Form Designer generated code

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

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this._TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			_SelectButton = new System.Windows.Forms.Button();
			_DividerPanel = new System.Windows.Forms.Panel();
			_ToolTip = new System.Windows.Forms.ToolTip(this.components);
			_ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			_MenuViewAUP = new System.Windows.Forms.ToolStripMenuItem();
			_PayItemListControl = new PayItemListControl();
			this._TableLayoutPanel.SuspendLayout();
			_ContextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// _TableLayoutPanel
			// 
			this._TableLayoutPanel.ColumnCount = 2;
			this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this._TableLayoutPanel.Controls.Add(_SelectButton, 1, 2);
			this._TableLayoutPanel.Controls.Add(_DividerPanel, 0, 1);
			this._TableLayoutPanel.Controls.Add(_PayItemListControl, 0, 0);
			this._TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this._TableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this._TableLayoutPanel.Name = "_TableLayoutPanel";
			this._TableLayoutPanel.RowCount = 3;
			this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._TableLayoutPanel.Size = new System.Drawing.Size(789, 451);
			this._TableLayoutPanel.TabIndex = 0;
			// 
			// _SelectButton
			// 
			_SelectButton.AutoSize = true;
			_SelectButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			_SelectButton.Image = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.accept;
			_SelectButton.Location = new System.Drawing.Point(717, 419);
			_SelectButton.Name = "_SelectButton";
			_SelectButton.Padding = new System.Windows.Forms.Padding(3);
			_SelectButton.Size = new System.Drawing.Size(69, 29);
			_SelectButton.TabIndex = 0;
			_SelectButton.Text = "&Select";
			_SelectButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			_SelectButton.UseVisualStyleBackColor = true;
			_SelectButton.Click += new System.EventHandler(this._SelectButton_Click);
			// 
			// _DividerPanel
			// 
			_DividerPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			_DividerPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			_TableLayoutPanel.SetColumnSpan(_DividerPanel, 2);
			_DividerPanel.Location = new System.Drawing.Point(3, 409);
			_DividerPanel.Name = "_DividerPanel";
			_DividerPanel.Size = new System.Drawing.Size(783, 4);
			_DividerPanel.TabIndex = 1;
			// 
			// _ToolTip
			// 
			_ToolTip.IsBalloon = true;
			// 
			// _ContextMenuStrip
			// 
			_ContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { _MenuViewAUP });
			_ContextMenuStrip.Name = "_ContextMenuStrip";
			_ContextMenuStrip.Size = new System.Drawing.Size(178, 26);
			// 
			// _MenuViewAUP
			// 
			_MenuViewAUP.Image = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.calculator;
			_MenuViewAUP.Name = "_MenuViewAUP";
			_MenuViewAUP.Size = new System.Drawing.Size(177, 22);
			_MenuViewAUP.Text = "View AUP/History...";
			_MenuViewAUP.Click += new System.EventHandler(this._MenuViewAUP_Click);
			// 
			// _PayItemListControl
			// 
			_PayItemListControl.AUPItemsOnly = false;
			_TableLayoutPanel.SetColumnSpan(_PayItemListControl, 2);
			_PayItemListControl.ContextMenuStrip = _ContextMenuStrip;
			_PayItemListControl.Dock = System.Windows.Forms.DockStyle.Fill;
			_PayItemListControl.Location = new System.Drawing.Point(3, 3);
			_PayItemListControl.Name = "_PayItemListControl";
			_PayItemListControl.Size = new System.Drawing.Size(783, 400);
			_PayItemListControl.TabIndex = 2;
			_PayItemListControl.WaitStarted += new System.EventHandler(this._PayItemListControl_WaitStarted);
			_PayItemListControl.WaitCompleted += new System.EventHandler(this._PayItemListControl_WaitCompleted);
			_PayItemListControl.DoubleClick += new System.EventHandler(this._SelectButton_Click);
			// 
			// PayItemSelectForm
			// 
			this.AcceptButton = _SelectButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(789, 451);
			this.Controls.Add(this._TableLayoutPanel);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Icon = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.payitemcodes_icon;
			this.Name = "PayItemSelectForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select Pay Item";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form_FormClosing);
			this.Shown += new System.EventHandler(this.Form_Shown);
			this._TableLayoutPanel.ResumeLayout(false);
			this._TableLayoutPanel.PerformLayout();
			_ContextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
