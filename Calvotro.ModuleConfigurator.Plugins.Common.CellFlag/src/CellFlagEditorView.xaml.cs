/*
 * Code-behind that loads the XAML resource dictionary holding the flag editor's templates.
 */
using System.Windows;

namespace Calvotro.ModuleConfigurator.Plugins.Common.CellFlag
{
    public partial class CellFlagEditorView : ResourceDictionary
    {
        public CellFlagEditorView()
        {
            InitializeComponent();
        }
    }
}
