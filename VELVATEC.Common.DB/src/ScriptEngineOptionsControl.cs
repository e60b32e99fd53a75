/*
 * A WinForms user control that reports how many database scripts are pending and passes Backup,
 * Cancel, Run and Skip clicks to its host as public events, taking no action on them itself.
 * SetScriptsToRunList groups the given scripts by DBVersion, ordered with ScriptVersionComparer.
 * It then builds a read-only property grid tree with one root category per version, a nested
 * subcategory for each folder in a script's relative path, and a leaf for each .sql file. The
 * Details button shows or hides that grid. The Skip button starts hidden and the constructor makes
 * it visible when MiscExtensions.InDebugMode returns true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using DALRINOR.Common.PCL.DataStructures;
using DALRINOR.Common.Extensions;

using VELVATEC.Common.DB.Properties;

using DALRINOR.Common.Utils;

using DALRINOR.WinForms.Controls;

using DALRINOR.SmartPropertyGrid;
using VisualHint.SmartPropertyGrid;
using DALRINOR.Entity.Storage.TSQL.ScriptEngine;

namespace VELVATEC.Common.DB
{
    public partial class ScriptEngineOptionsControl : UserControl
    {
        /// <summary>
        /// Fires when the Backup button is clicked.
        /// </summary>
        [Category("Action"), Description("Fires when the Backup button is clicked.")]
        public event EventHandler Backup_Click;
        /// <summary>
        /// Each raise helper checks for subscribers first, so a click with no handler attached does
        /// nothing instead of throwing.
        /// </summary>
        void OnBackup_Click(object sender, EventArgs e)
        {
            if (this.Backup_Click != null)
            {
                this.Backup_Click(sender, e);
            }
        }

        /// <summary>
        /// Fires when the Cancel button is clicked.
        /// </summary>
        [Category("Action"), Description("Fires when the Cancel button is clicked.")]
        public event EventHandler Cancel_Click;
        void OnCancel_Click(object sender, EventArgs e)
        {
            if (this.Cancel_Click != null)
            {
                this.Cancel_Click(sender, e);
            }
        }


        /// <summary>
        /// Fires when the Run button is clicked.
        /// </summary>
        [Category("Action"), Description("Fires when the Run button is clicked.")]
        public event EventHandler Run_Click;
        void OnRun_Click(object sender, EventArgs e)
        {
            if (this.Run_Click != null)
            {
                this.Run_Click(sender, e);
            }
        }

        /// <summary>
        /// Fires when the Skip button is clicked.
        /// </summary>
        [Category("Action"), Description("Fires when the Skip button is clicked.")]
        public event EventHandler Skip_Click;
        void OnSkip_Click(object sender, EventArgs e)
        {
            if (this.Skip_Click != null)
            {
                this.Skip_Click(sender, e);
            }
        }

        public ScriptEngineOptionsControl()
            : base()
        {
            InitializeComponent();
            // The designer leaves the Skip button hidden; this is the only place in this control
            // that shows it.
            if (MiscExtensions.InDebugMode())
            {
                DEBUG_ShowSkipButton();
            }

            // .Style must be set AFTER InitializeComponent() has called .BeginInit()
            _ScriptPropertyGrid.SetStyle(SmartPropertyGridExtensions.DALRINORPropertyGridStyle.ReadOnlyWithoutComments);
        }


        private void _BackupButton_Click(object sender, EventArgs e)
        {
            OnBackup_Click(sender, e);
        }

        private void _CancelButton_Click(object sender, EventArgs e)
        {
            OnCancel_Click(sender, e);
        }

        /// <summary>
        /// Toggles the grid and swaps the arrow image so the image always matches the grid state;
        /// any exception is shown against the parent form instead of propagating out of the click
        /// handler.
        /// </summary>
        private void _DetailsButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (_ScriptPropertyGrid.Visible)
                {
                    this._DetailsButton.Image = global::VELVATEC.Common.DB.Properties.Resources.bullet_arrow_down;
                    _ScriptPropertyGrid.Visible = false;
                }
                else
                {
                    this._DetailsButton.Image = global::VELVATEC.Common.DB.Properties.Resources.bullet_arrow_up;
                    _ScriptPropertyGrid.Visible = true;
                }
            }
            catch (Exception ex)
            {
                ex.DisplayException(this.ParentForm);
            }
        }

        private void _RunButton_Click(object sender, EventArgs e)
        {
            OnRun_Click(sender, e);
        }

        private void _SkipButton_Click(object sender, EventArgs e)
        {
            OnSkip_Click(sender, e);
        }

        private IEnumerable<Version> DistinctVersions(IEnumerable<Script> scripts)
        {
            // Distinct relies on Version value equality, so several scripts sharing one DBVersion
            // yield a single entry.
            return scripts.Select(script => script.DBVersion).Distinct();
        }

        public void SetScriptsToRunList<TScript>(List<TScript> scriptsToRun)
            where TScript : Script, new()
        {
            var scripts = scriptsToRun.Cast<Script>().ToList();

            // The version order set here is the order in which root categories are appended to the
            // grid below.
            var distinctVersions = DistinctVersions(scripts).OrderBy(item => item, new ScriptVersionComparer()).ToList();

            var distinctVersionScripts = new Dictionary<Version, List<Script>>();
            foreach (var version in distinctVersions)
            {
                // Version overloads ==, so this compares version numbers, not references.
                distinctVersionScripts.Add(version, scripts.Where(s => s.DBVersion == version).ToList());
            }

            var versionScripts = new Dictionary<string, IEnumerable<string>>();
            foreach (var version in distinctVersions)
            {
                versionScripts.Add(version.ToString(), distinctVersionScripts[version].Select(script => script.RelativePath.RelativePath));
            }

            var pathProvider = versionScripts.ToPathProvider();

            string root = string.Empty;
            if (null == pathProvider.KeyedPaths && null != pathProvider.Paths)
            {
                foreach (var scriptPath in pathProvider.Paths)
                {
                    var scriptPathQueue = scriptPath.PathStringToQueue();
                    var thisRoot = scriptPathQueue.Dequeue();
                    if (thisRoot != root && false == string.IsNullOrEmpty(root))
                    {
                        throw new ArgumentException("Specified IPathProvider's .Paths do not all share the same root!");
                    }
                }
            }

            foreach (string category in pathProvider.KeyedPaths.Keys)
            {
                var categoryEnumerator = _ScriptPropertyGrid.AppendRootCategory(0, category);

                // Caches the enumerator of every folder node created under the current version,
                // keyed by its partial path. Scripts that share a folder then attach to the same
                // node instead of creating a duplicate.
                var root_subCategoryDictionary = new Dictionary<string, PropertyEnumerator>();

                foreach (var keyPath in pathProvider.KeyedPaths[category])
                {
                    // For example "Tables\Users\add.sql" splits into "Tables", "Users" and
                    // "add.sql", giving two folder levels and one file leaf.
                    var pathItems = keyPath.Split(Path.DirectorySeparatorChar).ToArray();

                    string previousParentPath = string.Empty;
                    var parentPropertyEnumerator = categoryEnumerator;
                    var subCategoryIndex = 0;

                    foreach (var subCategoryName in pathItems)
                    {
                        // A segment ending in .sql, in any letter case, becomes a leaf under the
                        // current parent and is not cached.
                        var isFile = subCategoryName.ToLower().EndsWith(".sql");
                        if (isFile)
                        {
                            _ScriptPropertyGrid.AppendSubCategory(parentPropertyEnumerator, 0, subCategoryName);
                        }
                        else
                        {
                            // Rebuilds the path up to the current segment. At index 1 in the
                            // example this gives "Tables\Users", so a folder with the same name
                            // under a different parent gets a different key.
                            var currentPath = pathItems[0];
                            for (int i = 1; i <= subCategoryIndex; i++)
                            {
                                currentPath = Path.Combine(currentPath, pathItems[i]);
                            }

                            if (root_subCategoryDictionary.ContainsKey(currentPath))
                            {
                                // Continuing from an existing node lets the next segment nest
                                // under it.
                                parentPropertyEnumerator = root_subCategoryDictionary[currentPath];
                            }
                            else
                            {
                                parentPropertyEnumerator = _ScriptPropertyGrid.AppendSubCategory(parentPropertyEnumerator, 0, subCategoryName);
                                root_subCategoryDictionary.Add(currentPath, parentPropertyEnumerator);
                            }
                        }

                        // Advanced for files too, so the index stays equal to the segment's
                        // position in pathItems.
                        subCategoryIndex += 1;
                    }
                }
            }

            // The count covers scripts of every version, not just one category.
            _StatusLabel.Text = string.Format("There are {0} scripts that need to be run.", scripts.Count.ToString());
        }
        
        private void DEBUG_ShowSkipButton()
        {
            _SkipButton.Visible = true;
        }

        /// <summary>
        /// Pushes the new font down to every child control after the base handling has run.
        /// </summary>
        protected override void OnFontChanged(EventArgs e)
        {
            // Call the base class
            base.OnFontChanged(e);

            // Adjust font for all controls on this group box
            this.SetFontForAllControls(this.Font);
        }
    }
}
