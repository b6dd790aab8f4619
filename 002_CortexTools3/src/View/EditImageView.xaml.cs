/*
 * Lets the user hand an image file to the view models, either by dropping it on a border or by
 * browsing. A dropped file is stored in the bound ImageViewModel, opened in an external viewer and
 * then passed to the static ImageUploadingViewModel. Drag-over and drag-leave change the border's
 * background as feedback.
 */
using Bravilio.Mvvm.ViewModel;
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DragEventArgs = System.Windows.DragEventArgs;

namespace CortexTools3.View;

/// <summary>
/// Interaction logic for EditImageView.xaml
/// </summary>
public partial class EditImageView : UserControl
{
    public EditImageView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Only the first dropped path is used. The steps run in this order: store the path, reset the
    /// background, launch the viewer, block the UI thread for 500 ms, publish the path, then paint
    /// the border white.
    /// </summary>
    private void GridDrag_Drop(object sender, DragEventArgs e)
    {
        if (e.Data.GetDataPresent(DataFormats.FileDrop))
        {
            string[] FileList = (string[])e.Data.GetData(DataFormats.FileDrop);
            if (FileList.Length == 0) return;
            (DataContext as ImageViewModel).UploadedTemporalImageFileNameText = FileList[0];                
            string s = FileList[0];
            UpdateBG(sender, (Brush)FindResource("ControlBackground"));
            OpenInFileViewer(s);
            Thread.Sleep(500);
            OpenImageDraggedDropped(sender, FileList[0]);
            UpdateBG(sender, new SolidColorBrush(Color.FromRgb(255, 255, 255)));
        }

    }

    /// <summary>
    /// Runs the view model's browse command with this view as the parameter, and does nothing when
    /// the command is null.
    /// </summary>
    private void OpenFile_Click(object sender, RoutedEventArgs e)
    {
        var cmd = (DataContext as ImageViewModel).OpenFileBrowserCommand;
        if (cmd != null)
        {
            cmd.Execute(this);
        }
    }


    /// <summary>
    /// Paths that do not exist are ignored. Otherwise CodeImageViewer.Exe starts with no shell and
    /// no window, and the quotes keep a path with spaces as one argument. The method does not wait
    /// for the viewer.
    /// </summary>
    private void OpenInFileViewer(string fileToOpen)
    {
        if (File.Exists(fileToOpen))
        {
 
            Uri x = new("File://" + fileToOpen);

            System.Diagnostics.Process p = new()
            {
                StartInfo = new System.Diagnostics.ProcessStartInfo()
                {
                    FileName = "CodeImageViewer.Exe",
                    WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    Arguments = " \"" + fileToOpen + "\""
                }
            };
            p.Start();
        }
    }

    /// <summary>
    /// Accepts only file drops, showing the copy effect and a light grey highlight that drag-leave
    /// or the drop resets.
    /// </summary>
    private void Border_DragOver(object sender, DragEventArgs e)
    {               
        if (e.Data.GetDataPresent(DataFormats.FileDrop))
        {
            e.Effects = DragDropEffects.Copy;
            UpdateBG(sender, (Brush)FindResource("ControlBorderGreyLight"));
        }
        else
        {
            e.Effects = DragDropEffects.None;
        }
    }

    private void OpenImageDraggedDropped(object sender, string fileDraggedToOpen)
    {
        ImageUploadingViewModel.OpenFileNameString = fileDraggedToOpen;
    }

    private void Border_DragLeave(object sender, DragEventArgs e)
    {
        UpdateBG(sender, (Brush)FindResource("ControlBackground"));
    }

    /// <summary>
    /// The sender is expected to be a Border.
    /// </summary>
    private void UpdateBG(object sender, Brush brush)
    {
        (sender as Border).Background = brush;
    }
}
