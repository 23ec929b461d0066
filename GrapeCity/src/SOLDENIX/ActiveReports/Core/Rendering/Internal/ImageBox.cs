/*
 * Lays out and paints one image inside formatted text as a CSS box. MeasureContent walks the box
 * model from the computed style in order: left/top margin, border and padding, then the content
 * size, then right/bottom padding, border and margin. It stores the image rectangle in
 * contentBounds and the border-box extent in outerBounds. Draw and FillInteractivityMap offset
 * contentBounds by Location, so they rely on MeasureContent having run first. The image is fetched
 * through the render context's image service both when measuring and when drawing.
 */
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using System;
using System.IO;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText;
using GrapeCity.ActiveReports.Extensibility.Layout;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class ImageBox : LayoutBox2
	{
		private ImageContentRange imageContent;
		/// <summary>
		/// Image rectangle relative to Location: X/Y are left/top margin + border + padding, and
		/// the size is the resolved image size. While Width or Height is zero or less
		/// (RectangleF.IsEmpty), MeasureContent recomputes everything.
		/// </summary>
		private RectangleF contentBounds = Rectangle.Empty;
		/// <summary>
		/// X/Y hold the left and top margins. Width/Height accumulate border, padding and content
		/// on both sides, so Right/Bottom give the box extent before the right and bottom margins.
		/// </summary>
		private RectangleF outerBounds = Rectangle.Empty;
		/// <summary>
		/// Built once in the constructor from the computed style. In its margins, paddings and
		/// borderWidths arrays, indices 1 and 3 are the horizontal sides and 0 and 2 the vertical
		/// ones, as the percentage math uses them; Draw passes it to the border renderer.
		/// </summary>
		private BoxStyle boxStyle;

		public ImageBox(ImageContentRange content,
			ILayoutBox parent,
			BoxType type,
			RenderContext context) : base(content, parent, type, context)
		{
			imageContent = content;
			boxStyle = new BoxStyle(ComputedStyle(), this);
		}

		/// <summary>
		/// Image source of the content range, or an empty string when there is no content.
		/// </summary>
		internal string BoxName
		{
			get
			{
				if (imageContent == null)
					return string.Empty;
				return imageContent.ImageSource;
			}
		}

		/// <summary>
		/// A box exactly maxHeight tall is not forced to split; only a strictly taller one is.
		/// </summary>
		public override bool ForceToSplit(float maxHeight)
		{
			if (this.Size.Height > maxHeight)
				return true;
			return false;
		}

		protected override SizeF MeasureContent(SizeF containerSize)
		{
			// Measured once: later calls return the cached Size unless contentBounds is still
			// empty, for example after an image that failed to load or measured zero in either
			// dimension.
			if (contentBounds.IsEmpty)
			{
				ICssStyleDeclaration cs = this.ComputedStyle();

				var dimension = SizeF.Empty;

				// topMargin and leftMargin are reused as scratch values, first for margins, then
				// borders, then padding.
				float topMargin = 0f;
				float leftMargin = 0f;
				// Margins are taken as-is, unlike borders and padding, so a negative margin moves
				// the content up or left.
				ICssValue cv = cs.GetPropertyCssValue("margin-top");
				if (cv != null && cv.CssValueType == CssValueType.PrimitiveValue)
				{
					topMargin = ((CssNumericValue)cv).GetAbsoluteValue();
				}
				cv = cs.GetPropertyCssValue("margin-left");
				if (cv != null && cv.CssValueType == CssValueType.PrimitiveValue)
				{
					leftMargin = ((CssNumericValue)cv).GetAbsoluteValue();
				}
				outerBounds.X = leftMargin;
				outerBounds.Y = topMargin;
				contentBounds.Location = outerBounds.Location;

				topMargin = 0f;
				leftMargin = 0f;
				// A border counts only when its style is neither none nor hidden, and its width is
				// then clamped to zero or more.
				string bs = cs.GetPropertyValue("border-top-style");
				if (!("none".Equals(bs, System.StringComparison.InvariantCultureIgnoreCase) || "hidden".Equals(bs, System.StringComparison.InvariantCultureIgnoreCase)))
				{
					cv = cs.GetPropertyCssValue("border-top-width");
					if (cv != null && cv.CssValueType == CssValueType.PrimitiveValue)
					{
						topMargin = ((CssNumericValue)cv).GetAbsoluteValue();
						if (topMargin < 0f)
							topMargin = 0f;
					}
				}
				bs = cs.GetPropertyValue("border-left-style");
				if (!("none".Equals(bs, System.StringComparison.InvariantCultureIgnoreCase) || "hidden".Equals(bs, System.StringComparison.InvariantCultureIgnoreCase)))
				{
					cv = cs.GetPropertyCssValue("border-left-width");
					if (cv != null && cv.CssValueType == CssValueType.PrimitiveValue)
					{
						leftMargin = ((CssNumericValue)cv).GetAbsoluteValue();
						if (leftMargin < 0f)
							leftMargin = 0f;
					}
				}
				contentBounds.X += leftMargin;
				contentBounds.Y += topMargin;
				// Assignment rather than addition restarts outerBounds' size at the top/left
				// border, since X/Y already hold the margins.
				outerBounds.Height = topMargin;
				outerBounds.Width = leftMargin;

				topMargin = 0f;
				cv = cs.GetPropertyCssValue("padding-top");
				if (cv != null && cv.CssValueType == CssValueType.PrimitiveValue)
				{
					topMargin = ((CssNumericValue)cv).GetAbsoluteValue();
					if (topMargin < 0f)
						topMargin = 0f;
				}
				leftMargin = 0f;
				cv = cs.GetPropertyCssValue("padding-left");
				if (cv != null && cv.CssValueType == CssValueType.PrimitiveValue)
				{
					leftMargin = ((CssNumericValue)cv).GetAbsoluteValue();
					if (leftMargin < 0f)
						leftMargin = 0f;
				}
				contentBounds.X += leftMargin;
				contentBounds.Y += topMargin;
				outerBounds.Height += topMargin;
				outerBounds.Width += leftMargin;

				// -1 means the size is not set by CSS and is replaced by the image's own width
				// after decoding. Identifiers such as auto leave it at -1.
				float width = -1;
				cv = cs.GetPropertyCssValue("width");
				if (cv != null && cv.CssValueType == CssValueType.PrimitiveValue)
				{
					CssNumericValue PRIMITIVEWIDTH = (CssNumericValue)cv;
					if (PRIMITIVEWIDTH.PrimitiveType == CssPrimitiveType.Percentage)
					{
						// Percentages resolve against the container's child area minus this box's
						// horizontal margins, paddings and borders. Example: container 2000 wide,
						// width 50%, sides summing 100 -> 1000 - 100 = 900. A negative result
						// becomes 0.
						SizeF ctnSize = this.Container.ChildSize;
						width = (float)(ctnSize.Width * PRIMITIVEWIDTH.GetFloatValue(CssPrimitiveType.Percentage));
						width /= 100;

						if (!boxStyle.IsEmpty)
							width -= boxStyle.margins[3] + boxStyle.margins[1] + boxStyle.paddings[3] + boxStyle.paddings[1] + boxStyle.borderWidths[3] + boxStyle.borderWidths[1];

						if (width < 0)
							width = 0;
					}
					else if (PRIMITIVEWIDTH.PrimitiveType != CssPrimitiveType.Ident)
					{
						width = ((CssNumericValue)cv).GetAbsoluteValue();
						// A negative absolute width falls back to the image's own width.
						if (width < 0)
							width = -1;
					}
				}

				// Resolved like width, using the container's height and the vertical sides
				// (indices 0 and 2).
				float height = -1;
				cv = cs.GetPropertyCssValue("height");
				if (cv != null && cv.CssValueType == CssValueType.PrimitiveValue)
				{
					CssNumericValue PRIMITIVEHEIGHT = (CssNumericValue)cv;
					if (PRIMITIVEHEIGHT.PrimitiveType == CssPrimitiveType.Percentage)
					{
						SizeF ctnSize = this.Container.ChildSize;
						height = (float)(ctnSize.Height * PRIMITIVEHEIGHT.GetFloatValue(CssPrimitiveType.Percentage));
						height /= 100;

						if (!boxStyle.IsEmpty)
							height -= boxStyle.margins[0] + boxStyle.margins[2] + boxStyle.paddings[0] + boxStyle.paddings[2] + boxStyle.borderWidths[0] + boxStyle.borderWidths[2];

						if (height < 0)
							height = 0;
					}
					else if (PRIMITIVEHEIGHT.PrimitiveType != CssPrimitiveType.Ident)
					{
						height = ((CssNumericValue)cv).GetAbsoluteValue();
						if (height < 0)
							height = -1;
					}
				}

				// Returning here skips SetSize and leaves contentBounds empty, so the next measure
				// call tries again.
				var imageInfo = imageContent.GetImage(this.RenderContext.ImageService);
				if (imageInfo == null || imageInfo.Stream == null)
					return SizeF.Empty;

				SizeF imgDim;

				// The stream is disposed after reading the dimensions; Draw fetches the image
				// again instead of reusing it.
				using (Stream imageStream = imageInfo.Stream)
				{
					try
					{
						imgDim = ImageHelper.GetDimensions(imageStream);
					}
					catch (NotSupportedException)
					{
						dimension = SizeF.Empty;
						return dimension;
					}
					catch (InvalidDataException)
					{
						dimension = SizeF.Empty;
						return dimension;
					}
				}

				// Only a missing dimension takes the image's own size, so a CSS width alone does
				// not scale the height.
				if (width == -1)
					width = imgDim.Width;
				if (height == -1)
					height = imgDim.Height;

				contentBounds.Width = width;
				contentBounds.Height = height;

				// Provisional value; it is replaced by the full outer height at the end.
				Baseline = contentBounds.Height;

				outerBounds.Height += contentBounds.Height;
				outerBounds.Width += contentBounds.Width;

				float bottomPadding = 0;
				cv = cs.GetPropertyCssValue("padding-bottom");
				if (cv != null && cv.CssValueType == CssValueType.PrimitiveValue)
				{
					bottomPadding = ((CssNumericValue)cv).GetAbsoluteValue();
					if (bottomPadding < 0)
						bottomPadding = 0;
				}
				float rightPadding = 0;
				cv = cs.GetPropertyCssValue("padding-right");
				if (cv != null && cv.CssValueType == CssValueType.PrimitiveValue)
				{
					rightPadding = ((CssNumericValue)cv).GetAbsoluteValue();
					if (rightPadding < 0)
						rightPadding = 0;
				}
				outerBounds.Width += rightPadding;
				outerBounds.Height += bottomPadding;

				bottomPadding = 0;
				rightPadding = 0;
				bs = cs.GetPropertyValue("border-bottom-style");
				if (!("none".Equals(bs, System.StringComparison.InvariantCultureIgnoreCase) || "hidden".Equals(bs, System.StringComparison.InvariantCultureIgnoreCase)))
				{
					cv = cs.GetPropertyCssValue("border-bottom-width");
					if (cv != null && cv.CssValueType == CssValueType.PrimitiveValue)
					{
						bottomPadding = ((CssNumericValue)cv).GetAbsoluteValue();
						if (bottomPadding < 0)
							bottomPadding = 0;
					}
				}
				bs = cs.GetPropertyValue("border-right-style");
				if (!("none".Equals(bs, System.StringComparison.InvariantCultureIgnoreCase) || "hidden".Equals(bs, System.StringComparison.InvariantCultureIgnoreCase)))
				{
					cv = cs.GetPropertyCssValue("border-right-width");
					if (cv != null && cv.CssValueType == CssValueType.PrimitiveValue)
					{
						rightPadding = ((CssNumericValue)cv).GetAbsoluteValue();
						if (rightPadding < 0)
							rightPadding = 0;
					}
				}
				outerBounds.Width += rightPadding;
				outerBounds.Height += bottomPadding;

				// Right/Bottom include the left/top margin because X/Y hold them. Example: margin
				// 5, border 2 and padding 3 on each side of a 100-wide image: X = 5, Width =
				// 2+3+100+3+2 = 110, Right = 115, plus right margin 5 = 120; contentBounds.X = 10.
				dimension.Height = outerBounds.Bottom;
				dimension.Width = outerBounds.Right;

				bottomPadding = 0;
				rightPadding = 0;
				cv = cs.GetPropertyCssValue("margin-bottom");
				if (cv != null && cv.CssValueType == CssValueType.PrimitiveValue)
				{
					bottomPadding = ((CssNumericValue)cv).GetAbsoluteValue();
				}
				cv = cs.GetPropertyCssValue("margin-right");
				if (cv != null && cv.CssValueType == CssValueType.PrimitiveValue)
				{
					rightPadding = ((CssNumericValue)cv).GetAbsoluteValue();
				}
				dimension.Height += bottomPadding;
				dimension.Width += rightPadding;

				SetSize(dimension);
				// With Baseline equal to the full height, LineBox's offset formula (line baseline
				// minus box baseline) puts the bottom of the margin box on the line's baseline.
				Baseline = dimension.Height;
			}
			return Size;
		}

		/// <summary>
		/// Order is hyperlink area, image, then borders. The link and the image both use
		/// contentBounds shifted by Location.
		/// </summary>
		public override void Draw(GraphicsRenderContext rc, IBoxStatusHolder drawingContext)
		{
			ICssStyleDeclaration cs = this.ComputedStyle();

			RectangleF baseBorderEdge = new RectangleF(Location, Size);

			if (cs != null)
			{
				RectangleF boundary = new RectangleF(baseBorderEdge.X + contentBounds.X,
								  baseBorderEdge.Y + contentBounds.Y,
								  contentBounds.Width, contentBounds.Height);

				IReportDrawingCanvas rcanvas = rc.Canvas as IReportDrawingCanvas;
				if (rcanvas != null)
				{
					// When the image sits inside a LinkBox, the image rectangle on the current
					// page becomes a hyperlink target.
					LinkBox linkBox = Container as LinkBox;
					if (linkBox != null)
						rcanvas.RenderAction(new SimpleHyperLinkAction(linkBox.Href), boundary, drawingContext.CurrentPageNumber);
				}

				ImageInfo imageInfo = imageContent.GetImage(this.RenderContext.ImageService);
				if (imageInfo != null && imageInfo.Stream != null)
				{
					// The element's alt attribute, which may be null, labels the image on canvases
					// that emit accessibility structure. StartElement and EndElement bracket only
					// the image drawing.
					var alt = this.Content.Element.Attributes["alt"]?.Value;
					var accessible = rc.Canvas as IAccessibleCanvas;
					if (accessible != null)
						accessible.StartElement(new AccessibleImage(alt, boundary));

					// The ImageEx made from the freshly fetched image is disposed right after
					// drawing.
					using (ImageEx image = rc.Canvas.CreateImage(imageInfo))
					{
						rc.Canvas.DrawImage(image, boundary.X, boundary.Y, boundary.Width, boundary.Height, 100);
					}

					if (accessible != null)
						accessible.EndElement();
				}
			}

			// Borders are drawn even when the computed style is null, using the stored boxStyle
			// and the content rectangle.
			RectangleF contentEdge = baseBorderEdge;
			contentEdge.X += contentBounds.X;
			contentEdge.Y += contentBounds.Y;
			contentEdge.Size = contentBounds.Size;

			// border
			BoxStyle style = boxStyle;
			BorderRenderer2 borderRenderer = new BorderRenderer2(style, contentEdge, rc.Canvas, true, true);
			borderRenderer.ProcessDrawBorders();
		}

		public override void FillInteractivityMap(IHasActionsMap parent, ILayoutArea context, PointF offset)
		{
			base.FillInteractivityMap(parent, context, offset);

			// Adds the image rectangle, shifted by the caller's offset, as an interactive area
			// after the base class registers its own entries.
			RectangleF baseBorderEdge = new RectangleF(Location, Size);

			RectangleF boundary = new RectangleF(baseBorderEdge.X + contentBounds.X + offset.X,
											baseBorderEdge.Y + contentBounds.Y + offset.Y,
											contentBounds.Width, contentBounds.Height);

			AddInteractivityArea(parent, context, boundary);
		}
	}
}
