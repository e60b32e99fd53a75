namespace DALRINOR.Common.Extensions.PCL
{
    /// <summary>
    /// Marks a converter between a model value and what an editor shows; each kind (for example
    /// IStringValueConverter) adds its own Convert and ConvertBack.
    /// </summary>
    public interface IValueConverter
    {
    }
}
