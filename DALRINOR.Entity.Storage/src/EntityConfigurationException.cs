using System;

namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// Thrown when an entity type or its relationships are declared in a way the entity
    /// initializer cannot map.
    /// </summary>
    public class EntityConfigurationException : Exception
    {
        public EntityConfigurationException(string message) : base(message)
        {
        }

        public EntityConfigurationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
