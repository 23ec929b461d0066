/*
 * Supplies the option lists and default values that a border editor offers for style, width and
 * color, and turns a user's choices into border values for the report definition. The lists are
 * built from resource keys on first use and kept in static fields, so the display strings shown to
 * the user are the same strings that later lookups search for. BorderStyleElements is an immutable
 * value that holds style, width and color. Each of its static Set methods validates one input. On
 * success it replaces the caller's struct through the ref parameter with a copy that changes only
 * that part; on failure it returns false and leaves the struct untouched.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors;
using GrapeCity.ActiveReports.Design.Resources;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources.Ddr;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class BorderDefaults
    {
        // BorderStyle values
        static readonly string[] borderStyles = {"BorderStyleNone",
            "BorderStyleDotted",
            "BorderStyleDashed",
            "BorderStyleSolid",
            "BorderStyleDouble",
            "BorderStyleGroove",
            "BorderStyleRidge",
            "BorderStyleInset",
            "BorderStyleWindowInset",
            "BorderStyleOutset"};

        // Width values
        static readonly string[] borderWidths = {"OneQuarter",
            "OneHalf",
            "ThreeQuarter",
            "One",
            "OneAndHalf",
            "TwoAndQuarter",
            "Three",
            "FourAndHalf",
            "Six"};

        /// <summary>
        /// Parallel to borderWidths by index: the entry at index 3 of borderWidths ("One") pairs
        /// with "1 pt" here, so the two arrays must keep the same order and length.
        /// </summary>
        static readonly string[] borderWidthValues = {".25 pt",
            ".5 pt",
            ".75 pt",
            "1 pt",
            "1.5 pt",
            "2.25 pt",
            "3 pt",
            "4.5 pt",
            "6 pt"};

        // Color values
        static readonly Color[] borderColors = {Color.Aqua,
            Color.Black,
            Color.Blue,
            Color.Fuchsia,
            Color.Gray,
            Color.Green,
            Color.Lime,
            Color.Maroon,
            Color.Navy,
            Color.Olive,
            Color.Purple,
            Color.Red,
            Color.Silver,
            Color.Teal,
            Color.White,
            Color.Yellow};

        /// <summary>
        /// These stay null until the matching Ensure method first runs, and after that they hold
        /// the resolved display strings for the rest of the process.
        /// </summary>
        static string[] defaultStyles;
        static string[] defaultWidths;
        static string[] defaultColors;

        /// <summary>
        /// The position of an entry in this list is the index that ConvertStyleString casts to
        /// BorderStyle, so its order follows the borderStyles array.
        /// </summary>
        public static ICollection BorderVisualStyles
        {
            get
            {
                EnsureStyles();
                return defaultStyles;
            }
        }

        public static ICollection BorderWidths
        {
            get
            {
                EnsureWidths();
                return defaultWidths;
            }
        }

        /// <summary>
        /// Entry 0 is the "more colors" item, followed by the 16 color names; SetColor treats a
        /// match at index 0 as a request to open the color chooser.
        /// </summary>
        public static ICollection BorderColors
        {
            get
            {
                EnsureColors();
                return defaultColors;
            }
        }

        public static string DefaultStyle
        {
            get { return GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.BorderStyleSolid; }
        }

        public static string DefaultWidth
        {
            get { return CommonResources.One; }
        }

        /// <summary>
        /// This is a plain color name ("Black"), unlike the style and width defaults, which come
        /// from resources.
        /// </summary>
        public static string DefaultColor
        {
            get { return Color.Black.Name; }
        }

        /// <summary>
        /// Returns an empty string to signal failure, which is the check SetWidth relies on. A
        /// listed display name maps by index to its point value, so the name at index 4 gives "1.5
        /// pt". Any other text is parsed as a length.
        /// </summary>
        public static string ValidateWidth(string width)
        {
            if (string.IsNullOrEmpty(width))
                return string.Empty;
            EnsureWidths();
            int index = Array.IndexOf(defaultWidths, width);
            string value = string.Empty;
            if (index >= 0)
            {
                value = borderWidthValues[index];
            }
            else if (!string.IsNullOrEmpty(width))
            {
                //Try to convert it to match RDL standards:
                try
                {
                    // Free text such as "2pt" is normalised through Length. If parsing throws
                    // FormatException or OverflowException, the value stays empty and the input is
                    // rejected.
                    value = new Length(width).ToString();
                }
                catch (FormatException)
                {
                }
                catch (OverflowException)
                {
                }
            }
            return value;
        }

        /// <summary>
        /// Each key is resolved through the resource manager, so the display names follow the UI
        /// culture that is current on first use.
        /// </summary>
        private static void EnsureWidths()
        {
            if (defaultWidths != null)
                return;

            defaultWidths = new string[borderWidths.Length];
            for (int i = 0; i < borderWidths.Length; i++)
                defaultWidths[i] = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.ResourceManager.GetString(borderWidths[i]);
        }

        private static void EnsureColors()
        {
            if (defaultColors != null)
                return;
            // The extra slot at the front holds the "more colors" entry, so the 16 colors become
            // 17 entries and color i is stored at i + 1.
            defaultColors = new string[borderColors.Length + 1];
            defaultColors[0] = CommonResources.MoreColors;
            for (int i = 0; i < borderColors.Length; i++)
                defaultColors[i + 1] = borderColors[i].Name;
        }

        private static void EnsureStyles()
        {
            if (defaultStyles != null)
                return;
            defaultStyles = new string[borderStyles.Length];
            for (int i = 0; i < borderStyles.Length; i++)
                defaultStyles[i] = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.ResourceManager.GetString(borderStyles[i]);
        }

        internal struct BorderStyleElements
        {
            /// <summary>
            /// Keeps the caller's display text as LocalizedStyle and stores the culture-independent
            /// enum name as Style.
            /// </summary>
            public BorderStyleElements(string localizedStyle, string width, string color) :
            this(ConvertStyleString(localizedStyle), width, color, localizedStyle)
            {
            }

            private BorderStyleElements(string style, string width, string color, string localizedStyle)
            {
                this.style = style;
                this.width = width;
                this.color = color;
                this.localizedStyle = localizedStyle;
            }

            /// <summary>
            /// First looks the text up in the display list and casts its index, so the display name
            /// at index 1 gives (BorderStyle)1. Otherwise it parses the text as an enum name,
            /// ignoring case, so "solid" is accepted. Unknown or empty text yields an empty string.
            /// </summary>
            private static string ConvertStyleString(string style)
            {
                EnsureStyles();
                BorderStyle bStyle;
                int index = Array.IndexOf(defaultStyles, style);
                if (index >= 0)
                {
                    bStyle = (BorderStyle)index;
                }
                else if (!string.IsNullOrEmpty(style))
                {
                    try
                    {
                        bStyle = (BorderStyle)Enum.Parse(typeof(BorderStyle), style, true);
                    }
                    catch (ArgumentException)
                    {
                        return string.Empty;
                    }
                }
                else
                    return string.Empty;
                return bStyle.ToString();
            }

            internal string LocalizedStyle { get { return this.localizedStyle; } }
            public string Style { get { return this.style; } }
            public string Width { get { return this.width; } }
            public string Color { get { return this.color; } }

            private readonly string localizedStyle;
            private readonly string style;
            private readonly string width;
            private readonly string color;

            [SuppressMessage("Microsoft.Globalization", "CA1303")]
            public static bool SetStyle(string styleName, ref BorderStyleElements styleElements)
            {
                EnsureStyles();
                string tmpStyle = styleName;
                styleName = ConvertStyleString(styleName);
                if (string.IsNullOrEmpty(styleName))
                {
                    return false;
                }
                else
                    styleElements = new BorderStyleElements(styleName, styleElements.width, styleElements.color, tmpStyle);
                return true;
            }

            public static bool SetWidth(string width, ref BorderStyleElements styleElements)
            {
                EnsureWidths();
                // After this call the struct stores the point value, such as "1.5 pt", not the
                // display name that was passed in.
                width = ValidateWidth(width);
                if (string.IsNullOrEmpty(width))
                {
                    return false;
                }
                else
                    styleElements = new BorderStyleElements(styleElements.style, width, styleElements.color, styleElements.localizedStyle);
                return true;
            }

            [SuppressMessage("Microsoft.Globalization", "CA1303")]
            public static bool SetColor(IServiceProvider serviceProvider, string color, ref BorderStyleElements styleElements)
            {
                EnsureColors();
                // For a name that is not a known color, FromName gives an ARGB of 0, which the
                // check below rejects.
                Color colorValue = System.Drawing.Color.FromName(color);
                // The chooser starts from the current color; if it is cancelled or invalid, the
                // call fails and leaves the struct unchanged. The chosen color is kept as it is,
                // as a custom or theme color has no name.
                if (Array.IndexOf(defaultColors, color) == 0)
                {
                    var chooser = new ColorChooser(serviceProvider)
                    {
                        Color = System.Drawing.Color.FromName(styleElements.Color)
                    };
                    colorValue = chooser.Color;
                    if (!chooser.IsValid)
                        return false;
                }
                // Unknown names and an empty chooser result both compare equal to Color.Empty's
                // ARGB of 0, so they fail here.
                if (colorValue.ToArgb() == System.Drawing.Color.Empty.ToArgb())
                    return false;
                //convert the named colors to their hexadecimal Web format.
                color = System.Drawing.ColorTranslator.ToHtml(colorValue);
                if (colorValue.IsNamedColor && !colorValue.IsKnownColor)
                    //if a "non-ARGB"(#) color then add #.
                    color = "#" + color;
                styleElements = new BorderStyleElements(styleElements.style, styleElements.width, color, styleElements.localizedStyle);
                return true;
            }
        }
    }
}
