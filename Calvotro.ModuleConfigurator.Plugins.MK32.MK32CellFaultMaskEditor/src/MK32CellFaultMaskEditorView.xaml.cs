using System.Windows.Markup;

namespace Calvotro.ModuleConfigurator.Plugins.MK32.MK32CellFaultMaskEditor
{
    using System.Windows;

    /// <summary>
    ///     Представление маски типов неисправностей ячейки.
    /// </summary>
    public partial class MK32CellFaultMaskEditorView : ResourceDictionary
    {
        /// <summary>
        ///     Инициализирует новый экземпляр класса <see cref="MK32CellFaultMaskEditorView"/>.
        /// </summary>
        public MK32CellFaultMaskEditorView()
        {
            // Loads the XAML markup that the view model returns as the plugin's resources.
            this.InitializeComponent();
        }
    }
}
