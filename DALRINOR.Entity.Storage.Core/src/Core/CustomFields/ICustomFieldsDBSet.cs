/*
 * Declares a data set for custom fields that also acts as an IDBSet and IDAL. It is tied to a host
 * set, and it turns data rows into custom-field instances.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using DALRINOR.Common.DB.PCL;

namespace DALRINOR.Entity.Storage.Core.CustomFields
{
    public interface ICustomFieldsDBSet : IDBSet, IDAL
    {
        IEnumerable<ICustomColumn> CustomColumns { get; set; }
        bool DisableInitialize { get; set; }
        IDBSetInternal HostDBSet { get; set; }

        ICustomFieldTableInstance Default();

        bool DataRowContainsCustomFields(DataRow dr);

        ICustomFieldTableInstance ToEntity(DataRow dr, bool enforceColumnPropertyPresence);
        /// <summary>
        /// The transaction defaults to null, and the overload below reinitializes from a given
        /// column set instead.
        /// </summary>
        void ReInitialize(DbTransaction transaction = null);

        void ReInitialize(IEnumerable<ICustomColumn> customColumns);
    }
}
