using System.Windows;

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
    }
}
