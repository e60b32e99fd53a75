using System.Data;
using System.Data.Common;
using System.Collections.Generic;

namespace DALRINOR.Common.DB.PCL.CustomFields
{
	/// <summary>
	/// A DB set for handling custom fields for a host table that will be custom tableinstance types that are
	/// customized via the IDBSetSettings.BaseObjectType property (that all custom fields tableinstances share).
	/// </summary>
	public interface ICustomFieldsDBSet : IDBSet, IDAL
	{
		/// <summary>
		/// The custom field settings (retrieved from the host dbset of given type and id)
		/// </summary>
		IEnumerable<ICustomColumn> CustomColumns { get; set; }
		/// <summary>
		/// Disables readding the custom columns to the DBSfileIds when a custom tableinstance is read in (reverts to CustomColumns property)
		/// </summary>
		bool DisableInitialize { get; set; }
		/// <summary>
		/// The host set whose settings supply the custom column definitions shared by every custom
		/// field table instance.
		/// </summary>
		IDBSetInternal HostDBSet { get; set; }

		/// <summary>
		/// Return a default insertion row of database values
		/// </summary>
		/// <remarks>These are default database values and should not represent the ComplexNumbericalInts paradigm</remarks>
		ICustomFieldTableInstance Default();

		/// <summary>
		/// Returns true if the datarow contains both id and custom id fields
		/// </summary>
		bool DataRowContainsCustomFields(DataRow dr);

		/// <summary>
		/// This first creates a tableinstance that contains its own data (not attached to dbconn)
		/// and then says: I don't know about any of these custom fields but this is their value.
		/// It reads each column (from the database) and then adds the correct custom column definition
		/// establishes the values and then calls extract values
		/// So primitive types don't have database backing
		/// </summary>
		/// <param name="enforceColumnPropertyPresence">If true, after setting the original values, it will test the tableinstance to ensure no ExpandoObject custom properties override the original values</param>
		ICustomFieldTableInstance ToEntity(DataRow dr, bool enforceColumnPropertyPresence);

		/// <summary>
		/// Reloads the column definitions from the host set, optionally inside the caller's
		/// transaction; the overload below uses the given columns instead.
		/// </summary>
		void ReInitialize(DbTransaction transaction = null);
		void ReInitialize(IEnumerable<ICustomColumn> customColumns);
	}
	
}
