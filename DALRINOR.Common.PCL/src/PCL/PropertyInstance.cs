/*
 * Wraps one property definition with a mutable value and raises PropertyChanged named "Value" on
 * every assignment, including one that stores an equal value.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DALRINOR.Common.PCL
{
    public class PropertyInstance : INotifyPropertyChanged
    {
        private object _Value;

        public PropertyInstance(PropertyMetaData pmd)
        {
            PropertyDefinition = pmd;
        }

        public PropertyMetaData PropertyDefinition { get; private set; }

        public object Value
        {
            get { return _Value; }
            set
            {
                _Value = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so the Value setter raises
        /// "Value".
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
