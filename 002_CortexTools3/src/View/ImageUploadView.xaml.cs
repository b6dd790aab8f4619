/*
 * Code-behind for an upload view that mirrors three image-format radio buttons into local flags
 * and forwards each one to the ImageUploadingViewModel held in its DataContext. When the template
 * is applied, it asks that view model to check for image folders. While the DataContext is any
 * other type, nothing is forwarded.
 */
using Bravilio.Mvvm.ViewModel;
using System.Windows.Controls;

namespace CortexTools3.View;

/// <summary>
/// Interaction logic for ImageUploadView.xaml
/// </summary>
public partial class ImageUploadView : UserControl
{
	/// <summary>
	/// Each flag stays false until its handler runs; the read-only properties below expose the
	/// flags.
	/// </summary>
	private bool imageBMPChecked = false;
	private bool imageJPEGChecked = false;
	private bool imagePGMChecked = false;

	public bool ImageBMPSelected { get => imageBMPChecked; }
	public bool ImageJPEGSelected { get => imageJPEGChecked; }
	public bool ImagePGMSelected { get => imagePGMChecked; }

	public ImageUploadView()
	{
		InitializeComponent();
	}

	public override void OnApplyTemplate()
	{
		base.OnApplyTemplate();

		if (DataContext is ImageUploadingViewModel)
			(DataContext as ImageUploadingViewModel).CheckForImageFolders();
	}

	private void ImageBMP_Checked(object sender, System.Windows.RoutedEventArgs e)
	{
		// Without an ImageUploadingViewModel the flag is set to false instead of the button's
		// state.
		imageBMPChecked = (DataContext is ImageUploadingViewModel) ? (sender as RadioButton).IsChecked.Value : false;
		if (DataContext is ImageUploadingViewModel viewModel)
			viewModel.ImageBMPIsChecked = imageBMPChecked;
	}

	private void ImagePGM_Checked(object sender, System.Windows.RoutedEventArgs e)
	{
		imagePGMChecked = (DataContext is ImageUploadingViewModel) ? (sender as RadioButton).IsChecked.Value : false;
		if (DataContext is ImageUploadingViewModel viewModel)
			viewModel.ImagePGMIsChecked = imagePGMChecked;
	}

	private void ImageJpeg_Checked(object sender, System.Windows.RoutedEventArgs e)
	{
		imageJPEGChecked = (DataContext is ImageUploadingViewModel) ? (sender as RadioButton).IsChecked.Value : false;
		if (DataContext is ImageUploadingViewModel viewModel)
			viewModel.ImageJPGIsChecked = imageJPEGChecked;
	}
}
