using System.ComponentModel;

namespace DALRINOR.Common.DB.PCL
{
    /// <summary>
    /// Displays a neat value
    /// </summary>
    public interface IDisplayModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Display value
        /// </summary>
        string DisplayValue { get; }
    }
}
