using System;
using System.Diagnostics;

namespace DALRINOR.Entity.Storage.Core.CustomFields
{
	/// <summary>
	/// Sent when the user asks to edit a custom field that refers to a foreign entity.
	/// </summary>
	[DebuggerDisplay("Name={Name}, DBSet={DBSet.EntityInitializer.TableKey}, Lookup={Lookup.LookupName}")]
	public class CustomFieldForeignEntityEditEventArgs : EventArgs
	{
		/// <summary>
		/// The lookup that matched the selected column name.
		/// </summary>
		public IEnhancedLookup Lookup { get; }

		/// <summary>
		/// The name of the column and corresponds to the table name that will be managed by the user.
		/// </summary>
		public string Name { get; }

		/// <summary>
		/// Initializes a new instance of the <see cref="CustomFieldForeignEntityEditEventArgs"/> class.
		/// </summary>
		/// <param name="lookup">The lookup.</param>
		/// <param name="name">The name.</param>
		public CustomFieldForeignEntityEditEventArgs(IEnhancedLookup lookup, string name, IDBSet dbSet)
		{
			Lookup = lookup;
			Name = name;
			DBSet = dbSet;
		}

		/// <summary>
		/// The <see cref="IDBSet"/> that was in context when the custom field edit request was made.
		/// </summary>
		public IDBSet DBSet { get; }
	}
}
