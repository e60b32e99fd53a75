/*
 * Shows a chosen color as the back color of a single button and lets the user change it through a
 * color dialog. A click opens the dialog, and an accepted choice goes through SelectedColor, which
 * repaints the button, writes a trace line and raises SelectedColorChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;
using DALRINOR.Common.PCL;

namespace DALRINOR.WinForms.Controls
{
    [DefaultEvent("SelectedColorChanged")]
    public partial class ColorPickerButton : UserControl
    {
        ColorDialog _CD;
        Color _SelectedColor;

        public event EventHandler SelectedColorChanged;


        void OnSelectedColorChanged()
        {
            SelectedColorChanged?.Invoke(this, EventArgs.Empty);
        }


        public ColorPickerButton()
        {
            InitializeComponent();
            _CD = new ColorDialog();
            // Must follow InitializeComponent, since the setter paints _ColorButton1. Red differs
            // from the field's default, so the setter runs fully.
            this.SelectedColor = Color.Red;
        }

        void ColorButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (_CD.ShowDialog(this.ParentForm) == DialogResult.Cancel)
                {
                    return;
                }

                this.SelectedColor = _CD.Color;
            }
            catch(Exception exc)
            {
                exc.DisplayException(this.ParentForm);
            }
        }

        [Category("Appearance")]
        [Description("The color...yeah.")]
        public Color SelectedColor
        {
            [DebuggerStepThrough()]
            get { return _SelectedColor;}
            set
            {
                // Assigning the current color again returns here, so no trace line is written and
                // no event is raised.
                if (_SelectedColor == value) return;

                _SelectedColor = value;
                _ColorButton1.BackColor = value;

                Trace.WriteLine(".SelectedColor: " + value.ToString(), typeof(ColorPickerButton).Name);

                OnSelectedColorChanged(); // notify
            }
        }

    }
}
