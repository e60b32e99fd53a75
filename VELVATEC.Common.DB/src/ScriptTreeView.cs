using DALRINOR.Common.PCL.BindingLists;
using DALRINOR.Common.PCL.DataStructures;
using DALRINOR.Common.PCL;
using DALRINOR.Common.Utils;
using DALRINOR.WinForms.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using DALRINOR.Entity.Storage.TSQL.ScriptEngine;

namespace VELVATEC.Common.DB
{
    /// <summary>
    /// A control used to select the scripts in a script engine
    /// </summary>
    public partial class ScriptTreeView : UserControl
    {
        /// <summary>
        /// The current view mode
        /// </summary>
        [TypeConverter(typeof(EnumDescriptionTypeConverter<ViewModes>))]
        public enum ViewModes
        {
            /// <summary>
            /// Only shows scripts to run
            /// </summary>
            [Description("Scripts To Run")]
            ScriptsToRun,
            /// <summary>
            /// Shows all scripts in the database
            /// </summary>
            [Description("All Scripts")]
            AllScripts,
            /// <summary>
            /// Shows all scripts in the current version
            /// </summary>
            [Description("Specific Version")]
            SpecificVersion
        }

        #region Fields

        private List<Script> _AllScripts;
        private List<Script> _ScriptsToRun;
        private Dictionary<Version, List<Script>> _ScriptVersions;
        private BindingList<Version> _VersionsList;

        private TableLayoutPanel _TreeTableLayoutPanel;
        private ComboBox _ViewModeCombobox;
        private ComboBox _VersionsComboBox;
        private PathTreeView _PathTreeView;
        #endregion //Fields

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public ScriptTreeView()
        {
            this.InitializeComponent();

            _AllScripts = new List<Script>();
            _ScriptsToRun = new List<Script>();
            _ScriptVersions = new Dictionary<Version, List<Script>>();
        }
        #endregion //Constructors

        #region Event Handlers

        /// <summary>
        /// Form laod event handler
        /// </summary>
        private void ScriptTreeView_Load(object sender, EventArgs e)
        {
            try
            {
                //Build the combo box
                var enumBinding = BindingListHelper.GenerateEnumerationDescriptionBindingList<ViewModes>();

                // Members are set before DataSource so that SelectedValue yields the enum value,
                // not the key/value pair.
                _ViewModeCombobox.DisplayMember = "Key";
                _ViewModeCombobox.ValueMember = "Value";
                _ViewModeCombobox.DataSource = enumBinding;
            }
            catch (Exception exc)
            {
                CommonUtils.DisplayException(exc, this.ParentForm);
            }
        }

        /// <summary>
        /// Index changed event handler for the versions combobox
        /// </summary>
        private void _VersionsComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                PopulateTreeView();
            }
            catch (Exception exc)
            {
                CommonUtils.DisplayException(exc, this.ParentForm);
            }
        }


        /// <summary>
        /// Combo box select index changed event handler
        /// </summary>
        private void _ViewModeCombobox_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Skips index changes raised before the combo box is bound.
                if (_ViewModeCombobox.DataSource == null) return;
                var mode = (ViewModes)_ViewModeCombobox.SelectedValue;

                if (mode == ViewModes.SpecificVersion)
                {
                    PopulateTreeView();
                    return;
                }
                //Hide the versions combobox
                _VersionsComboBox.Visible = false;

                PopulateTreeView();
            }
            catch (Exception exc)
            {
                CommonUtils.DisplayException(exc, this.ParentForm);
            }
        }
        #endregion //Event Handlers

        #region Properties

        /// <summary>
        /// The selected view mode.
        /// </summary>
        [Browsable(false)]
        public ViewModes SelectedViewMode
        {
            [DebuggerStepThrough]
            get
            {
                // The designer never runs the Load handler, so the combo box is unbound and
                // unboxing a null SelectedValue would throw.
                if (DesignMode) return ViewModes.ScriptsToRun;
                return (ViewModes)_ViewModeCombobox.SelectedValue;
            }
            set
            {
                if (DesignMode) return;
                // Changing the value raises SelectedIndexChanged, which repopulates the tree.
                _ViewModeCombobox.SelectedValue = value;
            }
        }

        /// <summary>
        /// The currently selected script version
        /// </summary>
        private Version SelectedVersion
        {
            [DebuggerStepThrough]
            get { return new Version("0.0.0.0"); }
        }
        #endregion //Properties

        #region Methods

        /// <summary>
        /// Finds the distrinct versions of the scripts in the list of scripts
        /// </summary>
        private IEnumerable<Version> DistinctVersions(IEnumerable<Script> scripts)
        {
            // Uses Version equality, so 1.0 and 1.0.0 count as two versions because their Build
            // parts differ (-1 and 0).
            return scripts.Select(script => script.DBVersion).Distinct();
        }

        /// <summary>
        /// Gets the scripts to show for the current (selected) view mode
        /// </summary>
        private List<Script> GetScriptsForMode(ViewModes viewMode)
        {
            switch (viewMode)
            {
                case ViewModes.ScriptsToRun:
                    return _ScriptsToRun;
                case ViewModes.AllScripts:
                    return _AllScripts;
                case ViewModes.SpecificVersion:
                    if (_ScriptVersions.ContainsKey(SelectedVersion)) return _ScriptVersions[SelectedVersion];
                    return new List<Script>();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns all of the selected items from the selected view mode.
        /// </summary>
        public IEnumerable<TScript> GetSelectedScripts<TScript>()
        {
            var selectedRelPaths = _PathTreeView.GetSelectedItems();

            // Null for an undefined mode value, which makes the Join throw ArgumentNullException.
            var scripts = GetScriptsForMode(SelectedViewMode);
            var selectedScripts = scripts
                .Join(selectedRelPaths, script => script.RelativePath.RelativePath.ToLower(), path => path.ToLower(), (script, path) => script);

            // Throws InvalidCastException if a script in the current mode is not a TScript.
            return selectedScripts.Cast<TScript>();

        }

        /// <summary>
        /// Populates the treeview based on the current view mode
        /// </summary>
        private void PopulateTreeView()
        {
            // The tree is cleared before the early returns, so an unloaded or design-time control
            // shows nothing instead of the previous paths.
            _PathTreeView.PathProvider = null;

            // Null while SetScriptEngine is loading. Clearing the data source can raise
            // SelectedIndexChanged, and this return keeps that from building a half-loaded tree.
            if (_VersionsComboBox.DataSource == null) return;
            if (DesignMode) return;

            var scriptsForView = GetScriptsForMode(SelectedViewMode);
            var itemsBase = new Dictionary<string, IEnumerable<string>>();

            // A version gets a folder if any script of the current mode has it, and that folder
            // then lists the scripts of the current mode that have the version.
            foreach (var ver in DistinctVersions(scriptsForView).OrderBy(item => item))
            {
                itemsBase.Add(ver.ToString(), scriptsForView.Where(script => Equals(script.DBVersion, ver)).Select(script => script.RelativePath.RelativePath));
            }
            var provider = itemsBase.ToPathProvider();
            _PathTreeView.PathProvider = provider;

        }

        /// <summary>
        /// Sets the script engine for this tree
        /// </summary>
        public void SetScriptEngine<TScript>(IScriptEngine<TScript> engine)
            where TScript : Script, new()
        {
            //Clear the data source so the tree is not populated while loading
            _VersionsComboBox.DataSource = null;

            _AllScripts = engine.Scripts.Cast<Script>().ToList();
            _ScriptsToRun = new List<Script>();
            // Versions keep the order of their first appearance in the engine's scripts. They are
            // not sorted.
            _VersionsList = new BindingList<Version>(DistinctVersions(_AllScripts).ToList());

            //Populate the version dictionary
            _ScriptVersions = new Dictionary<Version, List<Script>>();
            foreach (var ver in _VersionsList)
            {
                // The keys come from a distinct list, so Add never meets a duplicate.
                _ScriptVersions.Add(ver, engine.GetScriptsForVersion(ver).Cast<Script>().ToList());
            }

            //Reapply the data source so the tree is populated
            _VersionsComboBox.DataSource = _VersionsList;
        }

        /// <summary>
        /// Font changed event handler
        /// </summary>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);

            // Runs after the base call so that Font already holds the new value that is pushed to
            // the child controls.
            Utilities.SetFontForAllControls(this, this.Font);
        }
        #endregion //Methods
    }

    /// <summary>
    /// Compares script versions, placing unknown versions last
    /// </summary>
    public class ScriptVersionComparer : IComparer<Version>
    {
        /*************************************** Public Methods ****************************************/
        #region Public Methods

        /// <summary>
        /// Compares two versions together
        /// </summary>
        /// <returns>0 if x is equal to y, -1 if x is less than y, otherwise 1</returns>
        public virtual int Compare(Version x, Version y)
        {
            // Nulls are rejected rather than ordered.
            if (x == null) throw new ArgumentNullException("x");
            if (y == null) throw new ArgumentNullException("y");

            // Version overloads == to compare by value. An unknown version always sorts after a
            // known one: Compare(UNKNOWNVERSION, 2.0) returns 1.
            if (x == Script.UNKNOWNVERSION || y == Script.UNKNOWNVERSION)
            {
                // Two unknown versions compare as equal.
                if (x == y)
                    return 0;
                else
                {
                    if (x == Script.UNKNOWNVERSION)
                        return 1;
                    else
                        return -1;
                }
            }

            return x.CompareTo(y);
        }

        #endregion //Public Methods

    } //class
}
