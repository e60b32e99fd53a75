using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DALRINOR.Common.Extensions.PCL;
using DAL = DALRINOR.Common.DB.PCL.DALUtils;

namespace VELVATEC.ZENMEDOR.Core.BidLetting
{
    /// <summary>
    /// The bid letting filter builder: criteria on the filter fields of dbo.zlkBL_FilterFields,
    /// the SQL they make over dbo.BL_FilterData (one row per contract and bid line, a column per
    /// filter field), the contracts that query retrieves, and saving filters by name in
    /// dbo.BL_Filter / dbo.BL_FilterCriteria. Criteria on one field are joined with OR, criteria on
    /// different fields with AND; values go in as parameters.
    /// </summary>
    public class Filter : IDisposable
    {
        /// <summary>
        /// Every query here selects from this one source. Its columns are named by the filter
        /// fields' Name.
        /// </summary>
        private const string RECORD_SOURCE = "dbo.BL_FilterData";

        /// <summary>
        /// Filled on first read of FilterFields and set back to null by Dispose, so a later read
        /// queries the fields again.
        /// </summary>
        private List<FilterField> _FilterFields;
        /// <summary>
        /// A BindingList raises ListChanged on add, remove and clear, so a grid bound to
        /// CriteriaList follows every change.
        /// </summary>
        private readonly BindingList<FilterCriteria> _CriteriaList = new BindingList<FilterCriteria>();

        public Filter()
        {
            // Name and Description start empty rather than null. Clear and deleting the current
            // filter return them to this state.
            Name = string.Empty;
            Description = string.Empty;
        }

        /// <summary>
        /// 0 means no saved filter. Load and Save set the ID, and Clear or deleting the current
        /// filter puts it back to 0.
        /// </summary>
        public short ID { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public BindingList<FilterCriteria> CriteriaList { get { return _CriteriaList; } }

        /// <summary>
        /// The fields a criteria can be on, read once from the database.
        /// </summary>
        public List<FilterField> FilterFields
        {
            get
            {
                // The list is read from the database once and shared by every caller. Its
                // instances are disposed by this filter's Dispose.
                if (_FilterFields == null)
                    _FilterFields = FilterField.GetFilterFields();
                return _FilterFields;
            }
        }

        public bool HasCriteria
        {
            get { return _CriteriaList.Count > 0; }
        }

        /// <summary>
        /// The contracts (ContractID) the criteria retrieved last; null before RetrieveRecords.
        /// </summary>
        public DataTable RetrievedRecords { get; private set; }

        public string RetrievedRecordsCaption
        {
            get
            {
                // A null table counts as 0, so before any retrieval the caption reads "0 Bid Let
                // Contracts found". Only a count of exactly 1 drops the "s".
                var count = RetrievedRecords == null ? 0 : RetrievedRecords.Rows.Count;
                return string.Format("{0} Bid Let Contract{1} found", count, count == 1 ? string.Empty : "s");
            }
        }

        /// <summary>
        /// The criteria as text, one field's criteria joined with OR, the fields with AND.
        /// </summary>
        public string CriteriaString
        {
            get
            {
                // GroupBy yields the fields in the order their first criteria appears. With
                // criteria A1, B1, A2 this gives "(A1 OR A2)", a new line, then "AND B1". No
                // criteria give an empty string.
                return string.Join(Environment.NewLine + "AND ", _CriteriaList.GroupBy(c => c.Field.ID)
                    .Select(g => g.Count() == 1 ? g.First().ToString() : "(" + string.Join(" OR ", g.Select(c => c.ToString())) + ")"));
            }
        }

        public void CriteriaAdd(FilterField field, string op, List<string> values, List<string> displayValues)
        {
            // A null values list becomes empty, and a null displayValues list becomes a copy of
            // the values.
            var criteria = new FilterCriteria(field, op, values, displayValues);
            // Refused before it is added, so it is never saved with the filter.
            CheckValueCount(criteria);
            _CriteriaList.Add(criteria);
        }

        public void CriteriaRemove(FilterCriteria criteria)
        {
            // FilterCriteria does not override Equals, so only the same instance is removed. A
            // clone of a listed criteria removes nothing.
            _CriteriaList.Remove(criteria);
        }

        /// <summary>
        /// Drops the criteria, the retrieved records and the saved filter's identity.
        /// </summary>
        public void Clear()
        {
            // The cached FilterFields are kept; only Dispose drops them.
            _CriteriaList.Clear();
            RetrievedRecords = null;
            ID = 0;
            Name = string.Empty;
            Description = string.Empty;
        }

        #region SQL

        internal static bool IsBetween(string op)
        {
            // Case and surrounding spaces are ignored, so " between " also counts.
            return op.ToSafeString().Trim().Equals("Between", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A Between criteria needs two values.
        /// </summary>
        private static void CheckValueCount(FilterCriteria criteria)
        {
            // More than two values pass this check, but the query uses only the first two.
            if (IsBetween(criteria.Operator) && criteria.Values.Count < 2)
                throw new CoreException("The Between criteria on " + criteria.FieldName + " needs two values.");
        }

        private static bool IsLike(string op)
        {
            // Any operator ending in "Like" matches, which covers both "Like" and "Not Like".
            return op.ToSafeString().Trim().EndsWith("Like", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The query for the criteria: SELECT DISTINCT ContractID FROM the filter data WHERE ...,
        /// with parameters[i] the value of @p{i}.
        /// </summary>
        public string BuildSQL(out List<object> parameters)
        {
            // A value's index in this list is its parameter number, so values must be added in the
            // order their names are written into the SQL.
            var paramList = new List<object>();
            var fieldClauses = new List<string>();
            foreach (var fieldGroup in _CriteriaList.GroupBy(c => c.Field.ID))
            {
                // A criteria with no values yields an empty clause and is dropped here. A field
                // whose criteria are all empty adds nothing to the WHERE.
                var clauses = fieldGroup.Select(c => BuildCriteriaClause(c, paramList)).Where(s => s.Length > 0).ToList();
                if (clauses.Count == 1)
                    fieldClauses.Add(clauses[0]);
                else if (clauses.Count > 1)
                    fieldClauses.Add("(" + string.Join(" OR ", clauses) + ")");
            }
            // The source holds a row per contract and bid line, so DISTINCT returns each matching
            // contract once.
            var sql = new StringBuilder("SELECT DISTINCT ContractID FROM " + RECORD_SOURCE);
            // With no usable clauses the query has no WHERE and returns every contract in the
            // source.
            if (fieldClauses.Count > 0)
                sql.Append(" WHERE ").Append(string.Join(" AND ", fieldClauses));
            parameters = paramList;
            return sql.ToString();
        }

        private static string BuildCriteriaClause(FilterCriteria criteria, List<object> paramList)
        {
            // The field name is bracket-quoted with any ] doubled, so "a]b" becomes "[a]]b]". Only
            // the values are passed as parameters.
            var column = "[" + criteria.Field.Name.Replace("]", "]]") + "]";
            var op = criteria.Operator.ToSafeString().Trim();
            // Date, Decimal and Integer values are parsed here. Text that does not parse throws
            // FormatException out of BuildSQL.
            var values = criteria.Values.Select(v => ConvertValue(criteria.Field.Format, v)).ToList();
            // The caller drops empty clauses.
            if (values.Count == 0)
                return string.Empty;

            // Each call adds its value and returns the next name. Numbering runs on across all
            // criteria, so the third value in the query is @p2.
            Func<object, string> param = v =>
            {
                paramList.Add(v);
                return "@p" + (paramList.Count - 1);
            };

            // Values is a public List and can change after CriteriaAdd, so the count is checked
            // again. Between 10 and 20 gives "[Col] BETWEEN @p0 AND @p1".
            if (IsBetween(op))
            {
                CheckValueCount(criteria);
                return string.Format("{0} BETWEEN {1} AND {2}", column, param(values[0]), param(values[1]));
            }
            if (IsLike(op))
            {
                // Each value is wrapped in % on both sides, so it matches anywhere in the column.
                // "ab" with Like gives [Col] LIKE '%' + @p0 + '%'.
                var likes = values.Select(v => string.Format("{0} {1} '%' + {2} + '%'", column, op.ToUpperInvariant(), param(v))).ToList();
                // Not Like joins with AND, so none of the values may occur. Like joins with OR, so
                // any one is enough.
                return likes.Count == 1 ? likes[0] : "(" + string.Join(op.StartsWith("Not", StringComparison.OrdinalIgnoreCase) ? " AND " : " OR ", likes) + ")";
            }
            // Several = or <> values collapse to one list. = with 1, 2, 3 gives "[Col] IN (@p0,
            // @p1, @p2)", and <> gives NOT IN.
            if (values.Count > 1 && (op == "=" || op == "<>"))
            {
                return string.Format("{0} {1} ({2})", column, op == "=" ? "IN" : "NOT IN", string.Join(", ", values.Select(param)));
            }
            // Any other operator with several values is ORed. For example, "> 5" and "> 10"
            // together match whatever is above 5.
            var compares = values.Select(v => string.Format("{0} {1} {2}", column, op, param(v))).ToList();
            return compares.Count == 1 ? compares[0] : "(" + string.Join(" OR ", compares) + ")";
        }

        private static object ConvertValue(FilterFieldFormat format, string value)
        {
            // Values must be in the current culture's format. Text fields and any other format
            // pass the string through unchanged.
            switch (format)
            {
                case FilterFieldFormat.Date:
                    return DateTime.Parse(value, CultureInfo.CurrentCulture);
                case FilterFieldFormat.Decimal:
                    return decimal.Parse(value, CultureInfo.CurrentCulture);
                case FilterFieldFormat.Integer:
                    return int.Parse(value, CultureInfo.CurrentCulture);
                default:
                    return value;
            }
        }

        /// <summary>
        /// Runs the criteria's query; RetrievedRecords then holds the matching contracts.
        /// </summary>
        public void RetrieveRecords()
        {
            List<object> parameters;
            var sql = BuildSQL(out parameters);
            var args = new List<object>();
            // The data layer takes alternating name/value arguments. "@p" + i matches the names
            // BuildCriteriaClause wrote.
            for (int i = 0; i < parameters.Count; i++)
            {
                args.Add("@p" + i);
                args.Add(parameters[i]);
            }
            // The new table replaces the previous one.
            RetrievedRecords = DAL.Inline.GetDataTable(CoreDBUtils.DBConnectionProvider, sql, args.ToArray());
        }

        #endregion

        #region Saved filters

        /// <summary>
        /// Loads a saved filter's name, description and criteria (replacing the current ones).
        /// </summary>
        public void Load(short filterID)
        {
            // Clearing first keeps old criteria out. If a later step throws, the filter is empty
            // or holds only the criteria read so far.
            Clear();
            using (var filterTable = DAL.Inline.GetDataTable(CoreDBUtils.DBConnectionProvider,
                "SELECT ID, Name, Description FROM dbo.BL_Filter WHERE ID=@ID", "@ID", filterID))
            {
                // A missing ID throws, and the filter stays cleared.
                if (filterTable.Rows.Count == 0)
                    throw new CoreException("No saved filter with ID " + filterID + ".");
                ID = Convert.ToInt16(filterTable.Rows[0]["ID"]);
                Name = filterTable.Rows[0]["Name"].ToSafeString();
                Description = filterTable.Rows[0]["Description"].ToSafeString();
            }
            // Sequence restores the saved order, so CriteriaString and the SQL list the fields in
            // the same order as when saved.
            using (var criteriaTable = DAL.Inline.GetDataTable(CoreDBUtils.DBConnectionProvider,
                "SELECT FieldID, Operator, FieldValues, DisplayValues FROM dbo.BL_FilterCriteria WHERE FilterID=@ID ORDER BY Sequence", "@ID", filterID))
            {
                foreach (DataRow row in criteriaTable.Rows)
                {
                    // Criteria on a field no longer listed in dbo.zlkBL_FilterFields are skipped
                    // without notice.
                    var field = FilterFields.FirstOrDefault(f => f.ID == Convert.ToInt16(row["FieldID"]));
                    if (field == null)
                        continue;
                    // Values are stored tab-separated, as Save writes them. An empty FieldValues
                    // splits into one empty value. A saved Between row with fewer than two values
                    // makes CriteriaAdd throw and ends the load.
                    CriteriaAdd(field, row["Operator"].ToSafeString(),
                        row["FieldValues"].ToSafeString().Split('\t').ToList(), row["DisplayValues"].ToSafeString().Split('\t').ToList());
                }
            }
        }

        /// <summary>
        /// Saves the criteria under the name: as a new filter when id is 0, else over filter id.
        /// </summary>
        public void Save(string name, string description, short id)
        {
            // All writes share one local transaction, completed only after every criteria row is
            // inserted.
            using (var ltScope = new VELVATEC.Common.DB.LocalTransactionScope(CoreDBUtils.DBConnectionProvider))
            {
                if (id == 0)
                {
                    // SCOPE_IDENTITY returns the ID made by this INSERT. It is cast to smallint to
                    // fit the short ID.
                    id = Convert.ToInt16(DAL.Inline.GetScalar(ltScope,
                        "INSERT INTO dbo.BL_Filter (Name, Description) VALUES (@Name, @Description);\r\nSELECT CAST(SCOPE_IDENTITY() AS smallint)",
                        "@Name", name, "@Description", description));
                }
                else
                {
                    DAL.Inline.ExecuteNonQuery(ltScope, "UPDATE dbo.BL_Filter SET Name=@Name, Description=@Description WHERE ID=@ID",
                        "@Name", name, "@Description", description, "@ID", id);
                    // An existing filter's criteria are replaced as a whole rather than updated
                    // row by row.
                    DAL.Inline.ExecuteNonQuery(ltScope, "DELETE FROM dbo.BL_FilterCriteria WHERE FilterID=@ID", "@ID", id);
                }
                // Sequence numbers follow the list order from 0, and Load orders by them.
                int sequence = 0;
                foreach (var criteria in _CriteriaList)
                {
                    // Values and display values are joined with tabs, the separator Load splits
                    // on.
                    DAL.Inline.ExecuteNonQuery(ltScope,
                        "INSERT INTO dbo.BL_FilterCriteria (FilterID, Sequence, FieldID, Operator, FieldValues, DisplayValues) VALUES (@FilterID, @Sequence, @FieldID, @Operator, @FieldValues, @DisplayValues)",
                        "@FilterID", id, "@Sequence", sequence++, "@FieldID", criteria.Field.ID, "@Operator", criteria.Operator,
                        "@FieldValues", string.Join("\t", criteria.Values), "@DisplayValues", string.Join("\t", criteria.DisplayValues));
                }
                ltScope.Complete();
            }
            // The properties change only after the scope completes, so a failed save leaves the
            // filter's identity as it was.
            ID = id;
            Name = name;
            Description = description;
        }

        public void DeleteFilter(short filterID)
        {
            // Criteria rows are deleted before the filter row, in one batch.
            DAL.Inline.ExecuteNonQuery(CoreDBUtils.DBConnectionProvider,
                "DELETE FROM dbo.BL_FilterCriteria WHERE FilterID=@ID;\r\nDELETE FROM dbo.BL_Filter WHERE ID=@ID", "@ID", filterID);
            // Deleting the current filter resets only its identity. Its criteria stay, so it can
            // be saved again as a new filter with ID 0.
            if (ID == filterID)
            {
                ID = 0;
                Name = string.Empty;
                Description = string.Empty;
            }
        }

        /// <summary>
        /// The ID of another saved filter (not id) with this name, else 0.
        /// </summary>
        public short IsDuplicate(string name, short id)
        {
            // Excluding id lets a filter keep its own name when saved again; pass 0 for a new
            // filter. With several matches, TOP 1 returns any one of them.
            var other = DAL.Inline.GetScalar(CoreDBUtils.DBConnectionProvider,
                "SELECT TOP 1 ID FROM dbo.BL_Filter WHERE Name=@Name AND ID<>@ID", "@Name", name, "@ID", id);
            return other == null || other == DBNull.Value ? (short)0 : Convert.ToInt16(other);
        }

        #endregion

        /// <summary>
        /// For a field whose values are entered in a dialog: the values the user types, one a line.
        /// Returns [values joined by tabs, display text joined by tabs], or null when cancelled.
        /// </summary>
        public List<string> ShowDialogForFilterFieldLookup(FilterField field)
        {
            // The form and all its controls are disposed when the using block ends.
            using (var form = new Form { Text = field.Description, StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, MaximizeBox = false, Width = 360, Height = 300 })
            {
                var textBox = new TextBox { Multiline = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical };
                var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                // With RightToLeft flow the first control added sits rightmost, so Cancel is on
                // the right and OK to its left.
                buttons.Controls.Add(cancel);
                buttons.Controls.Add(ok);
                // Docking is laid out from the last control added to the first. The text box,
                // added first, fills only the space the label and button panel leave.
                form.Controls.Add(textBox);
                form.Controls.Add(new Label { Text = "Enter one value a line:", Dock = DockStyle.Top });
                form.Controls.Add(buttons);
                // Escape cancels. There is no AcceptButton, so Enter starts a new line in the
                // multiline box.
                form.CancelButton = cancel;
                if (form.ShowDialog() != DialogResult.OK)
                    return null;
                // Each line is trimmed and blank lines are dropped; duplicates are kept.
                var values = textBox.Lines.Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
                // All-blank input returns null, the same as Cancel.
                if (values.Count == 0)
                    return null;
                // Typed values double as their display text, joined with tabs as saved criteria
                // store them. Lines "A", " ", "B " give "A\tB" in both entries.
                var joined = string.Join("\t", values);
                return new List<string> { joined, joined };
            }
        }

        public void Dispose()
        {
            _CriteriaList.Clear();
            if (RetrievedRecords != null)
            {
                RetrievedRecords.Dispose();
                RetrievedRecords = null;
            }
            if (_FilterFields != null)
            {
                // Each field releases its cached lookup data. FilterFields loads fresh instances
                // if read again.
                foreach (var field in _FilterFields)
                    field.Dispose();
                _FilterFields = null;
            }
        }
    }
}
