using System;
using System.IO;
using System.Windows.Forms;

using DALRINOR.Common.Utils;

namespace VELVATEC.ZENMEDOR.Core.Plugins
{
	/// <summary>
	/// Updates the resource library: copies the documents of a chosen folder (with its subfolders)
	/// into the library folder, replacing the ones of the same name, and lists what it copied.
	/// </summary>
	public class ResourceLibraryLoadForm : ZENMEDORBaseForm
	{
		private Button _LoadFolderButton;
		private Button _CloseButton;
		private ListBox _ListBox;

		public ResourceLibraryLoadForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Copies every file under sourceFolder into the library, keeping the subfolders; returns
		/// the number of files copied.
		/// </summary>
		public int LoadFolder(string sourceFolder)
		{
			int count = 0;
			// A failure stops the copy; files copied before it stay in the library and in the
			// list.
			foreach (string file in Directory.GetFiles(sourceFolder, "*", SearchOption.AllDirectories))
			{
				// This is the path under sourceFolder, with or without its trailing separator:
				// C:\Docs\Specs\a.pdf loaded from C:\Docs goes to Specs\a.pdf in the library.
				string target = Path.Combine(ResourceLibraryForm.LibraryPath, file.Substring(sourceFolder.Length).TrimStart(Path.DirectorySeparatorChar));
				// File.Copy does not create missing folders.
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target, true);
				_ListBox.Items.Add(target);
				count++;
			}
			return count;
		}

		private void _LoadFolderButton_Click(object sender, EventArgs e)
		{
			try
			{
				using (var dlg = new FolderBrowserDialog { Description = "Select the folder holding the Resource Library documents:" })
				{
					if (dlg.ShowDialog(this) != DialogResult.OK)
						return;

					Cursor = Cursors.WaitCursor;
					int count = LoadFolder(dlg.SelectedPath);
					Cursor = Cursors.Default;
					MessageBox.Show(this, count + " document(s) loaded into the Resource Library.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
			catch (Exception ex)
			{
				// The reset after LoadFolder is skipped when LoadFolder throws.
				Cursor = Cursors.Default;
				CommonUtils.DisplayException(ex, this);
			}
		}

		private void InitializeComponent()
		{
			_ListBox = new ListBox { Dock = DockStyle.Fill, HorizontalScrollbar = true };
			_LoadFolderButton = new Button { Text = "&Load from Folder...", AutoSize = true, Image = Properties.Resources.download, TextImageRelation = TextImageRelation.ImageBeforeText };
			_CloseButton = new Button { Text = "&Close", AutoSize = true, DialogResult = DialogResult.Cancel };
			_LoadFolderButton.Click += _LoadFolderButton_Click;
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
			buttons.Controls.Add(_CloseButton);
			buttons.Controls.Add(_LoadFolderButton);

			SuspendLayout();
			CancelButton = _CloseButton;
			ClientSize = new System.Drawing.Size(640, 360);
			Controls.Add(_ListBox);
			Controls.Add(buttons);
			MinimizeBox = false;
			Name = "ResourceLibraryLoadForm";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Update Resource Library";
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
