/*
 * Declares a persistable entity. It can save with or without a transaction, delete and undo,
 * reports whether it is dirty and raises Saved. It is bound to storage through a DB set and a
 * storage context, which the InitializeStorageContext overloads accept in different combinations.
 */
using DALRINOR.Entity.Core;
using System;
using System.ComponentModel;
using System.Data.Common;

namespace DALRINOR.Entity.Storage.Core
{
    public interface IDatabaseEntity : IEntityModel, INotifyPropertyChanged, IDisposable, IDisplayModel
    {
        void Save();
        void Save(DbTransaction transaction);
        event EventHandler Saved;

        void Delete();

        void Undo();

        IDBSet DBSet { get; set; }

        bool IsDirty { get; }

        IStorageContext StorageContext { get; }

        bool ShowNonEditWindowFeatures { get; set; }

        void InitializeStorageContext(IStorageContext storageContext, IDBSet dbSet);

        void InitializeStorageContext(IDBSet dbSet);

        void InitializeStorageContext(IStorageContext storageContext);

        void InitializeStorageContext(IStorageContext storageContext, TableAttribute tableAttribute);
    }
}
