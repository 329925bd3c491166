/*
 * Exports a MEF IPlugin cell editor that maps an integer cell value through Result = K *
 * InputValue + B, and pairs it with its XAML resource dictionary. UpdateValue parses incoming text
 * and recomputes; setting K or B recomputes from the stored input, and both paths announce
 * InputValue and Result by name.
 */
using System.Windows;
using System.ComponentModel.Composition;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;
using Calvotro.ModuleConfigurator.XmlModuleConfigurationsProviderDataTypes;
using Calvotro.ModuleConfigurator.XmlModuleConfigurationsProviderDataTypes.DataTypes;

namespace Calvotro.ModuleConfigurator.Plugins.Common.CellCalc
{
    // Interaction logic for CellCalcEditorView.xaml
    public partial class CellCalcEditorView : ResourceDictionary
    {
        public CellCalcEditorView()
        {
            InitializeComponent();
        }
    }
}

namespace Calvotro.ModuleConfigurator.Plugins.Common.CellCalc
{
    [Export(typeof(IPlugin))]
    public class CellCalcEditViewModel : CellValueEditorBase
    {
        public CellCalcEditViewModel()
        {
            // With these defaults Result equals the input until K or B is changed.
            _k = 1.0;
            _b = 0;
        }

        public double K 
        {
            get => _k;
            set
            {
                _k = value;
                ChangeValue();
            }
        }

        public double B
        {
            get => _b;
            set
            {
                _b = value;
                ChangeValue();
            }
        }

        private void ChangeValue()
        {
            // For example, K=2, B=3 and InputValue=5 give 13.
            Result = _k * InputValue + _b;
            // The auto-properties raise no notification themselves, so both are announced here.
            RaisePropertyChanged("InputValue");
            RaisePropertyChanged("Result");
        }

        public long InputValue
        {
            get;
            set;
        }

        public double Result
        {
            get;
            set;
        }

        double _b;
        double _k;
        /// <summary>
        /// Вернуть ссылку на ResourceDictionary специфичную для каждого PlugIn.
        /// </summary>
        /// <returns>ResourceDictionary специфичную для каждого PlugIn.</returns>
        protected override ResourceDictionary GetResourceDictionary()
        {
            return new CellCalcEditorView();
        }

        public override string Name => "CellCalc";

        public override void UpdateValue(string stringValue)
        {
            // Null or empty text gives 0; text such as "1.5" makes long.Parse throw before Result
            // is touched.
            InputValue = string.IsNullOrEmpty(stringValue) ? 0: long.Parse(stringValue);
            Result = _k * InputValue + _b;

            RaisePropertyChanged("InputValue");
            RaisePropertyChanged("Result");
        }
    }
}
