/*
 * Holds one rule: the tag it checks, a condition and the expected value. It also has settable
 * slots for the received value, the comparison result, and the value's register, type and format.
 */
using Calvotro.ModuleConfigurator.Interfaces.Configurations;

namespace Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider
{
    internal class XmlRuleParameter : IRules
    {
        /// <summary>
        /// The ruleValue argument becomes ExpectedValue.
        /// </summary>
        public XmlRuleParameter(string tagName, string ruleValue, string condition)
        {
            Condition = condition;
            TagName = tagName;
            ExpectedValue = ruleValue;
        }

        public string Condition { get; }
        public string TagName { get; }

        public string ExpectedValue { get; set; }
        public string ReceivedValue { get; set; }
        public bool CompareRulesResult { get; set; }

        public object Register { get; set; }
        public EBaseType ValueType { get; set; }
        public IFormatMeasure ValueFormat { get; set; }
    }
}
