using System.Data.SqlClient;
using C1.Win.C1FlexGrid;
using VELVATEC.ZENMEDOR.Core;

namespace VELVATEC.ZENMEDOR.ProjectEstimator
{
    /// <summary>
    /// Contract list engine for the estimator; it only supplies stored procedure names, grid column
    /// visibility and which check-in/undo mode the base engine runs in.
    /// </summary>
    public class ProjectEstimatorContractListEngine : ContractListEngine
    {
        #region |  Procedures  |

        /// <summary>
        /// Normal contract list view, built with the base engine's default constructor.
        /// </summary>
        public static ProjectEstimatorContractListEngine GetEngine()
        {
            return new ProjectEstimatorContractListEngine();
        }

        // We are exploiting the optional constructor parameters by passing
        // a value for CurrentUserID since we don't need an accurate Admin flag
        public static ProjectEstimatorContractListEngine GetEngineForCheckinUndo(int currentUserID)
        {
            return new ProjectEstimatorContractListEngine(currentUserID);
        }

        /// <summary>
        /// Administrator check-in/undo view; no user ID is passed, so the list is not limited to
        /// one user.
        /// </summary>
        public static ProjectEstimatorContractListEngine GetEngineForAdminCheckinUndo()
        {
            return new ProjectEstimatorContractListEngine(true);
        } 
        #endregion

        #region |  Properties  |

        /// <summary>
        /// Stored procedure names are schema-qualified and must match the database exactly, since
        /// the base engine is handed these strings.
        /// </summary>
        protected override string CheckedOutByStoredProc
        {
            get { return "dbo.ContractList_ListCheckoutUsers"; }
        }

        protected override string ContractListStoredProc
        {
            get { return "dbo.ContractList_EstimatorContracts"; }
        }

        protected override string ContractYearStoredProc
        {
            get { return "dbo.ContractList_ListContractYears"; }
        }

        protected override string GroupStoredProc
        {
            get { return "dbo.ContractList_ListGroups"; }
        }

        protected override string ProjectTypeStoredProc
        {
            get { return "dbo.ContractList_ListProjectTypes"; }
        }

        public override bool ShowExpandedTreeview
        {
            // Since the Administrators have the ability to "undo/checkin"
            // projects for all ZENMEDOR personnel combining this flag with
            // the existing IsForCheckOutOrUndo flag handles both cases
            get { return IsForCheckOutOrUndo; }
        }
        #endregion

        #region |  Constructors  |

        // Constructor to focus on Admin Undo / Checkin Functionality
        private ProjectEstimatorContractListEngine(bool adminCheckoutList) : base(adminCheckoutList)
        {
        }

        /// <summary>
        /// The false argument is a placeholder admin flag, required so that currentUserID can be
        /// passed positionally.
        /// </summary>
        private ProjectEstimatorContractListEngine(int currentUserID) : base(false, currentUserID)
        {
        }

        private ProjectEstimatorContractListEngine()
        {
        }
        #endregion

        #region |  Methods  |

        /// <summary>
        /// Only the grouping column is hidden here; any other column visibility is left as the grid
        /// already has it.
        /// </summary>
        public override void ShowHideGridColumns(C1FlexGrid gridControl)
        {
            // Cols["GroupBy"] presumes the bound data has a column of that name.
            gridControl.Cols["GroupBy"].Visible = false;
        }


        #endregion
    }
}
