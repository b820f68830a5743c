// Stand-in for the outside library CWGenericBase: FDT XML documents whose XPath knows the prefixes
// x: (the document's own namespace), fdt: (FDT data types) and one more prefix given at creation.
using System.Xml;

namespace CWGenericBase
{
    public class XmlFdtDocument : XmlDocument
    {
        private readonly string m_Prefix;
        private readonly string m_Namespace;

        public XmlFdtDocument() { }
        public XmlFdtDocument(string prefix, string namespaceuri)
        {
            m_Prefix = prefix;
            m_Namespace = namespaceuri;
        }

        public new XmlNode SelectSingleNode(string xpath)
        {
            return base.SelectSingleNode(xpath, CreateManager(this, m_Prefix, m_Namespace));
        }

        internal static XmlNamespaceManager CreateManager(XmlDocument doc, string prefix, string namespaceuri)
        {
            var nsm = new XmlNamespaceManager(doc.NameTable);
            nsm.AddNamespace("x", doc.DocumentElement?.NamespaceURI ?? "");
            nsm.AddNamespace("fdt", "x-schema:FDTDataTypesSchema.xml");
            if (!string.IsNullOrEmpty(prefix))
            {
                nsm.AddNamespace(prefix, namespaceuri);
            }
            return nsm;
        }

        /// <summary>name may carry a prefix declared in the document (e.g. "fdt:busCategory").</summary>
        public static string GetAttributeValue(XmlElement element, string name, string defaultvalue)
        {
            XmlAttribute attribute;
            int colon = name.IndexOf(':');
            if (colon > 0)
            {
                attribute = element.Attributes[name.Substring(colon + 1), element.GetNamespaceOfPrefix(name.Substring(0, colon))];
            }
            else
            {
                attribute = element.Attributes[name];
            }
            return attribute != null ? attribute.Value : defaultvalue;
        }
    }

    /// <summary>XPath look-ups (x:, fdt:) over an XML string.</summary>
    public class XmlSeeker
    {
        private readonly XmlDocument m_Document = new XmlDocument { XmlResolver = null };
        public XmlSeeker(string xml)
        {
            m_Document.LoadXml(xml);
        }
        public XmlNode SelectSingleNode(string xpath)
        {
            return m_Document.SelectSingleNode(xpath, XmlFdtDocument.CreateManager(m_Document, null, null));
        }
    }
}
