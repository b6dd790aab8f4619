using System.ComponentModel;

namespace Bravilio.Mvvm.ViewModel
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged for the view bindings.
    /// </summary>
    /// <typeparam name="T">The view model deriving from this class.</typeparam>
    public abstract class ViewModelBase<T> : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised when a bound property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the named property.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises PropertyChanged on behalf of another sender, such as a child view model or a
        /// reader whose change this view model passes on.
        /// </summary>
        protected void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Raises PropertyChanged for the named property.
        /// </summary>
        public void RaisePropertyChangedEvent(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }
}
