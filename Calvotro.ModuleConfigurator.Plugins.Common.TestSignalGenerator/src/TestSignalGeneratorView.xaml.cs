/*
 * Code-behind for the generator's view. It stores the given view model in ViewModel before
 * InitializeComponent, so the property is already set while the XAML content loads.
 */
using System.Windows.Controls;

namespace Calvotro.ModuleConfigurator.Plugins.Common.TestSignalGenerator
{
    ///<summary>
    /// Interaction logic for TestSignalGeneratorView.xaml
    ///</summary>
    public partial class TestSignalGeneratorView : UserControl
    {
        public TestSignalGeneratorView(TestSignalGeneratorViewModel viewModel)
        {
            ViewModel = viewModel;
            InitializeComponent();
        }

        public TestSignalGeneratorViewModel ViewModel
        {
            get;
            set;
        }
    }
}
