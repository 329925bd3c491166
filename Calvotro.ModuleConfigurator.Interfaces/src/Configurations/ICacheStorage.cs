using System.Collections.Generic;

namespace Calvotro.ModuleConfigurator.Interfaces.Configurations
{
    /// <summary>
    /// Per-tag cache of parameter values, keyed by the tag id value.
    /// </summary>
    public interface ICacheStorage
    {
        void AddItem(string tagIdValue, Dictionary<string, IParameter> cacheItem);

        // проверка, есть ли в кеше значения для данных параметров
        // если пусто, значит параметров для этой группы нет
        Dictionary<string, string> ReadCache(string tagIdValue);

        /// <summary>
        /// Clears only the entries for the parameters of the given group under that tag.
        /// </summary>
        void ClearCache(string tagIdValue, IEnumerable<IParameter> SelectedGroup);
    }
}
