/*
 * Builds one line of inline content. AddBox places boxes left to right, splits a box that
 * overflows the remaining width and hands back the part that must go on a following line.
 * ComputeVerticalOffset and ComputeVerticalAlignShift give each box's vertical position; they may
 * grow the line and push already placed boxes down, and they record sub/super alignment in flags
 * and shift values. MeasureContent later re-arranges lines that contain subscripts or superscripts
 * and reports the summed width and the tallest box. bounds is the current line rectangle and
 * initialBounds the one the line started with.
 */
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using System;
using System.Collections.Generic;
using System.Xml;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText;
using GrapeCity.ActiveReports.Extensibility.Layout;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class LineBox : LayoutBox2
	{
		/// <summary>
		/// Boxes in placement order; a box's x position is bounds.Left plus the widths of the boxes
		/// before it.
		/// </summary>
		private IList<LayoutBox2> boxes = new List<LayoutBox2>();
		private RectangleF bounds;
		/// <summary>
		/// Contains size of the box from the last baseline.
		/// </summary>
		private float lineBaseline;
		private float extraLeading;
		private RectangleF initialBounds;
		private bool hasSuperscript;
		private bool hasSubscript;
		/// <summary>
		/// Largest absolute sub and super shifts seen on this line; MeasureContent adds them to the
		/// line height.
		/// </summary>
		private float subShift;
		private float supShift;

		/// <summary>
		/// The line baseline comes from the first inline box when it has a positive one, otherwise
		/// from the font metrics for that box's computed style.
		/// </summary>
		public LineBox(RectangleF boundary,
			ILayoutBox parent,
			LayoutBox2 inlineBox,
			RenderContext context) : base(null, parent, BoxType.Inline, context)
		{
			bounds = boundary;
			initialBounds = boundary;
			if (inlineBox.Baseline > 0f)
			{
				lineBaseline = inlineBox.Baseline;
			}
			else
			{
				ICssStyleDeclaration cs = inlineBox.ComputedStyle();
				GrapeCity.ActiveReports.Drawing.FontInfo font = context.Resources.GetFontForStyle(cs, inlineBox.Content == null ? null : inlineBox.Content.Element, inlineBox.PseudoContext, context.MetricsProvider as GrapeCity.ActiveReports.Drawing.IFontNameResolver, context.DefaultFont);
				lineBaseline = context.MetricsProvider.GetFontMetrics(font).BaseLine;
			}
			Baseline = lineBaseline;
		}

		/// <summary>
		/// Returns the part of box that did not fit, or the whole box when it must start a new
		/// line. Null means either everything was placed or the first box asked to break and was
		/// not placed.
		/// </summary>
		public LayoutBox2 AddBox(LayoutBox2 box)
		{
			LayoutBox2 remainder = null;
			// intlMode is true only for the first box of the line. Such a box is never returned as
			// overflowing; it is skipped only when it asks to break after itself.
			bool intlMode = (boxes.Count == 0);
			if (intlMode)
			{
				if (box.ShouldBreakAfter(intlMode))
					return remainder;
			}

			PseudoSelectors pse = box.PseudoContext;
			// The line's pseudo-element context is merged in for style lookup, and the original
			// value pse is put back on any remainder or rejected box.
			box.PseudoContext |= this.PseudoContext;
			ICssStyleDeclaration cs = box.ComputedStyle();
			// lft is the next free x position: the left edge plus the widths of all placed boxes.
			float lft = bounds.Left;

			foreach (LayoutBox2 lineItem in Boxes)
			{
				lft += lineItem.Size.Width;
			}

			GrapeCity.ActiveReports.Drawing.FontInfo font = RenderContext.Resources.GetFontForStyle(cs, box.Content == null ? null : box.Content.Element, box.PseudoContext, RenderContext.MetricsProvider as GrapeCity.ActiveReports.Drawing.IFontNameResolver, RenderContext.DefaultFont);
			bool placed;

			SizeF boxActualSize = box.Size;
			LayoutBox2 rem = null;
			// Split gets the width left on the line and reports through placed whether a part
			// fits. When rem is not null it replaces box as the piece to place and is re-measured.
			remainder = box.Split(bounds.Right - lft, font, intlMode, out placed, out rem);
			if (rem != null)
			{
				box = rem;
				box.Measure(box.Container.ChildSize);
			}

			if (placed)
			{
				if (remainder != null)
				{
					remainder.PseudoContext = pse;
					// The placed piece is re-measured. If its height changed, the line height
					// becomes the larger of the CSS line-height and the piece's height, and the
					// baseline is re-centred. Example: height 300, font.Size*20 = 240, font
					// baseline 200 -> 200 + (300 - 240) / 2 = 230.
					box.Measure(this.Container.MaxSize);
					if (!box.ShouldBreakAfter(intlMode))
					{
						if (box.Size.Height != boxActualSize.Height)
						{
							float lh = LineBox.DetermineLineHeight(cs, box.Content.Element, this.PseudoContext);
							if (lh < box.Size.Height)
								bounds.Height = box.Size.Height;
							else
								bounds.Height = lh;
							lineBaseline = RenderContext.MetricsProvider.GetFontMetrics(font).BaseLine;
							lineBaseline = lineBaseline + (bounds.Height - (font.Size * 20)) / 2;
							Baseline = lineBaseline;
						}
					}
				}
			}
			else
				remainder = null;

			// A later box that was not placed and still overflows is returned whole, with its
			// pseudo context restored, so the caller can begin a new line with it.
			if (lft + box.Size.Width > bounds.Right && !intlMode && !placed)
			{
				box.PseudoContext = pse;
				return box;
			}

			// A zero baseline falls back to the font's metric baseline. font.Size * 20 is passed
			// as boxD, which sub and super halve for their shift.
			float boxBaseline = 0;
			boxBaseline = box.Baseline;
			if (boxBaseline == 0)
			{
				boxBaseline = RenderContext.MetricsProvider.GetFontMetrics(font).BaseLine;
			}
			float ascent = (font.Size * 20);

			// Only keyword values set the flags: sub sets IsFlagThree and super sets IsFlagFour.
			// MeasureContent reads these flags to reposition boxes.
			ICssValue verticalAlign = cs.GetPropertyCssValue("vertical-align");
			if (verticalAlign != null && !(verticalAlign is CssLengthValue))
			{
				string align = verticalAlign.CssText;
				if (align == "sub")
				{
					box.IsFlagThree = true;
				}
				else if (align == "super")
				{
					box.IsFlagFour = true;
				}
			}

			float top = 0f;
			// Inline boxes are aligned against the line baseline; other box types sit at the
			// line's initial top.
			if (box.BoxType == BoxType.Inline)
				top = ComputeVerticalOffset(box.Size.Height, boxBaseline, ascent, cs.GetPropertyCssValue("vertical-align"));
			else
				top = initialBounds.Top;

			string position = cs.GetPropertyValue("position");
			// For position: relative, a non-zero left wins over right and a non-zero top over
			// bottom, and only CSS length values count. Example: left 0, right 50 -> x moves 50 to
			// the left.
			if ("relative".Equals(position, System.StringComparison.InvariantCultureIgnoreCase))
			{
				float styleTop = 0;
				float styleBottom = 0;
				float styleLeft = 0;
				float styleRight = 0;

				ICssValue top1 = cs.GetPropertyCssValue("top");
				if (top1 != null && top1 is CssLengthValue)
					styleTop = ((CssLengthValue)top1).GetAbsoluteValue();
				top1 = cs.GetPropertyCssValue("bottom");
				if (top1 != null && top1 is CssLengthValue)
					styleBottom = ((CssLengthValue)top1).GetAbsoluteValue();
				top1 = cs.GetPropertyCssValue("left");
				if (top1 != null && top1 is CssLengthValue)
					styleLeft = ((CssLengthValue)top1).GetAbsoluteValue();
				top1 = cs.GetPropertyCssValue("right");
				if (top1 != null && top1 is CssLengthValue)
					styleRight = ((CssLengthValue)top1).GetAbsoluteValue();

				if (styleLeft != 0)
					lft += styleLeft;
				else
					lft -= styleRight;

				if (styleTop != 0)
					top += styleTop;
				else
					top -= styleBottom;
			}

			box.Location = new PointF(lft, top);
			boxes.Add(box);
			return remainder;
		}

		/// <summary>
		/// Returns the box top as initialBounds.Top + lineBaseline - box baseline + shift, clamped
		/// at 0, so an unshifted box has its baseline on the line's baseline.
		/// </summary>
		internal float ComputeVerticalOffset(float boxH, float boxA, float boxD, ICssValue verticalAlign)
		{
			float ver = 0f;
			float plineH = bounds.Height;
			float shift = 0f;
			if (verticalAlign != null)
			{
				// A length value is the shift itself. Keywords go through
				// ComputeVerticalAlignShift, and sub/super keep the largest absolute shift on the
				// line.
				if (verticalAlign is CssLengthValue)
				{
					shift += ((CssLengthValue)verticalAlign).GetAbsoluteValue();
				}
				else
				{
					string ss = verticalAlign.CssText;
					shift = ComputeVerticalAlignShift(ss, boxH, boxA, boxD, plineH);

					// collect spacial sup and sub
					if (ss == "sub")
					{
						this.HasSubscript = true;
						this.SubShift = this.SubShift < Math.Abs(shift) ? Math.Abs(shift) : this.SubShift;
					}
					else if (ss == "super")
					{
						this.HasSuperscript = true;
						this.SupShift = this.SupShift < Math.Abs(shift) ? Math.Abs(shift) : this.SupShift;
					}
				}
			}

			ver = initialBounds.Top + lineBaseline - boxA + shift;
			if (ver < 0)
				ver = 0;

			// Only an unshifted box that hangs below the line grows it. The height and baseline
			// grow by the overflow and all placed boxes move down by it. Example: Top 0,
			// lineBaseline 200, box baseline 150, height 400, bottom 300 -> ver 50, overflow 150,
			// baseline 350.
			if (ver + boxH > bounds.Bottom && shift == 0)
			{
				float newHeight = ver + boxH - bounds.Bottom;
				bounds.Height += newHeight;

				lineBaseline += newHeight;

				foreach (LayoutBox2 placedBox in boxes)
				{
					placedBox.Location = new PointF(placedBox.Location.X, placedBox.Location.Y + newHeight);
				}
			}

			return ver;
		}

		/// <summary>
		/// A positive shift moves the box down. sub and super move it by half of boxD in opposite
		/// directions, top/middle/bottom work from the line baseline and the line height plineH,
		/// and any other keyword gives 0. Example: boxD 240 -&gt; sub +120, super -120.
		/// </summary>
		internal float ComputeVerticalAlignShift(string verticalAlign, float boxH, float boxA, float boxD, float plineH)
		{
			float shift = 0f;
			if (verticalAlign != null)
			{
				switch (verticalAlign)
				{
					case "sub":
						shift += boxD / 2;
						break;
					case "top":
						shift += boxA - lineBaseline;
						break;
					case "middle":
						shift += boxA - lineBaseline + (plineH / 2 - boxD / 2);
						break;
					case "bottom":
						shift += plineH - lineBaseline - (boxH - boxA);
						break;
					case "super":
						shift -= boxD / 2;
						break;
				}
			}
			return shift;
		}

		private bool HasSuperscript
		{
			get
			{
				return hasSuperscript;
			}
			set
			{
				hasSuperscript = value;
			}
		}

		private bool HasSubscript
		{
			get
			{
				return hasSubscript;
			}
			set
			{
				hasSubscript = value;
			}
		}

		public float SubShift { get => subShift; private set => subShift = value; }
		public float SupShift { get => supShift; private set => supShift = value; }

		public IList<LayoutBox2> Boxes => boxes;

		public override void Draw(GraphicsRenderContext rc, IBoxStatusHolder drawingContext)
		{
			foreach (LayoutBox2 lineItem in Boxes)
			{
				lineItem.Draw(rc, drawingContext);
			}
		}

		public override void FillInteractivityMap(IHasActionsMap parent, ILayoutArea context, PointF offset)
		{
			base.FillInteractivityMap(parent, context, offset);
			foreach (LayoutBox2 lineItem in Boxes)
			{
				lineItem.FillInteractivityMap(parent, context, offset);
			}
		}

		/// <summary>
		/// Size is the line rectangle, not what MeasureContent returns; AddBox,
		/// ComputeVerticalOffset and MeasureContent change it through bounds.
		/// </summary>
		public override SizeF Size
		{
			get
			{
				return bounds.Size;
			}
		}

		internal void MoveTo(PointF location)
		{
			bounds.Location = location;
		}

		/// <summary>
		/// Called for its side effects on bounds and box positions; the returned size is discarded.
		/// </summary>
		internal void Remeasure()
		{
			MeasureContent(Size);
		}

		protected override SizeF MeasureContent(SizeF containerSize)// arranges the boxes
		{
			float w = 0;
			// Lines without sub/super skip straight to summing the width and height.
			if (HasSuperscript || HasSubscript)
			{
				// h starts at the initial line height. Subscript-only lines add how far a
				// subscript's bottom is from the initial bottom, superscript-only lines add
				// SupShift, and lines with both use SupShift + SubShift.
				float h = initialBounds.Height;

				PointF pntTL;

				float lineTop = initialBounds.Location.Y;

				foreach (LayoutBox2 placedBox in Boxes)
				{
					if (placedBox.IsFlagThree)
					{
						pntTL = placedBox.Location;
						if ((pntTL.Y - bounds.Location.Y) != 0)
						{
							lineTop = Math.Min(lineTop, initialBounds.Location.Y);
							if (HasSubscript && !HasSuperscript)
							{
								h = Math.Max(h, Math.Abs(initialBounds.Location.Y + initialBounds.Height - (placedBox.Location.Y + placedBox.Size.Height)) + initialBounds.Height);
							}
							else if (HasSuperscript && HasSubscript)
							{
								h = initialBounds.Height + SupShift + SubShift;
							}
						}
					}
					else if (placedBox.IsFlagFour && !placedBox.IsFlagOne)
					{
						pntTL = bounds.Location;
						if ((pntTL.Y - placedBox.Location.Y) != 0)
						{
							lineTop = initialBounds.Location.Y;
							if (HasSuperscript && !HasSubscript)
							{
								h = Math.Max(h, initialBounds.Height + SupShift);
							}
							else if (HasSuperscript && HasSubscript)
							{
								h = Math.Max(h, bounds.Height + SupShift);
							}
						}
					}
					else if (!placedBox.IsFlagFour && !placedBox.IsFlagThree && HasSuperscript)
					{
						pntTL = bounds.Location;
						if ((pntTL.Y - placedBox.Location.Y) == 0)
						{
							h = Math.Max(h, initialBounds.Height + SupShift);
						}
					}
				}

				// The line rectangle is rebuilt from initialBounds with height h only when its top
				// moved or it is shorter than h.
				if (lineTop != bounds.Top || bounds.Height < h)
				{
					this.bounds = new RectangleF(new PointF(initialBounds.Location.X, lineTop), new SizeF(initialBounds.Width, h));
				}

				// With a superscript present, normal boxes drop SupShift below the line top,
				// subscripts sit on the line bottom and superscripts at the initial top.
				if (HasSuperscript)
				{
					foreach (LayoutBox2 lineItem in Boxes)
					{
						if (!lineItem.IsFlagFour && !lineItem.IsFlagThree)
						{
							lineItem.Location = new PointF(lineItem.Location.X, bounds.Top + SupShift);
						}
						if (lineItem.IsFlagThree)
						{
							lineItem.Location = new PointF(lineItem.Location.X, bounds.Bottom - lineItem.Size.Height);
						}
						if (lineItem.IsFlagFour)
						{
							lineItem.Location = new PointF(lineItem.Location.X, initialBounds.Location.Y);
						}
					}
				}
			}
			//compute width
			float maxHeight = 0;
			// The width is the sum of box widths and the height is the tallest box, independent of
			// bounds.
			foreach (LayoutBox2 lineItem in Boxes)
			{
				w += lineItem.Size.Width;
				maxHeight = Math.Max(maxHeight, lineItem.Size.Height);
			}

			return new SizeF(w, maxHeight);
		}

		internal void SetWidth(float width)
		{
			bounds.Width = width;
		}

		/// <summary>
		/// The getter reads bounds, while the setter writes the base box location; MoveTo is what
		/// moves bounds.
		/// </summary>
		public override PointF Location
		{
			get
			{
				return bounds.Location;
			}
			set
			{
				base.Location = value;
			}
		}

		internal float ExtraLeading
		{
			get
			{
				return extraLeading;
			}
			set
			{
				extraLeading = value;
			}
		}

		/// <summary>
		/// Only the first box decides, because the loop returns on its first item; an empty line
		/// never forces a split.
		/// </summary>
		public override bool ForceToSplit(float maxHeight)
		{
			foreach (LayoutBox2 lineItem in Boxes)
			{
				return lineItem.ForceToSplit(maxHeight);
			}
			return false;
		}

		/// <summary>
		/// normal means 1.1 times the font size, percentages are divided by 100, plain numbers are
		/// factors and other units are read as ems. The result is in twips (px * 1440 / 96).
		/// Example: 16px at 150% -&gt; 1.5 * 240 = 360.
		/// </summary>
		public static float DetermineLineHeight(ICssStyleDeclaration cs,
		XmlNode srcNode,
		GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css.PseudoSelectors pseudoType)
		{
			float lineHeight = 0f;

			ICssValue lineHeightValue = cs.GetPropertyCssValue("line-height");

			if (lineHeightValue.CssText == "normal")
			{
				lineHeight = 1.1f;
			}
			else if (((CssNumericValue)lineHeightValue).PrimitiveType == CssPrimitiveType.Percentage)
			{
				lineHeight = (float)(((CssNumericValue)lineHeightValue).GetFloatValue(CssPrimitiveType.Percentage) / 100.0);
			}
			else if (((CssNumericValue)lineHeightValue).PrimitiveType == CssPrimitiveType.Number)
			{
				lineHeight = (float)((CssNumericValue)lineHeightValue).GetFloatValue(CssPrimitiveType.Number);
			}
			else
			{
				lineHeight = (float)((CssNumericValue)lineHeightValue).GetFloatValue(CssPrimitiveType.Ems);
			}

			float fontSize = ElementFontSize(cs, srcNode, pseudoType) * 1440f / 96f;
			return (lineHeight * fontSize);
		}

		/// <summary>
		/// Returns the font size in px. It defaults to 14 for non-numeric values and for a
		/// percentage with no source node.
		/// </summary>
		public static float ElementFontSize(ICssStyleDeclaration cs,
			XmlNode srcNode,
			GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css.PseudoSelectors pseudoType)
		{
			float result = 14;

			ICssValue fontSizeValue = cs.GetPropertyCssValue("font-size");

			// we only can handle absolute units (intended to px)
			if (fontSizeValue is CssNumericValue)
			{
				if (((CssNumericValue)fontSizeValue).PrimitiveType == CssPrimitiveType.Percentage)
				{
					// A percentage resolves against the parent's font size, found by recursing up
					// the parent elements. If the element's own computed style has no font-size,
					// the parent size is inherited unchanged.
					if (srcNode != null)
					{
						StyledElement elmStyle = StyleResolver.DetermineStyledElement(srcNode);
						XmlNode parentNode = elmStyle.ParentNode;

						float fSize = ElementFontSize(StyleResolver.ResolveStyle(parentNode, pseudoType, false), parentNode, pseudoType);
						float multiple = 1;

						if (elmStyle.GetComputedStyle(pseudoType).ContainsProperty("font-size"))
							multiple = (float)(((CssNumericValue)fontSizeValue).GetFloatValue(CssPrimitiveType.Percentage) / 100.0);

						result = fSize * multiple;
					}
				}
				else
				{
					result = (float)((CssNumericValue)fontSizeValue).GetFloatValue(CssPrimitiveType.Px);
				}
			}

			return result;
		}
	}
}
