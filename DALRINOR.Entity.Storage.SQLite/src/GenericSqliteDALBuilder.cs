/*
 * Keeps one process-wide list of CrudMechanic objects that AddMechanic fills and Mechanics exposes
 * for enumeration.
 */
#region Using Directives

using System.Collections.Generic;
using DALRINOR.Common.DB.PCL;

#endregion //Using Directives

namespace DALRINOR.Entity.Storage.SQLite
{
    /// <summary>
    /// GenericSqliteDALBuilder
    /// </summary>
    public static class GenericSqliteDALBuilder
    {
        private static readonly List<CrudMechanic> _Mechanics = new List<CrudMechanic>();

        /// <summary>
        /// Appends in call order; List&lt;T&gt;.Add accepts duplicates and null, so neither is
        /// filtered.
        /// </summary>
        public static void AddMechanic(CrudMechanic cm)
        {
            _Mechanics.Add(cm);
        }

        #region Properties

        public static IEnumerable<CrudMechanic> Mechanics => _Mechanics;

        #endregion //Properties
    }
}
