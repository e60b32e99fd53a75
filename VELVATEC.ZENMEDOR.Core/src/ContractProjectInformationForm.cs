/*
 * Shows a Contract in one property grid and its currently selected Project in a second grid,
 * inside a dockable panel. Form_Shown builds the contract grid, binds the project combo box to the
 * contract's Projects, and picks the starting project. Each combo selection sets CurrentProject,
 * which rebuilds the project grid and raises CurrentProjectChanged. A field is editable only when
 * the current user may edit that contract or project and the form was not opened in forced
 * read-only mode. While the synchronize box is checked, edits to the contract's number, locations
 * and description are copied onto the current project.
 */
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.Utils;
using DALRINOR.SmartPropertyGrid;
using C1.Win.C1SuperTooltip;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using VisualHint.SmartPropertyGrid;
using WeifenLuo.WinFormsUI.Docking;
using static VELVATEC.ZENMEDOR.Core.CoreDBUtils;

namespace VELVATEC.ZENMEDOR.Core
{
	public partial class ContractProjectInformationForm : ZENMEDORBaseDockableForm
	{
		/// <summary>
		/// Subscribed to in LoadContractInfo; the designer's Dispose unsubscribes from its
		/// PropertyChanged event.
		/// </summary>
		private Contract _Contract;
		private Project _CurrentProject;
		/// <summary>
		/// Only used by Form_Shown, and only when greater than zero; otherwise the combo keeps the
		/// first project it selects.
		/// </summary>
		private int _InitialProjectID;
		/// <summary>
		/// Forces every field to read-only no matter what the user's permissions are, and hides the
		/// synchronize checkbox and the add button.
		/// </summary>
		private bool _ReadOnly;

		private Project CurrentProject
		{
			[DebuggerStepThrough]
			get
			{ return _CurrentProject; }
			// Acts only when a different instance is assigned, so selecting the same project again
			// does not rebuild the grid. The grid is rebuilt before the event fires, so listeners
			// run after the new project is shown.
			set
			{
				if (_CurrentProject != value)
				{
					_CurrentProject = value;
					LoadProjectInfo();
					OnCurrentProjectChanged();
				}
			}
		}
		/// <summary>
		/// Negative IDs let UpdateContractReadOnlyStatus look properties up with FindProperty; the
		/// root category is appended with ID 0.
		/// </summary>
		private class ContractGridPropertyID
		{
			public const int ContractNumber = -1;
			public const int Location1 = -2;
			public const int Location2 = -3;
			public const int Description = -4;
			public const int WorkType = -5;
			public const int Inactive = -6;
			public const int ContractYear = -7;
			public const int ContractGroup = -8;
			public const int JALLETECContract = -9;
		}

		/// <summary>
		/// Same scheme as the contract IDs; Spec Year is appended with ID 0, so the project
		/// read-only update never touches it.
		/// </summary>
		private class ProjectGridPropertyID
		{
			public const int ProjectNumber = -1;
			public const int Location1 = -2;
			public const int Location2 = -3;
			public const int Description = -4;
			public const int ProjectType = -5;
			public const int FedStateNumber = -6;
			public const int FedItemNumber = -7;
			public const int ControlSection = -8;
		}

		public delegate void CurrentProjectChangedDelegate(Project project);
		public event CurrentProjectChangedDelegate CurrentProjectChanged;
		/// <summary>
		/// Passes the new current project; nothing happens when there are no subscribers.
		/// </summary>
		private void OnCurrentProjectChanged()
		{
			if (CurrentProjectChanged != null)
				CurrentProjectChanged(_CurrentProject);
		}

		/// <summary>
		/// Opens in forced read-only mode on the contract's first project; contract.Projects[0] is
		/// read before the form is built, so the contract needs at least one project.
		/// </summary>
		public ContractProjectInformationForm(Contract contract) : this(contract, contract.Projects[0].ID, true)
		{ }

		/// <summary>
		/// Editable mode; the user's own permissions still decide which fields can be edited.
		/// </summary>
		public ContractProjectInformationForm(Contract contract, int initialProjectID) : this(contract, initialProjectID, false)
		{
		}

		/// <summary>
		/// Only stores the arguments and styles the grids; all data loading waits for Form_Shown.
		/// </summary>
		private ContractProjectInformationForm(Contract contract , int initialProjectID, bool readOnly)
		{
			InitializeComponent();

			_Contract = contract;
			_InitialProjectID = initialProjectID;
			_ReadOnly = readOnly;
		
			DALRINOR.SmartPropertyGrid.SmartPropertyGridExtensions.SetStyle(_ContractPropertyGrid, DALRINOR.SmartPropertyGrid.SmartPropertyGridExtensions.DALRINORPropertyGridStyle.EditableWithComments);

			DALRINOR.SmartPropertyGrid.SmartPropertyGridExtensions.SetStyle(_ProjectPropertyGrid, DALRINOR.SmartPropertyGrid.SmartPropertyGridExtensions.DALRINORPropertyGridStyle.EditableWithComments);
		}

		/// <summary>
		/// After the user confirms, the new project is expected at the end of Projects; selecting
		/// the last combo item fires SelectedIndexChanged, which makes that project current and
		/// rebuilds the grid.
		/// </summary>
		private void _AddProjectButton_Click(object sender, EventArgs e)
		{
			try
			{
				if (MessageBox.Show(this, "Do you want to add a new empty Project to this Contract?", "Add New Project", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
					return;

				_Contract.AddNewProject();
				_CurrentProjectComboBox.SelectedIndex = _CurrentProjectComboBox.Items.Count - 1;
				_ProjectPropertyGrid.Focus();
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
		}

		/// <summary>
		/// Mirrors contract edits onto the current project only while synchronization is checked.
		/// Property names are compared in lower case, and unrelated properties return before the
		/// refresh so the grid is not redrawn for them.
		/// </summary>
		private void _Contract_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			try
			{
				if (!_SynchronizeInfoCheckBox.Checked)
					return;

				switch (e.PropertyName.ToLower())
				{
					case ("contractnumber"):
						_CurrentProject.ProjectNumber = _Contract.ContractNumber.ToSafeString();
						break;

					case ("location1"):
						_CurrentProject.Location1 = _Contract.Location1.ToSafeString();
						break;

					case ("location2"):
						_CurrentProject.Location2 = _Contract.Location2.ToSafeString();
						break;

					case ("description"):
						// Truncated to 255 characters to match the project Description validator;
						// for example, a 300-character description keeps its first 255 characters.
						string desc = _Contract.Description.ToSafeString();
						if (desc.Length > 255)
							desc = desc.Remove(255);
						
						_CurrentProject.Description = desc;
						break;

					default:
						return;
				}

				_ProjectPropertyGrid.Refresh();
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
		}

		/// <summary>
		/// SelectedValue can be null while the data source is being attached or when the list is
		/// empty; that case is ignored.
		/// </summary>
		private void _CurrentProjectComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				if (_CurrentProjectComboBox.SelectedValue == null)
					return;

				CurrentProject = (Project)_CurrentProjectComboBox.SelectedValue;
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
		}

		/// <summary>
		/// Calls Show when the panel is moved to an auto-hide state on the left or right side.
		/// </summary>
		private void Form_DockStateChanged(object sender, EventArgs e)
		{
			if (DockState == DockState.DockLeftAutoHide || DockState == DockState.DockRightAutoHide)
				Show();
		}

		/// <summary>
		/// Controls are disabled while loading and re-enabled in finally, even if loading fails.
		/// DisplayMember is set before DataSource so the items show ProjectNumber. Attaching the
		/// data source selects the first project, which loads it through SelectedIndexChanged. A
		/// positive initial ID then replaces that selection.
		/// </summary>
		private void Form_Shown(object sender, EventArgs e)
		{
			try
			{
				ToggleFormControls(false);

				LoadContractInfo();

				_CurrentProjectComboBox.DisplayMember = "ProjectNumber";
				_CurrentProjectComboBox.DataSource = _Contract.Projects;

				// Set the default selected Project
				// By default, display Project 0
				if (_InitialProjectID > 0)
				{
					// If no project has this ID, the first project stays selected.
					Project proj = _Contract.ProjectByID(_InitialProjectID);
					if (proj != null)
						_CurrentProjectComboBox.SelectedItem = proj;
				}

				// Hide the checkbox and the button in ReadOnly mode
				_SynchronizeInfoCheckBox.Visible = !_ReadOnly;
				_AddProjectButton.Visible = !_ReadOnly;
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
			finally
			{
				ToggleFormControls(true);
			}
		}

		/// <summary>
		/// Enables or disables the form controls
		/// </summary>
		private void ToggleFormControls(bool enabled)
		{
			// The add button also requires that the current user may edit the contract; in forced
			// read-only mode it is hidden anyway.
			this.Cursor = (enabled ? Cursors.Default : Cursors.WaitCursor);

			_ContractPropertyGrid.Enabled = enabled;
			_ProjectPropertyGrid.Enabled = enabled;
			_CurrentProjectComboBox.Enabled = enabled;
			_AddProjectButton.Enabled = enabled && !_Contract.IsReadOnly(ZENMEDOROverseer.UserInfo.ID);
		}

		/// <summary>
		/// Acts only when the box becomes checked; unchecking stops syncing and copies nothing. If
		/// the user answers No, the box stays checked, so later contract edits are still copied.
		/// </summary>
		private void _SynchronizeInfoCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				if (!_SynchronizeInfoCheckBox.Checked)
					return;

				if (MessageBox.Show(this, "Copy Contract Number, Location, and Description to Project Information?", "Synchronize Info", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
					return;

				_CurrentProject.ProjectNumber = _Contract.ContractNumber.ToSafeString();
				_CurrentProject.Location1 = _Contract.Location1.ToSafeString();
				_CurrentProject.Location2 = _Contract.Location2.ToSafeString();
				// Same 255-character cut as in _Contract_PropertyChanged.
				string desc = _Contract.Description.ToSafeString();
				if (desc.Length > 255)
					desc = desc.Remove(255);

				_CurrentProject.Description = desc;

				_ProjectPropertyGrid.Refresh();
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
		}

		/// <summary>
		/// The effective read-only state is the user's read-only status for the contract OR the
		/// forced _ReadOnly flag. Each property is bound by name to a property of _Contract under a
		/// single root category.
		/// </summary>
		private void LoadContractInfo()
		{
			try
			{
				bool readOnly = _Contract.IsReadOnly(ZENMEDOROverseer.UserInfo.ID);

				if (_ReadOnly)
					readOnly = true;

				PropertyEnumerator cat = _ContractPropertyGrid.AppendRootCategory(0, "Contract Information");

				_ContractPropertyGrid.AppendProperty(cat, ContractGridPropertyID.ContractNumber, "Contract Number", _Contract, "ContractNumber", "The unique identifier for this contract (may be any combo of alpha-numeric and special characters) [required].");
				_ContractPropertyGrid.AppendProperty(cat, ContractGridPropertyID.Location1, "Location 1", _Contract, "Location1", "The location where the work will be done (i.e. county, city, township, street)." ).Property.Value.Validator = new PropertyValidatorStringLength(60);
				_ContractPropertyGrid.AppendProperty(cat, ContractGridPropertyID.Location2, "Location 2", _Contract, "Location2", "The 2nd line of the location where the work will be done (if needed).").Property.Value.Validator = new PropertyValidatorStringLength(60);
				var pes = _ContractPropertyGrid.AppendProperty(cat, ContractGridPropertyID.Description, "Description", _Contract, "Description", "The description of the type of work being performed.",
					new Attribute[] { new EditorAttribute(typeof(TextBoxEditor), typeof(UITypeEditor)) });
				pes.Property.Look = new PropertyMultilineEditLook();
				pes.Property.HeightMultiplier = 3;

				_ContractPropertyGrid.AppendProperty(cat, ContractGridPropertyID.Inactive, "Active/Archived", _Contract, "Inactive", "Whether this Contract is archived or active (used to filter the contract list).").Property.Value.ResetDisplayedValues(new string[] { "Archived", "Active" });
				_ContractPropertyGrid.AppendProperty(cat, ContractGridPropertyID.ContractYear, "Contract Year", _Contract, "ContractYear", "The calendar year that this Contract's Project(s) will begin (used to filter the contract list).");

				var groupsList = Contract.GetGroupsList();
				// The values from GetGroupsList are offered as the displayed choices for the Group
				// property.
				_ContractPropertyGrid.AppendProperty(cat, ContractGridPropertyID.ContractGroup, "Contract Group", _Contract, "Group", "The group this contract belongs to (used to filter the contract list).", new Attribute[] { new PropertyValueDisplayedAsAttribute(groupsList) });

				_ContractPropertyGrid.AppendProperty(cat, ContractGridPropertyID.JALLETECContract, "Contract Type", _Contract, "JALLETEC", "The type of contract (JALLETEC or Local)." ).Property.Value.ResetDisplayedValues(new string[] { "JALLETEC", "Local" });

				//  Display the contract total as Currency
				var sysBinding = new Binding("Text", _Contract, "TotalPrice", true, DataSourceUpdateMode.OnPropertyChanged);
				// Formats only when the target type is string; the decimal total is shown in the
				// current culture's currency format, for example 1234.5 becomes "$1,234.50" under
				// en-US.
				sysBinding.Format += new ConvertEventHandler((sender, e) =>
				{
					if (e.DesiredType != typeof(string)) return;
					e.Value = ((decimal)e.Value).ToString("c");
				});

				_ContractTotalTextBox.DataBindings.Add(sysBinding);

				_ContractPropertyGrid.AdjustLabelColumn();

				// Must run after all properties are appended, because it looks each one up by its
				// ID.
				UpdateContractReadOnlyStatus(readOnly);

				// Subscribed last, after the grid is built; the designer's Dispose removes this
				// handler.
				_Contract.PropertyChanged += _Contract_PropertyChanged;
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
		}

		/// <summary>
		/// Clears and rebuilds the whole grid each time the current project changes. The grid is
		/// disabled and the wait cursor shown until finally restores both. _CurrentProject must
		/// already be set.
		/// </summary>
		private void LoadProjectInfo()
		{
			try
			{
				bool readOnly = _CurrentProject.IsReadOnly(ZENMEDOROverseer.UserInfo.ID);

				if (_ReadOnly)
					readOnly = true;

				_ProjectPropertyGrid.Enabled = false;
				this.Cursor = Cursors.WaitCursor;
				_ProjectPropertyGrid.Clear();

				PropertyEnumerator cat = _ProjectPropertyGrid.AppendRootCategory(0, "Project Information");

				_ProjectPropertyGrid.AppendProperty(cat, ProjectGridPropertyID.ProjectNumber, "Project Number", _CurrentProject, "ProjectNumber", "The unique identifier for this Project (may be any combo of alpha-numeric and special characters) [required].");
				_ProjectPropertyGrid.AppendProperty(cat, ProjectGridPropertyID.Location1, "Location 1", _CurrentProject, "Location1", "The location where the work will be done (i.e. county, city, township, street) [required].");
				_ProjectPropertyGrid.AppendProperty(cat, ProjectGridPropertyID.Location2, "Location 2", _CurrentProject, "Location2", "The 2nd line of the location where the work will be done (if needed).").Property.Value.Validator = new PropertyValidatorStringLength(60);
				var pes = _ProjectPropertyGrid.AppendProperty(cat, ProjectGridPropertyID.Description, "Description", _CurrentProject, "Description", "The description of the type of work being performed.",
					new Attribute[] { new EditorAttribute(typeof(TextBoxEditor), typeof(UITypeEditor)) });
				pes.Property.Look = new PropertyMultilineEditLook();
				pes.Property.HeightMultiplier = 3;
				// 255 matches the truncation applied when the contract description is copied to
				// the project.
				pes.Property.Value.Validator = new PropertyValidatorStringLength(255);

				_ProjectPropertyGrid.AppendProperty(cat, ProjectGridPropertyID.ProjectType, "Project Type", _CurrentProject, "Type", "The type of work that will be done.");
				_ProjectPropertyGrid.AppendProperty(cat, ProjectGridPropertyID.FedStateNumber, "Federal/State Number", _CurrentProject, "FedStateNumber", "The Federal or State Project number if this is a Federal or State job.").Property.Value.Validator = new PropertyValidatorStringLength(50);
				_ProjectPropertyGrid.AppendProperty(cat, ProjectGridPropertyID.FedItemNumber, "Federal Item Number", _CurrentProject, "FedItemNumber", "The Federal Item Number if this is a Federal job.").Property.Value.Validator = new PropertyValidatorStringLength(50);
				_ProjectPropertyGrid.AppendProperty(cat, ProjectGridPropertyID.ControlSection, "Control Section", _CurrentProject, "ControlSection", "Control Section if applicable").Property.Value.Validator = new PropertyValidatorStringLength(50);

				_ProjectPropertyGrid.AppendProperty(cat, 0, "Spec Year", _CurrentProject, "SpecYear", "The Spec Year(s) used for Pay Item Codes in the DefaultEstimate");
				_ProjectPropertyGrid.AdjustLabelColumn();

				UpdateProjectReadOnlyStatus(readOnly);
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
			finally
			{
				this.Cursor = Cursors.Default;
				_ProjectPropertyGrid.Enabled = true;
			}
		}

		/// <summary>
		/// Recomputes both grids' editability from the current user's permissions combined with
		/// _ReadOnly, then refreshes them. The add button follows the contract's state. Requires a
		/// current project to be selected.
		/// </summary>
		public void UpdateReadOnlyStatus()
		{
			bool readOnly = _Contract.IsReadOnly(ZENMEDOROverseer.UserInfo.ID) || _ReadOnly;

			UpdateContractReadOnlyStatus(readOnly);

			_ContractPropertyGrid.Refresh();
			_AddProjectButton.Enabled = !readOnly;

			readOnly = _CurrentProject.IsReadOnly(ZENMEDOROverseer.UserInfo.ID) || _ReadOnly;

			UpdateProjectReadOnlyStatus(readOnly);
			_ProjectPropertyGrid.Refresh();
		}

		/// <summary>
		/// When editable, Contract Number is highlighted and limited to 15 characters.
		/// Active/Archived also stays disabled for a contract that is still new. The synchronize
		/// checkbox follows the contract's state.
		/// </summary>
		private void UpdateContractReadOnlyStatus(bool readOnly)
		{
			PropertyEnumerator pe = _ContractPropertyGrid.FindProperty(ContractGridPropertyID.ContractNumber);

			if (!readOnly)
			{
				pe.Property.BackColor = System.Drawing.Color.LightGoldenrodYellow;
				pe.Property.Value.Validator = new PropertyValidatorStringLength(15);
			}
			else
				pe.Property.BackColor = System.Drawing.SystemColors.Window;

			_ContractPropertyGrid.EnableProperty(pe, !readOnly);

			pe = _ContractPropertyGrid.FindProperty(ContractGridPropertyID.Location1);
			_ContractPropertyGrid.EnableProperty(pe, !readOnly);

			pe = _ContractPropertyGrid.FindProperty(ContractGridPropertyID.Location2);
			_ContractPropertyGrid.EnableProperty(pe, !readOnly);

			pe = _ContractPropertyGrid.FindProperty(ContractGridPropertyID.Description);
			_ContractPropertyGrid.EnableProperty(pe, !readOnly);

			pe = _ContractPropertyGrid.FindProperty(ContractGridPropertyID.WorkType);
			_ContractPropertyGrid.EnableProperty(pe, !readOnly);

			pe = _ContractPropertyGrid.FindProperty(ContractGridPropertyID.Inactive);
			_ContractPropertyGrid.EnableProperty(pe, (!_Contract.NewContract && !readOnly));

			pe = _ContractPropertyGrid.FindProperty(ContractGridPropertyID.ContractYear);
			_ContractPropertyGrid.EnableProperty(pe, !readOnly);

			pe = _ContractPropertyGrid.FindProperty(ContractGridPropertyID.ContractGroup);
			_ContractPropertyGrid.EnableProperty(pe, !readOnly);

			pe = _ContractPropertyGrid.FindProperty(ContractGridPropertyID.JALLETECContract);
			_ContractPropertyGrid.EnableProperty(pe, !readOnly);

			_SynchronizeInfoCheckBox.Enabled = !readOnly;
		}

		/// <summary>
		/// When editable, Project Number (limit 50) and Location 1 (limit 60) are highlighted and
		/// given their length validators; all listed project properties follow the read-only flag.
		/// </summary>
		private void UpdateProjectReadOnlyStatus(bool readOnly)
		{
			PropertyEnumerator pe = _ProjectPropertyGrid.FindProperty(ProjectGridPropertyID.ProjectNumber);

			if (!readOnly)
			{
				pe.Property.BackColor = System.Drawing.Color.LightGoldenrodYellow;
				pe.Property.Value.Validator = new PropertyValidatorStringLength(50);
			}
			else
				pe.Property.BackColor = System.Drawing.SystemColors.Window;

			_ProjectPropertyGrid.EnableProperty(pe, !readOnly);

			pe = _ProjectPropertyGrid.FindProperty(ProjectGridPropertyID.Location1);
			if (!readOnly)
			{
				pe.Property.Value.Validator = new PropertyValidatorStringLength(60);
				pe.Property.BackColor = System.Drawing.Color.LightGoldenrodYellow;
			}
			else
				_ProjectPropertyGrid.EnableProperty(pe, !readOnly);

			_ProjectPropertyGrid.EnableProperty(pe, !readOnly);

			pe = _ProjectPropertyGrid.FindProperty(ProjectGridPropertyID.Location2);
			_ProjectPropertyGrid.EnableProperty(pe, !readOnly);

			pe = _ProjectPropertyGrid.FindProperty(ProjectGridPropertyID.Description);
			_ProjectPropertyGrid.EnableProperty(pe, !readOnly);

			pe = _ProjectPropertyGrid.FindProperty(ProjectGridPropertyID.ProjectType);
			_ProjectPropertyGrid.EnableProperty(pe, !readOnly);

			pe = _ProjectPropertyGrid.FindProperty(ProjectGridPropertyID.FedStateNumber);
			_ProjectPropertyGrid.EnableProperty(pe, !readOnly);

			pe = _ProjectPropertyGrid.FindProperty(ProjectGridPropertyID.FedItemNumber);
			_ProjectPropertyGrid.EnableProperty(pe, !readOnly);

			pe = _ProjectPropertyGrid.FindProperty(ProjectGridPropertyID.ControlSection);
			_ProjectPropertyGrid.EnableProperty(pe, !readOnly);
		}
	}
}
