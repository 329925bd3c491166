namespace Calvotro.ModuleConfigurator.Plugins.MK22.MK22CellAlarmLogicEditor
{
    using System.Windows.Controls;

    /// <summary>
    /// Логика взаимодействия для Mk22CellAlarmLogicEditorView.xaml
    /// </summary>
    public partial class Mk22CellAlarmLogicEditorView : UserControl
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="viewModel">Ссылка на вьюмодель</param>
        public Mk22CellAlarmLogicEditorView(Mk22CellAlarmLogicEditorViewModel viewModel)
        {
            // The reference is assigned before InitializeComponent so that it is already set while
            // the XAML loads.
            ViewModel = viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// Возвращает ссылку на текущую вьюмодель
        /// </summary>
        public Mk22CellAlarmLogicEditorViewModel ViewModel { get; }
    }
}
