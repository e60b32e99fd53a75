/*
 * Adds persistence to MemoryCache's edit snapshots. DatabaseModelCache hooks Save to EditEnded, so
 * an EndEdit that closes an open edit also saves. Its ID comes from the wrapped model when that
 * model is a TModel other than the object itself. DatabaseCache is the concrete form: it wraps one
 * model and forwards Create, Delete, Save, DefaultModel and DefaultOrder to it. It also passes
 * each IsDirty change of the wrapper back to the model through FireIsDirtyPropertyChanged, so
 * anything bound to the model hears of dirty-state changes the wrapper makes.
 */
using System;
using System.ComponentModel;
using DALRINOR.Common.DB.PCL;

namespace DALRINOR.Entity.View.Core
{
    #region No more caching, just models
    public class DatabaseCache<TModel, TInterface> : DatabaseModelCache<TModel, TInterface>
        where TModel : class, IDatabaseModelService, IAssociatedModel<TModel>, TInterface, new()
        where TInterface : INotifyPropertyChanged
    {
        private readonly TModel _ModelService;

        public DatabaseCache(TModel model) : base(model)
        {
            _ModelService = model;

            // IsDirtyChanged fires when MemoryCache marks the wrapper dirty after a model property
            // change, and again when End or CancelEdit clears the flag.
            IsDirtyChanged += Model_OnDirtyChanged;
        }

        private void Model_OnDirtyChanged(object sender, EventArgs args)
        {
            _ModelService.FireIsDirtyPropertyChanged();
        }
        

        public override void Create()
        {
            _ModelService.Create();
        }

        public override TModel DefaultModel(int assetID)
        {
            // The cast picks the IDatabaseModelService form of DefaultModel. Its result is cast
            // back to TModel, so a result of any other type throws InvalidCastException.
            return (TModel)((IDatabaseModelService)_ModelService).DefaultModel(assetID);
        }

        public override System.Collections.Generic.IEnumerable<TModel> DefaultOrder(System.Collections.Generic.IEnumerable<TModel> enumerable)
        {
            return _ModelService.DefaultOrder(enumerable);
        }

        public override void Delete()
        {
            _ModelService.Delete();
        }

        public override void Save()
        {
            _ModelService.Save();
        }
    }

    public abstract class DatabaseModelCache<TModel, TInterface> : MemoryCache<TModel, TInterface>, IAssociatedModel<TModel>, INotifyPropertyChanged
        where TModel : class, IAssociatedModel<TModel>, TInterface, new()
        where TInterface : INotifyPropertyChanged
    {
        #region Fields

        private const int _DEFAULT_ID = -1;
        private int _ID;

        #endregion

        #region Constructor

        protected DatabaseModelCache()
        {
            // This path relies on the base constructor adopting the object itself as its model
            // when it is a TModel. ID is not assigned here, so the private value stays 0 rather
            // than DefaultID.
            EditEnded += (sender, args) =>
                {
                    Save();
                };
        }
        
        protected DatabaseModelCache(TInterface model) : base(model)
        {
            // The -1 written here is only visible through ID when the wrapped model is not a
            // TModel. For example, wrapping a TModel whose ID is 42 makes ID read 42.
            ID = DefaultID;
            EditEnded += (sender, args) =>
                {
                    Save();
                };
        }

        #endregion

        #region Properties

        public int DefaultID => _DEFAULT_ID;

        /// <summary>
        /// Gets the ID of the underlying Model; when the Model is not a TModel or is this object
        /// itself, the ID set here.
        /// </summary>
        public int ID
        {
            get => Model is TModel model && !ReferenceEquals(model, this) ? model.ID : _ID;
            private set => _ID = value;
        }

        #endregion

        #region Methods
        

        public abstract void Create();

        public abstract TModel DefaultModel(int assetID);

        object IAssociatedModel.DefaultModel(int assetID)
        {
            return DefaultModel(assetID);
        }

        public abstract System.Collections.Generic.IEnumerable<TModel> DefaultOrder(System.Collections.Generic.IEnumerable<TModel> enumerable);

        public abstract void Delete();

        /// <summary>
        /// Every instance reports itself valid with an empty reason.
        /// </summary>
        public bool IsValid(out string reason)
        {
            reason = "";
            return true;
        }

        public abstract void Save();

        #endregion
    }

    #endregion
}
