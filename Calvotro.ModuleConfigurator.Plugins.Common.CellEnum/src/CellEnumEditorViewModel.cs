/*
 * Provides an editor for enum-typed cells. UpdateValue rebuilds the choice list from the
 * parameter's data type and selects the entry matching the given string. Setting SelectedEnumItem
 * sends each new choice on through OnValueChanged. GetResourceDictionary supplies the view.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;
using Calvotro.ModuleConfigurator.XmlModuleConfigurationsProviderDataTypes.DataTypes;

namespace Calvotro.ModuleConfigurator.Plugins.Common.CellEnum
{
    [Export(typeof(IPlugin))]
    public class CellEnumEditorViewModel : CellValueEditorBase
    {
        private EnumDataType _enumDataType;

        private string _selectedEnumItem;

        public CellEnumEditorViewModel()
        {
            EnumItemsSource = new List<string>();
        }

        public List<string> EnumItemsSource { get; private set; }

        public string SelectedEnumItem
        {
            get { return _selectedEnumItem; }
            set
            {
                _selectedEnumItem = value;
                // This runs on every assignment, even if the value is unchanged.
                OnValueChanged(_selectedEnumItem);
            }
        }

        public override string Name => "EnumCell";

        public override string ReportValue => _selectedEnumItem;

        public override void UpdateValue(string stringValue)
        {
            _enumDataType = Parameter.DataType as EnumDataType;

            EnumItemsSource = new List<string>();
            // Named items take priority. Without them, the list is every number the bit length can
            // hold, and with no bit length it stays empty.
            if ((_enumDataType != null) && (_enumDataType.Items.Count > 0))
            {
                foreach (var enumItem in _enumDataType.Items.Select(x => x.StringValue))
                {
                    EnumItemsSource.Add(enumItem);
                }
            }
            else
            {
                if (_enumDataType?.BitLength != null)
                {
                    // For example, BitLength 3 gives 1 << 3 = 8 entries, "0" through "7".
                    for (var x = 0; x < (1 << _enumDataType.BitLength.Value); x++)
                    {
                        EnumItemsSource.Add(x.ToString());
                    }
                }
            }

            // A new list each time, raised so the combo box shows the new items.
            RaisePropertyChanged(nameof(EnumItemsSource));

            if (stringValue == null)
            {
                // The field is written directly rather than through SelectedEnumItem, so loading a
                // value never triggers OnValueChanged.
                _selectedEnumItem = null;
            }
            else
            {
                if ((_enumDataType != null) && (_enumDataType.Items.Count > 0))
                {
                    // A string that matches no item clears the selection instead of keeping the
                    // previous one.
                    var enumItem = _enumDataType.Items.Find(x => (x.StringValue == stringValue));
                    _selectedEnumItem = enumItem?.StringValue;
                }
                else
                {
                    // Only exact text matches, so "05" or a number past the range leaves the
                    // selection null.
                    _selectedEnumItem = EnumItemsSource.Find(x => (x == stringValue));
                }
            }

            // This is raised after EnumItemsSource, so listeners get the new list before its
            // selection.
            RaisePropertyChanged(nameof(SelectedEnumItem));
        }

        protected override ResourceDictionary GetResourceDictionary()
        {
            return new CellEnumEditorView();
        }
    }
}
