/*
 * Reads and writes a TabStrip element whose two optional children, Slider and NavigationItem, map
 * onto matching properties. Reading passes a callback to the inherited routine, and the callback
 * fills one property per recognized child name. Writing emits the TabStrip tag itself, then any
 * non-null children.
 */
using System;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal sealed class TabStripSerializer : ElementReader<TabStrip>
    {
        public TabStripSerializer(ImportManager manager) : base(manager, "TabStrip")
        {
        }

        protected override void ReadElementContent(RdlXmlReader reader, TabStrip tabStrip)
        {
            var _this = this;
            var obj = tabStrip;
            RdlXmlReader currElement = reader;
            // The callback returns true when it stored the child and false for any name other than
            // Slider or NavigationItem. If a name repeats, the later assignment replaces the
            // earlier value.
            Func<TabStrip, RdlXmlReader, ElementReader<TabStrip>, bool> action = (target, element, serializer) =>
            {
                switch (element.LocalName)
                {
                    case "Slider":
                        target.Slider = serializer.blg<Slider>(element.LocalName, element);
                        break;
                    default:
                        switch (element.LocalName)
                        {
                            case "NavigationItem":
                                target.NavigationItem = serializer.blg<NavigationItem>(element.LocalName, element);
                                break;
                            default:
                                return false;
                        }

                        break;
                }

                return true;
            };
            _this.blu(currElement, obj, action, null);
        }

        protected override void WriteElementContent(System.Xml.XmlWriter writer, TabStrip tabStrip)
        {
            // Children are always written with NavigationItem before Slider, whatever order they
            // were read in.
            writer.WriteStartElement("TabStrip");
            if (tabStrip.NavigationItem != null)
            {
                bli(tabStrip.NavigationItem, "NavigationItem", writer);
            }

            if (tabStrip.Slider != null)
            {
                bli(tabStrip.Slider, "Slider", writer);
            }

            // This closes the TabStrip tag opened above, so a null child never leaves the element
            // unbalanced.
            writer.WriteEndElement();
        }
    }
}
