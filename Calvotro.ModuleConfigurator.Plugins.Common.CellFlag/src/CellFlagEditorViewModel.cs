/*
 * A three-state flag editor plugin, exported through MEF as IPlugin, that maps a register's string
 * value to a nullable checkbox state and back. UpdateValue reads an incoming string into the
 * private field, either through the parameter's enum items or as a literal "1" or "0", and then
 * only raises a property change notification. The IsChecked setter handles user edits: it stores
 * the state, notifies, and pushes "1" or "0" together with a localized Yes/No text outward.
 * ReportValue derives its text from the same field, and GetResourceDictionary supplies the view
 * that renders it.
 */
using System.ComponentModel.Composition;
using System.Windows;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;
using Calvotro.ModuleConfigurator.Plugins.Common.CellFlag.Properties;
using Calvotro.ModuleConfigurator.XmlModuleConfigurationsProviderDataTypes.DataTypes;

namespace Calvotro.ModuleConfigurator.Plugins.Common.CellFlag
{
    /// <summary>
    /// Представляет модель-представление для редактора, который используется для работы со значениями на основе флага.
    /// </summary>
    [Export(typeof(IPlugin))]
    public class CellFlagEditorViewModel : CellValueEditorBase
    {
        /// <summary>
        /// Наименование утилизируемого плагина.
        /// </summary>
        public override string Name 
        { 
            get
            {
                return "CellFlag";
            }
        }

        /// <summary>
        /// Значение, которое возвращает плагин для отчета.
        /// </summary>
        [System.ComponentModel.Localizable(true)]
        public override string ReportValue
        {
            get
            {
                // Null means the register value was empty or not recognized, and it reports as an
                // empty string rather than Yes or No.
                if (isChecked.HasValue)
                {
                    return isChecked.Value ? Resources.Yes : Resources.No;
                }
                return string.Empty;
            }
        }

        private bool? isChecked;

        /// <summary>
        /// Текущее значение флага.
        /// </summary>
        [System.ComponentModel.Localizable(true)]
        public bool? IsChecked
        {
            get
            {
                return this.isChecked;
            }
            set
            {
                // Assigning null stores false, so a value written through this setter is reported
                // as "0".
                this.isChecked = value ?? false;
                RaisePropertyChanged("IsChecked");

                if (this.isChecked.HasValue && this.isChecked.Value)
                {
                    OnValueChanged("1");
                    this.Parameter.CurrentValueString = Resources.Yes;
                }
                else
                {
                    OnValueChanged("0");
                    this.Parameter.CurrentValueString = Resources.No;
                }
            }
        }

        /// <summary>
        /// Обновление отображаемого значения для строкового представления.
        /// </summary>
        /// <param name="stringValue">Строковое представление данных в регистре.</param>
        public override void UpdateValue(string stringValue)
        {
            // Unlike the IsChecked setter, this path neither calls OnValueChanged nor updates
            // Parameter.CurrentValueString.
            if (string.IsNullOrEmpty(stringValue))
            {
                this.isChecked = null;
            }
            else
            {
                EnumDataType enumDataType = Parameter.DataType as EnumDataType;
                if (enumDataType != null && enumDataType.Items.Count > 0)
                {
                    // Matching is by the item's StringValue. For example, an item with StringValue
                    // "On" and ValueInRegister 1 turns "On" into true, while an unknown string or
                    // a register value of 2 gives null.
                    EnumItem enumItem = enumDataType.Items.Find((x) => x.StringValue == stringValue);
                    if (enumItem == null || enumItem.ValueInRegister > 1)
                    {
                        this.isChecked = null;
                    }
                    else
                    {
                        switch (enumItem.ValueInRegister)
                        {
                            case 0:
                                this.isChecked = false;
                                break;

                            case 1:
                                this.isChecked = true;
                                break;
                        }
                    }
                }
                else
                {
                    // Without enum items, only the literal strings "1" and "0" are understood, and
                    // anything else, such as "true", gives null.
                    switch (stringValue)
                    {
                        case "1":
                            this.isChecked = true;
                            break;

                        case "0":
                            this.isChecked = false;
                            break;

                        default:
                            this.isChecked = null;
                            break;
                    }
                }
            }
            RaisePropertyChanged("IsChecked");
        }

        protected override ResourceDictionary GetResourceDictionary()
        {
            // A new view instance is created on every call.
            return new CellFlagEditorView();
        }
    }
}
