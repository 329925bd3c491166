/*
 * Exported as an IPlugin, the view model turns a four-byte parameter value into dotted text and
 * supplies the view. UpdateValue ignores its string argument and reads Parameter.CurrentValue
 * instead: null clears the address, a four-byte array formats it, and any other value keeps the
 * previous text. It then raises a change notice for IpAddress, which falls back to a localized
 * resource string when unset and is also what ReportValue returns.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;

using Calvotro.ModuleConfigurator.Interfaces.Plugins;
using Calvotro.ModuleConfigurator.Plugins.IC400.IC400CellIpEditor.Properties;

using Res = Calvotro.ModuleConfigurator.Plugins.IC400.IC400CellIpEditor.Properties.Resources;

namespace Calvotro.ModuleConfigurator.Plugins.IC400.IC400CellIpEditor
{
    [Export(typeof(IPlugin))]
    public class IC400CellIPEditorViewModel : CellValueEditorBase
    {
        internal string _ipAddress;
        public override string Name => "IC400CellIPEditor";

        [Localizable(true)]
        public string IpAddress => _ipAddress ?? Res.Empty;

        public override string ReportValue => IpAddress;

        public override void UpdateValue(string stringValue)
        {
            var currentValue = Parameter.CurrentValue;
            if (currentValue == null)
            {
                _ipAddress = null;
            }
            else if (currentValue is byte[] parameterValueArray && parameterValueArray.Length == 4)
            {
                _ipAddress = $"{parameterValueArray[0]:D3}.{parameterValueArray[1]:D3}.{parameterValueArray[2]:D3}.{parameterValueArray[3]:D3}";
            }

            RaisePropertyChanged(nameof(IpAddress));
        }
        
        protected override ResourceDictionary GetResourceDictionary() => new IC400CellIPEditorView();
    }
}
