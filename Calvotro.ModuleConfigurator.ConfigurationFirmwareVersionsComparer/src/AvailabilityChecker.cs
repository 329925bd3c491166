/*
 * Parses a semicolon-separated rule string such as "gte1.2;lt2" into threshold rules, then tells
 * whether a number satisfies all of them. The constructor builds Rules once, and Check walks that
 * list and stops at the first rule the value breaks. With null or empty input, or with segments
 * holding no operator, the list stays empty and every value passes.
 */
using System.Collections.Generic;
using System.Globalization;
using Calvotro.ModuleConfigurator.Interfaces;

namespace Calvotro.ModuleConfigurator.ConfigurationFirmwareVersionsComparer
{
    public class AvailabilityChecker : IAvailabilityChecker
    {
        public AvailabilityChecker(string stringRules)
        {
            Rules = new List<CompareRule>();

            if (string.IsNullOrEmpty(stringRules))
                return;

            // Numbers are written with a dot, as "1.2", and parsed the same under every culture.
            var ruleSets = stringRules.Split(';');

            foreach (var ruleSet in ruleSets)
            {
                // The "lte" exclusion keeps a segment like "lte3" from also yielding an Lt rule. A
                // segment with no operator text adds nothing, such as the empty one after a
                // trailing semicolon.
                if (ruleSet.ToLower().Contains("lt") && !ruleSet.ToLower().Contains("lte"))
                {
                    // The operator text is stripped and the rest is parsed, so "lt2" becomes an Lt
                    // rule with value 2.0.
                    var ltValue = System.Convert.ToDouble(ruleSet.Replace("lt", ""), CultureInfo.InvariantCulture);
                    Rules.Add(new CompareRule(CompareOperator.Lt, ltValue));
                }

                if (ruleSet.ToLower().Contains("lte"))
                {
                    var lteValue = System.Convert.ToDouble(ruleSet.Replace("lte", ""), CultureInfo.InvariantCulture);
                    Rules.Add(new CompareRule(CompareOperator.Lte, lteValue));
                }

                // This follows the same split as the Lt branch: "gt1.5" gives Gt 1.5, while
                // "gte1.5" is left to the next branch.
                if (ruleSet.ToLower().Contains("gt") && !ruleSet.ToLower().Contains("gte"))
                {

                    var gtValue = System.Convert.ToDouble(ruleSet.Replace("gt", ""), CultureInfo.InvariantCulture);
                    Rules.Add(new CompareRule(CompareOperator.Gt, gtValue));
                }

                if (ruleSet.ToLower().Contains("gte"))
                {

                    var gteValue = System.Convert.ToDouble(ruleSet.Replace("gte", ""), CultureInfo.InvariantCulture);
                    Rules.Add(new CompareRule(CompareOperator.Gte, gteValue));
                }
            }


        }

        public List<CompareRule> Rules { get; }

        /// <summary>
        /// All rules are combined with AND. For "gte1.2;lt2", the value 1.5 passes both rules and
        /// returns true, while 2.0 fails the Lt rule and returns false.
        /// </summary>
        public bool Check(double value)
        {
            foreach (var rule in Rules)
            {
                switch (rule.Operation)
                {
                    case CompareOperator.Lt:
                        if (!(value < rule.Value))
                            return false;
                        break;

                    case CompareOperator.Lte:
                        if (!(value <= rule.Value))
                            return false;
                        break;

                    case CompareOperator.Gt:
                        if (!(value > rule.Value))
                            return false;
                        break;

                    case CompareOperator.Gte:
                        if (!(value >= rule.Value))
                            return false;
                        break;

                    // This is reached only for an operator value outside the four named enum
                    // members.
                    default:
                        throw new System.ArgumentOutOfRangeException();
                }
            }

            return true;
        }
    }
}
