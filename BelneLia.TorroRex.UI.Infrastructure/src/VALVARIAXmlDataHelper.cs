using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Small helpers for XML fragments kept as strings. Elements are created in the helper's own
    /// document, so they can be appended to each other.
    /// </summary>
    public class VALVARIAXmlDataHelper
    {
        private readonly XmlDocument _document = new XmlDocument();

        /// <summary>
        /// Parses the text and returns its root element, or null when it is no XML.
        /// </summary>
        public XmlElement ParseElement(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }
            try
            {
                _document.LoadXml(xml);
            }
            catch (XmlException)
            {
                return null;
            }
            return _document.DocumentElement;
        }

        public XmlElement CreateElement(string name)
        {
            return _document.CreateElement(name);
        }

        /// <summary>
        /// Writes the element as indented XML without a declaration.
        /// </summary>
        public string ExportFormatXmlString(XmlElement element)
        {
            var settings = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true };
            using (var text = new StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(text, settings))
                {
                    element.WriteTo(writer);
                }
                return text.ToString();
            }
        }

        /// <summary>
        /// The first child with the name, or null.
        /// </summary>
        public XmlNode GetSubNodeByName(XmlNode node, string name)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name == name)
                {
                    return child;
                }
            }
            return null;
        }

        /// <summary>
        /// The children with the name, in document order.
        /// </summary>
        public List<XmlNode> GetSubNodesByName(XmlNode node, string name)
        {
            var nodes = new List<XmlNode>();
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name == name)
                {
                    nodes.Add(child);
                }
            }
            return nodes;
        }

        /// <summary>
        /// The attribute's value, or null when the node has no such attribute.
        /// </summary>
        public string GetAttributesValue(XmlNode node, string name)
        {
            if (node == null || node.Attributes == null)
            {
                return null;
            }
            XmlAttribute attribute = node.Attributes[name];
            return attribute == null ? null : attribute.Value;
        }
    }
}
