namespace Bravilio.Mvvm.Domain
{
    /// <summary>
    /// The contexts the main window can be switched back to.
    /// </summary>
    public enum MainWindowCurrentContext
    {
        MainWindowImageUploadSpecialUpdate
    }

    /// <summary>
    /// A view model that switches the main window's context.
    /// </summary>
    public interface IViewModelNotifier
    {
        void SwitchContextBack(MainWindowCurrentContext context, object parameter);
    }
}
