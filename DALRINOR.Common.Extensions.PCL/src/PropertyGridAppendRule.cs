namespace DALRINOR.Common.Extensions.PCL
{
    /// <summary>
    /// Sets whether property grid items are added down or across.
    /// </summary>
    public enum PropertyGridAppendRule
    {
        Vertical,
        Horizontal,
        // Names callers use: every rule but Horizontally adds the item down the grid.
        Vertically = Vertical,
        Horizontally = Horizontal,
        Default = Vertical,
        Current = Vertical,
        AppendEnd = Vertical
    }
}
