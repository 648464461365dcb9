namespace Canvas.Common.Model
{
    using System.Collections.Generic;
    using System.Xml;

    /// <summary>
    /// An element of a request's Data: &lt;Name attributes...&gt;Value child nodes...&lt;/Name&gt;.
    /// </summary>
    public class SyncRequestParameter
    {
        public SyncRequestParameter(string name, string value)
        {
            Name = name;
            Value = value;
            Attributes = new List<SyncRequestAttribute>();
            ChildNodes = new List<SyncRequestParameter>();
        }

        public string Name { get; set; }

        public string Value { get; set; }

        public List<SyncRequestAttribute> Attributes { get; private set; }

        public List<SyncRequestParameter> ChildNodes { get; private set; }

        /// <summary>
        /// Renders the parameter, its attributes and its child nodes as an element of doc and
        /// appends it to parent.
        /// </summary>
        public void AddNodeAndAttributes(XmlNode parent, XmlDocument doc)
        {
            XmlNode node = doc.CreateNode(XmlNodeType.Element, "", Name, "");
            if (!string.IsNullOrEmpty(Value))
            {
                node.InnerText = Value;
            }

            foreach (SyncRequestAttribute attribute in Attributes)
            {
                XmlAttribute attr = doc.CreateAttribute(attribute.Name);
                attr.Value = attribute.Value;
                node.Attributes.Append(attr);
            }

            foreach (SyncRequestParameter child in ChildNodes)
            {
                child.AddNodeAndAttributes(node, doc);
            }

            parent.AppendChild(node);
        }
    }
}
