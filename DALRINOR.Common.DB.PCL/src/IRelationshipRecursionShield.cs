namespace DALRINOR.Common.DB.PCL
{
    /// <summary>
    /// Shield recursion from uncontrolled overflow.
    /// </summary>
    public interface IRelationshipRecursionShield
    {
        /// <summary>
        /// Registers a resolver as under way in the current load.
        /// </summary>
        void AddRelationship(IRelationshipResolver resolver);

        /// <summary>
        /// True if the resolver is already under way, in which case it must not be expanded again.
        /// </summary>
        bool WillCauseRecursiveAction(IRelationshipResolver resolver);
    }
}
