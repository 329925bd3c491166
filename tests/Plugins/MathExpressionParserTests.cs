/*
 * Checks that MathExpressionParser builds a formula in T whose Calc returns its value at a given
 * point, and that malformed text raises ParseException.
 */
using System;
using Calvotro.ModuleConfigurator.Plugins.Common.TestSignalGenerator;
using Xunit;

namespace Calvotro.ModuleConfigurator.Tests.Plugins
{
    public class MathExpressionParserTests
    {
        /// <summary>
        /// Rows cover operator precedence, left associativity ("1-2-3" is (1-2)-3 = -4), a minus
        /// after an operator, exponent notation (1E-3 times 2 = 0.002) and nested parentheses.
        /// </summary>
        [Theory]
        [InlineData("0.5*sin(T)", Math.PI / 2, 0.5)]
        [InlineData("1+2*3-4/2", 0, 5)]
        [InlineData("1-2-3", 0, -4)]
        [InlineData("2*-3", 0, -6)]
        [InlineData("1E-3*T", 2, 0.002)]
        [InlineData("-cos(T)+1", 0, 0)]
        [InlineData("2*(T+1)*(T-1)", 3, 16)]
        [InlineData("sin(T*(1+1))/(0.25+0.25)", Math.PI / 4, 2)]
        public void EvaluatesAFormulaAtAPoint(string formula, double t, double expected)
        {
            // Compared to nine decimal places, since results involving sin, cos and PI are not
            // exact.
            Assert.Equal(expected, MathExpressionParser.Parse(formula).Calc(t), 9);
        }

        /// <summary>
        /// An unclosed parenthesis, an unopened one, and an unknown variable name.
        /// </summary>
        [Theory]
        [InlineData("2*(T+1")]
        [InlineData("T+1)")]
        [InlineData("2*X")]
        public void AMalformedFormulaThrowsTheParseException(string formula)
        {
            Assert.Throws<ParseException>(() => MathExpressionParser.Parse(formula));
        }
    }
}
