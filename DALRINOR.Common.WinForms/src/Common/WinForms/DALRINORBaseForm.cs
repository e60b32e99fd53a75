/*
 * Base dialog that, on load, hands its font size offset to Utilities.SetFontForAllControls and
 * then shrinks the form to fit the screen working area it is on.
 */
using System;
using System.Windows.Forms;

namespace DALRINOR.Common.WinForms
{
    public partial class DALRINORBaseForm : Form
    {
        private int _IncreaseDecreaseDefaultFont;

        public int IncreaseDecreaseDefaultFont
        {
            get => _IncreaseDecreaseDefaultFont;
        set
        {
            // Offsets outside -3 to +3 throw and leave the stored value unchanged.
            if (value < -3 || value > 3)
            {
                throw new ArgumentOutOfRangeException("Value must be between -3 and +3");
            }
            _IncreaseDecreaseDefaultFont = value;
        }
    }

    protected override void OnLoad(EventArgs e)
    {
        global::DALRINOR.WinForms.Controls.Utilities.SetFontForAllControls(this, _IncreaseDecreaseDefaultFont);

        // An oversized dimension becomes 95% of the working area, so a 1200-high form on a
        // 1040-high area becomes 988. base.OnLoad runs afterwards, so Load handlers see the final
        // size.
        var workingAreaHeight = Screen.GetWorkingArea(this).Height;
        if (Height > workingAreaHeight)
        {
            // Reduce forms height to fit within current working area...
            Height = Convert.ToInt32(workingAreaHeight * .95);
        }

        var workingAreaWidth = Screen.GetWorkingArea(this).Width;
        if (Width > workingAreaWidth)
        {
            // Reduce forms width to fit within current working area...
            Width = Convert.ToInt32(workingAreaWidth * .95);
        }
        base.OnLoad(e);
    }
}
}
