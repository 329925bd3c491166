/*
 * Edits a cell whose value is a union of named fields: a group logic output chosen from an enum
 * list, a War LED flag and an Alarm LED flag. UpdateValue decodes Parameter.CurrentValue into
 * three backing fields and raises notifications without reporting a change. Each property setter
 * calls ChangeValue, which fills unset fields with defaults, packs all three fields back into the
 * current value and reports it through OnValueChanged. GroupsSource is built on the first
 * UpdateValue call, and ChangeValue reads its first item, so UpdateValue must run before any
 * setter. ReportValue and the tooltips render the same fields as text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.ComponentModel.Composition;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;
using Calvotro.ModuleConfigurator.XmlModuleConfigurationsProviderDataTypes.DataTypes;

namespace Calvotro.ModuleConfigurator.Plugins.MK11.MK11CellAlarmLogicEditor
{
    /// <summary>
    /// MEF discovers this editor through the IPlugin export.
    /// </summary>
    [Export(typeof(IPlugin))]
    public class Mk11CellAlarmLogicEditorViewModel : CellValueEditorBase
    {
        /// <summary>
        /// A null flag or output means the cell has no current value; the setters never store null.
        /// </summary>
        private bool? alarmState;
        private EnumItem selectedLogicOut;
        private bool? warState;

        public bool? WarState
        {
            get
            {
                return this.warState;
            }
            set
            {
                // A null coming from the view is stored as false, so after any set the flag is
                // definite before ChangeValue packs it.
                this.warState = value.GetValueOrDefault();
                this.ChangeValue();
            }
        }

        public bool? AlarmState
        {
            get
            {
                return this.alarmState;
            }
            set
            {
                this.alarmState = value.GetValueOrDefault();
                this.ChangeValue();
            }
        }

        /// <summary>
        /// Copied once from the group output field's items on the first UpdateValue and reused
        /// afterwards; ChangeValue takes its first item as the default, so it needs at least one
        /// entry.
        /// </summary>
        public List<EnumItem> GroupsSource { get; private set; }

        public EnumItem SelectedLogicOut
        {
            get
            {
                return this.selectedLogicOut;
            }

            set
            {
                // Setting null here is replaced with the first group by ChangeValue.
                this.selectedLogicOut = value;
                this.ChangeValue();
            }
        }

        [Localizable(true)]
        public string WarStateToolTip
        {
            get
            {
                var toolTip = new StringBuilder(Properties.Resources.WarLedStatus);
                // A null flag reaches the default branch and shows the empty-value text.
                switch (this.WarState)
                {
                    case true:
                        toolTip.Append(Properties.Resources.On);
                        break;
                    case false:
                        toolTip.Append(Properties.Resources.Off);
                        break;
                    default:
                        toolTip.Append(Properties.Resources.EmptyValue);
                        break;
                }

                return toolTip.ToString();
            }
        }

        [Localizable(true)]
        public string AlarmStateToolTip
        {
            get
            {
                var toolTip = new StringBuilder(Properties.Resources.AlarmLedStatus);
                switch (this.AlarmState)
                {
                    case true:
                        toolTip.Append(Properties.Resources.On);
                        break;
                    case false:
                        toolTip.Append(Properties.Resources.Off);
                        break;
                    default:
                        toolTip.Append(Properties.Resources.EmptyValue);
                        break;
                }

                return toolTip.ToString();
            }
        }

        [Localizable(true)]
        public string LogicOutStateToolTip
        {
            get
            {
                var toolTip = new StringBuilder(Properties.Resources.LogicOutput);

                if (this.selectedLogicOut == null)
                {
                    toolTip.Append(Properties.Resources.EmptyValue);
                    return toolTip.ToString();
                }

                // An item whose text is "--" is shown as not assigned instead of its raw text.
                toolTip.Append(this.selectedLogicOut.StringValue == "--" ? Properties.Resources.NotAssigned : this.selectedLogicOut.StringValue);
                return toolTip.ToString();
            }
        }

        public override string Name
        {
            get
            {
                return "MK11CellAlarmLogic";
            }
        }

        public override string ReportValue
        {
            get
            {
                var value = new StringBuilder();
                // Empty while no group is selected (no current value).
                value.Append(this.selectedLogicOut?.StringValue);
                // Only set flags add a suffix, e.g. group "G1" with War on and Alarm off gives
                // "G1; War".
                if (this.warState == true)
                {
                    value.Append("; War");
                }

                if (this.alarmState == true)
                {
                    value.Append("; Alarm");
                }

                return value.ToString();
            }
        }

        [Localizable(true)]
        public override void UpdateValue(string stringValue)
        {
            // The parameter's data type is read as a union so individual fields can be extracted
            // and introduced by name.
            var typeUnion = this.Parameter.DataType as UnionDataType;
            if (this.GroupsSource == null)
            {
                this.GroupsSource = new List<EnumItem>();
                foreach (var item in typeUnion[Properties.Resources.GrourpOutput1].Items)
                {
                    this.GroupsSource.Add(item);
                }
            }

            if (this.Parameter.CurrentValue != null)
            {
                // The extracted group field is converted to uint and matched on ValueInRegister; a
                // value with no matching item, e.g. 7 when no item holds 7, falls back to the
                // first item.
                var logicOut = this.GroupsSource.Find(x => x.ValueInRegister == Convert.ToUInt32(typeUnion.ExtractField(Properties.Resources.GrourpOutput1, this.Parameter.CurrentValue)));
                this.selectedLogicOut = logicOut ?? this.GroupsSource[0];
                // Convert.ToBoolean treats any nonzero field value as on.
                this.warState = Convert.ToBoolean(typeUnion.ExtractField(Properties.Resources.OnWarLed, this.Parameter.CurrentValue));
                this.alarmState = Convert.ToBoolean(typeUnion.ExtractField(Properties.Resources.OnAlarmLed, this.Parameter.CurrentValue));
            }
            else
            {
                // With no current value all three clear, so the tooltips show the empty-value text
                // and ReportValue becomes empty.
                this.selectedLogicOut = null;
                this.warState = null;
                this.alarmState = null;
            }

            // Backing fields were assigned directly so loading does not go through the setters and
            // report a change; the view is notified here instead.
            this.UpdateView();
        }

        /// <summary>
        /// The tooltips are computed and raise nothing themselves, so they are notified together
        /// with the three values they depend on.
        /// </summary>
        private void UpdateView()
        {
            this.RaisePropertyChanged("SelectedLogicOut");
            this.RaisePropertyChanged("AlarmState");
            this.RaisePropertyChanged("WarState");
            this.RaisePropertyChanged("AlarmStateToolTip");
            this.RaisePropertyChanged("LogicOutStateToolTip");
            this.RaisePropertyChanged("WarStateToolTip");
        }

        [Localizable(true)]
        private void ChangeValue()
        {
            var unionDataType = this.Parameter.DataType as UnionDataType;
            var newValue = this.Parameter.CurrentValue;
            // Unset parts get defaults so a single edit still produces a complete value, e.g.
            // turning War on in an empty cell also writes the first group and Alarm off.
            if (this.selectedLogicOut == null)
            {
                this.selectedLogicOut = this.GroupsSource[0];
            }

            if (!this.WarState.HasValue)
            {
                this.warState = false;
            }

            if (!this.AlarmState.HasValue)
            {
                this.alarmState = false;
            }

            // Lets the view show the defaults just filled in before the packed value is built.
            this.UpdateView();

            var outputType = unionDataType[Properties.Resources.GrourpOutput1];
            // Starts from the existing value so other bits are kept, and overwrites the group
            // field with the selected item's register value parsed in the parameter's format.
            newValue = outputType.IntroduceValue(outputType.Parse(this.selectedLogicOut.ValueInRegister.ToString(), this.Parameter.Format), newValue);
            // The flags are written as 1 or 0 converted to the data type's base type, so each
            // field receives a value of the union's own type.
            newValue = unionDataType.IntroduceField(Properties.Resources.OnWarLed, this.WarState.Value ? Convert.ChangeType(1, this.Parameter.DataType.GetBaseType()) : Convert.ChangeType(0, this.Parameter.DataType.GetBaseType()), newValue);
            newValue = unionDataType.IntroduceField(Properties.Resources.OnAlarmLed, this.AlarmState.Value ? Convert.ChangeType(1, this.Parameter.DataType.GetBaseType()) : Convert.ChangeType(0, this.Parameter.DataType.GetBaseType()), newValue);
            // The packed value is reported in string form, then the bindings are refreshed again.
            this.OnValueChanged(newValue.ToString());
            this.UpdateView();
        }

        /// <summary>
        /// The view instance serves as the resource dictionary that supplies this editor's markup.
        /// </summary>
        protected override ResourceDictionary GetResourceDictionary()
        {
            return new MK11CellAlarmLogicEditorView();
        }
    }
}
