using System;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class FontFamilyExtensions
    {
        /// <summary>
        /// Resolve font family string accordingly to the registered font families.
        /// </summary>
        /// <param name="fontNameResolver">Font name resolver.</param>
        /// <param name="fontFamilyNames">Font family names.</param>
        /// <param name="defaultFontFamilyName">Default font family name.</param>
        /// <returns>Resolved font family if a matching font family is found; otherwise the default font family name.</returns>
        public static string ResolveFontFamily(this GrapeCity.ActiveReports.Drawing.IFontNameResolver fontNameResolver,
            string fontFamilyNames, string defaultFontFamilyName = null)
        {
            // A null resolver gives null, not the default name.
            if (fontNameResolver == null) return null;
            // Quotes are stripped so CSS-like lists such as "'Arial', \"Segoe UI\"" split into
            // plain names.
            fontFamilyNames = fontFamilyNames.Replace("\"", "");
            fontFamilyNames = fontFamilyNames.Replace("'", "");
            // A resolved name counts when it equals the requested name, or when it differs from
            // the default, so a silent fallback to the default does not win over a later entry in
            // the list.
            var anyFontFamily = from fontFamilyName in fontFamilyNames.Split(',').Select(a => a.Trim()) where !string.IsNullOrEmpty(fontFamilyName) select new { fontFamilyName, resolvedFontFamily = fontNameResolver.GetFontFamily(fontFamilyName) } into resolved where !string.IsNullOrEmpty(resolved.resolvedFontFamily) where resolved.resolvedFontFamily == resolved.fontFamilyName || resolved.resolvedFontFamily != defaultFontFamilyName select resolved.resolvedFontFamily;
            var resolvedFontFamilyName = anyFontFamily.FirstOrDefault();
            // Null is returned when nothing matches and no default is given.
            return resolvedFontFamilyName ?? defaultFontFamilyName;
        }
    }
}
