using System.Collections;
using System.Xml;

namespace LMView
{
    /// <summary>
    /// One XML document, loaded once from the reader it is given, whose nodes are then read by
    /// name as often as needed.
    /// </summary>
    public class ReadXMLFile
    {
        private XmlDocument xmlDocument = new XmlDocument();

        public ReadXMLFile(XmlReader xmlReader)
        {
            xmlDocument.Load(xmlReader);
        }

        /// <summary>
        /// The text of the first child element named sChild under the first element named sNode,
        /// or null when there is none.
        /// </summary>
        public string ReadNodeValue(string sNode, string sChild)
        {
            XmlNode node = xmlDocument.GetElementsByTagName(sNode)[0];
            XmlElement child = (node == null) ? null : node[sChild];
            return (child == null) ? null : child.InnerText;
        }

        /// <summary>
        /// The texts of every child element named sChild under every element named sNode, in
        /// document order.
        /// </summary>
        public ArrayList ReadNodeValues(string sNode, string sChild)
        {
            ArrayList arrValues = new ArrayList();
            foreach (XmlNode node in xmlDocument.GetElementsByTagName(sNode))
                foreach (XmlNode child in node.ChildNodes)
                    if (child.Name == sChild)
                        arrValues.Add(child.InnerText);
            return arrValues;
        }
    }
}
