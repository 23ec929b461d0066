/*
 * Produces the computed CSS style for a node of an HtmlDocument and, before that, rewrites margin
 * properties on elements so later layout sees block margins already collapsed. ResolveStyle finds
 * the element that styles the node, runs the recursive CollapseMargins pass over that element's
 * subtree, takes the computed style, then zeroes user-agent margins of content sitting directly in
 * a table cell. All rewrites are written back onto the elements through SetPropertyCssValues, and
 * each element's MarginsCollapsed flag keeps the pass from running on it twice.
 */
using System;
using System.Globalization;
using System.Xml;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Gets styles from HTML code.  
	/// </summary>
	internal class StyleResolver
	{
		private static readonly string MarginTop = "margin-top";
		private static readonly string MarginBottom = "margin-bottom";

		/// <summary>
		/// Get the current style of the node.
		/// </summary>
		/// <returns>May be null (if the <see cref="XmlNode"/> was in a different kind of document).</returns>
		public static ICssStyleDeclaration ResolveStyle(XmlNode node, PseudoSelectors pseudoSelectors, bool withMarginCollapsing = true)
		{
			var element = DetermineStyledElement(node);
			var doc = node.OwnerDocument as HtmlDocument;

			if (element != null)
			{
				// Collapsing runs before GetComputedStyle so the style is taken after margins have
				// been moved.
				if (withMarginCollapsing)
				{
					CollapseMargins(element, pseudoSelectors);
				}

				ICssStyleDeclaration style = doc.GetComputedStyle(element, pseudoSelectors);
				RewriteMarginToZeroInParentCells(element, style);
				return style;
			}

			// Null when the node is outside an HtmlDocument or has no element ancestor.
			return null;
		}

		/// <summary>
		/// In AH, order and list items (specifically, the automatic order numbers and bullet chars) are inside tables: with a real spacing column between text
		/// and indent. In CSS, the orders and bullets are around the tables. When a border is added to a td or th, this will make spacing between list items, even when margins are overwritten to 0.
		/// We need to get rid of these spacing columns when rewriting.
		/// </summary>
		private static void RewriteMarginToZeroInParentCells(ElementNode xmlNode, ICssStyleDeclaration style)
		{
			var parent = DetermineStyledElement(xmlNode.ParentNode);
				
			// Only non-list elements whose styled parent is a td or th are touched; ol and ul keep
			// their margins and everything else returns unchanged.
			if (parent == null || xmlNode.LocalName.Equals("ol", StringComparison.InvariantCultureIgnoreCase)
			                   || xmlNode.LocalName.Equals("ul", StringComparison.InvariantCultureIgnoreCase)
							   || (!parent.LocalName.Equals("td", StringComparison.InvariantCultureIgnoreCase) && !parent.LocalName.Equals("th", StringComparison.InvariantCultureIgnoreCase)))
			{
				return;
			}

			// Side margins are cleared whenever they come from the user-agent sheet, wherever the
			// element sits in the cell.
			if (HasNonzeroMarginPixels(style, "margin-left"))
			{
				xmlNode.SetPropertyCssValues("margin-left", "0");
			}
			if (HasNonzeroMarginPixels(style, "margin-right"))
			{
				xmlNode.SetPropertyCssValues("margin-right", "0");
			}
			// Top and bottom are cleared only at the cell's edges; FirstChild and LastChild are
			// any XmlNode, so a leading or trailing text node keeps this element's vertical
			// margin.
			if (parent.FirstChild == xmlNode)
			{
				if (HasNonzeroMarginPixels(style, "margin-top"))
				{
					xmlNode.SetPropertyCssValues("margin-top", "0");
				}
			}
			if (parent.LastChild == xmlNode)
			{
				if (HasNonzeroMarginPixels(style, "margin-bottom"))
				{
					xmlNode.SetPropertyCssValues("margin-bottom", "0");
				}
			}
		}

		private static bool HasNonzeroMarginPixels(ICssStyleDeclaration style, string cssPropertyName)
		{
			//Only return true when the margin was not set by author 
			var ahCssValue = style.GetProperty(cssPropertyName);
			// A property with no entry counts as zero.
			if (ahCssValue == null)
			{
				return false;
			}
			var cssValue = ahCssValue.CssValue as ICssPrimitiveValue;
			if (cssValue == null)
			{
				return ahCssValue.Origin == CssStyleSheetType.UserAgent; //May be "auto", which is not primitive.
			}

			// Read in the value's own unit, since only the zero test matters; 0.5em and 8px both
			// count as nonzero.
			double pixelValue = cssValue.GetFloatValue(cssValue.PrimitiveType);
			return ahCssValue.Origin == CssStyleSheetType.UserAgent && pixelValue != 0;
		}

		private static bool IsNotDisplayNone(ElementNode xmlNode, PseudoSelectors pseudoSelectors)
		{
			// A missing display value counts as displayed.
			return xmlNode.GetComputedStyle(pseudoSelectors).GetPropertyCssValue("display")?.CssText != "none";
		}

		private static bool IsBlockOrListItem(ElementNode xmlNode, PseudoSelectors pseudoSelectors)
		{
			ICssStyleDeclaration style = xmlNode.GetComputedStyle(pseudoSelectors);
			
			var displayValue = style.GetPropertyCssValue("display")?.CssText;
			// Only in-flow blocks and list items take part in collapsing; absolutely positioned,
			// fixed and floated ones are excluded below.
			if (displayValue != "block" && displayValue != "list-item")
			{
				return false;
			}

			var positionValue = style.GetPropertyCssValue("position")?.CssText;
			if (positionValue == "absolute" || positionValue == "fixed")
			{
				return false;
			}

			var floatValue = style.GetPropertyCssValue("float")?.CssText ?? "none";
			if (floatValue != "none")
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// True when overflow is hidden, auto or scroll, display is inline-block, flow-root, flex,
		/// grid or a table type, position is absolute or fixed, or the element floats;
		/// CollapseMargins then merges nothing across this element's edges.
		/// </summary>
		private static bool PreventsSelfCollapsing(ElementNode xmlNode, PseudoSelectors pseudoSelectors)
		{
			ICssStyleDeclaration style = xmlNode.GetComputedStyle(pseudoSelectors);
			
			var overflowValue = style.GetPropertyCssValue("overflow")?.CssText;
			if (overflowValue == "hidden" || overflowValue == "auto" || overflowValue == "scroll")
			{
				return true;
			}

			var displayValue = style.GetPropertyCssValue("display")?.CssText;
			if (displayValue == "inline-block" || displayValue == "flow-root" || displayValue == "flex" || displayValue == "grid")
			{
				return true;
			}

			var positionValue = style.GetPropertyCssValue("position")?.CssText;
			if (positionValue == "absolute" || positionValue == "fixed")
			{
				return true;
			}

			var floatValue = style.GetPropertyCssValue("float")?.CssText ?? "none";
			if (floatValue != "none")
			{
				return true;
			}

			// Matches table, table-row, table-cell and the other table values, while table-caption
			// still collapses.
			if (!string.IsNullOrEmpty(displayValue) && displayValue.StartsWith("table") && displayValue != "table-caption")
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// A block doesn't self-collapse when it has border or padding on that side.
		/// </summary>
		/// <param name="node"></param>
		/// <param name="pseudoSelectors"></param>
		/// <param name="side">"top" or "bottom".</param>
		/// <returns></returns>
		private static bool HasBorderOrPaddingOn(ElementNode node, string side, PseudoSelectors pseudoSelectors)
		{
			ICssStyleDeclaration style = node.GetComputedStyle(pseudoSelectors);

			var paddingValue = style.GetPropertyCssValue($"padding-{side}") as CssLength;
			// Values that are not a CssLength count as zero; the length is read in its own unit,
			// so any positive padding blocks collapsing.
			double paddingPixels = paddingValue?.GetFloatValue(paddingValue.PrimitiveType) ?? 0;
			if (paddingPixels > 0)
			{
				return true;
			}

			var borderStyle = style.GetPropertyCssValue($"border-{side}-style")?.CssText ?? "none";
			var borderWidthValue = style.GetPropertyCssValue($"border-{side}-width") as CssLength;
			double borderWidthPixels = borderWidthValue?.GetFloatValue(borderWidthValue.PrimitiveType) ?? 0;
			// A border counts only when it is drawn: style neither none nor hidden and a positive
			// width.
			if (borderStyle != "none" && borderStyle != "hidden" && borderWidthPixels > 0)
			{
				return true;
			}

			return false;
		}

		private static bool HasBorderOrPaddingOnTop(ElementNode node, PseudoSelectors pseudoSelectors)
		{
			return HasBorderOrPaddingOn(node, "top", pseudoSelectors);
		}

		private static bool HasBorderOrPaddingOnBottom(ElementNode node, PseudoSelectors pseudoSelectors)
		{
			return HasBorderOrPaddingOn(node, "bottom", pseudoSelectors);
		}

		/// <summary>
		/// See https://www.w3.org/TR/2014/WD-CSS2-20140320/box.html#collapsing-margins,
		/// Section 8.3.1
		/// </summary>
		private static bool IsEmpty(ElementNode node, PseudoSelectors pseudoSelectors)
		{
			// Any child node, a whitespace text node included, makes the element non-empty.
			if (node.ChildNodes.Count > 0)
			{
				return false;
			}

			ICssStyleDeclaration style = node.GetComputedStyle(pseudoSelectors);
			// An explicit height, a nonzero min-height, or border or padding on top or bottom also
			// keep the element from counting as empty.
			var heightValue = style.GetPropertyCssValue("height")?.CssText ?? "auto";
			if (heightValue != "auto")
			{
				return false;
			}

			var minHeightValue = style.GetPropertyCssValue("min-height") as CssLength;
			double minHeightPixels = minHeightValue?.GetFloatValue(minHeightValue.PrimitiveType) ?? 0;
			if (minHeightPixels != 0)
			{
				return false;
			}

			if (HasBorderOrPaddingOnTop(node, pseudoSelectors) || HasBorderOrPaddingOnBottom(node, pseudoSelectors))
			{
				return false;
			}

			return true;
		}

		private static ElementNode FindFirstChildMarginCollapsingBlockOrListItem(ElementNode node, PseudoSelectors pseudoSelectors)
		{
			// The cast in the step ends the walk at the first sibling that is not an ElementNode,
			// such as a text node, and null is returned then.
			for (ElementNode currentChild = node.FirstChild as ElementNode; currentChild != null; currentChild = currentChild.NextSibling as ElementNode)
			{
				// Skip elements with display: none
				if (!IsBlockOrListItem(currentChild, pseudoSelectors) || !IsNotDisplayNone(currentChild, pseudoSelectors))
				{
					continue;
				}

				return currentChild;
			}

			return null;
		}

		private static ElementNode FindLastChildMarginCollapsingBlockOrListItem(ElementNode node, PseudoSelectors pseudoSelectors)
		{
			// Same walk as above, backwards from the last child.
			for (ElementNode currentChild = node.LastChild as ElementNode; currentChild != null; currentChild = currentChild.PreviousSibling as ElementNode)
			{
				// Skip elements with display: none
				if (!IsBlockOrListItem(currentChild, pseudoSelectors) || !IsNotDisplayNone(currentChild, pseudoSelectors))
				{
					continue;
				}

				return currentChild;
			}

			return null;
		}

		private static ElementNode FindNextMarginCollapsingBlockOrListItem(ElementNode node, PseudoSelectors pseudoSelectors)
		{
			// Looks only at following siblings, with the same cast ending the walk at a
			// non-element node.
			for (ElementNode currentSibling = node.NextSibling as ElementNode; currentSibling != null; currentSibling = currentSibling.NextSibling as ElementNode)
			{
				// Skip elements with display: none
				if (!IsBlockOrListItem(currentSibling, pseudoSelectors) || !IsNotDisplayNone(currentSibling, pseudoSelectors))
				{
					continue;
				}

				return currentSibling;
			}

			return null;
		}

		/// <summary>
		/// https://www.w3.org/TR/2014/WD-CSS2-20140320/box.html#collapsing-margins
		/// 8.3.1 Collapsing margins
		///
		/// If margin-top, or margin-bottom is ‘auto’, its used value is ‘0’.
		/// </summary>
		private static double CollapseTwoMargins(double margin1, double margin2)
		{
			// Examples: (10, 20) gives 20, (-5, -8) gives -8, (10, -4) gives 6; with one side 0
			// the result is the other side, so (0, -3) gives -3.
			if (margin1 >= 0 && margin2 >= 0)
			{
				return Math.Max(margin1, margin2);
			}
			if (margin1 <= 0 && margin2 <= 0)
			{
				return Math.Min(margin1, margin2);
			}
			// Otherwise, one is >= 0 and the other is <= 0.
			// In this case, the two margins are added together.
			return margin1 + margin2;
		}

		private static void TransferAndResetMargins(ElementNode receivingBottom, string receivingSideBottom,
			ElementNode sendingTop, string sendingSideTop, PseudoSelectors pseudoSelectors)
		{
			// Both sides are read in px from the computed style; non-length values such as auto
			// count as 0.
			double negativeMargin = GetComputedCssValuePixels(receivingBottom, receivingSideBottom, pseudoSelectors);
			double positiveMargin = GetComputedCssValuePixels(sendingTop, sendingSideTop, pseudoSelectors);

			// Adding zero may cause errors. So, we avoid that.
			if (positiveMargin == 0) return;

			// Example: parent margin-top 10px and first child margin-top 20px leave the child at
			// 0px and the parent at 20px; the receiver holds the combined value and the sender
			// ends at zero.
			double addedMargin = CollapseTwoMargins(negativeMargin, positiveMargin);
			
			sendingTop.SetPropertyCssValues(sendingSideTop, "0px");
			receivingBottom.SetPropertyCssValues(
					receivingSideBottom,
					addedMargin.ToString(CultureInfo.InvariantCulture) + "px"
			);
		}

		private static void ResetEmptyCollapsedMargins(ElementNode node, PseudoSelectors pseudoSelectors)
		{
			// An empty element's top and bottom are merged onto its bottom: top 12 and bottom 8
			// become top 0 and bottom 12. A zero top leaves both untouched.
			double collapsingMarginTop = GetComputedCssValuePixels(node, MarginTop, pseudoSelectors);
			double collapsingMarginBottom = GetComputedCssValuePixels(node, MarginBottom, pseudoSelectors);

			if (collapsingMarginTop == 0)
			{
				return;
			}

			double addedMargin = CollapseTwoMargins(collapsingMarginTop, collapsingMarginBottom);

			node.SetPropertyCssValues(MarginTop, "0px");
			node.SetPropertyCssValues(
				MarginBottom,
				addedMargin.ToString(CultureInfo.InvariantCulture) + "px"
			);
		}

		private static double GetComputedCssValuePixels(ElementNode node, string property, PseudoSelectors pseudoSelectors)
		{
			CssLength cssValue = node.GetComputedStyle(pseudoSelectors).GetPropertyCssValue(property) as CssLength;
			// Converted to px; anything that is not a CssLength, including auto, reads as 0.
			return cssValue?.GetFloatValue(CssPrimitiveType.Px) ?? 0;
		}

		private static void ResetCollapsedMarginsOnParent(ElementNode node, double rememberedBodyMarginTop, double rememberedBodyMarginBottom, ElementNode firstChild, ElementNode lastChild)
		{
			// If child margins collapsed out to the parent node,
			// the parent's margin is the one that displays and shows in height calculations.
			// We restore BODY's remembered margin and reset the child's margin.
			if (firstChild != null && !firstChild.IsPropertyLocked(MarginTop))
			{
				// Each side is handled only when the child's property is not locked; body then
				// takes the px value captured before the transfers and the child's moved margin is
				// dropped.
				node.SetPropertyCssValues(MarginTop, rememberedBodyMarginTop.ToString(CultureInfo.InvariantCulture) + "px");
				firstChild.SetPropertyCssValues(MarginTop, "0px");
			}
			if (lastChild != null && !lastChild.IsPropertyLocked(MarginBottom))
			{
				node.SetPropertyCssValues(MarginBottom, rememberedBodyMarginBottom.ToString(CultureInfo.InvariantCulture) + "px");
				lastChild.SetPropertyCssValues(MarginBottom, "0px");
			}
		}
		
		/// <summary>
		/// Post-order pass: descendants are collapsed first, so a parent works with child margins
		/// that already absorbed their own children's. For an in-flow block, the first and last
		/// child margins then move into it unless border or padding on that side separates them, an
		/// empty block merges its top into its bottom, and its bottom moves into the next sibling's
		/// top. A display:none element returns without setting the flag, so it is checked again on
		/// later calls.
		/// </summary>
		private static void CollapseMargins(ElementNode node, PseudoSelectors pseudoSelectors)
		{
			if (node.MarginsCollapsed)
			{
				return;
			}

			if (!IsNotDisplayNone(node, pseudoSelectors))
			{
				return;
			}

			double rememberedBodyMarginTop = 0;
			double rememberedBodyMarginBottom = 0;
			// Captured before the transfers below change body's own margins.
			if (node.Name == "body")
			{
				// Remember BODY's original margin.
				rememberedBodyMarginTop = GetComputedCssValuePixels(node, MarginTop, pseudoSelectors);
				rememberedBodyMarginBottom = GetComputedCssValuePixels(node, MarginBottom, pseudoSelectors);
			}

			foreach (var child in node.ChildNodes)
			{
				if (child is ElementNode childElement)
				{
					CollapseMargins(childElement, pseudoSelectors);
				}
			}

			// The html element only drives the recursion; its own margins are not rewritten here.
			if (node.Name == "html")
			{
				node.MarginsCollapsed = true;
				return;
			}
			
			// Inline, out-of-flow and self-contained elements neither absorb child margins nor
			// pass theirs to a sibling.
			if (!IsBlockOrListItem(node, pseudoSelectors) || PreventsSelfCollapsing(node, pseudoSelectors))
			{
				node.MarginsCollapsed = true;
				return;
			}

			var firstChild = FindFirstChildMarginCollapsingBlockOrListItem(node, pseudoSelectors);
			if (firstChild != null && !HasBorderOrPaddingOnTop(node, pseudoSelectors) && !PreventsSelfCollapsing(firstChild, pseudoSelectors))
			{
				TransferAndResetMargins(node, MarginTop, firstChild, MarginTop, pseudoSelectors);
			}

			var lastChild = FindLastChildMarginCollapsingBlockOrListItem(node, pseudoSelectors);
			if (lastChild != null && !HasBorderOrPaddingOnBottom(node, pseudoSelectors) && !PreventsSelfCollapsing(lastChild, pseudoSelectors))
			{
				TransferAndResetMargins(node, MarginBottom, lastChild, MarginBottom, pseudoSelectors);
			}

			// Checked after the child transfers; an empty node has no children, so those transfers
			// did nothing for it.
			if (IsEmpty(node, pseudoSelectors))
			{
				ResetEmptyCollapsedMargins(node, pseudoSelectors);
			}

			var nextSibling = FindNextMarginCollapsingBlockOrListItem(node, pseudoSelectors);
			if (nextSibling != null && !PreventsSelfCollapsing(nextSibling, pseudoSelectors))
			{
				// Argument order makes the sibling the receiver: its margin-top takes the combined
				// value and this node's margin-bottom becomes 0px.
				TransferAndResetMargins(nextSibling, MarginTop, node, MarginBottom, pseudoSelectors);
			}

			if (node.Name == "body")
			{
				// Body undoes the parent-child transfers for itself, keeping its original margins.
				ResetCollapsedMarginsOnParent(node, rememberedBodyMarginTop, rememberedBodyMarginBottom, firstChild, lastChild);
			}

			node.MarginsCollapsed = true;
		}

		public static ElementNode DetermineStyledElement(XmlNode node)
		{
			// Returns null for nodes of any other document type, and for nodes with no
			// OwnerDocument such as the document itself.
			if (!(node.OwnerDocument is HtmlDocument))
			{
				return null;
			}

			if (node is ElementNode elmBase)
			{
				return elmBase;
			}

			// Non-element nodes resolve to their nearest ElementNode ancestor.
			while (node.ParentNode != null)
			{
				if (node.ParentNode is ElementNode parentElement)
				{
					return parentElement;
				}

				node = node.ParentNode;
			}

			return null;
		}
	}
}
