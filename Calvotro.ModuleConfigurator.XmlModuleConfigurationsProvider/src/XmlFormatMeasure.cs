/*
 * Converts between raw and scaled values with a linear formula, checks values against optional
 * limits and formats them as text. Each setting is optional and is skipped when null.
 */
using System;
using System.Globalization;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;

namespace Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider
{
    public class XmlFormatMeasure : IFormatMeasure
    {
        /// <summary>
        /// Returns B·x + A with both coefficients rounded to seven decimals, or the value unchanged
        /// if either coefficient is null. Example: A = 2, B = 0.5, x = 10 gives 7.
        /// </summary>
        public double ScaleValue(double dValue)
        {
            if (Coeff_A != null && Coeff_B != null)
            {
                return Math.Round(Coeff_B.Value, 7) * dValue + Math.Round(Coeff_A.Value, 7);
            }

            return dValue;
        }

        /// <summary>
        /// Inverse of ScaleValue: with A = 2 and B = 0.5, the value 7 gives (7 − 2) / 0.5 = 10. A B
        /// of zero yields infinity or NaN rather than an exception, because this is double
        /// division.
        /// </summary>
        public double UnScaleValue(double dValue)
        {
            if (Coeff_A != null && Coeff_B != null)
            {
                return (dValue - Math.Round(Coeff_A.Value, 7)) / Math.Round(Coeff_B.Value, 7);
            }

            return dValue;
        }

        /// <summary>
        /// The lower limit is tested first, and a value equal to a limit counts as Normal.
        /// </summary>
        public EValueAdmission IsAdmissible(double dValue)
        {
            if (MinValue != null && dValue < Math.Round(MinValue.Value, 7))
            {
                return EValueAdmission.Less;
            }
            if (MaxValue != null && dValue > Math.Round(MaxValue.Value, 7))
            {
                return EValueAdmission.Greater;
            }
            return EValueAdmission.Normal;
        }

        public string GetStringValue(double dValue)
        {
            string sValue;
            if (!string.IsNullOrEmpty(StringFormat))
            {
                // A format that only works for integers, such as hex "X", throws for a double. The
                // retry casts to ulong, dropping the fraction, and the last fallback is the
                // invariant default form.
                try
                {
                    sValue = dValue.ToString(StringFormat);
                }
                catch
                {
                    try
                    {
                        sValue = ((ulong)dValue).ToString(StringFormat);
                    }
                    catch
                    {
                        sValue = dValue.ToString(CultureInfo.InvariantCulture);
                    }
                }
            }
            else
            {
                try
                {
                    sValue = dValue.ToString("G4");
                }
                catch
                {
                    sValue = dValue.ToString(CultureInfo.InvariantCulture);
                }
            }
            return sValue;
        }

        public double? MinValue { get; set; }
        public double? MaxValue { get; set; }
        public double? Coeff_A { get; set; }
        public double? Coeff_B { get; set; }
        public string StringFormat { get; set; }
        public string UnitMeasure { get; set; }
    }
}
