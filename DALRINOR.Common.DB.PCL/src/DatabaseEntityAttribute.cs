/*
 * Base for entities that persist themselves: each instance keeps an ID, a text Guid and a foreign
 * ID as columns, and raises PropertyChanged when they change. A storage context and a DB set must
 * be attached before Save, Delete or Undo, either through an InitializeStorageContext overload or
 * through the two-argument constructor. Each of those operations validates them and then delegates
 * to the DB set. Save picks create or update from the ID. A static table maps each facade
 * attribute type to the first entity type constructed with it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Runtime.CompilerServices;
using DALRINOR.Common.Extensions.PCL;

namespace DALRINOR.Common.DB.PCL
{
    // This class is the base of any DAL class. The class contains a bunch of check/dirty logic required to update the database.
    public abstract class DatabaseEntityAttribute : Attribute, IDatabaseEntity, INotifyPropertyChanged
    {
        /// <summary>
        /// key: Attribute.
        /// value: Class containing this attribute where SaveUtilsV2 should update the data base when a save command is issued.
        /// </summary>
        public static readonly Dictionary<Type, Type> AttributeTypePairs = new Dictionary<Type, Type>();

        /// <summary>
        /// Set for the duration of Save, so a nested Save on the same instance, such as one from a
        /// Saved handler, returns without doing anything.
        /// </summary>
        private bool _SaveLock;
        /// <summary>
        /// -1 marks an entity not yet stored; Save creates it while ID is -1 and updates it
        /// otherwise.
        /// </summary>
        private int _ID = -1;
        private int _ForeignID;
        /// <summary>
        /// Starts empty; at create time Save assigns new GUID text if it is still null or empty.
        /// </summary>
        private string _Guid = "";
        [Browsable(false)]
        public virtual string DisplayValue { get; } = "";

        protected DatabaseEntityAttribute(Type attributeFacade)
        {
            // Only the first entity type constructed with a given facade is kept; later types with
            // the same facade leave the entry unchanged.
            if (!AttributeTypePairs.ContainsKey(attributeFacade))
            {
                AttributeTypePairs.Add(attributeFacade, GetType());
            }
        }

        public void InitializeStorageContext(IStorageContext storageContext, IDBSet dbSet)
        {
            StorageContext = storageContext;
            DBSet = dbSet;
        }

        public override int GetHashCode()
        {
            // Sums the hash of the Guid string and the ID; with the defaults that is the empty
            // string's hash minus 1.
            return Guid.GetHashCode() + ID;
        }

        public void InitializeStorageContext(IDBSet dbSet)
        {
            // Takes the storage context from the DB set itself.
            StorageContext = dbSet.DBContext;
            DBSet = dbSet;
        }

        public void InitializeStorageContext(IStorageContext storageContext)
        {
            StorageContext = storageContext;
            // Finds the DB set through the TableAttribute found on the runtime type, so each
            // subclass resolves its own table.
            DBSet = storageContext.GetDBSet(GetType().GetCustomAttribute<TableAttribute>());
        }

        public void InitializeStorageContext(IStorageContext storageContext, TableAttribute table)
        {
            StorageContext = storageContext;
            DBSet = storageContext.GetDBSet(table);
        }

        [Browsable(false)]
        [Column("Guid", SqlDbType.VarChar, 36)]
        public virtual string Guid
        {
            get
            {
                return _Guid;
            }
            set
            {
                // Assigning the current value does nothing, so it neither throws after
                // initialization nor raises PropertyChanged.
                if (_Guid == value)
                {
                    return;
                }

                // Once the database state is marked initialized, the Guid is frozen; only a
                // different value throws.
                if (IsDatabaseStateInitialized)
                {
                    throw new Exception("Guid cannot be updated after IsDatabaseStateInitialized is set to true.");
                }

                _Guid = value;

                OnPropertyChanged();
            }
        }

        protected DatabaseEntityAttribute(IStorageContext storageContext, IDBSet dbSet)
        {
            StorageContext = storageContext;
            DBSet = dbSet;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [Browsable(false)]
        public bool IsDisposed { get; protected set; }

        public virtual void Dispose()
        {
            IsDisposed = true;
        }

        [Key]
        [Identity(true)]
        [Browsable(false)]
        [Column("ID", SqlDbType.Int)]
        [Display(Order = 0)]
        public virtual int ID
        {
            get
            {
                return _ID;
            }
            set
            {
                _ID = value;

                OnPropertyChanged();
            }
        }

        [Browsable(false)]
        [Column("ForeignID", SqlDbType.Int)]
        public int ForeignID
        {
            get
            {
                return _ForeignID;
            }
            set
            {
                _ForeignID = value;
                OnPropertyChanged();
            }
        }

        #region Database State controls

        /// <summary>
        /// After this call the Guid setter throws on any new value.
        /// </summary>
        public void DatabaseStateInitialized()
        {
            IsDatabaseStateInitialized = true;
        }

        [Browsable(false)]
        public bool IsDatabaseStateInitialized { get; set; }

        public virtual void Save()
        {
            this.Save(null);
        }

        public void Save(DbTransaction transaction)
        {
            if (!_SaveLock)
            {
                try
                {
                    _SaveLock = true;
                    // Validation runs inside the try, so a missing context also surfaces wrapped
                    // as DALInitializationException.
                    ValidateDatabaseContext();

                    if (ID == -1)
                    {
                        // A Guid supplied before the first save is kept; only a null or empty one
                        // is replaced. The assignment goes through the setter, so it throws if the
                        // state is already initialized.
                        if (Guid.IsNullOrEmpty())
                        {
                            Guid = System.Guid.NewGuid().ToString();
                        }

                        DBSet.Create(this, transaction: transaction);
                    }
                    else
                    {
                        DBSet.Update(this, transaction);
                    }
                    // Saved fires only after a create or update returns without throwing.
                    OnSaved();
                }
                catch (Exception e)
                {
                    // Every failure, whether from validation or from the DB set, is rethrown
                    // wrapped with the entity type.
                    throw new DALInitializationException(GetType(), e);
                }
                finally
                {
                    // Released even on failure, so the entity can be saved again.
                    _SaveLock = false;
                }
            }
        }

        protected void ValidateDatabaseContext()
        {
            string extraMessage = "Without a specified storage context of some kind, there is no way to perform database operations such as, Save, Undo, and Delete on this " + GetType().FullName;

            // DBSet is checked before StorageContext, so when both are missing the message names
            // the DB set.
            if (DBSet == null)
            {
                throw new Exception("DBSet is null on " + GetType().Name + ". Please initialize the storage context for this instance using InitializeStorageContext. " + extraMessage);
            }

            if (StorageContext == null)
            {
                throw new Exception("StorageContext is null. Please initialize the storage context for this instance using InitializeStorageContext. " + extraMessage);
            }
        }

        public event EventHandler Saved;

        public virtual void Delete()
        {
            ValidateDatabaseContext();
            DBSet.Delete(this);
        }

        public virtual void Undo()
        {
            ValidateDatabaseContext();
            DBSet.Revert(this);
        }

        [Browsable(false)]
        public IDBSet DBSet { get; set; }

        [Browsable(false)]
        public virtual bool IsDirty { get; protected set; }

        [Browsable(false)]
        public IStorageContext StorageContext { get; set; }

        [Browsable(false)]
        public virtual bool ShowNonEditWindowFeatures { get; set; }

        /// <summary>
        /// Notifies subscribers that there has been a change in the value of a property.
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName fills in the calling property's name, for example ID when raised
            // from the ID setter.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Notifies the subscribers when this object has been saved.
        /// </summary>
        protected virtual void OnSaved()
        {
            Saved?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
