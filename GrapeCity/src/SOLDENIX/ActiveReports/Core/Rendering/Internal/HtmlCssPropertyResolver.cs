/*
 * Resolves CSS property values for one HTML element and keeps a separate cache for the element
 * itself and for its first-line and first-letter pseudo contexts. GetPropertyCssValue looks in the
 * cache for the current pseudo context and, on a miss, computes the value with
 * GetPropertyCssValueFunc. That method maps old HTML presentation attributes (align, valign,
 * bgcolor, border, nowrap, list type) onto CSS properties that no style declares, and otherwise
 * defers to the base resolver. Collecting a property, setting values or switching the pseudo
 * context empties all three caches, so no cached value outlives a change it depends on.
 */
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;
using System;
using System.Collections.Generic;
using System.Xml;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class HtmlCssPropertyResolver : CssPropertyResolverBase
    {
        /// <summary>
        /// Cache for the plain element, created eagerly; the first-line and first-letter caches
        /// below are created on first use, and the Clear calls use ?. because those caches may
        /// still be null.
        /// </summary>
        private readonly IDictionary<string, ICssValue> _cachedValues = new Dictionary<string, ICssValue>();
        private IDictionary<string, ICssValue> _cachedFirstLineValues;
        private IDictionary<string, ICssValue> _cachedFirstLetterValues;

        public HtmlCssPropertyResolver(XmlElement xmlElement)
            : base(xmlElement)
        {
        }

        public override void CollectProperty(string propertyName, int specificity, CssValueItem propertyValue, CssStyleSheetType source, PropertyPriority priority)
        {
            // Any cached value, including one taken from an HTML attribute, may depend on the
            // declared styles, so all caches are emptied before the base class records the new
            // property.
            _cachedValues.Clear();
            _cachedFirstLineValues?.Clear();
            _cachedFirstLetterValues?.Clear();
            base.CollectProperty(propertyName, specificity, propertyValue, source, priority);
        }

        public override void SetPropertyCssValues(string propertyName, string cssValues)
        {
            _cachedValues.Clear();
            _cachedFirstLineValues?.Clear();
            _cachedFirstLetterValues?.Clear();
            base.SetPropertyCssValues(propertyName, cssValues);
        }

        public override PseudoSelectors PseudoContext
        {
            get => base.PseudoContext;
            protected set
            {
                // Every cache is emptied on any context change, so a cached value lasts only until
                // the next switch, even though each context has its own dictionary.
                _cachedValues.Clear();
                _cachedFirstLineValues?.Clear();
                _cachedFirstLetterValues?.Clear();
                base.PseudoContext = value;
            }
        }

        public override ICssValue GetPropertyCssValue(string propertyName)
        {
            ICssValue result;
            switch (PseudoContext)
            {
                case PseudoSelectors.None:
                    if (_cachedValues.TryGetValue(propertyName, out result))
                        return result;
                    // On a miss, the computed value is stored even when it is null; the Dictionary
                    // accepts null values, so a later lookup returns that null without
                    // recomputing.
                    _cachedValues[propertyName] = result = GetPropertyCssValueFunc(propertyName);
                    return result;
                case PseudoSelectors.FirstLine:
                    if (_cachedFirstLineValues == null)
                        _cachedFirstLineValues = new Dictionary<string, ICssValue>();
                    if (_cachedFirstLineValues.TryGetValue(propertyName, out result))
                        return result;
                    _cachedFirstLineValues[propertyName] = result = GetPropertyCssValueFunc(propertyName);
                    return result;
                case PseudoSelectors.FirstLetter:
                    if (_cachedFirstLetterValues == null)
                        _cachedFirstLetterValues = new Dictionary<string, ICssValue>();
                    if (_cachedFirstLetterValues.TryGetValue(propertyName, out result))
                        return result;
                    _cachedFirstLetterValues[propertyName] = result = GetPropertyCssValueFunc(propertyName);
                    return result;
                // Any other pseudo context is computed on every call and never cached.
                default:
                    return GetPropertyCssValueFunc(propertyName);
            }
        }

        private ICssValue GetPropertyCssValueFunc(string propertyName)
        {
            // These five properties skip both the attribute fallback and the list-style handling
            // below and go straight to the base resolver.
            switch (propertyName)
            {
                case "font-family":
                case "font-weight":
                case "font-style":
                case "text-decoration":
                case "background-image":
                    return base.GetPropertyCssValue(propertyName);
                default:
                    // Attributes are consulted only when no style declares the property, or when
                    // the declared value has the Default type.
                    if (!HasPropertyCssValue(propertyName))
                    {
                        // For a table, align becomes float unless it is "center"; for example,
                        // align="right" yields float: right, with the attribute text passed as it
                        // stands.
                        if (ElementNode.Name == "table" &&
                            propertyName == "float" && ElementNode.HasAttribute("align"))
                        {
                            var table = ElementNode.GetAttribute("align");
                            if (!string.IsNullOrEmpty(table) && table != "center")
                                return CssValueItem.GetCssValue(table);
                        }

                        // For an img, align "left"/"right" answers float and
                        // "top"/"middle"/"bottom" answers vertical-align, e.g. align="middle"
                        // gives Middle. Any other align value falls through to the map below,
                        // where vertical-align is read from valign and float has no entry.
                        if (ElementNode.Name == "img" && (propertyName == "float" || propertyName == "vertical-align") && ElementNode.HasAttribute("align"))
                        {
                            var image = ElementNode.GetAttribute("align");
                            if (!string.IsNullOrEmpty(image))
                            {
                                if ((image == "left" || image == "right") && propertyName == "float")
                                    return image == "left" ? Left : Right;
                                if ((image == "top" || image == "middle" || image == "bottom") && propertyName == "vertical-align")
                                    return image == "top" ? Top : image == "bottom" ? Bottom : Middle;
                            }
                        }

                        // General attribute lookup, e.g. background-color from bgcolor or padding
                        // from cellpadding; an empty attribute value is skipped.
                        if (_attributeMap.TryGetValue(propertyName, out var htmlAttribute))
                            if (ElementNode.HasAttribute(htmlAttribute))
                            {
                                var attributeValue = ElementNode.GetAttribute(htmlAttribute);
                                if (!string.IsNullOrEmpty(attributeValue))
                                    return CssValueItem.GetCssValue(attributeValue);
                            }

                        // The presence of a nowrap attribute alone is enough, whatever its value;
                        // this name check ignores case, unlike the ordinal checks above.
                        if (propertyName.Equals("white-space", StringComparison.InvariantCultureIgnoreCase) && ElementNode.HasAttribute("nowrap"))
                            return NoWrap;

                        // A border style becomes solid when border is present and not "0", or when
                        // bordercolor is non-empty. For example, border="1" yields Solid here, and
                        // the border width comes from the same attribute through the map.
                        if ((propertyName.Equals("border-top-style", StringComparison.InvariantCultureIgnoreCase)
                            || propertyName.Equals("border-left-style", StringComparison.InvariantCultureIgnoreCase)
                            || propertyName.Equals("border-right-style", StringComparison.InvariantCultureIgnoreCase)
                            || propertyName.Equals("border-bottom-style", StringComparison.InvariantCultureIgnoreCase))
                            && (ElementNode.HasAttribute("border") && ElementNode.GetAttribute("border") != "0"
                            || ElementNode.HasAttribute("bordercolor") && !String.IsNullOrEmpty(ElementNode.GetAttribute("bordercolor"))))
                            return Solid;
                    }
                    // No attribute rule matched, so control goes on to the list-style check and
                    // then to the base resolver.
                    break;
            }

            // This check runs whether or not a style declares list-style-type, so an ol or ul type
            // attribute takes precedence. An ol type that is not recognized falls through to the
            // base resolver.
            if (propertyName.Equals("list-style-type", StringComparison.InvariantCultureIgnoreCase))
            {
                if (ElementNode.Name == "ol" && ElementNode.HasAttribute("type"))
                {
                    var type = GetOrderedListType(ElementNode.GetAttribute("type"));
                    if (type != null)
                        return CssValueItem.GetCssValue(type);
                }

                // For ul, the type text (e.g. "square") is used unchanged.
                if (ElementNode.Name == "ul" && ElementNode.HasAttribute("type"))
                    return CssValueItem.GetCssValue(ElementNode.GetAttribute("type"));
            }

            return base.GetPropertyCssValue(propertyName);
        }

        /// <summary>
        /// Case-sensitive mapping of the ol type codes: "A" gives upper-alpha and "a" gives
        /// lower-alpha; any other code gives null.
        /// </summary>
        private string GetOrderedListType(string value)
        {
            switch (value)
            {
                case "A":
                    return "upper-alpha";
                case "a":
                    return "lower-alpha";
                case "1":
                    return "decimal";
                case "I":
                    return "upper-roman";
                case "i":
                    return "lower-roman";
            }

            return null;
        }

        private bool HasPropertyCssValue(string propertyName)
        {
            // A declaration whose value has the Default type counts as absent.
            return (this.DeclaredStyles.TryGetValue(propertyName, out CssDeclaration property) && property.CssValue.CssValueType != CssValueType.Default);
        }

        /// <summary>
        /// Maps a CSS property to the HTML attribute it is read from; the four border widths share
        /// "border" and the four border colors share "bordercolor".
        /// </summary>
        static readonly IDictionary<string, string> _attributeMap = new Dictionary<string, string>
        {
         { "text-align", "align" },
         { "vertical-align", "valign" },
         { "width", "width" },
         { "height", "height" },
         { "background-color", "bgcolor" },
         { "padding", "cellpadding" },
         { "border-spacing", "cellspacing" },
         { "border-top-width", "border" },
         { "border-bottom-width", "border" },
         { "border-left-width", "border" },
         { "border-right-width", "border" },
         { "border-top-color", "bordercolor" },
         { "border-bottom-color", "bordercolor" },
         { "border-left-color", "bordercolor" },
         { "border-right-color", "bordercolor" }
        };

        /// <summary>
        /// Shared Custom-typed keyword values returned by the attribute rules.
        /// </summary>
        static readonly CssValueItem Left = new CssValueItem(CssValueType.Custom, "left");
        static readonly CssValueItem Right = new CssValueItem(CssValueType.Custom, "right");
        static readonly CssValueItem Top = new CssValueItem(CssValueType.Custom, "top");
        static readonly CssValueItem Middle = new CssValueItem(CssValueType.Custom, "middle");
        static readonly CssValueItem Bottom = new CssValueItem(CssValueType.Custom, "bottom");
        static readonly CssValueItem NoWrap = new CssValueItem(CssValueType.Custom, "nowrap");
        static readonly CssValueItem Solid = new CssValueItem(CssValueType.Custom, "solid");
    }
}
