/*
 * Resolves a chart palette key to an array of colors. Palette definitions are parsed from an
 * embedded XML resource on first use and cached; GetAvailablePalettes exposes them as keys, names
 * and types. CreateColorPalette first checks the key against that list. It then does one of three
 * things by the palette's type: return the stored standard colors, evaluate the chart's custom
 * color expressions, or evaluate the theme's six accent colors. An unknown key or an empty source
 * falls back to the subdued palette, and an expression that fails to evaluate becomes black.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.ActiveReports.Rendering.Properties;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
    /// <summary>
    /// Collects palettes from different sources:
    /// <para>- Standard from embedded resource;</para>
    /// <para>- Custom expressions in Chart.Palette element;</para>
    /// <para>- Colors from theme (used them for theme palette, for example).</para>
    /// </summary>
    /// <example>Create color palettes from given configuration like this:
    /// <para>name - key;</para>
    /// <para>customPalette - special collection containing expressions in Chart.Palette element;</para>
    /// <para>theme - reportdefinition.Theme.Theme;</para>
    /// <para>expressionEvaluator - report.ExpressionEvaluator.</para>
    /// </example>
    public static class ChartPaletteHelper
    {
        /// <summary>
        /// Cache that the first read of Palettes fills; it stays null until then.
        /// </summary>
        private static Palette[] _palettes;

        /// <summary>
        /// One parsed palette entry. Colors may be empty for custom and theme palettes, whose
        /// colors come from expressions instead.
        /// </summary>
        private sealed class Palette
        {
            public string Key { get; }

            public string Name { get; }

            public ChartPaletteType Type { get; }

            public Color[] Colors { get; }

            public Palette(string key, string name, ChartPaletteType type, Color[] colors)
            {
                Key = key;
                Name = name;
                Type = type;
                Colors = colors;
            }
        }

        /// <summary>
        /// Fallback palette. A new array is built on each access, so a caller that modifies the
        /// result does not change later results.
        /// </summary>
        internal static Color[] SubduedPalette =>
            new[]
            {
                Color.FromArgb(0xBE, 0xA7, 0x6F),
                Color.FromArgb(0xBE, 0xB6, 0x3F),
                Color.FromArgb(0xA1, 0xBE, 0x41),
                Color.FromArgb(0xBE, 0x87, 0x3E),
                Color.FromArgb(0x69, 0xBE, 0xB8),
                Color.FromArgb(0x6D, 0x88, 0xBE),
                Color.FromArgb(0x94, 0x71, 0xBE),
                Color.FromArgb(0x48, 0x48, 0x48),
                Color.FromArgb(0xA0, 0xA0, 0xA0),
            };

        /// <summary>
        /// Parses the embedded XML on first access and keeps the result in _palettes, so later
        /// accesses reuse the cached array.
        /// </summary>
        private static IEnumerable<Palette> Palettes => _palettes ?? (_palettes = ReadPalettes(typeof(Resources)
            .Assembly
            .GetManifestResourceStream("GrapeCity.ActiveReports.Rendering.Properties.ChartPalettes.xml")));

        /// <summary>
        /// Projects each cached palette, in resource order, to its key, name and type.
        /// </summary>
        public static ChartPaletteInfo[] GetAvailablePalettes()
        {
            return Palettes.Select(a => new ChartPaletteInfo(a.Key, a.Name, a.Type)).ToArray();
        }

        /// <summary>
        /// Each of these yields the subdued palette: an unknown key, a custom palette with no
        /// expressions, or a missing or empty theme. A known standard key yields the cached colors
        /// array itself.
        /// </summary>
        public static Color[] CreateColorPalette(
            string name,
            CustomPaletteColorsCollection customPalette,
            ITheme iTheme,
            IExpressionEvaluatorService expressionEvaluator)
        {
            if (expressionEvaluator == null)
            {
                throw new System.ArgumentNullException(nameof(expressionEvaluator));
            }

            var defaultPalette = SubduedPalette;

            // Check if the palette provider is known and, therefore, we can find the palette itself
            if(GetAvailablePalettes().Any(a => a.Key == name) == false)
            {
                return defaultPalette;
            }

            // The key was found above, so GetPaletteType, which throws for an absent key, finds a
            // match here.
            var type = GetPaletteType(name);

            switch (type)
            {
                case ChartPaletteType.Standard:
                    return GetStandardPaletteColors(name);
                case ChartPaletteType.Custom:
                    // Each custom expression becomes one color, in order. An empty collection
                    // makes GetPaletteColors return null, which gives the default.
                    return GetPaletteColors(customPalette.Cast<ExpressionInfo>().ToList(), expressionEvaluator) ?? defaultPalette;
                case ChartPaletteType.Theme:
                    // Without a theme provider a new Theme is used; if the theme is empty the
                    // default palette is returned.
                    var theme = iTheme != null ? iTheme.Theme : new Theme();
                    if (theme == null || theme.IsEmpty)
                    {
                        return defaultPalette;
                    }

                    // A theme palette always has six colors, one per accent expression, evaluated
                    // like custom ones.
                    return GetPaletteColors(new ExpressionInfo[]
                        {
                            theme.Colors.Accent1,
                            theme.Colors.Accent2,
                            theme.Colors.Accent3,
                            theme.Colors.Accent4,
                            theme.Colors.Accent5,
                            theme.Colors.Accent6,
                        },
                        expressionEvaluator) ?? defaultPalette;

                default:
                    return defaultPalette;
            }
        }

        /// <summary>
        /// Returns null for no expressions; otherwise returns an array of the same length, in input
        /// order.
        /// </summary>
        private static Color[] GetPaletteColors(IEnumerable<ExpressionInfo> expressions, IExpressionEvaluatorService expressionEvaluator)
        {
            var expressionsArray = expressions.ToArray();
            if (expressionsArray.Length == 0)
            {
                return null;
            }

            var palette = new Color[expressionsArray.Length];
            var i = 0;
            foreach (var expression in expressionsArray)
            {
                try
                {
                    // A null evaluation result makes ToString throw NullReferenceException. That
                    // exception, or any ArgumentException, puts black in this slot and evaluation
                    // continues with the next expression.
                    palette[i] = expressionEvaluator.Evaluate(expression).ToString().ToColor();
                }
                catch (System.NullReferenceException)
                {
                    palette[i] = Color.Black;
                }
                catch (System.ArgumentException)
                {
                    palette[i] = Color.Black;
                }

                i++;
            }

            return palette;
        }

        internal static ChartPaletteType GetPaletteType(string name)
        {
            var paletteKey = name;
            // First throws InvalidOperationException when no palette has this key, so callers
            // check GetAvailablePalettes first, as CreateColorPalette does.
            return Palettes.First(by => by.Key == paletteKey).Type;
        }

        internal static Color[] GetStandardPaletteColors(string name)
        {
            var paletteKey = name;
            var palette = Palettes.FirstOrDefault(by => by.Key == paletteKey);
            // An unknown key gives an empty array rather than null. A known key returns the stored
            // array, not a copy.
            return palette == null ? new Color[] { } : palette.Colors;
        }

        private static Palette[] ReadPalettes(Stream stream)
        {
            // Disposing the reader also closes the resource stream.
            using (var readerStream = new StreamReader(stream))
            {
                var xmlData = readerStream.ReadToEnd();
                return ReadPalettes(xmlData);
            }
        }

        private static Palette[] ReadPalettes(string xmlData)
        {
            var palettes = new List<Palette>();

            // The root element must be palettes; a missing root, or one with no child elements,
            // gives an empty result.
            var xPalette = XDocument.Parse(xmlData).Element("palettes");
            if (xPalette == null || !xPalette.HasElements)
                return palettes.ToArray();

            foreach (var xPalettes in xPalette.Elements("palette"))
            {
                var xKey = xPalettes.Attribute("key");
                var xName = xPalettes.Attribute("name");
                var xType = xPalettes.Attribute("type");
                // A palette missing its key, name or type ends the whole scan with break, so later
                // palettes in the file are not loaded.
                if (xKey == null || xName == null)
                    break;
                if (xType == null)
                    break;

                // Enum.Parse throws for a type value it cannot parse, which aborts the whole read.
                var paletteType = (ChartPaletteType)System.Enum.Parse(typeof(ChartPaletteType), xType.Value);
                var colors = new List<Color>();

                if (xPalettes.HasElements)
                {
                    foreach (var xColors in xPalettes.Elements("color"))
                    {
                        var xValue = xColors.Attribute("value");
                        // A color element without a value attribute stops reading the rest of this
                        // palette's colors.
                        if (xValue == null)
                            break;

                        var value = xValue.Value;
                        // Values starting with # are read as hex digits; anything else is looked
                        // up as a color name.
                        var tColor = value.StartsWith("#") ? ColorFromArgbHex(value) : Color.FromName(value);
                        // Empty results, such as hex of the wrong length, are skipped rather than
                        // added.
                        if (!tColor.IsEmpty)
                            colors.Add(tColor);
                    }
                }

                // A standard palette is kept only if it has at least one color; custom and theme
                // palettes are kept even with none.
                if (colors.Count > 0 || paletteType != ChartPaletteType.Standard)
                    palettes.Add(new Palette(xKey.Value, xName.Value, paletteType, colors.ToArray()));
            }

            return palettes.ToArray();
        }

        private static Color ColorFromArgbHex(string s)
        {
            // The six-digit form gets full alpha: #112233 becomes #FF112233, which is nine
            // characters.
            if (s.Length == 7)
                s = s.Replace("#", "#FF");
            // Any other length, such as #1234, gives Color.Empty.
            if (s.Length != 9)
                return Color.Empty;
            s = s.Substring(1);
            int val;
            if (!int.TryParse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out val))
                return Color.Empty;

            // The eight hex digits are ARGB. A value with alpha of 0x80 or more parses to a
            // negative int, and FromArgb reads the same 32 bits.
            return Color.FromArgb(val);
        }
    }
}
