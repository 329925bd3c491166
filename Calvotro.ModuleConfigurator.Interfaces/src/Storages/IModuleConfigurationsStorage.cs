/*
 * Persists module layouts: Save stores one and Load returns one. ImportTo takes an existing layout
 * as its target.
 */
using Calvotro.ModuleConfigurator.Interfaces.Configurations;

namespace Calvotro.ModuleConfigurator.Interfaces.Storages
{
    public interface IModuleConfigurationsStorage
    {
        void Save(IModuleLayout configuration);

        IModuleLayout Load();

        void ImportTo(IModuleLayout configuration);
    }
}
