using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DALRINOR.WinForms.Controls;


namespace DALRINOR.Common.WinForms
{
	///<summary>
	/// This form is shown as a dialog to allow the user to pick a 
	/// <seealso cref="TimeSpan"/> with customization options.
	///</summary>
	public partial class TimeSpanForm : DALRINORBaseForm
	{
		///<summary>
		/// List of supported <seealso cref="TimeSpan"/>'s the function of this form can be.
		///</summary>
		[Flags]
		public enum TimeSpans
		{
			/// <summary>
			/// Values are distinct powers of two so units can be combined into one mask. Unknown
			/// (0) means no unit, and the entry points reject it.
			/// </summary>
			Unknown = 0,
			Milliseconds = 1,
			Seconds = 2,
			Minutes = 4,
			Hours = 8,
			Days = 16
		}
		private BindingList<TimeSpans> _TimeSpanTypes;

		#region Interface
		///<summary>
		/// Gets a timespan from the user.
		///</summary>
		///<param name="timeSpan">The resulting timespan, if the user cancels <paramref name="timeSpan"/> is set to zero."/></param>
		///<returns>A <see cref="DialogResult"/> object.</returns>
		///<remarks>All <see cref="TimeSpans"/> are offered, with <see cref="TimeSpans.Seconds"/> as the default.</remarks>
		public static DialogResult GetTimeSpan(out TimeSpan timeSpan)
		{
			// Offers every unit, starts at 0 and selects seconds.
			return GetTimeSpan(null, TimeSpans.Milliseconds | TimeSpans.Seconds | TimeSpans.Minutes | TimeSpans.Hours | TimeSpans.Days, 0, TimeSpans.Seconds, out timeSpan);
		}

		///<summary>
		/// Gets a timespan from the user.
		///</summary>
		///<param name="ownerWindow">Form(<see cref="IWin32Window"/>) that owns this modal dialog.</param>
		///<param name="timeSpan">The resulting timespan, if the user cancels <paramref name="timeSpan"/> is set to zero."/></param>
		///<returns>A <see cref="DialogResult"/> object.</returns>
		///<remarks>All <see cref="TimeSpans"/> are offered, with <see cref="TimeSpans.Seconds"/> as the default.</remarks>
		public static DialogResult GetTimeSpan(IWin32Window ownerWindow, out TimeSpan timeSpan)
		{
			return GetTimeSpan(ownerWindow, TimeSpans.Milliseconds | TimeSpans.Seconds | TimeSpans.Minutes | TimeSpans.Hours | TimeSpans.Days, 0, TimeSpans.Seconds, out timeSpan);
		}

		///<summary>
		/// Gets a timespan from the user using only the specified <see cref="TimeSpans"/>.
		///</summary>
		///<param name="timespanTypes">Type of <seealso cref="TimeSpans"/> to use, if more than one type is specified users will have the option of choosing between the specified time spans.</param>
		///<param name="timeSpan">The resulting timespan, if the user cancels <paramref name="timeSpan"/> is set to zero."/></param>
		///<returns>A <see cref="DialogResult"/> object.</returns>
		///<remarks>The default <see cref="TimeSpans"/> will be the first in the list of <seealso cref="TimeSpans"/> enums found.</remarks>
		public static DialogResult GetTimeSpan(TimeSpans timespanTypes, out TimeSpan timeSpan)
		{
			TimeSpans ts;
			// Units are tested from smallest to largest, so the default is the smallest unit
			// offered. A mask with no known unit throws.
			if((timespanTypes & TimeSpans.Milliseconds) == TimeSpans.Milliseconds)
				ts = TimeSpans.Milliseconds;
			else if((timespanTypes & TimeSpans.Seconds) == TimeSpans.Seconds)
				ts = TimeSpans.Seconds;
			else if((timespanTypes & TimeSpans.Minutes) == TimeSpans.Minutes)
				ts = TimeSpans.Minutes;
			else if((timespanTypes & TimeSpans.Hours) == TimeSpans.Hours)
				ts = TimeSpans.Hours;
			else if((timespanTypes & TimeSpans.Days) == TimeSpans.Days)
				ts = TimeSpans.Days;
			else
				throw new ArgumentOutOfRangeException("defaultTimeValue must be greater than zero.");

			// Starts at 0 in the chosen default unit, with no owner window.
			return GetTimeSpan(null, timespanTypes, 0, ts, out timeSpan);
		}


		///<summary>
		/// Gets a timespan from the user using only the specified <see cref="TimeSpans"/> with a default value.
		///</summary>
		///<param name="ownerWindow">Form(<see cref="IWin32Window"/>) that owns this modal dialog.</param>
		///<param name="timespanTypes">Type of <seealso cref="TimeSpans"/> to use, if more than one type is specified users will have the option of choosing between the specified time spans.</param>		
		///<param name="defaultTimeValue">Default value to use.</param>
		///<param name="defaultTimeSpanType">Specifies what the value of <paramref name="defaultTimeValue"/> is.</param>
		///<param name="timeSpan">The resulting timespan, if the user cancels <paramref name="timeSpan"/> is set to zero."/></param>
		///<returns>A <see cref="DialogResult"/> object.</returns>
		///<remarks>This function does a simple conversion of <paramref name="defaultTimeValue"/> into a <seealso cref="TimeSpan"/> using the 
		/// <seealso cref="TimeSpans"/> provided by <paramref name="defaultTimeSpanType"/>.</remarks>
		public static DialogResult GetTimeSpan(IWin32Window ownerWindow, TimeSpans timespanTypes, int defaultTimeValue, TimeSpans defaultTimeSpanType, out TimeSpan timeSpan)
		{
			if(timespanTypes == TimeSpans.Unknown)
				throw new ArgumentException("TimeSpans.Unknown is not a valid choice.");

			// An Unknown default (0) also passes this check, because any mask ANDed with 0 gives
			// 0.
			if((timespanTypes & defaultTimeSpanType) != defaultTimeSpanType)
				throw new ArgumentException("defaultTimeSpanType does not appear in timespanTypes");

			if(defaultTimeValue < 0)
				throw new ArgumentOutOfRangeException("defaultTimeValue must be greater than zero.");

			// TimeSpan has to be read inside the using block, while the form's controls still
			// exist.
			using(TimeSpanForm form = new TimeSpanForm(timespanTypes, defaultTimeValue, defaultTimeSpanType))
			{
				DialogResult result = form.ShowDialog(ownerWindow);
				// Any result other than OK, including closing the window, yields zero.
				if(result == DialogResult.OK)
					timeSpan = form.TimeSpan;
				else
					timeSpan = TimeSpan.Zero;

				return result;
			}
		}
		#endregion

		private TimeSpanForm()
		{
			this.InitializeComponent();
		}

		private TimeSpanForm(TimeSpans timespanTypes, int defaultTimeValue, TimeSpans defaultTimeSpanType)
			: this()
		{
			// These checks are repeated so the constructor holds its own preconditions, apart from
			// the static entry.
			if(timespanTypes == TimeSpans.Unknown)
				throw new ArgumentException("TimeSpans.Unknown is not a valid choice.");

			if((timespanTypes & defaultTimeSpanType) != defaultTimeSpanType)
				throw new ArgumentException("defaultTimeSpanType does not appear in timespanTypes");

			// The list is always ordered from milliseconds to days, whatever order the caller
			// combined the flags in.
			this._TimeSpanTypes = new BindingList<TimeSpans>();
			if((timespanTypes & TimeSpans.Milliseconds) == TimeSpans.Milliseconds)
				this._TimeSpanTypes.Add(TimeSpans.Milliseconds);
			if((timespanTypes & TimeSpans.Seconds) == TimeSpans.Seconds)
				this._TimeSpanTypes.Add(TimeSpans.Seconds);
			if((timespanTypes & TimeSpans.Minutes) == TimeSpans.Minutes)
				this._TimeSpanTypes.Add(TimeSpans.Minutes);
			if((timespanTypes & TimeSpans.Hours) == TimeSpans.Hours)
				this._TimeSpanTypes.Add(TimeSpans.Hours);
			if((timespanTypes & TimeSpans.Days) == TimeSpans.Days)
				this._TimeSpanTypes.Add(TimeSpans.Days);

			this._TimeUnitsCombobox.DataSource = this._TimeSpanTypes;
			// DataSource must be assigned before SelectedItem, or the default unit is not yet in
			// the list to select.
			this._TimeUnitsCombobox.SelectedItem = defaultTimeSpanType;

			// NumericUpDown rejects values outside its 0 to 100000 range, so a default above
			// 100000 throws here even though the static entry only rejects negatives.
			this._TimeUpDown.Value = defaultTimeValue;
		}

		///<summary>
		/// Gets a <see cref="TimeSpan"/> represented be the user input to this form.
		///</summary>
		public TimeSpan TimeSpan
		{
			get
			{
				TimeSpans ts = (TimeSpans)this._TimeUnitsCombobox.SelectedItem;
				// The value comes from the control's text, which the designer limits to 0 through
				// 100000. 100000 days is about 274 years, which still fits in a TimeSpan.
				double value = Double.Parse(this._TimeUpDown.Text);
				switch(ts)
				{
					case TimeSpans.Milliseconds:
						return TimeSpan.FromMilliseconds(value);
					case TimeSpans.Seconds:
						return TimeSpan.FromSeconds(value);
					case TimeSpans.Minutes:
						return TimeSpan.FromMinutes(value);
					case TimeSpans.Hours:
						return TimeSpan.FromHours(value);
					case TimeSpans.Days:
						return TimeSpan.FromDays(value);
					// Unknown is never added to the list, so this only guards against other
					// values.
					default:
					case TimeSpans.Unknown:
						return System.TimeSpan.Zero;
				}
			}
		}

		#region Event Handlers
		private void TimeSpanForm_Load(object sender, System.EventArgs e)
		{
			DALRINOR.WinForms.Controls.Utilities.ScaleFormControlImages(this);
		}
		#endregion
	}
}
