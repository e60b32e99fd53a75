using System.Windows.Forms;

using VELVATEC.ZENMEDOR.Core;

namespace VELVATEC.ZENMEDOR.LocalJobManager
{
	/// <summary>
	/// Lets the user pick a local job to check out; a job checked out by someone else is refused.
	/// </summary>
	public class CheckOutJobForm : JobListForm
	{
		private CheckOutJobForm(ContractListFormSettings settings)
			: base("Check Out Local Job", "Check &Out", JobManagerContractListEngine.GetEngine(), 0, settings)
		{
		}

		protected override bool OnAccept(int contractID)
		{
			if (_ContractListControl.ContractCheckedOut && _ContractListControl.CheckedOutByID != CurrentUser.ID)
			{
				MessageBox.Show(this, "The selected Job is checked out by " + CoreDBUtils.GetUserNameForID(_ContractListControl.CheckedOutByID) + ".",
					Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Shows the job list; returns the chosen job's contract ID, or 0 when cancelled.
		/// </summary>
		public static int SelectJobForCheckout(ContractListFormSettings settings)
		{
			using (var frm = new CheckOutJobForm(settings))
			{
				return frm.ShowDialog(HostingWindow) == DialogResult.OK ? frm.SelectedContractID : 0;
			}
		}
	}
}
