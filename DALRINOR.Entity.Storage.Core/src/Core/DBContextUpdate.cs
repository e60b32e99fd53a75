/*
 * Pairs a DBContextUpdateAttribute with the initializer it was found on and, through the second
 * constructor, the property that carries it. All three stay read-only after construction.
 */
using System.Reflection;

namespace DALRINOR.Entity.Storage.Core
{
    public class DBContextUpdate
    {
        public DBContextUpdateAttribute UpdateAttribute { get; }

        public IEntityDBInitializer Initer { get; }

        public PropertyInfo PropInfo { get; }

        /// <summary>
        /// This overload leaves PropInfo null.
        /// </summary>
        public DBContextUpdate(DBContextUpdateAttribute updateAttribute, IEntityDBInitializer initer)
        {
            UpdateAttribute = updateAttribute;
            Initer = initer;
        }

        public DBContextUpdate(DBContextUpdateAttribute updateAttribute, IEntityDBInitializer initer, PropertyInfo propInfo)
        {
            UpdateAttribute = updateAttribute;
            Initer = initer;
            PropInfo = propInfo;
        }
    }
}
