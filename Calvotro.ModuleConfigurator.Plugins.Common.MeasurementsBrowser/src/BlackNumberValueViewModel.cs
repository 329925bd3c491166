namespace Calvotro.ModuleConfigurator.Plugins.Common.MeasurementsBrowser
{
    /// <summary>
    /// Black data view.
    /// </summary>
    public class BlackNumberValueViewModel : WhiteNumberValueViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BlackNumberValueViewModel"/> class.
        /// </summary>
        /// <param name="parameter">Measurement parameter.</param>
        public BlackNumberValueViewModel(MeasurementParameterViewModel parameter)
            : base(parameter)
        {
        }
    }
}
