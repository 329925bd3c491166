using System.Xml.Serialization;

namespace Calvotro.ModuleConfigurator.Plugins.Common.MeasurementsBrowser.Model
{
    /// <summary>
    /// A value read from the module: its register address (hex), the layout's data type and
    /// format names, and how it is shown.
    /// </summary>
    public class MeasurementParameter : Item
    {
        [XmlAttribute]
        public string Address { get; set; }

        [XmlAttribute]
        public string DataType { get; set; }

        [XmlAttribute]
        public string Format { get; set; }

        [XmlAttribute]
        public string Description { get; set; }

        [XmlAttribute]
        public EViewType ViewType { get; set; }
    }

    public enum EViewType
    {
        BlackTextBox,
        WhiteTextBox,
        RedLed,
        OrangeLed,
        GreenLed
    }
}
