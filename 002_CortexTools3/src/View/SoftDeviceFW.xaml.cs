using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace CortexTools3.View
{
    /// <summary>
    /// Interaction logic for SoftDeviceFW.xaml
    /// </summary>
    public partial class SoftDeviceFW : Window
    {
        private string FileSelected = string.Empty;

        public SoftDeviceFW()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handles the process to obtain and store the file string passed
        /// from the user entry.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DownloadFileName_TextChanged(object sender, RoutedEventArgs e)
        {
            // Updated on every keystroke so the field always mirrors the box contents when the
            // dialog closes.
            FileSelected = DlgTextBox.Text;
        }

        /// <summary>
        /// Returns a dialog result of 'true' and closes the operation.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DownloadFile_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult only works for a window shown with ShowDialog; it also closes
            // that window.
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Builds a list of file types holding the selected file.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DownloadOpen_Click(object sender, RoutedEventArgs e)
        {
            // create a list of fileTypes
            List<string> fileTypes = new List<string>();
            // The list holds at most the typed file name, which is empty until the user types.
            fileTypes.Add(FileSelected);

        }
       
    }
}
