/*
 * Creates the XML configurations provider and its settings view model when the widget is
 * constructed, and hands them out through the settings-widget interface. The main directory is
 * Configs next to the executing assembly. Extra directories come from xmlpath arguments on the
 * command line, and only when /service is also among the arguments.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Calvotro.ModuleConfigurator.Interfaces;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;

namespace Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider.Widget
{
    public class XmlConfigurationsProviderWidget : IConfigurationProviderSettingsWidget
    {
        private readonly XmlConfigurationsProvider provider;
        private readonly XmlConfigurationsProviderSettingsViewModel settingsViewModel;

        public XmlConfigurationsProviderWidget()
        {
            var commandLineArgs = Environment.GetCommandLineArgs();
            // Arguments are trimmed of spaces before comparison, so " /service " still counts.
            var isService = commandLineArgs.Select(arg => arg.Trim(' ')).Contains("/service");
            var lists=new List<string>();
            foreach (var str in commandLineArgs)
            {
                // With /service present, an argument xmlpath=cfg adds the full path of cfg
                // resolved against the current directory; without /service, every xmlpath argument
                // is ignored.
                if (str.StartsWith("xmlpath") && isService) lists.Add(GetAdditionalDirPath(str));
            }
            // получаем путь к рабочему каталогу программы
            var exePath=System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
            var uri = new UriBuilder(exePath);
            // CodeBase is a URI, so the path part is taken and unescaped, turning %20 back into
            // spaces before the directory name is extracted.
            var path = Uri.UnescapeDataString(uri.Path);
            var workDir = Path.GetDirectoryName(path)+@"\Configs";
             
            provider = new XmlConfigurationsProvider(workDir,lists.ToArray());
            settingsViewModel = new XmlConfigurationsProviderSettingsViewModel(provider);
        }

        public ResourceDictionary ResourceDictionary
        {
            // Each read creates a new view instance.
            get
            { return new XmlConfigurationsProviderSettingsView(); }
        }

        public IModuleLayoutsProvider ConfigurationProvider
        {
            get
            { return provider; }
        }

        public IConfigurationProviderSettingsViewModel ConfigurationProviderSettingsViewModel
        {
            get
            { return settingsViewModel; }
        }

        public void SetVisualController(IVisualController visualController)
        {
            provider.SetVisualController(visualController);
        }

        private string GetAdditionalDirPath(string argument)
        {
            // Splits at the first = only, so a path that itself contains = stays whole.
            var addPath = argument.Split(new[] { '=' }, 2)[1].Trim(' ');
            return Path.GetFullPath(addPath);
        }

    }
}
