namespace DALRINOR.Common.WinForms
{
	partial class TimeSpanForm
	{
		///<summary>
		/// Required designer variable.
		///</summary>
		private System.ComponentModel.IContainer components = null;

		///<summary>
		/// Clean up any resources being used.
		///</summary>
		///<param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		///<summary>
		/// Required method for Designer support.
		///</summary>
		private void InitializeComponent()
		{
			this._TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this._TimeUnitsCombobox = new System.Windows.Forms.ComboBox();
			this._PromptLabel = new System.Windows.Forms.Label();
			this._ButtonsTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this._CancelButton = new System.Windows.Forms.Button();
			this._OKButton = new System.Windows.Forms.Button();
			this._TimeUpDown = new System.Windows.Forms.NumericUpDown();
			this._TableLayoutPanel.SuspendLayout();
			this._ButtonsTableLayoutPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._TimeUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// _TableLayoutPanel
			// 
			this._TableLayoutPanel.AutoSize = true;
			this._TableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this._TableLayoutPanel.ColumnCount = 2;
			this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this._TableLayoutPanel.Controls.Add(this._TimeUnitsCombobox, 1, 1);
			this._TableLayoutPanel.Controls.Add(this._PromptLabel, 0, 0);
			this._TableLayoutPanel.Controls.Add(this._ButtonsTableLayoutPanel, 0, 2);
			this._TableLayoutPanel.Controls.Add(this._TimeUpDown, 0, 1);
			this._TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this._TableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this._TableLayoutPanel.Name = "_TableLayoutPanel";
			this._TableLayoutPanel.RowCount = 3;
			this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._TableLayoutPanel.Size = new System.Drawing.Size(302, 87);
			this._TableLayoutPanel.TabIndex = 0;
			// 
			// _TimeUnitsCombobox
			// 
			this._TimeUnitsCombobox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._TimeUnitsCombobox.FormattingEnabled = true;
			this._TimeUnitsCombobox.Location = new System.Drawing.Point(154, 22);
			this._TimeUnitsCombobox.Name = "_TimeUnitsCombobox";
			this._TimeUnitsCombobox.Size = new System.Drawing.Size(145, 21);
			this._TimeUnitsCombobox.TabIndex = 2;
			// 
			// _PromptLabel
			// 
			this._PromptLabel.AutoSize = true;
			this._TableLayoutPanel.SetColumnSpan(this._PromptLabel, 2);
			this._PromptLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._PromptLabel.Location = new System.Drawing.Point(3, 3);
			this._PromptLabel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 3);
			this._PromptLabel.Name = "_PromptLabel";
			this._PromptLabel.Size = new System.Drawing.Size(207, 13);
			this._PromptLabel.TabIndex = 0;
			this._PromptLabel.Text = "Please specify a desired time span:";
			// 
			// _ButtonsTableLayoutPanel
			// 
			this._ButtonsTableLayoutPanel.AutoSize = true;
			this._ButtonsTableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this._ButtonsTableLayoutPanel.ColumnCount = 2;
			this._TableLayoutPanel.SetColumnSpan(this._ButtonsTableLayoutPanel, 2);
			this._ButtonsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this._ButtonsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this._ButtonsTableLayoutPanel.Controls.Add(this._CancelButton, 1, 0);
			this._ButtonsTableLayoutPanel.Controls.Add(this._OKButton, 0, 0);
			this._ButtonsTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this._ButtonsTableLayoutPanel.Location = new System.Drawing.Point(3, 49);
			this._ButtonsTableLayoutPanel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
			this._ButtonsTableLayoutPanel.Name = "_ButtonsTableLayoutPanel";
			this._ButtonsTableLayoutPanel.RowCount = 1;
			this._ButtonsTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._ButtonsTableLayoutPanel.Size = new System.Drawing.Size(296, 37);
			this._ButtonsTableLayoutPanel.TabIndex = 3;
			// 
			// _CancelButton
			// 
			this._CancelButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this._CancelButton.AutoSize = true;
			this._CancelButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this._CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._CancelButton.Image = DALRINOR.WinForms.Controls.Properties.Resources.cancel;
			this._CancelButton.Location = new System.Drawing.Point(223, 6);
			this._CancelButton.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
			this._CancelButton.Name = "_CancelButton";
			this._CancelButton.Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this._CancelButton.Size = new System.Drawing.Size(70, 27);
			this._CancelButton.TabIndex = 1;
			this._CancelButton.Text = "Cancel";
			this._CancelButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this._CancelButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this._CancelButton.UseVisualStyleBackColor = true;
			// 
			// _OKButton
			// 
			this._OKButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this._OKButton.AutoSize = true;
			this._OKButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this._OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._OKButton.Image = DALRINOR.WinForms.Controls.Properties.Resources.accept;
			this._OKButton.Location = new System.Drawing.Point(165, 6);
			this._OKButton.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
			this._OKButton.Name = "_OKButton";
			this._OKButton.Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this._OKButton.Size = new System.Drawing.Size(52, 27);
			this._OKButton.TabIndex = 0;
			this._OKButton.Text = "OK";
			this._OKButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this._OKButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this._OKButton.UseVisualStyleBackColor = true;
			// 
			// _TimeUpDown
			// 
			this._TimeUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._TimeUpDown.Location = new System.Drawing.Point(3, 22);
			this._TimeUpDown.Maximum = new decimal(new int[] {
			100000,
			0,
			0,
			0});
			this._TimeUpDown.Name = "_TimeUpDown";
			this._TimeUpDown.Size = new System.Drawing.Size(145, 20);
			this._TimeUpDown.TabIndex = 1;
			// 
			// TimeSpanForm
			// 
			this.AcceptButton = this._OKButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.CancelButton = this._CancelButton;
			this.ClientSize = new System.Drawing.Size(302, 87);
			this.Controls.Add(this._TableLayoutPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = DALRINOR.WinForms.Controls.Properties.Resources.clock_icon;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TimeSpanForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Time Span :";
			this.Load += new System.EventHandler(this.TimeSpanForm_Load);
			this._TableLayoutPanel.ResumeLayout(false);
			this._TableLayoutPanel.PerformLayout();
			this._ButtonsTableLayoutPanel.ResumeLayout(false);
			this._ButtonsTableLayoutPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this._TimeUpDown)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.TableLayoutPanel _TableLayoutPanel;
		private System.Windows.Forms.ComboBox _TimeUnitsCombobox;
		private System.Windows.Forms.Label _PromptLabel;
		private System.Windows.Forms.TableLayoutPanel _ButtonsTableLayoutPanel;
		private System.Windows.Forms.Button _OKButton;
		private System.Windows.Forms.Button _CancelButton;
		private System.Windows.Forms.NumericUpDown _TimeUpDown;
	}
}
