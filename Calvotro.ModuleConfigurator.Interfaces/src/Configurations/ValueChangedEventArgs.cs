/*
 * Event data for IParameter.ModuleValueOrCurrentValueChanged. It carries both values as they stand
 * plus two flags saying which one changed, so a single event can report either change or both. All
 * properties are read-only after construction.
 */
namespace Calvotro.ModuleConfigurator.Interfaces.Configurations
{
    using System;

    public class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(object moduleValue, object currentValue, bool isModuleValueChanged, bool isCurrentValueChanged)
        {
            this.ModuleValue = moduleValue;
            this.CurrentValue = currentValue;
            this.IsModuleValueChanged = isModuleValueChanged;
            this.IsCurrentValueChanged = isCurrentValueChanged;
        }

        public bool IsModuleValueChanged
        {
            get;
        }

        public bool IsCurrentValueChanged
        {
            get;
        }

        public object ModuleValue
        {
            get;
        }

        public object CurrentValue
        {
            get;
        }
    }
}
