using System.Windows;
using Bravilio.Mvvm.ViewModel;

namespace Bravilio.Mvvm.VMDomain
{
    /// <summary>
    /// Finds the view models the program has created, for code that is not handed them.
    /// </summary>
    public static class ViewModelDomainLocator
    {
        /// <summary>
        /// The main window's view model.
        /// </summary>
        public static object DefaultViewModel => Application.Current?.MainWindow?.DataContext;

        /// <summary>
        /// The image view the main window's view model created.
        /// </summary>
        public static ImageViewModel ImageViewModel => CodeDeviceViewModel.imageVM;

        /// <summary>
        /// The image upload view the main window's view model created.
        /// </summary>
        public static ImageUploadingViewModel ImageUploadViewModel => CodeDeviceViewModel.ImageUploadingViewModel;

        /// <summary>
        /// The main menu the main window's view model created.
        /// </summary>
        public static MainMenuViewModel MainMenuViewModel => CodeDeviceViewModel.MainMenuViewModel;

        /// <summary>
        /// The file browser the main window's view model created.
        /// </summary>
        public static FileBrowserTabViewModel FileBrowserViewModel => CodeDeviceViewModel.ExplorerViewModel;
    }
}
