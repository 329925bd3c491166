using Calvotro.ModuleConfigurator.Common.MVVM;

namespace Calvotro.ModuleConfigurator.Plugins.MK32.MK32CellFaultMaskEditor
{
    using System;

    /// <summary>
    ///     Пункт выпадающего списка, представляющий тип неисправности ячейки.
    /// </summary>
    public class Mk32CellFaultMaskItem : ViewModelBase
    {
        /// <summary>
        ///     Действие, расчитывающее значения параметра объекта.
        /// </summary>
        private readonly Action parseValue;

        /// <summary>
        ///     выбран ли пункт выпадающего списка.
        /// </summary>
        private bool isChecked;

        /// <summary>
        ///     Инициализирует новый экземпляр класса <see cref="Mk32CellFaultMaskItem"/>.
        /// </summary>
        /// <param name="parseValue">Действие, расчитывающее значения параметра объекта.</param>
        public Mk32CellFaultMaskItem(Action parseValue)
        {
            // This action is called on every user change of IsChecked and must not be null.
            this.parseValue = parseValue;
        }

        /// <summary>
        ///     Gets or sets a value indicating whether checked.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return this.isChecked;
            }

            // The setter is used by the checkbox binding, so a user click recalculates the whole
            // parameter value.
            set
            {
                this.isChecked = value;
                this.RaisePropertyChanged("IsChecked");
                this.parseValue.Invoke();
            }
        }

        /// <summary>
        /// Наименование элемента.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Обновляет свойство <see cref="IsChecked"/> без расчета параметра.
        /// </summary>
        /// <param name="isChecked">
        /// Выбран элемент или нет.
        /// </param>
        public void UpdateCheckWithoutParse(bool isChecked)
        {
            // Used for bulk and load-time updates: the view is notified, but the parameter value
            // is not rewritten, which avoids one write per item and avoids writing while loading.
            this.isChecked = isChecked;
            this.RaisePropertyChanged("IsChecked");
        }
    }
}
