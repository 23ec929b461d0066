/*
 * Writes ResourceDescriptor values to JSON, choosing serializer options by the runtime type.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using GrapeCity.ActiveReports.Web.Designer;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal class ResourceDescriptorJsonConverter : JsonConverter<ResourceDescriptor>
    {
        /// <summary>
        /// These options leave out this converter, so the base type is written property by property
        /// without calling back into Write. Nested report entries still go through the two report
        /// converters.
        /// </summary>
        private static readonly JsonSerializerOptions JsonSerializerOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            Converters =
            {
                new ReportInfoJsonConverter(),
                new ReportResourceDescriptorJsonConverter(),
            }
        };

        public override ResourceDescriptor Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            throw new NotImplementedException();
        }

        public override void Write(Utf8JsonWriter writer, ResourceDescriptor value, JsonSerializerOptions options)
        {
            // Derived types are serialized as their runtime type with the caller's options.
            // JsonConverter<ResourceDescriptor> matches only the exact base type, so this does not
            // loop back here.
            if (value.GetType() == typeof(ResourceDescriptor))
                JsonSerializer.Serialize(writer, value, JsonSerializerOptions);
            else
                JsonSerializer.Serialize(writer, value, value.GetType(), options);
        }
    }
}
