/*
 * Holds one value alongside the PropertyMetaData it was built for, and raises PropertyChanged with
 * the name "Value" on every assignment, even of an equal value.
 */
namespace DALRINOR.Entity.Core
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    public class PropertyInstance : INotifyPropertyChanged
    {
        #region Public Constructors
        private object _Value;

        public PropertyInstance(PropertyMetaData pmd)
        {
            PropertyDefinition = pmd;
        }
        #endregion Public Constructors

        #region Public-members
        /// <summary>
        /// Set only by the constructor, which stores pmd unchecked, so it can be null.
        /// </summary>
        public PropertyMetaData PropertyDefinition { get; private set; }
        public object Value { get { return _Value; } set { _Value = value; OnPropertyChanged(nameof(Value)); } }
        #endregion Public-members

        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the delegate first keeps an unsubscribe on another thread from nulling it
            // between check and call.
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion INotifyPropertyChanged members
    }
}
