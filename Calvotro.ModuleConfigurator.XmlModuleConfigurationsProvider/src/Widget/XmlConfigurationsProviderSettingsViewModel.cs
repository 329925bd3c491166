/*
 * Exposes the provider's FullDir for binding. Reads go straight to the provider; each write stores
 * the value on the provider, then raises PropertyChanged and then SettingsChanged.
 */
using System;
using Calvotro.ModuleConfigurator.Common.MVVM;
using Calvotro.ModuleConfigurator.Interfaces;

namespace Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider.Widget
{
    public class XmlConfigurationsProviderSettingsViewModel : ViewModelBase, IConfigurationProviderSettingsViewModel
    {
        private readonly XmlConfigurationsProvider xmlConfigurationsProvider;
        public XmlConfigurationsProviderSettingsViewModel(XmlConfigurationsProvider xmlConfigurationsProvider)
        {
            if (xmlConfigurationsProvider == null) throw new ArgumentNullException("xmlConfigurationsProvider");
            this.xmlConfigurationsProvider = xmlConfigurationsProvider;
        }

        public event Action SettingsChanged;
        public string FullDir
        {
            get { return xmlConfigurationsProvider.FullDir; }
            // Notifies on every assignment, even one that repeats the current value, because no
            // comparison is made.
            set
            {
                xmlConfigurationsProvider.FullDir = value;
                RaisePropertyChanged("FullDir");
                SettingsChanged?.Invoke();
            }
        }
    }
}
