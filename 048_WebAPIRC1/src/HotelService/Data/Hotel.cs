using System.Web;
using System.Xml.Serialization;

namespace HotelService.Data {
  [XmlRoot("Offer")]
  public class Hotel {
    public int? HotelId { get; set; }

    [XmlElement("Name")]
    public string Bezeichnung { get; set; }
    public int Sterne { get; set; }
  }
}
