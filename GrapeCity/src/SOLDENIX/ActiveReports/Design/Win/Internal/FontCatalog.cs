/*
 * Backs the font pickers with a lazily built list of installed font family names and a fixed list
 * of point sizes. It also has helpers that fix a style so the family supports it and fix a size
 * string so it is a valid length between 1 and 200 points. The name list is built once under a
 * lock with a double check and then shared by every caller.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;

using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class FontCatalog
    {
        private static StringCollection _availableFonts;
        private static readonly object _mutex = new object();
        private static readonly string[] defaultSizes = { "8", "9", "10", "11", "12", "14", "16", "18", "20", "22", "24", "26", "28", "36", "48", "72" };

        private FontCatalog()
        {
        }

        public static ICollection NameList
        {
            get
            {
                EnsureFonts();
                return _availableFonts;
            }
        }

        public static ICollection SizeList
        {
            get { return defaultSizes; }
        }

        /// <summary>
        /// If the name is not an installed family, the FontFamily constructor throws
        /// ArgumentException and the style is returned unchanged. Otherwise an unsupported style
        /// falls back to Regular, then Bold, then Italic, then Bold|Italic, and keeps the original
        /// style if none of these is available. For example, Bold|Underline on a family that only
        /// has Regular becomes Regular|Underline.
        /// </summary>
        public static FontStyle ValidateStyle(string name, FontStyle style)
        {
            FontFamily selection;
            try
            {
                selection = new FontFamily(name);
            }
            catch (ArgumentException)
            {
                return style;
            }
            if (!selection.IsStyleAvailable(style))
            {
                // if the underline or strikeout style is set, we need to preserve it
                bool u = (style & FontStyle.Underline) != 0 ;
                bool s = (style & FontStyle.Strikeout) != 0 ;

                if (selection.IsStyleAvailable(FontStyle.Regular))
                    style = FontStyle.Regular;
                else if (selection.IsStyleAvailable(FontStyle.Bold))
                    style = FontStyle.Bold;
                else if (selection.IsStyleAvailable(FontStyle.Italic))
                    style = FontStyle.Italic;
                else if (selection.IsStyleAvailable(FontStyle.Bold | FontStyle.Italic))
                    style = FontStyle.Bold| FontStyle.Italic;

                if (u)
                    style |= FontStyle.Underline;

                if (s)
                    style |= FontStyle.Strikeout;
            }
            return style;
        }

        /// <summary>
        /// The string is tried as given and then with "pt" appended, and null is returned when
        /// neither form is a valid length in range. For example, "300" fails and "300pt" is 300
        /// points, which is over the limit, so the result is null.
        /// </summary>
        public static string ValidateSize(string size)
        {
            if (FontSizeValueIsValid(size))
            {
                return size;
            }
            else
            {
                size += "pt";
                if (FontSizeValueIsValid(size))
                {
                    return size;
                }
                return null;
            }
        }

        private static bool FontSizeValueIsValid(string fontSizeValue)
        {
            Length len = new Length(fontSizeValue);
            if (!len.IsValid)
            {
                return false;
            }
            float points = len.ToPoints();
            // Both bounds are inclusive, so 1pt and 200pt are both accepted.
            if (points >= 1 && points <= 200)
            {
                return true;
            }
            return false;
        }

        private static void EnsureFonts()
        {
            // Once the list is published, callers return here without taking the lock.
            if (_availableFonts != null)
                return;
            lock (_mutex)
            {
                // This is checked again because another thread may have built the list while this
                // one waited for the lock.
                if (_availableFonts != null)
                    return;
                // The list is filled before it is published, so a thread taking the unlocked path
                // sees it whole.
                var fonts = new StringCollection();
                foreach (FontFamily family in FontFamily.Families)
                {
                    fonts.Add(family.Name);
                }
                System.Threading.Volatile.Write(ref _availableFonts, fonts);
            }
        }
    }
}
