namespace DALRINOR.Common.Extensions.PCL
{
    /// <summary>
    /// Sets whether property grid items are added down or across.
    /// </summary>
    public enum PropertyGridAppendRule
    {
        Vertical,
        Horizontal
    }
}
