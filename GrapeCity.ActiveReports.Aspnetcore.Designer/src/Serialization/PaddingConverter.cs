/*
 * Reads and writes a PaddingEx as four integer keys placed directly on the enclosing JSON object,
 * not as a nested object. Both methods require that value to be a JsonObject.
 */
namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization {
    internal static class PaddingConverter
    {
        public static PaddingEx Decode(JsonValue j)
        {
            var b = (JsonObject)j;

            // A key missing from the object decodes as 0.
            var l = Decoders.Default(Decoders.Int32, 0)(b["PaddingLeft"]);
            var r = Decoders.Default(Decoders.Int32, 0)(b["PaddingRight"]);
            var t = Decoders.Default(Decoders.Int32, 0)(b["PaddingTop"]);
            var d = Decoders.Default(Decoders.Int32, 0)(b["PaddingBottom"]);

            // The locals are passed in left, top, right, bottom order, not the order in which they
            // were read.
            return new PaddingEx(l, t, r, d);
        }

        public static void Encode(PaddingEx padding, JsonValue jVariant)
        {
            var b = (JsonObject) jVariant;

            b.Props.Add("PaddingLeft", Encoders.Default(0, Encoders.Int32)(padding.Left));
            b.Props.Add("PaddingTop", Encoders.Default(0, Encoders.Int32)(padding.Top));
            b.Props.Add("PaddingRight", Encoders.Default(0, Encoders.Int32)(padding.Right));
            b.Props.Add("PaddingBottom", Encoders.Default(0, Encoders.Int32)(padding.Bottom));
        }
    }
}
