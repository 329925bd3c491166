/*
 * Registers a second plugin that reuses the inherited recalculation, but with the AdcPP tag
 * prefix, sources starting at 1116 and results starting at 1128, and the same three divisors.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;

namespace Calvotro.ModuleConfigurator.Plugins.MK32.MK32VariableRpm1F_Temp
{
    [Export(typeof(IPlugin))]
    public class MK32AdcPP1FViewModel : MK32VariableRpm1FViewModel
    {
        public MK32AdcPP1FViewModel()
        {
            Coef_5=2; Coef_20=3.81f; Coef_100=3.94f;
        }

        public override string Name => "MK32AdcPP1F_Temp";

        public override string ParameterPrefix { get { return "AdcPP"; } }

        public override int StartSrcAddress { get { return 1116; } }

        public override int StartResAddress { get { return 1128; } }

 

    }
}
