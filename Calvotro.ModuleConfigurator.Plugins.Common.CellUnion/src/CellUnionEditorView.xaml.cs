/*
 * Provides a grid-cell editor plugin that splits one union-typed parameter value into named enum
 * fields, each shown as a combo box or check box. On UpdateValue the view model builds one Field
 * per key of the UnionDataType, then passes the parameter's current value to each field, which
 * extracts its own part. When the user edits a field, its setter calls back into OnValueChanged,
 * which writes every field's value into the current value with IntroduceField and reports the
 * result as a string. Field picks its GUI type from the enum's CellTypeName, and any name other
 * than the four listed falls back to a combo box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Calvotro.ModuleConfigurator.Common.MVVM;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;
using Calvotro.ModuleConfigurator.XmlModuleConfigurationsProviderDataTypes.DataTypes;

namespace Calvotro.ModuleConfigurator.Plugins.Common.CellUnion
{
    public partial class CellUnionEditorView : ResourceDictionary
    {
        public CellUnionEditorView()
        {
            InitializeComponent();
        }
    }

    [Export(typeof(IPlugin))]
    public class CellUnionEditorViewModel : CellValueEditorBase
    {
        /// <summary>
        /// Filled on the first UpdateValue and left empty if the parameter's data type is not a
        /// UnionDataType.
        /// </summary>
        public List<IFields> Fields { get; }

        public CellUnionEditorViewModel()
        {
            Fields = new List<IFields>();
        }

        public override string Name
        {
            get { return "UnionCell"; }
        }

        public override string ReportValue
        {
            get { return ""; }
        }

        /// <summary>
        /// Reassigned on every UpdateValue; OnValueChanged depends on it, and fields only exist
        /// after UpdateValue has run.
        /// </summary>
        private UnionDataType unionDataType;
        public override void UpdateValue(string stringValue)
        {
            unionDataType = Parameter.DataType as UnionDataType;
            // Fields are built only while the list is empty, so later calls reuse the same objects
            // and callbacks; a later change in the union's keys is not picked up.
            if (Fields.Count == 0)
            {
                if (unionDataType != null)
                {
                    foreach (var key in unionDataType.Keys)
                    {
                        Fields.Add(new Field(key, unionDataType[key], OnValueChanged));
                    }
                }
            }

            foreach (var field in Fields)
            {
                // Every field gets the whole value and extracts its own part through ExtractValue.
                field.UpdateValue(Parameter.CurrentValue);
            }
        }

        private void OnValueChanged()
        {
            // Starts from the parameter's current value and writes each field into it in turn, so
            // two fields give IntroduceField(f2, v2, IntroduceField(f1, v1, current)); anything
            // the fields do not cover keeps its old content.
            var value = Fields.Aggregate(Parameter.CurrentValue, (current, field) => unionDataType.IntroduceField(field.FieldName, field.CurrentValue, current));
     
            OnValueChanged(value.ToString());
        }

        protected override ResourceDictionary GetResourceDictionary()
        {
            return new CellUnionEditorView();
        }
    }

    public class ComboBoxFieldGuiType : FieldGuiType
    {
        private EnumItem selectedItem;

        public ComboBoxFieldGuiType(EnumDataType enumDataType, Action valueChanged) : base(enumDataType, valueChanged)
        {
        }

        public override object CurrentValue
        {
            // No selection maps to 0, and the result is converted to the enum's base type before
            // it reaches IntroduceField.
            get { return Convert.ChangeType(SelectedItem == null ? 0 : selectedItem.ValueInRegister ,EnumDataType.GetBaseType()); }
        }

        public EnumItem SelectedItem
        {
            get { return selectedItem; }
            set
            {
                selectedItem = value;
                // Only user edits through this setter report a change; UpdateValue writes the
                // field directly, so loading a value does not trigger another update.
                ValueChanged();
            }
        }

        public List<EnumItem> Source
        {
            get { return EnumDataType.Items; }
        }
        public override void UpdateValue(object newValue)
        {
            var value = EnumDataType.ExtractValue(newValue);
            // Items are matched by comparing as long; a value with no matching item leaves nothing
            // selected.
            selectedItem = value != null ? EnumDataType.Items.FirstOrDefault(x => x.ValueInRegister == Convert.ToInt64(value)) : null;
            RaisePropertyChanged("SelectedItem");
        }
    }

    public class Field : IFields
    {
        public Field(string fieldName, EnumDataType enumDataType, Action valueChanged)
        {
            Description = enumDataType.Description;
            FieldName = fieldName;
            // A null or unrecognized CellTypeName takes the default branch.
            switch (enumDataType.CellTypeName)
            {
                case "SimpleCheckBox":
                    this.FieldGuiType = new SimpleCheckBoxField(enumDataType, valueChanged);
                    break;
                case "RedCheckBox":
                    this.FieldGuiType = new RoundCheckBox(enumDataType, valueChanged);
                    break;
                case "GreenCheckBox":
                    this.FieldGuiType = new RoundCheckBox(enumDataType, valueChanged);
                    break;
                case "OrangeCheckBox":
                    this.FieldGuiType = new RoundCheckBox(enumDataType, valueChanged);
                    break;
                default:
                    this.FieldGuiType = new ComboBoxFieldGuiType(enumDataType, valueChanged);
                    break;
            }
        }

        public FieldGuiType FieldGuiType { get; set; }
        public string Description { get; }
        public string FieldName { get; }

        public object CurrentValue
        {
            get { return FieldGuiType.CurrentValue; }
        }

        public void UpdateValue(object newValue)
        {
            FieldGuiType.UpdateValue(newValue);
        }
    }

    public abstract class FieldGuiType : ViewModelBase
    {
        /// <summary>
        /// Callback into the owning view model, invoked by subclasses when the user changes the
        /// value.
        /// </summary>
        protected readonly Action ValueChanged;
        public EnumDataType EnumDataType { get; }

        public abstract object CurrentValue { get; }
        public abstract void UpdateValue(object newValue);

        protected FieldGuiType(EnumDataType enumDataType, Action valueChanged)
        {
            EnumDataType = enumDataType;
            ValueChanged = valueChanged;
        }
    }

    public class SimpleCheckBoxField : FieldGuiType
    {
        private bool? isChecked;
        public SimpleCheckBoxField(EnumDataType enumDataType, Action valueChanged) : base(enumDataType, valueChanged)
        {
        }

        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                ValueChanged();
            }
        }

        public override object CurrentValue
        {
            // Checked gives 1, while unchecked and unknown (null) both give 0.
            get { return Convert.ChangeType(IsChecked == true ? 1 : 0, EnumDataType.GetBaseType()); }
        }

        public string Description {
            get
            {
                // Shows the literal text "null" while the state is unknown; otherwise returns the
                // text of the item whose register value is 0 or 1, or empty text if none matches.
                if (isChecked == null) return "null";
                var currentValue = (IsChecked == true ? 1 : 0);
                var enumItem = EnumDataType.Items.Find(x => x.ValueInRegister == currentValue);
                return enumItem?.StringValue ?? "";
            }
        }

        public override void UpdateValue(object newValue)
        {
            var value = EnumDataType.ExtractValue(newValue);
            if (value != null)
            {
                // Any nonzero extracted value counts as checked.
                isChecked = Convert.ToInt64(value) != 0;
            }
            else
            {
                isChecked = null;
            }

            RaisePropertyChanged("Description");
            RaisePropertyChanged("IsChecked");
        }
    }

    /// <summary>
    /// Adds no behavior of its own and differs from SimpleCheckBoxField only by type.
    /// </summary>
    public class RoundCheckBox : SimpleCheckBoxField
    {
        public RoundCheckBox(EnumDataType enumDataType, Action valueChanged) : base(enumDataType, valueChanged)
        {
        }
    }


    /// <summary>
    /// What the view model needs from each field: a name for IntroduceField, a value to write back,
    /// and a way to load the combined value.
    /// </summary>
    public interface IFields
    {
        string FieldName { get; }
        string Description { get; }
        object CurrentValue { get; }
        void UpdateValue(object newValue);
    }
}
