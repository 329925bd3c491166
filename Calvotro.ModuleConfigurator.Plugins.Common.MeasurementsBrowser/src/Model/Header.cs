/*
 * A header has a size level (Min, Middle or Max) and a text in which Array copies replace 'var1'.
 */
using System.Xml.Serialization;

namespace Calvotro.ModuleConfigurator.Plugins.Common.MeasurementsBrowser.Model
{
    public class Header : Item
    {
        [XmlAttribute]
        public EHeaderSize Size { get; set; }

        [XmlAttribute]
        public string Text { get; set; }
    }

    public enum EHeaderSize
    {
        Min,
        Middle,
        Max
    }
}
