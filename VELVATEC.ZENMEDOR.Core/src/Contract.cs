using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using VELVATEC.Common.DB;
using DAL = DALRINOR.Common.DB.PCL.DALUtils;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// A contract (a row of dbo.Contract) with its projects and, when it has them, its bid project
    /// and its job. Load reads all of it from the contract's data set.
    /// </summary>
    public class Contract : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// The tables of a contract's data set, in the order dbo.Contract_GetContract returns them.
        /// </summary>
        private static readonly string[] CONTRACT_TABLES =
        {
            "Contract", "Project", "Estimate", "EstimateCategory", "EstimateItem",
            "BidProject", "BidItems", "Bidders", "Bids",
            "Job", "JobItems", "JobPostings", "JobPostingItems", "JobPayEstimates", "JobPayEstimateItems", "JobContractMods", "JobContractModItems"
        };

        /// <summary>
        /// The first line of an exported contract file; the version line follows it.
        /// </summary>
        private const string EXPORT_HEADER = "ZENMEDORCONTRACT";

        private string _ContractNumber;
        private string _Description;
        private string _Location1;
        private string _Location2;
        private string _Group;
        private short _ContractYear;
        private bool _Inactive;
        private bool _JALLETEC;
        private WorkType _WorkType;
        private readonly List<Project> _Projects = new List<Project>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A new contract (not yet saved) with one project.
        /// </summary>
        public Contract()
        {
            NewContract = true;
            _ContractYear = (short)DateTime.Now.Year;
            AddNewProject();
        }

        private Contract(DataSet contractDataSet)
        {
            var row = contractDataSet.Tables["Contract"].Rows[0];
            ID = (int)row["ID"];
            _ContractNumber = row["ContractID"].ToSafeString();
            _Description = row["Description"].ToSafeString();
            _Inactive = (bool)row["Inactive"];
            _ContractYear = Convert.ToInt16(row["ContractYear"]);
            _Location1 = row["Location1"].ToSafeString();
            _Location2 = row["Location2"].ToSafeString();
            _WorkType = (WorkType)Convert.ToInt32(row["WorkType"]);
            _Group = row["Grp"].ToSafeString();
            _JALLETEC = (bool)row["JALLETEC"];
            CheckedOut = (bool)row["Server_CheckedOut"];
            CheckedOutByID = row["Server_User"] == DBNull.Value ? 0 : Convert.ToInt32(row["Server_User"]);

            foreach (DataRow projectRow in contractDataSet.Tables["Project"].Rows)
            {
                _Projects.Add(new Project(projectRow, contractDataSet));
            }
            if (contractDataSet.Tables.Contains("BidProject") && contractDataSet.Tables["BidProject"].Rows.Count > 0)
            {
                BidProject = new BidProject(contractDataSet.Tables["BidProject"], contractDataSet);
            }
            if (contractDataSet.Tables.Contains("Job") && contractDataSet.Tables["Job"].Rows.Count > 0)
            {
                Job = new Job(contractDataSet.Tables["Job"], contractDataSet);
            }
        }

        #region Properties

        public int ID { get; private set; }

        /// <summary>
        /// True until the contract is saved for the first time.
        /// </summary>
        public bool NewContract { get; private set; }

        public bool CheckedOut { get; private set; }

        public int CheckedOutByID { get; private set; }

        public string ContractNumber
        {
            get { return _ContractNumber; }
            set { if (_ContractNumber != value) { _ContractNumber = value; OnPropertyChanged("ContractNumber"); } }
        }

        public string Description
        {
            get { return _Description; }
            set { if (_Description != value) { _Description = value; OnPropertyChanged("Description"); } }
        }

        public string Location1
        {
            get { return _Location1; }
            set { if (_Location1 != value) { _Location1 = value; OnPropertyChanged("Location1"); } }
        }

        public string Location2
        {
            get { return _Location2; }
            set { if (_Location2 != value) { _Location2 = value; OnPropertyChanged("Location2"); } }
        }

        /// <summary>
        /// Location1 and Location2, one after the other.
        /// </summary>
        public string Location
        {
            get { return (_Location1.ToSafeString() + " " + _Location2.ToSafeString()).Trim(); }
        }

        public string Group
        {
            get { return _Group; }
            set { if (_Group != value) { _Group = value; OnPropertyChanged("Group"); } }
        }

        public short ContractYear
        {
            get { return _ContractYear; }
            set { if (_ContractYear != value) { _ContractYear = value; OnPropertyChanged("ContractYear"); } }
        }

        public bool Inactive
        {
            get { return _Inactive; }
            set { if (_Inactive != value) { _Inactive = value; OnPropertyChanged("Inactive"); } }
        }

        /// <summary>
        /// True for an agency contract, false for a local one.
        /// </summary>
        public bool JALLETEC
        {
            get { return _JALLETEC; }
            set { if (_JALLETEC != value) { _JALLETEC = value; OnPropertyChanged("JALLETEC"); } }
        }

        public WorkType WorkType
        {
            get { return _WorkType; }
            set { if (_WorkType != value) { _WorkType = value; OnPropertyChanged("WorkType"); } }
        }

        public List<Project> Projects { get { return _Projects; } }

        /// <summary>
        /// The bids of the contract; null when it has none.
        /// </summary>
        public BidProject BidProject { get; private set; }

        /// <summary>
        /// The contract's local job; null when it is not managed as one.
        /// </summary>
        public Job Job { get; private set; }

        /// <summary>
        /// The sum of each project's default estimate.
        /// </summary>
        public decimal TotalPrice
        {
            get { return _Projects.Where(p => p.DefaultEstimate != null).Sum(p => p.DefaultEstimate.TotalPrice); }
        }

        #endregion

        public Project ProjectByID(int projectID)
        {
            return _Projects.FirstOrDefault(p => p.ID == projectID);
        }

        /// <summary>
        /// Appends a project (with one estimate) numbered after the last.
        /// </summary>
        public Project AddNewProject()
        {
            var project = new Project(_Projects.Count == 0 ? 1 : _Projects.Max(p => p.ID) + 1)
            {
                ProjectNumber = ContractNumber.ToSafeString(),
                Location1 = Location1.ToSafeString(),
                Location2 = Location2.ToSafeString(),
                Description = Description.ToSafeString()
            };
            project.AddNewEstimate(null);
            _Projects.Add(project);
            OnPropertyChanged("Projects");
            return project;
        }

        /// <summary>
        /// True when another user has the contract checked out.
        /// </summary>
        public bool IsReadOnly(int userID)
        {
            return CheckedOut && CheckedOutByID != userID;
        }

        /// <summary>
        /// The bidders ranked by total with the engineer's estimate (the contract total) as a row
        /// of its own; only that row when the contract has no bids.
        /// </summary>
        public DataTable GetBidderRankingTable()
        {
            return (BidProject ?? new BidProject()).BidderRankingTable(TotalPrice);
        }

        /// <summary>
        /// The spec year of all the contract's estimate items; MIXED_SPEC_YEAR when they differ,
        /// 0 when there are none.
        /// </summary>
        public const int MIXED_SPEC_YEAR = -1;

        public int GetPayItemSpecYear()
        {
            var years = _Projects.SelectMany(p => p.Estimates).SelectMany(e => e.Items).Select(i => i.PayItem.SpecYear).Distinct().ToList();
            if (years.Count == 0)
                return 0;
            int year;
            return years.Count == 1 && int.TryParse(years[0], out year) ? year : MIXED_SPEC_YEAR;
        }

        /// <summary>
        /// Writes one estimate of one project as an exported estimate file (the contract file's
        /// layout with only that project and estimate).
        /// </summary>
        public void ExportEstimate(string fileName, int projectID, int estimateID)
        {
            var project = ProjectByID(projectID);
            WriteExport(fileName, new[] { project }, p => p.Estimates.Where(e => e.ID == estimateID), false);
        }

        /// <summary>
        /// The data of a Road Conductor job for the projects not excluded, with the options
        /// CreateRoadConductorJobOptionsForm.GetOptions gives: a Job table (named and described as
        /// the contract, the chosen bidder and prime contractor, dates) and an Items table with the
        /// default estimate's items of each project, or, when the job is not from the estimate, the
        /// bid items with the chosen bidder's unit prices.
        /// </summary>
        public static DataSet CreateRoadConductorJob(int contractID, List<int> excludedProjectIDs, bool fromEstimate, string bidderID, string primeContractor, DateTime beginDate, DateTime endDate)
        {
            using (var contract = Load(contractID))
            {
                var dataSet = new DataSet("RoadConductorJob");
                var job = dataSet.Tables.Add("Job");
                job.Columns.Add("Name", typeof(string));
                job.Columns.Add("Description", typeof(string));
                job.Columns.Add("FromEstimate", typeof(bool));
                job.Columns.Add("BidderID", typeof(string));
                job.Columns.Add("PrimeContractor", typeof(string));
                job.Columns.Add("BeginDate", typeof(DateTime));
                job.Columns.Add("EndDate", typeof(DateTime));
                job.Columns.Add("ContractNumber", typeof(string));
                job.Rows.Add(contract.ContractNumber, contract.Description, fromEstimate, bidderID, primeContractor, beginDate, endDate, contract.ContractNumber);

                var items = dataSet.Tables.Add("Items");
                items.Columns.Add("ProjectNumber", typeof(string));
                items.Columns.Add("PayItemCode", typeof(int));
                items.Columns.Add("SpecYear", typeof(string));
                items.Columns.Add("SupplementalDescription", typeof(string));
                items.Columns.Add("Quantity", typeof(decimal));
                items.Columns.Add("UnitPrice", typeof(decimal));
                if (fromEstimate)
                {
                    foreach (var project in contract.Projects.Where(p => !excludedProjectIDs.Contains(p.ID) && p.DefaultEstimate != null))
                    {
                        foreach (var item in project.DefaultEstimate.Items)
                        {
                            items.Rows.Add(project.ProjectNumber, item.PayItem.PayItemCode, item.PayItem.SpecYear, item.PayItem.SupplementalDescription, item.Quantity, item.UnitPrice);
                        }
                    }
                }
                else
                {
                    var bidder = contract.BidProject.BidderByVendorID(bidderID);
                    foreach (var item in contract.BidProject.BidItems.Values.Where(i => !excludedProjectIDs.Contains(i.ProjectID)))
                    {
                        items.Rows.Add(contract.ProjectByID(item.ProjectID).ProjectNumber, item.PayItem.PayItemCode, item.PayItem.SpecYear, item.PayItem.SupplementalDescription,
                            item.Quantity, bidder.BidForBidItem(item.ID).BidPrice);
                    }
                }
                return dataSet;
            }
        }

        /// <summary>
        /// Writes the contract as an exported contract file: a header and version line, the
        /// contract, its projects, estimates and items, then the bid project and the job sections.
        /// </summary>
        public void Export(string fileName)
        {
            WriteExport(fileName, _Projects, p => p.Estimates, true);
        }

        private void WriteExport(string fileName, IEnumerable<Project> projects, Func<Project, IEnumerable<Estimate>> estimatesOf, bool withBidsAndJob)
        {
            const string nl = "¶";
            var export = new StringBuilder();
            export.AppendLine(EXPORT_HEADER);
            export.AppendLine(CoreUtils.VERSION50.ToString());
            export.AppendLine(string.Join("\t", "CONTRACT", ID, ContractNumber, (Description ?? string.Empty).Replace(Environment.NewLine, nl),
                Inactive, ContractYear, Location1, Location2, (int)WorkType, Group, JALLETEC));
            foreach (var project in projects)
            {
                export.AppendLine(string.Join("\t", "PROJECT", project.ID, project.ProjectNumber, project.Location1, project.Location2,
                    (project.Description ?? string.Empty).Replace(Environment.NewLine, nl), project.FedStateNumber, project.FedItemNumber,
                    project.ControlSection, (int)project.Type));
                foreach (var estimate in estimatesOf(project))
                {
                    export.AppendLine(string.Join("\t", "ESTIMATE", project.ID, estimate.ID, estimate.Description, estimate.DateCreated.ToString("s"),
                        estimate.DateLastEdited.ToString("s"), estimate.ProjectEngineer, estimate.Default));
                    foreach (var category in estimate.Categories)
                    {
                        export.AppendLine(string.Join("\t", "CATEGORY", project.ID, estimate.ID, category.ID, category.Description1, category.Description2, category.Section));
                    }
                    foreach (var item in estimate.Items)
                    {
                        export.AppendLine(string.Join("\t", "ITEM", project.ID, estimate.ID, item.ID, item.PayItem.PayItemCode, item.PayItem.SpecYear,
                            (item.PayItem.SupplementalDescription ?? string.Empty).Replace(Environment.NewLine, nl), item.Quantity, item.UnitPrice,
                            item.CategoryID, item.BreakdownID, item.Note));
                    }
                }
            }
            if (withBidsAndJob && BidProject != null)
            {
                export.Append(BidProject.LegacyExportString(ID));
            }
            if (withBidsAndJob && Job != null)
            {
                export.Append(Job.LegacyExportString(ID));
            }
            File.WriteAllText(fileName, export.ToString(), Encoding.UTF8);
        }

        #region Static members

        /// <summary>
        /// The contract's data set: one table per name in CONTRACT_TABLES.
        /// </summary>
        public static DataSet GetContractDataSet(int contractID)
        {
            var dataSet = DAL.Procs.GetDataSet(CoreDBUtils.DBConnectionProvider, "dbo.Contract_GetContract",
                (byte)CONTRACT_TABLES.Length, "@ContractID", contractID);
            dataSet.DataSetName = "ContractData";
            for (int i = 0; i < CONTRACT_TABLES.Length && i < dataSet.Tables.Count; i++)
            {
                dataSet.Tables[i].TableName = CONTRACT_TABLES[i];
            }
            if (dataSet.Tables["Contract"].Rows.Count == 0)
            {
                throw new CoreException("No contract found with ID " + contractID + ".");
            }
            return dataSet;
        }

        public static Contract Load(int contractID)
        {
            return Load(contractID, false);
        }

        /// <summary>
        /// Loads the contract with its projects, bids and job; forExport only reads it (the
        /// contract is not checked out either way).
        /// </summary>
        public static Contract Load(int contractID, bool forExport)
        {
            using (var dataSet = GetContractDataSet(contractID))
            {
                return new Contract(dataSet);
            }
        }

        public static Contract LoadFromContractNumber(string contractNumber)
        {
            var id = DAL.Inline.GetScalar(CoreDBUtils.DBConnectionProvider, "SELECT ID FROM dbo.Contract WHERE ContractID=@ContractNumber",
                "@ContractNumber", contractNumber);
            if (id == null || id == DBNull.Value)
            {
                throw new CoreException("No contract found with number " + contractNumber + ".");
            }
            return Load(Convert.ToInt32(id));
        }

        /// <summary>
        /// Marks the contract's local job checked out by the user, as New Local Job does, and loads
        /// the contract. The contract's own mark (the estimator's check-out) is left alone: Check In,
        /// Undo Check Out and Delete clear the job's mark only.
        /// </summary>
        public static Contract CheckOutContract(int contractID, int userID)
        {
            DAL.Inline.ExecuteNonQuery(CoreDBUtils.DBConnectionProvider,
                "UPDATE dbo.Job SET Server_CheckedOut=1, Server_User=@UserID WHERE ContractID=@ID", "@UserID", userID, "@ID", contractID);
            return Load(contractID);
        }

        /// <summary>
        /// The file name of an exported contract: the contract number without characters a file
        /// name may not hold, plus the extension (which includes its dot).
        /// </summary>
        public static string ExportContractFileName(string contractNumber, string extension)
        {
            return ExportContractFileName(contractNumber) + extension;
        }

        public static string ExportContractFileName(string contractNumber)
        {
            return PortableUtils.RemoveInvalidFilePathCharacters(contractNumber.ToSafeString().Trim());
        }

        /// <summary>
        /// The contract groups in use, for the group list of the contract grid.
        /// </summary>
        public static List<string> GetGroupsList()
        {
            using (var table = DAL.Inline.GetDataTable(CoreDBUtils.DBConnectionProvider,
                "SELECT DISTINCT Grp FROM dbo.Contract WHERE Grp IS NOT NULL AND Grp<>'' ORDER BY Grp"))
            {
                return table.Rows.Cast<DataRow>().Select(r => r["Grp"].ToString()).ToList();
            }
        }

        /// <summary>
        /// Adds a daily posting downloaded from the cloud (tables JobPosting and JobPostingItem) to
        /// its contract's job, under the next free posting ID.
        /// </summary>
        public static void ImportDailyPostingFromCloud(DataSet dataSet)
        {
            using (var ltScope = new LocalTransactionScope(CoreDBUtils.DBConnectionProvider))
            {
                foreach (DataRow posting in dataSet.Tables["JobPosting"].Rows)
                {
                    var contractID = Convert.ToInt32(posting["ContractID"]);
                    var newPostingID = Convert.ToInt32(DAL.Inline.GetScalar(ltScope,
                        "SELECT ISNULL(MAX(PostingID), 0) + 1 FROM dbo.JobPosting WHERE ContractID=@ContractID", "@ContractID", contractID));
                    DAL.Inline.ExecuteNonQuery(ltScope,
                        "INSERT INTO dbo.JobPosting (ContractID, PostingID, ProjectID, PostingDate, FBNo, Notes, Committed) VALUES (@ContractID, @PostingID, @ProjectID, @PostingDate, @FBNo, @Notes, @Committed)",
                        "@ContractID", contractID, "@PostingID", newPostingID, "@ProjectID", Convert.ToInt32(posting["ProjectID"]),
                        "@PostingDate", Convert.ToDateTime(posting["PostingDate"]), "@FBNo", posting["FBNo"].ToSafeString(),
                        "@Notes", posting["Notes"].ToSafeString(), "@Committed", true);
                    if (dataSet.Tables.Contains("JobPostingItem"))
                    {
                        foreach (DataRow item in dataSet.Tables["JobPostingItem"].Select("PostingID=" + Convert.ToInt32(posting["PostingID"])))
                        {
                            DAL.Inline.ExecuteNonQuery(ltScope,
                                "INSERT INTO dbo.JobPostingItem (ContractID, PostingID, ProjItemID, Qty) VALUES (@ContractID, @PostingID, @ProjItemID, @Qty)",
                                "@ContractID", contractID, "@PostingID", newPostingID, "@ProjItemID", Convert.ToInt32(item["ProjItemID"]), "@Qty", Convert.ToDecimal(item["Qty"]));
                        }
                    }
                    DAL.Procs.ExecuteNonQuery(ltScope, "dbo.JOB_UpdateJobItemsQtyPlaced", "@ContractID", contractID);
                }
                ltScope.Complete();
            }
        }

        #endregion

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
            if (BidProject != null)
            {
                BidProject.Dispose();
                BidProject = null;
            }
            if (Job != null)
            {
                Job.Dispose();
                Job = null;
            }
        }

        public override string ToString()
        {
            return ContractNumber;
        }
    }
}
