/*
 * Code-behind that loads the ImageUpload control's XAML; its OnApplyTemplate override only calls
 * the base implementation.
 */
using Bravilio.Mvvm.ViewModel;
using System.Windows.Controls;

namespace CortexTools3.View;

/// <summary>
/// Interaction logic for ImageUpload.xaml
/// </summary>
public partial class ImageUpload : UserControl
{
    public ImageUpload()
    {
        InitializeComponent();
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
    }
}
