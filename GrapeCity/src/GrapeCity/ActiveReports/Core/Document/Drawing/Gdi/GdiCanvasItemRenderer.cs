/*
 * Draws report canvas items onto a System.Drawing Graphics surface. Render passes each item to the
 * base renderer first, then does one of three things: marks the cached pen or brush stale, changes
 * the clip, or converts the item's inch bounds (shifted by Origin) to device units and draws a
 * shape, image, SVG, table, input field or text through RText. Device scaling comes from
 * DeviceInfo, which is rebuilt whenever Graphics or Printing is assigned; when Printing is on, the
 * fixed printingDeviceXAndY replaces the screen DPI. Graphics must be assigned before any drawing.
 * Tables render each cell's own page recursively, swapping the current page, Origin and State and
 * restoring them afterwards.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Text;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Utility;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Svg;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Annotations;

using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Core.Document.JaldaFen.Table;
using GrapeCity.ActiveReports.Core.Document.Utility;


namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi
{
	public sealed class GdiCanvasItemRenderer : CanvasItemRenderer
	{
		/// <summary>
		/// Evaluates to 100. Wherever Printing is true, this value is used in place of the Graphics
		/// DPI in unit conversions.
		/// </summary>
		private const float printingDeviceXAndY = (float)96.0 * 100 / (float)96.0;
		/// <summary>
		/// Holds Region objects saved by ClipRect items of type PushClipRect. Each later ClipRect
		/// pops the most recent one to restore it.
		/// </summary>
		private readonly System.Collections.Stack stkClipRegions = new System.Collections.Stack();

		private Brush brush;
		/// <summary>
		/// Both dirty flags start true, so the first access to Pen or Brush builds the object from
		/// State. Render sets them true again when a pen or back-color item arrives.
		/// </summary>
		private bool brushDirty = true;
		private Pen pen;
		private bool penDirty = true;
		/// <summary>
		/// Wraps the Graphics given to the setter and is recreated on every assignment. It is what
		/// RText receives for rendering and measuring, and its DpiY drives ToDeviceThickness.
		/// </summary>
		private GraphicsCache graphicsCache;
		private const float Precision = 0.01f;

		/// <summary>
		/// Offset in inches added to every item's coordinates before conversion. The Table branch
		/// temporarily replaces it with the table's location, so cell contents are positioned
		/// relative to the table.
		/// </summary>
		public PointF Origin = PointF.Empty;

		/// <summary>
		/// Create a GDI Item Renderer that uses images defined in the
		/// given dictionary, for its ImageIndexItems *only*
		/// </summary>
		[Obsolete]
		public GdiCanvasItemRenderer(Dictionary<int, Image> images)
		{
			// Only _images is set here and _resources stays null. The image branch of Render
			// therefore caches loaded images in this dictionary alone.
			_images = images ?? throw new ArgumentNullException(nameof(images));
		}

		private readonly IDictionary<int, Image> _images;

		public GdiCanvasItemRenderer(Dictionary<int, IDisposable> resources)
		{
			// Only _resources is set here and _images stays null. Loaded images are stored in this
			// dictionary under each item's InnerKey.
			_resources = resources ?? throw new ArgumentNullException(nameof(resources));
		}

		private readonly IDictionary<int, IDisposable> _resources;

		private int TextAngle
		{
			// Integer division, then negation. For example, a State.TextAngle of 900 gives -90,
			// and 905 also gives -90.
			get { return -(State.TextAngle/10); }
		}

		private bool _printing;

		public bool Printing
		{
			get
			{
				return _printing;
			}
			set
			{
				_printing = value;
				// Before a Graphics is assigned there is no DPI to read. The Graphics setter
				// applies the current flag when it builds DeviceInfo later.
				if (Graphics != null)
					DeviceInfo = new DeviceInfo(Printing ? printingDeviceXAndY : Graphics.DpiX, Printing ? printingDeviceXAndY : Graphics.DpiY, Graphics.PageScale);
			}
		}

		public Graphics Graphics
		{
			get
			{
				if (graphicsCache == null)
					return null;
				return graphicsCache.Graphics;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException(nameof(value));

				// Setting Graphics always builds a fresh cache and DeviceInfo, so DPI and
				// PageScale follow the new surface.
				graphicsCache = new GraphicsCache(value);
				DeviceInfo = new DeviceInfo(Printing ? printingDeviceXAndY : value.DpiX, Printing ? printingDeviceXAndY : value.DpiY, value.PageScale);
			}
		}

		private Pen Pen
		{
			get
			{
				// The pen is rebuilt lazily from ForeColor, PenThickness and PenStyle only after
				// Render has marked it stale. The shape branches change its Alignment temporarily
				// and must set it back to Center, because this single instance is shared across
				// all items.
				if (penDirty)
				{
					pen = new Pen(State.ForeColor, ToDeviceThickness(State.PenThickness));
					if (pen != null)
						pen.DashStyle = GdiExtensions2.ToPenDashStyle(State.PenStyle);
					penDirty = false;
				}

				return pen;
			}
		}

		private Brush Brush
		{
			get
			{
				if (brushDirty)
				{
					// Rebuilt from State.BackColor on the first use after a BackColor item.
					brush = new SolidBrush(State.BackColor);
					brushDirty = false;
				}

				return brush;
			}
		}

		/// <summary>
		/// Converts a value expressed in 1/144th of an inch to device units
		/// </summary>
		private float ToDeviceThickness(float thickness)
		{
			// For example, a thickness of 144 gives 96 device units on a 96 DPI surface, or 100
			// when printing.
			return thickness * (Printing ? printingDeviceXAndY : graphicsCache.DpiY) / 144.0f;
		}

		public void Reset(Region clipRegion)
		{
			Reset();
			// Reassigning Printing to itself runs its setter again, which rebuilds DeviceInfo from
			// the current Graphics DPI and page scale.
			var printing = Printing;
			Printing = printing;

			if (graphicsCache != null && graphicsCache.Graphics != null)
			{
				try
				{
					if (clipRegion != null)
						graphicsCache.Graphics.Clip = clipRegion;
					else
						graphicsCache.Graphics.ResetClip();
				}
				catch (ArgumentException)
				{
					// We can get an exception here at print time.
					// Swallow it, as we can continue with the 
					// print

				}
			}
		}

		private void RenderWithScale(RectangleF rect, RText rText)
		{
			// Horizontal stretch: X and Width are divided by ScaleX and the transform then
			// multiplies them back. For example, with ScaleX 2, X 4 and width 6 become 2 and 3,
			// which draw at 4 and 6 under the transform, while glyphs appear twice as wide. Left
			// and right padding are divided the same way, truncated to int. A ScaleX of zero, a
			// negative ScaleX or a ScaleX of 1 renders without any transform.
			if (State.ScaleX > 0 && State.ScaleX != 1)
			{
				var saveMatrix = Graphics.Transform.Clone();

				rect.X /= State.ScaleX;
				rect.Width /= State.ScaleX;

				Graphics.ScaleTransform(State.ScaleX, 1);
				rText.Padding = new PaddingEx((int) (rText.Padding.Left/State.ScaleX), rText.Padding.Top,
					(int) (rText.Padding.Right/State.ScaleX), rText.Padding.Bottom).ToGdiPadding();
				rText.Render(graphicsCache, rect);

				// Restoring the saved matrix keeps the scale from leaking into later items.
				Graphics.Transform = saveMatrix;
			}
			else
			{
				rText.Render(graphicsCache, rect);
			}
		}

		private void RenderDrawTextLink(DrawTextLink canvasItem)
		{

			if (String.IsNullOrEmpty(canvasItem.Text))
				return;

			var foreColor = State.ForeColor;
			var backColor = State.BackColor;
			var font = State.Font;

			var prefs = canvasItem.Page.UserPreferences;
			// When the page's user preferences enable hyperlink settings, their colors replace the
			// state colors. If the underline setting differs from the current font, a font is
			// built with Underline added to the existing style.
			if (prefs != null && prefs.UseHyperLinkSettings)
			{
				foreColor = prefs.HyperLinkForeColor;
				backColor = prefs.HyperLinkBackColor;

				if (prefs.HyperLinkUnderline != State.Font.Underline)
				{
					var fontStyle = ActiveReports.Document.Drawing.FontStyle.Underline | State.Font.Style;
					font = new ActiveReports.Document.Drawing.Font(State.Font, fontStyle);
				}
			}

			var text = new RText(canvasItem.Text, font.ToGdi(), foreColor)
			{
				BackColor = backColor,
				Printing = Printing,
				TextAngle = TextAngle,
				VerticalText = State.VerticalText,
				WrapMode = State.WrapMode,
				Kinsoku = State.EnableKinsoku,
				Alignment = State.TextAlignment,
				TextJustify = State.TextJustify,
				VertAlignment = State.VerticalTextAlignment,
				RightToLeft = State.RightToLeft,
				CharacterSpacing = State.CharacterSpacing,
				LineSpacing = State.LineSpacing,
				Padding = State.Padding.ToGdiPadding()
			};

			// A SelectionOffset of -1 means no selection. Any other value highlights that range
			// and applies the search-result colors.
			if (-1 != canvasItem.SelectionOffset)
			{
				text.Selection = new RText.SelectionRange(canvasItem.SelectionOffset, canvasItem.SelectionLength);
				GdiExtensions2.ApplySearchResultColors(State, canvasItem, text);
			}

			// Bounds stay in inches with Origin added; RText converts them while rendering.
			var bounds = canvasItem.Bounds;
			bounds.Offset(Origin);

			RenderWithScale(bounds, text);
		}

		private void RenderDrawText(DrawText canvasItem)
		{
			if (String.IsNullOrEmpty(canvasItem.Text))
				return;

			var bounds = canvasItem.Bounds;
			bounds.Offset(Origin);

			// The measured size is divided by the DPI, so the box grows to at least the text's
			// measured size in inches. The bounds never shrink.
			var textSize = Graphics.MeasureString(canvasItem.Text, State.Font.ToGdi());
			bounds.Width = Math.Max(bounds.Width, textSize.Width/Graphics.DpiX);
			bounds.Height = Math.Max(bounds.Height, textSize.Height/Graphics.DpiY);

			if (State.TextAlignment == TextAlignment.Right)
				bounds.X = bounds.Right - bounds.Width;

			var text = new RText(canvasItem.Text, State.Font.ToGdi(), State.ForeColor)
			{
				Printing = Printing,
				TextAngle = TextAngle,
				WrapMode = State.WrapMode,
				Kinsoku = State.EnableKinsoku,
				Alignment = State.TextAlignment,
				TextJustify = State.TextJustify,
				VertAlignment = State.VerticalTextAlignment,
				RightToLeft = State.RightToLeft,
				CharacterSpacing = State.CharacterSpacing,
				LineSpacing = State.LineSpacing,
			};

			if (-1 != canvasItem.SelectionOffset)
			{
				text.Selection = new RText.SelectionRange(canvasItem.SelectionOffset, canvasItem.SelectionLength);
				GdiExtensions2.ApplySearchResultColors(State, canvasItem, text);
			}

			text.Render(graphicsCache, bounds);
		}

		private void RenderInputField(InputFieldItem inputFieldItem)
		{
			var bounds = inputFieldItem.Bounds;
			bounds.Offset(Origin);

			// Called through base so that Origin, already added above, is not added a second time.
			var deviceBounds = base.InchesToDevice(bounds);

			// The background is skipped when BackColor is Transparent or Empty. Otherwise it fills
			// the whole field, before the content and the border, so both draw on top of it.
			if (State.BackColor != Color.Transparent && State.BackColor != Color.Empty)
			{
				Graphics.FillRectangle(Brush, deviceBounds.X, deviceBounds.Y, deviceBounds.Width, deviceBounds.Height);
			}

			// Text receives inch bounds because RText converts them itself. The check box receives
			// device bounds because it draws straight onto Graphics.
			if (inputFieldItem is InputFieldTextItem inputFieldTextItem)
			{
				RenderInputFieldTextItem(inputFieldTextItem, bounds);
			}
			else if (inputFieldItem is InputFieldCheckBoxItem inputFieldCheckBoxItem)
			{
				RenderInputFieldCheckBoxItem(inputFieldCheckBoxItem, deviceBounds);
			}

			// Bounds are still in inches at this point and already hold the Origin offset.
			RenderInputBorder(inputFieldItem, base.InchesToDevice(bounds));
		}

		private void RenderInputFieldTextItem(InputFieldTextItem canvasItem, RectangleF bounds)
		{
			if (string.IsNullOrEmpty(canvasItem.Text))
				return;

			if (canvasItem.BorderStyle != InputBorderStyle.None)
			{
				// BorderWidth is divided by 72, the same unit RenderInputBorder converts with, so
				// the text area shrinks by one border width on each side.
				bounds.Inflate(-canvasItem.BorderWidth / 72, -canvasItem.BorderWidth / 72);
			}

			var gdiFont = State.Font.ToGdi();
			var text = new RText(canvasItem.Text, gdiFont, State.ForeColor)
			{
				m_bFormatted = false,
				Font = gdiFont,
				TextColor = State.ForeColor,
				WrapMode = State.WrapMode,
				Alignment = State.TextAlignment,
				VertAlignment = State.VerticalTextAlignment,
				Text = canvasItem.Text,
				MultiParagraphProcessing = false
			};

			RenderWithScale(bounds, text);
		}

		private const float CheckBoxLineThicknessFactor = 5;

		private void RenderInputFieldCheckBoxItem(InputFieldCheckBoxItem canvasItem, RectangleF bounds)
		{
			// Nothing is drawn when the box is unchecked or too small to hold a check of
			// CheckSize.
			if (!canvasItem.Checked || bounds.Width < canvasItem.CheckSize || bounds.Height < canvasItem.CheckSize)
				return;

			if (canvasItem.BorderStyle != InputBorderStyle.None)
			{
				bounds.Inflate(-canvasItem.BorderWidth, -canvasItem.BorderWidth);
			}

			// Checked again after the border is removed, since deflating can make the area smaller
			// than CheckSize.
			if (bounds.Width < canvasItem.CheckSize || bounds.Height < canvasItem.CheckSize)
				return;

			var checkBoxPosition = new PointF();
			// Centers a CheckSize square in the bounds. For example, Left 0, width 100 and
			// CheckSize 30 give X 35.
			checkBoxPosition.X = bounds.Left + bounds.Width / 2 - canvasItem.CheckSize / 2;
			checkBoxPosition.Y = bounds.Top + bounds.Height / 2 - canvasItem.CheckSize / 2;

			// With CheckSize 30 the offsets are 15, 10 and 6. The tick then runs from (x+6, y+15)
			// down to (x+10, y+24) and up to (x+24, y+6).
			var offsetX = canvasItem.CheckSize / 2;
			var middleCheckOffset = canvasItem.CheckSize / 3;
			var outsideLineThickness = canvasItem.CheckSize / CheckBoxLineThicknessFactor;

			var start = new PointF(checkBoxPosition.X + outsideLineThickness, checkBoxPosition.Y + canvasItem.CheckSize - offsetX);
			var middle = new PointF(checkBoxPosition.X + middleCheckOffset, checkBoxPosition.Y + canvasItem.CheckSize - outsideLineThickness);
			var end = new PointF(checkBoxPosition.X + canvasItem.CheckSize - outsideLineThickness, checkBoxPosition.Y + outsideLineThickness);

			// State.PenThickness is used as-is here, unlike the cached Pen, which passes it
			// through ToDeviceThickness.
			using (var penCheckBox = new Pen(State.ForeColor, State.PenThickness))
			{
				Graphics.DrawLine(penCheckBox, start, middle);
				Graphics.DrawLine(penCheckBox, middle, end);
			}
		}

		private void RenderInputBorder(InputFieldItem inputFieldItem, RectangleF bounds)
		{
			// A border is drawn only when it has a style, a non-zero width and a visible color.
			if (inputFieldItem.BorderStyle != InputBorderStyle.None
				&& inputFieldItem.BorderWidth != 0
				&& inputFieldItem.BorderColor != System.Drawing.Color.Transparent
				&& inputFieldItem.BorderColor != System.Drawing.Color.Empty)
			{
				// Width in device units is BorderWidth / 72 × DPI. For example, 1.5 at 96 DPI
				// gives 2.
				var pen = new System.Drawing.Pen(inputFieldItem.BorderColor, inputFieldItem.BorderWidth / 72 * DeviceInfo.DpiX);
				pen.DashStyle = GdiExtensions2.ToDashStyle(inputFieldItem.BorderStyle);

				// The location is rounded up and the size truncated, so the outline falls on whole
				// pixels.
				var rect = new Rectangle(Point.Ceiling(bounds.Location), Size.Truncate(bounds.Size));
				Graphics.DrawRectangle(pen, rect);
			}
		}

		private void RenderDrawText2(DrawText2 canvasItem)
		{
			if (String.IsNullOrEmpty(canvasItem.Text))
				return;

			var font = State.Font.ToGdi();
			// Auto-shrink applies only to unrotated text. Otherwise the text gets tab stops if
			// State defines any, or a plain RText.
			var text = (State.TextRenderingHint & TextRenderHint.Autoshrink) != 0 && State.TextAngle == 0
				? new RTextWithAutoFit(canvasItem.Text, font, State.ForeColor)
				: (State.TabStops != null && State.TabStops.Length > 0
					? new RText(
						canvasItem.Text,
						font,
						State.ForeColor,
						from t in State.TabStops
							select new RText.TabStop(t.Position, (RText.TabType) t.Type, t.Leading)
					)
					: new RText(canvasItem.Text, font, State.ForeColor));

			// One-time measurement: the flag is cleared so later renders skip it. The item's
			// Height grows to the measured paragraph height at the item's width but never shrinks.
			if (canvasItem.MeasureTextHeight)
			{
				canvasItem.MeasureTextHeight = false;

				text.TextAngle = TextAngle;
				text.WrapMode = State.WrapMode;
				text.Kinsoku = State.EnableKinsoku;
				text.Alignment = State.TextAlignment;
				text.VertAlignment = State.VerticalTextAlignment;
				text.TextJustify = State.TextJustify;
				text.CharacterSpacing = State.CharacterSpacing;
				text.LineSpacing = State.LineSpacing;
				text.Padding = State.Padding.ToGdiPadding();

				var textSize = text.GetParagraphSize(graphicsCache, canvasItem.Width);
				canvasItem.Height = Math.Max(textSize.Height, canvasItem.Height);
				// Clearing the runs discards the measurement layout so that the final render lays
				// the text out again.
				text.ClearRuns();
			}

			// Bounds are read after the height update, so they include any growth from the
			// measurement.
			var bounds = canvasItem.Bounds;
			bounds.Offset(Origin);


			// Resetting the formatted flag and reapplying every property makes the layout reflect
			// the current State, whichever RText variant was built above.
			text.m_bFormatted = false;
			text.Font = font;
			text.TextColor = State.ForeColor;
			text.Printing = Printing;
			text.TextAngle = TextAngle;
			text.WrapMode = State.WrapMode;
			text.Kinsoku = State.EnableKinsoku;
			text.VerticalText = State.VerticalText;
			text.Alignment = State.TextAlignment;
			text.TextJustify = State.TextJustify;
			text.VertAlignment = State.VerticalTextAlignment;
			text.Text = canvasItem.Text;
			text.RightToLeft = State.RightToLeft;
			text.CharacterSpacing = State.CharacterSpacing;
			text.LineSpacing = State.LineSpacing;
			text.Padding = State.Padding.ToGdiPadding();

			if (-1 != canvasItem.SelectionOffset)
			{
				text.Selection = new RText.SelectionRange(canvasItem.SelectionOffset, canvasItem.SelectionLength);
				GdiExtensions2.ApplySearchResultColors(State, canvasItem, text);
			}

			text.MultiParagraphProcessing = false;

			RenderWithScale(bounds, text);
		}

		private void RenderTextOut(TextOut canvasItem)
		{
			if (String.IsNullOrEmpty(canvasItem.Text))
				return;

			// Text starts at X, Y inside a fixed 10000 by 10000 box instead of item bounds.
			// CharacterSpacing, LineSpacing and Padding are not applied here.
			var location = new RectangleF(canvasItem.X, canvasItem.Y, 10000, 10000);
			location.Offset(Origin);

			var text = new RText(canvasItem.Text, State.Font.ToGdi(), State.ForeColor)
			{
				m_bFormatted = false,
				Printing = Printing,
				TextAngle = TextAngle,
				WrapMode = State.WrapMode,
				Kinsoku = State.EnableKinsoku,
				Alignment = State.TextAlignment,
				VertAlignment = State.VerticalTextAlignment,
				RightToLeft = State.RightToLeft
			};

			if (-1 != canvasItem.SelectionOffset)
			{
				text.Selection = new RText.SelectionRange(canvasItem.SelectionOffset, canvasItem.SelectionLength);
			}

			text.Render(graphicsCache, location);
		}


		/// <summary>
		/// Converts a rectangle, originated in inches to device pixels
		/// </summary>
		/// <param name="value">The rectangle to be converted (in inches)</param>
		/// <returns>The transformed rectangle</returns>
		private new RectangleF InchesToDevice(RectangleF value)
		{
			// Adds Origin before converting. Callers must pass raw item bounds, or the offset is
			// applied twice.
			value.Offset(Origin);
			return base.InchesToDevice(value);
		}

		/// <summary>
		/// Converts a point from inches to device pixels
		/// </summary>
		/// <param name="value">The point to be converted (in inches)</param>
		/// <returns>The transformed point</returns>
		private new PointF InchesToDevice(PointF value)
		{
			return base.InchesToDevice(new PointF(value.X + Origin.X, value.Y + Origin.Y));
		}

		public override void Render(CanvasItem item)
		{
			// The base renderer sees every item first. The checks below either draw the item or
			// mark the cached pen or brush stale so it is rebuilt from State on next use.
			base.Render(item);

			if (item is ResetContext)
			{
				Reset(null);
				return;
			}
			
			// Pen style, fore color and pen width all feed the cached Pen, so each of them only
			// marks it dirty.
			if (item is PenStyle)
			{
				penDirty = true;
				return;
			}

			if (item is ForeColor)
			{
				penDirty = true;
				return;
			}
			
			if (item is BackColor)
			{
				brushDirty = true;
				return;
			}

			if (item is PenWidth)
			{
				penDirty = true;
				return;
			}

			// Narrows the current clip to the item's device rectangle. A later pop of a ClipRect
			// can undo it.
			if (item is IntersectClip i)
			{
				var rect = InchesToDevice(i.Bounds);
				Graphics.IntersectClip(rect);
				return;
			}

			if (item is Ellipse e)
			{
				var rect = InchesToDevice(e.Bounds);

				if (!State.BackStyleTransparent)
					Graphics.FillEllipse(Brush, rect.X, rect.Y, rect.Width, rect.Height);

				if (!State.PenStyleTransparent)
				{
					// Inset keeps the stroke inside the ellipse bounds. Center is restored because
					// the shared Pen is reused by later items.
					Pen.Alignment = PenAlignment.Inset;
					Graphics.DrawEllipse(Pen, rect.X, rect.Y, rect.Width, rect.Height);
					Pen.Alignment = PenAlignment.Center;
				}

				return;
			}

			if (item is RoundRect r)
			{
				var rect = InchesToDevice(r.Bounds);
				var size = InchesToDevice(new SizeF(r.R1, r.R2));

				// Corner sizes larger than the rectangle are clamped to it. For example, a width
				// of 50 with a converted R1 of 80 uses 50.
				if (rect.Width < size.Width)
					size.Width = rect.Width;

				if (rect.Height < size.Height)
					size.Height = rect.Height;

				// With both radii zero, a plain rectangle is drawn instead of a path.
				if (size.IsEmpty)
				{
					if (!State.BackStyleTransparent)
						Graphics.FillRectangle(Brush, rect.X, rect.Y, rect.Width, rect.Height);

					if (!State.PenStyleTransparent)
					{
						Pen.Alignment = PenAlignment.Inset;
						Graphics.DrawRectangle(Pen, rect.X, rect.Y, rect.Width, rect.Height);
						Pen.Alignment = PenAlignment.Center;
					}

					return;
				}

				var path = new GraphicsPath();

				// The arcs run clockwise: top-right from 270, bottom-right from 360, bottom-left
				// from 90, top-left from 180. Each arc spans 90 degrees, and the path joins them
				// with straight edges.
				path.StartFigure();
				path.AddArc(rect.Right - size.Width, rect.Top, size.Width, size.Height, 270, 90);
				path.AddArc(rect.Right - size.Width, rect.Bottom - size.Height, size.Width, size.Height, 360, 90);
				path.AddArc(rect.Left, rect.Bottom - size.Height, size.Width, size.Height, 90, 90);
				path.AddArc(rect.Left, rect.Top, size.Width, size.Height, 180, 90);
				path.CloseFigure();

				if (!State.BackStyleTransparent)
					Graphics.FillPath(Brush, path);

				if (!State.PenStyleTransparent)
				{
					Pen.Alignment = PenAlignment.Inset;
					Graphics.DrawPath(Pen, path);
					Pen.Alignment = PenAlignment.Center;
				}

				path.Dispose();

				return;
			}

			if (item is RoundRectEx rx)
			{
				var rect = InchesToDevice(rx.Bounds);
				var topLeftCornerSizes = InchesToDevice(new SizeF(rx.TopLeftCornerWidth, rx.TopLeftCornerHeight));
				var bottomLeftCornerSizes = InchesToDevice(new SizeF(rx.BottomLeftCornerWidth, rx.BottomLeftCornerHeight));
				var topRightCornerSizes = InchesToDevice(new SizeF(rx.TopRightCornerWidth, rx.TopRigthCornerHeight));
				var bottomRightCornerSizes = InchesToDevice(new SizeF(rx.BottomRightCornerWidth, rx.BottomRightCornerHeight));


				// Each corner is clamped independently to the rectangle's width and height.
				topLeftCornerSizes.Width = Math.Min(topLeftCornerSizes.Width, rect.Width);
				topLeftCornerSizes.Height = Math.Min(topLeftCornerSizes.Height, rect.Height);
				bottomLeftCornerSizes.Width = Math.Min(bottomLeftCornerSizes.Width, rect.Width);
				bottomLeftCornerSizes.Height = Math.Min(bottomLeftCornerSizes.Height, rect.Height);
				topRightCornerSizes.Width = Math.Min(topRightCornerSizes.Width, rect.Width);
				topRightCornerSizes.Height = Math.Min(topRightCornerSizes.Height, rect.Height);
				bottomRightCornerSizes.Width = Math.Min(bottomRightCornerSizes.Width, rect.Width);
				bottomRightCornerSizes.Height = Math.Min(bottomRightCornerSizes.Height, rect.Height);

				if (topLeftCornerSizes.IsEmpty && bottomLeftCornerSizes.IsEmpty && topRightCornerSizes.IsEmpty && bottomRightCornerSizes.IsEmpty)
				{
					if (!State.BackStyleTransparent)
						Graphics.FillRectangle(Brush, rect.X, rect.Y, rect.Width, rect.Height);

					if (!State.PenStyleTransparent)
					{
						Pen.Alignment = PenAlignment.Inset;
						Graphics.DrawRectangle(Pen, rect.X, rect.Y, rect.Width, rect.Height);
						Pen.Alignment = PenAlignment.Center;
					}

					return;
				}

				var path = new GraphicsPath();

				path.StartFigure();

				// A corner at or below Precision device units gets a zero-length line at the
				// rectangle's corner point, so the path still passes through a square corner.
				if (topRightCornerSizes.Width > Precision && topRightCornerSizes.Height > Precision)
					path.AddArc(rect.Right - topRightCornerSizes.Width, rect.Top, topRightCornerSizes.Width, topRightCornerSizes.Height, 270, 90);
				else
					path.AddLine(rect.Right, rect.Top, rect.Right, rect.Top);

				if (bottomRightCornerSizes.Width > Precision && bottomRightCornerSizes.Height > Precision)
					path.AddArc(rect.Right - bottomRightCornerSizes.Width, rect.Bottom - bottomRightCornerSizes.Height, bottomRightCornerSizes.Width,
						bottomRightCornerSizes.Height, 360, 90);
				else
					path.AddLine(rect.Right, rect.Bottom, rect.Right, rect.Bottom);

				if (bottomLeftCornerSizes.Width > Precision && bottomLeftCornerSizes.Height > Precision)
					path.AddArc(rect.Left, rect.Bottom - bottomLeftCornerSizes.Height, bottomLeftCornerSizes.Width, bottomLeftCornerSizes.Height, 90, 90);
				else
					path.AddLine(rect.Left, rect.Bottom, rect.Left, rect.Bottom);

				if (topLeftCornerSizes.Width > Precision && topLeftCornerSizes.Height > Precision)
					path.AddArc(rect.Left, rect.Top, topLeftCornerSizes.Width, topLeftCornerSizes.Height, 180, 90);
				else
					path.AddLine(rect.Left, rect.Top, rect.Left, rect.Top);

				path.CloseFigure();

				if (!State.BackStyleTransparent)
					Graphics.FillPath(Brush, path);

				if (!State.PenStyleTransparent)
				{
					Pen.Alignment = PenAlignment.Inset;
					Graphics.DrawPath(Pen, path);
					Pen.Alignment = PenAlignment.Center;
				}

				path.Dispose();

				return;
			}

			if (item is ClipRect cpr)
			{
				// A push saves the current clip; any other ClipRect restores the last saved one.
				if (CanvasType.PushClipRect == cpr.Type)
				{
					var oldClip = Graphics.Clip;
					stkClipRegions.Push(oldClip);
				}
				else if (stkClipRegions.Count > 0)
				{
					// The saved region replaces the current clip entirely. A pop with an empty
					// stack is ignored.
					var newClip = (Region) stkClipRegions.Pop();
					Graphics.SetClip(newClip, CombineMode.Replace);
				}

				return;
			}

			if (item is Rect r1)
			{
				var rect = InchesToDevice(r1.Bounds);

				if (!State.BackStyleTransparent)
					Graphics.FillRectangle(Brush, rect);

				if (!State.PenStyleTransparent)
				{
					Pen.Alignment = PenAlignment.Center;
					Graphics.DrawRectangle(Pen, rect.X, rect.Y, rect.Width, rect.Height);
					Pen.Alignment = PenAlignment.Center;
				}

				return;
			}

			if (item is ResourcedCanvasItem rx1)
			{
				Image image = null;

				if (_images != null)
				{
					// Images are cached by InnerKey and loaded on a miss. If LoadImage returns
					// null, that null is cached and the item is skipped below.
					if (!_images.TryGetValue(rx1.InnerKey, out image))
					{
						// If absent in cache, load the image, store it in the cache, then draw the image
						image = ImageUtils.LoadImage(rx1);
						_images[rx1.InnerKey] = image;
					}
				}
				if (_resources != null)
				{
					if (!_resources.TryGetValue(rx1.InnerKey, out var imageObj))
					{
						// If absent in cache, load the image, store it in the cache, then draw the image
						image = ImageUtils.LoadImage(rx1);
						_resources[rx1.InnerKey] = image;
					}
					else
					{
						// If already in cache, just draw the image 
						image = (Image) imageObj;
					}
				}

				// No image means nothing is drawn.
				if (image == null)
					return;

				Graphics.DrawImage(image, InchesToDevice(rx1.Bounds));

				return;
			}

			if (item is LineItem l1)
			{
				if (State.PenStyleTransparent)
					return;

				var start = InchesToDevice(new PointF(l1.X1, l1.Y1));
				var end = InchesToDevice(new PointF(l1.X2, l1.Y2));

				Graphics.DrawLine(Pen, start, end);

				return;
			}

			if (item is BorderItem b1)
			{
				// The border renderer receives inch bounds with Origin added, plus the Printing
				// flag, and does its own conversion.
				var rect = b1.Bounds;
				rect.Offset(Origin);

				BorderRenderer.Render(
					b1.InternalBorder,
					Graphics,
					rect,
					b1.TopBorderWidth,
					b1.LeftBorderWidth,
					b1.BottomBorderWidth,
					b1.RightBorderWidth,
					Printing);

				return;
			}

			if (item is FillRect r2)
			{
				// Fills the rectangle even when BackStyleTransparent is set.
				Graphics.FillRectangle(Brush, InchesToDevice(r2.Bounds));
				return;
			}

			if (item is SVG s)
			{
				var pngStream = new MemoryStream();

				// The SVG is rasterized at 96 pixels per inch of its bounds into a transparent
				// bitmap. For example, 2 by 1 inches gives 192 by 96 pixels. The bitmap is saved
				// to PNG and reloaded as a GDI Image.
				using (var gcBitmap = new GcBitmap((int) (s.Bounds.Width * 96), (int) (s.Bounds.Height * 96), false, 96, 96, false))
				{
					gcBitmap.ApplyLicenseKey("YOUR_LICENSE_KEY");
					using (var gcGraphics = gcBitmap.CreateGraphics(Color.Transparent))
					{
						var rect = new RectangleF(0, 0, gcBitmap.Width, gcBitmap.Height);
						using (var resource = GcSvgDocument.FromString(s.SvgData))
						{
							gcGraphics.DrawSvg(resource, rect);
						}
					}
					gcBitmap.SaveAsPng(pngStream);
				}

				pngStream.Position = 0;

				var coords = InchesToDevice(s.Bounds);
				using (var image = Image.FromStream(pngStream))
				{
					// The three points are the upper-left, upper-right and lower-left corners of
					// the destination, so the whole bitmap stretches to the device rectangle.
					Graphics.DrawImage(image, new PointF[] {
						new PointF(coords.X, coords.Y),
						new PointF(coords.X+coords.Width, coords.Y),
						new PointF(coords.X, coords.Y+coords.Height)
					},
					new RectangleF(0,0, image.Width, image.Height),
					GraphicsUnit.Pixel);
				}
				return;
			}

			if (item is Table)
			{
				var table = (Table) item;
				var rows = table.Rows;
				var rowsCount = rows.Count;
				// The Origin and Graphics state are saved here and restored in the outer finally
				// block, even if a cell throws.
				var prevOrigin = Origin;
				var gState = Graphics.Save();

				try
				{
					// Cell items are positioned relative to the table's location through the
					// Origin-aware InchesToDevice.
					Origin = table.Bounds.Location;

					for (var rowIndex = 0; rowIndex < rowsCount; rowIndex++)
					{
						var row = rows[rowIndex];
						// Each cell page gets the current page's user preferences, so settings
						// such as hyperlink colors carry into the cells.
						foreach (PageCell cell in row.Cells)
							cell.Page.UserPreferences = Page.UserPreferences;

						var columns = row.Cells;
						var columnsCount = columns.Count;
						for (var columnIndex = 0; columnIndex < columnsCount; columnIndex++)
						{
							var cell = columns[columnIndex] as PageCell;

							// Hidden cells are skipped entirely.
							if (!(cell as ITableCell).Visible)
								continue;

							var prevPage = Page;
							var gStateInner = Graphics.Save();
							var oldState = State.Clone();

							try
							{
								// The current page is ended and the cell page begun, so the
								// recursive Render calls draw against the cell page. Afterwards
								// the previous page, the Graphics state and State are put back, so
								// one cell's clip or colors do not leak into the next.
								EndPage();
								BeginPage(cell.Page);

								foreach (CanvasItem inner in cell.Page.CanvasItems)
									Render(inner);

								EndPage();
							}
							finally
							{
								Graphics.Restore(gStateInner);
								BeginPage(prevPage);
								State = oldState;
							}
						}
					}

					var horzRatio = Graphics.DpiX;
					var vertRatio = Graphics.DpiY;

					var prevPoint = PointF.Empty;
					var newPoint = PointF.Empty;
					// Border lines are in inches relative to the table. Each point is multiplied
					// by the DPI (or 100 when printing) and the scaled Origin is added. For
					// example, when printing, StartPoint.X 1.5 with Origin.X 0.5 gives 200.
					var originX = Origin.X*(_printing ? printingDeviceXAndY : horzRatio);
					var originY = Origin.Y*(_printing ? printingDeviceXAndY : vertRatio);

					var pen = new Pen(Color.Black);
					var smooth = Graphics.SmoothingMode;

					try
					{
						// Square caps extend each segment past its ends, so lines meeting at a
						// corner join without gaps.
						pen.SetLineCap(LineCap.Square, LineCap.Square, DashCap.Flat);
						Graphics.SmoothingMode = SmoothingMode.HighQuality;

						var borders = table.BorderLines;
						var borderCount = borders.Count;

						for (var borderIndex = 0; borderIndex < borderCount; borderIndex++)
						{
							var border = borders[borderIndex] as BorderLine;
							prevPoint.X = border.StartPoint.X*(_printing ? printingDeviceXAndY : horzRatio);
							prevPoint.Y = border.StartPoint.Y*(_printing ? printingDeviceXAndY : vertRatio);
							prevPoint.X += originX;
							prevPoint.Y += originY;

							newPoint.X = border.EndPoint.X*(_printing ? printingDeviceXAndY : horzRatio);
							newPoint.Y = border.EndPoint.Y*(_printing ? printingDeviceXAndY : vertRatio);
							newPoint.X += originX;
							newPoint.Y += originY;

							pen.Color = border.Color;
							pen.Width = border.Thickness*(_printing ? printingDeviceXAndY : horzRatio);
							pen.DashStyle = border.Style.ToGdi();
							Graphics.DrawLine(pen, prevPoint, newPoint);
						}
					}
					finally
					{
						Graphics.SmoothingMode = smooth;
						pen.Dispose();
					}
				}
				finally
				{
					// Origin is restored so items after the table use the caller's offset again.
					Origin = prevOrigin;
					Graphics.Restore(gState);
				}

				return;
			}

			// The text and input checks run in this order and the first match returns. Items that
			// match none of the branches are handled only by the base renderer.
			if (item is DrawText2)
			{
				RenderDrawText2((DrawText2) item);
				return;
			}

			if (item is InputFieldItem)
			{
				RenderInputField((InputFieldItem)item);
				return;
			}

			if (item is DrawTextLink)
			{
				RenderDrawTextLink((DrawTextLink) item);
				return;
			}

			if (item is DrawText)
			{
				RenderDrawText((DrawText) item);
				return;
			}

			if (item is TextOut)
			{
				RenderTextOut((TextOut) item);
				return;
			}
		}
	}
}
