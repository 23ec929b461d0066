using System;
using System.Drawing;
using GrapeCity.ActiveReports.Rdl.Tools;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
    public static class ColorExtension
    {
        public static Color ToColor(this string htmlColorName)
        {
            // Null or empty text gives Transparent; other invalid text makes FromHtml throw.
            return !String.IsNullOrEmpty(htmlColorName) ? ColorTranslator.FromHtml(htmlColorName) : Color.Transparent;
        }

        public static Color ToColor(this string htmlColorName, Color def)
        {
            return !String.IsNullOrEmpty(htmlColorName) ? ColorTranslator.FromHtml(htmlColorName) : def;
        }

        public static Color ApplyTransparency(Color color, double transparency)
        {
            // Zero, negative and NaN transparency keep the color unchanged.
            if (!(transparency > 0))
                return color;
            // Transparency is a percentage of the current alpha: alpha 255 at 40 gives 153.
            var alpha = color.A * (1 - transparency / 100);
            return Color.FromArgb((byte) alpha, color.R, color.G, color.B);
        }

        public static bool IsTransparent(this Color color)
        {
            return color.A == 0;
        }
        /// <summary>
        /// Check if the color is known color.
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static bool IsKnownColor(this Color color)
        {
            // Matches on the lowercased name; for colors built from ARGB values the name is the
            // hex code.
            return ColorTranslator.ColorMap.ContainsKey(color.Name.ToLower());
        }

        /// <summary>
        /// Convert to hexadecimal string presentation of the RGB values.
        /// </summary>
        /// <param name="color"></param>
        /// <returns>
        /// String is formated as#rrggbb.
        /// </returns>
        /// <remarks>
        /// Methods take into accoutn the alpha value is it is different from the 255 or 1.0.
        /// </remarks>
        public static string ToRgbString (this Color color)
        {
            // Colors that are not fully opaque keep alpha in the output as "#AARRGGBB".
            if (color.A != 255)
                return string.Format("#{0:X8}", color.ToArgb());
            else
                return string.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);            
        }

        // return string for html color.
        public static string ToHtml(this Color color)
        {
            string html = "";
            if (color.IsEmpty)
                html = string.Empty;
            else if (color == Color.LightGray)
                html = color.ToRgbString();
            else if (color.IsKnownColor())
                html = color.Name;
            else
                html = color.ToRgbString();
            return html;
        }
    }

}
