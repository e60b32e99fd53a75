using System;
using DALRINOR.Common.DB.PCL;

namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// Specialized DBSet that will return entities from a lookup cache if the lookup cache is assigned.
    /// Saving to this DBSet will automatically save the changes to the underlying database and the lookup cache simultaneously.
    /// </summary>
    /// <typeparam name="TEntity"></typeparam>
    public class LookupDBSet<TEntity> : DBSet<TEntity>, ILookupDBSet where TEntity : LookupValue, IDatabaseEntity, new()
    {
        /// <summary>
        /// Create a new DBSet.
        /// </summary>
        /// <param name="connectionProvider"></param>
        [Obsolete("")]
        public LookupDBSet(IDBConnectionProvider connectionProvider) : base(connectionProvider)
        {
        }

        /// <summary>
        /// Create a DBSet with a specific DBInitializer.
        /// </summary>
        /// <param name="connectionProvider"></param>
        /// <param name="entityInitializer"></param>
        [Obsolete("")]
        public LookupDBSet(IDBConnectionProvider connectionProvider, EntityDBInitializer entityInitializer) : base(connectionProvider, entityInitializer)
        {
        }

        /// <summary>
        /// Preferred constructor: the language service is passed explicitly.
        /// </summary>
        public LookupDBSet(IDBConnectionProvider connectionProvider, ISQLLanguageService languageService) : base(connectionProvider, languageService)
        {
        }

        public LookupDBSet(IDBConnectionProvider connectionProvider, ISQLLanguageService languageService, EntityDBInitializer entityInitializer) : base(connectionProvider, languageService,
            entityInitializer)
        {
        }


        /// <summary>
        /// Optional Lookup cache of this particular DBSets data. Contains all the SQL logic to keep the data up-to-date with the database in the background.
        /// </summary>
        public virtual Lookup<TEntity> Lookup { get; set; }

        /// <summary>
        /// Explicit interface implementation; setting through the interface throws
        /// InvalidCastException unless the value is a Lookup&lt;TEntity&gt;.
        /// </summary>
        IEnhancedLookup ILookupDBSet.Lookup
        {
            get => (IEnhancedLookup)Lookup;
            set => Lookup = (Lookup<TEntity>)value;
        }

        /// <summary>
        /// Gets data from Lookup if present, otherwise gets data from DBSet base.
        /// </summary>
        /// <param name="id">The ID of the entity.</param>
        /// <param name="populateCollections"></param>
        /// <param name="transaction"></param>
        /// <param name="recursionShield"></param>
        /// <returns></returns>
        public override TEntity Retrieve(int id, bool populateCollections = true, System.Data.Common.DbTransaction transaction = null, IRelationshipRecursionShield recursionShield = null)
        {
            // With a lookup assigned the database is not queried, so populateCollections,
            // transaction and recursionShield are ignored.
            if (Lookup != null) return Lookup.GetByID(id);
            // Always asks for collections to be populated, whatever the caller passed.
            return base.Retrieve(id, populateCollections: true, transaction, recursionShield);
        }
    }
}
