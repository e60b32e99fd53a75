/*
 * Makes a DBSetInternal whose delete, update and create conductors throw NotImplementedException
 * when accessed, so any write operation that reaches for them fails, while retrieval keeps the
 * inherited behaviour.
 */
using System;
using DALRINOR.Common.DB.PCL;

namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// Readonly DBSet.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ReadonlyDBSet<T> : DBSetInternal<T> where T : IEntityModel, new()
    {
        /// <summary>
        /// Readonly dbset. Cannot delete.
        /// </summary>
        protected override DBSetDelete<T> DeleteConductor
            => throw new NotImplementedException("Cannot make changes to data models on a " + typeof(ReadonlyDBSet<>).Name);

        /// <summary>
        /// Readonly dbset. Cannot update.
        /// </summary>
        protected override DBSetUpdate<T> UpdateConductor
            => throw new NotImplementedException("Cannot make changes to data models on a " + typeof(ReadonlyDBSet<>).Name);

        /// <summary>
        /// Readonly dbset. Cannot create.
        /// </summary>
        protected override DBSetCreate<T> CreateConductor
            => throw new NotImplementedException("Cannot make changes to data models on a " + typeof(ReadonlyDBSet<>).Name);

        /// <summary>
        /// Passes the language service through to the base set along with the connection provider.
        /// </summary>
        public ReadonlyDBSet(IDBConnectionProvider connectionProvider, ISQLLanguageService languageService) : base(connectionProvider, languageService)
        {
        }

        /// <summary>
        /// Builds the set from the connection provider alone; marked obsolete, like the matching
        /// constructors on the other DBSets.
        /// </summary>
        [Obsolete("")]
        public ReadonlyDBSet(IDBConnectionProvider connectionProvider) : base(connectionProvider)
        {
        }
    }
}
