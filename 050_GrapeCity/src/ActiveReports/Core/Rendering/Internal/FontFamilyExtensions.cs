using System;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class FontFamilyExtensions
    {
        /// <summary>
        /// Resolves fonts family via FontNameResolver supplied by the render context
        /// </summary>
        /// <param name="fontNameResolver">UFont names resolver from RenderContext</param>
        /// <param name="fontFamilies">UFont families string to resolve w/ help of UFontNameResolver</param>
        /// <param name="defaultFont">Default font family to resolve in case UFontNameResolver.GetFontFamily is not supplied</param>
        /// <returns>Resolved font family that is installed on the user machine</returns>
        public static string ResolveFontFamily(this GrapeCity.ActiveReports.Drawing.IFontNameResolver fontNameResolver, string fontFamilies, string defaultFont = null)
        {
            // A null resolver yields null, not defaultFont.
            if (fontNameResolver == null)
            {
                return null;
            }

            // Quotes are stripped so CSS-style lists such as "'Arial', sans-serif" resolve by bare
            // names.
            fontFamilies = fontFamilies.Replace("\"", "");
            fontFamilies = fontFamilies.Replace("'", "");
            var fonts = fontFamilies.Split(',').Select(_ => _.Trim());
            foreach (var f in fonts)
            {
                // is f valid font name
                if (string.IsNullOrEmpty(f))
                    continue;
                // resolve the font name

                string faceName = fontNameResolver.GetFontFamily(f);
                // check if it is a valid result
                if (string.IsNullOrEmpty(faceName))
                    continue;
                // the generic default font substituted for another font means this one is not available, keep retrying with the next font in the list
                if (faceName != f && faceName == defaultFont)
                    continue;
                return faceName;
            }
            // Reached when no entry resolves to a usable face; may be null.
            return defaultFont;
        }
    }
}
