// Written for the build: the report-to-CSS value conversions of the page HTML export (declared in no version of the
// tree); its callers use them both as CssColor.X(value) and as extensions on the style's strings.
using System;
using System.Globalization;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page.Elements
{
    internal static class CssColor
    {
        /// <summary>A report colour as CSS: a name or #RRGGBB as it is, #AARRGGBB as rgba(), none as transparent.</summary>
        public static string Color(this string color)
        {
            if (string.IsNullOrEmpty(color))
                return "transparent";
            if (color.Length == 9 && color[0] == '#' && uint.TryParse(color.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var argb))
                return string.Format(CultureInfo.InvariantCulture, "rgba({0},{1},{2},{3})", (argb >> 16) & 0xFF, (argb >> 8) & 0xFF, argb & 0xFF,
                    Math.Round(((argb >> 24) & 0xFF) / 255.0, 3));
            return color.ToLowerInvariant();
        }

        public static string FontStyle(this string style) =>
            string.IsNullOrEmpty(style) ? "normal" : style.ToLowerInvariant();

        /// <summary>A weight name as its CSS number (Bold is 700), a number as it is.</summary>
        public static string FontWeight(this string weight)
        {
            switch ((weight ?? string.Empty).ToLowerInvariant())
            {
                case "thin": return "100";
                case "extralight": return "200";
                case "light": return "300";
                case "medium": return "500";
                case "semibold": return "600";
                case "bold": return "700";
                case "extrabold": return "800";
                case "heavy": return "900";
                case "": case "normal": return "400";
                default: return weight;
            }
        }

        public static string TextDecoration(string decoration)
        {
            switch ((decoration ?? string.Empty).ToLowerInvariant())
            {
                case "underline": return "underline";
                case "overline": return "overline";
                case "linethrough": return "line-through";
                default: return "none";
            }
        }

        public static string TextDecorationCrossBrowser(string decoration) =>
            "text-decoration:" + TextDecoration(decoration) + ";";

        /// <summary>The horizontal part of a background position ("Left Top", "Center" ...), left by default.</summary>
        public static string BackgroundPositionX(this string position)
        {
            var parts = (position ?? string.Empty).ToLowerInvariant().Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            return parts.Length > 0 && (parts[0] == "center" || parts[0] == "right") ? parts[0] : "left";
        }

        /// <summary>The vertical part of a background position, top by default.</summary>
        public static string BackgroundPositionY(this string position)
        {
            var parts = (position ?? string.Empty).ToLowerInvariant().Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            var y = parts.Length > 1 ? parts[1] : parts.Length > 0 && parts[0] == "center" ? "center" : "top";
            return y == "middle" ? "center" : y == "center" || y == "bottom" ? y : "top";
        }

        /// <summary>Whether the area paints no background (no colour, or transparent, and no image).</summary>
        public static bool IsBackgroundTransparent(this ILayoutArea area)
        {
            var style = area.GetStyle();
            if (style == null)
                return true;
            var color = style.BackgroundColor;
            var noColor = string.IsNullOrEmpty(color) || string.Equals(color, "Transparent", StringComparison.OrdinalIgnoreCase);
            return noColor && (style.BackgroundImageValue == null || style.BackgroundImageValue as string == string.Empty);
        }
    }

    /// <summary>Written for the build (declared in no version of the tree): a style that places its background image.</summary>
    internal interface IBackgroundImagePositionStyle
    {
        string BackgroundImagePosition { get; }
    }
}
