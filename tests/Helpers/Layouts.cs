using System;
using System.IO;
using System.Linq;
using Calvotro.ModuleConfigurator.Interfaces;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;
using Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider;

namespace Calvotro.ModuleConfigurator.Tests.Helpers
{
    /// <summary>
    /// The shipped layouts, loaded through the provider as the host loads them.
    /// </summary>
    public static class Layouts
    {
        public static string ConfigsFolder => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configs");

        public static IModuleLayout LoadBM61()
        {
            var provider = new XmlConfigurationsProvider(ConfigsFolder);
            return provider.CreateModuleLayout(provider.GetModuleLayoutInfos().Single(x => x.Name == "BM61"));
        }

        public static IParameter Parameter(this IModuleLayout layout, string tag)
        {
            return layout.ParametersGroup.GetAllParametersFromParameterGroup().First(x => x.Tag == tag);
        }

        /// <summary>
        /// A copy of the shipped BM61 layout with one text replaced, in a folder of its own.
        /// </summary>
        public static string CopyOfBM61(string replace = "", string with = "")
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "Include"));
            File.Copy(Path.Combine(ConfigsFolder, "Include", "CommonDataTypes.xml"), Path.Combine(folder, "Include", "CommonDataTypes.xml"));
            var path = Path.Combine(folder, "BM61.xml");
            var text = File.ReadAllText(Path.Combine(ConfigsFolder, "BM61.xml"));
            File.WriteAllText(path, replace.Length == 0 ? text : text.Replace(replace, with));
            return path;
        }

        /// <summary>
        /// A register of the layout provider holding the given bytes.
        /// </summary>
        public static XmlRegister Register(int address, params byte[] content)
        {
            var register = new XmlRegister(address, content.Length, ERegisterAccessMode.ReadWrite);
            content.CopyTo(register.Content, 0);
            return register;
        }
    }
}
