/*
 * Edits one union-typed cell parameter made of an output selector and four on/off flags, and
 * exposes them to the view as bindable properties. UpdateValue unpacks Parameter.CurrentValue into
 * the backing fields and raises change notifications. Each property setter goes through
 * ChangeValue, which fills unset fields with defaults, packs all five fields back into the union
 * value and reports the result with OnValueChanged. LogicOutSource is filled on the first
 * UpdateValue, so that call must come before any setter. ReportValue and the tooltip properties
 * read the same fields to build text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Text;
using System.Windows;

using Calvotro.ModuleConfigurator.Interfaces.Plugins;
using Calvotro.ModuleConfigurator.XmlModuleConfigurationsProviderDataTypes.DataTypes;

using Calvotro.ModuleConfigurator.Plugins.IC400.IC400CellAlarmLogicEditor.Properties;  

namespace Calvotro.ModuleConfigurator.Plugins.IC400.IC400CellAlarmLogicEditor
{
    /// <summary>
    /// Exported through MEF under the IPlugin contract, so the host finds it by that contract.
    /// </summary>
    [Export(typeof(IPlugin))]
    public class IC400CellAlarmLogicEditorViewModel : CellValueEditorBase
    {
        /// <summary>
        /// Null only after a load with no current value; any edit, or a load with a value, leaves
        /// it true or false.
        /// </summary>
        private bool? warAlarmInversion;

        public bool? WarAlarmInversion
        {
            get { return warAlarmInversion; }
            set
            {
                // A null assigned here is stored as false before the whole value is repacked.
                warAlarmInversion = value.GetValueOrDefault();
                ChangeValue();
            }
        }

        private bool? warState;

        public bool? WarState
        {
            get { return warState; }
            set
            {
                warState = value.GetValueOrDefault();
                ChangeValue();
            }
        }

        private bool? alarmState;
        public bool? AlarmState
        {
            get { return alarmState; }
            set
            {
                alarmState = value.GetValueOrDefault();
                ChangeValue();
            }
        }

        private bool? logicOutInversion;

        public bool? LogicOutInversion
        {
            get { return logicOutInversion; }
            set 
            {
                logicOutInversion = value.GetValueOrDefault();
                ChangeValue();
            }
        }


        /// <summary>
        /// Items of the union's output group, in the order the data type lists them; index 0 is the
        /// fallback choice.
        /// </summary>
        public List<EnumItem> LogicOutSource { get; private set; }

        private EnumItem selectedLogicOut;
        public EnumItem SelectedLogicOut
        {
            get { return selectedLogicOut; }
            set 
            {
                // Unlike the flag setters, this setter keeps a null until ChangeValue replaces it
                // with the first item.
                selectedLogicOut = value;
                ChangeValue();
            }

        }

        [Localizable(true)]
        public string LogicOutInversionToolTip
        {
            get
            {
                // Label, then the On or Off wording, or EmptyValue while the flag is unset; the
                // other state tooltips use the same pattern.
                StringBuilder logicOutInversionToolTip = new StringBuilder(Resources.OutputInversionState);
                if (logicOutInversion != null)
                    logicOutInversionToolTip.Append( (bool)logicOutInversion ? Resources.On : Resources.Off);
                else
                    logicOutInversionToolTip.Append(Resources.EmptyValue);
                return logicOutInversionToolTip.ToString();
            }
        }

        [Localizable(true)]
        public string WarAlarmInversionToolTip
        {
            get
            {
                StringBuilder warAlarmInversionToolTip = new StringBuilder(Resources.LedInversionStatus);
                if (warAlarmInversion != null)
                    warAlarmInversionToolTip.Append((bool)warAlarmInversion ? Resources.On : Resources.Off);
                else
                    warAlarmInversionToolTip.Append(Resources.EmptyValue);
                return warAlarmInversionToolTip.ToString();
            }
        }

        [Localizable(true)]
        public string WarStateToolTip
        {
            get
            {
                StringBuilder warStateToolTip = new StringBuilder(Resources.WarLedStatus);
                if (WarState != null)
                    warStateToolTip.Append((bool)WarState ? Resources.On : Resources.Off);
                else
                    warStateToolTip.Append(Resources.EmptyValue);
                return warStateToolTip.ToString();
            }
        }

        [Localizable(true)]
        public string AlarmStateToolTip
        {
            get
            {
                StringBuilder alarmStateToolTip = new StringBuilder(Resources.AlarmLedStatus);
                if (AlarmState != null)
                    alarmStateToolTip.Append((bool)AlarmState ? Resources.On : Resources.Off);
                else
                    alarmStateToolTip.Append(Resources.EmptyValue);
                return alarmStateToolTip.ToString();
            }
        }

        [Localizable(true)]
        public string LogicOutStateToolTip
        {
            get
            {
                StringBuilder logicOutStateToolTip = new StringBuilder(Resources.LogicOutput);
                // Null means nothing is loaded; an item whose text is "--" is shown with the
                // NotAssigned wording instead of its raw text.
                if (selectedLogicOut == null)
                    logicOutStateToolTip.Append(Resources.EmptyValue);
                else
                    logicOutStateToolTip.Append(selectedLogicOut.StringValue == "--" ? Resources.NotAssigned : selectedLogicOut.StringValue);
                return logicOutStateToolTip.ToString();
            }
        }

        #region IPlugin members

        public override string Name { get { return "IC400CellAlarmLogic"; } }
        
        /// <summary>
        /// Builds a one-line summary: the output text, then one tag for each flag that is true, in
        /// a fixed order. For example, output "A" with War and OutInversion set gives "A; War;
        /// OutInversion". Null or false flags add nothing.
        /// </summary>
        public override string ReportValue
        {
            get
            {
                var reportValue = new StringBuilder();
                // Empty while no output is selected (no value loaded and no edit since).
                reportValue.Append(selectedLogicOut?.StringValue);
                if (warState == true)
                {
                    reportValue.Append("; War");
                }
                if (alarmState == true)
                {
                    reportValue.Append("; Alarm");
                }
                if (logicOutInversion == true)
                {
                    reportValue.Append("; OutInversion");
                }
                if (warAlarmInversion == true)
                {
                    reportValue.Append("; WarAlarmInversion");
                }
                return reportValue.ToString();
            }
        }

        [Localizable(true)]
        public override void UpdateValue(string stringValue)
        {
            // Null when the parameter's type is not a union; in that case the output list stays
            // empty.
            UnionDataType typeUnion = Parameter.DataType as UnionDataType;
            // The list is built only on the first call, and later calls reuse it.
            if (LogicOutSource == null)
            {
                LogicOutSource = new List<EnumItem>();
                if (typeUnion != null)
                {
                    // The group is looked up by the resource string GrourpOutput.
                    foreach (EnumItem enumItem in typeUnion[Resources.GrourpOutput].Items)
                    {
                        LogicOutSource.Add(enumItem);
                    }
                }
            }

            if (Parameter.CurrentValue != null)
            {
                // The raw output field is converted to UInt32 and matched against each item's
                // ValueInRegister.
                EnumItem sourceLogicPin = LogicOutSource.Find(x => x.ValueInRegister == Convert.ToUInt32(typeUnion.ExtractField(Resources.GrourpOutput, Parameter.CurrentValue)));
                // A register value with no matching item falls back to the first item.
                selectedLogicOut = sourceLogicPin ?? LogicOutSource[0];
                // Flags go through Convert.ToBoolean, so a numeric field of zero reads as false
                // and any other number reads as true.
                warState = Convert.ToBoolean(typeUnion.ExtractField(Resources.OnWarLed, Parameter.CurrentValue));
                alarmState = Convert.ToBoolean(typeUnion.ExtractField(Resources.OnAlarmLed, Parameter.CurrentValue));
                logicOutInversion = Convert.ToBoolean(typeUnion.ExtractField(Resources.InversionOut, Parameter.CurrentValue));
                warAlarmInversion = Convert.ToBoolean(typeUnion.ExtractField(Resources.InversionLed, Parameter.CurrentValue));
            }
            else
            {
                // With no current value, every field goes null, so the tooltips show the empty
                // wording and ReportValue yields an empty string.
                selectedLogicOut = null;
                warState = null;
                alarmState = null;
                warAlarmInversion = null;
                logicOutInversion = null;
            }

            // The fields were written directly rather than through the setters, so ChangeValue
            // does not run and only the view is notified.
            UpdateView();
        }

        /// <summary>
        /// Notifies the five editable properties and the five tooltips; the tooltips have no
        /// setters and must be refreshed whenever their source fields change.
        /// </summary>
        private void UpdateView()
        {
            RaisePropertyChanged("LogicOutInversion");
            RaisePropertyChanged("WarAlarmInversion");
            RaisePropertyChanged("SelectedLogicOut");
            RaisePropertyChanged("AlarmState");
            RaisePropertyChanged("WarState");
            RaisePropertyChanged("AlarmStateToolTip");
            RaisePropertyChanged("LogicOutStateToolTip");
            RaisePropertyChanged("WarStateToolTip");
            RaisePropertyChanged("LogicOutInversionToolTip");
            RaisePropertyChanged("WarAlarmInversionToolTip");
        }

        [Localizable(true)]
        private void ChangeValue()
        {
            // Starts from the current value and replaces only the five fields in it.
            UnionDataType typeUnion = Parameter.DataType as UnionDataType;
            object value = Parameter.CurrentValue;

            // A first edit after an empty load turns every unset field into its default (the first
            // output item and false flags), so all five fields are always written together.
            if (selectedLogicOut == null)
                selectedLogicOut = LogicOutSource[0];
            if (WarState == null)
                warState = false;
            if (AlarmState == null)
                alarmState = false;
            if (LogicOutInversion == null)
                logicOutInversion = false;
            if (WarAlarmInversion == null)
                warAlarmInversion = false;

            // Shows the defaults filled in above before the value is packed.
            UpdateView();

            var enumType = typeUnion[Resources.GrourpOutput];
            // The output's register number is turned into text and parsed back through the enum
            // type with the parameter's format, then placed into the value.
            value = enumType.IntroduceValue(enumType.Parse(selectedLogicOut.ValueInRegister.ToString(), Parameter.Format), value);
            // Each flag is written as 1 or 0, converted to the data type's base type so the field
            // receives a number of the matching type.
            value = typeUnion.IntroduceField(Resources.OnWarLed, WarState.Value ? Convert.ChangeType(1, Parameter.DataType.GetBaseType()) : Convert.ChangeType(0, Parameter.DataType.GetBaseType()), value);
            value = typeUnion.IntroduceField(Resources.OnAlarmLed, AlarmState.Value ? Convert.ChangeType(1, Parameter.DataType.GetBaseType()) : Convert.ChangeType(0, Parameter.DataType.GetBaseType()), value);
            value = typeUnion.IntroduceField(Resources.InversionOut, LogicOutInversion.Value ? Convert.ChangeType(1, Parameter.DataType.GetBaseType()) : Convert.ChangeType(0, Parameter.DataType.GetBaseType()), value);
            value = typeUnion.IntroduceField(Resources.InversionLed, WarAlarmInversion.Value ? Convert.ChangeType(1, Parameter.DataType.GetBaseType()) : Convert.ChangeType(0, Parameter.DataType.GetBaseType()), value);

            // The packed value is passed on as a string, and the view is refreshed again after the
            // change is reported.
            OnValueChanged(value.ToString());
            UpdateView();
        }

        #endregion

        /// <summary>
        /// Supplies a new instance of this editor's XAML resource dictionary.
        /// </summary>
        protected override ResourceDictionary GetResourceDictionary() { return new IC400CellAlarmLogicEditorView(); }
    }
}
