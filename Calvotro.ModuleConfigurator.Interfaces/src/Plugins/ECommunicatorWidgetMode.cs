/*
 * Four widget modes with implicit values; Normal is zero and therefore the default.
 */
namespace Calvotro.ModuleConfigurator.Interfaces.Plugins
{
    public enum ECommunicatorWidgetMode
    {
        Normal, 
        Debug,
        Connect,
        Disconnect
    }
}
