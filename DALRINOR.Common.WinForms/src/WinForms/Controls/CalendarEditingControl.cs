using System;
using System.Windows.Forms;

namespace DALRINOR.WinForms.Controls
{
	/// <summary>
	/// Editing control the grid hosts while a calendar cell is being edited; the grid supplies the
	/// row index and its own reference through the properties below.
	/// </summary>
	public class CalendarEditingControl : DateTimePicker, IDataGridViewEditingControl
	{
		private DataGridView _DataGridView;
		private bool _ValueChanged;
		private int _RowIndex;

		/// <summary>
		/// The calendar control used by the calendar cell
		/// </summary>
		public CalendarEditingControl()
		{
			// Short format matches the cell's "d" display format, so the editor shows no time of
			// day either.
			Format = DateTimePickerFormat.Short;
		}

        /// <summary>
        /// Gets or sets the formatted value of the editing control
        /// </summary>
        public object EditingControlFormattedValue
        {
            get
            {
                // The text form is the short date in the current culture, so any time of day is
                // lost from the formatted value.
                return this.Value.ToShortDateString();
            }
            set
            {
                // Only strings are applied; other values are ignored. Parsing uses the current
                // culture, matching the getter, and text that is not a date throws
                // FormatException.
                if (value is string)
                {
                    this.Value = DateTime.Parse((string)value);
                }
            }
        }

		/// <summary>
		/// Gets or sets the index of the row containing the cell being edited
		/// </summary>
		public int EditingControlRowIndex
		{
			get
			{
				return _RowIndex;
			}
			set
			{
				_RowIndex = value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the cell contents need to be
		/// repositioned whenever the value changes
		/// </summary>
		public bool RepositionEditingControlOnValueChange
		{
			get
			{
				// The editor's size does not depend on the date, so the grid never has to move it.
				return false;
			}
		}

		/// <summary>
		/// Gets or sets the DataGridView containing the cell being edited
		/// </summary>
		public DataGridView EditingControlDataGridView
		{
            get
            {
                return _DataGridView;
            }
            set
            {
                _DataGridView = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the hosted control's Value property has
        /// changed since it was set by the DataGridViewCell
        /// </summary>
        public bool EditingControlValueChanged
        {
            get
            {
                return _ValueChanged;
            }
            set
            {
                _ValueChanged = value;
            }
        }

        /// <summary>
        /// Gets the cursor used when the mouse pointer is over the containing DataGridView
        /// but not over the hosted control
        /// </summary>
        public Cursor EditingPanelCursor
        {
            get
            {
                return this.Cursor;
            }
        }

        /// <summary>
        /// Applies the specified cell style to the hosted control
        /// </summary>
        /// <param name="dataGridViewCellStyle"></param>
        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            this.Font = dataGridViewCellStyle.Font;
            this.CalendarForeColor = dataGridViewCellStyle.ForeColor;
            // The grid's colours go to the drop-down calendar only, not the picker's text area.
            this.CalendarMonthBackground = dataGridViewCellStyle.BackColor;
        }

        /// <summary>
        /// Gets a value indicating whether a given key is an input key
        /// </summary>
        /// <param name="key"></param>
        /// <param name="dataGridViewWantsInputKey"></param>
        /// <returns></returns>
        public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
        {
            // Modifier flags are masked off, so Shift+Left is still treated as Left.
            var keyCode = key & Keys.KeyCode;
            switch (keyCode)
            {
                // Calendar needs these
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                case Keys.Down:
                case Keys.Home:
                case Keys.End:
                case Keys.PageDown:
                case Keys.PageUp:
                   // Navigation keys stay in the picker so they change the date instead of moving
                   // the grid's current cell.
                   return true;
                
                default:
                   // Any other key goes to the picker only when the grid does not want it.
                   return !dataGridViewWantsInputKey;
            }
        }

        /// <summary>
        /// Gets the formatted value of the editing control
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public object  GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return this.EditingControlFormattedValue;
        }

        /// <summary>
        /// When the value of the hosted control changes, we need to notify the DataGridView
        /// so it can update the value of the cell
        /// </summary>
        /// <param name="eventargs"></param>
        protected override void OnValueChanged(EventArgs eventargs)
        {
            _ValueChanged = true;
            // Marking the cell dirty is what makes the grid commit the picker's date when editing
            // ends.
            this.EditingControlDataGridView.NotifyCurrentCellDirty(true);
            base.OnValueChanged(eventargs);
        }

		/// <summary>
		/// Prepares the control for editing a cell
		/// </summary>
		/// <param name="selectAll"></param>
		public void PrepareEditingControlForEdit(bool selectAll)
		{
		}
	}
}
