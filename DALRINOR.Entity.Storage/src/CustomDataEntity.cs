using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.Common.DB.PCL.CustomFields;

namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// CustomDataEntity provides standard features designed to support the ability for an entity to have a set of customized
    /// properties coming from reflection either to the entity itself or a data object attached to it
    /// the entity is basically responsible to act as a delegate to a data object, sometimes acting as an attribute to reflect
    /// and sometimes acting as a surrogate to the object data for properities and their editors.
    /// </summary>
    public abstract class CustomDataEntity : DatabaseEntity, IInstanceDataEntity
    {
        /// <summary>
        /// Constructs a older CustomDataEntity - keeping in intact during transition
        /// to new custom field implementation.
        /// </summary>
        protected CustomDataEntity()
        {
        }


        /// <summary>
        /// Creates a new customized entity delegate to a data object in one of the custom datasets.
        /// The entity creator supplies access to the dataset to ensure proper context for the data
        /// type the entity surrogates and the IStorageContext is supplied to ensure the proper context 
        /// for this entity to persist in. The combination of the two servers as both the factory for the list
        /// containing the custom entity as well as to host the custom data object instance items - ensure the proper
        /// context is provided and respected at all times - placing a context reference may be needed for this to hold true
        /// for long running editor transactions
        /// </summary>
        /// <param name="storageContext">the context used in creating the custom field collection items + entity host</param>
        /// <param name="dbSet">the lazy host type loader for this host</param>
        protected CustomDataEntity(IStorageContext storageContext, IDBSet dbSet) : base(storageContext, dbSet)
        {
            // The helper's event holds a reference to this entity, so the entity stays reachable
            // and keeps receiving definition changes until Dispose unsubscribes it.
            DBSet = dbSet;
            DBSet.CustomFieldHelper.CustomFieldsDefinitionChanged += OnCustomFieldsOnCustomFieldsDefinitionChanged;

            // The command can always execute; whether it is shown is governed separately by
            // DiplayFieldCustomizationCommand through the Dependency attribute.
            EditCustomFields  = new WinCommand(async (o) =>
                {
                    await DBSet.CustomFieldHelper.EditCustomFields();
                }, (o) => true);
        }


        /// <summary>
        /// Leaves the helper's event, which would otherwise keep this entity reachable.
        /// </summary>
        public override void Dispose()
        {
            if (DBSet != null)
                DBSet.CustomFieldHelper.CustomFieldsDefinitionChanged -= OnCustomFieldsOnCustomFieldsDefinitionChanged;
            base.Dispose();
        }

        private void OnCustomFieldsOnCustomFieldsDefinitionChanged(object sender, 
            CustomFieldsDefinitionChangedEventArgs args)
        {
            // The context is validated before the disposed check, so a disposed entity with a
            // broken context still fails here rather than returning quietly.
            ValidateDatabaseContext();
            if(IsDisposed)
                return;

            try
            {
                // The flag is raised before CustomData is replaced so handlers of
                // CustomFieldDataChanged can tell a definition reload from an ordinary data swap.
                CustomFieldDefinitionChangeInProgress = true;
                //precaution - don't use the value from the sender, always retrieve it
                if (ID > 0) CustomData = (ICustomFieldTableInstance)DBSet.CustomFieldHelper.CustomFieldsDBSet.Retrieve(ID);
                else CustomData = DBSet.CustomFieldHelper.CustomFieldsDBSet.Default();
                // Subscribers are told only after the new CustomData is in place, so they read the
                // reloaded field set.
                OnCustomFieldsChanged(args);
            }
            catch (Exception e)
            {
                // Errors are shown instead of rethrown so one failing entity does not stop the
                // helper from notifying the other subscribers.
                PortableUtils.DisplayException(e);
            }
            finally
            {
                // Reset in finally so a failed reload never leaves the entity reporting a change
                // in progress.
                CustomFieldDefinitionChangeInProgress = false;
            }
        }

        /// <summary>
        /// Controls the display of the Add/Del/Change Custom Field command
        /// </summary>
        private bool _DiplayFieldCustomizationCommand = false;

        /// <summary>
        /// The command is shown only when both of these are true; each setter recomputes the
        /// product, so the order in which they are set does not matter.
        /// </summary>
        private bool _HasCustomFields = false;
        private bool _AllowCustomization = false;


        /// <summary>
        /// Controls whether or not fieldcustomization should be displayed
        /// </summary>
        [Browsable(false)]
        public bool DisplayCustomFields { get; } = true;

        [Browsable(false)]
        public bool HasCustomFields
        {
            get { return _HasCustomFields; }
            set
            {
                _HasCustomFields = value;
                // Recomputed on every set, so clearing either flag hides the command even when it
                // was shown explicitly.
                DiplayFieldCustomizationCommand = _AllowCustomization && _HasCustomFields;
                OnPropertyChanged(nameof(HasCustomFields));
            }
        }



        [Browsable(false)]
        public bool DiplayFieldCustomizationCommand
        {
            get
            {
                // Besides the stored flag, the command is always hidden for JSON-backed
                // connections, whatever HasCustomFields and AllowCustomization say.
                ValidateDatabaseContext();
                return _DiplayFieldCustomizationCommand
                       && DBSet.ConnectionProvider.Implementation != SqlImplementation.JSON;
            }
            set
            {
                _DiplayFieldCustomizationCommand = value;
                OnPropertyChanged(nameof(DiplayFieldCustomizationCommand));
            }
        } 

        
        /// <summary>
        /// The button's visibility follows DiplayFieldCustomizationCommand; renaming that property
        /// breaks the Dependency link.
        /// </summary>
        [View(ViewType.Button, PropertyGridAppendRule.AppendEnd, 3.0d), Dependency(nameof(DiplayFieldCustomizationCommand))]
        [DisplayName("Add/Edit Custom Field")]
        [Description("Opens the custom field edit window.")]
        [Display(Order = 10000)]
        public ICTTCommand EditCustomFields { get; }
        

        [Browsable(false)]
        public bool AllowCustomization
        {
            get { return _AllowCustomization; }
            set
            {
                _AllowCustomization = value;
                OnPropertyChanged(nameof(AllowCustomization));

                DiplayFieldCustomizationCommand = _AllowCustomization && _HasCustomFields;
            }
        }


        /// <summary>
        /// Indicates that the custom field definition is in progress
        /// </summary>
        [Browsable(false)]
        public bool CustomFieldDefinitionChangeInProgress { get; private set; } = false;


        /// <summary>
        /// Event protocol that indicates the underlying custom data object instance has changed.
        /// </summary>
        public event EventHandler CustomFieldDataChanged;

        /// <summary>
        /// Provides access to the underlying CustomData property and a point to
        /// customize by overriding it.
        /// </summary>
        protected virtual void OnCustomFieldDataChanged()
        {
            CustomFieldDataChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Supports an implementation event that indicates that the custom field
        /// table definition has changed and the application should take action
        /// to deal with the appropriate changes.
        /// </summary>
        public event EventHandler<CustomFieldsDefinitionChangedEventArgs> CustomFieldsDefinitionChanged;

        /// <summary>
        /// Provides access to the event handler and a point to override for
        /// implementation specific customization during edit.
        /// </summary>
        /// <param name="args">the underlying set of CustomFieldsDefinitionChangedEventArgs</param>
        protected virtual void OnCustomFieldsChanged(CustomFieldsDefinitionChangedEventArgs args)
        {
            CustomFieldsDefinitionChanged?.Invoke(this, args);
        }

        /// <summary>
        /// An action delegate that takes a Lookup Attribute as the first parameter and a CustomFieldForeignEntityEditEventArgs as the second.
        /// The CustomFieldForeignEntityEditEventArgs provides the underlying data field and type the delegate should edit.
        /// </summary>
        [Browsable(false)]
        public Action<object, CustomFieldForeignEntityEditEventArgs> EditCustomFieldLookup { get; set; }

        /// <summary>
        /// Provides access to the underlying CustomData instance that the host is bound underneath
        /// </summary>
        [Browsable(false)]
        public ICustomFieldTableInstance CustomData
        {
            get
            {
                // Lazy creation: the first read assigns a default instance through the setter, so
                // the Guid and event hookup also happen on that path.
                ValidateDatabaseContext();
                //precaution - none prior to this were ever created
                if (_CustomFields == null) CustomData = ((CustomFieldsDBSet)DBSet.CustomFieldHelper.CustomFieldsDBSet).Default();    //gets default and sets the host
                return _CustomFields;
            }

            set
            {
                // Assigning after disposal throws rather than reattaching handlers to a dead
                // entity.
                if(IsDisposed)
                    throw new ObjectDisposedException($"{GetType().FullName} ID: {ID} Guid: {Guid}");

                // Handlers are detached from the previous instance first so a replaced instance
                // can no longer mark this entity dirty or request lookups.
                if (_CustomFields != null)
                {
                    _CustomFields.DirtyStateChanged -= _CustomFields_DirtyStateChanged;
                    _CustomFields.LookupEditRequested -= OnCustomFieldsOnLookupEditRequested;
                }
		        
                _CustomFields = value;
                if (_CustomFields != null)
                {
                    // The custom data instance always shares the host's Guid, tying the two
                    // records together.
                    _CustomFields.Guid = Guid;
                    _CustomFields.DirtyStateChanged += _CustomFields_DirtyStateChanged;
                    _CustomFields.LookupEditRequested += OnCustomFieldsOnLookupEditRequested;
                }
                // Raised on every assignment, including null and reassignment of the same
                // instance.
                OnCustomFieldDataChanged();
            }
        }


        private void _CustomFields_DirtyStateChanged(object sender, EventArgs e)
        {
            if (IsDisposed)
                throw new ObjectDisposedException($"{GetType().FullName} ID: {ID} Guid: {Guid}");

            // Dirtiness only propagates upward: a custom data instance becoming clean never clears
            // the host's dirty flag.
            if (_CustomFields.IsDirty)
                IsDirty = true;
        }

        private ICustomFieldTableInstance _CustomFields;

        private void OnCustomFieldsOnLookupEditRequested(object sender, CustomFieldForeignEntityEditEventArgs args)
        {
            if (IsDisposed)
                throw new ObjectDisposedException($"{GetType().FullName} ID: {ID} Guid: {Guid}");

            OnCustomFieldsLookupEditRequested(args);
        }

        protected virtual void OnCustomFieldsLookupEditRequested(CustomFieldForeignEntityEditEventArgs args)
        {
            // A lookup edit without a handler fails loudly instead of being ignored, so a host
            // must set EditCustomFieldLookup before editing lookup fields.
            if(EditCustomFieldLookup == null)
                throw new NullReferenceException($"An action handler for {nameof(EditCustomFieldLookup)} must be set before editing custom fields.");

            EditCustomFieldLookup(this, args);
        }
    }
}
