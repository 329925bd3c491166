/*
 * Settings widget for a layouts provider. It supplies WPF resources, the provider and its settings
 * view model, and receives the host's IVisualController through SetVisualController.
 */
namespace Calvotro.ModuleConfigurator.Interfaces
{
    using System.Windows;

    using Calvotro.ModuleConfigurator.Interfaces.Configurations;

    public interface IConfigurationProviderSettingsWidget
    {
        ResourceDictionary ResourceDictionary { get; }

        IModuleLayoutsProvider ConfigurationProvider { get; }

        IConfigurationProviderSettingsViewModel ConfigurationProviderSettingsViewModel { get; }

        void SetVisualController(IVisualController visualController);
    }
}
