using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using DALRINOR.Common.PCL;

namespace DALRINOR.Common.DB.PCL
{
    /// <summary>
    /// This is the abstract base class for the EnhancedLookup<> type.  EnhancedLookup<> derives from the Lookup<>
    /// type commonly used by this toolbox to represent how we've treated lookups in the past.
    /// </summary>
    public abstract class EnhancedLookup<T> : Lookup<T>, IEnhancedLookup<EnhancedLookupValue>, IEnumerable, IEnhancedLookup, IEnhancedLookupBase, IEnumerable<T>, INotifyPropertyChanged
    where T : EnhancedLookupValue, ILookupValue, new()
    {
        /// <summary>
        /// The two SQL parts are joined with one space before being passed to the base.
        /// </summary>
        protected EnhancedLookup(string selectSql, string orderBySql, IDBConnectionProvider connectionProvider) : base(selectSql + " " + orderBySql, connectionProvider)
        {

        }

        protected internal EnhancedLookup(Type type) : base(type)
        {

        }

        private bool _IsEditable = true;

        public bool IsEditable
        {
            get { return _IsEditable; }
            // Raises PropertyChanged on every set, even when the value is unchanged.
            set
            {
                _IsEditable = value;
                OnPropertyChanged();
            }
        }

        protected EnhancedLookup(IEnumerable<T> typeValues) : base(typeValues)
        {

        }
        /// <summary>
        /// This property is used to compare against when checking the database to see if the lookup should be
        /// inserted as a new value into the database.  If the T.ID field is DefaultID, then it is considered new and 
        /// inserted into the lookup.
        /// </summary>
        public int DefaultID => EnhancedLookupValue.DefaultID;

        /// <summary>
        /// The name of the lookup that will be displayed in the user interface.
        /// </summary>
        public virtual string LookupName
        {
            get { return _LookupName; }
            set
            {
                _LookupName = value;
                OnPropertyChanged();
            }
        }
        private string _LookupName = string.Empty;

        /// <summary>
        /// The database table that populates this lookup.
        /// </summary>
        public abstract string Table { get; }

        /// <summary>
        /// This method will be called by CreateOrUpdate if the T.ID field is the default.  It should
        /// also refresh the lookup after insertion.  It returns the modified T value containing the T.ID assigned by the 
        /// database after it has been inserted.
        /// </summary>
        public abstract T Create(ref T val);
        /// <summary>
        /// This method should return the EnhancedLookupValue corresponding to the default value for the lookup.
        /// </summary>
        public abstract T Default();

        /// <summary>
        /// Called to delete an item from the database and recompute the cached list of items the lookup contains.
        /// </summary>
        public abstract void Delete(T val);

        /// <summary>
        /// This method will determine whether the T object can be removed safely from the database.
        /// </summary>
        public abstract bool LookupValueInUse(EnhancedLookupValue eLookupValue);

        /// <summary>
        /// This method is used to update a T value in a database.
        /// </summary>
        public abstract void Update(T val);

        EnhancedLookupValue IEnhancedLookup<EnhancedLookupValue>.Default()
        {
            return Default();
        }

        public void Delete(EnhancedLookupValue lookupValue)
        {
            // Throws InvalidCastException when lookupValue is not a T.
            T val = (T)lookupValue;
            Delete(val);
        }

        /// <summary>
        /// T[] converts to EnhancedLookupValue[] by array covariance. Storing a value that is not a
        /// T into that array throws ArrayTypeMismatchException.
        /// </summary>
        EnhancedLookupValue[] IEnhancedLookup<EnhancedLookupValue>.ToArray()
        {
            return this.ToArray();
        }

        public T[] ToArray()
        {
            return Enumerable.ToArray<T>(this);
        }

        object[] IEnhancedLookup.ToArray()
        {
            return this.ToArray();
        }

        void IEnhancedLookupBase.Refresh()
        {
            // this.Refresh() cannot bind to this explicit implementation, so it calls a different
            // Refresh member instead of recursing.
            this.Refresh();
        }

        /// <summary>
        /// This method will determine whether the T value should be created in the database or updated depending
        /// on the T.ID field.  If T.ID == DefaultId, the CreateOrUpdate will call Create() else it will attempt to update
        /// the value by calling Update().
        /// </summary>
        public void UpdateOrCreate(EnhancedLookupValue lookupValue)
        {
            // The result of Create is dropped here. CreateOrUpdate returns the value with its
            // database ID.
            T val = (T)lookupValue;
            if (lookupValue.ID == DefaultID)
            {
                Create(ref val);
            }
            else
            {
                Update(val);
            }
        }

        /// <summary>
        /// Lazy: the filter runs on each enumeration against the lookup's current contents.
        /// </summary>
        public IEnumerable<EnhancedLookupValue> ApplyFilter(string filterKey)
        {
            foreach (var val in this)
            {
                if (val.IsInFilter(filterKey))
                {
                    yield return val;
                }
            }
        }

        /// <summary>
        /// Returns Create's result for a new value and the same instance after Update.
        /// </summary>
        public EnhancedLookupValue CreateOrUpdate(ref EnhancedLookupValue lookupValue)
        {
            // val is a local copy of the reference, so Create replacing it does not change
            // lookupValue.
            T val = (T)lookupValue;
            if (lookupValue.ID == DefaultID)
            {
               return Create(ref val);
            }
            else
            {
                Update(val);
            }
            return lookupValue;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call this without an
        /// argument.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
