/*
 * Constant leaf: Calc ignores T and returns the number fixed at construction, such as a parsed
 * literal or 0.
 */
namespace Calvotro.ModuleConfigurator.Plugins.Common.TestSignalGenerator
{
    // Значение
    internal class Value : Node
    {
        private readonly double val;

        public Value(double val)
        {
            this.val = val;
        }

        public override double Calc(double param)
        {
            return val;
        }
    }
}
