/*
 * Paints indicator icons into a cell rectangle, using either a custom image strip loaded through a
 * ResourceLocator or one of the built-in vector sets drawn in code. DrawTiledImage reads the flag
 * array and picks the first active position. It then clips and transforms the canvas through
 * GetImageTransform and loops over the tiles, calling DrawIndicator for each one. DrawIndicator
 * first tries TryDrawImageStripItem and otherwise dispatches by set name to a Draw method. Every
 * built-in drawer paints into a 360-unit square, and the path-based ones lay out shapes on a
 * 24-unit grid that Matrix2Twips scales up. The only shared state is the static readonly tables,
 * and every canvas state change is pushed and popped within a call.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Numerics;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class IndicatorPainter
	{
		/// <summary>
		/// values[0] is the set or resource name, and values[1] to values[5] are flags for up to
		/// five indicator positions. The 1-based slot of the first flag that converts to true
		/// becomes the frame number. Example: {"Arrows", false, true, null, null, null} stops at
		/// slot 2, and DrawIndicator then draws arrow index 1, the up-right arrow.
		/// </summary>
		internal static void DrawTiledImage(RectangleF bounds, IDrawingCanvas canvas, object[] values, BackgroundRepeatOption? repeat, ResourceLocator resourceLocator, IServiceProvider serviceProvider = null)
		{
			if (values == null)
			{
				return;
			}
			// An array of any other length is ignored, so callers must pass all five flag slots
			// even when some are unused.
			if (values.Length != 6)
			{
				return;
			}
			string imageName = values[0] as string;
			if (string.IsNullOrEmpty(imageName))
			{
				return;
			}
			int index;
			// A false flag moves on to the next slot, but a null or a value that Convert.ToBoolean
			// rejects ends the scan, so any flags after it are never read.
			for (index = 1; index < 6; index++)
			{
				if (values[index] == null)
				{
					break;
				}
				bool isActive;
				try
				{
					isActive = Convert.ToBoolean(values[index]);
				}
				catch (InvalidCastException)
				{
					break;
				}
				catch (FormatException)
				{
					break;
				}
				if (isActive)
				{
					// Every built-in drawer paints into a 360 by 360 frame, and that size stays in
					// effect whenever no custom image is loaded.
					SizeF imageSize = new SizeF(360f, 360f);
					ImageEx image = null;
					// Built-in set names are never looked up as resources, so for those names
					// image stays null and DrawIndicator always falls back to drawing in code.
					if (resourceLocator != null && !standardImageStrips.Contains(imageName))
					{
						Stream stream = resourceLocator.GetResource(new ResourceInfo(imageName, ResourceType.Image), serviceProvider).Value;
						if (stream != null)
						{
							// The stream is declared as PNG, and the loaded strip's height then
							// becomes the frame side used for scaling and tiling.
							image = canvas.CreateImage(new ImageInfo(stream, "image/png"));
							imageSize = image.Size;
						}
					}
					// A using block on a null image disposes nothing; when a strip was loaded, it
					// is disposed once all tiles have been drawn.
					using (image)
					{
						try
						{
							// The state is pushed before the clip and transform change, so the
							// finally block restores the caller's canvas even if drawing throws.
							canvas.PushState();
							canvas.IntersectClip(bounds);
							// The combined transform is kept in a local as well as set on the
							// canvas, so each tile below is rebuilt from it instead of stacking
							// onto the previous tile's offset.
							Matrix3x2 transform = canvas.Transform = GetImageTransform(bounds, imageSize.Height, repeat) * canvas.Transform;
							// Without a repeat option exactly one tile is drawn. Columns are
							// counted with the frame height because frames are square.
							int rows = repeat.HasValue ? GraphicalUtils.GetNumberOfRows(repeat.Value, bounds.Height, imageSize.Height) : 1;
							int columns = repeat.HasValue ? GraphicalUtils.GetNumberOfColumns(repeat.Value, bounds.Width, imageSize.Height) : 1;
							for (int i = 0; i < rows; i++)
							{
								for (int j = 0; j < columns; j++)
								{
									float x = (float)j * imageSize.Height;
									float y = (float)i * imageSize.Height;
									// Each tile is offset by whole square frame sizes in icon space, then
									// mapped by the cell transform. For a 360 by 360 icon, tile
									// (row 1, column 2) starts at (720, 360).
									canvas.Transform = new Matrix3x2(1f, 0f, 0f, 1f, x, y) * transform;
									DrawIndicator(canvas, image, index, imageName);
								}
							}
							// Only the first active position is ever drawn, because this return
							// leaves the flag loop for good.
							return;
						}
						finally
						{
							canvas.PopState();
						}
					}
				}
			}
		}

		/// <summary>
		/// The 1-based position is turned into a 0-based index for every drawer. Built-in names are
		/// narrowed by length and then by one character before the full comparison. Lengths 9, 11
		/// and 12, and the name "Blank", draw nothing.
		/// </summary>
		private static void DrawIndicator(IDrawingCanvas canvas, ImageEx image, int index, string name)
		{
			// A loaded strip is used whenever it has a frame at this position; otherwise the
			// name-based sets below are tried.
			if (TryDrawImageStripItem(image, index - 1, canvas))
			{
				return;
			}
			if (name == null)
			{
				return;
			}
			switch (name.Length)
			{
			case 5:
				switch (name[0])
				{
				case 'S':
					if (name == "Signs")
					{
						DrawSigns(index - 1, canvas);
					}
					break;
				case 'F':
					if (name == "Flags")
					{
						DrawFlags(index - 1, canvas);
					}
					break;
				}
				break;
			case 10:
				switch (name[0])
				{
				case 'G':
					if (name == "GrayArrows")
					{
						DrawGrayArrows(index - 1, canvas);
					}
					break;
				case 'R':
					if (name == "RedToBlack")
					{
						DrawRedToBlack(index - 1, canvas);
					}
					break;
				}
				break;
			case 8:
				// The four eight-letter names differ in their last character, so name[7] is enough
				// to pick the candidate.
				switch (name[7])
				{
				case '1':
					if (name == "Symbols1")
					{
						DrawSymbols1(index - 1, canvas);
					}
					break;
				case '2':
					if (name == "Symbols2")
					{
						DrawSymbols2(index - 1, canvas);
					}
					break;
				case 'x':
					if (name == "Checkbox")
					{
						DrawCheckbox(index - 1, canvas);
					}
					break;
				case 's':
					if (name == "Quarters")
					{
						DrawQuarters(index - 1, canvas);
					}
					break;
				}
				break;
			case 6:
				if (name == "Arrows")
				{
					DrawArrows(index - 1, canvas);
				}
				break;
			case 7:
				if (name == "Ratings")
				{
					DrawRatings(index - 1, canvas);
				}
				break;
			case 13:
				if (name == "TrafficLights")
				{
					DrawTrafficLights(index - 1, canvas);
				}
				break;
			case 14:
				if (name == "3TrafficLights")
				{
					Draw3TrafficLights(index - 1, canvas);
				}
				break;
			case 12:
				break;
			case 11:
				break;
			case 9:
				break;
			}
		}

		/// <summary>
		/// When tiling, the icon keeps its natural size and only moves to the cell corner.
		/// Otherwise it is scaled so its side equals the shorter side of the cell, then centred.
		/// Example: bounds (0, 0, 720, 360) with a 360 frame give scale 1 and offset (180, 0).
		/// </summary>
		private static Matrix3x2 GetImageTransform(RectangleF bounds, float imageHeight, BackgroundRepeatOption? repeat)
		{
			if (repeat.HasValue && repeat.Value != BackgroundRepeatOption.NoRepeat)
			{
				return new Matrix3x2(1f, 0f, 0f, 1f, bounds.X, bounds.Y);
			}
			// imageHeight stands for both frame dimensions, since frames are treated as square.
			float scale = ((bounds.Width < bounds.Height) ? (bounds.Width / imageHeight) : (bounds.Height / imageHeight));
			float offsetX = bounds.X + bounds.Width / 2f - scale * imageHeight / 2f;
			float offsetY = bounds.Y + bounds.Height / 2f - scale * imageHeight / 2f;
			return new Matrix3x2(scale, 0f, 0f, scale, offsetX, offsetY);
		}

		/// <summary>
		/// Three SVG icons for the 3TrafficLights set, picked by 0-based index.
		/// </summary>
		private static readonly SvgImage[] Image3TrafficLights = new SvgImage[3]
		{
			SvgImage.FromString("<svg><defs><radialGradient id=\"a\" cx=\"8\" cy=\"8\" r=\"10\" gradientUnits=\"userSpaceOnUse\"><stop offset=\"0\" stop-color=\"#8bcb8a\"/><stop offset=\"1\" stop-color=\"#249009\"/></radialGradient><radialGradient id=\"b\" cx=\"5\" cy=\"5\" r=\"13\" gradientUnits=\"userSpaceOnUse\"><stop offset=\"0\" stop-color=\"#555353\"/><stop offset=\"1\" stop-color=\"#363434\"/></radialGradient></defs><circle cx=\"11\" cy=\"11\" r=\"9\" fill=\"#363434\"/> <circle cx=\"11\" cy=\"11\" r=\"9\" fill=\"url(#b)\"/> <circle cx=\"11\" cy=\"11\" r=\"6\" fill=\"url(#a)\"/> </svg>", 15f),
			SvgImage.FromString("<svg><defs><radialGradient id=\"a\" cx=\"8\" cy=\"8\" r=\"10\" gradientUnits=\"userSpaceOnUse\"><stop offset=\"0\" stop-color=\"#f8e553\"/><stop offset=\"1\" stop-color=\"#f3cd2a\"/></radialGradient><radialGradient id=\"b\" cx=\"5\" cy=\"5\" r=\"13\" gradientUnits=\"userSpaceOnUse\"><stop offset=\"0\" stop-color=\"#555353\"/><stop offset=\"1\" stop-color=\"#363434\"/></radialGradient></defs><circle cx=\"11\" cy=\"11\" r=\"9\" fill=\"#363434\"/> <circle cx=\"11\" cy=\"11\" r=\"9\" fill=\"url(#b)\"/> <circle cx=\"11\" cy=\"11\" r=\"6\" fill=\"url(#a)\"/> </svg>", 15f),
			SvgImage.FromString("<svg><defs><radialGradient id=\"a\" cx=\"8\" cy=\"8\" r=\"10\" gradientUnits=\"userSpaceOnUse\"><stop offset=\"0\" stop-color=\"#f57b78\"/><stop offset=\"1\" stop-color=\"#f02e2f\"/></radialGradient><radialGradient id=\"b\" cx=\"5\" cy=\"5\" r=\"13\" gradientUnits=\"userSpaceOnUse\"><stop offset=\"0\" stop-color=\"#555353\"/><stop offset=\"1\" stop-color=\"#363434\"/></radialGradient></defs><circle cx=\"11\" cy=\"11\" r=\"9\" fill=\"#363434\"/> <circle cx=\"11\" cy=\"11\" r=\"9\" fill=\"url(#b)\"/> <circle cx=\"11\" cy=\"11\" r=\"6\" fill=\"url(#a)\"/> </svg>", 15f)
		};

		/// <summary>
		/// Scales the 24-unit design grid by 15 into the 360-unit frame. Grid point (5, 5) becomes
		/// (75, 75) and a 14-unit span becomes 210, which matches the ellipse rectangle used by
		/// most drawers.
		/// </summary>
		private static readonly Matrix3x2 Matrix2Twips = new Matrix3x2(15f, 0f, 0f, 15f, 0f, 0f);

		private static void Draw3TrafficLights(int index, IDrawingCanvas canvas)
		{
			// An out-of-range index draws nothing instead of throwing.
			if (index < 0 || index >= Image3TrafficLights.Length)
			{
				return;
			}
			SvgImage image = Image3TrafficLights[index];
			SvgCanvasExtensions.DrawSvg(canvas, 0f, 0f, image);
		}

		/// <summary>
		/// Four fill and outline colour pairs for a disc spanning grid 5 to 19. Any other index
		/// returns before anything is created or drawn.
		/// </summary>
		private static void DrawTrafficLights(int index, IDrawingCanvas canvas)
		{
			Color fillColor = Color.Empty;
			Color lineColor = Color.Empty;
			switch (index)
			{
			default:
				return;
			case 0:
				fillColor = Color.FromArgb(255, 97, 189, 122);
				lineColor = Color.FromArgb(255, 39, 94, 29);
				break;
			case 1:
				fillColor = Color.FromArgb(255, 254, 221, 105);
				lineColor = Color.FromArgb(255, 216, 113, 3);
				break;
			case 2:
				fillColor = Color.FromArgb(255, 245, 130, 130);
				lineColor = Color.FromArgb(255, 144, 39, 27);
				break;
			case 3:
				fillColor = Color.FromArgb(255, 57, 57, 57);
				lineColor = Color.Black;
				break;
			}
			using (BrushEx brush = canvas.CreateSolidBrush(fillColor))
			{
				// The fill is drawn before the outline so the outline stays on top.
				canvas.FillEllipse(brush, new RectangleF(75f, 75f, 210f, 210f));
			}
			using (PenEx pen = canvas.CreatePen(lineColor))
			{
				canvas.DrawEllipse(pen, new RectangleF(75f, 75f, 210f, 210f));
			}
		}

		/// <summary>
		/// Three outlined glyphs with no background disc. Each case builds its shape on the grid,
		/// and a shared transform and draw step follows.
		/// </summary>
		private static void DrawSymbols2(int index, IDrawingCanvas canvas)
		{
			Color fillColor = Color.Empty;
			Color lineColor = Color.Empty;
			PathEx path = new PathEx();
			switch (index)
			{
			default:
				return;
			case 0:
				fillColor = Color.FromArgb(255, 114, 196, 136);
				lineColor = Color.FromArgb(255, 38, 93, 28);
				path.AddLines(new Vector2(6f, 13f), new Vector2(11f, 18f), new Vector2(18f, 8f));
				// Widen turns the two-segment stroke into an area 2 grid units wide, which is then
				// filled and outlined like any closed shape.
				path.Widen(2f);
				break;
			case 1:
				fillColor = Color.FromArgb(255, 248, 210, 126);
				lineColor = Color.FromArgb(255, 212, 113, 5);
				path.AddLine(new Vector2(12f, 5f), new Vector2(12f, 14f));
				// CloseFigure ends the bar's figure, so the short second segment is added as a
				// separate figure before widening.
				path.CloseFigure();
				path.AddLine(new Vector2(12f, 18f), new Vector2(12f, 18f));
				path.Widen(2f);
				break;
			case 2:
				fillColor = Color.FromArgb(255, 255, 142, 132);
				lineColor = Color.FromArgb(255, 142, 41, 29);
				// The twelve corners of a cross outline, filled as they are without widening.
				path.AddLines(new Vector2(12f, 10f), new Vector2(7f, 5f), new Vector2(5f, 7f), new Vector2(10f, 12f), new Vector2(5f, 17f), new Vector2(7f, 19f), new Vector2(12f, 14f), new Vector2(17f, 19f), new Vector2(19f, 17f), new Vector2(14f, 12f), new Vector2(19f, 7f), new Vector2(17f, 5f));
				path.CloseFigure();
				break;
			}
			// The scale is applied once after the switch, so all three shapes share the same
			// grid-to-frame mapping.
			path.Transform(Matrix2Twips);
			using (PenEx pen = canvas.CreatePen(lineColor))
			{
				using (BrushEx brush = canvas.CreateSolidBrush(fillColor))
				{
					canvas.DrawAndFillPath(pen, brush, path);
				}
			}
		}

		/// <summary>
		/// Draws a coloured disc, then a white glyph chosen by a second switch. That switch runs
		/// after the disc so the glyph lands on top. A pen width of 30 equals 2 grid units.
		/// </summary>
		private static void DrawSymbols1(int index, IDrawingCanvas canvas)
		{
			Color fillColor = Color.Empty;
			Color lineColor = Color.Empty;
			switch (index)
			{
			default:
				return;
			case 0:
				fillColor = Color.FromArgb(255, 114, 196, 136);
				lineColor = Color.FromArgb(255, 38, 93, 28);
				break;
			case 1:
				fillColor = Color.FromArgb(255, 248, 210, 126);
				lineColor = Color.FromArgb(255, 212, 113, 5);
				break;
			case 2:
				fillColor = Color.FromArgb(255, 255, 142, 132);
				lineColor = Color.FromArgb(255, 142, 41, 29);
				break;
			}
			using (BrushEx brush = canvas.CreateSolidBrush(fillColor))
			{
				canvas.FillEllipse(brush, new RectangleF(75f, 75f, 210f, 210f));
			}
			using (PenEx pen = canvas.CreatePen(lineColor))
			{
				canvas.DrawEllipse(pen, new RectangleF(75f, 75f, 210f, 210f));
			}
			switch (index)
			{
			default:
				return;
			case 0:
			{
				using PenEx checkPen = canvas.CreatePen(Color.White, 30f);
				canvas.DrawLines(checkPen, new PointF(135f, 180f), new PointF(165f, 210f), new PointF(225f, 150f));
				break;
			}
			case 1:
			{
				using PenEx markPen = canvas.CreatePen(Color.White, 30f);
				// Rounded caps make both ends of the bar above the dot half circles instead of
				// square cuts.
				markPen.StartCap = (markPen.EndCap = LineCap.Round);
				canvas.DrawLine(markPen, new PointF(180f, 120f), new PointF(180f, 195f));
				using BrushEx dotBrush = canvas.CreateSolidBrush(Color.White);
				canvas.FillEllipse(dotBrush, new RectangleF(165f, 225f, 30f, 30f));
				break;
			}
			case 2:
			{
				using PenEx crossPen = canvas.CreatePen(Color.White, 30f);
				canvas.DrawLine(crossPen, new PointF(135f, 135f), new PointF(225f, 225f));
				canvas.DrawLine(crossPen, new PointF(135f, 225f), new PointF(225f, 135f));
				break;
			}
			}
		}

		/// <summary>
		/// Index 0 draws a disc, 1 a triangle and 2 a diamond, each with its own fill and outline.
		/// Other values draw nothing.
		/// </summary>
		private static void DrawSigns(int index, IDrawingCanvas canvas)
		{
			switch (index)
			{
			default:
				return;
			case 0:
				using (BrushEx brush = canvas.CreateSolidBrush(Color.FromArgb(255, 97, 189, 122)))
				{
					canvas.FillEllipse(brush, new RectangleF(75f, 75f, 210f, 210f));
				}
				using (PenEx pen = canvas.CreatePen(Color.FromArgb(255, 39, 94, 29)))
				{
					canvas.DrawEllipse(pen, new RectangleF(75f, 75f, 210f, 210f));
				}
				break;
			case 1:
			{
				PathEx trianglePath = new PathEx();
				trianglePath.AddLines(new Vector2(12f, 5f), new Vector2(5f, 19f), new Vector2(19f, 19f));
				// The triangle and diamond corners are on the 24-unit grid, so they are scaled
				// into the frame before filling.
				trianglePath.Transform(Matrix2Twips);
				trianglePath.CloseFigure();
				using (BrushEx brush = canvas.CreateSolidBrush(Color.FromArgb(255, 254, 221, 105)))
				{
					using PenEx pen = canvas.CreatePen(Color.FromArgb(255, 216, 113, 3));
					canvas.DrawAndFillPath(pen, brush, trianglePath);
				}
				break;
			}
			case 2:
			{
				PathEx diamondPath = new PathEx();
				diamondPath.AddLines(new Vector2(12f, 5f), new Vector2(5f, 12f), new Vector2(12f, 19f), new Vector2(19f, 12f));
				diamondPath.Transform(Matrix2Twips);
				diamondPath.CloseFigure();
				using (BrushEx brush = canvas.CreateSolidBrush(Color.FromArgb(255, 245, 130, 130)))
				{
					using PenEx pen = canvas.CreatePen(Color.FromArgb(255, 144, 39, 27));
					canvas.DrawAndFillPath(pen, brush, diamondPath);
				}
				break;
			}
			}
		}

		/// <summary>
		/// Four discs, going from red through pink and grey to black. Index 3 uses black for both
		/// fill and outline.
		/// </summary>
		private static void DrawRedToBlack(int index, IDrawingCanvas canvas)
		{
			Color fillColor = Color.Empty;
			Color lineColor = Color.Empty;
			switch (index)
			{
			default:
				return;
			case 0:
				fillColor = Color.Red;
				lineColor = Color.FromArgb(255, 214, 0, 0);
				break;
			case 1:
				fillColor = Color.FromArgb(255, 254, 141, 137);
				lineColor = Color.FromArgb(255, 238, 138, 136);
				break;
			case 2:
				fillColor = Color.FromArgb(255, 181, 181, 181);
				lineColor = Color.FromArgb(255, 167, 167, 167);
				break;
			case 3:
				fillColor = (lineColor = Color.Black);
				break;
			}
			using (BrushEx brush = canvas.CreateSolidBrush(fillColor))
			{
				canvas.FillEllipse(brush, new RectangleF(75f, 75f, 210f, 210f));
			}
			using (PenEx pen = canvas.CreatePen(lineColor))
			{
				canvas.DrawEllipse(pen, new RectangleF(75f, 75f, 210f, 210f));
			}
		}

		/// <summary>
		/// Five levels drawn on one disc. Each case paints its fill and sets lineColor, and that
		/// colour is used for the shared outline drawn last.
		/// </summary>
		private static void DrawRatings(int index, IDrawingCanvas canvas)
		{
			Color lineColor = Color.Empty;
			PathEx path = new PathEx();
			switch (index)
			{
			default:
				return;
			case 0:
			{
				using (BrushEx fillBrush = canvas.CreateSolidBrush(Color.Red))
				{
					canvas.FillEllipse(fillBrush, new RectangleF(75f, 75f, 210f, 210f));
				}
				using BrushEx centerBrush = canvas.CreateSolidBrush(Color.White);
				canvas.FillEllipse(centerBrush, new RectangleF(150f, 150f, 60f, 60f));
				lineColor = Color.FromArgb(255, 214, 0, 0);
				break;
			}
			case 1:
			{
				using (BrushEx fillBrush = canvas.CreateSolidBrush(Color.White))
				{
					canvas.FillEllipse(fillBrush, new RectangleF(75f, 75f, 210f, 210f));
				}
				// An arc from 0 degrees with a sweep of -180 over the disc's grid square is filled
				// with no pen, so the half disc lies on the white fill without an edge of its own.
				path.AddArc(5f, 5f, 14f, 14f, 0f, -180f);
				path.Transform(Matrix2Twips);
				using (BrushEx arcBrush = canvas.CreateSolidBrush(Color.Red))
				{
					canvas.DrawAndFillPath(null, arcBrush, path);
				}
				lineColor = Color.FromArgb(255, 214, 0, 0);
				break;
			}
			case 2:
			{
				using (BrushEx fillBrush = canvas.CreateSolidBrush(Color.Black))
				{
					canvas.FillEllipse(fillBrush, new RectangleF(75f, 75f, 210f, 210f));
				}
				lineColor = Color.Black;
				break;
			}
			case 3:
			{
				using (BrushEx fillBrush = canvas.CreateSolidBrush(Color.White))
				{
					canvas.FillEllipse(fillBrush, new RectangleF(75f, 75f, 210f, 210f));
				}
				path.AddArc(5f, 5f, 14f, 14f, 0f, -180f);
				path.Transform(Matrix2Twips);
				using (BrushEx arcBrush = canvas.CreateSolidBrush(Color.Black))
				{
					canvas.DrawAndFillPath(null, arcBrush, path);
				}
				lineColor = Color.Black;
				break;
			}
			case 4:
				using (BrushEx fillBrush = canvas.CreateSolidBrush(Color.White))
				{
					canvas.FillEllipse(fillBrush, new RectangleF(75f, 75f, 210f, 210f));
				}
				lineColor = Color.Black;
				break;
			}
			using (PenEx pen = canvas.CreatePen(lineColor))
			{
				canvas.DrawEllipse(pen, new RectangleF(75f, 75f, 210f, 210f));
			}
		}

		/// <summary>
		/// Pie levels all start at -90 degrees: 0 is a full disc, 1 three quarters, 2 a half and 3
		/// a quarter. Any other index adds nothing to the path, yet the white disc and black
		/// outline are still drawn.
		/// </summary>
		private static void DrawQuarters(int index, IDrawingCanvas canvas)
		{
			PathEx path = new PathEx();
			switch (index)
			{
			case 0:
				path.AddEllipse(5f, 5f, 14f, 14f);
				break;
			case 1:
				// The line back to the centre (12, 12) makes closing the figure form a wedge. The
				// half case needs no such line because its chord already passes through the
				// centre.
				path.AddArc(5f, 5f, 14f, 14f, -90f, 270f);
				path.AddLineTo(new Vector2(12f, 12f));
				break;
			case 2:
				path.AddArc(5f, 5f, 14f, 14f, -90f, 180f);
				break;
			case 3:
				path.AddArc(5f, 5f, 14f, 14f, -90f, 90f);
				path.AddLineTo(new Vector2(12f, 12f));
				break;
			}
			path.Transform(Matrix2Twips);
			path.CloseFigure();
			using (BrushEx brush = canvas.CreateSolidBrush(Color.White))
			{
				canvas.FillEllipse(brush, new RectangleF(75f, 75f, 210f, 210f));
			}
			using (BrushEx pieBrush = canvas.CreateSolidBrush(Color.Black))
			{
				canvas.DrawAndFillPath(null, pieBrush, path);
			}
			using PenEx pen = canvas.CreatePen(Color.Black);
			canvas.DrawEllipse(pen, new RectangleF(75f, 75f, 210f, 210f));
		}

		/// <summary>
		/// Draws a flag in one of three colour pairs, then a black pole. Any index other than 0 to
		/// 2 returns before anything is drawn.
		/// </summary>
		private static void DrawFlags(int index, IDrawingCanvas canvas)
		{
			Color fillColor;
			Color lineColor;
			switch (index)
			{
			default:
				return;
			case 0:
				fillColor = Color.FromArgb(255, 153, 211, 124);
				lineColor = Color.FromArgb(255, 88, 140, 75);
				break;
			case 1:
				fillColor = Color.FromArgb(255, 247, 218, 121);
				lineColor = Color.FromArgb(255, 176, 160, 117);
				break;
			case 2:
				fillColor = Color.FromArgb(255, 245, 121, 124);
				lineColor = Color.FromArgb(255, 212, 65, 31);
				break;
			}
			PathEx path = new PathEx();
			// Ten points make up a start point followed by three cubic segments of three points
			// each.
			path.AddBeziers(new Vector2(6f, 6f), new Vector2(11f, 2f), new Vector2(12f, 12f), new Vector2(18f, 10f), new Vector2(17f, 12f), new Vector2(15f, 13f), new Vector2(13f, 13f), new Vector2(12f, 13f), new Vector2(11f, 12f), new Vector2(8f, 11f));
			path.Transform(Matrix2Twips);
			path.CloseFigure();
			using (BrushEx brush = canvas.CreateSolidBrush(fillColor))
			{
				using (PenEx flagPen = canvas.CreatePen(lineColor))
				{
					canvas.DrawAndFillPath(flagPen, brush, path);
				}
			}
			using PenEx pen = canvas.CreatePen(Color.Black);
			// The pole is drawn after the flag so it lies on top. In grid units it runs from (5,
			// 5) to (11, 20).
			canvas.DrawLine(pen, new PointF(75f, 75f), new PointF(165f, 300f));
		}

		/// <summary>
		/// Index 0 draws a box with a green tick and 1 an empty box. The square spans grid 6 to 18.
		/// </summary>
		private static void DrawCheckbox(int index, IDrawingCanvas canvas)
		{
			if (index < 0 || index > 1)
			{
				return;
			}
			using (BrushEx brush = canvas.CreateSolidBrush(Color.White))
			{
				canvas.FillRectangle(brush, new RectangleF(90f, 90f, 180f, 180f));
			}
			using (PenEx pen = canvas.CreatePen(Color.FromArgb(255, 26, 79, 127)))
			{
				canvas.DrawRectangle(pen, new RectangleF(90f, 90f, 180f, 180f));
			}
			if (index == 0)
			{
				using PenEx checkPen = canvas.CreatePen(Color.FromArgb(255, 31, 160, 31), 30f);
				canvas.DrawLines(checkPen, new PointF(135f, 180f), new PointF(165f, 210f), new PointF(225f, 150f));
			}
		}

		/// <summary>
		/// Index 0 is green, 1 to 3 share one yellow pair and 4 is red. The shape comes from
		/// CreateArrowPath.
		/// </summary>
		private static void DrawArrows(int index, IDrawingCanvas canvas)
		{
			Color fillColor = Color.Empty;
			Color lineColor = Color.Empty;
			switch (index)
			{
			default:
				return;
			case 0:
				fillColor = Color.FromArgb(255, 103, 185, 121);
				lineColor = Color.FromArgb(255, 50, 102, 38);
				break;
			case 1:
			case 2:
			case 3:
				fillColor = Color.FromArgb(255, 240, 213, 108);
				lineColor = Color.FromArgb(255, 207, 119, 17);
				break;
			case 4:
				fillColor = Color.FromArgb(255, 231, 121, 116);
				lineColor = Color.FromArgb(255, 144, 54, 38);
				break;
			}
			using BrushEx brush = canvas.CreateSolidBrush(fillColor);
			using PenEx pen = canvas.CreatePen(lineColor);
			canvas.DrawAndFillPath(pen, brush, CreateArrowPath(index));
		}

		/// <summary>
		/// Uses the same five arrow shapes as DrawArrows, all in one grey pair.
		/// </summary>
		private static void DrawGrayArrows(int index, IDrawingCanvas canvas)
		{
			if (index < 0 || index > 4)
			{
				return;
			}
			using BrushEx brush = canvas.CreateSolidBrush(Color.FromArgb(255, 160, 160, 160));
			using PenEx pen = canvas.CreatePen(Color.FromArgb(255, 64, 64, 64));
			canvas.DrawAndFillPath(pen, brush, CreateArrowPath(index));
		}

		/// <summary>
		/// Seven-point arrow outlines that point, by index, up, up-right, right, down-right and
		/// down. The returned path is already closed and scaled into the frame, and any other index
		/// gives an empty path.
		/// </summary>
		private static PathEx CreateArrowPath(int index)
		{
			PathEx path = new PathEx();
			switch (index)
			{
			case 0:
				path.AddLines(new Vector2(9f, 19f), new Vector2(15f, 19f), new Vector2(15f, 11f), new Vector2(19f, 11f), new Vector2(12f, 5f), new Vector2(5f, 11f), new Vector2(9f, 11f));
				break;
			case 1:
				path.AddLines(new Vector2(8f, 5f), new Vector2(19f, 5f), new Vector2(19f, 16f), new Vector2(16f, 12f), new Vector2(9f, 19f), new Vector2(5f, 15f), new Vector2(12f, 8f));
				break;
			case 2:
				path.AddLines(new Vector2(5f, 9f), new Vector2(5f, 15f), new Vector2(12f, 15f), new Vector2(12f, 19f), new Vector2(19f, 12f), new Vector2(12f, 5f), new Vector2(12f, 9f));
				break;
			case 3:
				path.AddLines(new Vector2(8f, 19f), new Vector2(19f, 19f), new Vector2(19f, 8f), new Vector2(16f, 13f), new Vector2(9f, 5f), new Vector2(5f, 9f), new Vector2(12f, 16f));
				break;
			case 4:
				path.AddLines(new Vector2(9f, 5f), new Vector2(15f, 5f), new Vector2(15f, 13f), new Vector2(19f, 13f), new Vector2(12f, 19f), new Vector2(5f, 13f), new Vector2(9f, 13f));
				break;
			}
			path.Transform(Matrix2Twips);
			path.CloseFigure();
			return path;
		}

		/// <summary>
		/// Names that skip resource lookup and are drawn in code. "Blank" has no drawer, so it
		/// shows nothing.
		/// </summary>
		private static string[] standardImageStrips = new string[13]
		{
			"Blank",
			"Arrows",
			"GrayArrows",
			"Checkbox",
			"Flags",
			"Quarters",
			"Ratings",
			"RedToBlack",
			"Signs",
			"Symbols1",
			"Symbols2",
			"TrafficLights",
			"3TrafficLights"
		};

		/// <summary>
		/// Reads the image as a horizontal strip of square frames whose side is the image height,
		/// so count is width divided by height, truncated. Example: an 1800 by 360 strip has 5
		/// frames. Index 2 clips to the 0 to 360 square and draws the strip shifted left by 720, so
		/// the frame spanning 720 to 1080 shows through.
		/// </summary>
		private static bool TryDrawImageStripItem(ImageEx image, int index, IDrawingCanvas canvas)
		{
			if (image != null)
			{
				SizeF size = image.Size;
				int count = (int)(size.Width / size.Height);
				if (index < 0 || index >= count)
				{
					return false;
				}
				float width = size.Height;
				float height = size.Height;
				// Pushing and popping around the clip keeps it from carrying over to the next
				// tile.
				canvas.PushState();
				canvas.IntersectClip(new RectangleF(0f, 0f, width, height));
				canvas.DrawImage(image, -width * (float)index, 0f, size.Width, size.Height, 100f);
				canvas.PopState();
				return true;
			}
			return false;
		}
	}
}
