/*
 * Exposes a DataTable's rows as a lazy IEnumerable<DataRow> for LINQ; no row is read until
 * enumeration starts.
 */
using System.Collections.Generic;
using System.Data;

namespace DALRINOR.Common.Extensions.PCL
{
    public static partial class MiscExtensions
    {
        public static IEnumerable<DataRow> GetRows(this DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                yield return row;
            }
        }
    }
}
