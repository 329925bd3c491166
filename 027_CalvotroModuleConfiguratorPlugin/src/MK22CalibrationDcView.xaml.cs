namespace Calvotro.ModuleConfigurator.Plugins.MK22.MK22CalibrationDC
{
  using System.Windows.Controls;

  /// <summary>
  /// Логика взаимодействия для MK22CalibrationDcView.xaml
  /// </summary>
  public partial class MK22CalibrationDcView
  {
    public MK22CalibrationDcView(Mk22CalibrationDcViewModel view_model)
    {
      // Set before InitializeComponent because the XAML binds DataContext to this property, and
      // the property raises no change notification.
      ViewModel = view_model;
      InitializeComponent();
    }

    public Mk22CalibrationDcViewModel ViewModel { get; }
  }
}
