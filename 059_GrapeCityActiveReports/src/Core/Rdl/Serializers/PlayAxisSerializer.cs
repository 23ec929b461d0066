/*
 * Reads and writes a play axis element. The element holds a DockingOption string and an optional
 * Slider child, and the Slider child is read and written through the serializer registered for
 * Slider.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System.Xml;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal sealed class PlayAxisSerializer : ElementSerializer<PlayAxis>
    {
        public PlayAxisSerializer(SerializationContext manager)
            : base(manager, "PlayAxis")
        {
        }

        protected override void ReadContent(RdlXmlReader reader, PlayAxis instance)
        {
            ReadBaseProperties
            (
                reader,
                instance,
                (output, innerReader, ser) =>
                {
                    // Slider is matched in a switch of its own first. DockingOption is tried only
                    // when Slider does not match, and any other name returns false so the element
                    // is treated as unhandled.
                    bool patternFound = false;
                    switch (innerReader.LocalName)
                    {
                        case nameof(PlayAxis.Slider):
                            output.Slider = ser.ReadChild<Slider>(innerReader.LocalName, innerReader);
                            patternFound = true;
                            break;
                    }
                    if (patternFound)
                        return true;

                    switch (innerReader.LocalName)
                    {
                        case nameof(PlayAxis.DockingOption):
                            output.DockingOption = innerReader.ReadString();
                            return true;
                        default:
                            return false;
                    }
                },
                null);
        }

        /// <summary>
        /// Opens and closes its own PlayAxis element. DockingOption is written every time, but the
        /// Slider child is left out when Slider is null.
        /// </summary>
        protected override void WriteContent(XmlWriter writer, PlayAxis instance)
        {
            writer.WriteStartElement("PlayAxis");
            writer.WriteElementString(nameof(PlayAxis.DockingOption), instance.DockingOption);

            if (instance.Slider != null)
                WriteChild(instance.Slider, "Slider", writer);

            writer.WriteEndElement();
        }
    }
}
