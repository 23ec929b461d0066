/*
 * Draws one icon from a named icon strip into a rectangle on a drawing canvas. The strip is either
 * a built-in set drawn with vector shapes and SVG, or a PNG strip loaded through the report's
 * resource locator. DrawTiledImage reads a six-slot descriptor and picks the first slot whose flag
 * is true. It then sets a clip and a transform that either centers one scaled icon or tiles
 * unscaled icons from the rectangle's corner, and calls RenderStandardIcon for each tile.
 * RenderStandardIcon prefers a slice of the loaded strip and otherwise dispatches on the strip
 * name to a per-set drawing method. Built-in icons are designed on a 24-unit grid and either
 * scaled by Matrix2Twips or drawn directly in its 360-unit cell, so all of them share the same
 * square cell.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Numerics;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Drawing;
using BackgroundRepeatOption = GrapeCity.ActiveReports.Rendering.GraphicalRenderers.BackgroundRepeatOption;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class StandardImageRenderer
	{
		/// <summary>
		/// Strip names drawn by the built-in code; a name in this list is never requested from the
		/// resource locator. The match is case-sensitive here and in the switch of
		/// RenderStandardIcon, so a name differing only in case is treated as a custom resource.
		/// </summary>
		private static string[] standardImageStrips = new string[]
		{
			"Blank", "Arrows", "GrayArrows", "Checkbox", "Flags", "Quarters", "Ratings",
			"RedToBlack", "Signs", "Symbols1", "Symbols2", "TrafficLights", "3TrafficLights"
		};

		/// <summary>
		/// Scales 24-unit design coordinates by 15 into the 360-unit cell that DrawTiledImage
		/// assumes for built-in icons. For example, the point (12, 5) becomes (180, 75), and the
		/// ellipse bounds 75..285 used by several methods are the grid span 5..19 scaled the same
		/// way.
		/// </summary>
		private static readonly Matrix3x2 Matrix2Twips = new Matrix3x2(15f, 0f, 0f, 15f, 0f, 0f);

		/// <summary>
		/// Three prebuilt SVG drawings for the "3TrafficLights" set, indexed 0 to 2 by
		/// DrawIconNTrafficLights; they share their geometry and differ only in the stop colors of
		/// the inner gradient.
		/// </summary>
		private static readonly SvgDrawing[] Image3TrafficLights = new[]
		{
			SvgDrawing.FromString("<svg><defs><radialGradient id=\"a\" cx=\"8\" cy=\"8\" r=\"10\" gradientUnits=\"userSpaceOnUse\"><stop offset=\"0\" stop-color=\"#8bcb8a\"/><stop offset=\"1\" stop-color=\"#249009\"/></radialGradient><radialGradient id=\"b\" cx=\"5\" cy=\"5\" r=\"13\" gradientUnits=\"userSpaceOnUse\"><stop offset=\"0\" stop-color=\"#555353\"/><stop offset=\"1\" stop-color=\"#363434\"/></radialGradient></defs><circle cx=\"11\" cy=\"11\" r=\"9\" fill=\"#363434\"/> <circle cx=\"11\" cy=\"11\" r=\"9\" fill=\"url(#b)\"/> <circle cx=\"11\" cy=\"11\" r=\"6\" fill=\"url(#a)\"/> </svg>", 15f),
			SvgDrawing.FromString("<svg><defs><radialGradient id=\"a\" cx=\"8\" cy=\"8\" r=\"10\" gradientUnits=\"userSpaceOnUse\"><stop offset=\"0\" stop-color=\"#f8e553\"/><stop offset=\"1\" stop-color=\"#f3cd2a\"/></radialGradient><radialGradient id=\"b\" cx=\"5\" cy=\"5\" r=\"13\" gradientUnits=\"userSpaceOnUse\"><stop offset=\"0\" stop-color=\"#555353\"/><stop offset=\"1\" stop-color=\"#363434\"/></radialGradient></defs><circle cx=\"11\" cy=\"11\" r=\"9\" fill=\"#363434\"/> <circle cx=\"11\" cy=\"11\" r=\"9\" fill=\"url(#b)\"/> <circle cx=\"11\" cy=\"11\" r=\"6\" fill=\"url(#a)\"/> </svg>", 15f),
			SvgDrawing.FromString("<svg><defs><radialGradient id=\"a\" cx=\"8\" cy=\"8\" r=\"10\" gradientUnits=\"userSpaceOnUse\"><stop offset=\"0\" stop-color=\"#f57b78\"/><stop offset=\"1\" stop-color=\"#f02e2f\"/></radialGradient><radialGradient id=\"b\" cx=\"5\" cy=\"5\" r=\"13\" gradientUnits=\"userSpaceOnUse\"><stop offset=\"0\" stop-color=\"#555353\"/><stop offset=\"1\" stop-color=\"#363434\"/></radialGradient></defs><circle cx=\"11\" cy=\"11\" r=\"9\" fill=\"#363434\"/> <circle cx=\"11\" cy=\"11\" r=\"9\" fill=\"url(#b)\"/> <circle cx=\"11\" cy=\"11\" r=\"6\" fill=\"url(#a)\"/> </svg>", 15f),
		};

		/// <summary>
		/// Draws the first selected icon of the descriptor into rect. icon[0] is the strip name and
		/// icon[1..5] are flags; the slot number of the first true flag becomes the 1-based icon
		/// number, so slot 1 selects icon 0 of the strip. Nothing is drawn on a null or
		/// wrong-length descriptor, an empty name, or when no flag is true before a null or
		/// non-boolean slot.
		/// </summary>
		internal static void DrawTiledImage(RectangleF rect, IDrawingCanvas canvas, object[] icon, BackgroundRepeatOption? repeat, ResourceLocator reportLocator, IServiceProvider reportServices = null)
		{
			if (icon == null)
				return;

			// expected by spec
			if (icon.Length != 6)
				return;

			string imageStrip = icon[0] as string;
			if (string.IsNullOrEmpty(imageStrip))
				return;

			int n = 1; // start at one because index zero is the image strip name
			while (n < 6)
			{
				// A null slot ends the scan, so flags after it are ignored even if true.
				if (icon[n] == null)
					break;

				bool current;
				try
				{
					// Convert.ToBoolean accepts booleans, numbers and the strings "True"/"False".
					// Any other string throws FormatException and a non-convertible object throws
					// InvalidCastException; both end the scan as if no later flag were set.
					current = Convert.ToBoolean(icon[n]);
				}
				catch (InvalidCastException)
				{
					break;
				}
				catch (FormatException)
				{
					break;
				}

				if (current)
				{
					// Default cell for built-in icons: 360 units, which is 24 grid units times the
					// factor 15 of Matrix2Twips.
					SizeF cell = new SizeF(360f, 360f);
					ImageEx icons = null;

					// Only non-standard names are looked up. If the locator is null or returns no
					// stream, icons stays null and RenderStandardIcon finds no matching case, so
					// nothing is drawn.
					if (reportLocator != null && !standardImageStrips.Contains(imageStrip))
					{
						Stream iconStream = reportLocator.GetResource(new ResourceInfo(imageStrip, ResourceType.Image), reportServices).Value;
						if (iconStream != null)
						{
							icons = canvas.CreateImage(new GrapeCity.ActiveReports.Extensibility.Rendering.ImageInfo(iconStream, "image/png"));
							// Only the strip's height is used later: each icon is a square whose
							// side equals the strip height, so a 120×24 image gives 24×24 cells.
							cell = icons.Size; // size to image size instead of 15 pt
						}
					}

					// A using block over a null icons is allowed and disposes nothing; otherwise
					// the image is released after all tiles are drawn.
					using (icons)
					{
						try
						{
							// Saving state first lets the finally block undo both the clip and the
							// transform changes made below, even if drawing throws.
							canvas.PushState();
							canvas.IntersectClip(rect);

							// With System.Numerics row-vector matrices, A * B applies A first. The
							// icon placement therefore happens in the icon's own coordinates, and
							// the existing canvas transform is applied afterwards. The
							// assignment's value is the product itself, kept in iconMatrix as the
							// base for every tile.
							var iconMatrix = canvas.Transform = GetIconCalcValuesMatrix(rect, cell.Height, repeat) * canvas.Transform;
							// Without a repeat option exactly one row and one column are drawn.
							// Otherwise RenderHelpers2 computes the counts from the rectangle size
							// and the cell height, which also serves as the column width because
							// cells are square.
							int numberOfRows = repeat.HasValue ? RenderHelpers2.GetNumberOfRows(repeat.Value, rect.Height, cell.Height) : 1;
							int numberOfColumns = repeat.HasValue ? RenderHelpers2.GetNumberOfColumns(repeat.Value, rect.Width, cell.Height) : 1;
							for (int j = 0; j < numberOfRows; j++)
							{
								for (int i = 0; i < numberOfColumns; i++)
								{
									float x = i * cell.Height;
									float y = j * cell.Height;

									// Each tile is offset in unscaled cell units before
									// iconMatrix. For example, tile (i=2, j=1) with a 360 cell
									// starts at (720, 360) from the rectangle's corner, and the
									// clip set above trims tiles that overrun rect.
									canvas.Transform = new Matrix3x2(1f, 0f, 0f, 1f, x, y) * iconMatrix;
									RenderStandardIcon(canvas, icons, n, imageStrip);
								}
							}
							// Leaves the while loop after the finally block pops the state, so
							// only the first true flag is drawn.
							break;
						}
						finally
						{
							canvas.PopState();
						}
					}
				}

				n++;
			}
		}

		/// <summary>
		/// Draws icon number iconIndex (a 1-based slot) at the origin of the current transform. A
		/// slice of the loaded strip wins when icons is present and holds that many icons.
		/// Otherwise the built-in set named by imageStrip is drawn with the zero-based index
		/// iconIndex - 1, and an unknown name draws nothing.
		/// </summary>
		private static void RenderStandardIcon(IDrawingCanvas canvas, ImageEx icons, int iconIndex, string imageStrip)
		{
			if (RenderIconUsingFirstPartOfStandardImage(icons, iconIndex - 1, canvas))
				return;

			if (imageStrip != null)
			{
				switch (imageStrip)
				{
					case "Blank":
						return; // nothing to draw
					case "Arrows":
						DrawIconArrows(iconIndex - 1, canvas);
						return;
					case "GrayArrows":
						DrawIconGrayArrows(iconIndex - 1, canvas);
						return;
					case "Checkbox":
						DrawIconCheck(iconIndex - 1, canvas);
						return;
					case "Flags":
						DrawIconFlags(iconIndex - 1, canvas);
						return;
					case "Quarters":
						DrawIconQuarters(iconIndex - 1, canvas);
						return;
					case "Ratings":
						DrawIconRatings(iconIndex - 1, canvas);
						return;
					case "RedToBlack":
						DrawIconRedToBlack(iconIndex - 1, canvas);
						return;
					case "Signs":
						DrawIconSigns(iconIndex - 1, canvas);
						return;
					case "Symbols1":
						DrawIconSymbols1(iconIndex - 1, canvas);
						return;
					case "Symbols2":
						DrawIconSymbols2(iconIndex - 1, canvas);
						return;
					case "TrafficLights":
						DrawIconTrafficLights(iconIndex - 1, canvas);
						return;
					case "3TrafficLights":
						DrawIconNTrafficLights(iconIndex - 1, canvas);
						return;
				}
			}
		}

		/// <summary>
		/// Builds the transform from icon cell coordinates to the target rectangle. Repeating
		/// options keep a 1:1 scale and move to the rectangle's corner; null or NoRepeat scales the
		/// square icon to the shorter side and centers it. Example: rect (0, 0, 720, 360) with
		/// iconHeight 360 gives scale 1, x = 0 + 360 - 180 = 180 and y = 0 + 180 - 180 = 0.
		/// </summary>
		private static Matrix3x2 GetIconCalcValuesMatrix(RectangleF rect, float iconHeight, BackgroundRepeatOption? repeat)
		{
			if (repeat.HasValue && repeat.Value != BackgroundRepeatOption.NoRepeat)
				return new Matrix3x2(1f, 0f, 0f, 1f, rect.X, rect.Y);	// scale to 1:1 and translate for the repeating algorithm

			float scale = rect.Width < rect.Height ? rect.Width / iconHeight : rect.Height / iconHeight;
			float x = rect.X + rect.Width / 2f - scale * iconHeight / 2f;
			float y = rect.Y + rect.Height / 2f - scale * iconHeight / 2f;
			return new Matrix3x2(scale, 0f, 0f, scale, x, y);
		}

		private static void DrawIconNTrafficLights(int index, IDrawingCanvas canvas)
		{
			// Only three drawings exist, so indices outside 0..2 draw nothing.
			if (index < 0 || index >= Image3TrafficLights.Length)
				return;

			SvgCanvasExtensions.DrawSvg(canvas, 0f, 0f, Image3TrafficLights[index]);
		}

		/// <summary>
		/// Draws a filled and outlined circle in the 360-unit cell for indices 0 to 3; index 4 and
		/// any other value return without drawing.
		/// </summary>
		private static void DrawIconTrafficLights(int index, IDrawingCanvas canvas)
		{
			Color fill = Color.Empty;
			Color stroke = Color.Empty;

			switch (index)
			{
				case 0: // green
					fill = Color.FromArgb(0xFF, 0x61, 0xbd, 0x7A);
					stroke = Color.FromArgb(0xFF, 0x27, 0x5E, 0x1D);
					break;
				case 1: // yellow
					fill = Color.FromArgb(0xFF, 0xfe, 0xdd, 0x69);
					stroke = Color.FromArgb(0xFF, 0xd8, 0x71, 0x3);
					break;
				case 2: // red
					fill = Color.FromArgb(0xFF, 0xf5, 0x82, 0x82);
					stroke = Color.FromArgb(0xFF, 0x90, 0x27, 0x1B);
					break;
				case 3: // black
					fill = Color.FromArgb(0xFF, 0x39, 0x39, 0x39);
					stroke = Color.Black;
					break;
				default:
					return;
			}

			using (var brush = canvas.CreateSolidBrush(fill))
				canvas.FillEllipse(brush, new RectangleF(75, 75, 210, 210));

			using (var pen = canvas.CreatePen(stroke))
				canvas.DrawEllipse(pen, new RectangleF(75, 75, 210, 210));
		}

		/// <summary>
		/// Draws a filled and stroked glyph for indices 0 to 2. The check mark and exclamation mark
		/// are built as center lines and then widened into outlines; the cross is already a closed
		/// polygon.
		/// </summary>
		private static void DrawIconSymbols2(int index, IDrawingCanvas canvas)
		{
			Color fill = Color.Empty;
			Color stroke = Color.Empty;
			PathEx path = new PathEx();

			switch (index)
			{
				case 0:
					fill = Color.FromArgb(0xFF, 0x72, 0xc4, 0x88);
					stroke = Color.FromArgb(0xFF, 0x26, 0x5d, 0x1c);
					path.AddLines(new Vector2(6, 13), new Vector2(11, 18), new Vector2(18, 8));
					// Widen works in grid units before the 15× transform, so the width 2 becomes
					// 30 units in the cell, matching the 30-unit pens of DrawIconSymbols1.
					path.Widen(2);
					break;
				case 1:
					fill = Color.FromArgb(0xFF, 0xf8, 0xd2, 0x7e);
					stroke = Color.FromArgb(0xFF, 0xd4, 0x71, 0x05);
					path.AddLine(new Vector2(12, 5), new Vector2(12, 14));
					path.CloseFigure();
					// The zero-length segment at (12, 18) is the dot's position under the bar; the
					// CloseFigure above starts it as a figure separate from the bar.
					path.AddLine(new Vector2(12, 18), new Vector2(12, 18));
					path.Widen(2);
					break;
				case 2:
					fill = Color.FromArgb(0xFF, 0xff, 0x8e, 0x84);
					stroke = Color.FromArgb(0xFF, 0x8E, 0x29, 0x1D);
					path.AddLines(new Vector2(12, 10),
						new Vector2(7, 5), new Vector2(5, 7), new Vector2(10, 12), new Vector2(5, 17), new Vector2(7, 19),
						new Vector2(12, 14), new Vector2(17, 19), new Vector2(19, 17), new Vector2(14, 12), new Vector2(19, 7), new Vector2(17, 5));
					path.CloseFigure();
					break;
				default:
					return;
			}

			// Scales the finished outline from grid units into the 360-unit cell.
			path.Transform(Matrix2Twips);
			using (var pen = canvas.CreatePen(stroke))
			using (var brush = canvas.CreateSolidBrush(fill))
				canvas.DrawAndFillPath(pen, brush, path);
		}

		/// <summary>
		/// Draws a colored circle and then a white glyph over it in direct cell coordinates, for
		/// indices 0 to 2. Glyph points are grid points times 15, e.g. the check mark
		/// (135,180)-(165,210)-(225,150) is (9,12)-(11,14)-(15,10).
		/// </summary>
		private static void DrawIconSymbols1(int index, IDrawingCanvas canvas)
		{
			Color fill = Color.Empty;
			Color stroke = Color.Empty;

			switch (index)
			{
				case 0:
					fill = Color.FromArgb(0xFF, 0x72, 0xc4, 0x88);
					stroke = Color.FromArgb(0xFF, 0x26, 0x5d, 0x1c);
					break;
				case 1:
					fill = Color.FromArgb(0xFF, 0xf8, 0xd2, 0x7e);
					stroke = Color.FromArgb(0xFF, 0xd4, 0x71, 0x05);
					break;
				case 2:
					fill = Color.FromArgb(0xFF, 0xff, 0x8e, 0x84);
					stroke = Color.FromArgb(0xFF, 0x8E, 0x29, 0x1D);
					break;
				default:
					return;
			}

			using (var brush = canvas.CreateSolidBrush(fill))
				canvas.FillEllipse(brush, new RectangleF(75, 75, 210, 210));

			using (var pen = canvas.CreatePen(stroke))
				canvas.DrawEllipse(pen, new RectangleF(75, 75, 210, 210));

			switch (index)
			{
				case 0: // check mark
					using (var pen = canvas.CreatePen(Color.White, 30f))
						canvas.DrawLines(pen, new[] { new PointF(135, 180), new PointF(165, 210), new PointF(225, 150) });
					break;
				case 1: // exclamation mark
					using (var pen = canvas.CreatePen(Color.White, 30f))
					{
						// Round caps give the bar rounded ends; the dot below is a separate
						// 30-unit circle centered at (180, 240).
						pen.StartCap = pen.EndCap = LineCap.Round;
						canvas.DrawLine(pen, new PointF(180, 120), new PointF(180, 195));
						using (var brush = canvas.CreateSolidBrush(Color.White))
							canvas.FillEllipse(brush, new RectangleF(165, 225, 30, 30));
					}
					break;
				case 2: // cross
					using (var pen = canvas.CreatePen(Color.White, 30f))
					{
						canvas.DrawLine(pen, new PointF(135, 135), new PointF(225, 225));
						canvas.DrawLine(pen, new PointF(135, 225), new PointF(225, 135));
					}
					break;
			}
		}

		/// <summary>
		/// Draws indices 0 to 2 as a circle, a triangle and a diamond; any other index draws
		/// nothing because the switch has no default.
		/// </summary>
		private static void DrawIconSigns(int index, IDrawingCanvas canvas)
		{
			switch (index)
			{
				case 0: // green circle
					using (var brush = canvas.CreateSolidBrush(Color.FromArgb(0xFF, 0x61, 0xbd, 0x7a)))
					{
						canvas.FillEllipse(brush, new RectangleF(75, 75, 210, 210));
					}
					using (var pen = canvas.CreatePen(Color.FromArgb(0xFF, 0x27, 0x5E, 0x1D)))
					{
						canvas.DrawEllipse(pen, new RectangleF(75, 75, 210, 210));
					}
					break;
				case 1: // yellow triangle
					{
						var path = new PathEx();
						path.AddLines(
							new Vector2(12, 5),
							new Vector2(5, 19),
							new Vector2(19, 19)
						);
						path.Transform(Matrix2Twips);
						path.CloseFigure();

						using (var brush = canvas.CreateSolidBrush(Color.FromArgb(0xFF, 0xfe, 0xdd, 0x69)))
						using (var pen = canvas.CreatePen(Color.FromArgb(0xFF, 0xd8, 0x71, 0x03)))
							canvas.DrawAndFillPath(pen, brush, path);
						break;
					}
				case 2: // red diamond
					{
						var path = new PathEx();
						path.AddLines(
							new Vector2(12, 5),
							new Vector2(5, 12),
							new Vector2(12, 19),
							new Vector2(19, 12)
						);
						path.Transform(Matrix2Twips);
						path.CloseFigure();
						using (var brush = canvas.CreateSolidBrush(Color.FromArgb(0xFF, 0xf5, 0x82, 0x82)))
						using (var pen = canvas.CreatePen(Color.FromArgb(0xFF, 0x90, 0x27, 0x1B)))
						{
							canvas.DrawAndFillPath(pen, brush, path);
						}
						break;
					}
			}
		}

		/// <summary>
		/// Draws a white outlined box for index 0 (with a check mark) and index 1 (empty); the box
		/// 90..270 is grid 6..18 scaled by 15.
		/// </summary>
		private static void DrawIconCheck(int index, IDrawingCanvas canvas)
		{
			if (index < 0 || index > 1)
				return;

			using (var brush = canvas.CreateSolidBrush(Color.White))
				canvas.FillRectangle(brush, new RectangleF(90f, 90f, 180f, 180f));

			using (var pen = canvas.CreatePen(Color.FromArgb(0xFF, 0x1A, 0x4F, 0x7F)))
				canvas.DrawRectangle(pen, new RectangleF(90f, 90f, 180f, 180f));

			if (index == 0)
			{
				using (var pen = canvas.CreatePen(Color.FromArgb(0xFF, 0x1F, 0xA0, 0x1F), 30f))
					canvas.DrawLines(pen, new[] { new PointF(135, 180), new PointF(165, 210), new PointF(225, 150) });
			}
		}

		/// <summary>
		/// Draws a white disk, fills part of it black according to index, then outlines it. Index 0
		/// fills the full circle, 1 a 270-degree sector, 2 a half formed by a 180-degree arc whose
		/// chord passes through the center, and 3 a 90-degree sector. Any other index leaves the
		/// path empty, so only the white disk and outline appear.
		/// </summary>
		private static void DrawIconQuarters(int index, IDrawingCanvas canvas)
		{
			PathEx path = new PathEx();
			switch (index)
			{
				case 0: // Empty
					path.AddEllipse(5, 5, 14, 14);
					break;
				case 1:
					path.AddArc(5, 5, 14, 14, -90, 270);
					// The line back to the center (12, 12) turns the arc into a sector once the
					// figure is closed.
					path.AddLineTo(new Vector2(12, 12));
					break;
				case 2:
					path.AddArc(5, 5, 14, 14, -90, 180);
					break;
				case 3:
					path.AddArc(5, 5, 14, 14, -90, 90);
					path.AddLineTo(new Vector2(12, 12));
					break;
			}
			path.Transform(Matrix2Twips);
			path.CloseFigure();

			using (var brush = canvas.CreateSolidBrush(Color.White))
				canvas.FillEllipse(brush, new RectangleF(75, 75, 210, 210));

			using (var brush = canvas.CreateSolidBrush(Color.Black))
				canvas.DrawAndFillPath(null, brush, path);

			// The outline is drawn last so it sits on top of the black fill.
			using (var pen = canvas.CreatePen(Color.Black))
				canvas.DrawEllipse(pen, new RectangleF(75, 75, 210, 210));
		}

		/// <summary>
		/// Draws a filled flag with its own stroke for indices 0 to 2, plus a black pole from grid
		/// (5, 5) to (11, 20).
		/// </summary>
		private static void DrawIconFlags(int index, IDrawingCanvas canvas)
		{
			Color fill;
			Color stroke;

			switch (index)
			{
				case 0:
					fill = Color.FromArgb(0xFF, 0x99, 0xd3, 0x7c);
					stroke = Color.FromArgb(0xFF, 0x58, 0x8c, 0x4B);
					break;
				case 1:
					fill = Color.FromArgb(0xFF, 0xf7, 0xda, 0x79);
					stroke = Color.FromArgb(0xFF, 0xb0, 0xa0, 0x75);
					break;
				case 2:
					fill = Color.FromArgb(0xFF, 0xf5, 0x79, 0x7c);
					stroke = Color.FromArgb(0xFF, 0xd4, 0x41, 0x1f);
					break;
				default:
					return;
			}

			PathEx path = new PathEx();
			// Ten points are one start point plus three cubic segments of three points each.
			path.AddBeziers(new Vector2(6, 6),
				new Vector2(11, 2), new Vector2(12, 12), new Vector2(18, 10), new Vector2(17, 12),
				new Vector2(15, 13), new Vector2(13, 13), new Vector2(12, 13), new Vector2(11, 12), new Vector2(8, 11));
			path.Transform(Matrix2Twips);
			path.CloseFigure();

			using (var brush = canvas.CreateSolidBrush(fill))
			using (var pen = canvas.CreatePen(stroke))
				canvas.DrawAndFillPath(pen, brush, path);

			using (var pen = canvas.CreatePen(Color.Black))
				canvas.DrawLine(pen, new PointF(75, 75), new PointF(165, 300));
		}

		/// <summary>
		/// Arrow shapes come from CreateIconGrayArrows; indices 0 and 4 have their own colors and
		/// indices 1 to 3 share one pair.
		/// </summary>
		private static void DrawIconArrows(int index, IDrawingCanvas canvas)
		{
			Color fill = Color.Empty;
			Color stroke = Color.Empty;

			switch (index)
			{
				case 0:
					fill = Color.FromArgb(0xFF, 0x67, 0xB9, 0x79);
					stroke = Color.FromArgb(0xFF, 0x32, 0x66, 0x26);
					break;
				case 1:
				case 2:
				case 3:
					fill = Color.FromArgb(0xFF, 0xF0, 0xD5, 0x6C);
					stroke = Color.FromArgb(0xFF, 0xCF, 0x77, 0x11);
					break;
				case 4:
					fill = Color.FromArgb(0xFF, 0xE7, 0x79, 0x74);
					stroke = Color.FromArgb(0xFF, 0x90, 0x36, 0x26);
					break;
				default:
					return;
			}

			using (var brush = canvas.CreateSolidBrush(fill))
			using (var pen = canvas.CreatePen(stroke))
				canvas.DrawAndFillPath(pen, brush, CreateIconGrayArrows(index));
		}

		/// <summary>
		/// Uses the same shapes as DrawIconArrows with a single gray pair; the range check limits
		/// indices to those the shape builder has a case for.
		/// </summary>
		private static void DrawIconGrayArrows(int index, IDrawingCanvas canvas)
		{
			if (index < 0 || index > 4)
				return;

			using (var brush = canvas.CreateSolidBrush(Color.FromArgb(0xFF, 0xA0, 0xA0, 0xA0)))
			using (var pen = canvas.CreatePen(Color.FromArgb(0xFF, 0x40, 0x40, 0x40)))
				canvas.DrawAndFillPath(pen, brush, CreateIconGrayArrows(index));
		}

		/// <summary>
		/// Builds a closed seven-point arrow polygon in grid units and scales it into the cell.
		/// Tips are at (12, 5), (19, 5), (19, 12), (19, 19) and (12, 19) for indices 0 to 4; any
		/// other index yields an empty path.
		/// </summary>
		private static PathEx CreateIconGrayArrows(int index)
		{
			PathEx path = new PathEx();
			switch (index)
			{
				case 0:
					path.AddLines(new Vector2(9, 19), new Vector2(15, 19),
						new Vector2(15, 11), new Vector2(19, 11),
						new Vector2(12, 5), new Vector2(5, 11), new Vector2(9, 11));
					break;
				case 1:
					path.AddLines(new Vector2(8, 5), new Vector2(19, 5), new Vector2(19, 16),
						new Vector2(16, 12), new Vector2(9, 19), new Vector2(5, 15), new Vector2(12, 8));
					break;
				case 2:
					path.AddLines(
						new Vector2(5, 9), new Vector2(5, 15), new Vector2(12, 15),
						new Vector2(12, 19), new Vector2(19, 12), new Vector2(12, 5), new Vector2(12, 9));
					break;
				case 3:
					path.AddLines(
						new Vector2(8, 19), new Vector2(19, 19), new Vector2(19, 8),
						new Vector2(16, 13), new Vector2(9, 5), new Vector2(5, 9), new Vector2(12, 16));
					break;
				case 4:
					path.AddLines(
						new Vector2(9, 5), new Vector2(15, 5), new Vector2(15, 13),
						new Vector2(19, 13), new Vector2(12, 19), new Vector2(5, 13), new Vector2(9, 13));
					break;
			}
			path.Transform(Matrix2Twips);
			path.CloseFigure();

			return path;
		}

		/// <summary>
		/// Draws four filled and outlined circles for indices 0 to 3; index 4 draws nothing.
		/// </summary>
		private static void DrawIconRedToBlack(int index, IDrawingCanvas canvas)
		{
			Color fill = Color.Empty;
			Color stroke = Color.Empty;

			switch (index)
			{
				case 0:
					fill = Color.Red;
					stroke = Color.FromArgb(0xFF, 0xD6, 0x00, 0x00);
					break;
				case 1:
					fill = Color.FromArgb(0xFF, 0xfe, 0x8d, 0x89);
					stroke = Color.FromArgb(0xFF, 0xee, 0x8a, 0x88);
					break;
				case 2:
					fill = Color.FromArgb(0xFF, 0xB5, 0xB5, 0xB5);
					stroke = Color.FromArgb(0xFF, 0xA7, 0xA7, 0xA7);
					break;
				case 3:
					fill = stroke = Color.Black;
					break;
				default:
					return;
			}

			using (var brush = canvas.CreateSolidBrush(fill))
				canvas.FillEllipse(brush, new RectangleF(75, 75, 210, 210));

			using (var pen = canvas.CreatePen(stroke))
				canvas.DrawEllipse(pen, new RectangleF(75, 75, 210, 210));
		}

		/// <summary>
		/// Draws five circle variants for indices 0 to 4. Index 0 is solid red with a 60-unit white
		/// center dot, and indices 1 and 3 are a white disk with a half-disk in red or black. Index
		/// 2 is solid black and index 4 is an empty white circle.
		/// </summary>
		private static void DrawIconRatings(int index, IDrawingCanvas canvas)
		{
			PathEx path;
			switch (index)
			{
				case 0:
					using (var brush = canvas.CreateSolidBrush(Color.Red))
						canvas.FillEllipse(brush, new RectangleF(75, 75, 210, 210));

					using (var brush = canvas.CreateSolidBrush(Color.White))
						canvas.FillEllipse(brush, new RectangleF(150, 150, 60, 60));

					using (var pen = canvas.CreatePen(Color.FromArgb(0xFF, 0xD6, 0x00, 0x00)))
						canvas.DrawEllipse(pen, new RectangleF(75, 75, 210, 210));
					return;
				case 1:
					using (var brush = canvas.CreateSolidBrush(Color.White))
						canvas.FillEllipse(brush, new RectangleF(75, 75, 210, 210));

					path = new PathEx();
					// The arc starts at 0 degrees and sweeps -180 degrees over the 14-unit circle,
					// giving the half-disk that is filled.
					path.AddArc(5, 5, 14, 14, 0, -180);
					path.Transform(Matrix2Twips);
					using (var brush = canvas.CreateSolidBrush(Color.Red))
						canvas.DrawAndFillPath(null, brush, path);

					using (var pen = canvas.CreatePen(Color.FromArgb(0xFF, 0xD6, 0x00, 0x00)))
						canvas.DrawEllipse(pen, new RectangleF(75, 75, 210, 210));
					return;
				case 2:
					using (var brush = canvas.CreateSolidBrush(Color.Black))
						canvas.FillEllipse(brush, new RectangleF(75, 75, 210, 210));

					using (var pen = canvas.CreatePen(Color.Black))
						canvas.DrawEllipse(pen, new RectangleF(75, 75, 210, 210));
					return;
				case 3:
					using (var brush = canvas.CreateSolidBrush(Color.White))
						canvas.FillEllipse(brush, new RectangleF(75, 75, 210, 210));

					path = new PathEx();
					path.AddArc(5, 5, 14, 14, 0, -180);
					path.Transform(Matrix2Twips);
					using (var brush = canvas.CreateSolidBrush(Color.Black))
						canvas.DrawAndFillPath(null, brush, path);

					using (var pen = canvas.CreatePen(Color.Black))
						canvas.DrawEllipse(pen, new RectangleF(75, 75, 210, 210));
					return;
				case 4:
					using (var brush = canvas.CreateSolidBrush(Color.White))
						canvas.FillEllipse(brush, new RectangleF(75, 75, 210, 210));

					using (var pen = canvas.CreatePen(Color.Black))
						canvas.DrawEllipse(pen, new RectangleF(75, 75, 210, 210));
					return;
			}
		}

		/// <summary>
		/// Draws the index-th square slice of a loaded strip and reports whether it did, so
		/// RenderStandardIcon can fall back to the built-in shapes. The icon count is width divided
		/// by height, truncated: a 130×24 strip has 5 icons and its extra 10 pixels are never
		/// shown.
		/// </summary>
		private static bool RenderIconUsingFirstPartOfStandardImage(ImageEx icons, int index, IDrawingCanvas canvas)
		{
			if (icons == null)
				return false;

			SizeF size = icons.Size;
			int iconCount = (int)(size.Width / size.Height);
			if (index < 0 || index >= iconCount)
				return false;

			float iconWidth = size.Height;
			float iconHeight = size.Height;
			canvas.PushState();
			canvas.IntersectClip(new RectangleF(0f, 0f, iconWidth, iconHeight));
			// Clipping to one square and drawing the whole strip shifted left by index cells shows
			// just that slice; e.g. index 2 of a 24-high strip draws at x = -48.
			canvas.DrawImage(icons, -iconWidth * index, 0f, size.Width, size.Height, 100f);
			canvas.PopState();
			return true;
		}
	}
}
