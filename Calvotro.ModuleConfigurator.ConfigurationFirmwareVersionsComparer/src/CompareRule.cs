/*
 * Holds an immutable operator and threshold pair, which AvailabilityChecker builds from its rule
 * string and tests in Check.
 */
namespace Calvotro.ModuleConfigurator.ConfigurationFirmwareVersionsComparer
{
    public class CompareRule
    {
        public CompareRule(CompareOperator operation, double value)
        {
            Operation = operation;
            Value = value;
        }

        public CompareOperator Operation { get; }

        public double Value { get; }
    }
}
