using System.Windows.Forms;

using DALRINOR.Common.DB.PCL;
using VELVATEC.ZENMEDOR.Core;

namespace VELVATEC.ZENMEDOR.LocalJobManager
{
	/// <summary>
	/// Undoes the check out of a local job: the user's own checked-out jobs, or (administrator)
	/// anyone's. The job's open window is closed first.
	/// </summary>
	public class UndoCheckOutJobForm : JobListForm
	{
		private UndoCheckOutJobForm(ContractListFormSettings settings, bool adminMode)
			: base(adminMode ? "Administrator Undo Check Out" : "Undo Check Out", "&Undo Check Out",
				adminMode ? JobManagerContractListEngine.GetEngineForAdminCheckInUndo() : JobManagerContractListEngine.GetEngineForCheckInUndo(CurrentUser.ID),
				adminMode ? -1 : CurrentUser.ID, settings)
		{
		}

		protected override bool OnAccept(int contractID)
		{
			if (MessageBox.Show(this, "Undo the check out of the selected Job?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
				return false;

			if (!CloseOpenContract(contractID))
				return false;

			// The job lists read the job's own check-out columns.
			DALUtils.Inline.ExecuteNonQuery(CoreDBUtils.DBConnectionProvider,
				"UPDATE dbo.Job SET Server_CheckedOut=0, Server_User=NULL WHERE ContractID=@ContractID", "@ContractID", contractID);
			return true;
		}

		public static void Show(ContractListFormSettings settings)
		{
			using (var frm = new UndoCheckOutJobForm(settings, false))
				frm.ShowDialog(HostingWindow);
		}

		public static void ShowAdmin(ContractListFormSettings settings)
		{
			using (var frm = new UndoCheckOutJobForm(settings, true))
				frm.ShowDialog(HostingWindow);
		}
	}
}
