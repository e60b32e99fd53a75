using System.Windows.Forms;

using VELVATEC.ZENMEDOR.Core;

namespace VELVATEC.ZENMEDOR.LocalJobManager
{
	/// <summary>
	/// Lets the user pick an existing local job to open.
	/// </summary>
	public class OpenJobForm : JobListForm
	{
		private OpenJobForm(ContractListFormSettings settings)
			: base("Open Local Job", "&Open", JobManagerContractListEngine.GetEngine(), 0, settings)
		{
		}

		/// <summary>
		/// Shows the job list; returns the chosen job's contract ID, or 0 when cancelled.
		/// </summary>
		public static int SelectJob(ContractListFormSettings settings)
		{
			using (var frm = new OpenJobForm(settings))
			{
				return frm.ShowDialog(HostingWindow) == DialogResult.OK ? frm.SelectedContractID : 0;
			}
		}
	}
}
