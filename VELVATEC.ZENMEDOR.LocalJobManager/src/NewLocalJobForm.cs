using System.Collections.Generic;
using System.Windows.Forms;

using DALRINOR.Common.WinForms;
using VELVATEC.ZENMEDOR.Core;

namespace VELVATEC.ZENMEDOR.LocalJobManager
{
	/// <summary>
	/// Creates a local job from a contract: pick the contract, then the bidder (or the awarded
	/// vendor) and the projects in NewLocalJobOptionsForm; the job is created checked out to the
	/// current user.
	/// </summary>
	public class NewLocalJobForm : JobListForm
	{
		private NewLocalJobForm(ContractListFormSettings settings)
			: base("New Local Job", "&Next", JobManagerContractListEngine.GetEngineForCreateNew(), 0, settings)
		{
		}

		/// <summary>
		/// Walks the user through creating a job; returns the contract loaded with its new job, or
		/// null when cancelled.
		/// </summary>
		public static Contract CreateNewLocalJob(ContractListFormSettings settings)
		{
			int contractID;
			using (var frm = new NewLocalJobForm(settings))
			{
				if (frm.ShowDialog(HostingWindow) != DialogResult.OK)
					return null;
				contractID = frm.SelectedContractID;
			}

			Contract contract = Contract.Load(contractID);
			if (contract == null)
				return null;

			if (contract.Job != null)
			{
				MessageBox.Show(HostingWindow, "A Local Job already exists for Contract " + contract.ContractNumber + ".", "New Local Job", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return null;
			}

			string bidderID;
			string awardedVendorID;
			List<int> excludedProjectIDs;
			if (!NewLocalJobOptionsForm.GetOptions(contract, out bidderID, out awardedVendorID, out excludedProjectIDs))
				return null;

			int userID = CurrentUser.ID;
			using (var frm = new LongProcessRunnerForm(delegate()
			{
				Job.CreateJob(contractID, userID, excludedProjectIDs, bidderID, awardedVendorID);
			}, "Creating Local Job..."))
			{
				frm.ShowDialog(HostingWindow);
			}

			// No job after the runner means its creation failed (the runner has shown the error).
			contract = Contract.Load(contractID);
			return (contract != null && contract.Job != null) ? contract : null;
		}
	}
}
