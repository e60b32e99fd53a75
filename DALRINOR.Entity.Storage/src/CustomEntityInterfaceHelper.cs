using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Runtime.CompilerServices;
using DALRINOR.Common.PCL;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.DB.PCL.CustomFields;
// ReSharper disable ExplicitCallerInfoArgument

namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// Forwards every entity member to the wrapped instance; state, events and subscriptions all
    /// live on the inner entity.
    /// </summary>
    public abstract class CustomEntityInterfaceHelper : ICustomEntityInstance
    {
        /// <summary>
        /// Never assigned in the shown code, so every forwarded member depends on a derived type
        /// setting it.
        /// </summary>
        private readonly ICustomEntityInstance _CustomEntity;

        public void SetValue(PropertyInstanceBase property, object val)
        {
            property.ValueAsObject = val;
        }

        public object GetValue(PropertyInstanceBase property)
        {
            return property.ValueAsObject;
        }

        protected T GetValue<T>([CallerMemberName] string propertyName = null)
        {
            // Matches the caller's member name to a field's PropertyName; First throws when no
            // field has that name, and the cast throws when the stored type differs from T.
            var pib = CustomData.CustomFields.First(p => p.PropertyName == propertyName);
            return (T)GetValue(pib);
        }

        protected void SetValue(object value, [CallerMemberName] string propertyName = null)
        {
            // An empty field set throws NotImplementedException before the lookup, instead of the
            // InvalidOperationException First would give.
            if (!CustomData.CustomFields.Any())
                throw new NotImplementedException();

            var pib = CustomData.CustomFields.First(p => p.PropertyName == propertyName);
            SetValue(pib, value);
        }


        #region ICustomEntityInstance

        public bool HasCustomFields => _CustomEntity.HasCustomFields;

        public bool DisplayCustomFields => _CustomEntity.DisplayCustomFields;

        public bool AllowCustomization
        {
            get { return _CustomEntity.AllowCustomization; }
            set { _CustomEntity.AllowCustomization = value; }
        }

        public bool CustomFieldDefinitionChangeInProgress => _CustomEntity.CustomFieldDefinitionChangeInProgress;

        public event EventHandler CustomFieldDataChanged
        {
            // Handlers are added to the inner entity, so the sender seen by them is the inner
            // entity, not this wrapper.
            add { _CustomEntity.CustomFieldDataChanged += value; }
            remove { _CustomEntity.CustomFieldDataChanged -= value; }
        }

        public event EventHandler<CustomFieldsDefinitionChangedEventArgs> CustomFieldsDefinitionChanged
        {
            add { _CustomEntity.CustomFieldsDefinitionChanged += value; }
            remove { _CustomEntity.CustomFieldsDefinitionChanged -= value; }
        }


        public Action<object, CustomFieldForeignEntityEditEventArgs> EditCustomFieldLookup
        {
            get { return _CustomEntity.EditCustomFieldLookup; }
            set { _CustomEntity.EditCustomFieldLookup = value; }
        }

        public ICustomFieldTableInstance CustomData
        {
            get { return _CustomEntity.CustomData; }
            set { _CustomEntity.CustomData = value; }
        }

        public ICTTCommand EditCustomFields => _CustomEntity.EditCustomFields;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Property change notifications come from the inner entity, so sender and property
                // names are the inner entity's.
                _CustomEntity.PropertyChanged += value;
            }
            remove
            {
                _CustomEntity.PropertyChanged -= value;
            }
        }

        #endregion



        #region IDisplayModel

        public string DisplayValue => _CustomEntity.DisplayValue;

        public void Dispose()
        {
            // Disposing the wrapper disposes the inner entity; it cannot be used afterwards
            // through any other reference.
            _CustomEntity.Dispose();
        }


        #endregion

        #region IEntityModel

        public string Guid
        {
            get { return _CustomEntity.Guid; }
            set { _CustomEntity.Guid = value; }
        }

        public int ID
        {
            get { return _CustomEntity.ID; }
            set { _CustomEntity.ID = value; }
        }
        public void DatabaseStateInitialized()
        {
            _CustomEntity.DatabaseStateInitialized();
        }

        public bool IsDatabaseStateInitialized => _CustomEntity.IsDatabaseStateInitialized;

        #endregion

        #region CustomEntity Properties

        /// <summary>
        /// Requests that the delegate data start a save operation and if complete, resets the entity
        /// to determine whether or not further edits continue to change the DBSet dirty state.
        /// </summary>
        public void Save()
        {
            _CustomEntity.Save();
        }

        /// <summary>
        /// Save allows the consumer to provide its own transaction to save the item and its custom field parent
        /// object this is sometimes used in services and or to ensure any custom validation is processed.
        /// </summary>
        public void Save(DbTransaction transaction)
        {
            _CustomEntity.Save(transaction);
        }

        /// <summary>
        /// Fires upon saving
        /// </summary>
        public event EventHandler Saved
        {
            add { _CustomEntity.Saved += value; }
            remove { _CustomEntity.Saved -= value; }
        }
        /// <summary>
        /// Deletes the underlying object and marks this item dirty.
        /// </summary>
        public void Delete()
        {
            _CustomEntity.Delete();
        }

        /// <summary>
        /// If a DBSet is using a DataContext, the UnitOfWork specific set of changes can be 
        /// undone entirely - this only applies to DBSets that have a UnitOfWork setting of Single
        /// or Assembly
        /// </summary>
        public void Undo()
        {
            _CustomEntity.Undo();
        }

        public IDBSet DBSet
        {
            get { return _CustomEntity.DBSet; }
            set { _CustomEntity.DBSet = value; }
        }


        /// <summary>
        /// Read only here; dirtiness is set only on the inner entity.
        /// </summary>
        public bool IsDirty => _CustomEntity.IsDirty;


        public IStorageContext StorageContext => _CustomEntity.StorageContext;

        public bool ShowNonEditWindowFeatures
        {
            get { return _CustomEntity.ShowNonEditWindowFeatures; }
            set { _CustomEntity.ShowNonEditWindowFeatures = value; }
        }

        public void InitializeStorageContext(IStorageContext storageContext, IDBSet dbSet)
        {
            _CustomEntity.InitializeStorageContext(storageContext, dbSet);
        }

        public void InitializeStorageContext(IDBSet dbSet)
        {
            _CustomEntity.InitializeStorageContext(dbSet);
        }

        public void InitializeStorageContext(IStorageContext storageContext)
        {
            _CustomEntity.InitializeStorageContext(storageContext);
        }

        public void InitializeStorageContext(IStorageContext storageContext, TableAttribute tableAttribute)
        {
            _CustomEntity.InitializeStorageContext(storageContext, tableAttribute);
        }




        #endregion

        #region Entity Relationships

        /// <summary>
        /// This provides an abstract way to set relationships when the actual type is not known
        /// </summary>
        /// <param name="rel">The ID relationship</param>
        /// <param name="entity">The entity in which to attempt to connect to relationship to</param>
        public void SetRelationshipValue(IRelationshipResolver rel, object entity)
        {
            _CustomEntity.SetRelationshipValue(rel, entity);
        }

        /// <summary>
        /// This returns the ID associated with the relationship
        /// </summary>
        /// <param name="rel">key which should return an ID</param>
        /// <returns>The ID associated with this relationship</returns>
        public object GetRelationshipValue(IRelationshipResolver rel)
        {
            return _CustomEntity.GetRelationshipValue(rel);
        }


        public void AddForeignIDValue(string foreignAttributeLeafKeyPropertyName, int itemID)
        {
            _CustomEntity.AddForeignIDValue(foreignAttributeLeafKeyPropertyName, itemID);
        }

        public IEnumerable<KeyValuePair<string, int>> ForeignIDBag => _CustomEntity.ForeignIDBag;

        #endregion
    }
}
