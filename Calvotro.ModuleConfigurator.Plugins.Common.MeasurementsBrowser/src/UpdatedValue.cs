using Calvotro.ModuleConfigurator.Common.MVVM;

namespace Calvotro.ModuleConfigurator.Plugins.Common.MeasurementsBrowser
{
    /// <summary>
    /// How a measured value is shown; Update reads it again from its register.
    /// </summary>
    public abstract class UpdatedValue : ViewModelBase
    {
        public abstract void Update();
    }
}
