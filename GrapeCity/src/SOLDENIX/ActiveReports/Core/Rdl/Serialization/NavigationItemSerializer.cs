/*
 * Reads and writes a navigation item, which may carry an embedded report item, a reference string,
 * or both. Reading sends each child element by name to the matching property. Writing first emits
 * the embedded item through the surrogate that the context finds for it, and then writes the
 * reference.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System.Xml;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	internal sealed class NavigationItemSerializer : ReportElementSerializer<NavigationItem>
    {
        public NavigationItemSerializer(RdlSerializationContext manager)
            : base(manager, "NavigationItem")
        {
        }

        protected override void ReadProperties2(RdlXmlReader reader, NavigationItem element)
        {
            ReadItemProperties(reader, element, (nav, read, serializer) =>
            {
                switch(read.LocalName)
                {
                    case "ReportItemReference":
                        nav.ReportItemReference = read.ReadString();
                        break;

                    case "ReportItem":
                        // The embedded item is read through the surrogate registered for
                        // ReportItem, using the current element name.
                        var item = serializer.ReadSurrogateNamed<ReportItem>(read.LocalName, read);
                        // A null result leaves any ReportItem already set in place instead of
                        // clearing it.
                        if (item != null)
                            nav.ReportItem = item;
                        break;
                    default:
                        return false;
                }
                return true;
            }, null);
        }

        protected override void WriteProperties2(XmlWriter writer, NavigationItem element)
        {
            WriteObjectElement(writer, "NavigationItem", element, (wri, nav, serializer) =>
            {
                if (nav.ReportItem != null)
                {
                    // The surrogate is looked up from the item itself; if none is found, the
                    // null-conditional call does nothing and the item is left out of the output.
                    serializer.Manager2.Surrogates.GetSurrogate(nav.ReportItem)?.Write(nav.ReportItem, wri);
                }
                // This is written whether or not ReportItem was emitted, so both forms can appear
                // side by side in one NavigationItem.
                wri.WriteElementString("ReportItemReference", nav.ReportItemReference);
            });
        }
    }
}
