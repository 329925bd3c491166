/*
 * Returns a manager whose department points back to her, forming an object cycle. The data
 * contract on Abteilung renames Bezeichnung and hides Budget from XML and JSON.
 */
using System;
using System.Web.Http;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace WebAPI_RC1.Controllers {
  public class Mitarbeiter {
    public String Name { get; set; }
    public Abteilung Abteilung { get; set; }
  }

  [DataContract]
  public class Abteilung {

    [DataMember(Name = "AbteilungsName", IsRequired = true)]
    public String Bezeichnung { get; set; }

    [DataMember]
    public Mitarbeiter Manager { get; set; }

    [XmlIgnore]
    [Newtonsoft.Json.JsonIgnore]
    public String Budget { get; set; }
  }

  public class EmpController : ApiController {
    public Mitarbeiter GetManagerOfDudy() {
      var m = new Mitarbeiter();
      m.Name = "Susi Sorglos";
      m.Abteilung = new Abteilung() { Bezeichnung = "Management" };
      // This back-reference closes the cycle m → Abteilung → Manager → m.
      m.Abteilung.Manager = m;
      return m;
    }
  }
}
