using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using DALRINOR.Common.DB.PCL;

#pragma warning disable 67

namespace DALRINOR.Entity.View.Core
{
    /// <summary>
    /// Class holds an ID field member.
    /// </summary>
    public abstract class EditableViewModel<T> : IAssociatedModel<T>, INotifyPropertyChanged where T : IEditableObject
    {
        #region Fields

        private const int _DEFAULT_ID = -1;

        private readonly T _Editable;
        private bool _IsDirty;

        #endregion

        #region IAssociatedModel Members

        /// <summary>
        /// When implemented, creates an "empty" model of the type.
        /// </summary>
        public abstract void Create();

        public abstract IEnumerable<T> DefaultOrder(IEnumerable<T> enumerable);

        /// <summary>
        /// When implemented, returns a default model of the type using the supplied parameter.
        /// </summary>
        public abstract T DefaultModel(int assetID);

        /// <summary>
        /// When implemented, deletes the model from persistent storage.
        /// </summary>
        public abstract void Delete();

        /// <summary>
        /// When implemented saves the model to persistent storage.
        /// </summary>
        public abstract void Save();

        #endregion

        #region Properties

        protected T Editable => _Editable;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructs a new EditableViewModel.
        /// </summary>
        protected EditableViewModel(T editable)
        {
            _Editable = editable;
            // Any change other than IsDirty marks the model dirty, even outside an edit. Excluding
            // IsDirty is required because its own setter raises PropertyChanged, which would
            // otherwise recurse without end.
            PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName != nameof(IsDirty))
                {
                    IsDirty = true;
                }
            };
            // Every instance starts with DefaultID until a derived class assigns a real ID through
            // the protected setter.
            ID = DefaultID;
        }

        #endregion

        #region Methods

        public virtual bool IsValid(out string reason)
        {
            reason = "";
            return true;
        }

        #endregion

        #region IEditableViewModel

        #region Properties

        /// <summary>
        /// Gets the ID of the underlying Model.
        /// </summary>
        public int ID { get; protected set; }

        /// <summary>
        /// Gets or sets a value indicating if changes in the underlying model have been made.
        /// </summary>
        public bool IsDirty
        {
            get { return _IsDirty; }
            // Both events fire on every assignment, even when the value does not change.
            // IsDirtyChanged is raised before PropertyChanged for IsDirty.
            protected set
            {
                _IsDirty = value;
                OnIsDirtyChanged();
                OnPropertyChanged(nameof(IsDirty));
            }
        }

        protected static int DefaultID => _DEFAULT_ID;

        #endregion

        #region Methods

        /// <summary>
        /// Enters a resumable edit transaction on the ViewModelCollection.
        /// </summary>
        public void BeginEdit()
        {
            // This only delegates. IsDirty is not reset, so changes made before BeginEdit still
            // count.
            _Editable.BeginEdit();
        }

        /// <summary>
        /// Cancels the edit transaction and restores the data of the view to the last saved data.
        /// </summary>
        public void CancelEdit()
        {
            _Editable.CancelEdit();
            // The flag is cleared after the wrapped object has restored its values, so the view
            // model reports clean once the restore is done.
            IsDirty = false;
        }

        /// <summary>
        /// The non-generic interface gets the typed default model, boxed as object.
        /// </summary>
        object IAssociatedModel.DefaultModel(int assetID)
        {
            return DefaultModel(assetID);
        }

        /// <summary>
        /// Concludes the edit transaction and attempts to commit the changes to the database.
        /// </summary>
        public void EndEdit()
        {
            // Nothing here calls Save. Any persistence has to happen inside the wrapped object's
            // EndEdit.
            _Editable.EndEdit();
            IsDirty = false;
        }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler IsDirtyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnIsDirtyChanged()
        {
            var handler = IsDirtyChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }
        #endregion
        #endregion
    }
}
