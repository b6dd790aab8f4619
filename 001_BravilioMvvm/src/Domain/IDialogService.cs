using System.Windows;

namespace Bravilio.Mvvm.Domain
{
    /// <summary>
    /// The dialogs a view model can open; None opens the window that belongs to the view model.
    /// </summary>
    public enum DialogID
    {
        None
    }

    /// <summary>
    /// The buttons of an error dialog.
    /// </summary>
    public enum ButtonType
    {
        Ok
    }

    /// <summary>
    /// Shows messages to the user on behalf of a view model.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// The window the messages belong to.
        /// </summary>
        Window Owner { get; set; }

        void Show(string message);

        void AssignDLGService(IDLGService dlgService);
    }

    /// <summary>
    /// Shows message boxes, file dialogs and the dialog windows of view models.
    /// </summary>
    public interface IDLGService
    {
        MessageBoxResult Show(string message, string caption, MessageBoxButton button, MessageBoxImage image);

        MessageBoxResult Show(string message, MessageBoxButton button);

        /// <summary>
        /// Shows the window that belongs to the view model, with the view model as its data context.
        /// </summary>
        bool? ShowDialog(object viewModel, DialogID dialogID);

        /// <summary>
        /// Returns the chosen file, or an empty string when the user cancels.
        /// </summary>
        string ShowOpenFileDialog(string filter, string title);
    }
}
