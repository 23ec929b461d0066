#pragma warning disable
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using IREmbeddedImage = GrapeCity.ActiveReports.PageReportModel.EmbeddedImage;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal sealed class EmbeddedImageSerializer : ElementSerializer<IREmbeddedImage>
    {
        public EmbeddedImageSerializer(SerializationContext manager)
        : base(manager, "EmbeddedImage")
        {
        }

        protected override void DeserializeCompleted(RdlXmlReader reader, IREmbeddedImage obj)
        {
            DeserializeProperties(reader, obj, DeserializePropertiesCore, (x, r) => x.Name = r.GetAttribute("Name"));
        }

        private static bool DeserializePropertiesCore(IREmbeddedImage x, RdlXmlReader reader, ElementSerializer<IREmbeddedImage> serializer)
        {
            switch(reader.LocalName)
            {
                case "ImageData":
                    x.ImageData = reader.ReadString();
                    return true;
                case "MIMEType":
                    x.MIMEType = reader.ReadString();
                    return true;
            }

            return false;
        }

        protected override void SerializeCore(XmlWriter writer, IREmbeddedImage obj)
        {
            writer.WriteStartElement("EmbeddedImage");
            writer.WriteAttributeString("Name", obj.Name);
            SerializeProperty(writer, "ImageData", obj.ImageData, IsNullOrEmpty);
            SerializeProperty(writer, "MIMEType", obj.MIMEType, IsNullOrEmpty);
            writer.WriteEndElement();
        }

    }
}
