using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Calvotro.ModuleConfigurator.Plugins.MK22.MK22CellLogicRuleEditor
{
    public partial class MK22CellLogicRuleEditorView : ResourceDictionary
    {
        public MK22CellLogicRuleEditorView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Leaving the text box writes the rule to the parameter.
        /// </summary>
        private void UIElement_OnPreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            ((MK22CellLogicRuleEditorViewModel)((Control)sender).Tag).UpdateParameterValue();
        }
    }
}
