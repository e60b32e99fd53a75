using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using DALRINOR.Common.Utils;

namespace VELVATEC.ZENMEDOR.Core.Plugins
{
	/// <summary>
	/// The resource library: the reference documents kept in the library folder (filled by
	/// ResourceLibraryLoadForm), listed by folder; a double click opens one.
	/// </summary>
	public class ResourceLibraryForm : ZENMEDORBaseForm
	{
		private ListView _ListView;
		private Label _PathLabel;

		/// <summary>
		/// The folder of the resource library (under the program's local data folder).
		/// </summary>
		public static string LibraryPath
		{
			get { return Path.Combine(CoreUtils.LocalAppDataPath, "Resource Library"); }
		}

		public ResourceLibraryForm()
		{
			InitializeComponent();
			Load += Form_Load;
		}

		private void Form_Load(object sender, EventArgs e)
		{
			try
			{
				LoadFiles();
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
		}

		private void _ListView_ItemActivate(object sender, EventArgs e)
		{
			try
			{
				if (_ListView.SelectedItems.Count == 0)
					return;
				// Tag holds the full path; the shell opens it with its associated program.
				Process.Start((string)_ListView.SelectedItems[0].Tag);
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
		}

		private void LoadFiles()
		{
			// This creates the folder on first use so GetFiles does not throw; an existing folder
			// is left as it is.
			Directory.CreateDirectory(LibraryPath);
			_PathLabel.Text = LibraryPath;
			_ListView.Items.Clear();
			foreach (string file in Directory.GetFiles(LibraryPath, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
			{
				var info = new FileInfo(file);
				// The path is relative to the library and empty for top-level files: ...\Resource
				// Library\Specs\a.pdf gives "Specs".
				string folder = Path.GetDirectoryName(file).Substring(LibraryPath.Length).TrimStart(Path.DirectorySeparatorChar);
				// The size is whole KB plus one: 0 bytes shows 1 KB, and 1024 bytes shows 2 KB.
				var item = new ListViewItem(new[] { info.Name, folder, info.LastWriteTime.ToShortDateString(), (info.Length / 1024 + 1) + " KB" });
				item.Tag = file;
				_ListView.Items.Add(item);
			}
		}

		private void InitializeComponent()
		{
			_ListView = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false };
			_ListView.Columns.Add("Document", 320);
			_ListView.Columns.Add("Folder", 180);
			_ListView.Columns.Add("Date", 90);
			_ListView.Columns.Add("Size", 80);
			_ListView.ItemActivate += _ListView_ItemActivate;
			_PathLabel = new Label { Dock = DockStyle.Bottom, Height = 20 };

			SuspendLayout();
			ClientSize = new System.Drawing.Size(720, 480);
			Controls.Add(_ListView);
			Controls.Add(_PathLabel);
			Name = "ResourceLibraryForm";
			StartPosition = FormStartPosition.CenterParent;
			Text = "Resource Library";
			ResumeLayout(false);
		}
	}
}
