/*
 * Holds the descriptive data for one module configuration file: name, description, icon, file
 * name, version text, equipment category, signature status and whether it is a dev file, plus its
 * communications list. Every property is settable, and the full constructor only fills them in.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;

namespace Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider
{
    public class XmlModuleConfigurationInfo : IModuleLayoutInfo
    {
        internal List<XmlCommunicationInfo> InternalCommunications = new List<XmlCommunicationInfo>();

        /// <summary>
        /// Leaves every property at its default, so EquipmentName stays null instead of getting the
        /// no-category text.
        /// </summary>
        public XmlModuleConfigurationInfo() { }

        [Localizable(true)]
        public XmlModuleConfigurationInfo(
            string name, 
            string description,
            object icon, 
            string fileName, 
            string xmlVersion,
            bool signatureIsValid,
            string equipmentName,
            bool isDevXml = false)
        {
            Name = name;
            Description = description;
            IconName = icon;
            FileName = fileName;
            Version = xmlVersion;
            SignatureIsValid = signatureIsValid;
            IsDevXml = isDevXml;
            // A null or empty equipment name is replaced by the localized NoCategory string, so
            // every configuration built this way falls into some category.
            EquipmentName = string.IsNullOrEmpty(equipmentName) ? Properties.Resources.NoCategory : equipmentName;
        }

        public string FileName { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public object IconName { get; set; }
        public string Version { get; set; }
        public string EquipmentName { get; set; }
        public bool SignatureIsValid { get; set; }
        public bool IsDevXml { get; set; }

        public IEnumerable<ICommunicationInfo> Communications
        {
            get { return InternalCommunications; }
        }

        public ICommunicationInfo SelectedCommunication { get; set; }
    }
}
