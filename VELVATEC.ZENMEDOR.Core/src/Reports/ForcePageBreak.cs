namespace VELVATEC.ZENMEDOR.Core.Reports
{
    /// <summary>
    /// Where a report section forces a page break.
    /// </summary>
    public enum ForcePageBreak
    {
        None = 0,
        Before = 1,
        After = 2,
        BeforeAndAfter = 3
    }
}
