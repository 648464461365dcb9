using System.Collections.Generic;
using System.Xml.Serialization;

namespace Canvas.BusinessLayer.Model
{
    /// <summary>
    /// The plan limits the server sends with error 5100, read with Helpers.ConvertXMLToObject:
    /// &lt;Freemium IsAdmin LosingUsers LosingFeatures AdminName&gt;&lt;Features&gt;&lt;Feature Description/&gt;*&lt;/Features&gt;&lt;/Freemium&gt;.
    /// The flags are 1 or 0.
    /// </summary>
    [XmlRoot("Freemium")]
    public class FreemiumModel
    {
        [XmlAttribute]
        public int IsAdmin { get; set; }

        [XmlAttribute]
        public int LosingUsers { get; set; }

        [XmlAttribute]
        public int LosingFeatures { get; set; }

        [XmlAttribute]
        public string AdminName { get; set; }

        [XmlArray("Features")]
        [XmlArrayItem("Feature")]
        public List<Feature> Features { get; set; } = new List<Feature>();
    }

    /// <summary>
    /// A feature the account loses on the free plan.
    /// </summary>
    public class Feature
    {
        [XmlAttribute]
        public string Description { get; set; }
    }
}
