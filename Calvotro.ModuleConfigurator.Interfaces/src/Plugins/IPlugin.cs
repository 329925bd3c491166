/*
 * Base contract for plug-ins, exposing only a name.
 */
namespace Calvotro.ModuleConfigurator.Interfaces.Plugins
{
    public interface IPlugin
    {
        string Name { get; }
    }
}
