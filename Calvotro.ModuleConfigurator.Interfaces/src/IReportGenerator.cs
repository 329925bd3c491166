/*
 * Starts a report for chosen parameter groups of a layout and returns a state for tracking it.
 */
using System.Collections.Generic;

using Calvotro.ModuleConfigurator.Interfaces.Configurations;

namespace Calvotro.ModuleConfigurator.Interfaces
{
    public interface IReportGenerator
    {
        IReportGenerateState Generate(IModuleLayout configuration, IEnumerable<IParameterGroup> groups);
    }
}
