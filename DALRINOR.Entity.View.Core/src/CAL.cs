namespace DALRINOR.Entity.View.Core
{
    /// <summary>
    /// A process-wide holder. Common is null until the host assigns it, and every reader shares
    /// that one instance.
    /// </summary>
    public static class CAL
    {
        /// <summary>
        /// THIS ONLY SUPPOSED TO BE WRITTEN ONCE ON APPLICATION START.
        /// </summary>
        public static ICommonCAL Common { get; set; }
    }
}
