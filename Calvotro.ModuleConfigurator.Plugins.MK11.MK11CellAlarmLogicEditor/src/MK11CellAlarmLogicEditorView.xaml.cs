/*
 * Code-behind for the editor's XAML; the view model returns a new instance of it as the plugin's
 * resource dictionary.
 */
using System.Windows;
using System.Windows.Controls;

namespace Calvotro.ModuleConfigurator.Plugins.MK11.MK11CellAlarmLogicEditor
{
    /// <summary>
    /// Логика взаимодействия для MK11CellAlarmLogicEditorView.xaml
    /// </summary>
    public partial class MK11CellAlarmLogicEditorView
    {
        public MK11CellAlarmLogicEditorView()
        {
            InitializeComponent();
        }
    }
}
