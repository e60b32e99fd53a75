using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace DALRINOR.WinForms.Controls
{
    /// <summary>
    /// A custom DataGridViewColumn that hosts a calendar instead of a textbox
    /// </summary>
    public class DataGridCalendarColumn : DataGridViewColumn
    {
        /// <summary>
        /// A custom DataGridViewColumn that hosts a calendar instead of a text box
        /// </summary>
        public DataGridCalendarColumn()
            : base(new DataGridViewCalendarCell())
        {
        }

        /// <summary>
        /// Sets the CellTemplate to a DataGridViewCalendarCell
        /// Throws an InvalidCastException if it is not
        /// </summary>
        public override DataGridViewCell CellTemplate
        {
            // The template is returned as stored by the base class, without a cast to the calendar
            // cell type.
            [DebuggerStepThrough]
            get
            {
                DataGridViewCell baseTemplate = base.CellTemplate;
                return baseTemplate;
            }
            set
            {
                // Ensure that the cell used for the template is a CalendarCell.
                if ((value != null) &&
                    !value.GetType().IsAssignableFrom(typeof(DataGridViewCalendarCell)))
                {
                    throw new InvalidCastException("Must be a " +
                        typeof(DataGridViewCalendarCell).Name);
                }
                // Reached when the type check passes or when value is null; null goes to the base
                // class unchecked.
                base.CellTemplate = value;
            }
        }
    }
}
