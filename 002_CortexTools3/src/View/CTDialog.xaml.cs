/*
 * Modal dialog whose OK and Yes buttons close it with a true result, while Cancel and No close it
 * with false, which the caller reads back from ShowDialog.
 */
using System.Windows;
namespace CortexTools3.View;


/// <summary>
/// Interaction logic for CTDialog.xaml
/// </summary>
public partial class CTDialog : Window
{
    public CTDialog()
    {
        InitializeComponent();
    }


    private void OK_Click(object sender, RoutedEventArgs e)
    {
        this.DialogResult = true;
        this.Close();
    }

    /// <summary>
    /// Setting DialogResult is only allowed when the window was opened with ShowDialog.
    /// </summary>
    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
        this.DialogResult = false;
        this.Close();
    }

    private void Yes_Click(object sender, RoutedEventArgs e)
    {
        this.DialogResult = true;
        this.Close();
    }

    private void No_Click(object sender, RoutedEventArgs e)
    {
        this.DialogResult = false;
        this.Close();
    }
}
