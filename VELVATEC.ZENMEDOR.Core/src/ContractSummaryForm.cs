/*
 * Shows a read-only summary of one contract in a property grid, with a category for the contract,
 * one per project and nested subcategories per estimate. The constructor stores the contract and
 * binds the saved window-state setting to the form. Load then applies that saved state. Shown
 * builds every grid row from the stored contract, so the grid is empty until the form is first
 * displayed. The grid is filled once and never edited or written back to the contract.
 */
using System;
using System.Diagnostics;
using VisualHint.SmartPropertyGrid;

using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.Common.Utils;
using DALRINOR.SmartPropertyGrid;


namespace VELVATEC.ZENMEDOR.Core
{
  public partial class ContractSummaryForm : ZENMEDORBaseForm
  {
    #region Private Data Members

    /// <summary>
    /// Set only in the constructor and never null after it; Form_Shown reads it to build every row
    /// in the grid.
    /// </summary>
    private Contract _Contract;

    #endregion // Private Data Members

    //===================================================================

    #region Construction and Destruction

    /// <summary>
    /// Initializes a new instance of the <see cref="ContractSummaryForm"/> class.
    /// </summary>
    public ContractSummaryForm(Contract contract)
    {
      // Checked before InitializeComponent, so a null contract fails before any controls are
      // created.
      if (contract == null)
        throw new ArgumentNullException("contract", "Parameter 'contract' can not be null.");

      InitializeComponent();

      // Must follow InitializeComponent, because _PropertyGrid is only created there.
      _PropertyGrid.SetStyle(SmartPropertyGridExtensions.DALRINORPropertyGridStyle.ReadOnlyWithoutComments);
      _Contract = contract;

      // Binding happens here, but the saved state is only applied later in Form_Load, after the
      // form's handle and layout exist.
      CoreUtils.Settings.ContractSummaryFormState.BindTo(this);
    }

    #endregion // Construction and Destruction

    //===================================================================

    #region Event Handlers

    /// <summary>
    /// Handles the Load event of the Form control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void Form_Load(object sender, EventArgs e)
    {
      // A failure to restore the saved size or position is only traced, so the form still opens
      // with its designer defaults.
      try
      {
        // Load saved form state.
        CoreUtils.Settings.ContractSummaryFormState.Apply(null);
      }
      catch (Exception ex)
      {
        // The trace category is the class name, which keeps these messages apart from other forms'
        // output.
        Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") Applying Saved Form State: " + 
            ex.ToString(), typeof(ContractSummaryForm).Name);
      }
    }

    /// <summary>
    /// Handles the Shown event of the Form control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void Form_Shown(object sender, EventArgs e)
    {
      try
      {
        // The wait cursor covers the whole build; the finally block restores it even if building a
        // row throws.
        this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

        // The contract category uses identifier 0; each project category below uses the project's
        // own ID instead.
        PropertyEnumerator categoryCondition = _PropertyGrid.AppendRootCategory(0, "Contract Information:");
        PropertyEnumerator prop = _PropertyGrid.AppendManagedProperty(categoryCondition, 1, "Contract Number",
                                                                      typeof (string), _Contract.ContractNumber);
        // Each value row gets the feel registered under "none", and the same is done for every row
        // that follows.
        prop.Property.Feel = _PropertyGrid.GetRegisteredFeel("none");

        prop = _PropertyGrid.AppendManagedProperty(categoryCondition, 1, "Contract Year",
                                                                      typeof(short), _Contract.ContractYear);
        prop.Property.Feel = _PropertyGrid.GetRegisteredFeel("none");

        prop = _PropertyGrid.AppendManagedProperty(categoryCondition, 1, "Group",
                                                                      typeof(string), _Contract.Group);
        prop.Property.Feel = _PropertyGrid.GetRegisteredFeel("none");

        prop = _PropertyGrid.AppendManagedProperty(categoryCondition, 1, "Location",
                                                                      typeof(string), _Contract.Location);
        prop.Property.Feel = _PropertyGrid.GetRegisteredFeel("none");

        prop = _PropertyGrid.AppendManagedProperty(categoryCondition, 1, "Description",
                                                                      typeof(string), _Contract.Description);
        prop.Property.Feel = _PropertyGrid.GetRegisteredFeel("none");
        // The multiline look with a height multiplier of 3 gives the description three row
        // heights, so longer text wraps instead of being cut to one line.
        prop.Property.Look = new PropertyMultilineEditLook();
        prop.Property.HeightMultiplier = 3;

          prop = _PropertyGrid.AppendManagedProperty(categoryCondition, 1, "Work Type",
                                                                        typeof(string), _Contract.WorkType.GetEnumDescription());
          prop.Property.Feel = _PropertyGrid.GetRegisteredFeel("none");

        // Derived from whether BidProject is set; ResetDisplayedValues shows it as "Yes" or "No"
        // rather than True/False. The next row does the same using Job.
        prop = _PropertyGrid.AppendManagedProperty(categoryCondition, 1, "Has Bids",
                                                                      typeof(bool), (_Contract.BidProject != null));
        prop.Property.Value.ResetDisplayedValues("Yes", "No");
        prop.Property.Feel = _PropertyGrid.GetRegisteredFeel("none");

        prop = _PropertyGrid.AppendManagedProperty(categoryCondition, 1, "Managed w/Local Job Mgr",
                                                                      typeof(bool), (_Contract.Job != null));
        prop.Property.Value.ResetDisplayedValues("Yes", "No");
        prop.Property.Feel = _PropertyGrid.GetRegisteredFeel("none");
        
        // Formatted with "c", the current culture's currency format, so a total of 1234.5 shows as
        // $1,234.50 under en-US. The string type keeps that text as it is.
        prop = _PropertyGrid.AppendManagedProperty(categoryCondition, 1, "Contract Total",
                                                                        typeof(string), _Contract.TotalPrice.ToString("c"));
        prop.Property.Feel = _PropertyGrid.GetRegisteredFeel("none");

        // Each project adds its own root category after the contract category, in the order the
        // Projects collection returns them.
        foreach (Project project in _Contract.Projects)
        {
          // For project number 12-345 the heading reads "Project [12-345] Information:".
          categoryCondition = _PropertyGrid.AppendRootCategory(project.ID, "Project [" + project.ProjectNumber + "] Information:");

          prop = _PropertyGrid.AppendManagedProperty(categoryCondition, 1, "Location",
                                                                        typeof(string), project.Location);
          prop.Property.Feel = _PropertyGrid.GetRegisteredFeel("none");

          prop = _PropertyGrid.AppendManagedProperty(categoryCondition, 1, "Description",
                                                                        typeof(string), project.Description);
          prop.Property.Feel = _PropertyGrid.GetRegisteredFeel("none");
          prop.Property.Look = new PropertyMultilineEditLook();
          prop.Property.HeightMultiplier = 3;

          prop = _PropertyGrid.AppendManagedProperty(categoryCondition, 1, "Project Type",
                                                                        typeof(string), project.Type.GetEnumDescription());
          prop.Property.Feel = _PropertyGrid.GetRegisteredFeel("none");

          // Each of the three optional identifiers gets a row only when it has text, so a project
          // without them shows no blank rows.
          if (!project.FedStateNumber.IsNullOrEmpty())
          {
            prop = _PropertyGrid.AppendManagedProperty(categoryCondition, 1, "Federal/State Number",
                                                                          typeof(string), project.FedStateNumber);
            prop.Property.Feel = _PropertyGrid.GetRegisteredFeel("none");
          }

          if (!project.FedItemNumber.IsNullOrEmpty())
          {
            prop = _PropertyGrid.AppendManagedProperty(categoryCondition, 1, "Federal Item Number",
                                                                          typeof(string), project.FedItemNumber);
            prop.Property.Feel = _PropertyGrid.GetRegisteredFeel("none");
          }

          if (!project.ControlSection.IsNullOrEmpty())
          {
            prop = _PropertyGrid.AppendManagedProperty(categoryCondition, 1, "Control Section",
                                                                          typeof(string), project.ControlSection);
            prop.Property.Feel = _PropertyGrid.GetRegisteredFeel("none");
          }

          foreach (Estimate estimate in project.Estimates)
          {
            // Each estimate nests under its project's category, titled with its ID, e.g. "Estimate
            // #7 Information:".
            PropertyEnumerator subCategory = _PropertyGrid.AppendSubCategory(categoryCondition, estimate.ID,
                                                                             "Estimate #" + estimate.ID + " Information:");

            prop = _PropertyGrid.AppendManagedProperty(subCategory, 1, "Description",
                                                                       typeof(string), estimate.Description);
            prop.Property.Feel = _PropertyGrid.GetRegisteredFeel("none");

            prop = _PropertyGrid.AppendManagedProperty(subCategory, 1, "Date Created",
                                                                       typeof(DateTime), estimate.DateCreated);
            prop.Property.Feel = _PropertyGrid.GetRegisteredFeel("none");

            prop = _PropertyGrid.AppendManagedProperty(subCategory, 1, "Date Last Edited",
                                                                       typeof(DateTime), estimate.DateLastEdited);
            prop.Property.Feel = _PropertyGrid.GetRegisteredFeel("none");

            prop = _PropertyGrid.AppendManagedProperty(subCategory, 1, "Default",
                                                                       typeof(bool), estimate.Default);
            prop.Property.Feel = _PropertyGrid.GetRegisteredFeel("none");

            prop = _PropertyGrid.AppendManagedProperty(subCategory, 1, "Estimate Total",
                                                                       typeof(string), estimate.TotalPrice.ToString("c"));
            prop.Property.Feel = _PropertyGrid.GetRegisteredFeel("none");

            // Only the count of items is shown, as text; the items themselves are not listed.
            prop = _PropertyGrid.AppendManagedProperty(subCategory, 1, "Item Count",
                                                                       typeof(string), estimate.Items.Count.ToString());
            prop.Property.Feel = _PropertyGrid.GetRegisteredFeel("none");

            // The "Categories" subcategory is added only when the estimate has at least one
            // category, so an empty list adds no heading.
            if (estimate.Categories.Count > 0)
            {
              // This subcategory reuses the estimate's ID as its identifier, the same value given
              // to its parent subcategory.
              PropertyEnumerator categoriesSubCategory = _PropertyGrid.AppendSubCategory(subCategory, estimate.ID,
                                                                                         "Categories");
              foreach (EstimateCategory category in estimate.Categories)
              {
                // Every row is labelled "Category", and its value joins ID and description, e.g.
                // ID 3 with "Paving" shows "3: Paving".
                prop = _PropertyGrid.AppendManagedProperty(categoriesSubCategory, 1, "Category",
                                                                                    typeof(string), category.ID + ": " + category.Description);
                prop.Property.Feel = _PropertyGrid.GetRegisteredFeel("none");
              }
            }
          }
        }

        // Runs after all rows exist, so the label column is sized to the longest label actually
        // added.
        _PropertyGrid.AdjustLabelColumn();
        _PropertyGrid.Refresh();

      }
      catch (Exception ex)
      {
        // Any failure while building is shown to the user. Rows added before the failure stay in
        // the grid.
        ex.DisplayException(this);
      }
      finally
      {
        // Runs on both success and failure, so the form never stays on the wait cursor.
        this.Cursor = System.Windows.Forms.Cursors.Default;
      }
    }

    #endregion // Event Handlers
  }
}
