/*
 * Writes a ReportResourceDescriptor as a JSON object with id, name, a coarse type code and an
 * optional thumbnail. Unlike the ReportInfo converter, it never looks at the RDL subtype.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using GrapeCity.ActiveReports.Web.Designer;
using GrapeCity.ActiveReports.Web.Viewer;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal class ReportResourceDescriptorJsonConverter : JsonConverter<ReportResourceDescriptor>
    {
        public override bool CanConvert(Type typeToConvert)
        {
            return typeof(ReportResourceDescriptor).IsAssignableFrom(typeToConvert);
        }

        public override ReportResourceDescriptor Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            throw new NotImplementedException();
        }

        public override void Write(Utf8JsonWriter writer, ReportResourceDescriptor value, JsonSerializerOptions options)
        {
            string type;
            // Only three codes come out: RPX and VbRpx give "RPX", the two master types give
            // "MSL_MASTER", and every other type gives "MSL".
            switch (value.ReportType)
            {
                case ReportType.Rpx:
                case ReportType.VbRpx:
                    type = "RPX";
                    break;
                case ReportType.MslMaster:
                case ReportType.CppMaster:
                    type = "MSL_MASTER";
                    break;
                default:
                    type = "MSL";
                    break;
            }

            writer.WriteStartObject();
            writer.WriteString("Id", value.Id);
            writer.WriteString("Name", value.Name);
            writer.WriteString("Type", type);
            // With no thumbnail the property is left out. A thumbnail whose Data is null is
            // written as an empty "Thumbnail" object.
            if (value.Thumbnail != null)
            {
                writer.WriteStartObject("Thumbnail");
                if (value.Thumbnail.Data != null)
                {
                    writer.WriteString("Data", Convert.ToBase64String(value.Thumbnail.Data));
                    writer.WriteString("MimeType", value.Thumbnail.ContentType ?? "image/*");
                }

                writer.WriteEndObject();
            }
            writer.WriteEndObject();
        }
    }
}
