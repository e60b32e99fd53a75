using System.Data.Common;

using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using DALRINOR.Common.PCL;
using System;
using DALRINOR.Common.DB.PCL.CustomFields;

namespace DALRINOR.Common.DB.PCL
{
    /// <summary>
    /// Normal
    /// </summary>
    public interface IDatabaseEntity : IDisplayModel, IDisposable
        , IEntityModel
    {
        /// <summary>
        /// Without a transaction, the save is left to the DB set, which opens its own.
        /// </summary>
        void Save();

        void Save(DbTransaction transaction);

        event EventHandler Saved;

        void Delete();

        /// <summary>
        /// Rolls back the edits that have not been saved.
        /// </summary>
        void Undo();


        #region DB

        /// <summary>
        /// DB set used for Save and Delete; it must be set, directly or through
        /// InitializeStorageContext, before either is called.
        /// </summary>
        IDBSet DBSet {
            get;
            set;
        }

        bool IsDirty { get; }

        IStorageContext StorageContext {
            get;
        }
        /// <summary>
        /// Store the storage context and dbset instances
        /// </summary>
        /// <param name="storageContext">Storage context</param>
        /// <param name="dbSet">DB set</param>
        void InitializeStorageContext(IStorageContext storageContext, IDBSet dbSet);

        /// <summary>
        /// Store the dbset instance
        /// </summary>
        /// <param name="dbSet">DB set</param>
        void InitializeStorageContext(IDBSet dbSet);

        /// <summary>
        /// Store the storageContext instance
        /// </summary>
        /// <param name="storageContext">Storage context</param>
        void InitializeStorageContext(IStorageContext storageContext);

        /// <summary>
        /// Resolves the DB set from the storage context by table.
        /// </summary>
        void InitializeStorageContext(IStorageContext storageContext, TableAttribute tableAttribute);

        /// <summary>
        /// Whether features not shown in the edit window are displayed.
        /// </summary>
        bool ShowNonEditWindowFeatures { get; set; }
        #endregion
    }
}
