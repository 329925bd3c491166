/*
 * Code-behind for the indicator view. It takes the view model before InitializeComponent and turns
 * a click on a segment rectangle into a state change on that segment's item.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace Calvotro.ModuleConfigurator.Plugins.Bi24.BI24IndicatorConfigurator
{
	/// <summary>
	/// Interaction logic for Bi24IndicatorConfiguratorView.xaml
	/// </summary>
	public partial class Bi24IndicatorConfiguratorView : UserControl
	{
		public Bi24IndicatorConfiguratorView(Bi24IndicatorConfiguratorViewModel viewModel)
		{
			ViewModel = viewModel;

			InitializeComponent();
		}

		public Bi24IndicatorConfiguratorViewModel ViewModel { get; }

        void UIElement_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            var rectangle = ((Rectangle) sender);
            // The segment number is the last character of the rectangle's name, so each name must
            // end in a single digit; a name ending in 3 gives segment 3.
            int indicNumber = int.Parse(rectangle.Name[rectangle.Name.Length - 1].ToString());

            // The rectangle's Tag must hold the segment's DictValueWithState item, or this cast
            // throws.
            var dictValue = ((DictValueWithState<System.Windows.Media.Brush>)rectangle.Tag);

            // A click toggles between lit and unlit, and a segment with no value becomes lit. The
            // state is set before Value because assigning Value can fire the item's callback,
            // which reads the states to rebuild the byte.
            switch ( dictValue.IndicatorState )
            {
                case IndicatorState.Checked:
                    dictValue.IndicatorState = IndicatorState.Unchecked;
                    dictValue.Value = IndicatorParts.GetBrushIndicByNum(indicNumber, IndicatorState.Unchecked);
                    break;
                case IndicatorState.Unchecked:
                    dictValue.IndicatorState = IndicatorState.Checked;
                    dictValue.Value = IndicatorParts.GetBrushIndicByNum(indicNumber, IndicatorState.Checked);
                    break;
                case IndicatorState.IsNull:
                    dictValue.IndicatorState = IndicatorState.Checked;
                    dictValue.Value = IndicatorParts.GetBrushIndicByNum(indicNumber, IndicatorState.Checked);
                    break;
            }
        }
    }
}
