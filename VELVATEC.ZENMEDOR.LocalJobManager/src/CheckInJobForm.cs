using System.Windows.Forms;

using DALRINOR.Common.DB.PCL;
using VELVATEC.ZENMEDOR.Core;

namespace VELVATEC.ZENMEDOR.LocalJobManager
{
	/// <summary>
	/// Checks in a local job: the user's own checked-out jobs, or (administrator) anyone's.
	/// The job's open window is closed first.
	/// </summary>
	public class CheckInJobForm : JobListForm
	{
		private CheckInJobForm(ContractListFormSettings settings, bool adminMode)
			: base(adminMode ? "Administrator Check In Local Job" : "Check In Local Job", "Check &In",
				adminMode ? JobManagerContractListEngine.GetEngineForAdminCheckInUndo() : JobManagerContractListEngine.GetEngineForCheckInUndo(CurrentUser.ID),
				adminMode ? -1 : CurrentUser.ID, settings)
		{
		}

		protected override bool OnAccept(int contractID)
		{
			if (!CloseOpenContract(contractID))
				return false;

			// The job lists read the job's own check-out columns.
			DALUtils.Inline.ExecuteNonQuery(CoreDBUtils.DBConnectionProvider,
				"UPDATE dbo.Job SET Server_CheckedOut=0, Server_User=NULL WHERE ContractID=@ContractID", "@ContractID", contractID);
			MessageBox.Show(this, "The Job has been checked in.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
			return true;
		}

		public static void Show(ContractListFormSettings settings)
		{
			using (var frm = new CheckInJobForm(settings, false))
				frm.ShowDialog(HostingWindow);
		}

		public static void ShowAdmin(ContractListFormSettings settings)
		{
			using (var frm = new CheckInJobForm(settings, true))
				frm.ShowDialog(HostingWindow);
		}
	}
}
