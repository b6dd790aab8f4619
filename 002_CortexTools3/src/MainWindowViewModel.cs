namespace CortexTools3
{
    using System.ComponentModel;
    using Bravilio.Mvvm.Domain;
    using CortexTools3.View;

    /// <summary>
    /// The main window's view model when no reader view model is given: the shell as the content,
    /// with the model state, the dialog service and a background worker for its operations.
    /// </summary>
    public class MainWindowViewModel
    {
        public MainWindowViewModel(ModelStateToken modelState, WpfDialogService dialogService, Shell shell, BackgroundWorker worker)
        {
            ModelState = modelState;
            DialogService = dialogService;
            CurrentViewModel = shell;
            Worker = worker;
        }

        public ModelStateToken ModelState { get; }

        public WpfDialogService DialogService { get; }

        public object CurrentViewModel { get; }

        public BackgroundWorker Worker { get; }
    }
}
