using System.Linq;

namespace DALRINOR.Common.DB.PCL
{
    /// <summary>
    /// Interface for form metatdata, that includes relational metatdata, these are lookup-like
    /// containers that identify enumerated values from a database.  Construct with provider,
    /// to delete methods that aren't cool
    /// </summary>
    public interface ILookup<T> where T : ILookupValue, new()
    {
        /// <summary>
        /// Database that the lookup values are read from.
        /// </summary>
        IDBConnectionProvider ConnectionProvider { get; }
        /// <summary>
        /// True if a value with this id is present.
        /// </summary>
        bool ContainsID(int id);
        /// <summary>
        /// Return a new lookup metadata object based on extant FMIDB table for its elements.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        T GetByID(int id);

        /// <summary>
        /// Name of the table behind this lookup.
        /// </summary>
        string GetLookupTableName();

        /// <summary>
        /// SQL that selects all the values of this lookup.
        /// </summary>
        string SelectSql { get; }
    }
}
