/*
 * Gathers shared string constants for XML element names, plus the namespace URI and the file path
 * of the layout schema.
 */
using System.IO;

namespace Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider
{
    public static class XmlConstants
    {
        public const string ModuleLayout = "ModuleLayout";
        public const string Model = "Model";
        public const string Icon = "Icon";
        public const string EquipmentName = "EquipmentName";
        public const string Interface = "Interface";
        public const string Address = "Address";
        public const string RefreshPeriod = "RefreshPeriod";
        public const string RequestTimeout = "RequestTimeout";
        public const string FirmWareTagName = "FirmWareTagName";
        public const string ModuleNumberTagName = "ModuleNumberTagName";
        public const string Signature = "Signature";
        public const string XsdSchemaUrl = @"http://tempuri.org/ModuleTuningLayout.xsd";
        /// <summary>
        /// This is readonly rather than const because Path.Combine runs at run time and picks the
        /// platform's separator. The result is relative, so it resolves against the process's
        /// current directory.
        /// </summary>
        public static readonly string XsdSchemaFilePath = Path.Combine("configs", "ModuleTuningLayout.xsd");
    }
}
