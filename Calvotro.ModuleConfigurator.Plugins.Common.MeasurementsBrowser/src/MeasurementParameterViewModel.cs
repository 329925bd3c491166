/*
 * Builds the view model for one measured value from its layout entry. It finds the data type by
 * name in the host's module configuration, along with the optional format. It parses the hex
 * address into a read-write register whose length is the data type's byte length. An unknown data
 * type or an unreadable address is reported as an error message, and the constructor goes on with
 * DataType or Register left null. ViewType then chooses an LED or text box value view; an unknown
 * ViewType throws.
 */
using System.ComponentModel;
using System.Globalization;
using System.Windows.Media;

using Calvotro.ModuleConfigurator.Interfaces;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;
using Calvotro.ModuleConfigurator.Plugins.Common.MeasurementsBrowser.Model;
using Calvotro.ModuleConfigurator.Plugins.Common.MeasurementsBrowser.Properties;
using Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider;

namespace Calvotro.ModuleConfigurator.Plugins.Common.MeasurementsBrowser
{
    /// <summary>
    /// Measurement parameter.
    /// </summary>
    public class MeasurementParameterViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MeasurementParameterViewModel"/> class.
        /// </summary>
        /// <param name="measurementParameter">Измеримый параметр.</param>
        /// <param name="hostSupervisor">Host supervisor.</param>
        [Localizable(true)]
        public MeasurementParameterViewModel(MeasurementParameter measurementParameter, IHostSupervisor hostSupervisor)
        {
            Source = measurementParameter;

            // The data type name is the dictionary key; a missing name skips the format, data type
            // and register setup below.
            if (!hostSupervisor.ModuleConfiguration.DataTypes.ContainsKey(measurementParameter.DataType))
            {
                hostSupervisor.VisualController.ShowInfoMessage(
                    new InfoMessageData(
                        Resources.NotFoundDataTypeMessage + " '" + measurementParameter.DataType + "'",
                        EInfoMessageType.Error,
                        EDelayType.None));
            }
            else
            {
                // Format is optional: a null name, or one not in FormatMeasures, leaves Format
                // null without any message.
                if (measurementParameter.Format != null && hostSupervisor.ModuleConfiguration.FormatMeasures.ContainsKey(measurementParameter.Format))
                {
                    Format = hostSupervisor.ModuleConfiguration.FormatMeasures[measurementParameter.Format];
                }

                DataType = hostSupervisor.ModuleConfiguration.DataTypes[measurementParameter.DataType];

                // AllowHexSpecifier reads the whole text as hex digits, with no "0x" prefix
                // allowed: "0018" gives 24 and "0028" gives 40. Text that is not plain hex fails
                // and shows the message below.
                if (int.TryParse(measurementParameter.Address, NumberStyles.AllowHexSpecifier, null, out var address))
                {
                    // The register length comes from the data type, so a float parameter reads
                    // exactly its own byte count starting at that address.
                    Register = new XmlRegister(address, (int)DataType.GetByteLength(), ERegisterAccessMode.ReadWrite);
                }
                else
                {
                    hostSupervisor.VisualController.ShowInfoMessage(
                        new InfoMessageData(
                            Resources.WrongAddressMessage + " '" + measurementParameter.Address + "' " + Resources.OfParameterMessage + " '" +
                            measurementParameter.Description + "'",
                            EInfoMessageType.Error,
                            EDelayType.None));
                }
            }

            // The value view is chosen even when the lookups above failed, so ValueView is set
            // unless the ViewType is unknown.
            switch (Source.ViewType)
            {
                case EViewType.RedLed:
                    // The three LED view types differ only in the indicator color given to
                    // BoolValueViewModel.
                    ValueView = new BoolValueViewModel(this, Colors.Red, hostSupervisor);
                    break;
                case EViewType.OrangeLed:
                    ValueView = new BoolValueViewModel(this, Colors.Orange, hostSupervisor);
                    break;
                case EViewType.GreenLed:
                    ValueView = new BoolValueViewModel(this, Colors.Green, hostSupervisor);
                    break;
                case EViewType.BlackTextBox:
                    ValueView = new BlackNumberValueViewModel(this);
                    break;
                case EViewType.WhiteTextBox:
                    ValueView = new WhiteNumberValueViewModel(this);
                    break;
                default:
                    // An unknown ViewType stops construction; during SetParameters this is caught
                    // there and shown as a deserialization error.
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Gets данные.
        /// </summary>
        public IDataType DataType { get; }

        /// <summary>
        /// Gets регистр.
        /// </summary>
        public IRegister Register { get; }

        /// <summary>
        /// Gets формат.
        /// </summary>
        public IFormatMeasure Format { get; }

        /// <summary>
        /// Gets исходный класс.
        /// </summary>
        public MeasurementParameter Source { get; }

        /// <summary>
        /// Gets or sets вьюшка.
        /// </summary>
        public UpdatedValue ValueView { get; set; }
    }
}
