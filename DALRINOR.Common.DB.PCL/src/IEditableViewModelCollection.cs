using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace DALRINOR.Common.DB.PCL
{
    /// <summary>
    /// Interface for an editable view model in it's totality
    /// </summary>
    public interface IEditableViewModelCollection : INotifyPropertyChanged
    {
        /// <summary>
        ///  Selected item
        /// </summary>
        Object SelectedItem { get; }

        /// <summary>
        /// Fired when the <see cref="SelectedItem"/> changes
        /// </summary>
        event EventHandler SelectedItemChanged;
    }

    /// <summary>
    /// Interface for an editable view model in it's totality
    /// </summary>
    public interface IEditableViewModelCollection<T> : IEditableViewModelCollection
    {
        /// <summary>
        /// Create an item
        /// </summary>
        /// <param name="newData"></param>
        T Create(T newData);

        /// <summary>
        /// Delete selected item
        /// </summary>
        void Delete();

        /// <summary>
        /// The items
        /// </summary>
        ObservableCollection<T> Items
        {
            // The same collection instance is exposed so that bindings can observe adds and
            // removes.
            get;
        }

        /// <summary>
        /// Selected item
        /// </summary>
        new T SelectedItem
        {
            // Setting this is expected to raise SelectedItemChanged from the non-generic base
            // interface.
            get;
            set;
        }
    }
}
