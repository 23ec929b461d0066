using System.IO;
using System.Text.Json;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal static class JsonStreamExtensions
    {
        /// <summary>
        /// The returned stream is rewound to 0 so it can be copied directly into a response.
        /// </summary>
        public static Stream ToJsonStream(this object obj)
        {
            var stream = new MemoryStream();
            JsonSerializer.Serialize(stream, obj, DesignerBackend.JsonSerializerOptions);
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Reads a request body of the designer's JSON as T (declared nowhere: written from RouteBuilderExtensions.Post,
        /// which hands the handler the deserialized body): the report JSON serializer its Rdl.Json namespace names, so the
        /// report model's data sources and data sets in the data API's requests are read with their expressions.
        /// </summary>
        public static System.Threading.Tasks.Task<T> DeserializeAsync<T>(this Stream stream)
            => GrapeCity.ActiveReports.Rdl.Json.ReportJsonSerializer.DeserializeAsync<T>(stream);
    }
}
