/*
 * Keeps an observable list of associated models together with one selected item, and maintains
 * IsItemSelected as "the list is not empty and SelectedItem is not null". That flag is
 * recalculated in three places: the SelectedItem setter, the SelectionChanged handler, and Add,
 * Remove and Reset notifications from Items. Assigning SelectedItem raises events in this order:
 * SelectionChanging with the old value, SelectionChanged, PropertyChanged for SelectedItem, then
 * PropertyChanged for IsItemSelected if the flag changed. Subclasses supply Create and Delete.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using DALRINOR.Common.DB.PCL;

#pragma warning disable 67

namespace DALRINOR.Entity.View.Core
{
    /// <summary>
    /// Class holds an ObservableCollection of viewmodels where T is an IAssociatedModel type.
    /// </summary>
    public abstract class EditableViewModelCollection<T> : IEditableViewModelCollection<T> where T : IAssociatedModel
    {
        #region Fields

        /// <summary>
        /// Readonly, so handlers attached in the constructor stay with the one list for the
        /// object's lifetime.
        /// </summary>
        private readonly ObservableCollection<T> _Items = new ObservableCollection<T>();
        private bool _IsItemSelected;
        private T _SelectedItem;


        #endregion

        #region Constructor

        /// <summary>
        /// Constructs a new EditableViewModelCollection.
        /// </summary>
        protected EditableViewModelCollection()
        {
            SelectionChanged += (sender, args) =>
            {
                // Any exception in this handler is rethrown as a plain Exception whose message is
                // the original's full text and whose inner exception is the original.
                try
                {
                    IsItemSelected = Items.Any() && SelectedItem != null;
                }
                catch (Exception e)
                {
                    throw new Exception(e.ToString(), e);
                }
            };

            Items.CollectionChanged += (sender, args) =>
            {
                try
                {
                    // Replace and Move leave the count and the selection as they were, so the flag
                    // is not touched. Any other action reaches the default branch, whose
                    // ArgumentOutOfRangeException is then wrapped by the catch below.
                    switch (args.Action)
                    {
                        case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                            IsItemSelected = Items.Any() && SelectedItem != null;
                            break;
                        case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                            IsItemSelected = Items.Any() && SelectedItem != null;
                            break;
                        case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                            IsItemSelected = Items.Any() && SelectedItem != null;
                            break;
                        case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                            break;
                        case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
                catch (Exception e)
                {
                    throw new Exception(e.ToString(), e);
                }
            };
        }

        #endregion

        #region IViewModelCollection

        #region Properties

        /// <summary>
        /// Gets a value indicating whether an item is currently selected.
        /// </summary>
        public bool IsItemSelected
        {
            get { return _IsItemSelected; }
            set
            {
                // Raising only on a real change keeps the repeated recalculations from flooding
                // listeners when the result is the same.
                if (_IsItemSelected != value)
                {
                    _IsItemSelected = value;
                    OnPropertyChanged(nameof(IsItemSelected));
                }
            }
        }

        /// <summary>
        /// Gets the inner Items collection.
        /// </summary>
        public ObservableCollection<T> Items => _Items;

        /// <summary>
        /// Gets or sets the seleted Item.
        /// </summary>
        public T SelectedItem
        {
            get { return _SelectedItem; }
            set
            {
                // There is no equality check, so assigning the current item again still raises
                // every event. SelectionChanging handlers run before the field changes, so during
                // them the getter still returns the old item.
                OnSelectionChanging(_SelectedItem);
                _SelectedItem = value;
                OnSelectionChanged();
                OnPropertyChanged(nameof(SelectedItem));
                IsItemSelected = Items.Any() && _SelectedItem != null;
            }
        }
        /// <summary>
        /// Gives the non-generic collection interface the selection as object.
        /// </summary>
        object IEditableViewModelCollection.SelectedItem => SelectedItem;

        #endregion

        #region Methods

        /// <summary>
        /// When implemented, creates an T model and appends it to the collection.
        /// </summary>
        /// <returns>Returns a reference to the newly created model or throws an exception.</returns>
        public abstract T Create(T creating);

        /// <summary>
        /// When implemented, deletes the SelectedItem model from the collection.
        /// </summary>
        public abstract void Delete();

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;
        
        public event EventHandler SelectionChanged;

        public event EventHandler<SelectionChangingEventArgs<T>> SelectionChanging;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        
        protected virtual void OnSelectionChanged()
        {
            var handler = SelectionChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnSelectionChanging(T sele)
        {
            var handler = SelectionChanging;
            handler?.Invoke(this, new SelectionChangingEventArgs<T>(sele));
        }

        #endregion
        #endregion

        public event EventHandler SelectedItemChanged;

        protected virtual void OnSelectedItemChanged()
        {
            SelectedItemChanged?.Invoke(this , EventArgs.Empty);
        }
    }

    /// <summary>
    /// OldSelection holds what SelectedItem was before the assignment. On the first selection that
    /// is default(T), null for reference types.
    /// </summary>
    public class SelectionChangingEventArgs<T> : EventArgs
    {
        public T OldSelection { get; private set; }

        public SelectionChangingEventArgs(T selection)
        {
            OldSelection = selection;
        }
    }
}
