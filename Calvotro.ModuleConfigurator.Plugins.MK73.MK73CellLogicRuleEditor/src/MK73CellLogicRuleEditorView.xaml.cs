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

        /// <summary>
        /// A placeholder shown for a missing value is cleared, so typing does not append to it;
        /// a rule is selected whole.
        /// </summary>
        private void SelectText(object sender, RoutedEventArgs e)
        {
            var textBox = (TextBox)sender;
            if (((MK73CellLogicRuleEditorViewModel)textBox.Tag).ValueIsNull)
            {
                textBox.Clear();
            }
            else
            {
                textBox.SelectAll();
            }
        }

        /// <summary>
        /// The first click only focuses the text box, so SelectText runs instead of placing a caret.
        /// </summary>
        private void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            var textBox = (TextBox)sender;
            if (!textBox.IsKeyboardFocusWithin)
            {
                textBox.Focus();
            }
        }
    }
}
