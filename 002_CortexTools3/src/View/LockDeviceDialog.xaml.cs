using System.Windows;
using Bravilio.Mvvm.ViewModel;

namespace CortexTools3.View
{
    /// <summary>
    /// The PIN dialog of LockDeviceDialogViewModel: OK sends the lock command for the PIN typed.
    /// </summary>
    public partial class LockDeviceDialog : Window
    {
        public LockDeviceDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The hidden PIN is not bindable, so each change is handed to the view model.
        /// </summary>
        private void PinBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is LockDeviceDialogViewModel viewModel)
            {
                viewModel.LockText = PinBox.Password;
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }

    /// <summary>
    /// The PIN dialog of UnlockDeviceDialogViewModel: OK sends the unlock command for the PIN typed.
    /// </summary>
    public class UnlockDeviceDialog : LockDeviceDialog
    {
        public UnlockDeviceDialog()
        {
            Title = "Unlock reader";
        }
    }
}
