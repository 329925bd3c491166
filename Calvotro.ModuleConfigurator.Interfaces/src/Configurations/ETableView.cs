/*
 * Four table layouts with implicit values; Auto is zero and therefore the default.
 */
namespace Calvotro.ModuleConfigurator.Interfaces.Configurations
{
    public enum ETableView
    {
        Auto,
        ParamatersAsColumns,
        NodesAsColumns,
        AsTableMultipleChildNodes
    }
}
