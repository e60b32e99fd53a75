namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// Untyped base of the deferred set queries (DBSetQueryableEntities&lt;T&gt;).
    /// </summary>
    public abstract class DBSetQueryable
    {
    }
}
