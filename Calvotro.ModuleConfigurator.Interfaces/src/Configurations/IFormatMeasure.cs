/*
 * Display format for a numeric value: optional coefficients and limits, a format string and a
 * unit. ScaleValue and UnScaleValue are paired conversions, and IsAdmissible classifies a value as
 * Less, Normal or Greater.
 */
namespace Calvotro.ModuleConfigurator.Interfaces.Configurations
{
    public interface IFormatMeasure
    {
        double? Coeff_A { get; }

        double? Coeff_B { get; }

        double? MaxValue { get; }

        double? MinValue { get; }

        string StringFormat { get; }

        string UnitMeasure { get; }

        string GetStringValue(double value);

        EValueAdmission IsAdmissible(double value);

        double ScaleValue(double value);

        double UnScaleValue(double value);
    }
}
