using System.Windows.Forms;

using DALRINOR.Common.DB.PCL;
using VELVATEC.ZENMEDOR.Core;

namespace VELVATEC.ZENMEDOR.LocalJobManager
{
	/// <summary>
	/// Deletes a local job (its items, postings, pay estimates and contract modifications); the
	/// contract itself stays. A job checked out by another user is refused.
	/// </summary>
	public class DeleteJobForm : JobListForm
	{
		public DeleteJobForm(ContractListFormSettings settings)
			: base("Delete Local Job", "&Delete", JobManagerContractListEngine.GetEngine(), 0, settings)
		{
			_OKButton.Image = Properties.Resources.Delete;
		}

		protected override bool OnAccept(int contractID)
		{
			if (_ContractListControl.ContractCheckedOut && _ContractListControl.CheckedOutByID != CurrentUser.ID)
			{
				MessageBox.Show(this, "The selected Job is checked out by " + CoreDBUtils.GetUserNameForID(_ContractListControl.CheckedOutByID) + " and cannot be deleted.",
					Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}

			if (MessageBox.Show(this, "Delete the selected Job and all of its postings, pay estimates and contract modifications?", Text,
					MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
				return false;

			if (!CloseOpenContract(contractID))
				return false;

			DALUtils.Procs.ExecuteNonQuery(CoreDBUtils.DBConnectionProvider, "dbo.JOB_DeleteJob", "@ContractID", contractID);
			return true;
		}
	}
}
