using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
  /// <summary>
  /// NamespaceIgnoringXmlReader is a subclass of the System.Xml.XmlTextReader that is specialized 
  /// for use by the XmlDataProvider.  It eliminates namespace qualification that usually occurs
  /// when using the XmlWriter.
  /// </summary>
  internal class NamespaceIgnoringXmlReader : XmlTextReader
    {
        /// <summary>
        /// Construct a NamespaceIgnoringXmlReader object from a TextReader
        /// </summary>
        public NamespaceIgnoringXmlReader(TextReader reader) : base(reader)
        {
            // With no resolver, external DTDs and entities are not fetched while parsing.
            XmlResolver = null;
        }

        /// <summary>
        /// Construct a NamespaceIgnoringXmlReader object from a Stream
        /// </summary>
        public NamespaceIgnoringXmlReader(Stream stream) : base(stream)
        {
            XmlResolver = null;
        }

        /// <summary>
        /// Overrides the XmlTextReader.NamespaceURI property and eliminates
        /// any Namespace information before returning the namespace URI
        /// </summary>
        public override string NamespaceURI
        {
            // Every node reports an empty namespace, so XPath queries match elements by local name
            // without needing prefixes.
            get { return string.Empty; }
        }

        /// <summary>
        /// Overrides the XmlTextReader.Name property so users can
        /// call Name to get the nodes name without having to parse out the
        /// namespace and it's prefix.
        /// </summary>
        public override String Name
        {
            // Name returns only the local part, so "ns:item" is seen as "item".
            get { return LocalName; }
        }

        /// <summary>
        /// Overrides the property XmlTextReader.Prefix to remove the 
        /// XML Namespace information from the prefix before returning the prefix.
        /// </summary>
        public override String Prefix
        {
            get { return string.Empty; }
        }
    }
}
