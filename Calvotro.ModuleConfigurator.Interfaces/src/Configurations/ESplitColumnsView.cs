/*
 * Choices for how IParameterGroup.SplitColumnsView shows split columns.
 */
namespace Calvotro.ModuleConfigurator.Interfaces.Configurations
{
    public enum ESplitColumnsView
    {
        Auto,
        AsNodes,
        AsComboBox
    }
}
