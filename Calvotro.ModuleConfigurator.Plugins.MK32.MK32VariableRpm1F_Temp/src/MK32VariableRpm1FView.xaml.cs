/*
 * Code-behind that stores the given view model in ViewModel before InitializeComponent runs, so
 * the property is already set while the view's markup loads.
 */
using System.Windows;

namespace Calvotro.ModuleConfigurator.Plugins.MK32.MK32VariableRpm1F_Temp
{
    /// <summary>
    /// Interaction logic for MK32VariableRpm1FView.xaml
    /// </summary>
    public partial class MK32VariableRpm1FView
    {
        public MK32VariableRpm1FView(MK32VariableRpm1FViewModel viewModel)
        {
            ViewModel = viewModel;
            InitializeComponent();
        }

        public MK32VariableRpm1FViewModel ViewModel { get; private set; }
    }
}
