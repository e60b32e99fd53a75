/*
 * Supplies the base contract-list engine with its stored procedure names and grid column
 * visibility for the Job Manager. Each static factory picks a private constructor or sets the
 * private flag, and that flag then selects which set of procedure names every override returns.
 * Only GetEngineForCreateNew sets the flag, so all other engines read the Job-specific procedures.
 */
using C1.Win.C1FlexGrid;
using VELVATEC.ZENMEDOR.Core;

namespace VELVATEC.ZENMEDOR.LocalJobManager
{
    /// <summary>
    /// Contract list for the Job Manager.
    /// Supplies Job-Manager-specific stored procs and grid column visibility rules.
    ///
    ///   - GetEngine()             → existing Jobs
    ///   - GetEngineForCreateNew() → contracts to create a new Job from
    /// </summary>
    public class JobManagerContractListEngine : VELVATEC.ZENMEDOR.Core.ContractListEngine
    {
        /// <summary>
        /// Set only by the object initializer in GetEngineForCreateNew; every other factory leaves
        /// it false, so it never changes after construction.
        /// </summary>
        private bool _ForCreateNew;

        public static JobManagerContractListEngine GetEngine()
        {
            return new JobManagerContractListEngine();
        }

        public static JobManagerContractListEngine GetEngineForCreateNew()
        {
            return new JobManagerContractListEngine { _ForCreateNew = true };
        }

        /// <summary>
        /// Builds through the base constructor taking false and the user ID; the flag stays false,
        /// so this engine uses the Job procedures.
        /// </summary>
        public static JobManagerContractListEngine GetEngineForCheckInUndo(int currentUserID)
        {
            return new JobManagerContractListEngine(currentUserID);
        }

        /// <summary>
        /// Passes true to the single-argument base constructor; the flag stays false here too.
        /// </summary>
        public static JobManagerContractListEngine GetEngineForAdminCheckInUndo()
        {
            return new JobManagerContractListEngine(true);
        }


        protected override string CheckedOutByStoredProc
        {
            get { return "dbo.ContractList_ListJobCheckoutUsers"; }
        }

        protected override string ContractListStoredProc
        {
            get
            {
                // For example, an engine from GetEngine returns dbo.ContractList_Jobs, while one
                // from GetEngineForCreateNew returns dbo.ContractList_EstimatorContracts.
                return _ForCreateNew
                    ? "dbo.ContractList_EstimatorContracts"
                    : "dbo.ContractList_Jobs";
            }
        }

        protected override string ContractYearStoredProc
        {
            get
            {
                return _ForCreateNew
                    ? "dbo.ContractList_ListContractYears"
                    : "dbo.ContractList_ListJobYears";
            }
        }

        protected override string GroupStoredProc
        {
            get
            {
                return _ForCreateNew
                    ? "dbo.ContractList_ListGroups"
                    : "dbo.ContractList_ListJobGroups";
            }
        }

        protected override string ProjectTypeStoredProc
        {
            get
            {
                return _ForCreateNew
                    ? "dbo.ContractList_ListProjectTypes"
                    : "dbo.ContractList_ListJobProjectTypes";
            }
        }


        /// <summary>
        /// All constructors are private, so instances can only come from the static factories.
        /// </summary>
        private JobManagerContractListEngine(bool adminCheckoutList)
            : base(adminCheckoutList)
        {
        }

        private JobManagerContractListEngine(int currentUserID)
            : base(false, currentUserID)
        {
        }

        private JobManagerContractListEngine()
        {
        }

        /// <summary>
        /// The Job column is visible only for engines built by GetEngineForCreateNew.
        /// </summary>
        public override void ShowHideGridColumns(C1FlexGrid gridControl)
        {
            // GroupBy is never shown in this app.
            gridControl.Cols["Job"].Visible = _ForCreateNew;
            gridControl.Cols["GroupBy"].Visible = false;
        }
    }
}
