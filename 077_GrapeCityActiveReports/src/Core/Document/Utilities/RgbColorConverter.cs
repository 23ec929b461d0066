/*
 * Converts between Color and an int that holds red in the low byte, green in the next byte and
 * blue in the third. Alpha is dropped, and empty or transparent colors become 0xFFFFFF, which
 * reads back as white.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Core.Document;

namespace GrapeCity.ActiveReports.Core.Document.Utilities
{
	internal static class RgbColorConverter
    {
        public static Color RGBIntToColor(int val)
        {
            return Color.FromArgb(val & 0xFF, (val >> 8) & 0xFF, (val >> 16) & 0xFF);
        }

        public static int ColorToRGBInt(Color color)
        {
            if (color == Color.Empty || color == Color.Transparent)
                return 0xFFFFFF;
            return (int)(color.R + (color.G << 8) + (color.B << 16));
        }
    }
}
