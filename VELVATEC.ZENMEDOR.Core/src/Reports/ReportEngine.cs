using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using VisualHint.SmartPropertyGrid;
using PropertyGrid = VisualHint.SmartPropertyGrid.PropertyGrid;

namespace VELVATEC.ZENMEDOR.Core.Reports
{
    /// <summary>
    /// Drives one set of reports: the list the ReportForm offers, the contract/project/estimate they
    /// run on, their options, and the data set a report is filled from. Subclasses name the report
    /// file and fill ReportDataSet; the viewer reads the rest.
    /// </summary>
    public abstract class ReportEngine
    {
        private List<ReportInfo> _ReportInfoList;

        public Contract Contract { get; set; }

        public int ProjectID { get; set; }

        public int EstimateID { get; set; }

        /// <summary>
        /// The ID of the report chosen last (set by SetupReport or a subclass's Setup methods).
        /// </summary>
        public string ReportID { get; set; }

        /// <summary>
        /// Filled by GenerateReportDataSet or a subclass's Setup methods; the first table is the
        /// report's detail data, the others its headers and subreports.
        /// </summary>
        public DataSet ReportDataSet { get; set; }

        /// <summary>
        /// True when the reports run on one estimate, so the form asks for project and estimate.
        /// </summary>
        public virtual bool RequiresEstimate { get { return false; } }

        /// <summary>
        /// The reports this engine offers; filled once by PopulateReportInfoList.
        /// </summary>
        public List<ReportInfo> ReportInfoList
        {
            get
            {
                if (_ReportInfoList == null)
                {
                    _ReportInfoList = new List<ReportInfo>();
                    PopulateReportInfoList();
                }
                return _ReportInfoList;
            }
        }

        public abstract string ReportFilenameWithoutExtension { get; }

        public abstract string ReportFormTitle { get; }

        public virtual Dictionary<string, string> ReportFieldTextValues { get { return new Dictionary<string, string>(); } }

        public virtual Dictionary<string, bool> ReportSectionVisibility { get { return new Dictionary<string, bool>(); } }

        public virtual Dictionary<string, ForcePageBreak> ReportSectionPageBreaks { get { return new Dictionary<string, ForcePageBreak>(); } }

        public virtual Dictionary<string, byte> SubreportDataSourceIndexes { get { return new Dictionary<string, byte>(); } }

        /// <summary>
        /// The report (within the report file) to show; a subclass may pick a variant of ReportID.
        /// </summary>
        public virtual string GetActualReportID()
        {
            return ReportID;
        }

        /// <summary>
        /// Lets the user pick the contract to report on; false when none was picked.
        /// </summary>
        public abstract bool SelectContract(Form parentForm);

        /// <summary>
        /// Fills ReportDataSet for ReportID on an open connection; false when there is no data.
        /// </summary>
        protected abstract bool GenerateReportDataSet(SqlConnection connection);

        /// <summary>
        /// Adds the ReportInfo entries of this engine to ReportInfoList.
        /// </summary>
        protected abstract void PopulateReportInfoList();

        /// <summary>
        /// Adds the options of ReportID under rootEnum.
        /// </summary>
        protected abstract void SetupReportOptions(PropertyGrid propertyGrid, PropertyEnumerator rootEnum);

        protected void AddReportInfo(string id, string name, string description)
        {
            _ReportInfoList.Add(new ReportInfo(id, name, description));
        }

        /// <summary>
        /// Makes reportID the current report and lists its options in the grid.
        /// </summary>
        public void SetupReport(string reportID, PropertyGrid propertyGrid)
        {
            ReportID = reportID;
            PropertyEnumerator rootEnum = propertyGrid.AppendRootCategory(0, "Report Options");
            SetupReportOptions(propertyGrid, rootEnum);
        }

        /// <summary>
        /// Checks the options the current report needs; errorText says what is missing.
        /// </summary>
        public virtual bool RequiredReportOptionsSet(out string errorText)
        {
            errorText = string.Empty;
            return true;
        }

        /// <summary>
        /// Answers a click on a lookup option (the property's Tag names it).
        /// </summary>
        public virtual void PropertyGrid_HyperLinkPropertyClicked(PropertyGrid propertyGrid, string propertyTag)
        {
        }

        /// <summary>
        /// Opens a connection to the program's database and fills ReportDataSet.
        /// </summary>
        public bool GenerateReportData()
        {
            using (var connection = new SqlConnection(CoreDBUtils.DBConnectionProvider.ADONETConnectionString))
            {
                connection.Open();
                return GenerateReportDataSet(connection);
            }
        }

        /// <summary>
        /// Drops lookup lists cached for the options grid.
        /// </summary>
        public virtual void ClearLookupCache()
        {
        }
    }
}
