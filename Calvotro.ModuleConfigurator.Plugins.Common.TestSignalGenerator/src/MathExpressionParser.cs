/*
 * Turns a formula in T into a Node tree by recursive descent over string slices. Parse removes
 * spaces and upper-cases the text. Parse1 through Parse6 each handle one precedence level and pass
 * what they cannot split to the next: + and -, then * and /, then the SIN and COS prefixes, then
 * parentheses and signs, then T, then numbers. The splitting levels scan right to left at
 * parenthesis depth zero, so equal operators group to the left.
 */
using System;
using System.Globalization;

namespace Calvotro.ModuleConfigurator.Plugins.Common.TestSignalGenerator
{
    internal abstract class MathExpressionParser
    {
        // Разбираем первый (низкий) уровень приоритета: "+" и "-"
        private static Node Parse1(string s)
        {
            // Parenthesis depth while scanning right to left: a ')' opens a group and a '(' closes
            // one. Operators count only at depth 0.
            var opened = 0;

            // Scanning from the end finds the rightmost top-level + or -. So "5-2-1" splits into
            // Parse1("5-2") and Parse2("1"), giving (5-2)-1 = 2 rather than 5-(2-1) = 4.
            for (var i = s.Length - 1; i >= 0; i--)
            {
                switch (s[i])
                {
                    case '(':
                        opened--;
                        // Below zero means this '(' has no matching ')' to its right in the slice.
                        if (opened < 0)
                        {
                            throw new ParseException("Closing parenthesis wasn't found for the opening parenthesis.");
                        }
                        break;
                    case ')':
                        opened++;
                        break;
                    // A sign right after the 'E' of a number is its exponent's: "1E-3" is 0.001.
                    case '+':
                        if (opened == 0 && (i == 0 || s[i - 1] != 'E'))
                        {
                            // The right side goes to Parse2, which never splits on + or -, so it
                            // holds only the last term. The left side returns to Parse1 for the
                            // remaining terms.
                            return new Operation(Operation.OperationType.otPlus,
                                                 Parse1(s.Substring(0, i)),
                                                 Parse2(s.Substring(i + 1, s.Length - i - 1)));
                        }
                        break;
                    // A leading '-' leaves an empty left side, which Parse6 reads as 0, so "-T"
                    // evaluates as 0 - T. A '-' right after '*' or '/' is a sign, not a split:
                    // "2*-3" is 2 * (-3).
                    case '-':
                        if (opened == 0 && (i == 0 || (s[i - 1] != '*' && s[i - 1] != '/' && s[i - 1] != 'E')))
                        {
                            return new Operation(Operation.OperationType.otMinus,
                                                 Parse1(s.Substring(0, i)),
                                                 Parse2(s.Substring(i + 1, s.Length - i - 1)));
                        }
                        break;
                }
            }

            // A full scan with no split that ends above zero means some ')' had no '(' before it,
            // as in "T)".
            if (opened != 0)
            {
                throw new ParseException("Opening parenthesis wasn't found for the closing parenthesis.");
            }

            return Parse2(s);
        }

        // Разбираем второй (средний) уровень приоритета: "*" и "/"
        private static Node Parse2(string s)
        {
            var opened = 0;

            // Same right-to-left scan one level down: "8/4/2" splits at the last '/' into
            // Parse2("8/4") and Parse3("2"), giving 1.
            for (var i = s.Length - 1; i >= 0; i--)
            {
                switch (s[i])
                {
                    case '(':
                        opened--;
                        if (opened < 0)
                        {
                            throw new ParseException("Closing parenthesis wasn't found for the opening parenthesis.");
                        }
                        break;
                    case ')':
                        opened++;
                        break;
                    case '*':
                        if (opened == 0)
                        {
                            return new Operation(Operation.OperationType.otMultiplier,
                                                 Parse2(s.Substring(0, i)),
                                                 Parse3(s.Substring(i + 1, s.Length - i - 1)));
                        }
                        break;
                    case '/':
                        if (opened == 0)
                        {
                            return new Operation(Operation.OperationType.otDivider,
                                                 Parse2(s.Substring(0, i)),
                                                 Parse3(s.Substring(i + 1, s.Length - i - 1)));
                        }
                        break;
                }
            }

            if (opened != 0)
            {
                throw new ParseException("Opening parenthesis wasn't found for the closing parenthesis.");
            }

            return Parse3(s);
        }

        // Разбираем третий (максимальный) уровень приоритета: тригонометрические функции
        private static Node Parse3(string s)
        {
            // Upper-casing in Parse makes "sin" match as well. Only the text after the three
            // letters becomes the operand, so "SIN2*T" is split at '*' by Parse2 first and means
            // SIN(2)*T. "SINT" reads as SIN(T).
            if (s.IndexOf("SIN", StringComparison.Ordinal) == 0)
            {
                return new Function(Function.FunctionType.ftSin,
                                    Parse4(s.Substring(3, s.Length - 3)));
            }

            if (s.IndexOf("COS", StringComparison.Ordinal) == 0)
            {
                return new Function(Function.FunctionType.ftCos,
                                    Parse4(s.Substring(3, s.Length - 3)));
            }

            return Parse4(s);
        }

        // Разбираем фразу в скобках: "(AAA)"
        private static Node Parse4(string s)
        {
            // An empty slice, such as the argument of a bare "SIN", goes straight to Parse6 as 0.
            // This also keeps the index checks below off an empty string.
            if (s.Length == 0)
            {
                return Parse6(s);
            }

            if (s[0] == '(' && s[s.Length - 1] == ')')
            {
                // The inner text restarts at Parse1 with full precedence. In "(1+2)*T", Parse2
                // splits at '*', Parse3 passes "(1+2)" here, and Parse1 reads "1+2".
                return Parse1(s.Substring(1, s.Length - 2));
            }

            // A sign before a function, a parenthesis or "T": "-SIN(T)" is 0 - SIN(T).
            if (s[0] == '-')
            {
                return new Operation(Operation.OperationType.otMinus, new Value(0.0), Parse3(s.Substring(1)));
            }

            return Parse5(s);
        }

        // Разбираем параметр: "T"
        private static Node Parse5(string s)
        {
            // Only the exact text "T" is the parameter. "2T" falls through to Parse6 and fails,
            // because no implicit multiplication is read.
            if (s == "T")
            {
                return new Parameter();
            }

            return Parse6(s);
        }

        // Разбираем значение
        private static Node Parse6(string s)
        {
            if (s.Length == 0)
            {
                return new Value(0.0);
            }

            double d;
            // Numbers are written with a dot, as "0.5", under every culture.
            if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                return new Value(d);
            }

            // Anything else ends parsing with a ParseException that quotes the text. That includes
            // letters other than T and a stray fragment of parentheses.
            throw new ParseException("Unknown expression '" + s + "'.");
        }

        // Основная функция разбора
        public static Node Parse(string s)
        {
            // Only the space character is removed, not tabs, so "2 * T" and "2*T" parse alike.
            // Upper-casing lets "t" and "sin" match and makes "e" an exponent marker.
            return Parse1(s.Replace(" ", "").ToUpperInvariant());
        }
    }
}
