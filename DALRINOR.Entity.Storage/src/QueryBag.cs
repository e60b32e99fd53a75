/*
 * Carries the SQL text for create, create-or-update, retrieve, retrieve-by-ID, update, delete and
 * identity-insert operations. It is marked obsolete in favor of asking the language service for
 * queries where they are used.
 */
using DALRINOR.Common.DB.PCL;
using System;

namespace DALRINOR.Entity.Storage
{
    [Obsolete("Use the ISQLLanguageService interface to get queries locally rather than a bag passed around.")]

    public class QueryBag
    {
        public QueryBag(string create, string createOrUpdate, string retrieve, string update, string delete, string retrieveByID, string createIdentityInsert, string createWithID)
        {
            Create = create;
            CreateOrUpdate = createOrUpdate;
            Retrieve = retrieve;
            Update = update;
            Delete = delete;
            RetrieveByID = retrieveByID;
            CreateIdentityInsert = createIdentityInsert;
        }

        /// <summary>
        /// Each property is get-only, so its value is fixed once the constructor runs.
        /// </summary>
        public string Create { get; }

        public string CreateOrUpdate { get; }

        public string Retrieve { get; }

        public string RetrieveByID { get; }

        public string Update { get; }

        public string Delete { get; }

        public string CreateIdentityInsert { get; }
    }
}
