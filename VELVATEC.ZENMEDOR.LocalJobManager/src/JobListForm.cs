using System;
using System.Windows.Forms;

using DALRINOR.Common.Utils;
using VELVATEC.ZENMEDOR.Core;

namespace VELVATEC.ZENMEDOR.LocalJobManager
{
	/// <summary>
	/// The job list dialog the local job windows share (new, open, delete, check out, check in,
	/// undo check out): the contract list of the given engine with an action and a cancel button.
	/// </summary>
	public class JobListForm : ZENMEDORBaseForm
	{
		#region Private Data Members

		private readonly ContractListEngine _Engine;
		/// <summary>
		/// Passed unchanged to the list control; the shown dialogs pass 0, -1 or the current user's
		/// ID.
		/// </summary>
		private readonly int _CurrentUserID;
		private readonly ContractListFormSettings _Settings;

		private TableLayoutPanel _TableLayoutPanel;
		protected ContractListControl _ContractListControl;
		protected Button _OKButton;
		private Button _CancelButton;

		#endregion

		#region Constructor

		protected JobListForm(string title, string okText, ContractListEngine engine, int currentUserID, ContractListFormSettings settings)
		{
			_Engine = engine;
			_CurrentUserID = currentUserID;
			_Settings = settings;

			InitializeComponent();

			Text = title;
			_OKButton.Text = okText;
			// The list is filled on Shown rather than in the constructor, so the wait cursor and
			// any error appear over a visible dialog.
			Shown += Form_Shown;
		}

		#endregion

		#region Properties

		/// <summary>
		/// The contract (job) chosen in the list; 0 when none.
		/// </summary>
		public int SelectedContractID
		{
			get { return _ContractListControl.SelectedContractID; }
		}

		/// <summary>
		/// The current user of the program.
		/// </summary>
		protected static ZENMEDORUserInfo CurrentUser
		{
			get { return CoreDBUtils.ZENMEDOROverseer.UserInfo; }
		}

		protected static IWin32Window HostingWindow
		{
			get { return CoreDBUtils.ZENMEDOROverseer.HostingWindow; }
		}

		#endregion

		#region Event Handlers

		private void Form_Shown(object sender, EventArgs e)
		{
			try
			{
				Cursor = Cursors.WaitCursor;
				_ContractListControl.Initialize(_Engine, _CurrentUserID, _Settings);
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		private void _OKButton_Click(object sender, EventArgs e)
		{
			try
			{
				// 0 is what the list control gives when no row is chosen.
				if (SelectedContractID == 0)
				{
					MessageBox.Show(this, "Select a Job first.", Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return;
				}

				// DialogResult is set only after OnAccept succeeds. An exception from OnAccept is
				// shown and leaves the dialog open.
				if (!OnAccept(SelectedContractID))
					return;

				DialogResult = DialogResult.OK;
				Close();
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Does the dialog's work on the chosen contract; false keeps the dialog open.
		/// </summary>
		protected virtual bool OnAccept(int contractID)
		{
			return true;
		}

		/// <summary>
		/// Asks the open windows of the contract to close; false when one refused.
		/// </summary>
		protected static bool CloseOpenContract(int contractID)
		{
			var e = new System.ComponentModel.CancelEventArgs();
			CoreDBUtils.ZENMEDOROverseer.RequestCloseContract(contractID, e);
			// A single handler setting Cancel is enough to keep the contract open.
			return !e.Cancel;
		}

		#endregion

		#region Designer

		private void InitializeComponent()
		{
			_TableLayoutPanel = new TableLayoutPanel();
			_ContractListControl = new ContractListControl();
			_OKButton = new Button();
			_CancelButton = new Button();
			_TableLayoutPanel.SuspendLayout();
			SuspendLayout();
			//
			// _TableLayoutPanel
			//
			_TableLayoutPanel.ColumnCount = 3;
			_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			_TableLayoutPanel.Controls.Add(_ContractListControl, 0, 0);
			_TableLayoutPanel.Controls.Add(_OKButton, 1, 1);
			_TableLayoutPanel.Controls.Add(_CancelButton, 2, 1);
			_TableLayoutPanel.SetColumnSpan(_ContractListControl, 3);
			_TableLayoutPanel.Dock = DockStyle.Fill;
			_TableLayoutPanel.Name = "_TableLayoutPanel";
			_TableLayoutPanel.RowCount = 2;
			_TableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			_TableLayoutPanel.RowStyles.Add(new RowStyle());
			//
			// _ContractListControl
			//
			_ContractListControl.Dock = DockStyle.Fill;
			_ContractListControl.Name = "_ContractListControl";
			//
			// _OKButton
			//
			_OKButton.AutoSize = true;
			_OKButton.Image = Properties.Resources.accept;
			_OKButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			_OKButton.TextImageRelation = TextImageRelation.ImageBeforeText;
			_OKButton.MinimumSize = new System.Drawing.Size(75, 25);
			_OKButton.Name = "_OKButton";
			_OKButton.Click += new EventHandler(_OKButton_Click);
			//
			// _CancelButton
			//
			_CancelButton.AutoSize = true;
			_CancelButton.DialogResult = DialogResult.Cancel;
			_CancelButton.Image = Properties.Resources.cancel;
			_CancelButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			_CancelButton.TextImageRelation = TextImageRelation.ImageBeforeText;
			_CancelButton.MinimumSize = new System.Drawing.Size(75, 25);
			_CancelButton.Name = "_CancelButton";
			_CancelButton.Text = "Cancel";
			//
			// JobListForm
			//
			AcceptButton = _OKButton;
			CancelButton = _CancelButton;
			ClientSize = new System.Drawing.Size(760, 480);
			Controls.Add(_TableLayoutPanel);
			Icon = Properties.Resources.book_edit_icon;
			MinimizeBox = false;
			Name = "JobListForm";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			_TableLayoutPanel.ResumeLayout(false);
			_TableLayoutPanel.PerformLayout();
			ResumeLayout(false);
		}

		#endregion
	}
}
