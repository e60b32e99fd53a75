using DALRINOR.Common.DB.PCL;

namespace DALRINOR.Entity.View.Core
{
    /// <summary>
    /// A model that creates, loads, deletes and saves itself, as DatabaseCache uses it.
    /// </summary>
    public interface IDatabaseModelService : IAssociatedModel
    {
        /// <summary>
        /// Raises PropertyChanged for IsDirty on the model.
        /// </summary>
        void FireIsDirtyPropertyChanged();
    }
}
