using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace DALRINOR.WinForms.Controls
{
    /// <summary>
    /// A custom DataGridViewCell that hosts a calendar instead of a textbox
    /// </summary>
    public class DataGridViewCalendarCell : DataGridViewTextBoxCell
    {
        /// <summary>
        /// A custom DataGridViewCell that hosts a CalendarEditingControl
        /// </summary>
        public DataGridViewCalendarCell()
            : base()
        {
            // 'd' is the short date format
            this.Style.Format = "d";
        }

        /// <summary>
        /// Returns the type of the editing control that DataGridViewCalendarCell uses,
        /// namely CalendarEditingControl
        /// </summary>
        public override Type EditType
        {
            [DebuggerStepThrough]
            get { return typeof(CalendarEditingControl); }
        }

        /// <summary>
        /// Returns the type of the value that the cell contains,
        /// in this case DateTime
        /// </summary>
        public override Type ValueType
        {
            [DebuggerStepThrough]
            get { return typeof(DateTime); }
        }

        /// <summary>
        /// Returns the default value of the cell, as DateTime.Now
        /// </summary>
        public override object DefaultNewRowValue
        {
            // Evaluated on every call, so each new row starts at the current moment, time of day
            // included, though the "d" format hides it.
            [DebuggerStepThrough]
            get { return DateTime.Now; }
        }

        /// <summary>
        /// Initializes the calendar control hosted by the calendar cell
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="initialFormattedValue"></param>
        /// <param name="dataGridViewCellStyle"></param>
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            // The date is assigned after the base call, so the picker ends up showing the cell's
            // DateTime, not the base class's formatted value.
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            // The cell's Value is expected to be a DateTime when editing starts; a null or DBNull
            // value falls back to the default new-row date.
            var control = this.DataGridView.EditingControl as CalendarEditingControl;

            // Set the value of the editing control
            // to the current column value.
            var value = this.Value;
            control.Value = (value == null || value == DBNull.Value) ? (DateTime)this.DefaultNewRowValue : (DateTime)value;
        }
    }
}
