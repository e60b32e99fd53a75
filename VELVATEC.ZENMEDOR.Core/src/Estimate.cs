using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using DALRINOR.Common.Extensions.PCL;
using DAL = DALRINOR.Common.DB.PCL.DALUtils;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// An estimate of a project (a row of dbo.Estimate) with its categories and items.
    /// </summary>
    public class Estimate : INotifyPropertyChanged
    {
        private string _Description;
        private string _ProjectEngineer;
        private bool _Default;
        private readonly List<EstimateCategory> _Categories = new List<EstimateCategory>();
        private readonly List<EstimateItem> _Items = new List<EstimateItem>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// ProjectID, CheckedOut and CheckedOutByID keep their defaults, and no PropertyChanged is
        /// raised.
        /// </summary>
        public Estimate(int id, string description, DateTime dateCreated, DateTime dateLastEdited, string projectEngineer, bool isDefault)
        {
            ID = id;
            _Description = description;
            DateCreated = dateCreated;
            DateLastEdited = dateLastEdited;
            _ProjectEngineer = projectEngineer;
            _Default = isDefault;
        }

        /// <summary>
        /// An estimate from its dbo.Estimate row, with the categories and items of contractDataSet
        /// that belong to it.
        /// </summary>
        internal Estimate(DataRow row, DataSet contractDataSet)
            : this((int)row["ID"], row["Description"].ToSafeString(), (DateTime)row["DateCreated"], (DateTime)row["DateLastEdit"],
                  row["ProjectEngineer"].ToSafeString(), (bool)row["DefaultEstimate"])
        {
            // The casts throw on a NULL ProjectID or Server_CheckedOut. Only a NULL Server_User is
            // mapped, to 0.
            ProjectID = (int)row["ProjectID"];
            CheckedOutByID = row["Server_User"] == DBNull.Value ? 0 : Convert.ToInt32(row["Server_User"]);
            CheckedOut = (bool)row["Server_CheckedOut"];
            // Both values are ints, so the DataTable.Select filter needs no quoting.
            var filter = string.Format("ProjectID={0} AND EstimateID={1}", ProjectID, ID);
            // A missing EstimateCategory or EstimateItem table leaves that list empty instead of
            // throwing.
            if (contractDataSet.Tables.Contains("EstimateCategory"))
            {
                foreach (DataRow catRow in contractDataSet.Tables["EstimateCategory"].Select(filter))
                {
                    // Stored as the section's abbreviation (e.g. "1RD"), or its name or number.
                    var sectionText = catRow["Section"].ToSafeString().Trim();
                    CategorySection section;
                    // Enum.TryParse is case sensitive and also accepts a number that names no
                    // member. The abbreviation fallback ignores case, takes the first match, and
                    // otherwise uses DEFAULT_SECTION.
                    if (!Enum.TryParse(sectionText, out section))
                    {
                        var byAbbreviation = Enum.GetValues(typeof(CategorySection)).Cast<CategorySection>()
                            .Where(v => CoreUtils.GetCategorySectionAbbreviation(v).EqualsIgnoreCase(sectionText)).ToList();
                        section = byAbbreviation.Count > 0 ? byAbbreviation[0] : EstimateCategory.DEFAULT_SECTION;
                    }
                    _Categories.Add(new EstimateCategory((int)catRow["ID"], catRow["Description1"].ToSafeString(), catRow["Description2"].ToSafeString(), section));
                }
            }
            if (contractDataSet.Tables.Contains("EstimateItem"))
            {
                foreach (DataRow itemRow in contractDataSet.Tables["EstimateItem"].Select(filter))
                {
                    // Convert.ToInt32 and Convert.ToDecimal throw on DBNull, so PayItemCode,
                    // Quantity, UnitPrice and CategoryID must be set in every row.
                    var payItem = new PayItem(itemRow["SpecYear"].ToSafeString(), Convert.ToInt32(itemRow["PayItemCode"]), itemRow["Description"].ToSafeString(),
                        itemRow["Units"].ToSafeString(), false, false, itemRow["SupplementalDescription"].ToSafeString());
                    _Items.Add(new EstimateItem((int)itemRow["ID"], payItem, Convert.ToDecimal(itemRow["Quantity"]), Convert.ToDecimal(itemRow["UnitPrice"]),
                        Convert.ToInt32(itemRow["CategoryID"]), itemRow["BreakdownID"].ToSafeString(), itemRow["Note"].ToSafeString()));
                }
            }
        }

        public int ID { get; set; }

        public int ProjectID { get; set; }

        public bool CheckedOut { get; set; }

        public int CheckedOutByID { get; set; }

        public string Description
        {
            get { return _Description; }
            // These three setters raise PropertyChanged and stamp DateLastEdited only when the
            // value changes. The auto-properties never do either.
            set { if (_Description != value) { _Description = value; OnPropertyChanged("Description"); } }
        }

        public string ProjectEngineer
        {
            get { return _ProjectEngineer; }
            set { if (_ProjectEngineer != value) { _ProjectEngineer = value; OnPropertyChanged("ProjectEngineer"); } }
        }

        public bool Default
        {
            get { return _Default; }
            set { if (_Default != value) { _Default = value; OnPropertyChanged("Default"); } }
        }

        public DateTime DateCreated { get; set; }

        public DateTime DateLastEdited { get; set; }

        /// <summary>
        /// The spec year of the estimate's items (the first item's); empty for an empty estimate.
        /// </summary>
        public string SpecYear
        {
            get { return _Items.Count == 0 ? string.Empty : _Items[0].PayItem.SpecYear; }
        }

        /// <summary>
        /// The live lists are returned. Changing them raises no PropertyChanged and leaves
        /// DateLastEdited unchanged.
        /// </summary>
        public List<EstimateCategory> Categories { get { return _Categories; } }

        public List<EstimateItem> Items { get { return _Items; } }

        public decimal TotalPrice
        {
            // An estimate with no items totals 0.
            get { return _Items.Sum(i => i.TotalPrice); }
        }

        /// <summary>
        /// "#ID: Description", with "(Default)" after the default estimate; shown in combos.
        /// </summary>
        public string DescriptionForCombo
        {
            get { return string.Format("#{0}: {1}{2}", ID, Description, Default ? " (Default)" : string.Empty); }
        }

        /// <summary>
        /// True when another user has the estimate checked out.
        /// </summary>
        public bool IsReadOnly(int userID)
        {
            // For example, if the estimate is checked out by user 7, user 7 may edit it and user 3
            // gets read-only. When the estimate is not checked out, every user may edit it.
            return CheckedOut && CheckedOutByID != userID;
        }

        /// <summary>
        /// A copy (categories and items) under a new ID, not the default.
        /// </summary>
        public Estimate Clone(int newID)
        {
            // The copy gets new dates, is not checked out, and keeps CheckedOutByID at 0.
            var copy = new Estimate(newID, Description, DateTime.Now, DateTime.Now, ProjectEngineer, false) { ProjectID = ProjectID };
            copy._Categories.AddRange(_Categories.Select(c => c.Clone()));
            copy._Items.AddRange(_Items.Select(i => i.Clone()));
            return copy;
        }

        /// <summary>
        /// The units of a lump sum pay item.
        /// </summary>
        private const string LUMP_SUM_UNITS = "LS";

        /// <summary>
        /// One row per item: ID, PayItemCode, SpecYear, Description, SupplementalDescription, Units,
        /// Quantity, UnitPrice, TotalPrice, CategoryID, BreakdownID, Note.
        /// </summary>
        public DataTable GetItemsAsDataTable()
        {
            var table = new DataTable("EstimateItems");
            table.Columns.Add("ID", typeof(int));
            table.Columns.Add("PayItemCode", typeof(int));
            table.Columns.Add("SpecYear", typeof(string));
            table.Columns.Add("Description", typeof(string));
            table.Columns.Add("SupplementalDescription", typeof(string));
            table.Columns.Add("Units", typeof(string));
            table.Columns.Add("Quantity", typeof(decimal));
            table.Columns.Add("UnitPrice", typeof(decimal));
            table.Columns.Add("TotalPrice", typeof(decimal));
            table.Columns.Add("CategoryID", typeof(int));
            table.Columns.Add("BreakdownID", typeof(string));
            table.Columns.Add("Note", typeof(string));
            foreach (var item in _Items)
            {
                table.Rows.Add(item.ID, item.PayItem.PayItemCode, item.PayItem.SpecYear, item.PayItem.Description, item.PayItem.SupplementalDescription,
                    item.PayItem.Units, item.Quantity, item.UnitPrice, item.TotalPrice, item.CategoryID, item.BreakdownID, item.Note);
            }
            return table;
        }

        /// <summary>
        /// The items whose pay item code needs a supplemental description (NoteRequired in
        /// dbo.zlkPayItemCodes) and has none.
        /// </summary>
        public List<EstimateItem> ValidateItems_MissingSuppDesc()
        {
            var blank = _Items.Where(i => i.PayItem.SupplementalDescription.IsNullOrEmpty()).ToList();
            // The database is queried only when some item lacks a supplemental description.
            if (blank.Count == 0)
                return blank;
            using (var codes = DAL.Inline.GetDataTable(CoreDBUtils.DBConnectionProvider,
                "SELECT SpecYear, PayItemCode FROM dbo.zlkPayItemCodes WHERE NoteRequired=1"))
            {
                // Both sides build the key the same way. For example, spec year "A" and code 42
                // give "A|42".
                var required = new HashSet<string>(codes.Rows.Cast<DataRow>().Select(r => r["SpecYear"] + "|" + r["PayItemCode"]));
                return blank.Where(i => required.Contains(i.PayItem.SpecYear + "|" + i.PayItem.PayItemCode)).ToList();
            }
        }

        /// <summary>
        /// The items not in one of the estimate's categories.
        /// </summary>
        public List<EstimateItem> ValidateItems_MissingCategory()
        {
            var categoryIDs = new HashSet<int>(_Categories.Select(c => c.ID));
            return _Items.Where(i => !categoryIDs.Contains(i.CategoryID)).ToList();
        }

        /// <summary>
        /// The lump sum items whose pay item's quantity, over all its lines, is above 1.
        /// </summary>
        public List<EstimateItem> ValidateItems_JALLETECLumpSumWholeQuantities()
        {
            // Units are trimmed and compared ignoring case. For example, two lump sum lines of 0.5
            // and 0.75 sum to 1.25, so both are returned. Lines of 0.5 and 0.5 sum to 1 and are
            // not returned.
            return _Items.Where(i => i.PayItem.Units.Trim().EqualsIgnoreCase(LUMP_SUM_UNITS))
                .GroupBy(i => i.PayItem)
                .Where(g => g.Sum(i => i.Quantity) > 1)
                .SelectMany(g => g).ToList();
        }

        /// <summary>
        /// The items of a pay item that has different unit prices across categories or breakdowns.
        /// </summary>
        public List<EstimateItem> ValidateItems_MismatchedPrices()
        {
            // Decimal equality ignores trailing zeros, so 10.0 and 10.00 count as one price.
            // Prices of 10.00 and 10.50 flag every item of that pay item.
            return _Items.GroupBy(i => i.PayItem)
                .Where(g => g.Select(i => i.UnitPrice).Distinct().Count() > 1)
                .SelectMany(g => g).ToList();
        }

        /// <summary>
        /// The estimate as XML for the agency's Trns*Port system: the contract, the project and
        /// one element per item.
        /// </summary>
        public static string ExportToTrnsPortXML(int contractID, int projectID, int estimateID)
        {
            using (var contract = Contract.Load(contractID))
            {
                var project = contract.ProjectByID(projectID);
                var estimate = project.EstimateByID(estimateID);
                // XAttribute throws on a null value, so each attribute value falls back to an
                // empty string.
                var xml = new XDocument(new XElement("TrnsPortEstimate",
                    new XElement("Contract", new XAttribute("Number", contract.ContractNumber ?? string.Empty),
                        new XElement("Description", contract.Description ?? string.Empty),
                        new XElement("Project", new XAttribute("Number", project.ProjectNumber ?? string.Empty),
                            new XElement("Description", project.Description ?? string.Empty),
                            new XElement("Location", project.Location),
                            new XElement("Items", estimate.Items.Select(i => new XElement("Item",
                                new XAttribute("ID", i.ID),
                                new XElement("PayItemCode", i.PayItem.PayItemCode),
                                new XElement("SpecYear", i.PayItem.SpecYear),
                                new XElement("SupplementalDescription", i.PayItem.SupplementalDescription),
                                new XElement("Category", i.CategoryID),
                                new XElement("Quantity", i.Quantity),
                                new XElement("UnitPrice", i.UnitPrice))))))));
                return xml.ToString();
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // DateLastEdited is stamped before the handlers run, so they see the new time.
            DateLastEdited = DateTime.Now;
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            return DescriptionForCombo;
        }
    }
}
