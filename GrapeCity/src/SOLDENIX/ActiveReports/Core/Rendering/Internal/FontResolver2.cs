/*
 * Turns the resolved CSS of an XML/HTML node into a FontInfo for text rendering, caching the
 * result per styled element and pseudo-selector. GetFontForStyle finds the node's styled element,
 * returns a cached font when one exists, and otherwise builds one. It reads the family, size,
 * weight, italic style and decorations from the style and converts the size from CSS pixels to
 * points. Only results for nodes that have a styled element are cached, and cached entries stay
 * until ClearCache is called.
 */
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;
using System.Collections.Generic;
using System.Xml;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class FontResolver2
    {
        /// <summary>
        /// Empties the per-element cache, so the next lookups rebuild fonts from the current styles
        /// instead of returning fonts computed earlier.
        /// </summary>
        internal void ClearCache()
        {
            fontCache.Clear();
        }

        public FontInfo GetFontForStyle(ICssStyleDeclaration resolvedStyle, XmlNode domElement, PseudoSelectors pseudoSelector, IFontNameResolver fontNameResolver, string fontFamilyOverride)
        {
            FontInfo fontInfo = null;
            // The node itself, or its nearest styled ancestor, gives the cache key;
            // DetermineStyledElement throws when the node's document is not an HtmlDocument.
            StyledElement domStyledNode = (domElement != null) ? StyleResolver.DetermineStyledElement(domElement) : null;
            FontCacheKey fontCacheKey = null;
            if (domStyledNode != null)
            {
                // The key pairs the element with the pseudo-selector, so an element and its
                // pseudo-elements get separate cache entries.
                fontCacheKey = new FontCacheKey(domStyledNode, pseudoSelector);
                if (fontCache.TryGetValue(fontCacheKey, out fontInfo))
                    return fontInfo;
            }

            string fontFamily = resolvedStyle.GetPropertyValue("font-family");
            // When the resolver returns null, the raw font-family text from the CSS is used as the
            // family name.
            string fontFamilyName = FontFamilyExtensions.ResolveFontFamily(fontNameResolver, fontFamily, fontFamilyOverride) ?? fontFamily;

            float fontSizeInPx = LineBox.ElementFontSize(resolvedStyle, domElement, pseudoSelector);
            // A zero size falls back to 14px, which the conversion below turns into 10.5pt.
            if (fontSizeInPx == 0f) fontSizeInPx = 14;

            FontDecoration fontDecorations = FontDecoration.None;
            FontStyle fontStyles = FontStyle.Normal;
            FontWeight fontWeight = FontWeight.Normal;
            var weight = resolvedStyle.GetPropertyCssValue("font-weight");
            if (weight != null)
            {
                // The numeric weight is truncated to an int. A weight outside the listed hundreds,
                // such as 450, matches no case and stays Normal, and 400 is Normal as well.
                switch ((int)((CssNumericValue)weight).GetFloatValue(CssPrimitiveType.Number))
                {
                    case 100: fontWeight = FontWeight.Thin; break;
                    case 0: fontWeight = FontWeight.W0; break;
                    case 200: fontWeight = FontWeight.ExtraLight; break;
                    case 300: fontWeight = FontWeight.Light; break;
                    case 400: break;
                    case 500: fontWeight = FontWeight.Medium; break;
                    case 600: fontWeight = FontWeight.SemiBold; break;
                    case 700: fontWeight = FontWeight.Bold; break;
                    case 800: fontWeight = FontWeight.ExtraBold; break;
                    case 900: fontWeight = FontWeight.Heavy; break;
                    case 1000: fontWeight = FontWeight.W1000; break;
                }
            }

            string fontStyleCss = resolvedStyle.GetPropertyValue("font-style")?.ToLower();
            // Substring matching after lowercasing, so "Italic" counts as well as "italic".
            if (fontStyleCss != null && fontStyleCss.Contains("italic"))
            {
                fontStyles |= FontStyle.Italic;
            }

            // Each decoration keyword sets its own flag, so "underline line-through" yields both
            // Underline and Linethrough.
            string textDecorationCss = resolvedStyle.GetPropertyValue("text-decoration")?.ToLower();
            if (textDecorationCss != null)
            {
                if (textDecorationCss.Contains("underline"))
                    fontDecorations |= FontDecoration.Underline;
                if (textDecorationCss.Contains("line-through"))
                    fontDecorations |= FontDecoration.Linethrough;
                if (textDecorationCss.Contains("overline"))
                    fontDecorations |= FontDecoration.Overline;
            }

            // The size is converted from 96-dpi pixels to points: 16px becomes 16 * 72 / 96 =
            // 12pt.
            fontInfo = new FontInfo(fontFamilyName, fontSizeInPx * 72.0f / 96.0f, fontStyles, fontWeight, fontDecorations);
            // A node with no styled element has no cache key, so its font is rebuilt on every
            // call.
            if (domStyledNode != null)
            {
                fontCache.Add(fontCacheKey, fontInfo);
            }
            return fontInfo;
        }

        /// <summary>
        /// Keyed by styled element and pseudo-selector; entries are only added after a failed
        /// lookup, so Add never sees an existing key.
        /// </summary>
        private readonly Dictionary<FontCacheKey, FontInfo> fontCache = new Dictionary<FontCacheKey, FontInfo>();
    }
}
