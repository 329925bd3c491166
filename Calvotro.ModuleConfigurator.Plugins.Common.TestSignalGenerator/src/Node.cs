/*
 * Base of the expression tree; Calc evaluates a subtree for one T.
 */
namespace Calvotro.ModuleConfigurator.Plugins.Common.TestSignalGenerator
{
    internal abstract class Node
    {
        public abstract double Calc(double param);
    }
}
