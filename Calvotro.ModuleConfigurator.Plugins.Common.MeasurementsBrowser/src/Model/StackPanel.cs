/*
 * Layout item holding an ordered list of child items, which the XML serializer reads recursively,
 * so panels can nest inside panels.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calvotro.ModuleConfigurator.Plugins.Common.MeasurementsBrowser.Model
{
    /// <summary>
    /// Items side by side in one line.
    /// </summary>
    public class StackPanel : Item
    {
        /// <summary>
        /// Each XmlElement maps an element name to one Item subtype; elements of any other name are
        /// not read into Items.
        /// </summary>
        [XmlElement(typeof(Block)), XmlElement(typeof(StackPanel)), XmlElement(typeof(Header)), XmlElement(typeof(MeasurementParameter)), XmlElement(typeof(Array))]
        public List<Item> Items { get; set; } = new List<Item>();
    }
}
