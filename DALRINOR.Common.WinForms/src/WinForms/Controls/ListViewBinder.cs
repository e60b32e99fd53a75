using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DALRINOR.Common.PCL.BindingLists;

namespace DALRINOR.WinForms.Controls
{
	/// <summary>
	/// Keeps a ListView in step with a BindingList. Each ListViewItem's Tag holds its bound item,
	/// and its Name holds that item's key string. The bound members are found by reflection, so the
	/// names given must match public properties of TItemType.
	/// </summary>
	public class ListViewBinder<TGroupType, TItemType> : IDisposable
		where TItemType : INotifyPropertyChanged
	{
		ListView _ListView = null;
		Dictionary<TGroupType, KeyValuePair<ListViewGroup, string>> _Groups = null;
		BindingList<TItemType> _Items = null;
		TGroupType _DefaultGroup = default(TGroupType);

		PropertyInfo _GroupBindingProperty = null;
		PropertyInfo _DisplayProperty = null;
		PropertyInfo _CheckedProperty = null;
		PropertyInfo _KeyProperty = null;

		/// <summary>
		/// While true, list-change and item-check events are ignored. This keeps changes made by
		/// the binder itself from being handled a second time.
		/// </summary>
		bool _HushYou = false;

		public const string LVB_TRACE_CATEGORY = "LVB";

		[NonSerialized]
		bool _ReorderedAlready = false;

		public ListViewBinder(ListView listView, IDictionary<TGroupType, string> groupsLookup, BindingList<TItemType> items
			, string itemGroupBindingMember, string itemKeyMember, string itemDisplayMember)
			: this(listView, groupsLookup, items, itemGroupBindingMember, itemKeyMember, itemDisplayMember, null) { }

		public ListViewBinder(ListView listView, IDictionary<TGroupType, string> groupsLookup, BindingList<TItemType> items
			, string itemGroupBindingMember, string itemKeyMember, string itemDisplayMember, string itemCheckedMember)
			: this(listView, groupsLookup, items, itemGroupBindingMember, itemKeyMember, itemDisplayMember, itemCheckedMember, default(TGroupType)) { }

		public ListViewBinder(ListView listView, IDictionary<TGroupType, string> groupsLookup, BindingList<TItemType> items,
			string itemGroupBindingMember, string itemKeyMember, string itemDisplayMember, string itemCheckedMember, TGroupType defaultGroup)
		{
			if (listView == null)
				throw new ArgumentNullException("listView");
			if (groupsLookup == null)
				throw new ArgumentNullException("groupLookup");
			if (items == null)
				throw new ArgumentNullException("items");
			if (string.IsNullOrEmpty(itemGroupBindingMember))
				throw new ArgumentException("Can not be empty string/null", "itemGroupBindingMember");
			if (string.IsNullOrEmpty(itemDisplayMember))
				throw new ArgumentException("Can not be empty string/null", "itemDisplayMember");
			if (string.IsNullOrEmpty(itemKeyMember))
				throw new ArgumentException("Can not be empty string/null", "itemKeyMember");
			// Without ListChanged events the view could never follow the list, so such a list is
			// rejected up front.
			if (items.RaiseListChangedEvents == false)
				throw new ArgumentException("items.RaiseListChangedEvents is false!");

			// Items whose group value is not in the lookup fall back to this group, so it must
			// exist. The caller's dictionary gains the entry when it is missing. A null key can not
			// be looked up, so a reference-type group given no default falls back to the first group.
			if (defaultGroup == null)
				defaultGroup = groupsLookup.Keys.FirstOrDefault();
			if (!groupsLookup.ContainsKey(defaultGroup))
				groupsLookup.Add(defaultGroup, "[Default]");

			_DefaultGroup = defaultGroup;
			Type itemType = typeof(TItemType);
			Type groupType = typeof(TGroupType);

			// Throws an exception if not found.
			_GroupBindingProperty = EnsureValidMember(itemType, itemGroupBindingMember, groupType);
			_DisplayProperty = EnsureValidMember(itemType, itemDisplayMember, typeof(String));
			if (!string.IsNullOrEmpty(itemCheckedMember))
				_CheckedProperty = EnsureValidMember(itemType, itemCheckedMember, typeof(Boolean));
			_KeyProperty = EnsureValidMember(itemType, itemKeyMember, typeof(String));

			_ListView = listView;
			_Items = items;
			_Items.ListChanged += _Items_ListChanged;

			// Hushed so that the Move calls made while reordering in PopulateListView are not
			// handled as user moves.
			_HushYou = true;
			try
			{

				PopulateGroups(groupsLookup);
				PopulateListView();

			}
			catch (Exception ex)
			{
				throw new Exception("An error occured while populating the listview.", ex);
			}
			finally
			{
				_HushYou = false;
			}
		}

		void _Items_ListChanged(object sender, ListChangedEventArgs e)
		{
			// Only single-item changes are followed. Reset and descriptor changes are ignored, as
			// is anything raised while hushed.
			if ((e.ListChangedType != ListChangedType.ItemAdded && e.ListChangedType != ListChangedType.ItemChanged && e.ListChangedType != ListChangedType.ItemDeleted && e.ListChangedType != ListChangedType.ItemMoved) || _HushYou)
				return;

			// The state before the change is gathered now but written only after a handled change,
			// so ignored events leave no trace output.
			List<string> trace = new List<string>();
			trace.Add("Bound list changed (" + e.ListChangedType.ToString() + ") State BEFORE we handle this change:");
			trace.Add("IDX\tItem\tListItem");
			for (int i = 0; i < Math.Max(_Items.Count, _ListView.Items.Count); i++)
			{
				string a = i >= _Items.Count ? "null" : GetDisplayProperty(_Items[i]);
				string b = i >= _ListView.Items.Count ? "null" : _ListView.Items[i].Text;
				trace.Add(string.Format("{0}\t{1}\t{2}", i, a, b));
			}

			if (e.ListChangedType == ListChangedType.ItemAdded) // ItemAdded
			{
				var newItem = _Items[e.NewIndex];
				AddListViewItem(newItem, e.NewIndex);
			}
			else if (e.ListChangedType == ListChangedType.ItemDeleted) // ItemDeleted
			{
				// By now the deleted item is gone from the bound list, so the view entry to drop
				// is the first one whose Tag the list no longer contains.
				ListViewItem removed = null;
				foreach (ListViewItem lvi in _ListView.Items)
				{
					var item = (TItemType)lvi.Tag;
					if (!_Items.Contains(item))
					{
						removed = lvi;
						break;
					}
				}
				if (removed != null)
					_ListView.Items.Remove(removed);
			}
			else if (e.ListChangedType == ListChangedType.ItemMoved) // ItemMoved
			{
				// The view still has the old order here, so OldIndex finds the moved ListViewItem.
				// This relies on view indexes matching list indexes.
				var movedListItem = _ListView.Items[e.OldIndex];
				MoveItemInGroup(movedListItem, e.OldIndex, e.NewIndex);
			}
			else if (e.ListChangedType == ListChangedType.ItemChanged) // ItemChanged
			{
				// A change with no property descriptor names no member and is ignored.
				if (e.PropertyDescriptor == null)
					return;

				var item = _Items[e.NewIndex];
				var key = GetKeyProperty(item);
				// Items are looked up by key through Name. After a key change this finds nothing,
				// which is why the key branch below matches on Tag instead.
				var lvi = _ListView.Items[key];

				if ((_CheckedProperty != null) && (e.PropertyDescriptor.Name.Equals(_CheckedProperty.Name, StringComparison.OrdinalIgnoreCase)))
				{
					var value = GetCheckedProperty(item);
					// Setting Checked raises ItemChecked, which writes back only when the values
					// differ, so the round trip stops there.
					if (lvi.Checked != value)
						lvi.Checked = value;
				}
				else if (e.PropertyDescriptor.Name.Equals(_DisplayProperty.Name, StringComparison.OrdinalIgnoreCase))
				{
					var value = GetDisplayProperty(item);
					if (!lvi.Text.Equals(value))
						lvi.Text = value;
				}
				else if (e.PropertyDescriptor.Name.Equals(_KeyProperty.Name, StringComparison.OrdinalIgnoreCase))
				{
					foreach (ListViewItem lv in _ListView.Items)
						if (((TItemType)lv.Tag).Equals(item))
						{
							lv.Name = key;
							break;
						}
				}
				else if (e.PropertyDescriptor.Name.Equals(_GroupBindingProperty.Name, StringComparison.OrdinalIgnoreCase))
				{
					var group = GetGroupProperty(item);
					// GetGroupProperty already falls back to the default group, so this lookup
					// always finds an entry.
					lvi.Group = _Groups[group].Key;
				}
				else
					return; // Missed it... not a property that we are interested in!
			}
			else
				return;

			foreach (var t in trace)
				System.Diagnostics.Trace.WriteLine(t, LVB_TRACE_CATEGORY);

			System.Diagnostics.Trace.WriteLine("Bound list changed (" + e.ListChangedType.ToString() + ") State AFTER we handle this change:", LVB_TRACE_CATEGORY);
			System.Diagnostics.Trace.WriteLine("IDX\tItem\tListItem", LVB_TRACE_CATEGORY);
			for (int i = 0; i < Math.Max(_Items.Count, _ListView.Items.Count); i++)
			{
				string a = i >= _Items.Count ? "null" : GetDisplayProperty(_Items[i]);
				string b = i >= _ListView.Items.Count ? "null" : _ListView.Items[i].Text;
				System.Diagnostics.Trace.WriteLine(string.Format("{0}\t{1}\t{2}", i, a, b), LVB_TRACE_CATEGORY);
			}

			_ListView.AutoResizeColumn(0, ColumnHeaderAutoResizeStyle.ColumnContent);
		}

		/// <summary>
		/// Pushes the view's check state into the bound item. With no checked member, items always
		/// read as checked and the write does nothing.
		/// </summary>
		void _ListView_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			if (_HushYou)
				return;

			TItemType item = (TItemType)e.Item.Tag;
			bool value = GetCheckedProperty(item);
			if (e.Item.Checked != value)
				SetCheckedProperty(item, e.Item.Checked);
		}

		[SuppressMessage("Microsoft.Security", "CA2106:SecureAsserts", Justification = "We are modifying only items bound in this binding.")]
		[SuppressMessage("Microsoft.Performance", "CA1811", Justification = "See previous justification.")]
		void AddItemToGroupAtIndex(ListViewItem lvi, ListViewGroup group, int indexInGroup)
		{
			group.ListView.BeginUpdate();
			try
			{
				ListViewItem[] items = null;
				if (group.Items.Count <= 0)
				{
					items = new ListViewItem[1];
					items[0] = lvi;
				}
				else
				{
					items = new ListViewItem[group.Items.Count + 1];
					group.Items.CopyTo(items, 0);
					Array.Copy(items, indexInGroup, items, indexInGroup + 1, group.Items.Count - indexInGroup);
					items[indexInGroup] = lvi;
					for (int i = 0; i < items.Length; i++) // We must do this even for items that are not going to be moved (FULL ListView Rebuild Required)
						items[i].Group = null;
				}

				// The new item goes into the ListView at its bound item's list index, so that view
				// indexes keep matching list indexes.
				if (!group.ListView.Items.Contains(lvi))
				{
					var item = (TItemType)lvi.Tag;
					var indexInList = _Items.IndexOf(item);
					group.ListView.Items.Insert(indexInList, lvi);
				}
				for (int i = 0; i < items.Length; i++)
					group.Items.Add(items[i]);
			}
			finally
			{
				group.ListView.EndUpdate();
			}
		}

		ListViewItem AddListViewItem(TItemType item)
		{
			return AddListViewItem(item, -1);
		}

		/// <summary>
		/// An index of -1 appends during initial population. Any other index is the item's position
		/// in the bound list, and the group is then set through AddItemToGroupAtIndex.
		/// </summary>
		ListViewItem AddListViewItem(TItemType item, int index)
		{
			var lvi = new ListViewItem();
			lvi.Checked = GetCheckedProperty(item);
			lvi.Name = GetKeyProperty(item);
			lvi.Text = GetDisplayProperty(item);
			lvi.Tag = item;

			var group = GetGroupProperty(item);
			if (index == -1)
			{
				if (_Groups.ContainsKey(group))
					lvi.Group = _Groups[group].Key;
				else
				{
					group = default(TGroupType);
					lvi.Group = _Groups[group].Key;
				}
			}

			// If we need to modify _Items, we don't want events saying we added something when it's there...
			bool oldHushYou = _HushYou;
			try
			{
				_HushYou = true;
				if (index == -1)
					_ListView.Items.Add(lvi);
				else
				{
					int indexInGroup = index;
					// Turns a list index into a position within the group. Example: if the group's
					// first item is at view index 4 and the new item is at list index 6, it goes
					// in at 2. An empty group ignores the index.
					if (_Groups[group].Key.Items.Count > 0)
						indexInGroup = Math.Max(0, Math.Min(index - _Groups[group].Key.Items[0].Index, _Groups[group].Key.Items.Count));
					AddItemToGroupAtIndex(lvi, _Groups[group].Key, indexInGroup);
				}
			}
			catch (Exception e)
			{
				throw new Exception("Exception while adding a new ListViewItem.", e);
			}
			finally
			{
				// Restored only when it was off on entry, so a caller that had hushed stays
				// hushed.
				if (!oldHushYou)
					_HushYou = false;
			}

			return lvi;
		}

		/// <summary>
		/// The two lookups give separate errors: one for no public instance property of that name,
		/// and one for a wrong property type. Only readability is checked.
		/// </summary>
		PropertyInfo EnsureValidMember(Type type, string propertyName, Type propertyType)
		{
			var matching = type.GetMember(propertyName, MemberTypes.Property, BindingFlags.Instance | BindingFlags.Public);
			if ((matching == null) || (matching.Length == 0))
				throw new Exception("A public instance property named '" + propertyName + "' was not found on Type '" + type.Name + "'");

			var pinfo = type.GetProperty(propertyName, propertyType);
			if (pinfo == null)
				throw new Exception("The '" + propertyName + "' property is not of type '" + propertyType.Name + "'");

			if (!pinfo.CanRead)
				throw new Exception("Can not read '" + propertyName + "' property of type '" + propertyType.Name + "'");

			return pinfo;
		}

		bool GetCheckedProperty(TItemType item)
		{
			// With no checked member, every item is shown checked.
			if (_CheckedProperty == null)
				return true;
			else
				return (bool)_CheckedProperty.GetValue(item, null);
		}

		string GetDisplayProperty(TItemType item)
		{
			return (string)_DisplayProperty.GetValue(item, null);
		}

		TGroupType GetGroupProperty(TItemType item)
		{
			TGroupType groupType = (TGroupType)_GroupBindingProperty.GetValue(item, null);
			if (groupType == null || !_Groups.ContainsKey(groupType))
				groupType = _DefaultGroup;
			return groupType;
		}

		string GetKeyProperty(TItemType item)
		{
			return (string)_KeyProperty.GetValue(item, null);
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "The lifetime of the ListView is managed outside this function, the instance of ListView in this function is merely a reference.")]
		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", Justification = "Private methods subject to previous validation.")]
		[SuppressMessage("Microsoft.Security", "CA2106:SecureAsserts", Justification = "We are only modifying items in this binding.")]
		void MoveItemInGroup(ListViewItem movedLvi, int fromIndex, int toIndex)
		{
			// Runs after the bound list has moved but before the view has. The item now at toIndex
			// must share the moved item's group, because both indexes are taken within that group.
			var toItem = _ListView.Items[toIndex];

			var toGroup = movedLvi.Group;

			int fromIndexInGroup = toGroup.Items.IndexOf(movedLvi);
			int toIndexInGroup = toGroup.Items.IndexOf(toItem);

			toGroup.ListView.BeginUpdate();
			try
			{
				var movedToGroup = new List<ListViewItem>(from ListViewItem x in toGroup.Items select x);

				movedToGroup.RemoveAt(fromIndexInGroup);
				movedToGroup.Insert(toIndexInGroup, movedLvi);

				foreach (ListViewItem lvi in movedToGroup) // We must do this even for items that are not going to be moved (FULL ListView Rebuild Required)
					lvi.Group = null;

				/*	Remove the involved pair from the list.	*/
				_ListView.Items.Remove(movedLvi);
				_ListView.Items.Remove(toItem);

				/*	Find out the order of _Items, and insert them correctly into the ListView. */
				var toItemFromList = (TItemType)toItem.Tag;
				var toIndexInList = _Items.IndexOf(toItemFromList);
				// The lower index is inserted first so the second index stays valid. Example: a
				// move from 2 to 5 removes M and T, inserts T at 4, then M at 5, giving
				// [0,1,3,4,T,M,6] as in the list.
				if (toIndex < toIndexInList)
				{
					_ListView.Items.Insert(toIndex, movedLvi);
					_ListView.Items.Insert(toIndexInList, toItem);
				}
				else
				{
					_ListView.Items.Insert(toIndexInList, toItem);
					_ListView.Items.Insert(toIndex, movedLvi);
				}

				foreach (ListViewItem lvi in movedToGroup)
					toGroup.Items.Add(lvi);
			}
			finally
			{
				toGroup.ListView.EndUpdate();
			}
		}

		[SuppressMessage("Microsoft.Security", "CA2106:SecureAsserts", Justification = "We are only modifying items in this binding.")]
		void PopulateGroups(IDictionary<TGroupType, string> groupsLookup)
		{
			// Groups are added in the lookup's enumeration order, and that order decides where
			// items show and whether PopulateListView must reorder.
			_ListView.Groups.Clear();
			_Groups = new Dictionary<TGroupType, KeyValuePair<ListViewGroup, string>>();
			foreach (TGroupType tgt in groupsLookup.Keys)
			{
				var group = new ListViewGroup(groupsLookup[tgt]);
				_Groups.Add(tgt, new KeyValuePair<ListViewGroup, string>(group, groupsLookup[tgt]));
				_ListView.Groups.Add(group);
			}
		}

		[SuppressMessage("Microsoft.Security", "CA2106:SecureAsserts", Justification = "We are only modifying items in this binding.")]
		void PopulateListView()
		{
			foreach (var item in _Items) // Beginning the update before this foreach is damn near pointless! The AddListViewItem function immediately modifies the _ListView.
				AddListViewItem(item);

			// If the Groups are not sorted properly, Items may show in wrong spot, we need to find out if this is the case...
			int i = 0;
			bool isGroupOutOfOrder = false;
			foreach (ListViewGroup lvg in _ListView.Groups)
			{
				foreach (ListViewItem lvi in lvg.Items)
					if (lvi.Index != i++)
					{
						isGroupOutOfOrder = true;
						break;
					}
				if (isGroupOutOfOrder)
					break;
			}

			if (isGroupOutOfOrder)
			{
				if (_ReorderedAlready)
					throw new Exception("Evidently failed to reorder the list successfully the first time.");

				bool oldHushYou = _HushYou;
				// Reordering requires the bound list to be a MovableBindingList. Each pass fixes
				// position i, so the later moves never disturb the earlier ones.
				var itemsAsBM = (MovableBindingList<TItemType>)_Items;
				try
				{
					_HushYou = true;

					i = 0;
					foreach (ListViewGroup lvg in _ListView.Groups)
						foreach (ListViewItem lvi in lvg.Items)
						{
							var item = (TItemType)lvi.Tag;
							var oldIndex = _Items.IndexOf(item);
							if (i != oldIndex)
								itemsAsBM.Move(oldIndex, i);
							i++;
						}

				}
				finally
				{
					if (!oldHushYou)
						_HushYou = false;
				}
				_ReorderedAlready = true;
				_ListView.Items.Clear();
				PopulateListView(); // Now that we fixed the order of the items in the bound collection, REPOPULATE the listview.
			}
			else
			{
				// Only the final, correctly ordered pass reaches here. The check handler is
				// therefore attached once, and no check is written back during population.
				_ListView.ItemChecked += _ListView_ItemChecked;
				_ListView.AutoResizeColumn(0, ColumnHeaderAutoResizeStyle.ColumnContent);
			}
		}

		void SetCheckedProperty(TItemType item, bool value)
		{
			if (_CheckedProperty != null)
				_CheckedProperty.SetValue(item, value, null);
		}

		#region IDisposable and Disposed/Disposing

		[NonSerialized]
		bool _Disposed = false;

		[NonSerialized]
		bool _IsDisposing = false;

		[NonSerialized]
		object _DisposeLock;


		[field: NonSerialized]
		public event EventHandler Disposed;

		[field: NonSerialized()]
		public event EventHandler Disposing;

		/// <summary>
		/// Disposes of the resources (other than memory) used by this binder.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		void IDisposable.Dispose()
		{
			Dispose();
		}

		/// <summary>
		/// Disposes of the resources (other than memory) used by this binder.
		/// </summary>
		/// <param name="disposing">
		/// <see langword="true" /> to release both managed and unmanaged resources; <see langword="false" /> to release only unmanaged resources.
		/// </param>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// A second call returns at once.
				if (object.Equals(_Disposed, true))
					return;

				// The lock object is created lazily and atomically, so concurrent callers share
				// one instance.
				Interlocked.CompareExchange(ref _DisposeLock, new object(), null);
				lock (_DisposeLock)
				{
					_IsDisposing = true;

					// Raised before anything is cleared, so Disposing handlers still see a working
					// binder.
					OnDisposing(); // Raise Disposing event.

					_KeyProperty = null;
					_CheckedProperty = null;
					_DisplayProperty = null;
					_GroupBindingProperty = null;

					if (_Items != null)
						try { _Items.ListChanged -= _Items_ListChanged; }
						catch { /* Who cares if it fails */ }
					_Items = null;

					if (_Groups != null)
						try { _Groups.Clear(); }
						catch { /* Who cares if it fails */ }
					_Groups = null;

					// ListView.Clear removes all items and columns from the control.
					if (_ListView != null)
						try { _ListView.Clear(); }
						catch { /* Who cares if it fails */ }
					_ListView = null;
					_Disposed = true;
					_IsDisposing = false;

					OnDisposed(); // Raise Disposed event.
				}
			}
		}

		/// <summary>
		/// INTERNAL USE ONLY! Raises the <see cref="Disposed" /> event.
		/// <p>Do not call this method directly as it may violate the dispose contract.</p><p>If overriding this method, be sure to dispose of your own unmanaged resources and call the base class method.</p>
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1716", Justification = "This is the suggested name for this method. Should only be called from Dispose() so it's OK.")]
		protected virtual void OnDisposed()
		{
			EventHandler comp = Disposed;
			if (comp != null)
				comp(this, EventArgs.Empty);
		}

		/// <summary>
		/// INTERNAL USE ONLY! Raises the <see cref="Disposing" /> event.
		/// <p>Do not call this method directly as it may violate the dispose contract.</p>
		/// </summary>
		protected virtual void OnDisposing()
		{
			EventHandler comp = Disposing;
			if (comp != null)
				comp(this, EventArgs.Empty);
		}

		/// <summary>
		/// Gets a value indicating if this object has been disposed.
		/// </summary>
		[Browsable(false)]
		public bool IsDisposed
		{
			get { return _Disposed; }
		}

		/// <summary>
		/// Gets a value indicating if this object is in the process of releasing unmanaged resources.
		/// </summary>
		[Browsable(false)]
		public bool IsDisposing
		{
			get { return _IsDisposing; }
		}

		#endregion
	}
}
