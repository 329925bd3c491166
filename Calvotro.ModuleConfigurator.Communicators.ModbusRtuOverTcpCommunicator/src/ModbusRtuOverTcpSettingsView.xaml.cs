/*
 * Code-behind for a XAML resource dictionary, which the settings widget returns as a new instance
 * from GetResourceDictionary.
 */
using System.Windows;

namespace Calvotro.ModuleConfigurator.Communicators.ModbusRtuOverTcpCommunicator
{
    /// <summary>
    /// Логика взаимодействия для ModbusRtuOverTcpSettingsView.xaml
    /// </summary>
    public partial class ModbusRtuOverTcpSettingsView : ResourceDictionary
    {
        public ModbusRtuOverTcpSettingsView()
        {
            // Loads the entries declared in the matching XAML into this dictionary.
            InitializeComponent();
        }
    }
}
