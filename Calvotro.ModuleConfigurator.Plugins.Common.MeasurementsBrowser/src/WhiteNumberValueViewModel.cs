/*
 * Holds one measurement parameter's value as text. Each Update call reads the value again and
 * notifies bindings through RaisePropertyChanged.
 */
namespace Calvotro.ModuleConfigurator.Plugins.Common.MeasurementsBrowser
{
    /// <summary>
    /// The value as formatted text.
    /// </summary>
    public class WhiteNumberValueViewModel : UpdatedValue
    {
        private readonly MeasurementParameterViewModel parameter;

        public WhiteNumberValueViewModel(MeasurementParameterViewModel parameter)
        {
            this.parameter = parameter;
        }

        public string Value { get; private set; }

        public override void Update()
        {
            // Reads the value from offset 0 of the register content with the parameter's data
            // type, then formats it with the parameter's Format.
            Value = parameter.DataType.ConvertToString(parameter.DataType.FetchValue(parameter.Register.Content, 0), parameter.Format);
            RaisePropertyChanged(nameof(Value));
        }
    }
}
