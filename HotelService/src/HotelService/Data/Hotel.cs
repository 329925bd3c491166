/*
 * Hotel record mapped for XML serialization under an Offer root.
 */
using System.Xml.Serialization;

namespace HotelService.Data
{
    [XmlRoot("Offer")]
    public class Hotel
    {
        public int? HotelId { get; set; }
        /// <summary>
        /// Serialized as a Name element.
        /// </summary>
        [XmlElement("Name")]
        public string Bezeichnung { get; set; }
        public int Sterne { get; set; }
    }
}
