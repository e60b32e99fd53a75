/*
 * Computes a contract's money summary from its job items and pay estimates: contract total,
 * placed, paid, retained and withheld amounts, each also as a fraction of the contract total. The
 * constructor builds every value and a five-row DataTable of Caption, Amount and Pct, then the
 * Update overloads recompute chosen values and rewrite the matching rows in place. Rows are found
 * by their caption text, and Paid is kept net of Retained, so the paid recalculation must run
 * before the retained one. Property changes raise PropertyChanged, and disposal raises Disposing
 * then Disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.ComponentModel;


namespace VELVATEC.ZENMEDOR.Core
{
    public class JobSummary : INotifyPropertyChanged, IDisposable
    {
        #region Class Data

        /// <summary>
        /// These captions are both the displayed row labels and the keys used to find rows later,
        /// so each must match exactly one row or the First lookups throw InvalidOperationException.
        /// </summary>
        private const string CAPTION_PAID = "Paid:";
        private const string CAPTION_PLACED = "Placed:";
        private const string CAPTION_RETAINED = "Retained:";
        private const string CAPTION_WITHHELD = "Withheld:";
        private const string CAPTION_TOTAL = "Contract Total:";

        /// <summary>Complete Job Items list for the current contract.</summary>
        List<JobItem> _JobItems;

        /// <summary>Complete Job Pay Estimate list for the current contract.</summary>
        List<JobPayEstimate> _Estimates;

        /// <summary>
        /// The shared denominator for every Pct value; it is set only in PopulateSummary and in
        /// Update with repopulate true.
        /// </summary>
        private decimal _ContractTotal;
        /// <summary>
        /// Holds the net figure: gross price times QtyPaid summed over items, minus the total
        /// retained.
        /// </summary>
        private decimal _Paid;
        private decimal _Placed;
        private decimal _Retained;
        private decimal _Withheld;

        /// <summary>
        /// Created once in PopulateSummary; updates edit its existing rows, so anything bound to
        /// this table object sees the new values.
        /// </summary>
        private DataTable _SummaryTable;

        #endregion

        #region Properties

        public decimal ContractTotal
        {
            get { return _ContractTotal; }
        }

        public decimal Paid
        {
            get { return _Paid; }
            // Raises PaidPct too because the fraction derives from this amount; setting an equal
            // value raises nothing.
            private set
            {
                if (_Paid != value)
                {
                    _Paid = value;
                    OnPropertyChanged("Paid");
                    OnPropertyChanged("PaidPct");
                }
            }
        }

        public decimal PaidPct
        {
            // A fraction, not a percentage: paid 50 against a total of 200 gives 0.25, and a zero
            // total gives 0 instead of dividing by zero.
            get { return _ContractTotal == 0.0M ? 0.0M : _Paid / _ContractTotal; }
        }

        public decimal Placed
        {
            get { return _Placed; }
            private set
            {
                if (_Placed != value)
                {
                    _Placed = value;
                    OnPropertyChanged("Placed");
                    OnPropertyChanged("PlacedPct");
                }
            }
        }

        public decimal PlacedPct
        {
            get { return _ContractTotal == 0.0M ? 0.0M : _Placed / _ContractTotal; }
        }

        public decimal Retained
        {
            get { return _Retained; }
            private set
            {
                if (_Retained != value)
                {
                    _Retained = value;
                    OnPropertyChanged("Retained");
                    OnPropertyChanged("RetainedPct");
                }
            }
        }

        public decimal RetainedPct
        {
            get { return _ContractTotal == 0.0M ? 0.0M : _Retained / _ContractTotal; }
        }

        public DataTable SummaryTable
        {
            get { return _SummaryTable; }
        }

        public decimal Withheld
        {
            get { return _Withheld; }
            private set
            {
                if (_Withheld != value)
                {
                    _Withheld = value;
                    OnPropertyChanged("Withheld");
                    OnPropertyChanged("WithheldPct");
                }
            }
        }

        public decimal WithheldPct
        {
            get { return _ContractTotal == 0.0M ? 0.0M : _Withheld / _ContractTotal; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The lists are kept by reference and summed at once, so both must be non-null here.
        /// </summary>
        public JobSummary(List<JobItem> jobItemList, List<JobPayEstimate> estimateList)
        {
            _JobItems = jobItemList;
            _Estimates = estimateList;
            
            PopulateSummary();
        }

        #endregion

        #region Private Help Methods

        /// <summary>
        /// Writes the gross paid amount only; OnRetainedUpdated subtracts retention afterwards, so
        /// that call must follow this one.
        /// </summary>
        private void OnPaidUpdated()
        {
            decimal paid = 0.0M;

            foreach (JobItem ji in _JobItems)
                paid += ji.Price * ji.QtyPaid;

            DataRow row = _SummaryTable.AsEnumerable().Where(r => r["Caption"].ToString() == CAPTION_PAID).First();

            row["Amount"] = paid;
            this.Paid = paid;
            // PaidPct is read after the property is set so the row gets the fraction of the new
            // amount.
            row["Pct"] = this.PaidPct;
        }

        private void OnPlacedUpdated()
        {
            decimal placed = 0.0M;

            foreach (JobItem ji in _JobItems)
                placed += ji.Price * ji.QtyPlaced;

            DataRow row = _SummaryTable.AsEnumerable().Where(r => r["Caption"].ToString() == CAPTION_PLACED).First();

            row["Amount"] = placed;
            this.Placed = placed;
            row["Pct"] = this.PlacedPct;
        }

        /// <summary>
        /// Sums RetainedAmount over the estimates, then turns Paid into a net value: gross paid
        /// 1000 and retained 100 leave Paid at 900. Calling this twice without OnPaidUpdated in
        /// between subtracts the retention again.
        /// </summary>
        void OnRetainedUpdated()
        {
            decimal retained = 0.0M;

            foreach (JobPayEstimate est in _Estimates)
                retained += est.RetainedAmount;

            DataRow row = _SummaryTable.AsEnumerable().Where(r => r["Caption"].ToString() == CAPTION_RETAINED).First();

            row["Amount"] = retained;
            this.Retained = retained;
            row["Pct"] = this.RetainedPct;

            /////// Adjust the Paid amount by subtracting the Retained amount ///////

            this.Paid = _Paid - _Retained;
            row = _SummaryTable.AsEnumerable().Where(r => r["Caption"].ToString() == CAPTION_PAID).First();

            row["Amount"] = _Paid;
            this.Paid = _Paid;
            row["Pct"] = this.PaidPct;
        }

        private void OnWithheldUpdated()
        {
            decimal withheld = 0.0M;

            // Only items with a positive QtyWithheld count; an item with QtyWithheld of 0 or below
            // adds nothing.
            foreach (JobItem ji in _JobItems.Where(i => i.QtyWithheld > 0.0M))
                withheld += ji.Price * ji.QtyWithheld;


            DataRow row = _SummaryTable.AsEnumerable().Where(r => r["Caption"].ToString() == CAPTION_WITHHELD).First();

            row["Amount"] = withheld;
            this.Withheld = withheld;
            row["Pct"] = this.WithheldPct;
        }

        /// <summary>
        /// Adds into the amount fields, so it relies on them starting at zero on a new instance; it
        /// sets fields directly and raises no change events.
        /// </summary>
        private void PopulateSummary()
        {
            foreach (JobItem ji in _JobItems)
            {
                _ContractTotal += ji.Quantity * ji.Price;

                _Paid += ji.Price * ji.QtyPaid;

                _Placed += ji.Price * ji.QtyPlaced;

                if (ji.QtyWithheld > 0.0M)
                    _Withheld += ji.Price * ji.QtyWithheld;
            }

            foreach (JobPayEstimate est in _Estimates)
                _Retained += est.RetainedAmount;


            /////// Adjust the Paid amount by subtracting the Retained amount ///////

            _Paid -= _Retained;

            // The table is built only after every amount, including net Paid, is final, so each
            // row's Pct matches its property.
            _SummaryTable = new DataTable();
            _SummaryTable.Columns.Add(new DataColumn("Caption", typeof(string)));
            _SummaryTable.Columns.Add(new DataColumn("Amount", typeof(decimal)));
            _SummaryTable.Columns.Add(new DataColumn("Pct", typeof(decimal)));


            // Rows are added in the order Placed, Paid, Retained, Withheld, Contract Total.
            DataRow dataRow = _SummaryTable.NewRow();
            dataRow["Caption"] = CAPTION_PLACED;
            dataRow["Amount"] = _Placed;
            dataRow["Pct"] = this.PlacedPct;
            _SummaryTable.Rows.Add(dataRow);

            dataRow = _SummaryTable.NewRow();
            dataRow["Caption"] = CAPTION_PAID;
            dataRow["Amount"] = _Paid;
            dataRow["Pct"] = this.PaidPct;
            _SummaryTable.Rows.Add(dataRow);

            dataRow = _SummaryTable.NewRow();
            dataRow["Caption"] = CAPTION_RETAINED;
            dataRow["Amount"] = _Retained;
            dataRow["Pct"] = this.RetainedPct;
            _SummaryTable.Rows.Add(dataRow);

            dataRow = _SummaryTable.NewRow();
            dataRow["Caption"] = CAPTION_WITHHELD;
            dataRow["Amount"] = _Withheld;
            dataRow["Pct"] = this.WithheldPct;
            _SummaryTable.Rows.Add(dataRow);

            // No Pct is assigned for this row, so that cell holds DBNull.
            dataRow = _SummaryTable.NewRow();
            dataRow["Caption"] = CAPTION_TOTAL;
            dataRow["Amount"] = _ContractTotal;
            _SummaryTable.Rows.Add(dataRow);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Updates all values for the Pay Estimate, Paid and Placed Work Order Items
        /// </summary>
        public void Update(List<JobItem> jobItems, List<JobPayEstimate> estimates)
        {
            // Placed is always recomputed; with null estimates the stored estimates stay and Paid,
            // Withheld and Retained keep their earlier values.
            _JobItems = jobItems;
            this.OnPlacedUpdated();

            if (estimates != null)
            {
                _Estimates = estimates;
                this.OnPaidUpdated();
                this.OnWithheldUpdated();
                this.OnRetainedUpdated();
            }
        }

        /// <summary>
        /// Updates the Placed Work Order Items in the Work Order and the DataRow in the SummaryTable
        /// </summary>
        public void Update(List<JobItem> jobItems)
        {
            // Passing null for the estimates limits the update to the Placed amount.
            Update(jobItems, null);
        }


        /// <summary>
        /// Recalculates all values in the DataTable, including the contract total, from the given Job Item list.
        /// </summary>
        public void Update(List<JobItem> jobItems, bool repopulate)
        {
            // With repopulate false this behaves exactly like the single-argument overload.
            if(!repopulate)
            {
                Update(jobItems, null);
                return;
            }

            _JobItems = jobItems;
            // The total is rebuilt before the per-value updates so each row's Pct uses the new
            // denominator.
            _ContractTotal = 0.0M;
            
            foreach (JobItem ji in _JobItems)
                _ContractTotal += ji.Quantity * ji.Price;

            OnPlacedUpdated();
            OnPaidUpdated();
            OnWithheldUpdated();
            // Runs last so Paid ends net of retention; it reuses the stored estimate list.
            OnRetainedUpdated();

            _SummaryTable.AsEnumerable().Where(r => r["Caption"].ToString() ==
                          CAPTION_TOTAL).First()["Amount"] = _ContractTotal;

            // The Pct events are raised here because the setters raise them only when an amount
            // changes, while a new contract total shifts every fraction.
            OnPropertyChanged("ContractTotal");
            OnPropertyChanged("PaidPct");
            OnPropertyChanged("PlacedPct");
            OnPropertyChanged("RetainedPct");
            OnPropertyChanged("WithheldPct");
        }

        #endregion


        #region INotifyPropertyChanged Members
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first keeps a subscriber removed after the null check from
            // causing a null call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion  // INotifyPropertyChanged Members

        #region IDisposable Members
        [field: NonSerialized]
        public event EventHandler Disposed;
        [field: NonSerialized]
        public event EventHandler Disposing;
        [NonSerialized]
        private bool _Disposed;
        [NonSerialized]
        private bool _IsDisposing;
        [NonSerialized]
        protected object _DisposeLock;
        [NonSerialized]
        private bool _OnDisposingRaised;
        [Browsable(false)]
        public bool IsDisposed { get { return _Disposed; } }
        [Browsable(false)]
        public bool IsDisposing { get { return _IsDisposing; } protected set { _IsDisposing = value; } }
        public void Dispose()
        {
            this.Dispose(true);
            // Remove object from the Finalization queue
            GC.SuppressFinalize(this);
        }
        void IDisposable.Dispose()
        {
            this.Dispose();
        }
        /// <summary>
        /// Only the disposing path does work; a false argument does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                #region Check if already disposed 
                // A second Dispose call returns here without raising either event again.
                if (object.Equals(_Disposed, true))
                    return;
                #endregion Check if already disposed

                // Guard against multiple threads calling this.Dispose() simultaneously
                System.Threading.Interlocked.CompareExchange(ref _DisposeLock, new object(), null);
                // CompareExchange installs a lock object only when none exists yet, so concurrent
                // callers all lock on the same instance.
                lock (_DisposeLock)
                {
                    _IsDisposing = true;
                    #region Cleanup
                    this.OnDisposing();
                    #endregion Cleanup

                    // Disposing is raised while IsDisposing is true; the flags change only
                    // afterwards, and Disposed fires last.
                    _Disposed = true;
                    _IsDisposing = false;

                    this.OnDisposed();
                }
            }
        }
        protected virtual void OnDisposed()
        {
            EventHandler handler = Disposed;
            if (null != handler)
                handler(this, EventArgs.Empty);
        }
        protected virtual void OnDisposing()
        {
            // This flag lets Disposing fire at most once for the object's lifetime.
            if (_OnDisposingRaised) return; // protect against re-entrancy
            _OnDisposingRaised = true;
            EventHandler handler = Disposing;
            if (null != handler)
                handler(this, EventArgs.Empty);
        }
        #endregion IDisposable Members
    }
}
