using System.ComponentModel;

namespace Bravilio.Mvvm.Domain
{
  /// <summary>
  /// Base class for definition of bindable objects
  /// </summary>
  public class NotifyPropertyChanged : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Does nothing when no handler is subscribed. The name must match the property.
    /// </summary>
    protected void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
