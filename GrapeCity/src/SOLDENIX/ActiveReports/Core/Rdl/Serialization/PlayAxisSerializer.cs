/*
 * Maps a play axis, which holds a docking option string and an optional slider, to and from a
 * PlayAxis element. Reading handles the two known children by name. Writing emits the docking
 * option first, and the slider only when one is set.
 */
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal sealed class PlayAxisSerializer : ReportElementSerializer<PlayAxis>
    {
        public PlayAxisSerializer(RdlSerializationContext manager)
            : base(manager, "PlayAxis")
        {
        }

        protected override void ReadProperties2(RdlXmlReader reader, PlayAxis element)
        {
            ReadItemProperties(reader, element, (ds, read, serializer) =>
            {
                switch (read.LocalName)
                {
                    case "Slider":
                        // The slider is read through the surrogate registered for Slider, by
                        // element name.
                        ds.Slider = serializer.ReadSurrogateNamed<Slider>(read.LocalName, read);
                        break;
                    case "DockingOption":
                        ds.DockingOption = read.ReadString();
                        break;
                    default:
                        return false;
                }
                return true;
            }, null);
        }

        protected override void WriteProperties2(XmlWriter writer, PlayAxis element)
        {
            writer.WriteStartElement("PlayAxis");

            // DockingOption is passed to the writer unconditionally, unlike Slider, which is
            // guarded below.
            writer.WriteElementString("DockingOption", element.DockingOption);
            if (element.Slider != null)
                WriteSurrogateNamed(element.Slider, "Slider", writer);

            writer.WriteEndElement();
        }
    }
}
