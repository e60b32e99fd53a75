using System;
using System.Linq;
using System.Diagnostics;

namespace DALRINOR.Common.DB.PCL.CustomFields
{
	/// <summary>
	/// Event that fires when the user has edited the value of a custom field of a foreign entity type
	/// </summary>
	[DebuggerDisplay("Name={Name}, DBSet={DBSet.EntityInitializer.TableKey}, Lookup={Lookup.LookupName}")]
	public class CustomFieldForeignEntityEditEventArgs : EventArgs
	{
		/// <summary>
		/// Gets the lookup associated with this edit event
		/// </summary>
		public IEnhancedLookup Lookup { get; }
		/// <summary>
		/// Gets the name of the custom field of a foreign type that has been edited
		/// </summary>
		public string Name { get; }

		/// <summary>
		/// Create an instance of the event args.
		/// </summary>
		/// <param name="lookup">the lookup</param>
		/// <param name="name">the name of the custom field of a foreign entity type edited</param>
		/// <param name="dbSet">the dbset associated with the foreign type</param>
		public CustomFieldForeignEntityEditEventArgs(IEnhancedLookup lookup, string name, IDBSet dbSet)
		{
			// Arguments are stored without checks. The DebuggerDisplay reaches through
			// DBSet.EntityInitializer and Lookup, so null arguments show up only in the debugger
			// view.
			this.Lookup = lookup;
			Name = name;
			DBSet = dbSet;
		}

		/// <summary>
		/// Gets the DBSet
		/// </summary>
		public IDBSet DBSet { get; }
	}
}
