/*
 * Groups child items one under another, in document order. Any of the five item kinds can appear
 * as a child element named after its type. MinWidth and MaxWidth are 0 when their attributes are
 * absent.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calvotro.ModuleConfigurator.Plugins.Common.MeasurementsBrowser.Model
{
    /// <summary>
    /// A framed group of items, one under another.
    /// </summary>
    public class Block : Item
    {
        [XmlElement(typeof(Block)), XmlElement(typeof(StackPanel)), XmlElement(typeof(Header)), XmlElement(typeof(MeasurementParameter)), XmlElement(typeof(Array))]
        public List<Item> Items { get; set; } = new List<Item>();

        [XmlAttribute]
        public double MinWidth { get; set; }

        [XmlAttribute]
        public double MaxWidth { get; set; }
    }
}
