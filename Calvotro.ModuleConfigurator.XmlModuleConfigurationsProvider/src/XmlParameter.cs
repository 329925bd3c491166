/*
 * Models one configurable value with two sides: ModuleValue, refreshed whenever the register's
 * content changes, and CurrentValue, which is written straight into the register's bytes. When
 * anyone listens, each change raises ModuleValueOrCurrentValueChanged with flags naming the side
 * that moved. Parameters that share a register and a data type can be linked, so a CurrentValue
 * set on one is copied to the others.
 */
using System;
using System.Collections.Generic;
using Calvotro.ModuleConfigurator.Interfaces;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;

namespace Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider
{
    public class XmlParameter : IParameter, ICloneable
    {
        /// <summary>
        /// Records every parameter passed to RegisterDependencyParameter, whether linked or not.
        /// Checking it first is what ends the mutual registration.
        /// </summary>
        private readonly List<XmlParameter> registeredDependencyParameters = new List<XmlParameter>();

        private object currentValue;
        private object moduleValue;
        private IRegister register;

        public bool IsReporting => !IsRefreshing;

        public string Name { get; set; }
        public string Tag { get; set; }
        public string Description { get; set; }

        public IRegister Register
        {
            get { return register; }
            set
            {
                // Detaching from the old register stops it from overwriting ModuleValue. A null
                // value throws, because the new register is subscribed without a check.
                if (register != null)
                {
                    register.ContentChanged -= RegisterContentChanged;
                }

                register = value;

                register.ContentChanged += RegisterContentChanged;
            }
        }

        public string CurrentValueString { get; set; }

        public object ModuleValue
        {
            get { return moduleValue; }
            set
            {
                moduleValue = value;
                OnModuleValueNotEqualCurrentValue(nameof(ModuleValue));
            }
        }

        public IFormatMeasure Format { get; set; }
        public bool IsRefreshing { get; set; }
        public IDataType DataType { get; set; }
        public string AdditionalInfo { get; set; }
        public IAvailabilityChecker FirmWareAvailabilityChecker { get; set; }
        public IParameterGroup ParameterGroup { get; set; }
        public string TagsPath { get; set; }

        public object CurrentValue
        {
            get { return currentValue; }
            set
            {
                currentValue = value;
                // When DataType is null, the null-conditional skips the whole call, including
                // reading Register. So Register may be unset only in that case.
                DataType?.CommitValue(currentValue, Register.Content, 0);

                OnModuleValueNotEqualCurrentValue(nameof(CurrentValue));
            }
        }

        /// <summary>
        /// Copies only the names, text and the two values. Register, DataType and Format stay null,
        /// so setting CurrentValue here writes nothing, and the copy has no listeners or links.
        /// </summary>
        public object Clone()
        {
            return new XmlParameter
            {
                Name = Name,
                Tag = Tag,
                Description = Description,
                ModuleValue = ModuleValue,
                CurrentValueString = CurrentValueString,
                CurrentValue = CurrentValue,
                TagsPath = TagsPath,
            };
        }

        /// <summary>
        /// A copy for a layout narrowed to one firmware version: it keeps the register, so values
        /// read from the module reach both, and takes its own data type.
        /// </summary>
        internal XmlParameter CopyWithDataType(IDataType dataType)
        {
            // MemberwiseClone copies the list reference, so the copy shares the original's
            // dependency list. It also copies the event field, which is why the listeners are
            // reset below.
            var copy = (XmlParameter)MemberwiseClone();
            copy.ModuleValueOrCurrentValueChanged = null;
            copy.DataType = dataType;
            // Going through the setter, rather than the copied field, subscribes the copy's own
            // handler. The setter's removal step finds no handler of the copy and does nothing.
            copy.Register = Register;
            return copy;
        }

        public bool IsPrivateWriteAccess { get; set; }

        public event EventHandler<ValueChangedEventArgs> ModuleValueOrCurrentValueChanged;

        /// <summary>
        /// Null on both sides counts as equal and null on one side as different. Only two non-null
        /// values reach DataType, which must then be set.
        /// </summary>
        public bool ModuleValueIsNotEqualCurrentValue
        {
            get
            {
                if (ModuleValue == null && CurrentValue == null)
                {
                    return false;
                }

                if (ModuleValue != null && CurrentValue == null)
                {
                    return true;
                }

                if (ModuleValue == null && CurrentValue != null)
                {
                    return true;
                }

                return !DataType.IsEqualsValues(ModuleValue, CurrentValue);
            }
        }

        public string SeparatorGroupName { get; set; }
        public bool ImmediateWrite { get; set; }

        /// <summary>
        /// Example: A.RegisterDependencyParameter(B) with the same DataType and Register
        /// references. A records B and listens to B; B then records A and listens to A; B's call
        /// back into A stops at the Contains check. If the type or register differs, only A's
        /// record is made.
        /// </summary>
        public void RegisterDependencyParameter(XmlParameter dependencyParameter)
        {
            if (registeredDependencyParameters.Contains(dependencyParameter))
            {
                return;
            }

            registeredDependencyParameters.Add(dependencyParameter);

            if (dependencyParameter.DataType != DataType || dependencyParameter.Register != Register)
            {
                return;
            }

            dependencyParameter.ModuleValueOrCurrentValueChanged += DependencyModuleValueOrCurrentValueChanged;

            dependencyParameter.RegisterDependencyParameter(this);
        }

        private void DependencyModuleValueOrCurrentValueChanged(object sender, ValueChangedEventArgs e)
        {
            if (!e.IsCurrentValueChanged)
            {
                return;
            }

            var dependencyParameter = (XmlParameter)sender;

            // Only CurrentValue changes spread. Unhooking the sender's handler while CurrentValue
            // is set keeps the change from echoing back; otherwise A and B would set each other
            // endlessly. Example: setting A to 5 sets B to 5, and B notifies every listener except
            // A.
            ModuleValueOrCurrentValueChanged -= dependencyParameter.DependencyModuleValueOrCurrentValueChanged;

            CurrentValue = e.CurrentValue;

            ModuleValueOrCurrentValueChanged += dependencyParameter.DependencyModuleValueOrCurrentValueChanged;
        }

        /// <summary>
        /// Decodes from offset 0 of the whole register content and raises the ModuleValue
        /// notification through the setter.
        /// </summary>
        private void RegisterContentChanged(IRegister obj)
        {
            ModuleValue = DataType.FetchValue(register.Content, 0);
        }

        /// <summary>
        /// Prints CurrentValue, not ModuleValue, with Format applied; DataType must be set.
        /// </summary>
        public override string ToString()
        {
            return DataType.ConvertToString(CurrentValue, Format);
        }

        /// <summary>
        /// No event args are built when no one listens. A CurrentValue change sets the last flag,
        /// and a ModuleValue change sets the one before it.
        /// </summary>
        private void OnModuleValueNotEqualCurrentValue(string changedValueType)
        {
            if (ModuleValueOrCurrentValueChanged == null)
            {
                return;
            }

            switch (changedValueType)
            {
                case nameof(CurrentValue):
                    ModuleValueOrCurrentValueChanged(this,
                        new ValueChangedEventArgs(ModuleValue, CurrentValue, false, true));
                    break;
                case nameof(ModuleValue):
                    ModuleValueOrCurrentValueChanged(this,
                        new ValueChangedEventArgs(ModuleValue, CurrentValue, true, false));
                    break;
            }
        }
    }
}
