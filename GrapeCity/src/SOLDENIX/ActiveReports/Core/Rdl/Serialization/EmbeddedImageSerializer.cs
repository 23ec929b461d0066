using System;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    /// <summary>
    /// EmbeddedImage element based serializer.
    /// </summary>
    internal sealed class EmbeddedImageSerializer : ReportElementSerializer<EmbeddedImage>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="manager">The manager object.</param>
        public EmbeddedImageSerializer(RdlSerializationContext manager)
            : base(manager, "EmbeddedImage")
        {
        }

        /// <summary>
        /// Loads the object from reader.
        /// </summary>
        /// <param name="reader">The reader object.</param>
        /// <param name="obj">EmbeddedImage object.</param>
        protected override void ReadProperties2(RdlXmlReader reader, EmbeddedImage obj)
        {
            // The second callback reads the Name attribute; child elements go through the first,
            // which returns false for names it does not handle so the base can deal with them.
            ReadItemProperties(reader, obj,
                (eImage, node, context) =>
                {
                    switch (node.LocalName)
                    {
                        case "ImageData":
                            // ImageData is kept as the raw element text; no decoding happens here.
                            eImage.ImageData = node.ReadString();
                            break;
                        case "MIMEType":
                            eImage.MIMEType = node.ReadString();
                            break;
                        default:
                            return false;
                    }
                    return true;
                },
                (eImage, node) =>{ eImage.Name = node.GetAttribute("Name"); });
        }

        /// <summary>
        /// Saves the object to the writer.
        /// </summary>
        /// <param name="writer">The writer object.</param>
        /// <param name="obj">EmbeddedImage object.</param>
        protected override void WriteProperties2(XmlWriter writer, EmbeddedImage obj)
        {
            // Element order is fixed: Name attribute, then ImageData, then MIMEType.
            writer.WriteStartElement("EmbeddedImage");
            writer.WriteAttributeString("Name", obj.Name);
            // HasText filters the value, so an image with no data or MIME type writes no child
            // element for it.
            WriteValue(writer, "ImageData", obj.ImageData, new Predicate<string>[] { HasText });
            WriteValue(writer, "MIMEType", obj.MIMEType, new Predicate<string>[] { HasText });
            writer.WriteEndElement();
        }
    }
}
