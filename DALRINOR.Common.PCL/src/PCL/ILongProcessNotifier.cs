/*
 * Contract for reporting a long operation's status, completion status, integer progress and
 * sub-status, with StatusList read back as a string.
 */
namespace DALRINOR.Common.PCL
{
    public interface ILongProcessNotifier
    {
        void SetStatus(string status);
        void SetStatusComplete(string status);
        void UpdateProgress(int pct);
        void SetSubStatus(string subStatus);
        string StatusList { get; }
    }
}
