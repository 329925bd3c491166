/*
 * Code-behind for the editor's XAML resource dictionary; its constructor only loads the XAML
 * through InitializeComponent.
 */
using System.Windows;

namespace Calvotro.ModuleConfigurator.Plugins.IC400.IC400CellAlarmLogicEditor
{
    /// <summary>
    /// Interaction logic for IC400CellAlarmLogicEditorView.xaml
    /// </summary>
    public partial class IC400CellAlarmLogicEditorView : ResourceDictionary
    {
        public IC400CellAlarmLogicEditorView() { InitializeComponent(); }
    }
}
