/*
 * Result of IFormatMeasure.IsAdmissible for a value: Less, Normal or Greater.
 */
namespace Calvotro.ModuleConfigurator.Interfaces.Configurations
{
    public enum EValueAdmission : byte
    {
        Less,
        Normal,
        Greater
    }
}
