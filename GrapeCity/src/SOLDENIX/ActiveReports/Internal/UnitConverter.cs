namespace GrapeCity.ActiveReports.Internal {
    /// <summary>
    /// Helper class for converting between different unit types.
    /// </summary>
    internal class UnitConverter {
        /// <summary>
        /// All conversions go through points: each factor below is a count of points per unit, and
        /// one point is 20 twips.
        /// </summary>
        private const float TWIPS_PER_POINT_FLOAT = 20f;
        private const float ROUND_CONST_FLOAT = 0.5f;

        private const float logpixelsx = 96f;
        private const float logpixelsy = 96f;

        /// <summary> converts inches to twips</summary>
        public static float InchesToTwips(float value) {
            // 1 inch is 72 points, so 1 inch gives 72 × 20 = 1440 twips.
            return UnitsToTwips(value, 72f);
        }

        /// <summary> converts feet to twips</summary>
        public static float FeetToTwips(float value) {
            return UnitsToTwips(value, 864f);
        }

        /// <summary> converts miles to twips</summary>
        public static float MilesToTwips(float value) {
            return UnitsToTwips(value, 4561920f);
        }

        /// <summary> converts millimeters to twips</summary>
        public static float MillimetersToTwips(float value) {
            return UnitsToTwips(value, 2.83464f);
        }

        /// <summary>converts centimeters to twips</summary>
        public static float CentimetersToTwips(float value) {
            // About 28.35 points per centimetre, so 1 cm gives roughly 567 twips.
            return UnitsToTwips(value, 28.3464012f);
        }

        /// <summary> converts meters to twips</summary>
        public static float MetersToTwips(float value) {
            return UnitsToTwips(value, 2834.64f);
        }

        /// <summary> converts kilometers to twips</summary>
        public static float KilometersToTwips(float value) {
            return UnitsToTwips(value, 2834640f);
        }

        /// <summary> converts picas to twips</summary>
        public static float PicasToTwips(float value) {
            return UnitsToTwips(value, 12f);
        }

        /// <summary> converts didots to twips</summary>
        public static float DidotsToTwips(float value) {
            return UnitsToTwips(value, 1.06666672f);
        }

        /// <summary> converts ciceros to twips</summary>
        public static float CicerosToTwips(float value) {
            return UnitsToTwips(value, 12.8000002f);
        }

        /// <summary> converts twips to inches</summary>
        public static float TwipsToInches(float value) {
            // The factor is inches per point (1/72); dividing by 20 turns twips back into points
            // first, so 1440 twips give 1 inch.
            return TwipsToUnits(value, 0.0138888899f);
        }

        /// <summary> converts twips to feet</summary>
        public static float TwipsToFeet(float value) {
            return TwipsToUnits(value, 0.00115740742f);
        }

        /// <summary> converts twips to miles</summary>
        public static float TwipsToMiles(float value) {
            return TwipsToUnits(value, 2.192059E-07f);
        }

        /// <summary> converts twips to corresponding units</summary>
        public static float TwipsToUnits(float value, float factor) {
            return value * (factor / TWIPS_PER_POINT_FLOAT);
        }

        /// <summary> converts units to twips</summary>
        public static float UnitsToTwips(float value, float factor) {
            return value * factor * TWIPS_PER_POINT_FLOAT;
        }

        private static float ToCoordRound(float value) {

            // Adds half away from zero so that a later truncation rounds to nearest, e.g. 2.6
            // points gives 52.5 and -2.6 gives -52.5; the result itself is not truncated here.
            if (0f <= value)
                return (value + ROUND_CONST_FLOAT);
            else
                return (value - ROUND_CONST_FLOAT);
        }

        /// <summary> converts floating point points to twips</summary>
        public static float FloatPointsToTwips(float value) {
            return ToCoordRound(value * TWIPS_PER_POINT_FLOAT);
        }

        //converts twips to pixels
        public static float TwipsToPixels(float value, float factor) {
            // The factor must already hold pixels per twip; nothing here uses the 96 DPI
            // constants.
            return value * factor;
        }

        //converts pixels to twips
        public static float PixelsToTwips(float value, float factor) {
            return value * factor;
        }
    }

    [System.AttributeUsage(System.AttributeTargets.All)]
    internal class LocalizedDescriptionAttribute : System.ComponentModel.DescriptionAttribute {
        private readonly string _resourceName;

        internal LocalizedDescriptionAttribute(string resourceName) {
            _resourceName = resourceName;
        }

        /// <summary>
        /// Returns the description stored in this <see cref="System.ComponentModel.DescriptionAttribute"/>.
        /// </summary>
        public override string Description {
            get {
                // The text is looked up on each read, so it follows the resource culture current
                // at that time; an unknown key gives whatever the resource manager returns for it.
                return GrapeCity.ActiveReports.Resources.ResourceManager.GetString(_resourceName);
            }
        }
    }

    internal class LocalizedDisplayNameAttribute : System.ComponentModel.DisplayNameAttribute {
        private readonly string _resourceName;
        public LocalizedDisplayNameAttribute(string resourceName) {
            _resourceName = resourceName;
        }

        /// <summary>
        /// Gets the display name for a property, event, or public void method that takes no arguments stored in this attribute.
        /// </summary>
        /// <returns>
        /// The display name.
        /// </returns>
        public override string DisplayName {
            get {
                return GrapeCity.ActiveReports.Resources.ResourceManager.GetString(_resourceName);
            }
        }
    }
}
