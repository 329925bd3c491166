using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Calvotro.ModuleConfigurator.Plugins.MK73.MK73CellLogicRuleEditor
{
    public partial class MK73CellLogicRuleEditorView : ResourceDictionary
    {
        public MK73CellLogicRuleEditorView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Leaving the text box writes the rule to the parameter.
        /// </summary>
        private void UIElement_OnPreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            ((MK73CellLogicRuleEditorViewModel)((Control)sender).Tag).UpdateParameterValue();
        }
    }
}
