namespace DALRINOR.Common.DB.PCL
{
    /// <summary>
    /// Language service, identifies the SQL implementation in use
    /// </summary>
    public interface ILanguageService
    {
        /// <summary>
        /// Selects which SQL dialect the generated statements follow.
        /// </summary>
        SqlImplementation Language { get; }
    }
}
