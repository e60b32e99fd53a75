using System.Collections.ObjectModel;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.PCL;

namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// The items of a list editor with the command that adds a new item.
    /// </summary>
    public class ModelListViewModel<T> : IModelList<T>
    {
        public ModelListViewModel(ObservableCollection<T> items, ICTTCommand createItem)
        {
            Items = items;
            CreateItem = createItem;
        }

        public ICTTCommand CreateItem { get; }

        public ObservableCollection<T> Items { get; }
    }
}
