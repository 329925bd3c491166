using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calvotro.ModuleConfigurator.Plugins.Common.MeasurementsBrowser.Model
{
    /// <summary>
    /// A measurement browser layout, read from a parameter's AdditionalInfo.
    /// </summary>
    public class MeasurementBrowser
    {
        [XmlElement(typeof(Block)), XmlElement(typeof(StackPanel)), XmlElement(typeof(Header)), XmlElement(typeof(MeasurementParameter)), XmlElement(typeof(Array))]
        public List<Item> Items { get; set; } = new List<Item>();
    }
}
