/*
 * Implements IEditableObject for a model by taking snapshots of its interface-declared properties
 * in a ModelCache. BeginEdit copies the model into the snapshot, CancelEdit copies the snapshot
 * back, and EndEdit replaces the snapshot with the current values. The InEdit flag turns unmatched
 * or repeated calls into no-ops. Meanwhile the object listens to the model's PropertyChanged: it
 * marks itself dirty for any property other than IsDirty and InEdit, and re-raises changes that
 * come from another object as its own. Subclasses react through EditBegan, EditCanceled, EditEnded
 * and IsDirtyChanged.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DALRINOR.Entity.View.Core
{
    public abstract class MemoryCache<TModel, TInterface> : IEditableObject, INotifyPropertyChanged
        where TModel : class, TInterface, new()
        where TInterface : INotifyPropertyChanged
    {
        private readonly ModelCache<TModel, TInterface> _Cache = new ModelCache<TModel, TInterface>();

        private bool _InEdit;
        private bool _IsDirty;
        private TInterface _Model;

        /// <summary>
        /// For when the implementing object starts from clean slate.
        /// </summary>
        protected MemoryCache()
        {
            // The object becomes its own model only when it is a TModel. Otherwise Model stays
            // null until a subclass assigns it, as SettingsCache does.
            var model = this as TModel;
            if (model != null)
                Model = model;
        }

        /// <summary>
        /// For when an existing object needs to be updated through the cache.
        /// </summary>
        protected MemoryCache(TInterface model)
        {
            _Cache = new ModelCache<TModel, TInterface>();

            _Model = model;
            // The handler is attached directly, so a null model here throws
            // NullReferenceException.
            model.PropertyChanged += Model_OnPropertyChanged;
        }

        #region Properties

        public virtual bool InEdit
        {
            get { return _InEdit; }
            private set
            {
                _InEdit = value;
                OnPropertyChanged(nameof(InEdit));
            }
        }

        public virtual bool IsDirty
        {
            get => _IsDirty;
            protected set
            {
                _IsDirty = value;
                OnPropertyChanged(nameof(IsDirty));
                OnIsDirtyChanged();
            }
        }
        protected TInterface Model
        {
            // Not private, because should be able to write to in constructor to save off model.
            get { return _Model;}
            set
            {
                // Detaching from the previous model first means only the current model can mark
                // this object dirty. It also stops a reassignment from attaching the handler
                // twice.
                if (_Model != null)
                {
                    _Model.PropertyChanged -= Model_OnPropertyChanged;
                }
                _Model = value;
                if (_Model != null)
                {
                    _Model.PropertyChanged += Model_OnPropertyChanged;
                }
            }
        }
        #endregion

        #region Methods
        public virtual void BeginEdit()
        {
            if (!InEdit)
            {
                _Cache.SaveToCache(Model);
                InEdit = true;
                OnEditBegan();
            }
        }

        public virtual void CancelEdit()
        {
            if (InEdit)
            {
                // Restoring goes through the model's setters, which may raise PropertyChanged and
                // set IsDirty back to true. That is why IsDirty is cleared only after the load.
                // Example: Name "A", BeginEdit, set "B", CancelEdit leaves Name "A" and IsDirty
                // false.
                _Cache.LoadFromCache(Model);
                InEdit = false;
                IsDirty = false;
                OnEditCanceled();
            }
        }

        public virtual void EndEdit()
        {
            if (InEdit)
            {
                // The snapshot now holds the committed values, so a later BeginEdit and CancelEdit
                // pair rolls back only to this point. EditEnded is raised after both flags are
                // cleared.
                _Cache.SaveToCache(Model);

                InEdit = false;
                IsDirty = false;
                OnEditEnded();
            }
        }

        private void Model_OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Skipping IsDirty and InEdit matters when the model is this object. Otherwise the
            // IsDirty setter's own notification would set IsDirty again, recursing without end.
            if (args.PropertyName != nameof(IsDirty) && args.PropertyName != nameof(InEdit))
            {
                IsDirty = true;
            }

            // Re-raising a change whose sender is this object would feed the same event back into
            // this handler.
            if (sender != this)
            {
                OnPropertyChanged(args.PropertyName);
            }
        }

        #endregion

        #region Events
        public event EventHandler EditEnded;
        public event EventHandler EditBegan;
        public event EventHandler EditCanceled;
        public event EventHandler IsDirtyChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnEditBegan()
        {
            var handler = EditBegan;
            handler?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnEditCanceled()
        {
            var handler = EditCanceled;
            handler?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnEditEnded()
        {
            var handler = EditEnded;
            handler?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnIsDirtyChanged()
        {
            var handler = IsDirtyChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
