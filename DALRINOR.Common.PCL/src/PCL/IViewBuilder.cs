namespace DALRINOR.Common.PCL
{
    /// <summary>
    /// A builder of custom property views, kept by attribute type; the typed
    /// IViewBuilder&lt;TGrid, TProperty&gt; adds CreateView for one UI toolkit.
    /// </summary>
    public interface IViewBuilder
    {
    }
}
