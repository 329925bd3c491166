using System.Windows;
using System.Xml.Serialization;

namespace Calvotro.ModuleConfigurator.Plugins.Common.MeasurementsBrowser.Model
{
    /// <summary>
    /// One element of a measurement browser layout.
    /// </summary>
    public abstract class Item
    {
        [XmlAttribute]
        public HorizontalAlignment HorizontalAlignment { get; set; }
    }
}
