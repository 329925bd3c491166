/*
 * Three display modes with implicit values 0, 1 and 2; All is the default.
 */
namespace Calvotro.ModuleConfigurator.Interfaces.Configurations
{
    public enum EDisplayMode
    {
        All,
        PluginOnly,
        FixedColumns
    }
}
