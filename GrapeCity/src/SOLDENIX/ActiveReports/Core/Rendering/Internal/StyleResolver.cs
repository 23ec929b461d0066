/*
 * Computes CSS styles for nodes of an HtmlDocument and rewrites element margins so that layout
 * follows block margin collapsing. ResolveStyle finds the styled element for a node. When
 * absolutes are allowed, CorrectStyling first sets inline margins on the element, its first and
 * last children and its next sibling. The method then asks the document for the computed style and
 * passes it to CorrectMargins, which drops user-agent margins on content inside table cells.
 * DetermineStyledElement maps any node to itself or its nearest styled ancestor and is shared with
 * the font resolver. Every correction works by calling SetPropertyCssValues on elements, so
 * resolving a style changes the document.
 */
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;
using System;
using System.Globalization;
using System.Xml;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class StyleResolver
    {
        /// <summary>
        /// Throws when the node's document is not an HtmlDocument, or when neither the node nor any
        /// ancestor is a styled element.
        /// </summary>
        public static ICssStyleDeclaration ResolveStyle(XmlNode domElement, PseudoSelectors pseudoElement, bool allowAbsolutes = true)
        {
            var styledElement = DetermineStyledElement(domElement);
            var doc = domElement.OwnerDocument as HtmlDocument;
            if (styledElement != null)
            {
                if (allowAbsolutes)
                {
                    // The margin rewriting runs before the computed style is requested. It is
                    // skipped when allowAbsolutes is false.
                    CorrectStyling(styledElement, pseudoElement);
                }
                var style = doc.GetComputedStyle(styledElement, pseudoElement);
                CorrectMargins(styledElement, style);
                return style;
            }
            throw new InvalidOperationException("could not resolve parent style!");
        }

        /// <summary>
        /// Drops user-agent margins from an element directly inside a td or th, except for ol and
        /// ul elements. Left and right margins are always considered. The top margin is considered
        /// only for the cell's first child, and the bottom margin only for its last child.
        /// </summary>
        private static void CorrectMargins(StyledElement element, ICssStyleDeclaration style)
        {
            var parentElement = DetermineStyledElement(element.ParentNode);
            if (!(element.LocalName.Equals("ol", StringComparison.InvariantCultureIgnoreCase) || element.LocalName.Equals("ul", StringComparison.InvariantCultureIgnoreCase)) &&
                (parentElement.LocalName.Equals("td", StringComparison.InvariantCultureIgnoreCase) || parentElement.LocalName.Equals("th", StringComparison.InvariantCultureIgnoreCase)))
            {
                if (IsUserAgentMargin(style, "margin-left"))
                    element.SetPropertyCssValues("margin-left", "0");
                if (IsUserAgentMargin(style, "margin-right"))
                    element.SetPropertyCssValues("margin-right", "0");
                // Identity comparison against the parent's first child; an element that is not
                // first keeps its user-agent top margin.
                if (parentElement.FirstChild == element && IsUserAgentMargin(style, "margin-top"))
                    element.SetPropertyCssValues("margin-top", "0");
                if (parentElement.LastChild == element && IsUserAgentMargin(style, "margin-bottom"))
                    element.SetPropertyCssValues("margin-bottom", "0");
            }
        }

        /// <summary>
        /// True when the margin comes from the user-agent stylesheet. A primitive value must also
        /// be non-zero, so a user-agent margin of 0 returns false. Non-primitive values are judged
        /// by origin alone, and a missing property returns false.
        /// </summary>
        private static bool IsUserAgentMargin(ICssStyleDeclaration style, string property)
        {
            var marginProperty = style.GetProperty(property);
            if (marginProperty == null) return false;
            if (marginProperty.CssValue is ICssPrimitiveValue valMargin)
            {
                var marginSizeNumeric = valMargin.GetFloatValue(valMargin.PrimitiveType);
                return marginProperty.Origin == CssStyleSheetType.UserAgent && marginSizeNumeric != 0;
            }
            return marginProperty.Origin == CssStyleSheetType.UserAgent;
        }

        /// <summary>
        /// Collapses margins in CSS block style by moving the larger of two adjoining margins onto
        /// one element, as "N.NNpx", and setting the other to "0em". It handles three pairs: the
        /// element's top with its first child's top, the element's bottom with its last child's
        /// bottom, and the element's bottom with the next sibling's top. Each pair is skipped when
        /// either side is absolutely positioned, when the element or the child floats, or when the
        /// child has clear other than none.
        /// </summary>
        private static void CorrectStyling(StyledElement element, PseudoSelectors pseudoElement)
        {
            var pStyle = element.GetComputedStyle(pseudoElement);

            var pPosition = pStyle.GetPropertyCssValue("position");
            var pFloat = pStyle.GetPropertyCssValue("float");
            var pMarginBttm = (pStyle.GetPropertyCssValue("margin-bottom") as CssLengthValue);

            // Table-part displays such as table-row or table-cell leave the method before any
            // change; table-caption is still processed.
            var displayCSS = pStyle.GetPropertyCssValue("display").CssText;
            if (displayCSS.StartsWith("table-", StringComparison.InvariantCultureIgnoreCase) && !displayCSS.Equals("table-caption", StringComparison.InvariantCultureIgnoreCase))
                return;

            var pBorder = pStyle.GetPropertyCssValue("border");
            var pPadding = pStyle.GetPropertyCssValue("padding");
            var pHeight = pStyle.GetPropertyCssValue("height");
            var pMinHeight = pStyle.GetPropertyCssValue("min-height");

            // An empty element with no border, no padding, auto height and zero min-height has
            // both vertical margins set to 0em.
            if (element.InnerText == string.Empty)
            {
                if (pBorder.IfNotNull(f => f.CssText).Equals("none"))
                    if (pPadding.IfNotNull(f => f.CssText).Equals("0"))
                        if (pHeight.IfNotNull(f => f.CssText).Equals("auto"))
                            if (pMinHeight.IfNotNull(f => f.CssText).Equals("0"))
                            {
                                element.SetPropertyCssValues("margin-bottom", "0em");
                                element.SetPropertyCssValues("margin-top", "0em");
                            }
            }

            // First-child pair. It applies only when the parent has no border, no padding, auto
            // height and zero min-height, so nothing separates the two top margins.
            if (element.FirstChild is StyledElement cChild)
            {
                var cStyle = cChild.GetComputedStyle(pseudoElement);
                var cMargin = (cStyle.GetPropertyCssValue("margin-top") as CssLengthValue);
                var pMargin = (pStyle.GetPropertyCssValue("margin-top") as CssLengthValue);

                var cPosition = cStyle.GetPropertyCssValue("position");
                var cFloat = cStyle.GetPropertyCssValue("float");
                var cClear = cStyle.GetPropertyCssValue("clear");

                var cDisplayCSS = cStyle.GetPropertyCssValue("display").CssText;
                if (!(cDisplayCSS.StartsWith("table-", StringComparison.InvariantCultureIgnoreCase) && !cDisplayCSS.Equals("table-caption", StringComparison.InvariantCultureIgnoreCase)))
                {
                    if (!pPosition.IfNotNull(f => f.CssText).Equals("absolute"))
                    {
                        if (!cPosition.IfNotNull(f => f.CssText).Equals("absolute"))
                        {
                            if (pFloat.IfNotNull(f => f.CssText).Equals("none"))
                            {
                                if (cFloat.IfNotNull(f => f.CssText).Equals("none"))
                                {
                                    if (cClear.IfNotNull(f => f.CssText).Equals("none"))
                                    {
                                        if (pBorder.IfNotNull(f => f.CssText).Equals("none"))
                                        {
                                            if (pPadding.IfNotNull(f => f.CssText).Equals("0"))
                                            {
                                                if (pHeight.IfNotNull(f => f.CssText).Equals("auto"))
                                                {
                                                    if (pMinHeight.IfNotNull(f => f.CssText).Equals("0"))
                                                    {
                                                        // Values in different units are compared in px, so 1em
                                                        // and 16px count as equal when they render the same.
                                                        var unit = cMargin.PrimitiveType == pMargin.PrimitiveType ? cMargin.PrimitiveType : CssPrimitiveType.Px;
                                                        // Both margins are read in one unit; with 10px on
                                                        // the parent and 1.5em on a child whose font size is
                                                        // 16px, the units differ, so px is used and the
                                                        // values are 10 and 24.
                                                        double cMarginDouble = cMargin.GetFloatValue(unit);
                                                        double pMarginDouble = pMargin.GetFloatValue(unit);

                                                        // Equal margins only need the child's margin
                                                        // removed, because the parent already carries the
                                                        // same amount.
                                                        if (cMarginDouble == pMarginDouble)
                                                        {
                                                            cChild.SetPropertyCssValues("margin-top", "0em");
                                                        }
                                                        else
                                                        {
                                                            // The larger margin is taken in px; in the 10px/24px
                                                            // example, 24 wins.
                                                            var margin = (cMarginDouble > pMarginDouble) ? cMargin.IfNotNull(p => p).GetFloatValue(CssPrimitiveType.Px) : pMargin.GetFloatValue(CssPrimitiveType.Px);
                                                            // Formatted with the invariant culture so the
                                                            // decimal separator is always a dot, giving
                                                            // "24.00px" in the example.
                                                            element.SetPropertyCssValues("margin-top", margin.ToString("0.00", CultureInfo.InvariantCulture) + "px");

                                                            cChild.SetPropertyCssValues("margin-top", "0em");
                                                        }

                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Last-child pair for bottom margins. It requires max-height none instead of the
            // min-height check used for the first child.
            if (element.LastChild is StyledElement lChild)
            {
                var cStyle = lChild.GetComputedStyle(pseudoElement);
                var cMargin = (cStyle.GetPropertyCssValue("margin-bottom") as CssLengthValue);
                var cPosition = cStyle.GetPropertyCssValue("position");
                var cFloat = cStyle.GetPropertyCssValue("float");
                var cClear = cStyle.GetPropertyCssValue("clear");
                var pMaxHeight = pStyle.GetPropertyCssValue("max-height");

                var cDisplayCSS = cStyle.GetPropertyCssValue("display").CssText;
                if (!(cDisplayCSS.StartsWith("table-", StringComparison.InvariantCultureIgnoreCase) && !cDisplayCSS.Equals("table-caption", StringComparison.InvariantCultureIgnoreCase)))
                {
                    if (!pPosition.IfNotNull(f => f.CssText).Equals("absolute"))
                    {
                        if (!cPosition.IfNotNull(f => f.CssText).Equals("absolute"))
                        {
                            if (pFloat.IfNotNull(f => f.CssText).Equals("none"))
                            {
                                if (cFloat.IfNotNull(f => f.CssText).Equals("none"))
                                {
                                    if (cClear.IfNotNull(f => f.CssText).Equals("none"))
                                    {
                                        if (pBorder.IfNotNull(f => f.CssText).Equals("none"))
                                        {
                                            if (pPadding.IfNotNull(f => f.CssText).Equals("0"))
                                            {
                                                if (pHeight.IfNotNull(f => f.CssText).Equals("auto"))
                                                {
                                                    if (pMaxHeight.IfNotNull(f => f.CssText).Equals("none"))
                                                    {
                                                        // Both margins are nullable here. When both are
                                                        // missing, the lifted comparison below treats them
                                                        // as equal and only the child's margin-bottom is set
                                                        // to 0em.
                                                        var unit = cMargin?.PrimitiveType == pMarginBttm?.PrimitiveType ? cMargin.IfNotNull(m => m.PrimitiveType) : CssPrimitiveType.Px;
                                                        double? cMarginDouble = cMargin?.GetFloatValue(unit);
                                                        double? pMarginDouble = pMarginBttm?.GetFloatValue(unit);

                                                        if (pMarginDouble == cMarginDouble)
                                                        {
                                                            lChild.SetPropertyCssValues("margin-bottom", "0em");
                                                        }
                                                        else
                                                        {
                                                            // The larger bottom margin moves to the parent in
                                                            // px, and the child's bottom margin is then cleared.
                                                            var margin = (pMarginDouble > cMarginDouble) ? pMarginBttm.IfNotNull(m => m).GetFloatValue(CssPrimitiveType.Px) : cMargin.IfNotNull(m => m).GetFloatValue(CssPrimitiveType.Px);
                                                            element.SetPropertyCssValues("margin-bottom", margin.ToString("0.00", CultureInfo.InvariantCulture) + "px");

                                                            lChild.SetPropertyCssValues("margin-bottom", "0em");
                                                        }

                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Sibling pair: the element's bottom margin collapses with the next styled sibling's
            // top margin. This pair does not check border, padding or height.
            if (element.NextSibling is StyledElement next)
            {
                var cStyle = next.GetComputedStyle(pseudoElement);
                var cMargin = (cStyle.GetPropertyCssValue("margin-top") as CssLengthValue);
                var cPosition = cStyle.GetPropertyCssValue("position");
                var cFloat = cStyle.GetPropertyCssValue("float");
                var cClear = cStyle.GetPropertyCssValue("clear");

                var cDisplayCSS = cStyle.GetPropertyCssValue("display").CssText;
                if (!(cDisplayCSS.StartsWith("table-", StringComparison.InvariantCultureIgnoreCase) && !cDisplayCSS.Equals("table-caption", StringComparison.InvariantCultureIgnoreCase)))
                {
                    if (!pPosition.IfNotNull(f => f.CssText).Equals("absolute"))
                    {
                        if (!cPosition.IfNotNull(f => f.CssText).Equals("absolute"))
                        {
                            if (pFloat.IfNotNull(f => f.CssText).Equals("none"))
                            {
                                if (cFloat.IfNotNull(f => f.CssText).Equals("none"))
                                {
                                    if (cClear.IfNotNull(f => f.CssText).Equals("none"))
                                    {
                                        // https://www.w3.org/TR/CSS2/visuren.html#collapsing-margins
                                        // The bottom margin of an in-flow block element always collapses with the top margin of its next
                                        // in-flow block-level sibling, unless that sibling has clearance.
                                        // collapse bottom of child with top of next

                                        var unit = cMargin.IfNotNull(m => m.PrimitiveType) == pMarginBttm.IfNotNull(m => m.PrimitiveType) ? cMargin.IfNotNull(m => m.PrimitiveType) : CssPrimitiveType.Px;
                                        // pMarginBttm was read from the element's style at the
                                        // start of the method, before any display check.
                                        double cMarginDouble = cMargin.IfNotNull(m => m).GetFloatValue(unit);
                                        double pMarginDouble = pMarginBttm.IfNotNull(m => m).GetFloatValue(unit);

                                        // Equal margins remove the element's bottom margin and
                                        // keep the sibling's top margin.
                                        if (cMarginDouble == pMarginDouble)
                                        {
                                            element.SetPropertyCssValues("margin-bottom", "0em");
                                            return;
                                        }
                                        // Unequal margins move the larger value, in px, onto the
                                        // sibling's top margin, and the element's bottom margin is
                                        // cleared.
                                        var margin = (pMarginDouble > cMarginDouble) ? pMarginBttm.IfNotNull(m => m).GetFloatValue(CssPrimitiveType.Px) : cMargin.IfNotNull(m => m).GetFloatValue(CssPrimitiveType.Px);
                                        next.SetPropertyCssValues("margin-top", margin.ToString("0.00", CultureInfo.InvariantCulture) + "px");

                                        element.SetPropertyCssValues("margin-bottom", "0em");
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Throws for a node whose OwnerDocument is not an HtmlDocument. It returns the node itself
        /// when it is styled, otherwise the closest styled ancestor, for example the element that
        /// holds a text node.
        /// </summary>
        public static StyledElement DetermineStyledElement(XmlNode node)
        {
            if (!(node.OwnerDocument is HtmlDocument))
            {
                throw new InvalidOperationException("not a css document!");
            }
            if (node is StyledElement)
            {
                return (StyledElement)node;
            }
            else
            {
                while (node.ParentNode != null)
                {
                    if (node.ParentNode is StyledElement)
                    {
                        return (StyledElement)node.ParentNode;
                    }
                    node = node.ParentNode;
                }
            }
            // Reached when no ancestor up to the root is a styled element.
            return null;
        }
    }
}
