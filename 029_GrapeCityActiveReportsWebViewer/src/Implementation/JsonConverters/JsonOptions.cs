using System.ComponentModel;
using System.Text.Encodings.Web;
using System.Text.Json;
using GrapeCity.ActiveReports.Web.Viewer.Internal;

namespace GrapeCity.ActiveReports.Web.Viewer.Implementation.JsonConverters
{
    /// <summary>
    /// This class is not designed to be used (inherited, overriden, etc.) outside of ActiveReports product.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class JsonOptions
    {
        /// <summary>
        /// Provides a common set of options for json serialization and deserialization
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static readonly JsonSerializerOptions JsonSerializerOptions = new JsonSerializerOptions()
        {
            PropertyNameCaseInsensitive = true,
            Converters = { new StringJsonConverter(), new DateTimeJsonConverter() },
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };
    }
}
