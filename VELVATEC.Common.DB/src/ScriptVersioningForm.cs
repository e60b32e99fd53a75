/*
 * Walks the user through three stages in one window: pick an assembly and one of its concrete
 * Script-derived types, pick a scripts folder, then select scripts in the tree and assign them a
 * version. Which stage is visible depends only on which panels of the two split containers are
 * collapsed. The engine's generic argument is the chosen type, known only at runtime, so
 * ScriptEngine<> and the tree view's generic methods are built and called through reflection.
 * Paths given to the constructor are replayed shortly after the form is shown, so the user can
 * skip stages already answered.
 */
using DALRINOR.Common.Extensions;
using DALRINOR.Common.Utils;
using DALRINOR.WinForms.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DALRINOR.Entity.Storage.TSQL.ScriptEngine;

namespace VELVATEC.Common.DB
{
	public partial class ScriptVersioningForm : DALRINOR.Common.WinForms.DALRINORBaseForm
	{
		private string _AssemblyPath;
		private BindingList<Type> _ScriptTypesList;
		private Type _ScriptType;
		private string _ScriptsPath;
		/// <summary>
		/// Typed as object because its closed ScriptEngine&lt;&gt; type depends on _ScriptType;
		/// every call on it goes through reflection.
		/// </summary>
		private object _ScriptEngine;

		public ScriptVersioningForm(string assemblyPath, string scriptsPath)
		{
			InitializeComponent();
			// InitializeComponent runs first because the property setter's InspectAssembly binds
			// _ScriptTypesListBox. An existing file goes through the setter and fills the type
			// list; any other path is stored raw, so no load is attempted.
			if (File.Exists(assemblyPath))
			{
				AssemblyPath = assemblyPath;
			}
			else
			{
				_AssemblyPath = assemblyPath;
			}
			_ScriptsPath = scriptsPath;
		}

		private void _FileDirectoryChooser_PathChanged(object sender, EventArgs e)
		{
			try
			{
				// The setter reinspects only when the path differs from the stored one.
				AssemblyPath = _AssemblyFileDirectoryChooser.Path;
			}
			catch (Exception ex)
			{
				ex.DisplayException(this);
			}
		}

		private void _BackToTypeButton_Click(object sender, EventArgs e)
		{
			try
			{
				_RootSplitContainer.Panel1Collapsed = false;
				_RootSplitContainer.Panel2Collapsed = true;
			}
			catch (Exception ex)
			{
				ex.DisplayException(this);
			}
		}

		private void _BackToLocationButton_Click(object sender, EventArgs e)
		{
			try
			{
				_NestedSplitContainer.Panel1Collapsed = false;
				_NestedSplitContainer.Panel2Collapsed = true;
			}
			catch (Exception ex)
			{
				ex.DisplayException(this);
			}
		}

		/// <summary>
		/// Starts on the assembly stage; the nested container's Panel1 is collapsed so the
		/// attribution panel shows once the root's Panel2 is revealed.
		/// </summary>
		private void ScriptVersioningForm_Shown(object sender, EventArgs e)
		{
			try
			{
				_RootSplitContainer.Panel2Collapsed = true;
				_NestedSplitContainer.Panel1Collapsed = true;
				_ScriptTreeView.SelectedViewMode = ScriptTreeView.ViewModes.SpecificVersion;
				// After a 250 ms delay, version menu items are added and the constructor paths are
				// replayed through the same handlers a user would trigger; the type step advances
				// only if a type is already selected.
				DALRINOR.Common.DelayedEventHandler.DelayedEvent(this, "FormShown", 250,
					() =>
					{
						AddAssemblyVersionMenuItems();
						if (File.Exists(_AssemblyPath))
						{
							_AssemblyFileDirectoryChooser.Path = _AssemblyPath;
							_UseScriptTypeButton_Click(_UseScriptTypeButton, EventArgs.Empty);
						}
						Thread.Sleep(250);
						if (Directory.Exists(_ScriptsPath))
						{
							_ScriptsFileDirectoryChooser.Path = _ScriptsPath;
							_UseScriptsLocationButton_Click(_UseScriptsLocationButton, EventArgs.Empty);
						}
					});
			}
			catch (Exception ex)
			{
				ex.DisplayException(this);
			}
		}

		private void _NewVersionToolStripTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				// Typing "1.2.3" and Return applies Version 1.2.3; text that Version can't parse
				// throws, is wrapped and displayed, and the box is cleared either way by the
				// finally block.
				if (e.KeyCode == Keys.Return)
				{
					try
					{
						var text = _NewVersionToolStripTextBox.Text;
						var version = new Version(text);
						SetVersionOnSelectedScripts(version);
					}
					catch (Exception ex)
					{
						throw new Exception("Failed to set version on selected script(s).", ex);
					}
					finally
					{
						_NewVersionToolStripTextBox.Text = string.Empty;
					}
				}
			}
			catch (Exception ex)
			{
				ex.DisplayException(this);
			}
		}

		private void _ScriptsFileDirectoryChooser_PathChanged(object sender, EventArgs e)
		{
			try
			{
				ScriptsPath = _ScriptsFileDirectoryChooser.Path;
				_UseScriptsLocationButton.Enabled = true;
			}
			catch (Exception ex)
			{
				ex.DisplayException(this);
			}
		}

		private void _ScriptTypesListBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				// The button is reset first so a stale type can't be used; DataSource is null
				// while InspectAssembly rebinds the list.
				_UseScriptTypeButton.Enabled = false;
				_UseScriptTypeButton.Text = "Use []";
				if (_ScriptTypesListBox.DataSource == null)
				{
					return;
				}
				_ScriptType = (Type)_ScriptTypesListBox.SelectedItem;
				if (_ScriptType != null)
				{
					_UseScriptTypeButton.Enabled = (_ScriptType != null);
					_UseScriptTypeButton.Text = "Use " + _ScriptType.FullName;
				}
			}
			catch (Exception ex)
			{
				ex.DisplayException(this);
			}
		}

		private void _UseScriptsLocationButton_Click(object sender, EventArgs e)
		{
			try
			{
				// The panel switches before the engine is built, so a failed build leaves the
				// attribution panel showing.
				_NestedSplitContainer.Panel1Collapsed = true;
				_NestedSplitContainer.Panel2Collapsed = false;

				InstanceEngine();
			}
			catch (Exception ex)
			{
				ex.DisplayException(this);
			}
		}

		private void _UseScriptTypeButton_Click(object sender, EventArgs e)
		{
			try
			{
				if (_ScriptType == null)
				{
					return;
				}
				// SplitContainer won't keep both panels collapsed, so collapsing the nested Panel2
				// reveals the scripts-location stage.
				_RootSplitContainer.Panel1Collapsed = true;
				_RootSplitContainer.Panel2Collapsed = false;
				_NestedSplitContainer.Panel2Collapsed = true;
			}
			catch (Exception ex)
			{
				ex.DisplayException(this);
			}
		}

		private void VersionMenu_Click(object sender, EventArgs e)
		{
			try
			{
				var menuItem = (ToolStripMenuItem)sender;
				// Tag holds the Version stored by MakeVersionMenuItem.
				var version = (Version)menuItem.Tag;
				SetVersionOnSelectedScripts(version);
			}
			catch (Exception ex)
			{
				ex.DisplayException(this);
			}
		}

		public string AssemblyPath
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return _AssemblyPath; }
			set
			{
				if (_AssemblyPath != value)
				{
					_AssemblyPath = value;
					InspectAssembly();
				}
			}
		}

		public string ScriptsPath
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return _ScriptsPath; }
			set
			{
				if (_ScriptsPath != value)
				{
					_ScriptsPath = value;
				}
			}
		}

		/// <summary>
		/// Versions come from the entry assembly, not the chosen one; the release entry is added
		/// only when that attribute is present.
		/// </summary>
		private void AddAssemblyVersionMenuItems()
		{
			Version assemblyVersion;
			Version secondaryVersion;
			DALRINOR.Common.SimpleVersionProvider.GetVersionInfo(Assembly.GetEntryAssembly(), out assemblyVersion, out secondaryVersion);
			var releaseVersion = Assembly.GetEntryAssembly().GetAttribute<DALRINOR.Common.PCL.ApplicationReleaseVersionAttribute>();

			_SetToVersionToolStripMenuItem.DropDownItems.Add(MakeVersionMenuItem(assemblyVersion, "(Assembly Version)"));
			if (releaseVersion != null)
			{
				_SetToVersionToolStripMenuItem.DropDownItems.Add(MakeVersionMenuItem(releaseVersion.Version, "(Release Version)"));
			}
		}

		/// <summary>
		/// Returns only types assignable to Script that are neither interfaces, abstract nor value
		/// types, from the loaded assembly's own types.
		/// </summary>
		private IEnumerable<Type> GetScriptTypes(string assemblyFullPath)
		{
			var assemblyDirectoryPath = Path.GetDirectoryName(assemblyFullPath);
			var allTypes = new List<Type>();
			var scriptType = typeof(Script);
			// The assembly is loaded into this domain, where ScriptEngine<> uses its types, from its
			// own path, so that its dependencies are resolved from its folder. An assembly that a
			// separate AppDomain loaded would come back here by name, through this domain's probing.
			var domain = AppDomain.CreateDomain("ScriptVersioning_AppDomain", AppDomain.CurrentDomain.Evidence, assemblyDirectoryPath, string.Empty, false);
			try
			{
				var possibleScriptAssembly = Assembly.LoadFrom(assemblyFullPath);
				if (possibleScriptAssembly == null)
				{
					return allTypes;
				}
				var types = possibleScriptAssembly.GetTypes();
				foreach (var type in types)
				{
					if (scriptType.IsAssignableFrom(type))
					{
						if (type.IsInterface) { continue; }
						if (type.IsAbstract) { continue; }
						if (type.IsValueType) { continue; }
						allTypes.Add(type);
					}
				}
			}
			finally
			{
				// Unloading in finally releases the domain whether the scan returns early,
				// completes or throws.
				AppDomain.Unload(domain);
			}
			return allTypes;
		}

		private void InspectAssembly()
		{
			// DataSource is cleared before rebinding, and DisplayMember shows each type's
			// FullName.
			_ScriptTypesListBox.DataSource = null;
			_ScriptTypesList = new BindingList<Type>(GetScriptTypes(this.AssemblyPath).ToList());
			_ScriptTypesListBox.DisplayMember = "FullName";
			_ScriptTypesListBox.DataSource = _ScriptTypesList;
		}

		private void InstanceEngine()
		{
			_ScriptEngine = null;
			var engineType = typeof(ScriptEngine<>).MakeGenericType(_ScriptType);
			// The constructor receives the scripts path and the caller's SynchronizationContext;
			// both _ScriptType and ScriptsPath must be set before this runs.
			_ScriptEngine = Activator.CreateInstance(engineType, this.ScriptsPath, SynchronizationContext.Current);
			var setScriptEngine = typeof(ScriptTreeView).GetMethod("SetScriptEngine").MakeGenericMethod(_ScriptType);
			setScriptEngine.Invoke(_ScriptTreeView, new object[] { _ScriptEngine });
		}

		private ToolStripMenuItem MakeVersionMenuItem(Version version, string extraText)
		{
			var menuItem = new ToolStripMenuItem(version.ToString() + " " + extraText);
			menuItem.Tag = version;
			menuItem.Click += VersionMenu_Click;
			return menuItem;
		}

		private void SetVersionOnSelectedScripts(Version version)
		{
			// GetSelectedScripts<T> is closed over the chosen type so the resulting sequence
			// matches what SetScriptVersions on ScriptEngine<T> expects.
			var getSelectedScripts = typeof(ScriptTreeView).GetMethod("GetSelectedScripts").MakeGenericMethod(_ScriptType);
			var selectedScriptsEnumerable = getSelectedScripts.Invoke(_ScriptTreeView, null);
			var setScriptVersion = _ScriptEngine.GetType().GetMethod("SetScriptVersions");
			setScriptVersion.Invoke(_ScriptEngine, new object[] { selectedScriptsEnumerable, version });
			// A fresh engine is built from the scripts folder and handed to the tree after the
			// versions are written.
			InstanceEngine();
		}
	}
}
