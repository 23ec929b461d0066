/*
 * Reads and writes the Slider and NavigationItem children of a CoverFlow element. Each child is
 * handed to its own serializer through ReadChild and WriteChild on the base ElementSerializer.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System.Xml;
using System.Xml.Linq;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal sealed class CoverFlowSerializer : ElementSerializer<CoverFlow>
    {
        public CoverFlowSerializer(SerializationContext manager) : base(manager, nameof(CoverFlow))
        {
        }

        protected override void ReadContent(RdlXmlReader reader, CoverFlow instance)
        {
            // Returning true marks a child element as handled by this callback, and returning
            // false reports that it did not handle it. The switch matches by name, so the two
            // children can appear in either order.
            ReadChildElements(reader, instance, (CoverFlow a, RdlXmlReader b, ElementSerializer<CoverFlow> c) =>
            {
                switch (b.LocalName)
                {
                    case nameof(CoverFlow.Slider):
                        a.Slider = c.ReadChild<Slider>(b.LocalName, b);
                        return true;
                    case nameof(CoverFlow.NavigationItem):
                        a.NavigationItem = c.ReadChild<NavigationItem>(b.LocalName, b);
                        return true;
                    default:
                        return false;
                }
            }, null);
        }

        protected override void WriteContent(System.Xml.XmlWriter writer, CoverFlow instance)
        {
            WriteElementContent(writer, XName.Get(nameof(CoverFlow)), instance, (System.Xml.XmlWriter a, CoverFlow b, ElementSerializer<CoverFlow> c) =>
            {
                // Unset children are skipped so no empty element is written. NavigationItem is
                // written before Slider, and the reader does not depend on that order.
                if (b.NavigationItem != null)
                {
                    c.WriteChild(b.NavigationItem, nameof(CoverFlow.NavigationItem), a);
                }
                if (b.Slider != null)
                {
                    c.WriteChild(b.Slider, nameof(CoverFlow.Slider), a);
                }
            });
        }
    }

}
