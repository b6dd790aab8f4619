/*
 * Code-behind for a plain dialog window that loads its XAML, closes itself when its close button
 * is clicked, and declares the BarcodeSource values.
 */
using System.Windows;

namespace CortexTools3.View;

/// <summary>
/// Interaction logic for BarcodeDialog.xaml
/// </summary>
public partial class BarcodeDialog : Window
{
    public BarcodeDialog()
    {
        InitializeComponent();
    }

    public enum BarcodeSource
    {
        DLBarcode,
        ConfigurationStngs,
        DataParsing,
        A271BaseStationQuickConnectCode
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        this.Close();
    }
}
