/*
 * Keeps the bound FileBrowserTabViewModel's selection in step with the list view.
 */
using Bravilio.Mvvm.Domain;
using Bravilio.Mvvm.ViewModel;
using System.Linq;
using System.Windows.Controls;


namespace CortexTools3.View;

/// <summary>
/// Interaction logic for FileBrowser.xaml
/// </summary>
public partial class FileBrowser : UserControl
{
    public FileBrowser()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Each change replaces ListOfSelectedItems with a new list of every selected item cast to
    /// UploadFileListItem. Other data contexts are ignored.
    /// </summary>
    private void UploadFileList_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (DataContext is FileBrowserTabViewModel)
        {
            (this.DataContext as FileBrowserTabViewModel).ListOfSelectedItems = UploadFileList.SelectedItems.Cast<UploadFileListItem>().ToList();           
        }        
    }
}
