/*
 * Rule that compares a tag's expected value with a received one. ReceivedValue and
 * CompareRulesResult are settable so that the outcome can be stored.
 */
namespace Calvotro.ModuleConfigurator.Interfaces.Configurations
{
    public interface IRules
    {
        string Condition { get; }
        string TagName { get; }
        string ExpectedValue { get; }
        string ReceivedValue { get; set; }
        bool CompareRulesResult { get; set; }

        object Register { get; }

        EBaseType ValueType { get; }

        IFormatMeasure ValueFormat { get; }
    }
}
