using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Calvotro.ModuleConfigurator.Plugins.MK32.MK32CellLogicRuleEditor
{
    public partial class MK32CellLogicRuleEditorView : ResourceDictionary
    {
        public MK32CellLogicRuleEditorView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Leaving the text box writes the rule to the parameter.
        /// </summary>
        private void UIElement_OnPreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            ((MK32CellLogicRuleEditorViewModel)((Control)sender).Tag).UpdateParameterValue();
        }
    }
}
