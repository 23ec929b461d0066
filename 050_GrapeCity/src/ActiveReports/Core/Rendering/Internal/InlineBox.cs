/*
 * Holds per-element measurements such as widths, offsets, gaps, span count and text indent, which
 * are set and read through its properties. It also keeps the element's style resolved into a
 * BoxStyle with zero margins. It draws nothing itself. It answers only a few derived queries:
 * which cell covers a row index, and what width the CSS gives.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class InlineBox : LayoutBox2
	{
		private float minWidth;

		private IList<LayoutBox2> children;

		private float width;

		private float maxWidthValue;

		private float paddingWidth;

		private int spanCount;

		private float leftOffset;

		private float rightOffset;

		private float gapAfter;

		private bool isCollapsed;

		private float textIndent;

		/// <summary>
		/// Stays BoxStyle.Empty when there is no element or no resolved style, and always for the
		/// content-less constructor.
		/// </summary>
		private BoxStyle styleBox = BoxStyle.Empty;

		public InlineBox(ElementNode element, ILayoutBox container, RenderContext context)
			: base(ContentNode.Create(element), container, BoxType.Inline, context)
		{
			if (element != null)
			{
				ICssStyleDeclaration style = StyleResolver.ResolveStyle(element, PseudoSelectors.None, true);
				if (style != null)
				{
					styleBox = new BoxStyle(style, this);
					styleBox.Margins = new float[4];
				}
			}
		}

		public InlineBox(ILayoutBox container, RenderContext context)
			: base(null, container, BoxType.Inline, context)
		{
		}

		/// <summary>
		/// Created empty on the first read; this class never adds to it.
		/// </summary>
		public override IList<LayoutBox2> Children
		{
			get
			{
				if (children == null)
				{
					children = new List<LayoutBox2>();
				}
				return children;
			}
		}

		/// <summary>
		/// Minimum and maximum content widths come only from SetMinimumWidth and MaxWidthValue, not
		/// from measuring children.
		/// </summary>
		public override float MinimumContentWidth => minWidth;

		public override float MaximumContentWidth => maxWidthValue;

		internal float LeftOffset
		{
			get
			{
				return leftOffset;
			}
			set
			{
				leftOffset = value;
			}
		}

		internal float RightOffset
		{
			get
			{
				return rightOffset;
			}
			set
			{
				rightOffset = value;
			}
		}

		internal float GapAfter
		{
			get
			{
				return gapAfter;
			}
			set
			{
				gapAfter = value;
			}
		}

		internal float Width
		{
			get
			{
				return width;
			}
			set
			{
				width = value;
			}
		}

		internal int SpanCount
		{
			get
			{
				return spanCount;
			}
			set
			{
				spanCount = value;
			}
		}

		internal BoxStyle StyleBox => styleBox;

		internal float TextIndent
		{
			get
			{
				return textIndent;
			}
			set
			{
				textIndent = value;
			}
		}

		internal float PaddingWidth
		{
			get
			{
				return paddingWidth;
			}
			set
			{
				paddingWidth = value;
			}
		}

		internal bool IsCollapsed
		{
			get
			{
				return isCollapsed;
			}
			set
			{
				isCollapsed = value;
			}
		}

		internal float MaxWidthValue
		{
			get
			{
				return maxWidthValue;
			}
			set
			{
				maxWidthValue = value;
			}
		}

		/// <summary>
		/// Every child must be a TableCell2, since the loop casts each one. Row spans are summed
		/// until the index falls below the running total. With spans 2, 1 and 3, indexes 0–1 map to
		/// the first cell, 2 to the second, 3–5 to the third, and 6 or more return null.
		/// </summary>
		internal TableCell2 FindChildByIndex(int index)
		{
			int total = 0;
			foreach (TableCell2 child in Children)
			{
				total += child.RowSpan;
				if (index < total)
				{
					return child;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns -1 when there is no element, when the width is not a primitive value, or when it
		/// is auto. A percentage is taken of the container's child width, so 25% of 400 gives 100.
		/// </summary>
		internal float SpecifiedWidth
		{
			get
			{
				float result = -1f;
				if (base.Content?.Element == null)
				{
					return result;
				}
				ICssValueBase propertyCssValue = ComputedStyle().GetPropertyCssValue("width");
				if (!(propertyCssValue is CssPrimitiveValue cssPrimitiveValue))
				{
					return result;
				}
				if (cssPrimitiveValue.PrimitiveType == CssPrimitiveType.Percentage)
				{
					result = (float)(base.Container.ChildSize.Width * cssPrimitiveValue.GetFloatValue(CssPrimitiveType.Percentage));
					result /= 100f;
				}
				else if (!"auto".Equals(propertyCssValue.CssText, StringComparison.InvariantCultureIgnoreCase))
				{
					result = cssPrimitiveValue.GetLengthValue();
				}
				return result;
			}
		}

		public override void Draw(GraphicsRenderContext context, IBoxStatusTracker content)
		{
		}

		internal void SetMinimumWidth(float minWidth)
		{
			this.minWidth = minWidth;
		}

		/// <summary>
		/// Uses the stored Width field as the width, not the current size.
		/// </summary>
		internal void SetHeight(float height)
		{
			SetSize(new SizeF(Width, height));
		}
	}
}
