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
    }
}
