using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using DALRINOR.Common.Extensions.PCL;
using DAL = DALRINOR.Common.DB.PCL.DALUtils;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// A project of a contract (a row of dbo.Project) with its estimates; one of them is the
    /// default estimate.
    /// </summary>
    public class Project : INotifyPropertyChanged
    {
        private string _ProjectNumber;
        private string _Location1;
        private string _Location2;
        private string _Description;
        private string _FedStateNumber;
        private string _FedItemNumber;
        private string _ControlSection;
        private ProjectType _Type;
        private readonly List<Estimate> _Estimates = new List<Estimate>();

        public event PropertyChangedEventHandler PropertyChanged;

        public Project(int id)
        {
            ID = id;
        }

        /// <summary>
        /// A project from its dbo.Project row, with its estimates from contractDataSet.
        /// </summary>
        internal Project(DataRow row, DataSet contractDataSet)
            : this((int)row["ID"])
        {
            // Fields are set directly rather than through the properties, so loading does not set
            // DataChanged.
            _ProjectNumber = row["ProjectNumber"].ToSafeString();
            _Location1 = row["Location1"].ToSafeString();
            _Location2 = row["Location2"].ToSafeString();
            _Description = row["Description"].ToSafeString();
            _FedStateNumber = row["FedStateNumber"].ToSafeString();
            _FedItemNumber = row["FedItem"].ToSafeString();
            _ControlSection = row["ControlSection"].ToSafeString();
            // A null type reads as Miscellaneous; any other integer is cast without a range check.
            _Type = row["ProjectType"] == DBNull.Value ? ProjectType.Miscellaneous : (ProjectType)Convert.ToInt32(row["ProjectType"]);
            // Server_CheckedOut must not be null, because the cast throws on DBNull.
            CheckedOut = (bool)row["Server_CheckedOut"];
            // 0 means no user is recorded.
            CheckedOutByID = row["Server_User"] == DBNull.Value ? 0 : Convert.ToInt32(row["Server_User"]);
            if (contractDataSet.Tables.Contains("Estimate"))
            {
                // The filter is built from the integer ID; only this project's estimates are
                // loaded.
                foreach (DataRow estRow in contractDataSet.Tables["Estimate"].Select("ProjectID=" + ID))
                {
                    _Estimates.Add(new Estimate(estRow, contractDataSet));
                }
            }
        }

        public int ID { get; set; }

        public bool CheckedOut { get; set; }

        public int CheckedOutByID { get; set; }

        /// <summary>
        /// True when a value changed since the project was loaded or saved.
        /// </summary>
        public bool DataChanged { get; set; }

        public string ProjectNumber
        {
            get { return _ProjectNumber; }
            set { if (_ProjectNumber != value) { _ProjectNumber = value; OnPropertyChanged("ProjectNumber"); } }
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
            // ToSafeString guards null parts, and Trim drops the space when either part is empty.
            // Example: "Main St" and "" give "Main St".
            get { return (_Location1.ToSafeString() + " " + _Location2.ToSafeString()).Trim(); }
        }

        public string ProjectNumberWithLocation
        {
            // Example: number "1234" with location "Main St" gives "1234 (Main St)"; with no
            // location it gives just "1234".
            get { return Location.Length == 0 ? ProjectNumber : string.Format("{0} ({1})", ProjectNumber, Location); }
        }

        public string Description
        {
            get { return _Description; }
            set { if (_Description != value) { _Description = value; OnPropertyChanged("Description"); } }
        }

        public string FedStateNumber
        {
            get { return _FedStateNumber; }
            set { if (_FedStateNumber != value) { _FedStateNumber = value; OnPropertyChanged("FedStateNumber"); } }
        }

        public string FedItemNumber
        {
            get { return _FedItemNumber; }
            set { if (_FedItemNumber != value) { _FedItemNumber = value; OnPropertyChanged("FedItemNumber"); } }
        }

        public string ControlSection
        {
            get { return _ControlSection; }
            set { if (_ControlSection != value) { _ControlSection = value; OnPropertyChanged("ControlSection"); } }
        }

        public ProjectType Type
        {
            get { return _Type; }
            set { if (_Type != value) { _Type = value; OnPropertyChanged("Type"); } }
        }

        public List<Estimate> Estimates { get { return _Estimates; } }

        /// <summary>
        /// The estimate marked default, else the first one (null when there is none).
        /// </summary>
        public Estimate DefaultEstimate
        {
            get { return _Estimates.FirstOrDefault(e => e.Default) ?? _Estimates.FirstOrDefault(); }
        }

        public Estimate EstimateByID(int estimateID)
        {
            return _Estimates.FirstOrDefault(e => e.ID == estimateID);
        }

        /// <summary>
        /// True when another user has the project checked out.
        /// </summary>
        public bool IsReadOnly(int userID)
        {
            // A checked-out project with no recorded user (0) is read-only for every user ID
            // except 0.
            return CheckedOut && CheckedOutByID != userID;
        }

        /// <summary>
        /// Appends a new estimate: a copy of baseEstimate's categories and items, or an empty one.
        /// The first estimate of a project is its default.
        /// </summary>
        public Estimate AddNewEstimate(Estimate baseEstimate)
        {
            // One past the highest ID rather than the count, so IDs stay unique after removals.
            // Example: IDs 1, 2, 5 give 6.
            int newID = _Estimates.Count == 0 ? 1 : _Estimates.Max(e => e.ID) + 1;
            Estimate estimate = baseEstimate != null
                ? baseEstimate.Clone(newID)
                : new Estimate(newID, "New Estimate", DateTime.Now, DateTime.Now, CoreUtils.Settings != null ? CoreUtils.Settings.ProjectEngineer : string.Empty, false) { ProjectID = ID };
            if (_Estimates.Count == 0)
                estimate.Default = true;
            _Estimates.Add(estimate);
            DataChanged = true;
            OnPropertyChanged("Estimates");
            return estimate;
        }

        /// <summary>
        /// Appends a copy of a 2003 estimate holding the items whose pay item code has a 2012
        /// entry in dbo.zlkPayItemCodes; returns the items that could not be carried over
        /// (PayItemCode, SpecYear, SupplementalDescription, Quantity, UnitPrice).
        /// </summary>
        public DataTable ConvertEstimateTo2012(Estimate estimate)
        {
            var untransferred = new DataTable("UntransferredItems");
            untransferred.Columns.Add("PayItemCode", typeof(int));
            untransferred.Columns.Add("SpecYear", typeof(string));
            untransferred.Columns.Add("SupplementalDescription", typeof(string));
            untransferred.Columns.Add("Quantity", typeof(decimal));
            untransferred.Columns.Add("UnitPrice", typeof(decimal));

            HashSet<int> codes2012;
            // The codes are read once per call into a set, so each item is checked without another
            // query.
            using (var codesTable = DAL.Inline.GetDataTable(CoreDBUtils.DBConnectionProvider,
                "SELECT PayItemCode FROM dbo.zlkPayItemCodes WHERE SpecYear=@SpecYear", "@SpecYear", "2012"))
            {
                codes2012 = new HashSet<int>(codesTable.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["PayItemCode"])));
            }

            // The new estimate is added even when no item carries over, and it is the default only
            // when the project had no estimate.
            var converted = AddNewEstimate(null);
            converted.Description = estimate.Description + " (2012 codes)";
            converted.Categories.AddRange(estimate.Categories.Select(c => c.Clone()));
            foreach (var item in estimate.Items)
            {
                if (codes2012.Contains(item.PayItem.PayItemCode))
                {
                    var payItem = new PayItem("2012", item.PayItem.PayItemCode, item.PayItem.Description, item.PayItem.Units,
                        item.PayItem.IsJALLETECMiscCode, item.PayItem.IsUserDefined, item.PayItem.SupplementalDescription);
                    // Item, category and breakdown IDs carry over unchanged so the items still
                    // match the cloned categories.
                    converted.Items.Add(new EstimateItem(item.ID, payItem, item.Quantity, item.UnitPrice, item.CategoryID, item.BreakdownID, item.Note));
                }
                else
                {
                    // Values must follow the column order defined above.
                    untransferred.Rows.Add(item.PayItem.PayItemCode, item.PayItem.SpecYear, item.PayItem.SupplementalDescription, item.Quantity, item.UnitPrice);
                }
            }
            return untransferred;
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Every property change marks the project changed, whether or not anyone listens.
            DataChanged = true;
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            return ProjectNumber;
        }
    }
}
