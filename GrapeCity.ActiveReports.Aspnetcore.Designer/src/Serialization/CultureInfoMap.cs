/*
 * Encodes a CultureInfo as a JSON string holding its culture name and decodes by constructing a
 * CultureInfo from that string; Optional falls back to null.
 */
using System.Globalization;
using static GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization.Coders;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization {
    internal static class CultureInfoMap
    {
        public static Coder<CultureInfo> Instance = Create<CultureInfo>(
            c => JsonValue.String(c?.Name),
            b => new CultureInfo(Decoders.String(b))
            );

        public static Coder<CultureInfo> Optional = Coders.Default(Instance, null);
    }
}
