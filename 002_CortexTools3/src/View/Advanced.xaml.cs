using System.Windows.Controls;

namespace CortexTools3.View;

/// <summary>
/// Interaction logic for Advanced.xaml
/// </summary>
public partial class Advanced : UserControl
{
    public Advanced()
    {
        InitializeComponent();
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        // Services start only if the DataContext is already an AdvancedViewModel when the template
        // applies; a null or other DataContext skips them.
        if (DataContext is Bravilio.Mvvm.ViewModel.AdvancedViewModel viewModel)
            viewModel.InitializeServices();
    }
}
