using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using DALRINOR.Common.DB.PCL;

namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// A lookup value stored as an entity row of its own table (an EntityMirrorLookup lists the
    /// rows of one such table). It saves and deletes itself through its DBSet, and is in use while
    /// any host row of a loaded context points at it.
    /// </summary>
    public abstract class EntityMirrorLookupValue<T> : EnhancedLookupValue, IDatabaseEntity
        where T : EntityMirrorLookupValue<T>, new()
    {
        [Browsable(false)]
        public IDBSet DBSet { get; set; }

        [Browsable(false)]
        public IStorageContext StorageContext { get; set; }

        [Browsable(false)]
        public string Guid { get; set; } = "";

        [Browsable(false)]
        public bool IsDatabaseStateInitialized { get; private set; }

        [Browsable(false)]
        public bool IsDirty { get; protected set; }

        [Browsable(false)]
        public bool ShowNonEditWindowFeatures { get; set; }

        [Browsable(false)]
        public string DisplayValue => Description;

        public event EventHandler Saved;

        public virtual void DatabaseStateInitialized()
        {
            IsDatabaseStateInitialized = true;
        }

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
            DBSet = storageContext.GetDBSet(GetType().GetCustomAttribute<TableAttribute>());
        }

        public void InitializeStorageContext(IStorageContext storageContext, TableAttribute tableAttribute)
        {
            StorageContext = storageContext;
            DBSet = storageContext.GetDBSet(tableAttribute);
        }

        public void Save()
        {
            Save(null);
        }

        /// <summary>
        /// A value not stored yet (negative ID) is created; any other is updated.
        /// </summary>
        public void Save(DbTransaction transaction)
        {
            if (ID < 0)
            {
                DBSet.Create(this, transaction);
            }
            else
            {
                DBSet.Update(this, transaction);
            }

            IsDirty = false;
            Saved?.Invoke(this, EventArgs.Empty);
        }

        public void Delete()
        {
            DBSet.Delete(this);
        }

        public void Undo()
        {
            DBSet.Revert(this);
        }

        public void Dispose()
        {
        }

        #region EnhancedLookupValue

        [Browsable(false)]
        public override int AbbreviationMaxLength => ColumnLength(nameof(Abbreviation));

        [Browsable(false)]
        public override int DescriptionMaxLength => ColumnLength(nameof(Description));

        /// <summary>
        /// The name is kept in the description column.
        /// </summary>
        [Browsable(false)]
        public override int NameMaxLength => DescriptionMaxLength;

        /// <summary>
        /// In-use checks go through the contexts' relationships instead.
        /// </summary>
        [Browsable(false)]
        public override List<KeyValuePair<string, string>> Dependencies { get; } = new List<KeyValuePair<string, string>>();

        [Browsable(false)]
        public override string Table => DBSet?.EntityInitializer.TableKey;

        [Browsable(false)]
        public override IEnhancedLookup Lookup => LookupHookup;

        /// <summary>
        /// True when a host row of any loaded context refers to this value through a relationship
        /// to the value's table.
        /// </summary>
        public override bool IsInUse()
        {
            var table = DBSet.EntityInitializer.Table;
            foreach (var dbSet in DBContext.InstantiatedDBContexts.SelectMany(context => context.DBSets))
            {
                foreach (var resolver in dbSet.EntityInitializer.RelationshipResolvers.Where(rr => rr.ForeignInitializer.Table == table))
                {
                    if (resolver.DoesHostHaveRelationshipToForeignValue(DBSet.ConnectionProvider, this))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private int ColumnLength(string propertyName)
        {
            var column = GetType().GetRuntimeProperty(propertyName)?.GetCustomAttribute<ColumnAttribute>();
            return column != null && column.VarcharCount > 0 ? column.VarcharCount : int.MaxValue;
        }

        #endregion EnhancedLookupValue
    }
}
