using System;
using System.Linq;
using System.Windows;
using Microsoft.Win32;

namespace Bravilio.Mvvm.Domain
{
    /// <summary>
    /// Shows message boxes and file dialogs with WPF, owned by the owner window when there is one.
    /// </summary>
    public class WpfDialogService : IDialogService
    {
        private readonly string header;
        private readonly string message;

        public WpfDialogService()
        {
            Title = ResourceLibrary.Brand.Properties.Resources.WindowTitle;
        }

        public WpfDialogService(Window owner, string title) : this()
        {
            Owner = owner;
            if (!string.IsNullOrEmpty(title))
            {
                Title = title;
            }
        }

        /// <summary>
        /// An error dialog: Show() shows the header above the message under the title.
        /// </summary>
        public WpfDialogService(string title, string header, string message, ButtonType button)
        {
            Title = title;
            this.header = header;
            this.message = message;
        }

        public Window Owner { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Takes the dialog service of the view models; the message boxes shown here need none.
        /// </summary>
        public void AssignDLGService(IDLGService dlgService)
        {
        }

        /// <summary>
        /// Shows the error dialog given to the constructor.
        /// </summary>
        public void Show()
        {
            Show(header + Environment.NewLine + Environment.NewLine + message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public void Show(string message)
        {
            Show(message, Title, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Shows the message over the given window.
        /// </summary>
        public void Show(string message, Window owner)
        {
            Owner = owner ?? Owner;
            Show(message, Title, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public MessageBoxResult Show(string message, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            return Show(message, caption, button, image, MessageBoxResult.None);
        }

        public MessageBoxResult Show(string message, string caption, MessageBoxButton button, MessageBoxImage image, MessageBoxResult defaultResult)
        {
            return Owner == null
                ? MessageBox.Show(message, caption, button, image, defaultResult)
                : MessageBox.Show(Owner, message, caption, button, image, defaultResult);
        }

        /// <summary>
        /// Asks whether a reader in keyboard mode is to be switched to HID mode; Yes switches it.
        /// </summary>
        public MessageBoxResult SwitchToHIDMsgBox(string deviceCode, string modelName)
        {
            return Show($"The reader {modelName} ({deviceCode}) is in keyboard mode. Switch it to HID mode?",
                Title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes);
        }

        /// <summary>
        /// Returns the chosen file, or an empty string when the user cancels.
        /// </summary>
        public string ShowSaveFileDialog(string filter, string title, bool overwritePrompt)
        {
            var dialog = new SaveFileDialog { Filter = filter, Title = title, OverwritePrompt = overwritePrompt };
            return dialog.ShowDialog(Owner) == true ? dialog.FileName : string.Empty;
        }

        /// <summary>
        /// Returns the chosen file, or an empty string when the user cancels.
        /// </summary>
        public string ShowOpenFileDialog(string filter, string title)
        {
            var dialog = new OpenFileDialog { Filter = filter, Title = title };
            return dialog.ShowDialog(Owner) == true ? dialog.FileName : string.Empty;
        }
    }

    /// <summary>
    /// Shows dialogs over the owner window, and the window that belongs to a view model.
    /// </summary>
    public class WpfDLGService : IDLGService
    {
        private readonly Window owner;
        private readonly WpfDialogService dialogs;

        public WpfDLGService(Window owner)
        {
            this.owner = owner;
            dialogs = new WpfDialogService(owner, string.Empty);
        }

        public MessageBoxResult Show(string message, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            return dialogs.Show(message, caption, button, image);
        }

        public MessageBoxResult Show(string message, MessageBoxButton button)
        {
            return dialogs.Show(message, dialogs.Title, button, MessageBoxImage.None);
        }

        /// <summary>
        /// The window of a view model is the Window class named as the view model without its
        /// "ViewModel" ending (LockDeviceDialogViewModel opens LockDeviceDialog).
        /// </summary>
        public bool? ShowDialog(object viewModel, DialogID dialogID)
        {
            string windowName = viewModel.GetType().Name.Replace("ViewModel", string.Empty);
            Type windowType = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(assembly => assembly.GetTypes())
                .FirstOrDefault(type => type.Name == windowName && typeof(Window).IsAssignableFrom(type));
            if (windowType == null)
            {
                throw new InvalidOperationException($"No window {windowName} for {viewModel.GetType().Name}");
            }

            var window = (Window)Activator.CreateInstance(windowType);
            window.DataContext = viewModel;
            window.Owner = owner;
            return window.ShowDialog();
        }

        public string ShowOpenFileDialog(string filter, string title)
        {
            return dialogs.ShowOpenFileDialog(filter, title);
        }
    }
}
