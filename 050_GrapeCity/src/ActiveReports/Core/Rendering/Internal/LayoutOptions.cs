/*
 * Memoizes FontInfo objects built from computed CSS, so repeated font lookups for text under the
 * same element skip re-reading the style. GetFontForStyle maps the given node to its styled
 * element through StyleResolver and checks a dictionary keyed by that element and the
 * pseudo-selector. On a miss it reads font-family, size, weight, italic and text-decoration from
 * the declaration, builds the FontInfo and stores it. ClearFontForStyleCache empties that
 * dictionary.
 */
using System.Collections.Generic;
using System.Xml;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;
using GrapeCity.ActiveReports.Core.Rendering.Internal;


namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Caches the <see cref="FontInfo"/> created for <see cref="ICssStyleDeclaration"/>. Used to speed up font-resolution in cases with many text fragments.
	/// </summary>
	/// <remarks>
	/// We do not see a reason to implement it as a singleton as it is quite easy to share the instance.
	/// </remarks>
	internal class LayoutOptions
    {
        /// <summary>
        /// Keyed only by element and pseudo-selector, so a later call for the same pair returns the
        /// first FontInfo no matter which style, resolver or default font it passes; clearing is
        /// the only way to have such entries rebuilt.
        /// </summary>
        private readonly Dictionary<StyleCacheKey, FontInfo>
            _fontForStyleCache = new Dictionary<StyleCacheKey, FontInfo>();

        internal void ClearFontForStyleCache()
        {
            _fontForStyleCache.Clear();
        }

		public FontInfo GetFontForStyle(ICssStyleDeclaration style, XmlNode element,
            PseudoSelectors pseudoSelector, IFontNameResolver fontNameResolver, string defaultFont)
        {
            FontInfo styleCache = null;
            // Text and other non-element nodes map to their nearest element ancestor; a null node,
            // or one outside an HtmlDocument, yields null and turns off caching for this call.
            ElementNode styledElement = element != null ? StyleResolver.DetermineStyledElement(element) : null;
            StyleCacheKey quickKey = null;

            if (styledElement != null)
            {
                quickKey = new StyleCacheKey(styledElement, pseudoSelector);

                if (_fontForStyleCache.TryGetValue(quickKey, out styleCache))
                {
                    return styleCache;
                }
            }

            string fontFamily = style.GetPropertyValue("font-family");
            // When the resolver produces no name, the raw font-family text is kept as the family.
            string fontFamilyNew = FontFamilyExtensions.ResolveFontFamily(fontNameResolver, fontFamily, defaultFont) ?? fontFamily;

            float fontSize = LineBox.ElementFontSize(style, element, pseudoSelector);

            // A zero computed size falls back to 14 pixels, which becomes 10.5 points in the
            // conversion below.
            if (fontSize == 0)
            {
                fontSize = 14;
            }

            FontDecoration decoration = FontDecoration.None;
            FontStyle fontStyle = FontStyle.Normal;
            FontWeight weight = FontWeight.Normal;

            //Get font weight
            var fontWeight = style.GetPropertyCssValue("font-weight");
            if (fontWeight != null)
            {
                // The number is truncated to int and matched exactly, so only 0, the hundreds up
                // to 900 and 1000 change the weight; a value such as 450 leaves it Normal.
                switch ((int)((CssPrimitiveValue)fontWeight).GetFloatValue(CssPrimitiveType.Number))
                {
                    case 0:
                        weight = FontWeight.Lighter;
                        break;
                    case 100:
                        weight = FontWeight.Thin;
                        break;
                    case 200:
                        weight = FontWeight.ExtraLight;
                        break;
                    case 300:
                        weight = FontWeight.Light;
                        break;
                    case 400:
                        weight = FontWeight.Normal;
                        break;
                    case 500:
                        weight = FontWeight.Medium;
                        break;
                    case 600:
                        weight = FontWeight.SemiBold;
                        break;
                    case 700:
                        weight = FontWeight.Bold;
                        break;
                    case 800:
                        weight = FontWeight.ExtraBold;
                        break;
                    case 900:
                        weight = FontWeight.Heavy;
                        break;
                    case 1000:
                        weight = FontWeight.Bolder;
                        break;
                }
            }

            var fontStyleValue = style.GetPropertyValue("font-style")?.ToLower();

            if (fontStyleValue != null)
            {
                // A substring test, so any value containing italic sets the flag while oblique
                // leaves the style Normal.
                if (fontStyleValue.Contains("italic"))
                {
	                fontStyle |= FontStyle.Italic;
                }
            }

            var textDecoration = style.GetPropertyValue("text-decoration")?.ToLower();

            // Each keyword is tested on its own and the flags are combined, so "underline
            // line-through" yields both Underline and Linethrough.
            if (textDecoration != null)
            {
                if (textDecoration.Contains("underline"))
                {
	                decoration |= FontDecoration.Underline;
                }
                if (textDecoration.Contains("line-through"))
                {
	                decoration |= FontDecoration.Linethrough;
                }
                if (textDecoration.Contains("overline"))
                {
	                decoration |= FontDecoration.Overline;
                }
            }

            // Sizes are CSS pixels and FontInfo receives points: at 96 px and 72 pt per inch, 16
            // px becomes 16 * 72 / 96 = 12 pt.
            styleCache = new FontInfo(fontFamilyNew, fontSize * 72 / 96, fontStyle, weight, decoration);

            // Only results tied to an element are cached, using the key built for the lookup
            // above.
            if (styledElement != null)
            {
                _fontForStyleCache.Add(quickKey, styleCache);
            }

            return styleCache;
        }
    }
}
