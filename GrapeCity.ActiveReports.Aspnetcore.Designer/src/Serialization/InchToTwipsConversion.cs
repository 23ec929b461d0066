/*
 * Converts float measurements in inches to twips on encode and back to inches on decode, with an
 * optional default value.
 */
using static GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization.Coders;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization {
    internal static class InchToTwipsConversion
    {
        public static Coder<float> InchToTwipsDef(float def)
        {
            return Coders.Default(InchToTwips, def);
        }

        /// <summary>
        /// Scales by rate before the inner coder encodes and divides after it decodes; with rate
        /// 1440, 0.5 is written as 720 and 720 reads back as 0.5.
        /// </summary>
        private static Coder<float> RateValue(float rate, Coder<float> coder)
        {
            return Create<float>(
                v => coder.Encode(v * rate),
                b => coder.Decode(b) / rate
                );
        }

        public static readonly Coder<float> InchToTwips = RateValue(1440, Create<float>(Encoders.Float, Decoders.Float));

        public static readonly Coder<float> InchToTwipsDefZero = Coders.Default(InchToTwips, 0f);
    }
}
