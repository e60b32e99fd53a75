/*
 * Names the kinds of query clause, with Select as zero and therefore the default.
 */
namespace DALRINOR.Entity.Storage
{
    public enum QueryTerm
    {
        Select,
        Where,
        InsertValues,
        Delete,
        Set,
        QueryReplace
    }
}
