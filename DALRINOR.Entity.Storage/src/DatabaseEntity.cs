using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Runtime.CompilerServices;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.Extensions.PCL;

namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// Base of the stored entities: the ID key and Guid columns, change notification, and Save,
    /// Delete and Undo through the DB set the entity was loaded from or given.
    /// </summary>
    public abstract class DatabaseEntity : IDatabaseEntity, INotifyPropertyChanged
    {
        /// <summary>
        /// Set while a Save runs. A Save on the same instance started meanwhile, for example from a
        /// Saved handler, returns at once without writing.
        /// </summary>
        private bool _SaveLock;
        /// <summary>
        /// -1 marks an entity with no row yet, so Save creates it instead of updating it.
        /// </summary>
        private int _ID = -1;
        private string _Guid = "";

        protected DatabaseEntity()
        {
        }

        protected DatabaseEntity(IStorageContext storageContext, IDBSet dbSet)
        {
            StorageContext = storageContext;
            DBSet = dbSet;
        }

        [Browsable(false)]
        public virtual string DisplayValue { get; } = "";

        [Key]
        [Identity(true)]
        [Browsable(false)]
        [Column("ID", SqlDbType.Int)]
        [Display(Order = 0)]
        public virtual int ID
        {
            get { return _ID; }
            set
            {
                _ID = value;
                OnPropertyChanged();
            }
        }

        [Browsable(false)]
        [Column("Guid", SqlDbType.VarChar, 36)]
        public virtual string Guid
        {
            get { return _Guid; }
            set
            {
                // Assigning the current value returns here, so it never throws, even after the
                // database state is initialized.
                if (_Guid == value)
                {
                    return;
                }

                // The Guid is fixed once the database state is initialized.
                if (IsDatabaseStateInitialized)
                {
                    throw new Exception("Guid cannot be updated after IsDatabaseStateInitialized is set to true.");
                }

                _Guid = value;
                OnPropertyChanged();
            }
        }

        [Browsable(false)]
        public IDBSet DBSet { get; set; }

        [Browsable(false)]
        public IStorageContext StorageContext { get; set; }

        [Browsable(false)]
        public virtual bool IsDirty { get; protected set; }

        [Browsable(false)]
        public virtual bool ShowNonEditWindowFeatures { get; set; }

        [Browsable(false)]
        public bool IsDisposed { get; protected set; }

        [Browsable(false)]
        public bool IsDatabaseStateInitialized { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler Saved;

        public void InitializeStorageContext(IStorageContext storageContext, IDBSet dbSet)
        {
            StorageContext = storageContext;
            DBSet = dbSet;
        }

        public void InitializeStorageContext(IDBSet dbSet)
        {
            StorageContext = dbSet.DBContext;
            DBSet = dbSet;
        }

        public void InitializeStorageContext(IStorageContext storageContext)
        {
            StorageContext = storageContext;
            // The TableAttribute is read from the runtime type, so the derived entity class
            // selects the set.
            DBSet = storageContext.GetDBSet(GetType().GetCustomAttribute<TableAttribute>());
        }

        public void InitializeStorageContext(IStorageContext storageContext, TableAttribute tableAttribute)
        {
            StorageContext = storageContext;
            DBSet = storageContext.GetDBSet(tableAttribute);
        }

        /// <summary>
        /// Marks the loaded state as the baseline. After this, property changes set IsDirty and the
        /// Guid can no longer change.
        /// </summary>
        public virtual void DatabaseStateInitialized()
        {
            IsDatabaseStateInitialized = true;
            IsDirty = false;
        }

        public virtual void Save()
        {
            Save(null);
        }

        /// <summary>
        /// An entity without a row yet (ID -1) is created, with a new Guid when it has none;
        /// any other is updated.
        /// </summary>
        public void Save(DbTransaction transaction)
        {
            if (_SaveLock)
            {
                return;
            }

            try
            {
                _SaveLock = true;
                ValidateDatabaseContext();

                if (ID == -1)
                {
                    if (Guid.IsNullOrEmpty())
                    {
                        // This goes through the setter, so it throws when the database state is
                        // already initialized. It also raises PropertyChanged; IsDirty is cleared
                        // below once the write succeeds.
                        Guid = System.Guid.NewGuid().ToString();
                    }

                    DBSet.Create(this, transaction);
                }
                else
                {
                    DBSet.Update(this, transaction);
                }

                // Reached only when Create or Update returned normally. On failure IsDirty keeps
                // its value.
                IsDirty = false;
                OnSaved();
            }
            catch (Exception e)
            {
                // Every failure, including a missing context reported by ValidateDatabaseContext,
                // reaches callers as DALInitializationException carrying the entity type.
                throw new DALInitializationException(GetType(), e);
            }
            finally
            {
                // Released on failure too, so a later Save can still run.
                _SaveLock = false;
            }
        }

        public virtual void Delete()
        {
            // Unlike Save, Delete and Undo neither guard against re-entry nor wrap exceptions.
            ValidateDatabaseContext();
            DBSet.Delete(this);
        }

        public virtual void Undo()
        {
            ValidateDatabaseContext();
            DBSet.Revert(this);
        }

        public virtual void Dispose()
        {
            // Only sets the flag. DBSet and StorageContext are kept.
            IsDisposed = true;
        }

        protected void ValidateDatabaseContext()
        {
            string extraMessage = "Without a specified storage context of some kind, there is no way to perform database operations such as, Save, Undo, and Delete on this " + GetType().FullName;

            if (DBSet == null)
            {
                throw new Exception("DBSet is null on " + GetType().Name + ". Please initialize the storage context for this instance using InitializeStorageContext. " + extraMessage);
            }

            if (StorageContext == null)
            {
                throw new Exception("StorageContext is null. Please initialize the storage context for this instance using InitializeStorageContext. " + extraMessage);
            }
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Changes after the database state is loaded mark the entity dirty.
            if (IsDatabaseStateInitialized)
            {
                IsDirty = true;
            }

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnSaved()
        {
            Saved?.Invoke(this, EventArgs.Empty);
        }
    }
}
