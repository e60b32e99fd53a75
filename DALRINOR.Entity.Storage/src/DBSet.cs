using System;
using System.Data.Common;
using DALRINOR.Common.DB.PCL;

namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// Set of entities that save, delete and undo themselves: an entity written through the set
    /// is tied to it (and to its context) when it has no set yet.
    /// </summary>
    public class DBSet<TEntity> : DBSetInternal<TEntity> where TEntity : IDatabaseEntity, new()
    {
        [Obsolete("Use LanguageService implementation")]
        public DBSet(IDBConnectionProvider connectionProvider) : base(connectionProvider)
        {
        }

        [Obsolete("Use LanguageService implementation")]
        public DBSet(IDBConnectionProvider connectionProvider, EntityDBInitializer entityInitializer) : base(connectionProvider, entityInitializer)
        {
        }

        public DBSet(IDBConnectionProvider connectionProvider, ISQLLanguageService languageService) : base(connectionProvider, languageService)
        {
        }

        public DBSet(IDBConnectionProvider connectionProvider, ISQLLanguageService languageService, IEntityDBInitializer entityInitializer)
            : base(connectionProvider, languageService, entityInitializer)
        {
        }

        /// <summary>
        /// The context is attached before the base create, so the entity already knows its set and
        /// context while its row is written.
        /// </summary>
        public override int Create(TEntity item, DbTransaction transaction = null)
        {
            AttachStorageContext(item);
            return base.Create(item, transaction);
        }

        public override void Update(TEntity item, DbTransaction transaction = null)
        {
            AttachStorageContext(item);
            base.Update(item, transaction);
        }

        /// <summary>
        /// A null item is passed on to the base unchanged. An entity already tied to a set, this
        /// one or another, is never rebound.
        /// </summary>
        private void AttachStorageContext(TEntity item)
        {
            if (item != null && item.DBSet == null)
            {
                item.InitializeStorageContext(DBContext, this);
            }
        }
    }
}
