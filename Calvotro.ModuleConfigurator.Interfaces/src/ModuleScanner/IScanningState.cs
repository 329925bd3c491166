namespace Calvotro.ModuleConfigurator.Interfaces.ModuleScanner
{
    using System.Collections.Generic;

    using Calvotro.ModuleConfigurator.Interfaces.Configurations;

    public interface IScanningState
    {
        IEnumerable<IModuleLayout> FoundModules { get; }

        /// <summary>
        /// Gets the progress of scanning (value between 0..100).
        /// </summary>
        int Progress { get; }

        bool IsCanceled { get; }

        bool IsError { get; }

        string ErrorMessage { get; }

        bool IsSuccess { get; }

        /// <summary>
        /// The state will be set to IsCanceled as soon as possible.
        /// </summary>
        void Cancel();
    }
}
