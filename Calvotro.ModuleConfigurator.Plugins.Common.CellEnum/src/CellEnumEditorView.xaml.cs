/*
 * Code-behind for the enum cell editor's XAML resource dictionary: the constructor loads the
 * markup, and the two focus handlers take no action.
 */
using System.Windows;
using System.Windows.Controls;

namespace Calvotro.ModuleConfigurator.Plugins.Common.CellEnum
{
    public partial class CellEnumEditorView : ResourceDictionary
    {
        public CellEnumEditorView()
        {
            InitializeComponent();
        }

        private void FocusElement_OnGotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void FocusElement_OnLoaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
