/*
 * Supplies the font names and sizes offered in the designer and checks requested styles and sizes.
 * The name list is built once, under a lock, from the fonts found in the configured font folders,
 * or from the installed font families when the folders yield none. It is then published with a
 * volatile write so that later reads skip the lock. Style validation falls back to a style the
 * family has. Size validation accepts values that convert to 1 to 200 points, trying a "pt" suffix
 * when the bare value fails.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Documents.Text;
using FontStyle = System.Drawing.FontStyle;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Provides the available font names and sizes and validates font styles and sizes.
    /// </summary>
    internal sealed class SystemFonts2
    {
        /// <summary>
        /// Only static members are used; no instance is created.
        /// </summary>
        private SystemFonts2() { }

        public static System.Collections.ICollection NameList
        {
            get
            {
                // The list is built on the first read, and the same collection is returned
                // afterwards.
                EnsureFonts();
                return availableFonts;
            }
        }

        public static System.Collections.ICollection SizeList
        {
            // Always the same fixed list of sixteen point sizes, from 8 to 72.
            get { return defaultSizes; }
        }

        static readonly object _mutex = new object();
        /// <summary>
        /// A family name that FontFamily rejects returns the requested style unchanged. Otherwise
        /// an unavailable style is replaced by the first available of Regular, Bold, Italic and
        /// Bold Italic, keeping Underline and Strikeout; Italic|Underline on a family with only
        /// Bold gives Bold|Underline. If none of the four is available, the requested style is
        /// kept.
        /// </summary>
        public static System.Drawing.FontStyle ValidateStyle(string fontName, System.Drawing.FontStyle fontStyle)
        {
            FontFamily family = null;
            try
            {
                family = new FontFamily(fontName);
            }
            catch (ArgumentException )
            {
                // giving up trying to validate...
                return fontStyle;
            }

            if (!family.IsStyleAvailable(fontStyle))
            {
                bool hasUnderline = ((fontStyle & FontStyle.Underline) != 0);
                bool hasStrikeout = ((fontStyle & FontStyle.Strikeout) != 0);
                if (family.IsStyleAvailable(FontStyle.Regular))
                {
                    fontStyle = FontStyle.Regular;
                }
                else if (family.IsStyleAvailable(FontStyle.Bold))
                {
                    fontStyle = FontStyle.Bold;
                }
                else if (family.IsStyleAvailable(FontStyle.Italic))
                {
                    fontStyle = FontStyle.Italic;
                }
                else if (family.IsStyleAvailable(FontStyle.Bold | FontStyle.Italic))
                {
                    fontStyle = FontStyle.Bold | FontStyle.Italic;
                }
                if (hasUnderline)
                {
                    fontStyle |= FontStyle.Underline;
                }
                if (hasStrikeout)
                {
                    fontStyle |= FontStyle.Strikeout;
                }
            }

            return fontStyle;
        }

        public static string ValidateSize(string value)
        {
            // The value is tried as given and then with "pt" appended; null is returned when both
            // fail.
            if (FontSizeValueIsValid(value))
                return value;

            value = value + "pt";
            if (FontSizeValueIsValid(value))
                return value;
            return null;
        }

        private static bool FontSizeValueIsValid(string value)
        {
            Length fontSize = new Length(value);
            if (!fontSize.IsValid)
                return false;

            // Unparsable lengths are rejected before this point. Both ends of the range are
            // inclusive, so exactly 1 and 200 points pass.
            float fontSizeInPoints = fontSize.ToPoints();
            // allowed font size range in points
            if (fontSizeInPoints >= 1 && fontSizeInPoints <= 200)
                return true;
            return false;
        }

        static readonly string[] defaultSizes = new string[]
        {
            "8",
            "9",
            "10",
            "11",
            "12",
            "14",
            "16",
            "18",
            "20",
            "22",
            "24",
            "26",
            "28",
            "36",
            "48",
            "72"
        };

        public static bool IsSystemFont(string fontName)
        {
            // Matches names exactly and case-sensitively against the installed families only,
            // ignoring the configured font folders.
            return (from fontFamily in FontFamily.Families where (fontFamily.Name == fontName) select fontFamily).Any();
        }

        private static void EnsureFonts()
        {
            // Once the list exists, this check skips the lock. The second check inside the lock
            // stops two threads from building the list twice.
            if (availableFonts != null)
            {
                return;
            }

            lock (_mutex)
            {
                if (availableFonts != null)
                {
                    return;
                }

                // Filled before it is published, so another thread passing the unlocked check
                // reads the whole list.
                var fonts = new StringCollection();

                var config = GlobalServices.Instance.EnsureConfigurationManager();
                if (config.FontFactory != null)
                {
                    var customFonts = GetUserFonts(config.FontFactory);
                    // Configured fonts replace the installed list only when at least one is found;
                    // an empty or null result falls back to the installed families.
                    if (customFonts?.Any() == true)
                    {
                        foreach (var font in customFonts)
                            fonts.Add(font);
                        System.Threading.Volatile.Write(ref availableFonts, fonts);
                        return;
                    }
                }

                foreach (FontFamily fontFamily in FontFamily.Families)
                {
                    fonts.Add(fontFamily.Name);
                }
                System.Threading.Volatile.Write(ref availableFonts, fonts);
            }
        }

        internal static IEnumerable<string> GetUserFonts(FontsConfiguration fontFactory)
        {
            // Folders that do not exist are skipped. Full font names are returned lazily, so each
            // enumeration walks the collection again.
            var fc = new FontCollection();
            foreach (string folder in fontFactory.Folders)
            {
                if (Directory.Exists(folder))
                    fc.RegisterDirectory(folder);
            }
            return fc.Select(x => x.FullFontName);
        }

        /// <summary>
        /// Null until EnsureFonts publishes it, and never replaced afterwards.
        /// </summary>
        private static StringCollection availableFonts;
    }
}
