using DALRINOR.Common.PCL;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DALRINOR.Common.DB.PCL
{
    /// <summary>
    /// List of models
    /// </summary>
    public interface IModelList<T>
    {
        /// <summary>
        /// Command that adds a new item to Items.
        /// </summary>
        ICTTCommand CreateItem { get; }
        ObservableCollection<T> Items { get; }
    }

    /// <summary>
    /// For building models
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IModel<T>
    {
        /// <summary>
        /// A new model filled with its default values.
        /// </summary>
        T DefaultModel();

        /// <summary>
        /// The order in which models are shown by default.
        /// </summary>
        IEnumerable<T> DefaultOrder(IEnumerable<T> enumerable);
    }
}
