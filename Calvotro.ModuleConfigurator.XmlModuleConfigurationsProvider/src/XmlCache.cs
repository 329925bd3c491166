/*
 * Keeps a tag ID with its list of tag items and exposes that list two ways: directly, and as one
 * semicolon-joined string that the TagItems property reads and writes. CacheStorageItem pairs a
 * tag with a value, both mapped to XML attributes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;

namespace Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider
{
    public class XmlCache : IXmlCache
    {
        private List<string> tagItems;

        /// <summary>
        /// Returns the live list, so edits made through it show up in TagItems.
        /// </summary>
        public List<string> GetTagItems()
        {
            return tagItems;
        }

        public XmlCache()
        {
            tagItems = new List<string>();
        }

        public string TagID { get; set; }

        public string TagItems { get { return string.Join(";", tagItems); }
                                 // Splitting undoes the join: "a;b" gives two items, but an empty
                                 // string gives one empty item rather than an empty list.
                                 set { tagItems = value.Split(';').ToList(); } }

    }

    public class CacheStorageItem
    {
        
        [XmlAttribute("tag")]
        public string Tag { set; get; }

        [XmlAttribute("value")]
        public string BinaryValue { set; get; } 
    }
}
