/*
 * One configurable value of a module, located in an IRegister and typed by its IDataType and
 * IFormatMeasure. It keeps two values side by side, ModuleValue and CurrentValue.
 * ModuleValueIsNotEqualCurrentValue flags when these two differ. ModuleValueOrCurrentValueChanged
 * carries ValueChangedEventArgs, whose flags tell which of the two changed. The parameter is
 * ICloneable and links back to its ParameterGroup.
 */
namespace Calvotro.ModuleConfigurator.Interfaces.Configurations
{
    using System;

    public interface IParameter : ICloneable
    {
        string Name { get; }

        string Tag { get; }

        string Description { get; }

        IRegister Register { get; }

        string CurrentValueString { get; set; }

        object CurrentValue { get; set; }

        object ModuleValue { get; set; }

        IFormatMeasure Format { get; }

        /// <summary>
        /// Gets правило проверки версии ПО модуля
        /// </summary>
        IAvailabilityChecker FirmWareAvailabilityChecker { get; }

        bool IsRefreshing { get; }

        IDataType DataType { get; }

        string AdditionalInfo { get; }

        IParameterGroup ParameterGroup { get; }

        string TagsPath { get; }

        bool IsPrivateWriteAccess { get; }

        /// <summary>
        /// Gets a value indicating whether ModuleValue != CurrentValue
        /// </summary>
        bool ModuleValueIsNotEqualCurrentValue { get; }

        string SeparatorGroupName { get; }

        bool ImmediateWrite { get; }

        event EventHandler<ValueChangedEventArgs> ModuleValueOrCurrentValueChanged;
    }
}
