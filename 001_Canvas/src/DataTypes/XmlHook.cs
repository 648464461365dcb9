using System;
using System.Xml;
using Canvas.Common.Enumeration;

namespace Canvas.DataTypes
{
    public static class XmlHook
    {
        /// <summary>
        /// NewAtribute compares attribute names to this value after upper-casing them, so "type"
        /// and "Type" also match.
        /// </summary>
        public static string RequestType
        {
            get { return "TYPE"; }
        }

        /// <summary>
        /// Returns the attribute value of given node; empty when the node has no such attribute.
        /// </summary>
        /// <param name="Node">XmlNode</param>
        /// <param name="AttributeName">Attribute name.</param>
        /// <returns></returns>
        public static string GetAttributeValue(XmlNode Node,string AttributeName)
        {
            try
            {
                XmlAttribute attr = Node.Attributes[AttributeName];
                return attr != null ? attr.Value : string.Empty;
            }
            catch(Exception)
            {
                return string.Empty;
            }
        }


        /// <summary>
        /// Gets Node data.( Only Text ). Empty when the document has no such node.
        /// </summary>
        /// <param name="XMLDoc">parent XmlDocument</param>
        /// <param name="NodeName">Name of the Node</param>
        /// <returns>String</returns>
        public static string GetNodeInnerText(XmlDocument XMLDoc,string NodeName)
        {
            try
            {
                XmlNode node = XMLDoc.SelectSingleNode(NodeName);
                return node != null ? node.InnerText : string.Empty;

            }
            catch(Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        ///  Create a  new attribute.
        /// </summary>
        /// <param name="XMLDom">XmlDocument</param>
        /// <param name="Name">Name of the Attribute.</param>
        /// <param name="Value">Value of teh </param>
        /// <returns></returns>
        public static XmlAttribute NewAtribute(this XmlDocument XMLDom, string Name, string Value)
        {
            // valueOnly is false here, so an attribute named TYPE gets its value converted.
            return NewAtribute(XMLDom, Name, Value, false);
        }

        /// <summary>
        /// For a TYPE attribute with valueOnly false, Value must be a REQUEST_TYPE member name
        /// (case-sensitive) or a numeric string; otherwise Enum.Parse throws ArgumentException. For
        /// example, "FORMS" is written as the integer value of REQUEST_TYPE.FORMS.
        /// </summary>
        public static XmlAttribute NewAtribute(this XmlDocument XMLDom, string Name, string Value, bool valueOnly)
        {
            // Created with an empty namespace URI.
            XmlAttribute attr = (XmlAttribute)XMLDom.CreateNode(XmlNodeType.Attribute, Name, "");

            if ((!valueOnly) && (XmlHook.RequestType == Name.ToUpper()))
            {
                var type = (int)Enum.Parse(typeof(REQUEST_TYPE), Value);
                attr.Value = Convert.ToString(type);
            }

            else
                attr.Value = Value;
            return attr;
        }
    }
}
