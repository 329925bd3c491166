/*
 * What the host gives plug-ins: UI services, the current module layout, its communicator and the
 * default node editor.
 */
namespace Calvotro.ModuleConfigurator.Interfaces.Plugins
{
    using Calvotro.ModuleConfigurator.Interfaces.Communicators;
    using Calvotro.ModuleConfigurator.Interfaces.Configurations;

    public interface IHostSupervisor
    {
        IVisualController VisualController { get; }

        IModuleLayout ModuleConfiguration { get; }

        ICommunicator Communicator { get; }

        IDefaultNodeEditor DefaultNodeEditor { get; }
    }
}
