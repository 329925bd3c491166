namespace Calvotro.ModuleConfigurator.Interfaces.ModuleScanner
{
    using System;
    using System.Windows.Media;

    using Calvotro.ModuleConfigurator.Interfaces.Configurations;
    
    public interface IModuleScanner
    {
        /// <summary>
        /// Gets the name of scanner to show in interface.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets a widget with settings for scanner. If no settings required, returns null.
        /// </summary>
        Visual ScanSettingsWidget { get; }

        /// <summary>
        /// Progress and results arrive through the callback, possibly from another thread.
        /// </summary>
        void BeginScan(Action<ScanningState> callbackState);
    }
}
