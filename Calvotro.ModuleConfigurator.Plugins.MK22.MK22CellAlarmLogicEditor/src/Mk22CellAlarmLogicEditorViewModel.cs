/*
 * Edits one packed alarm-logic value as six parts: two output-group selections, two inversion
 * flags and two LED flags. UpdateValue builds the two selection lists once from the union type's
 * fields, unpacks the current value into the private fields without writing anything back, and
 * raises change notifications for the bound view. Each public setter stores its part and calls
 * ChangeValue, which fills every empty part with a default, packs all six parts back into the
 * value in a fixed order and reports it through OnValueChanged. ReportValue and the tooltip
 * properties only read the same fields. UpdateValue must run before any setter, because
 * ChangeValue indexes the lists it builds.
 */
namespace Calvotro.ModuleConfigurator.Plugins.MK22.MK22CellAlarmLogicEditor
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Text;
    using System.Windows.Media;
    using Interfaces.Plugins;
    using Properties;
    using XmlModuleConfigurationsProviderDataTypes.DataTypes;

    /// <summary>
    /// ВьюМодель для редактора состава одного канала сигнализации
    /// </summary>
    [Export(typeof(IPlugin))]
    public class Mk22CellAlarmLogicEditorViewModel : CellValueEditorBase
    {
        /// <summary>
        /// Состояние выходов цвета выше нормы
        /// </summary>
        private bool? alarmState;

        /// <summary>
        /// Значение инверсии первого бита хранится как значение свойства
        /// </summary>
        private bool? isCheckedInversionGroup1;

        /// <summary>
        /// Значение инверсии второго бита хранится как значение свойства
        /// </summary>
        private bool? isCheckedInversionGroup2;

        /// <summary>
        /// Выбранное состояние выхода первого бита
        /// </summary>
        private EnumItem selectedLogicOutGroup1;

        /// <summary>
        /// Выбранное состояние выхода второго бита
        /// </summary>
        private EnumItem selectedLogicOutGroup2;

        /// <summary>
        /// Состояние выходов цвета ниже нормы
        /// </summary>
        private bool? warState;

        /// <summary>
        /// ToolTip статуса светодиода состолния ниже нормы
        /// </summary>
        [Localizable(true)]
        public string WarStateToolTip
        {
            get
            {
                // The state text is appended to the resource prefix: null (no current value) gives
                // the empty-value text, true gives On and false gives Off.
                var toolTip = new StringBuilder(Resources.WarLedStatus);
                if (WarState == null)
                {
                    toolTip.Append(Resources.EmptyValue);
                }
                else if (WarState == true)
                {
                    toolTip.Append(Resources.On);
                }
                else
                {
                    toolTip.Append(Resources.Off);
                }

                return toolTip.ToString();
            }
        }

        /// <summary>
        /// ToolTip статуса светодиода состолния выше нормы
        /// </summary>
        [Localizable(true)]
        public string AlarmStateToolTip
        {
            get
            {
                // Same scheme as WarStateToolTip, applied to AlarmState.
                var toolTip = new StringBuilder(Resources.AlarmLedStatus);
                if (AlarmState == null)
                {
                    toolTip.Append(Resources.EmptyValue);
                }
                else if (AlarmState == true)
                {
                    toolTip.Append(Resources.On);
                }
                else
                {
                    toolTip.Append(Resources.Off);
                }

                return toolTip.ToString();
            }
        }

        /// <summary>
        /// Значения выходных состояний.
        /// </summary>
        public List<EnumItem> SourceGroup1
        {
            get;
            private set;
        }

        /// <summary>
        /// Выходные состояния
        /// </summary>
        public EnumItem SelectedLogicOutGroup1
        {
            get { return selectedLogicOutGroup1; }
            set
            {
                selectedLogicOutGroup1 = value;
                // ChangeValue rewrites the whole value from all six parts, not only this one. A
                // null selection is replaced there by the first item of SourceGroup1.
                ChangeValue();
            }
        }

        /// <summary>
        /// Значение состояния инверсии первого бита
        /// </summary>
        public bool? IsCheckedInversionGroup1
        {
            get { return isCheckedInversionGroup1; }
            set
            {
                // GetValueOrDefault turns a null from the binding into false, so after any set the
                // field is never null.
                isCheckedInversionGroup1 = value.GetValueOrDefault();
                ChangeValue();
            }
        }

        /// <summary>
        /// Computed on each get; the view only rereads it when UpdateView raises this property
        /// name.
        /// </summary>
        public string LogicOutStateToolTipGroup1
        {
            get { return GetToolTip(selectedLogicOutGroup1); }
        }

        /// <summary>
        /// Значения выходных состояний.
        /// </summary>
        public List<EnumItem> SourceGroup2
        {
            get;
            private set;
        }

        /// <summary>
        /// Выходное состояние Группы 
        /// </summary>
        public EnumItem SelectedLogicOutGroup2
        {
            get { return selectedLogicOutGroup2; }
            set
            {
                selectedLogicOutGroup2 = value;
                ChangeValue();
            }
        }

        /// <summary>
        /// Значение состояния инверсии второго бита
        /// </summary>
        public bool? IsCheckedInversionGroup2
        {
            get { return isCheckedInversionGroup2; }
            set
            {
                // As in group 1, null becomes false before ChangeValue packs the value.
                isCheckedInversionGroup2 = value.GetValueOrDefault();
                ChangeValue();
            }
        }

        public string LogicOutStateToolTipGroup2
        {
            get { return GetToolTip(selectedLogicOutGroup2); }
        }

        /// <inheritdoc cref="CellValueEditorBase.Name" />
        public override string Name
        {
            get { return "MK22CellAlarmLogic"; }
        }

        /// <inheritdoc cref="CellValueEditorBase.UpdateValue" />
        [Localizable(true)]
        public override void UpdateValue(string stringValue)
        {
            // The as-cast gives null if the data type is not a UnionDataType, and then the field
            // lookups below throw a NullReferenceException.
            var typeUnion = Parameter.DataType as UnionDataType;

            // The lists are built only on the first call and reused on later calls, so the items
            // keep their identity for the bound selection.
            if (SourceGroup1 == null)
            {
                SourceGroup1 = new List<EnumItem>();

                // Заполним список источников группы бит
                foreach (var enumItem in typeUnion[Resources.GroupOutput1].Items)
                {
                    SourceGroup1.Add(enumItem);
                }
            }

            if (SourceGroup2 == null)
            {
                SourceGroup2 = new List<EnumItem>();

                // Заполним список источников группы бит
                foreach (var enumItem in typeUnion[Resources.GroupOutput2].Items)
                {
                    SourceGroup2.Add(enumItem);
                }
            }

            if (Parameter.CurrentValue != null)
            {
                // The extracted field is converted to UInt32 and matched against each item's
                // ValueInRegister. For example, a field value of 3 selects the item whose
                // ValueInRegister is 3, and no match yields null.
                var logicOutputGroup1 = SourceGroup1.Find(x => x.ValueInRegister == Convert.ToUInt32(typeUnion.ExtractField(Resources.GroupOutput1, Parameter.CurrentValue)));
                var logicOutputGroup2 = SourceGroup2.Find(x => x.ValueInRegister == Convert.ToUInt32(typeUnion.ExtractField(Resources.GroupOutput2, Parameter.CurrentValue)));
                // With no match, the first list item is selected; an empty list would throw
                // ArgumentOutOfRangeException here.
                selectedLogicOutGroup1 = logicOutputGroup1 ?? SourceGroup1[0];
                selectedLogicOutGroup2 = logicOutputGroup2 ?? SourceGroup2[0];
                // An inversion flag is true only when the field equals exactly 1, so a field value
                // of 2 reads as false.
                isCheckedInversionGroup1 = Convert.ToUInt32(typeUnion.ExtractField(Resources.GroupInversion1, Parameter.CurrentValue)) == 1;
                isCheckedInversionGroup2 = Convert.ToUInt32(typeUnion.ExtractField(Resources.GroupInversion2, Parameter.CurrentValue)) == 1;
                // Convert.ToBoolean treats any nonzero numeric field as true.
                warState = Convert.ToBoolean(typeUnion.ExtractField(Resources.OnWarLed, Parameter.CurrentValue));
                alarmState = Convert.ToBoolean(typeUnion.ExtractField(Resources.OnAlarmLed, Parameter.CurrentValue));
            }
            else
            {
                // Without a current value, all parts become null: tooltips show the empty-value
                // text and ReportValue adds nothing for them.
                selectedLogicOutGroup1 = null;
                selectedLogicOutGroup2 = null;
                isCheckedInversionGroup1 = null;
                isCheckedInversionGroup2 = null;
                warState = null;
                alarmState = null;
            }

            // The fields were written directly, bypassing the setters, so ChangeValue does not run
            // and loading does not report a new value; only the notifications are raised.
            UpdateView();
        }

        /// <inheritdoc cref="CellValueEditorBase.View" />
        public override Visual View
        {
            // Each get creates a new view, and every such view is bound to this same view model.
            get { return new Mk22CellAlarmLogicEditorView(this); }
        }

        /// <inheritdoc cref="CellValueEditorBase.ReportValue" />
        public override string ReportValue
        {
            get
            {
                var reportString = new StringBuilder();
                reportString.Append(selectedLogicOutGroup1?.StringValue);

                // Selections and flags are empty until UpdateValue with a current value or any
                // ChangeValue sets them; empty ones add nothing.
                if (isCheckedInversionGroup1 == true)
                {
                    // U+0303 is a combining tilde placed after the group's text to mark inversion.
                    // With group texts "1" and "2", group 1 inverted and both LEDs on, the result
                    // is "1", the tilde, then "2; War; Alarm".
                    reportString.Append("\u0303");
                }

                reportString.Append(selectedLogicOutGroup2?.StringValue);
                if (isCheckedInversionGroup2 == true)
                {
                    reportString.Append("\u0303");
                }

                // Only true adds text; false and null add nothing.
                if (warState == true)
                {
                    reportString.Append("; War");
                }

                if (alarmState == true)
                {
                    reportString.Append("; Alarm");
                }

                return reportString.ToString();
            }
        }


        /// <summary>
        /// Сеттер состаяния лампочки равной или выше нормы
        /// </summary>
        public bool? WarState
        {
            get { return warState; }
            set
            {
                // Null becomes false, as in the inversion setters.
                warState = value.GetValueOrDefault();
                ChangeValue();
            }
        }

        /// <summary>
        /// Сеттер состаяния лампочки равной или ниже нормы
        /// </summary>
        public bool? AlarmState
        {
            get { return alarmState; }
            set
            {
                alarmState = value.GetValueOrDefault();
                ChangeValue();
            }
        }

        /// <summary>
        /// Получение Tool Tip статуса выхода
        /// </summary>
        /// <param name="enumItem">Состояние выхода</param>
        /// <returns>Строку подсказки</returns>
        [Localizable(true)]
        private static string GetToolTip(EnumItem enumItem)
        {
            // A null item gives the empty-value text. The "--" item is shown as the not-assigned
            // text instead of its raw string.
            var toolTip = new StringBuilder(Resources.LogicOutput);
            if (enumItem == null)
            {
                toolTip.Append(Resources.EmptyValue);
                return toolTip.ToString();
            }

            toolTip.Append(enumItem.StringValue == "--"
                ? Resources.NotAssigned
                : enumItem.StringValue);

            return toolTip.ToString();
        }

        private void UpdateView()
        {
            // The four tooltip properties are listed too, because they are computed and raise no
            // notification of their own.
            RaisePropertyChanged("IsCheckedInversionGroup1");
            RaisePropertyChanged("IsCheckedInversionGroup2");
            RaisePropertyChanged("SelectedLogicOutGroup1");
            RaisePropertyChanged("SelectedLogicOutGroup2");
            RaisePropertyChanged("LogicOutStateToolTipGroup1");
            RaisePropertyChanged("LogicOutStateToolTipGroup2");
            RaisePropertyChanged("AlarmState");
            RaisePropertyChanged("WarState");
            RaisePropertyChanged("AlarmStateToolTip");
            RaisePropertyChanged("WarStateToolTip");
        }

        /// <summary>
        /// Обработчик изменения значения
        /// </summary>
        [Localizable(true)]
        private void ChangeValue()
        {
            // Packing starts from the current value, so any part of the union not written below
            // keeps its content. Each step returns a new value that feeds the next step.
            var parameterUnion = Parameter.DataType as UnionDataType;
            var value = Parameter.CurrentValue;

            // Every empty part gets a default (first list item, false flag), so editing one part
            // of an empty value still produces a complete value. The lists must already exist from
            // UpdateValue, otherwise this throws.
            if (selectedLogicOutGroup1 == null)
            {
                selectedLogicOutGroup1 = SourceGroup1[0];
            }

            if (selectedLogicOutGroup2 == null)
            {
                selectedLogicOutGroup2 = SourceGroup2[0];
            }

            if (isCheckedInversionGroup1 == null)
            {
                isCheckedInversionGroup1 = false;
            }

            if (isCheckedInversionGroup2 == null)
            {
                isCheckedInversionGroup2 = false;
            }

            // The getters return the fields, so this checks the same state as the lines above.
            if (WarState == null)
            {
                warState = false;
            }

            if (AlarmState == null)
            {
                alarmState = false;
            }

            var typeEnumGroup1 = parameterUnion[Resources.GroupOutput1];
            // ValueInRegister is turned into text and parsed by the group's own field type using
            // Parameter.Format, then written into value by IntroduceValue.
            value = typeEnumGroup1.IntroduceValue(typeEnumGroup1.Parse(selectedLogicOutGroup1.ValueInRegister.ToString(), Parameter.Format), value);

            var typeEnumGroup2 = parameterUnion[Resources.GroupOutput2];
            value = typeEnumGroup2.IntroduceValue(typeEnumGroup2.Parse(selectedLogicOutGroup2.ValueInRegister.ToString(), Parameter.Format), value);

            var typeEnumInversion1 = parameterUnion[Resources.GroupInversion1];
            // Inversion is written by parsing the Yes or No resource text through the field's
            // type, not by writing a number.
            value = typeEnumInversion1.IntroduceValue(typeEnumInversion1.Parse(isCheckedInversionGroup1 == true ? Resources.Yes : Resources.No, Parameter.Format), value);

            var typeEnumInversion2 = parameterUnion[Resources.GroupInversion2];
            value = typeEnumInversion2.IntroduceValue(typeEnumInversion2.Parse(isCheckedInversionGroup2 == true ? Resources.Yes : Resources.No, Parameter.Format), value);

            // The LED field gets 1 or 0, converted with Convert.ChangeType to the parameter's base
            // type. WarState.Value cannot throw here because null was replaced above.
            value = parameterUnion.IntroduceField(Resources.OnWarLed, WarState.Value ? Convert.ChangeType(1, Parameter.DataType.GetBaseType()) : Convert.ChangeType(0, Parameter.DataType.GetBaseType()), value);

            value = parameterUnion.IntroduceField(Resources.OnAlarmLed, AlarmState.Value ? Convert.ChangeType(1, Parameter.DataType.GetBaseType()) : Convert.ChangeType(0, Parameter.DataType.GetBaseType()), value);

            // The packed value is reported as a string. UpdateView then refreshes the view, so the
            // defaults filled in above and the new tooltips appear.
            OnValueChanged(value.ToString());
            UpdateView();
        }
    }
}
