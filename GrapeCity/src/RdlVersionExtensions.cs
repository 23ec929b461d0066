/*
 * Maps the namespace URI of the reader's current node to an RDL schema year, so callers can branch
 * on the schema revision; any namespace not recognized counts as 2005.
 */
using System.Xml;
using GrapeCity.ActiveReports.Rdl;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.
Core.Rdl.Serialization
{
	internal static class RdlVersionExtensions
	{
		public static int RdlVersion(this XmlReader reader)
		{
			switch (ReportSchemas.GetNamespaceUriIdentifier(reader.NamespaceURI))
			{
			case NamespaceUriIdentifier.Rdl2003: return 2003;
			case NamespaceUriIdentifier.Rdl2008: return 2008;
			case NamespaceUriIdentifier.Rdl2010: return 2010;
			default: break;
			}

			return 2005; // default
		}
	}
}
