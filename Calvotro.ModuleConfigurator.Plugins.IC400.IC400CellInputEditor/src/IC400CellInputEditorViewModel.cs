/*
 * A MEF-exported cell editor that splits one value of a union data type into three editable parts:
 * an input selection, a change-delay selection and an inversion flag. UpdateValue must run first.
 * It builds the two option lists once from the parameter's type, then decodes the current value
 * into the selections, or clears them when there is no value. Each property setter calls
 * ChangeValue, which fills any empty part with a default, packs the three parts back into the
 * value and reports it through OnValueChanged. UpdateView raises change notifications for the
 * selections and for the tooltip texts derived from them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Text;
using System.Windows;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;
using Calvotro.ModuleConfigurator.Plugins.IC400.IC400CellInputEditor.Properties;
using Calvotro.ModuleConfigurator.XmlModuleConfigurationsProviderDataTypes.DataTypes;

namespace Calvotro.ModuleConfigurator.Plugins.IC400.IC400CellInputEditor
{
    [Export(typeof(IPlugin))]
    public class IC400CellInputEditorViewModel : CellValueEditorBase
    {
        /// <summary>
        /// Null means no value is loaded; the setter below never stores null.
        /// </summary>
        private bool? inputInversion;
        private EnumItem selectedChangesTimeout;
        private EnumItem selectedInput;

        public bool? InputInversion
        {
            get { return inputInversion; }
            set
            {
                // A null from the view is stored as false before the value is re-encoded.
                inputInversion = value ?? false;
                ChangeValue();
            }
        }

        /// <summary>
        /// Null until the first UpdateValue call fills it from the union's input group.
        /// </summary>
        public List<EnumItem> InputsSource { get; private set; }

        public EnumItem SelectedInput
        {
            get { return selectedInput; }
            set
            {
                selectedInput = value;
                ChangeValue();
            }
        }

        /// <summary>
        /// Null until the first UpdateValue call fills it with 256 generated entries.
        /// </summary>
        public List<EnumItem> ChangesTimeoutSource { get; private set; }

        public EnumItem SelectedChangesTimeout
        {
            get { return selectedChangesTimeout; }
            set
            {
                selectedChangesTimeout = value;
                ChangeValue();
            }
        }

        [Localizable(true)] public string InputInversionToolTip
        {
            get
            {
                // The text is the prefix plus On or Off, or plus EmptyValue when nothing is
                // loaded.
                var sb = new StringBuilder(Resources.InputInversionState);
                if (inputInversion != null)
                    if ((bool) inputInversion)
                        sb.Append(Resources.On);
                    else
                        sb.Append(Resources.Off);
                else
                    sb.Append(Resources.EmptyValue);

                return sb.ToString();
            }
        }

        [Localizable(true)] public string InputStateToolTip
        {
            get
            {
                var sb = new StringBuilder(Resources.Input);
                if (selectedInput != null)
                {
                    // An entry labelled "--" is shown with the NotAssigned text instead of its
                    // label.
                    sb.Append(selectedInput.StringValue == "--" ? Resources.NotAssigned : selectedInput.StringValue);
                }
                else {
                    sb.Append(Resources.EmptyValue);
                }

                return sb.ToString();
            }
        }

        [Localizable(true)] public string ChangeTimeoutToolTip
        {
            get
            {
                var sb = new StringBuilder(Resources.ChangeDelay);
                if (selectedChangesTimeout != null)
                {
                    sb.Append(selectedChangesTimeout.StringValue == "--"
                                  ? Resources.NotAssigned
                                  : selectedChangesTimeout.StringValue);
                }
                else {
                    sb.Append(Resources.EmptyValue);
                }

                return sb.ToString();
            }
        }

        public override string Name
        {
            get { return "IC400CellInput"; }
        }

        public override string ReportValue
        {
            get
            {
                var result = new StringBuilder();

                // The selections are empty until a value was loaded or edited.
                result.Append("Input " + selectedInput?.StringValue);
                result.Append("; ChangeTimeout " + selectedChangesTimeout?.StringValue);
                // Both null and false leave the inversion out of the report.
                if (inputInversion == true) {
                    result.Append("; InputInversion");
                }

                return result.ToString();
            }
        }

        [Localizable(true)] public override void UpdateValue(string stringValue)
        {
            // The parameter's type is used as a union whose named fields hold the three parts.
            var typeUnion = Parameter.DataType as UnionDataType;

            // The lists are built only on the first call; later calls reuse them.
            if (InputsSource == null)
            {
                InputsSource = new List<EnumItem>();
                foreach (EnumItem item in typeUnion[Resources.GroupInput].Items)
                {
                    InputsSource.Add(item);
                }
            }

            if (ChangesTimeoutSource == null)
            {
                ChangesTimeoutSource = new List<EnumItem>();
                // Register values run from 0 to 255, and the label is the value divided by ten in
                // invariant culture. For example, 25 gives "2.5", and 0 gives "--".
                for (uint i = 0; i <= 255; i++)
                {
                    ChangesTimeoutSource.Add(new EnumItem(i, i == 0 ? "--" : (i/10d).ToString(CultureInfo.InvariantCulture).Replace(",", "."), null));
                }
            }
     
            if (Parameter.CurrentValue != null)
            {
                // The extracted field is converted to uint and matched on ValueInRegister; an
                // unknown value falls back to the first entry.
                var input = InputsSource.Find(x => x.ValueInRegister == Convert.ToUInt32(typeUnion.ExtractField(Resources.GroupInput, Parameter.CurrentValue)));
                selectedInput = input ?? InputsSource[0];

                var changesTimeout = ChangesTimeoutSource.Find(x => x.ValueInRegister == Convert.ToUInt32(typeUnion.ExtractField(Resources.ChangeDelay1, Parameter.CurrentValue)));
                selectedChangesTimeout = changesTimeout ?? ChangesTimeoutSource[0];

                // Any nonzero field value converts to true.
                inputInversion = Convert.ToBoolean(typeUnion.ExtractField(Resources.InputInversion,
                                                                              Parameter.CurrentValue));
            }
            else
            {
                // With no current value, all three parts are cleared, so the tooltips show
                // EmptyValue.
                selectedInput = null;
                inputInversion = null;
                selectedChangesTimeout = null;
            }


            UpdateView();
        }

        /// <summary>
        /// The tooltips are computed properties, so they must be notified explicitly along with the
        /// selections.
        /// </summary>
        private void UpdateView()
        {
            RaisePropertyChanged("InputInversion");
            RaisePropertyChanged("SelectedInput");
            RaisePropertyChanged("SelectedChangesTimeout");
            RaisePropertyChanged("InputInversionToolTip");
            RaisePropertyChanged("InputStateToolTip");
            RaisePropertyChanged("ChangeTimeoutToolTip");
        }

        /// <summary>
        /// This relies on UpdateValue having built both lists, because the defaults below index
        /// them.
        /// </summary>
        [Localizable(true)] private void ChangeValue()
        {
            var typeUnion = Parameter.DataType as UnionDataType;
            var value = Parameter.CurrentValue;
            // Empty parts default to the first entry or false, so the encoding below never sees
            // null.
            if (selectedInput == null) {
                selectedInput = InputsSource[0];
            }
            if (selectedChangesTimeout == null)
            {
                selectedChangesTimeout = ChangesTimeoutSource[0];
            }
            if (InputInversion == null)
            {
                inputInversion = false;  
            }

            // Pushes the defaulted selections to the view before the value is rebuilt.
            UpdateView();

            var inputType = typeUnion[Resources.GroupInput];
            // The register number is formatted as text, parsed by the field's own type with the
            // parameter's format, then written into the value. For example, timeout entry 25
            // becomes "25".
            value = inputType.IntroduceValue(inputType.Parse(selectedInput.ValueInRegister.ToString(), Parameter.Format), value);

            var timeoutType = typeUnion[Resources.ChangeDelay1];
            value = timeoutType.IntroduceValue(timeoutType.Parse(selectedChangesTimeout.ValueInRegister.ToString(), Parameter.Format), value);

            // The flag is written as 1 or 0, converted to the data type's base type.
            value = typeUnion.IntroduceField(Resources.InputInversion, (bool)inputInversion ? Convert.ChangeType(1, Parameter.DataType.GetBaseType()) : Convert.ChangeType(0, Parameter.DataType.GetBaseType()), value);

            // Reports the rebuilt value as a string, then refreshes the view again.
            OnValueChanged(value.ToString());
            UpdateView();
        }

        protected override ResourceDictionary GetResourceDictionary()
        {
            // Supplies a new instance of the XAML view dictionary for this editor.
            return new IC400CellInputEditorView();
        }
    }
}
