/*
 * The view model is stored before InitializeComponent runs, so it is already set while the XAML
 * content is being built.
 */
using System.Windows.Controls;

namespace Calvotro.ModuleConfigurator.Plugins.Bi24.BI24Can2Configurator
{
    /// <summary>
    /// Логика взаимодействия для Bi24Can2ConfiguratorView.xaml
    /// </summary>
    public partial class Bi24Can2ConfiguratorView : UserControl
    {
        public Bi24Can2ConfiguratorView (Bi24Can2ConfiguratorViewModel viewModel)
        {
            ViewModel = viewModel;
            InitializeComponent();
        }

        public Bi24Can2ConfiguratorViewModel ViewModel { get; set; }
    }
}
