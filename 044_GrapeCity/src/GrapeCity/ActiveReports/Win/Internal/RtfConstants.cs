/*
 * Groups numeric codes for RTF output: a twips-per-inch factor, paragraph justification codes and
 * underline style codes.
 */
namespace GrapeCity.ActiveReports.Win.Internal
{
    internal static class RtfConstants
    {
        /// <summary>
        /// Twips are 1/20 point, so 72 × 20 = 1440 per inch; for example 0.5 inch becomes 720
        /// twips.
        /// </summary>
        public const float TwipsPerInch = 1440;

        //Justification options
        public const int JC_LEFT = 0;
        public const int JC_CENTER = 1;
        public const int JC_RIGHT = 2;
        public const int JC_LEFTRIGHT = 3;
        public const int JC_MEDIUM = 4;
        public const int JC_HIGH = 5;
        public const int JC_DISTRIB = 6;

        //ULCODE values
        public const int ULCODE_NONE = 0;
        /// <summary>
        /// Underline codes run from 0 to 11 with no gaps.
        /// </summary>
        public const int ULCODE_SINGLE = 1;
        public const int ULCODE_WORD = 2;
        public const int ULCODE_DOUBLE = 3;
        public const int ULCODE_DOTTED = 4;
        public const int ULCODE_HAIR = 5;
        public const int ULCODE_THICK = 6;
        public const int ULCODE_DASH = 7;
        public const int ULCODE_DOT = 8;
        public const int ULCODE_DASHD = 9;
        public const int ULCODE_DASHDD = 10;
        public const int ULCODE_WAVE = 11;
    }
}
