/*
 * Edits a fault-type bit mask whose parameter data type is a union of enum fields, showing one
 * checkbox item per union key. UpdateValue builds the item list on its first call and then sets
 * each item's check state from the parameter's current value. Setting an item's IsChecked calls
 * ParseValue, which folds every item's state back into the value through IntroduceValue and
 * reports it with OnValueChanged. Items and unionDataType.Values are matched by position, so their
 * order must agree. Bulk commands use UpdateCheckWithoutParse so that ParseValue runs only once.
 */
namespace Calvotro.ModuleConfigurator.Plugins.MK32.MK32CellFaultMaskEditor
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    using Calvotro.ModuleConfigurator.Common.MVVM;
    using Calvotro.ModuleConfigurator.Interfaces.Plugins;
    using Calvotro.ModuleConfigurator.XmlModuleConfigurationsProviderDataTypes.DataTypes;

    /// <summary>
    ///     Представление маски типов неисправностей ячейки.
    /// </summary>
    [Export(typeof(IPlugin))]
    public class MK32CellFaultMaskEditorViewModel : CellValueEditorBase
    {
        /// <summary>
        ///     Объединение данных, описывающих неисправности ячейки.
        /// </summary>
        private UnionDataType unionDataType;

        /// <summary>
        ///     Инициализирует новый экземпляр класса <see cref="MK32CellFaultMaskEditorViewModel"/>.
        /// </summary>
        public MK32CellFaultMaskEditorViewModel()
        {
            // The command parameter must be the Popup itself, because the command closes it by
            // clearing IsOpen.
            ClosePopupCommand = new RelayCommand<Popup>(p => p.IsOpen = false);
            CheckAllCommand = new RelayCommand(() =>
                {
                    // Using UpdateCheckWithoutParse instead of the IsChecked setter stops each
                    // item from calling ParseValue, so the single call after the loop writes all
                    // fields at once. This relies on Items having been built by UpdateValue.
                    Items.ForEach(x => x.UpdateCheckWithoutParse(true));
                    ParseValue();
                });

            UnCheckAllCommand = new RelayCommand(() =>
                {
                    Items.ForEach(x => x.UpdateCheckWithoutParse(false));
                    ParseValue();
                });
        }
        
        /// <summary>
        ///     Команда, закрывающая выпадающий список.
        /// </summary>
        public ICommand ClosePopupCommand { get; set; }

        /// <summary>
        ///     Команда, выбирающая все пункты выпадающего списка.
        /// </summary>
        public ICommand CheckAllCommand { get; set; }

        /// <summary>
        ///     Команда, снимающая выбор со всех пунктов выпадающего списка.
        /// </summary>
        public ICommand UnCheckAllCommand { get; set; }

        /// <summary>
        ///     Текст для свёрнутого комбобокса, составленный из значений рассчитанных параметров.
        /// </summary>
        public string ValueText
        {
            get
            {
                StringBuilder result = new StringBuilder(32);

                // A missing value shows a placeholder instead of being decoded.
                if (Parameter.CurrentValue == null)
                {
                    result.Append("<" + Properties.Resources.NoValue + ">");
                    return result.ToString();
                }

                // A zero mask returns an empty string here, whereas ValueTextFullInfo shows the
                // NoItems text for the same case.
                if (Convert.ToInt64(Parameter.CurrentValue) == 0)
                {
                    return result.ToString();
                }

                // Each enum field extracts its own part of the whole value, and only fields that
                // convert to true are listed. For example, with fields A and B set the text is "A;
                // B; ".
                foreach (EnumDataType value in unionDataType.Values)
                {
                    object enumElementValue = value.ExtractValue(Parameter.CurrentValue);
                    if (Convert.ToBoolean(enumElementValue))
                    {
                        result.AppendFormat("{0}; ", value.ConvertToString(enumElementValue, Parameter.Format));
                    }
                }

                return result.ToString();
            }
        }

        /// <summary>
        ///     Полный текст для свёрнутого комбобокса, составленный из значений рассчитанных и нерассчитанных параметров.
        /// </summary>
        public string ValueTextFullInfo
        {
            get
            {
                StringBuilder result = new StringBuilder(32);

                if (Parameter.CurrentValue == null)
                {
                    result.Append("<" + Properties.Resources.NoValue + ">");
                    return result.ToString();
                }

                if (Convert.ToInt64(Parameter.CurrentValue) == 0)
                {
                    result.Append(Properties.Resources.NoItems);
                    return result.ToString();
                }

                // This text comes from the items' check states rather than from decoding the
                // value, so it lists item names, each followed by "; " and a line break.
                foreach (Mk32CellFaultMaskItem value in Items.Where(item => item.IsChecked))
                {
                    result.AppendFormat("{0}; ", value.Name);
                    result.AppendLine();
                }

                return result.ToString();
            }
        }

        /// <summary>
        ///     Пункты выпадающего списка.
        /// </summary>
        public List<Mk32CellFaultMaskItem> Items { get; private set; }

        /// <summary>
        ///     Значение для отчёта.
        /// </summary>
        public override string ReportValue => ValueText;
        
        /// <summary>
        ///     Представление в списке плагинов.
        /// </summary>
        public override string Name => "MK32CellFaultMask";

        /// <summary>
        ///     Заполняет коллекцию плагина выбранными элементами.
        /// </summary>
        /// <param name="stringValue">Строка величины базового типа.</param>
        public override void UpdateValue(string stringValue)
        {
            // The data type is read again on every call. If it is not a UnionDataType, the list
            // stays empty.
            unionDataType = Parameter.DataType as UnionDataType;
            // Items is built only once, so later calls keep the same item objects that the view is
            // bound to.
            if (Items == null)
            {
                Items = new List<Mk32CellFaultMaskItem>();

                if (unionDataType != null)
                {
                    foreach (string key in unionDataType.Keys)
                    {
                        // Each item receives ParseValue, so toggling its check recomputes the
                        // parameter.
                        Items.Add(new Mk32CellFaultMaskItem(ParseValue) { Name = key });
                    }
                }
            }

            // For a non-empty string, the check states come from Parameter.CurrentValue and not
            // from stringValue. Items[i] is paired with the i-th field, which requires Keys and
            // Values to be enumerated in the same order.
            if (!string.IsNullOrEmpty(stringValue))
            {
                int i = 0;
                if (unionDataType != null)
                {
                    foreach (EnumDataType item in unionDataType.Values)
                    {
                        Items[i].UpdateCheckWithoutParse(Convert.ToBoolean(item.ExtractValue(Parameter.CurrentValue)));
                        ++i;
                    }
                }
            }
            else
            {
                // An empty or null string clears every check without writing anything back to the
                // parameter.
                Items.ForEach(x => x.UpdateCheckWithoutParse(false));
            }

            // Both summary texts depend on the value and the checks, so the view is told to read
            // them again.
            RaisePropertyChanged("ValueText");
            RaisePropertyChanged("ValueTextFullInfo");
        }

        /// <summary>
        ///     Записывает выбранные параметры в строку.
        /// </summary>
        private void ParseValue()
        {
            // Each IntroduceValue call starts from the previous result, beginning with the current
            // value, and merges one field into it.
            var result = Parameter.CurrentValue;
            int i = 0;
            foreach (EnumDataType item in unionDataType.Values)
            {
                // The 1 or 0 is converted to the union's base type so the field value matches the
                // underlying integer type.
                result = item.IntroduceValue(Items[i].IsChecked ? Convert.ChangeType(1, unionDataType.GetBaseType()) : Convert.ChangeType(0, unionDataType.GetBaseType()), result);
                ++i;
            }

            OnValueChanged(result.ToString());
        }

        /// <summary>
        ///     Загружает XAML разметку плагина в <see cref="ResourceDictionary"/>.
        /// </summary>
        /// <returns>
        ///     Разметка плагина.
        /// </returns>
        protected override ResourceDictionary GetResourceDictionary()
        {
            // Each call creates a new dictionary instance.
            return new MK32CellFaultMaskEditorView();
        }
    }
}
