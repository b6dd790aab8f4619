/*
 * Confirmation dialog for clearing history, where the clear button closes it with a true result
 * and cancel just closes it.
 */
using System.Windows;
using System.Windows.Controls;

namespace CortexTools3.View
{
    /// <summary>
    /// Interaction logic for ClearHistoryDialog.xaml
    /// </summary>
    public partial class ClearHistoryDialog : Window
    {
        public ClearHistoryDialog()
        {
            InitializeComponent();
        }

        private void clearButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// DialogResult stays unset here, so the caller does not get true back from ShowDialog.
        /// </summary>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
