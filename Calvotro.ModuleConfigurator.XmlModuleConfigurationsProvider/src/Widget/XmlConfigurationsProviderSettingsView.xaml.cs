/*
 * Code-behind for the settings view. The folder button opens a WinForms folder picker preset to
 * the view model's FullDir and writes the chosen path back only when the dialog returns OK.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Control = System.Windows.Controls.Control;

namespace Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider.Widget
{
    public partial class XmlConfigurationsProviderSettingsView
    {
        public XmlConfigurationsProviderSettingsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads the view model from the clicked control's Tag, so that Tag must hold an
        /// XmlConfigurationsProviderSettingsViewModel or the cast throws.
        /// </summary>
        private void openDir_btnClick(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog folderDialog = new FolderBrowserDialog {SelectedPath =
                ((XmlConfigurationsProviderSettingsViewModel) ((Control) sender).Tag).FullDir};
            if (folderDialog.ShowDialog() == DialogResult.OK)
            {
                ((XmlConfigurationsProviderSettingsViewModel) ((Control) sender).Tag).FullDir = folderDialog.SelectedPath;
            }
        }
    }
}
