using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System;
using System.Reflection;
using System.Linq;
using System.Diagnostics;

namespace DALRINOR.Common.Extensions {
	
	/// <summary>
	/// This class contains miscellaneous extension methods that don't fit anywhere else.
	/// </summary>
	public static class MiscExtensions {

		

		#region List Extensions
		

		/// <summary>
		/// This extension method allows for adding a collection of items to a <see cref="BindingList{T}"/> as an atomic operation.
		/// In other words the <see cref="ListChanged"/> event is not fired until all the items have been added to prevent constant
		/// repaints when binding to a GUI.
		/// </summary>
		/// <typeparam name="T">The value type of the <see cref="BindingList{T}"/>.</typeparam>
		/// <param name="list">The <see cref="BindingList{T}"/> to add the items too.</param>
		/// <param name="items">The items to add to the list.</param>
		public static void AddRange<T>(this BindingList<T> list, IEnumerable<T> items)
		{
            // A null items throws here, before the list's event flag is touched, so the list is
            // left exactly as it was.
            if (items == null) throw new ArgumentNullException("items", "Parameter 'items' can not be null.");
			//Store the 'RaiseListChangedEvents' property so it can be restored after the method completes.
			bool previousRaiseListChangedEvents = list.RaiseListChangedEvents;
			
			// The finally block restores event raising even if enumerating items or adding one
			// throws, so the list never stays silenced.
			try
			{
				//Disable raising the 'ListChanged' event until all items are added.
				list.RaiseListChangedEvents = false;
				foreach (T item in items)
				{
					list.Add(item);
				}
			}
			finally
			{
				//If the 'RaiseListChangedEvents' was originally enabled, raise the 'ListChanged' event and re-enable it.
				if (previousRaiseListChangedEvents)
				{
					// Events must be re-enabled before ResetBindings, because the reset is only
					// raised while RaiseListChangedEvents is true. One Reset notification replaces
					// the per-item ItemAdded events, and it is also sent after a failure part way
					// through. If events were already off, they stay off and nothing is raised.
					list.RaiseListChangedEvents = true;
					list.ResetBindings();
				}
			}
		}

        /// <summary>
        /// This extension for <see cref="ICollection{T}"/> will add the specified <see cref="IEnumerable{T}"/> of items.
        /// </summary>
        /// <typeparam name="T">The type of collection items.</typeparam>
        /// <param name="list">The generic collection.</param>
        /// <param name="items">The enumerable of items to add.</param>
        public static void AddRange<T>(this ICollection<T> list, IEnumerable<T> items)
        {
            if (items == null) throw new ArgumentNullException("items", "Parameter 'items' can not be null.");
            // Items are added one at a time. If enumeration throws part way, the items added so
            // far stay in the collection.
            foreach (T item in items)
            {
                list.Add(item);
            }
        }
		#endregion	//List Extensions

		#region ListView Extensions

		/// <summary>
		/// This converts a <see cref="ListView"/> item collection into an enumerable.
		/// </summary>
		/// <param name="itemCollection">The lisview collection.</param>
		/// <returns>An enumerable of the items.</returns>
		public static IEnumerable<ListViewItem> AsEnumerable(this ListView.ListViewItemCollection itemCollection)
		{
			// This is deferred: the collection is only read when the result is enumerated, not
			// when this method is called.
			foreach (ListViewItem item in itemCollection)
			{
				yield return item;
			}
		}

		#endregion	//ListView Extensions

		#region Reflection Extensions

		/// <summary>
		/// This extension method can be called from any <see cref="ICustomAttributeProvider"/> object
		/// to get the attribute specified.
		/// </summary>
		/// <typeparam name="TATTRIBUTE_TYPE">The type of attribute being requested.</typeparam>
		/// <param name="obj">The object being extended.</param>
		/// <returns>The attribute of type TATTRIBUTE_TYPE, or NULL if attribute not found.</returns>
		public static TATTRIBUTE_TYPE GetAttribute<TATTRIBUTE_TYPE>(this ICustomAttributeProvider obj) where TATTRIBUTE_TYPE : Attribute
		{
			if (obj == null)
			{
				return null;
			}
			// Passing true also searches inherited attributes. When several match, which one comes
			// first depends on the order reflection returns them.
			var attributes = obj.GetCustomAttributes(typeof(TATTRIBUTE_TYPE), true);
			if (attributes == null || attributes.Length == 0)
			{
				return null;
			}
			return (TATTRIBUTE_TYPE)attributes[0];
		}

		/// <summary>
		/// This extension method can be called from any <see cref="ICustomAttributeProvider"/> object
		/// to get all the attributes of the type specified.
		/// </summary>
		/// <typeparam name="TATTRIBUTE_TYPE">The type of attribute being requested.</typeparam>
		/// <param name="obj">The object being extended.</param>
		/// <returns>The enumeration of attribute of type TATTRIBUTE_TYPE.</returns>
		public static IEnumerable<TATTRIBUTE_TYPE> GetAttributes<TATTRIBUTE_TYPE>(this ICustomAttributeProvider obj) where TATTRIBUTE_TYPE : Attribute
		{
			if (obj == null)
			{
				// An empty array is returned instead of null, so callers can enumerate the result
				// without a null check.
				return new TATTRIBUTE_TYPE[] { };
			}
			var attributes = obj.GetCustomAttributes(typeof(TATTRIBUTE_TYPE), true);
			if (attributes == null || attributes.Length == 0)
			{
				return new TATTRIBUTE_TYPE[] { };
			}
			return attributes.Cast<TATTRIBUTE_TYPE>();
		}

		#endregion	//Reflection Extensions

		#region TreeView Extensions

		/// <summary>
		/// This converts a <see cref="TreeNodeCollection"/> into an enumerable.
		/// </summary>
		/// <param name="treeNodes">The treeview collection.</param>
		/// <returns>An enumerable of the nodes.</returns>
		public static IEnumerable<TreeNode> AsEnumerable(this TreeNodeCollection treeNodes)
		{
			foreach (TreeNode node in treeNodes)
			{
				yield return node;
			}
		}

		#endregion	//TreeView Extensions

		#region ImageExtensions

		/// <summary>
		/// This extension method converts an <see cref="Image"/> object to a byte array.
		/// </summary>
		/// <param name="image">The image to convert.</param>
		/// <returns>A byte array indicating the image data.</returns>
		public static byte[] ConvertToByteArray(this Image image)
		{
			var converter = new ImageConverter();
			return (byte[])converter.ConvertTo(image, typeof(byte[]));
		}

		/// <summary>
		/// This extension converts a byte array to an Image object type.
		/// </summary>
		/// <param name="byteArray">The array to convert.</param>
		/// <returns>An <see cref="Image"/> object with the data.</returns>
		public static Image ConvertToImage(this byte[] byteArray)
		{
			var converter = new ImageConverter();
			// The cast to Bitmap throws if the bytes decode to an image that is not a bitmap, such
			// as a metafile.
			return (Bitmap)converter.ConvertFrom(byteArray);
		}

		#endregion	//ImageExtensions

		#region Misc Extensions

		/// <summary>
		/// This cache has no locking. Concurrent first calls may each compute the value, but they
		/// arrive at the same result.
		/// </summary>
		private static bool _InDebugMode;
		private static bool _CheckedDebugMode;

		/// <summary>
		/// This method returns true if the entry assembly (or, failing that, the executing assembly) was built in DEBUG mode.
		/// The result is cached after the first check.
		/// </summary>
		/// <returns>True if JIT tracking is enabled for the assembly.</returns>
		public static bool InDebugMode()
		{
			if (_CheckedDebugMode)
			{
				return _InDebugMode;
			}
			var entryAssembly = Assembly.GetEntryAssembly();
			// GetEntryAssembly returns null when the process was started by unmanaged code, so
			// this falls back to this library's own assembly.
			if (entryAssembly == null)
			{
				entryAssembly = Assembly.GetExecutingAssembly();
			}
			var customAttributes = entryAssembly.GetCustomAttributes(false);
			// With no DebuggableAttribute the result stays false. Release builds can still carry
			// the attribute with JIT tracking off.
			foreach (var attribute in from object customAttribute in customAttributes let attribute2 = customAttribute as DebuggableAttribute where attribute2 != null select attribute2)
			{
				_InDebugMode = attribute.IsJITTrackingEnabled;
			}
			_CheckedDebugMode = true;
			return _InDebugMode;
		}

		#endregion	//Misc Extensions
	}
}
