/*
 * Converts a CornersRadius to and from a JSON object holding a Default radius and four per-corner
 * radii, and exposes the pair as a reusable coder. Encode writes the keys in the order Default,
 * TopLeft, TopRight, BottomRight, BottomLeft. Decode looks each key up by name, so key order does
 * not matter when reading.
 */
namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    using GrapeCity.ActiveReports.Controls;

    internal static class CornersRadiusCodec
    {
        public static CornersRadius Decode(JsonValue j)
        {
            var obj = (JsonObject)j;
            var @default = Decoders.FloatOption(obj["Default"]);
            var topLeft = Decoders.FloatOption(obj["TopLeft"]);
            var topRight = Decoders.FloatOption(obj["TopRight"]);
            var bottomRight = Decoders.FloatOption(obj["BottomRight"]);
            var bottomLeft = Decoders.FloatOption(obj["BottomLeft"]);
            // A missing Default is the 10 the encoder leaves out.
            // The constructor takes bottomLeft before bottomRight, the reverse of the JSON read
            // order above, so keep these arguments as written.
            return new CornersRadius(@default ?? 10f, topLeft, topRight, bottomLeft, bottomRight);
        }

        public static JsonValue Encode(CornersRadius radius)
        {
            var obj = JsonValue.Object();
            // Default is encoded against 10, while each corner is encoded against 0, so the two
            // fallbacks differ. Decode substitutes only the 10.
            obj.Props.Add("Default", Encoders.Default(10f, Encoders.FloatOption)(radius.Default));
            obj.Props.Add("TopLeft", Encoders.Default(0f, Encoders.FloatOption)(radius.TopLeft));
            obj.Props.Add("TopRight", Encoders.Default(0f, Encoders.FloatOption)(radius.TopRight));
            obj.Props.Add("BottomRight", Encoders.Default(0f, Encoders.FloatOption)(radius.BottomRight));
            obj.Props.Add("BottomLeft", Encoders.Default(0f, Encoders.FloatOption)(radius.BottomLeft));

            return obj;
        }

        /// <summary>
        /// Pairs Encode with Decode so that other coders can embed corner radii. The two methods
        /// must stay inverse for values to round-trip.
        /// </summary>
        public static Coder<CornersRadius> Instance = new Coder<CornersRadius>(Encode, Decode);
    }
}
