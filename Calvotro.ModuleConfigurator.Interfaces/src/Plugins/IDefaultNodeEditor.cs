/*
 * Host's default editor view for parameters, with a full refresh and a refresh of refreshing
 * parameters only.
 */
namespace Calvotro.ModuleConfigurator.Interfaces.Plugins
{
    using System.Windows.Media;

    public interface IDefaultNodeEditor
    {
        Visual View { get; }

        void Refresh();

        void RefreshRefreshingParameters();
    }
}
