/*
 * Typed entity DAL that adds table initialization and a check for whether the table is
 * initialized.
 */
using System.Data.Common;

using DALRINOR.Common.DB.PCL;

namespace DALRINOR.Entity.Storage.Core
{
    public interface ITableDAL<T> : IEntityDAL<T>
    {
        void InitializeTable();

        bool IsTableInitialized();

    }
}
