/*
 * Code-behind for a XAML resource dictionary; its constructor loads the markup through
 * InitializeComponent.
 */
namespace Calvotro.ModuleConfigurator.Plugins.IC400.IC400CellInputEditor {
    public partial class IC400CellInputEditorView : System.Windows.ResourceDictionary {
        public IC400CellInputEditorView() {
            InitializeComponent();
        }
    }
}
