using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Calvotro.ModuleConfigurator.Plugins.DT400CellLogicRuleEditor
{
   /// <summary>
   /// Interaction logic for DT400CellLogicRuleEditorView.xaml
   /// </summary>
   public partial class DT400CellLogicRuleEditorView : ResourceDictionary
   {
      public DT400CellLogicRuleEditorView()
      {
         InitializeComponent();
      }

      /// <summary>
      /// A focus change writes the formula back even when the binding has not sent a final value.
      /// </summary>
      private void UIElement_OnPreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
      {
         // Forces the value update when lose focus.
         var viewModel = (Dt400CellLogicRuleEditorViewModel)((Control)sender).Tag;
         viewModel.UpdateParameterValue();
      }

      private void SelectText(object sender, RoutedEventArgs e)
      {
         var textBox = sender as TextBox;
         if (textBox == null)
         {
            return;
         }

         // A null value shows placeholder text, which is cleared so typing does not append to it.
         if (((Dt400CellLogicRuleEditorViewModel) textBox.Tag).ValueIsNull)
         {
            // Delete default text automatically.
            textBox.Clear();
         }
         else
         {
            // If not default entry select all text.
            textBox.SelectAll();
         }
      }

      private void SelectivelyIgnoreMouseButton(object sender,
         MouseButtonEventArgs e)
      {
         var textBox = sender as TextBox;
         if (textBox == null)
         {
            return;
         }

         // Sets the focus on the first click so GotKeyboardFocus runs SelectText, rather than the
         // click placing a caret.
         if (!textBox.IsKeyboardFocusWithin)
         {
            // If the text box is not yet focused, give it the focus.
            textBox.Focus();
         }
      }
   }
}
