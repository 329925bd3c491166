/*
 * Code-behind that receives the view model in its constructor and exposes it to the XAML.
 */
namespace Calvotro.ModuleConfigurator.Plugins.MK22.MK22CalibrationDC
{
  using System.Windows.Controls;

  /// <summary>
  /// Логика взаимодействия для MK22CalibrationDcView.xaml
  /// </summary>
  public partial class MK22CalibrationDcView
  {
    public MK22CalibrationDcView(Mk22CalibrationDcViewModel viewModel)
    {
      // Assigned before InitializeComponent so that bindings read a set ViewModel while the XAML
      // loads.
      ViewModel = viewModel;
      InitializeComponent();
    }

    public Mk22CalibrationDcViewModel ViewModel { get; }
  }
}
