/*
 * A WinForms dialog for browsing the folders of a SQL Server machine through SMO calls, with an
 * option to pick or type a backup file name. Load adds each server drive as a root node. Shown
 * adds one level of subfolders under every drive and then expands toward the default folder or the
 * server's backup directory. BeforeExpand then loads the next level ahead of the user. Folder
 * nodes keep their full path in Name and file nodes keep an empty Name, which is how selection
 * tells them apart.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DALRINOR.Common.PCL.UtilityTypes;
using DALRINOR.Common.Utils;
using DALRINOR.Common.WinForms;
using DALRINOR.Entity.Storage.TSQL;
using Microsoft.SqlServer.Management.Smo;
using DALRINOR.WinForms.Controls;

namespace VELVATEC.Common.DB
{
	public class SqlServerFolderForm : DALRINORBaseForm
	{
		#region Form Variables

		SqlServerConnectionInfo _ConnectionInfo;
		Server _Server;
		string _defaultFolder;

		bool _ShowBackupFiles;
		/// <summary>
		/// Full paths of known backup files. It is set only by GetBackupFilesList, which the
		/// constructor calls only when files are shown, and AddFilesToTreeNode appends to it.
		/// </summary>
		List<string> _BackupFiles;
		/// <summary>
		/// Distinct directory parts of _BackupFiles, used as a quick test before scanning every
		/// file for one folder.
		/// </summary>
		List<string> _BackupFilePaths;

		#endregion
		#region Windows Form Designer generated variables

		private TableLayoutPanel _TableLayoutPanel;
		private Label _LabelSelectFile;
		private TreeView _FolderTreeView;
		private ImageList _StupidImageListReqByTvw;
		private Label _LabelSelectedPath;
		private Label _LabelFileName;
		private Button _OKButton;
		private Button _CancelButton;
		private Panel _DividerPanel;
		private TextBox _FilenameTextBox;
		private TextBox _SelectedPathTextBox;
		private System.ComponentModel.IContainer components = null;

		#endregion
		#region Constructors

		private SqlServerFolderForm()
		{
			// This call is required by the Windows Form Designer.
			this.InitializeComponent();
			// Scales the icon size with DPI: at 144 DPI, 144*16/96 gives 24x24 icons.
			if (base.DeviceDpi > 96)
			{
				_StupidImageListReqByTvw.ImageSize = new System.Drawing.Size(base.DeviceDpi * 16 / 96, base.DeviceDpi * 16 / 96);
			}
			// Add order sets the indexes: folder is 0, the tree's default, and page is 1, which
			// file nodes use.
			_StupidImageListReqByTvw.Images.Add("folder.png", VELVATEC.Common.DB.Properties.Resources.folder);
			_StupidImageListReqByTvw.Images.Add("page.png", VELVATEC.Common.DB.Properties.Resources.page);
		}

		public SqlServerFolderForm(SqlServerConnectionInfo connectionInfo, string defaultFolder)
			: this(connectionInfo, defaultFolder, false)
		{
		}

		public SqlServerFolderForm(SqlServerConnectionInfo connectionInfo, string defaultFolder, bool folderSelectionOnly)
			: this(connectionInfo, defaultFolder, string.Empty, !folderSelectionOnly)
		{
		}

		public SqlServerFolderForm(SqlServerConnectionInfo connectionInfo, string defaultFolder , string backupFileName)
			: this(connectionInfo, defaultFolder, backupFileName, true)
		{
		}

		public SqlServerFolderForm(SqlServerConnectionInfo connectionInfo, string defaultFolder, string backupFileName, bool showBackupFiles)
			: this()
		{
			_ConnectionInfo = connectionInfo;

			// Chooses the SMO login: integrated security, or the stored user name and password.
			if(connectionInfo.UseWindowsAuthentication)
			{
				_Server = SMO.GetSMOServer(connectionInfo.Server);
			}
			else
			{
				_Server = SMO.GetSMOServer(connectionInfo.Server, connectionInfo.Username, connectionInfo.Password);
			}

			// Must be set before GetBackupFilesList, because that method checks the flag first.
			_ShowBackupFiles = showBackupFiles;
			if(_ShowBackupFiles)
			{
				GetBackupFilesList();
			}
			_FilenameTextBox.Text = backupFileName;
			_defaultFolder = defaultFolder;

			_LabelFileName.Visible = showBackupFiles;
			_FilenameTextBox.Visible = showBackupFiles;
			_ShowBackupFiles = showBackupFiles;
		}

		#endregion
		#region Public Methods

		public string BackupFilename
		{
			// Empty unless both a folder and a name are present; "D:\Backups" with "db.bak" gives
			// "D:\Backups\db.bak".
			get
			{
				string fname = string.Empty;
				if(!string.IsNullOrEmpty(_SelectedPathTextBox.Text) && !string.IsNullOrEmpty(_FilenameTextBox.Text))
				{
					fname = System.IO.Path.Combine(_SelectedPathTextBox.Text, _FilenameTextBox.Text);
				}
				return fname;
			}
		}

		public bool BackupFileExists
		{
			// Compares against full paths with the list's default comparer, so case must match
			// exactly.
			get { return _BackupFiles.Contains(this.BackupFilename); }
		}

		public string SelectedFolder
		{
			get { return _SelectedPathTextBox.Text; }
		}

		#endregion
		#region Event Handlers

		void _FolderTreeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			TreeNode node = e.Node;
			// An empty Name marks a file node: its text fills the file box and its parent's Name
			// gives the folder. A folder node changes only the path and leaves any typed file name
			// alone.
			if(string.IsNullOrEmpty(node.Name))
			{
				if(_ShowBackupFiles)
				{
					_FilenameTextBox.Text = node.Text;
				}
				_SelectedPathTextBox.Text = node.Parent.Name;
			}
			else
			{
				_SelectedPathTextBox.Text = node.Name;
			}
		}

		void _FolderTreeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			try
			{
				System.Windows.Forms.Application.UseWaitCursor = true;

				// Children already exist one level ahead, so this loads the grandchildren, which
				// makes expand markers appear. A child that already has nodes is skipped so
				// repeated expands add no duplicates, and file nodes fail IsPathRooted because
				// their Name is empty.
				foreach(TreeNode node in e.Node.Nodes)
				{
					if((node.Nodes.Count == 0) && System.IO.Path.IsPathRooted(node.Name))
					{
						LoadFolderNodes(node);
						if(_ShowBackupFiles)
						{
							this.AddFilesToTreeNode(node);
						}
					}
				}
			}
			catch(Exception exc)
			{
				CommonUtils.DisplayException(exc, this);
			}
			finally
			{
				System.Windows.Forms.Application.UseWaitCursor = false;
			}
		}

		void DatabaseBackupFolderForm_Load(object sender, EventArgs e)
		{
			try
			{
				Utilities.ScaleFormControlImages(this);

				DataTable drives = SMO.ListServerDrives(_Server);
				foreach(DataRow row in drives.Rows)
				{
					// Each drive name is both key and text, and deeper paths are built from this
					// key.
					_FolderTreeView.Nodes.Add(row["Name"].ToString(), row["Name"].ToString());
				}
			}
			catch(Exception exc)
			{
				CommonUtils.DisplayException(exc, this);
			}
		}

		void DatabaseBackupFolderForm_Shown(object sender, EventArgs e)
		{
			try
			{
				// No drives means Load failed or found none, so there is nothing to expand.
				if(_FolderTreeView.Nodes.Count == 0)
				{
					return;
				}

				System.Windows.Forms.Application.UseWaitCursor = true;
	
				// Fills the first level under every drive; the Expand calls that follow raise
				// BeforeExpand, which loads the levels below.
				LoadFolderNodes(null);
				ExpandTreeToBackupFolder();
			}
			finally
			{
				System.Windows.Forms.Application.UseWaitCursor = false;
			}
		}

		void _OKButton_Click(object sender, EventArgs e)
		{
			if(string.IsNullOrEmpty(_SelectedPathTextBox.Text))
			{
				MessageBox.Show(this, "You must select a backup folder.", "Backup Folder", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}

			// When files are shown a name is required, and its lower-cased extension must be .bak,
			// .trn or none: "db.BAK" passes, "db.zip" is refused.
			if(_ShowBackupFiles && string.IsNullOrEmpty(_FilenameTextBox.Text))
			{
				MessageBox.Show(this, "You must select/enter a backup file.", "Backup Folder", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}
			else
			{
				if(_ShowBackupFiles)
				{
					// These are the required extensions for database or log backups...
					string fileExt = System.IO.Path.GetExtension(_FilenameTextBox.Text).ToLower();
					if((fileExt != ".bak") && (fileExt != ".trn") && (!string.IsNullOrEmpty(fileExt)))
					{
						MessageBox.Show(this, "Backup Filename must have either no extension or a .bak or .trn extension.", "Backup File", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						return;
					}
				}
			}

			this.DialogResult = DialogResult.OK;
			this.Close();
		}
		#endregion
		#region Private Methods

		void AddFilesToTreeNode(TreeNode node)
		{
			if(!_ShowBackupFiles)
			{
				return;
			}

			// Keyed and sorted by bare file name, so the names merged from both sources appear
			// alphabetically.
			SortedList<string, string> fileList = new SortedList<string, string>();
			// Files already known from the server's backup list for this exact folder (case
			// ignored) are collected first.
			if(_BackupFilePaths.Contains(node.Name, new CaselessStringComparer())) // this node contains filenames that we know about...
			{
				foreach(string fname in _BackupFiles)
				{
					if(string.Equals(System.IO.Path.GetDirectoryName(fname), node.Name, StringComparison.OrdinalIgnoreCase))
					{
						fileList.Add(System.IO.Path.GetFileName(fname), System.IO.Path.GetFileName(fname));
					}
				}
			}

			// and need to get the directory from the server and add them just in case....

			List<string> fnames = SMO.ListServerFiles(_ConnectionInfo, node.Name);
			if(fnames.Count > 0)
			{
				foreach(string fname in fnames)
				{
					// Only names not yet known are added, and they are also appended to
					// _BackupFiles so BackupFileExists and later expands see them.
					if(!_BackupFiles.Contains(System.IO.Path.Combine(node.Name, fname), new CaselessStringComparer()))
					{
						fileList.Add(System.IO.Path.GetFileName(fname), System.IO.Path.GetFileName(fname));
						_BackupFiles.Add(System.IO.Path.Combine(node.Name, fname));
					}
				}
			}

			foreach(string fname in fileList.Keys)
			{
				// File nodes get an empty key and the page image, the marker AfterSelect and
				// BeforeExpand rely on.
				TreeNode newNode = node.Nodes.Add(string.Empty, fname, 1);
				newNode.SelectedImageIndex = 1;
			}
		}

		void ExpandTreeToBackupFolder()
		{
			try
			{
				string folder = string.Empty;
				if(!string.IsNullOrEmpty(_defaultFolder))
				{
					folder = _defaultFolder;
				}
				else
				{
					folder = _Server.BackupDirectory;
				}

				// The path is rebuilt part by part, so "D:\Backups\Sql" looks up "D:", then
				// "D:\Backups", then "D:\Backups\Sql", matching the keys LoadFolderNodes creates.
				string[] splitPath = folder.Split(System.IO.Path.DirectorySeparatorChar);

				string buildPath = string.Empty;
				TreeNode node = null;
				foreach(string part in splitPath)
				{
					if(!string.IsNullOrEmpty(part))
					{
						if(!string.IsNullOrEmpty(buildPath))
						{
							buildPath += System.IO.Path.DirectorySeparatorChar;
						}
						buildPath += part;
						if(node == null)
						{
							node = _FolderTreeView.Nodes[buildPath];
						}
						else
						{
							node = node.Nodes[buildPath];
						}
						if(node != null)
						{
							// Expanding each level raises BeforeExpand, loading the next level so
							// the following lookup can find its child.
							node.Expand();
						}
					}
				}

				if(node != null)
				{
					_FolderTreeView.SelectedNode = node;
				}
			}
			catch(Exception ex)
			{
				// Failures are only traced, so a bad path just leaves the tree unexpanded and the
				// dialog usable.
				System.Diagnostics.Trace.WriteLine(
					"Swallowed exception (" + ex.GetType().Name
					+ ") Expanding Tree to Backup Folder: " + ex.ToString(), typeof(SqlServerFolderForm).Name);
			}
		}

		void GetBackupFilesList()
		{
			if(!_ShowBackupFiles)
			{
				_BackupFiles = new List<string>();
				_BackupFilePaths = new List<string>();
				return;
			}

			try
			{
				_BackupFiles = SMO.ListBackupFiles(_Server);
				_BackupFilePaths = _BackupFiles.Select(f => System.IO.Path.GetDirectoryName(f)).Distinct().ToList();
			}
			catch(Exception exc)
			{
				CommonUtils.DisplayException(exc, this);
				// On failure the lists are empty rather than null, so later Contains calls still
				// work.
				_BackupFiles = new List<string>();
				_BackupFilePaths = new List<string>();
			}
		}

		void LoadFolderNodes(TreeNode node)
		{
			try
			{
				// A null node means every drive root; drive children are joined with the
				// separator, while deeper children use Path.Combine.
				if(node == null)
				{
					foreach(TreeNode pnode in _FolderTreeView.Nodes)
					{
						DataTable folders = SMO.ListServerFolders(_Server, pnode.Name);
						foreach(DataRow row in folders.Rows)
						{
							pnode.Nodes.Add(pnode.Name + System.IO.Path.DirectorySeparatorChar + row["Name"].ToString(), row["Name"].ToString(), 0);
						}
					}
				}
				else
				{
					// File nodes have no path to list, so they are skipped.
					if(string.IsNullOrEmpty(node.Name))
					{
						return;
					}
					DataTable folders = SMO.ListServerFolders(_Server, node.Name);
					foreach(DataRow row in folders.Rows)
					{
						node.Nodes.Add(System.IO.Path.Combine(node.Name, row["Name"].ToString()), row["Name"].ToString(), 0);
					}
				}

			}
			catch(Exception exc)
			{
				CommonUtils.DisplayException(exc, this);
			}
		}
		#endregion
		#region Windows Form Designer-generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				// The image list was created with this container, so disposing it releases the
				// icons too.
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this._TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this._LabelSelectFile = new System.Windows.Forms.Label();
			this._FolderTreeView = new System.Windows.Forms.TreeView();
			this._StupidImageListReqByTvw = new System.Windows.Forms.ImageList(this.components);
			this._LabelSelectedPath = new System.Windows.Forms.Label();
			this._LabelFileName = new System.Windows.Forms.Label();
			this._OKButton = new System.Windows.Forms.Button();
			this._CancelButton = new System.Windows.Forms.Button();
			this._DividerPanel = new System.Windows.Forms.Panel();
			this._FilenameTextBox = new System.Windows.Forms.TextBox();
			this._SelectedPathTextBox = new System.Windows.Forms.TextBox();
			this._TableLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// _TableLayoutPanel
			// 
			this._TableLayoutPanel.ColumnCount = 4;
			this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 19.88473F));
			this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 80.11527F));
			this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this._TableLayoutPanel.Controls.Add(this._LabelSelectFile, 0, 0);
			this._TableLayoutPanel.Controls.Add(this._FolderTreeView, 0, 1);
			this._TableLayoutPanel.Controls.Add(this._LabelSelectedPath, 0, 2);
			this._TableLayoutPanel.Controls.Add(this._LabelFileName, 0, 3);
			this._TableLayoutPanel.Controls.Add(this._OKButton, 2, 5);
			this._TableLayoutPanel.Controls.Add(this._CancelButton, 3, 5);
			this._TableLayoutPanel.Controls.Add(this._DividerPanel, 0, 4);
			this._TableLayoutPanel.Controls.Add(this._FilenameTextBox, 2, 3);
			this._TableLayoutPanel.Controls.Add(this._SelectedPathTextBox, 2, 2);
			this._TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this._TableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this._TableLayoutPanel.Name = "_TableLayoutPanel";
			this._TableLayoutPanel.RowCount = 6;
			this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._TableLayoutPanel.Size = new System.Drawing.Size(555, 582);
			this._TableLayoutPanel.TabIndex = 0;
			// 
			// _LabelSelectFile
			// 
			this._LabelSelectFile.AutoSize = true;
			this._LabelSelectFile.Location = new System.Drawing.Point(3, 2);
			this._LabelSelectFile.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
			this._LabelSelectFile.Name = "_LabelSelectFile";
			this._LabelSelectFile.Size = new System.Drawing.Size(74, 13);
			this._LabelSelectFile.TabIndex = 0;
			this._LabelSelectFile.Text = "Select the file:";
			// 
			// _FolderTreeView
			// 
			this._TableLayoutPanel.SetColumnSpan(this._FolderTreeView, 4);
			this._FolderTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this._FolderTreeView.HideSelection = false;
			this._FolderTreeView.ImageIndex = 0;
			this._FolderTreeView.ImageList = this._StupidImageListReqByTvw;
			this._FolderTreeView.Location = new System.Drawing.Point(3, 18);
			this._FolderTreeView.Name = "_FolderTreeView";
			this._FolderTreeView.SelectedImageIndex = 0;
			this._FolderTreeView.Size = new System.Drawing.Size(549, 450);
			this._FolderTreeView.TabIndex = 1;
			this._FolderTreeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this._FolderTreeView_BeforeExpand);
			this._FolderTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this._FolderTreeView_AfterSelect);
			// 
			// _StupidImageListReqByTvw
			// 
			this._StupidImageListReqByTvw.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this._StupidImageListReqByTvw.ImageSize = new System.Drawing.Size(16, 16);
			this._StupidImageListReqByTvw.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// _LabelSelectedPath
			// 
			this._LabelSelectedPath.AutoSize = true;
			this._LabelSelectedPath.Location = new System.Drawing.Point(3, 473);
			this._LabelSelectedPath.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
			this._LabelSelectedPath.Name = "_LabelSelectedPath";
			this._LabelSelectedPath.Size = new System.Drawing.Size(77, 13);
			this._LabelSelectedPath.TabIndex = 2;
			this._LabelSelectedPath.Text = "Selected Path:";
			// 
			// _LabelFileName
			// 
			this._LabelFileName.AutoSize = true;
			this._LabelFileName.Location = new System.Drawing.Point(3, 519);
			this._LabelFileName.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
			this._LabelFileName.Name = "_LabelFileName";
			this._LabelFileName.Size = new System.Drawing.Size(55, 13);
			this._LabelFileName.TabIndex = 3;
			this._LabelFileName.Text = "File name:";
			// 
			// _OKButton
			// 
			this._OKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this._OKButton.Location = new System.Drawing.Point(395, 556);
			this._OKButton.Name = "_OKButton";
			this._OKButton.Size = new System.Drawing.Size(75, 23);
			this._OKButton.TabIndex = 4;
			this._OKButton.Text = "&OK";
			this._OKButton.UseVisualStyleBackColor = true;
			this._OKButton.Click += new System.EventHandler(this._OKButton_Click);
			// 
			// _CancelButton
			// 
			this._CancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this._CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._CancelButton.Location = new System.Drawing.Point(477, 556);
			this._CancelButton.Name = "_CancelButton";
			this._CancelButton.Size = new System.Drawing.Size(75, 23);
			this._CancelButton.TabIndex = 5;
			this._CancelButton.Text = "&Cancel";
			this._CancelButton.UseVisualStyleBackColor = true;
			// 
			// _DividerPanel
			// 
			this._DividerPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._DividerPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this._TableLayoutPanel.SetColumnSpan(this._DividerPanel, 4);
			this._DividerPanel.Location = new System.Drawing.Point(3, 546);
			this._DividerPanel.Name = "_DividerPanel";
			this._DividerPanel.Size = new System.Drawing.Size(549, 4);
			this._DividerPanel.TabIndex = 6;
			// 
			// _FilenameTextBox
			// 
			this._FilenameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._TableLayoutPanel.SetColumnSpan(this._FilenameTextBox, 2);
			this._FilenameTextBox.Location = new System.Drawing.Point(163, 520);
			this._FilenameTextBox.Name = "_FilenameTextBox";
			this._FilenameTextBox.Size = new System.Drawing.Size(389, 20);
			this._FilenameTextBox.TabIndex = 7;
			// 
			// _SelectedPathTextBox
			// 
			this._SelectedPathTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._SelectedPathTextBox.BackColor = System.Drawing.SystemColors.Control;
			this._TableLayoutPanel.SetColumnSpan(this._SelectedPathTextBox, 2);
			this._SelectedPathTextBox.Location = new System.Drawing.Point(163, 474);
			this._SelectedPathTextBox.Multiline = true;
			this._SelectedPathTextBox.Name = "_SelectedPathTextBox";
			this._SelectedPathTextBox.Size = new System.Drawing.Size(389, 40);
			this._SelectedPathTextBox.TabIndex = 8;
			this._SelectedPathTextBox.TabStop = false;
			// 
			// SqlServerFolderForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this._CancelButton;
			this.ClientSize = new System.Drawing.Size(555, 582);
			this.Controls.Add(this._TableLayoutPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SqlServerFolderForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Server Folders:";
			this.Load += new System.EventHandler(this.DatabaseBackupFolderForm_Load);
			this.Shown += new System.EventHandler(this.DatabaseBackupFolderForm_Shown);
			this._TableLayoutPanel.ResumeLayout(false);
			this._TableLayoutPanel.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion
	}
}
