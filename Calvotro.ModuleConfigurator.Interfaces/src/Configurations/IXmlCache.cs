/*
 * Cache entry holding a tag ID and its items as one string, also available as a list.
 */
namespace Calvotro.ModuleConfigurator.Interfaces.Configurations
{
    using System.Collections.Generic;

    public interface IXmlCache
    {
        string TagID { get; }

        string TagItems { get; }

        List<string> GetTagItems();
    }
}
