/*
 * Settings view model that raises SettingsChanged when its settings change.
 */
namespace Calvotro.ModuleConfigurator.Interfaces
{
    using System;

    public interface IConfigurationProviderSettingsViewModel
    {
        event Action SettingsChanged;
    }
}
