/*
 * A self-referencing view-model base that performs begin, cancel and end editing itself. BeginEdit
 * copies this object's TInterface properties into a new TCache, CancelEdit copies them back, and
 * EndEdit refreshes that copy and then calls the subclass's Save. A handler on its own
 * PropertyChanged marks the object dirty, and CancelEdit and EndEdit clear the flag after their
 * copying. Subclasses supply Create, Delete, Save, DefaultModel and DefaultOrder, and report
 * changes through OnPropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using DALRINOR.Common.DB.PCL;

#pragma warning disable 67

namespace DALRINOR.Entity.View.Core
{
    public abstract class ViewModelCacheable<TViewmodel, TCache, TInterface> : IAssociatedModel<TViewmodel>, INotifyPropertyChanged
        where TViewmodel : ViewModelCacheable<TViewmodel, TCache, TInterface>, TInterface
        where TCache : TInterface, new()
    {
        #region Fields
        private const int _DEFAULT_ID = -1;
        private TCache _Cache;
        private bool _InEdit;
        private bool _IsDirty;
        private IEnumerable<PropertyInfo> _InterfaceProperties;
        #endregion

        #region Constructor

        protected ViewModelCacheable()
        {
            ID = DefaultID;
            // Any OnPropertyChanged call for another property sets IsDirty. IsDirty's own
            // notification is left out, since the setter raises it and would otherwise recurse
            // without end.
            PropertyChanged += (sender, args) =>
                {
                    if (args.PropertyName != nameof(IsDirty))
                    {
                        IsDirty = true;
                    }
                };
        }

        #endregion

        #region Properties

        public int DefaultID => _DEFAULT_ID;

        public virtual bool IsValid(out string reason)
        {
            reason = "";
            return true;
        }

        /// <summary>
        /// Gets the ID of the underlying Model.
        /// </summary>
        public int ID { get; protected set; }

        /// <summary>
        /// Gets or sets a value indicating if changes in the underlying model have been made.
        /// </summary>
        public bool IsDirty
        {
            get => _IsDirty;
            // The setter has no equality check, so each assignment raises PropertyChanged and then
            // IsDirtyChanged.
            set
            {
                _IsDirty = value;
                OnPropertyChanged(nameof(IsDirty));
                OnIsDirtyChanged();
            }
        }

        public event EventHandler IsDirtyChanged;

        #endregion

        #region Methods

        public void ApplyCacheToViewModel(TCache cache)
        {
            foreach (var prop in GetInterfaceProperties())
            {
                // Works because TViewmodel must implement TInterface. Each interface property
                // needs a getter and a setter, or reflection throws.
                prop.SetValue(this, prop.GetValue(cache));
            }
        }

        public void ApplyViewModelToCache(TCache cache)
        {
            try
            {
                foreach (var prop in GetInterfaceProperties())
                {
                    prop.SetValue(cache, prop.GetValue(this));
                }
            }
            catch (Exception e)
            {
                // The original exception is kept as the inner exception, and its full text becomes
                // the message.
                throw new Exception(e.ToString(), e);
            }
        }

        #endregion

        #region IEditableObject

        public void BeginEdit()
        {
            if (_InEdit) return;
            _InEdit = true;
            // Each edit starts from a new TCache, so nothing from an earlier edit carries over.
            _Cache = new TCache();
            ApplyViewModelToCache(_Cache);
        }

        public void CancelEdit()
        {
            if (!_InEdit) return;
            // Restoring through the setters can raise PropertyChanged and mark the object dirty
            // again, so IsDirty is cleared afterwards.
            ApplyCacheToViewModel(_Cache);
            _InEdit = false;
            IsDirty = false;
        }

        object IAssociatedModel.DefaultModel(int assetID)
        {
            return DefaultModel(assetID);
        }

        public void EndEdit()
        {
            if (!_InEdit) return;
            _Cache = new TCache();
            ApplyViewModelToCache(_Cache);
            // Save runs while _InEdit is still true. If Save throws, the object stays in edit mode
            // and dirty, and a later CancelEdit restores the values just copied, which are the
            // current ones.
            Save();
            _InEdit = false;
            IsDirty = false;
        }
        #endregion

        #region IAssociatedModel
        public abstract void Create();

        public abstract IEnumerable<TViewmodel> DefaultOrder(IEnumerable<TViewmodel> enumerable);

        public abstract TViewmodel DefaultModel(int assetID);

        public abstract void Delete();

        public abstract void Save();
        #endregion

        public IEnumerable<PropertyInfo> GetInterfaceProperties()
        {
            if (_InterfaceProperties != null)
            {
                return _InterfaceProperties;
            }
            var ret = new List<PropertyInfo>();
            ret.AddRange(typeof(TInterface).GetRuntimeProperties());
            foreach (var type in typeof(TInterface).GetTypeInfo().ImplementedInterfaces)
            {
                ret.AddRange(type.GetRuntimeProperties());
            }

            _InterfaceProperties = ret;
            return _InterfaceProperties;
        }

        #region IModel
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region IAssociatedModel
        protected virtual void OnIsDirtyChanged()
        {
            IsDirtyChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion
    }
}
