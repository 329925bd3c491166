/*
 * Checks dotted IPv4 text and prepares the editor's text box when it gets focus. The validation
 * rule splits the text on dots, requires exactly four parts and tests each part in turn, returning
 * the localized message for the first failure. The view is a resource dictionary whose focus
 * handler takes the view model from the text box Tag, empties the box when no address is stored
 * and otherwise selects all its text.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Calvotro.ModuleConfigurator.Plugins.IC400.IC400CellIpEditor
{
	public class IPv4ValidationRule : ValidationRule
	{
		[Localizable(true)]
		public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
		{
			var ipAddress = value as string;
			if (string.IsNullOrEmpty(ipAddress))
			{
				return new ValidationResult(false, Properties.Resources.EmptyIpAddress);
			}

			var ipAddressParts = ipAddress.Split('.');
			if (ipAddressParts.Length != 4)
			{
				return new ValidationResult(false, Properties.Resources.FourOctets);
			}

			foreach (var part in ipAddressParts)
			{
				if (!int.TryParse(part, System.Globalization.NumberStyles.Integer, cultureInfo.NumberFormat, out var ipAddressPart))
				{
					return new ValidationResult(false, Properties.Resources.NumbersInOctet);
				}

				if (ipAddressPart < 0 || ipAddressPart > 255)
				{
					return new ValidationResult(false, Properties.Resources.RangeInOctet);
				}
			}

			return new ValidationResult(true, null);
		}
	}

    /// <summary>
    /// Interaction logic for IC400CellIPEditorView.xaml
    /// </summary>
    public partial class IC400CellIPEditorView : ResourceDictionary
    {
	    public IC400CellIPEditorView()
	    {
		    InitializeComponent();
	    }

	    private void SelectText(object sender, KeyboardFocusChangedEventArgs e)
		{
			if (sender is TextBox textBox)
			{
				var dataContext = (IC400CellIPEditorViewModel)textBox.Tag;
				if (dataContext._ipAddress == null)
				{
					textBox.Clear();
				}
				else
				{
					textBox.SelectAll();
				}
			}
		}
    }
}
