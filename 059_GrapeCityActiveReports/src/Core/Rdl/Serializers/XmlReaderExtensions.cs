/*
 * Maps the namespace URI of the reader's current node to an RDL version year through
 * NamespaceResolver's identifier.
 */
using GrapeCity.ActiveReports.Rdl;
using System.Xml;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
	internal static class XmlReaderExtensions
	{
		public static int RdlVersion(this XmlReader reader)
		{
			switch (NamespaceResolver.GetNamespaceUriIdentifier(reader.NamespaceURI))
			{
				case NamespaceUriIdentifier.Rdl2003:
					return 2003;
				case NamespaceUriIdentifier.Rdl2008:
					return 2008;
				case NamespaceUriIdentifier.Rdl2010:
					return 2010;
				// Any other identifier falls back to 2005.
				default:
					return 2005;
			}
		}
	}
}
