/*
 * Dialog for picking a pay item from a list control, which loads its items once the form is shown,
 * using the options passed to the constructors. The list's wait events set a busy flag that blocks
 * closing and disables the select button. Selecting closes with OK only when the chosen item's
 * code is nonzero, after which callers read SelectedPayItem.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DALRINOR.Common.Extensions;
using DALRINOR.Common.Utils;
using DALRINOR.Entity;

namespace VELVATEC.ZENMEDOR.Core
{
	public partial class PayItemSelectForm : ZENMEDORBaseForm
	{
		private bool _IsBizzy;
		private bool _ExcludeMiscCodes;
		private List<string> _LimitSpecYearList;

		public PayItem SelectedPayItem
		{
			get
			{
				var payItem = _PayItemListControl.SelectedPayItem;
				
				// A code of 0 counts as no selection, so callers and both click handlers get null.
				if (payItem.PayItemCode == 0)
					return null;

				return payItem;
			}
		}

		public PayItemSelectForm(bool excludeMiscCodes, List<string> limitSpecYearList)
			: this(excludeMiscCodes)
		{
			_LimitSpecYearList = limitSpecYearList;
		}

		public PayItemSelectForm(bool excludeMiscCodes)
			: this()
		{
			_ExcludeMiscCodes = excludeMiscCodes;
		}

		public PayItemSelectForm()
		{
			InitializeComponent();
		}

		private void Form_FormClosing(object sender, FormClosingEventArgs e)
		{
			// The close is blocked until WaitCompleted clears the flag.
			if (_IsBizzy)
				e.Cancel = true;
		}

		private void Form_Shown(object sender, EventArgs e)
		{
			// When a shorter constructor was used, the spec-year list passed here is null.
			_PayItemListControl.Initialize(_ExcludeMiscCodes, _LimitSpecYearList);
		}

		private void _MenuViewAUP_Click(object sender, EventArgs e)
		{
			try
			{
				if (SelectedPayItem == null)
					return;
				AUPHistoryForm.ShowLookup(SelectedPayItem);
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
		}

		private void _PayItemListControl_WaitCompleted(object sender, EventArgs e)
		{
			ToggleBusy(false);
		}

		private void _PayItemListControl_WaitStarted(object sender, EventArgs e)
		{
			ToggleBusy(true);
		}

		private void _SelectButton_Click(object sender, EventArgs e)
		{
			try
			{
				if (SelectedPayItem == null)
				{
					_ToolTip.Show("You must select a pay item from the list.", this, _SelectButton.Location, 2000);
					return;
				}

				DialogResult = DialogResult.OK;
				Close();
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
		}

		private void ToggleBusy(bool busy)
		{
			this.DoOnUIThread(() =>
				{
					_IsBizzy = busy;
					Cursor = busy ? Cursors.WaitCursor : Cursors.Default;
					_SelectButton.Enabled = !busy;
				});
		}
	}
}
