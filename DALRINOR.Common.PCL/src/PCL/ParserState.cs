/*
 * Parser states are no data source, ready, parsing and finished, and NoDataSource is the enum's
 * default value.
 */
namespace DALRINOR.Common.PCL
{
    public enum ParserState
    {
        NoDataSource,
        Ready,
        Parsing,
        Finished
    }
}
