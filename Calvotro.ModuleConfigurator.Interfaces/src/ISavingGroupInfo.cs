/*
 * Named set of tag paths grouped together for saving.
 */
namespace Calvotro.ModuleConfigurator.Interfaces
{
    using System.Collections.Generic;

    public interface ISavingGroupInfo
    {
        string Name { get; }

        IEnumerable<string> TagPaths { get; }
    }
}
