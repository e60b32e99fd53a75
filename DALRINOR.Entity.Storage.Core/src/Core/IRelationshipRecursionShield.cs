/*
 * Tracks relationship resolvers and reports whether visiting one would recurse.
 */
namespace DALRINOR.Entity.Storage.Core
{
    public interface IRelationshipRecursionShield
    {
        void AddRelationship(IRelationshipResolver resolver);
        bool WillCauseRecursiveAction(IRelationshipResolver resolver);
    }
}
