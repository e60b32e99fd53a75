namespace DALRINOR.WinForms.Controls
{
    partial class ColorPickerButton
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._ColorButton1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // button1
            // 
            this._ColorButton1.Location = new System.Drawing.Point(0, 0);
            this._ColorButton1.Margin = new System.Windows.Forms.Padding(0);
            this._ColorButton1.Name = "button1";
            this._ColorButton1.Size = new System.Drawing.Size(25, 25);
            this._ColorButton1.TabIndex = 0;
            this._ColorButton1.UseVisualStyleBackColor = true;
            this._ColorButton1.Click += new System.EventHandler(this.ColorButton_Click);
            // 
            // ColorPickerButton
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this._ColorButton1);
            this.Name = "ColorPickerButton";
            this.Size = new System.Drawing.Size(25, 25);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button _ColorButton1;
    }
}
