/*
 * Leaf for the variable T: Calc returns its argument unchanged.
 */
namespace Calvotro.ModuleConfigurator.Plugins.Common.TestSignalGenerator
{
    internal class Parameter : Node
    {
        public override double Calc(double param)
        {
            return param;
        }
    }
}
