/*
 * Wraps report images for drawing on the designer surface, hiding whether the source was SVG, a
 * bitmap or a metafile behind one abstract type. Sizes and target rectangles are in twips (1440
 * per inch). FromStream resolves the MIME type and picks a subclass; when a known non-SVG type
 * cannot be decoded it returns the shared Empty instance. SVG input is measured and rasterized
 * once into an in-memory PNG, which later draws decode through a drawing canvas. SVG and metafile
 * draws that carry ImageAttributes go through DrawWithOpacity's offscreen bitmap, and
 * FillBackground tiles any subclass through Draw.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Utility;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Svg;
using GrapeCity.ActiveReports.Design.Win.Internal;
using DrawingGdiGraphicsCanvasFactory = GrapeCity.ActiveReports.Drawing.Gdi.GraphicsCanvasFactory;
using Rectangle = System.Drawing.Rectangle;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// Base for every designer image; the constructor is protected, so instances come from
	/// FromStream, FromFile or Empty.
	/// </summary>
	internal abstract class DesignImage : IDisposable
	{
		/// <summary>
		/// Null-object image with zero size that draws nothing; Copy and Dispose do nothing
		/// harmful, so the single shared instance can be handed to any number of owners.
		/// </summary>
		private class EmptyImage : DesignImage
		{
			public static readonly EmptyImage Instance = new EmptyImage();

			public override SizeF Size => SizeF.Empty;

			private EmptyImage()
			{
			}

			public override void Dispose()
			{
			}

			public override void Draw(Graphics g, ITextMetricsProvider textMetricsProvider, RectangleF rect, RectangleF sourceRect = default, ImageAttributes attributes = null)
			{
			}

			public override void DrawUnscaled(Graphics g, ITextMetricsProvider textMetricsProvider, int x, int y)
			{
			}

			public override DesignImage Copy() => Instance;
		}

		internal class SvgDesignImage : DesignImage
		{
			private const string LicenseKey = "YOUR-LICENSE-KEY";

			/// <summary>
			/// PNG bytes produced by the public constructor, or the stream handed over by Copy;
			/// DrawInternal rewinds it after every read so it can be decoded again.
			/// </summary>
			private readonly Stream _stream;
			private readonly IFontsFactory _fontsFactory;
			/// <summary>
			/// Natural size in twips, taken from the SVG measurement at 1440 units per inch.
			/// </summary>
			private readonly SizeF _size;

			/// <summary>
			/// Registers the default preferred size for SVG components with the culture service; if
			/// that service is not registered, nothing is registered.
			/// </summary>
			static SvgDesignImage()
			{
				var designerCultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
				designerCultureService?.AddPreferableComponentSize(
					typeof(SvgDesignImage),
					new DesignSize(designerCultureService.SvgImageDefaultWidth, designerCultureService.SvgImageDefaultHeight));
			}

			private SvgDesignImage(Stream stream, IFontsFactory fontsFactory, SizeF size)
			{
				_stream = stream;
				_fontsFactory = fontsFactory;
				_size = size;
			}

			[SuppressMessage("Critical Code Smell", "S3966:Objects should not be disposed more than once", Justification = "https://tracker.example/task")]
			public SvgDesignImage(Stream stream, IFontsFactory fontsFactory)
			{
				using (var document = GcSvgDocument.FromStream(stream.MakeUndisposable()))
				{
					// Rewinds the caller's stream after the document has loaded, so it can be read
					// again from the start.
					stream.Position = 0;

					// Only a fonts factory that exposes global fonts with at least one entry
					// switches the document to those fonts with restricted lookup; otherwise
					// default font resolution is used.
					var fonts = (fontsFactory as IGlobalFontsProvider)?.GetFonts();
					if (fonts != null && fonts.Count > 0)
					{
						document.FontCollection = fonts;
						document.FontFallbackScope = Documents.Text.FontFallbackScope.SVG;
						document.RestrictedFontLookup = true;
					}

					// Measuring at 1440 per inch yields the size directly in twips, matching the
					// Size contract.
					_size = document.Measure(PointF.Empty, 1440f).Size;

					// we need bigger bitmap to have sharper image in case if it is zoomed in.
					const int ZoomFactor = 2;
					// Twips to 96-dpi pixels, doubled: a 1440 x 720 twip image (1 in x 0.5 in)
					// becomes a 192 x 96 pixel bitmap.
					var bitmap = new GcBitmap(
						(int)(_size.Width * 96f * ZoomFactor / 1440f),
						(int)(_size.Height * 96f * ZoomFactor / 1440f),
						true,
						96,
						96);

					try
					{
						bitmap.ApplyLicenseKey(LicenseKey);

						using (var g = bitmap.CreateGraphics(Color.Transparent))
						{
							// The SVG is stretched over the whole bitmap, PNG-encoded, and the PNG
							// stream replaces the input, so later draws never parse the SVG again.
							g.DrawSvg(document, new RectangleF(0, 0, bitmap.Width, bitmap.Height));
							var memoryStream = new MemoryStream();
							bitmap.SaveAsPng(memoryStream);
							memoryStream.Position = 0;
							_stream = memoryStream.MakeUndisposable();
						}
					}
					finally
					{
						bitmap?.Dispose();
					}
				}
			}

			public override SizeF Size => _size;

			public override void Draw(Graphics g, ITextMetricsProvider textMetricsProvider, RectangleF rect, RectangleF sourceRect = default, ImageAttributes attributes = null) =>
				DrawWithOpacity(g, textMetricsProvider, rect, sourceRect, attributes, DrawInternal);

			/// <summary>
			/// Passes Size as the target rectangle, so the image is drawn at its natural size with
			/// no scaling.
			/// </summary>
			public override void DrawUnscaled(Graphics g, ITextMetricsProvider textMetricsProvider, int x, int y) =>
				Draw(g, textMetricsProvider, new RectangleF(x, y, Size.Width, Size.Height));

			private void DrawInternal(Graphics g, ITextMetricsProvider textMetricsProvider, RectangleF rect, RectangleF sourceRect)
			{
				// Saves the Graphics state so the clip added below is removed again at the end.
				var state = g.Save();
				var configManager = GlobalServices.Instance.EnsureConfigurationManager();

				// The canvas wraps g with the configured line breaking and uses the shared fonts
				// provider when no fonts factory was supplied.
				IDrawingCanvas canvas = DrawingGdiGraphicsCanvasFactory.Create(
					g.TwipsUnit(),
					_fontsFactory ?? FontsFactoryProvider.Instance,
					new DrawingGdiGraphicsCanvasFactory.CanvasSettings
					{
						LineBreaking = configManager.GetLineBreaking()
					});

				// An empty source rectangle means the whole image.
				if (sourceRect.IsEmpty)
				{
					sourceRect = new RectangleF(PointF.Empty, _size);
				}

				if (!sourceRect.IsEmpty)
				{
					// adjust canvas transform to draw only sourceRect from the image
					canvas.Transform = canvas.Transform
						.Translate(-sourceRect.Left, -sourceRect.Top)
						.Translate(rect.Left, rect.Top)
						.Scale(rect.Width / sourceRect.Width, rect.Height / sourceRect.Height);
					// The image below is always drawn at its full _size, so the transform alone
					// decides which part of it falls into the target.
					rect = new RectangleF(0, 0, sourceRect.Width, sourceRect.Height);
				}

				g.IntersectClip(rect);
				using (var image = canvas.CreateImage(new ImageInfo(_stream, "image/png")))
				{
					canvas.DrawImage(image, rect.X, rect.Y, _size.Width, _size.Height);
				}

				// Rewinds so the next draw, or a copy sharing this stream, starts reading from the
				// first byte.
				_stream.Position = 0;

				g.Restore(state);
			}

			public override void Dispose()
			{
			}

			/// <summary>
			/// The copy shares this stream rather than re-rendering, so copies also share its read
			/// position.
			/// </summary>
			public override DesignImage Copy() => new SvgDesignImage(_stream, _fontsFactory, _size);
		}

		internal abstract class DesignRasterImage : DesignImage
		{
			/// <summary>
			/// Owned by this wrapper; the bitmap and metafile subclasses dispose it in Dispose.
			/// </summary>
			internal readonly Image Image;

			protected DesignRasterImage(Image image)
			{
				Image = image;
			}

			/// <summary>
			/// Here x and y are device pixels and the image keeps its own pixel size, whereas Draw
			/// takes twips.
			/// </summary>
			public override void DrawUnscaled(Graphics g, ITextMetricsProvider textMetricsProvider, int x, int y)
			{
				g.DrawImageUnscaled(Image, x, y);
			}
		}

		private class DesignBitmapImage : DesignRasterImage
		{
			public DesignBitmapImage(Image image)
				: base(image)
			{
			}

			public override SizeF Size
			{
				get
				{
					// Pixels divided by dpi times 1440 gives twips: 200 px at 96 dpi gives 3000
					// twips.
					var width = Image.Width * 1440 / Image.HorizontalResolution;
					var height = Image.Height * 1440 / Image.VerticalResolution;

					return new SizeF(width, height);
				}
			}

			public override void Draw(Graphics g, ITextMetricsProvider textMetricsProvider, RectangleF rect, RectangleF sourceRect = default, ImageAttributes attributes = null)
			{
				// The target goes from twips to device pixels; the source goes from twips to image
				// pixels at the image's own resolution.
				var r = rect.Scale(g.DpiX / 1440, g.DpiY / 1440);
				var sr = sourceRect.Scale(Image.HorizontalResolution / 1440, Image.VerticalResolution / 1440);

				// Targets of one pixel or less in either direction are skipped.
				if (r.Width <= 1 || r.Height <= 1)
					return;

				if (sourceRect.IsEmpty)
				{
					sr = new RectangleF(0, 0, Image.Size.Width, Image.Size.Height);
				}

				g.DrawImage(Image, r.ToRectangle(), sr.Left, sr.Top, sr.Width, sr.Height, GraphicsUnit.Pixel, attributes);
			}

			public override void Dispose()
			{
				Image.Dispose();
			}

			/// <summary>
			/// Cloning gives the copy its own Image, so disposing one instance does not affect the
			/// other.
			/// </summary>
			public override DesignImage Copy() => new DesignBitmapImage(Image.Clone() as Bitmap);
		}

		private class DesignMetafileImage : DesignRasterImage
		{
			public DesignMetafileImage(Metafile image)
				: base(image)
			{
			}

			public override SizeF Size
			{
				get
				{
					var width = Image.Width * 1440 / Image.HorizontalResolution;
					var height = Image.Height * 1440 / Image.VerticalResolution;

					return new SizeF(width, height);
				}
			}

			public override void Draw(Graphics g, ITextMetricsProvider textMetricsProvider, RectangleF rect, RectangleF sourceRect = default, ImageAttributes attributes = null) =>
				DrawWithOpacity(g, textMetricsProvider, rect, sourceRect, attributes, DrawInternal);

			private void DrawInternal(Graphics g, ITextMetricsProvider textMetricsProvider, RectangleF rect, RectangleF sourceRect)
			{
				// Both rectangles go to device pixels first; the source is then rescaled to the
				// metafile's resolution, so 100 px at 96 dpi becomes 312.5 units for a 300 dpi
				// metafile.
				var r = rect.FromTwipsToPx(g.DpiX, g.DpiY);
				var sr = sourceRect.FromTwipsToPx(g.DpiX, g.DpiY);

				if (r.Width <= 1 || r.Height <= 1)
					return;

				sr = sr.Scale(Image.HorizontalResolution / g.DpiX, Image.VerticalResolution / g.DpiY);

				if (sr.IsEmpty)
				{
					sr = new RectangleF(0, 0, Image.Size.Width, Image.Size.Height);
				}

				//fix for zoom 100% of large-size metafiles
				if (Math.Abs(sr.Width - Image.Width) <= 1 && Math.Abs(sr.Height - Image.Height) <= 1)
					g.DrawImage(Image, r.ToRectangle());
				else
					g.DrawImage(Image, r.ToRectangle(), sr.Left, sr.Top, sr.Width, sr.Height, GraphicsUnit.Pixel);
			}

			public override void Dispose()
			{
				Image.Dispose();
			}

			public override DesignImage Copy() => new DesignMetafileImage(Image.Clone() as Metafile);
		}

		/// <summary>
		/// Resolves the MIME type from the content and the hint. An unknown type buffers the bytes
		/// so that, when GDI+ cannot decode them, the same bytes are retried as SVG.
		/// </summary>
		public static DesignImage FromStream(Stream stream, string mimeType, IFontsFactory fontsFactory)
		{
			mimeType = ImageStreamHelper.GetMimeType(stream, mimeType);
			DesignImage designImage;
			switch (mimeType)
			{
				case "image/svg+xml":
					designImage = new SvgDesignImage(stream, fontsFactory);
					break;
				case null:
				case "":
				{
					// Both decoding attempts must start from the first byte, so the content is
					// copied into an array once.
					var memoryStream = new MemoryStream();
					stream.CopyTo(memoryStream);
					var streamContent = memoryStream.ToArray();
					memoryStream.Dispose();
					try
					{
						var image = System.Drawing.Image.FromStream(new MemoryStream(streamContent)).FixRotation();

						// Metafiles get the metafile wrapper; every other decoded image is treated
						// as a bitmap.
						designImage = image is Metafile metafile
							? new DesignMetafileImage(metafile)
							: new DesignBitmapImage(image);
					}
					catch
					{
						// Exceptions from this SVG retry are not caught here and reach the caller.
						designImage = new SvgDesignImage(new MemoryStream(streamContent), fontsFactory);
					}

					break;
				}
				default:
					try
					{
						var image = System.Drawing.Image.FromStream(stream).FixRotation();

						designImage = image is Metafile metafile
							? new DesignMetafileImage(metafile)
							: new DesignBitmapImage(image);
					}
					catch
					{
						return Empty;
					}

					break;
			}

			// Only images built here get a MimeType; Empty and copies keep the empty default.
			designImage.MimeType = mimeType;
			return designImage;
		}

		public static DesignImage FromFile(string path, string mimeType, IFontsFactory fontsFactory)
		{
			// A missing file throws FileNotFoundException with the absolute path as its message;
			// the file stream is closed once FromStream returns.
			if (File.Exists(path) == false)
			{
				path = Path.GetFullPath(path);
				throw new FileNotFoundException(path);
			}

			using (var fileStream = File.OpenRead(path))
				return FromStream(fileStream, mimeType, fontsFactory);
		}

		public static DesignImage Empty => EmptyImage.Instance;

		public string MimeType { get; private set; } = string.Empty;

		protected DesignImage()
		{
		}

		/// <summary>
		/// Converts the pixel rectangle to twips and tiles Size-sized cells from its top-left
		/// corner. A zero-size image uses the whole area as one cell. Repeat tiles both ways,
		/// RepeatX or RepeatY one axis, and other modes draw a single cell; cells overrunning the
		/// right or bottom edge are cropped.
		/// </summary>
		public void FillBackground(Graphics g, ITextMetricsProvider textMetricsProvider, BackgroundRepeat repeatMode, Rectangle rectangle)
		{
			if (g is null)
			{
				return;
			}

			// At 96 dpi a 192 px wide rectangle gives w = 2880 twips; h0 and v0 are the horizontal
			// and vertical origins.
			var w = rectangle.Width / g.DpiX*1440;
			var h0 = rectangle.Left / g.DpiX * 1440;
			var h = rectangle.Height / g.DpiY * 1440;
			var v0 = rectangle.Top / g.DpiY*1440;
			var width = Size.Width > 0 ? Size.Width : w;
			var height = Size.Height > 0 ? Size.Height : h;

			int rowCount;
			if (repeatMode == BackgroundRepeat.Repeat || repeatMode == BackgroundRepeat.RepeatY)
			{
				// Rounds up: h = 3000 and height = 1440 gives 2 rows, and since 2880 < 3000 a
				// third row is added.
				rowCount = (int)(h / height);
				if (rowCount * height < h)
					rowCount++;
			}
			else
				rowCount = 1;

			int columnCount;
			if (repeatMode == BackgroundRepeat.Repeat || repeatMode == BackgroundRepeat.RepeatX)
			{
				columnCount = (int)(w / width);
				if (columnCount * width < w)
					columnCount++;
			}
			else
				columnCount = 1;

			for (int i = 0; i < rowCount; i++)
			{
				for (int j = 0; j < columnCount; j++)
				{
					float cellX = h0 + j * width;
					float cellY = v0 + i * height;
					// Room left past the cell's right and bottom edges; a negative value means the
					// cell overruns the area.
					float xLeft = w + h0 - (cellX + width);
					float xBottom = h + v0 - (cellY + height);

					if (xLeft >= 0 && xBottom >= 0)
						Draw(g, textMetricsProvider, new RectangleF(cellX, cellY, width, height));
					else
					{
						// Shrinks an overrunning axis to the visible part: with v0 = 0, the third
						// row above has xBottom = 3000 - 4320 = -1320, so 1440 - 1320 = 120 twips
						// are drawn from the top of the image.
						if (xLeft >= 0)
							xLeft = Size.Width;
						else
							xLeft = Size.Width + xLeft;
						if (xBottom >= 0)
							xBottom = Size.Height;
						else
							xBottom = Size.Height + xBottom;
						Draw(g, textMetricsProvider, new RectangleF(cellX, cellY, xLeft, xBottom), new RectangleF(0, 0, xLeft, xBottom));
					}
				}
			}
		}

		/// <summary>
		/// Natural size in twips.
		/// </summary>
		public abstract SizeF Size { get; }

		public abstract void Dispose();

		/// <summary>
		/// rect is in twips; an empty sourceRect means the whole image.
		/// </summary>
		public abstract void Draw(Graphics g, ITextMetricsProvider textMetricsProvider, RectangleF rect, RectangleF sourceRect = default(RectangleF), ImageAttributes attributes = null);

		public abstract void DrawUnscaled(Graphics g, ITextMetricsProvider textMetricsProvider, int x, int y);

		public abstract DesignImage Copy();

		/// <summary>
		/// Without attributes it draws straight to g. Otherwise it renders into a bitmap sized to
		/// the target in device pixels, with the target moved to the origin, then draws that bitmap
		/// onto g through the attributes.
		/// </summary>
		private static void DrawWithOpacity(Graphics g, ITextMetricsProvider textMetricsProvider, RectangleF rect, RectangleF sourceRect, ImageAttributes attributes, Action<Graphics, ITextMetricsProvider, RectangleF, RectangleF> drawAction)
		{
			if (attributes is null)
			{
				drawAction(g, textMetricsProvider, rect, sourceRect);
				return;
			}

			var r = rect.FromTwipsToPx(g.DpiX, g.DpiY);
			using (var bitmap = new Bitmap((int)r.Width, (int)r.Height))
			using (var memoryGraphics = Graphics.FromImage(bitmap))
			{
				drawAction(memoryGraphics, textMetricsProvider, new RectangleF(0, 0, rect.Width, rect.Height), sourceRect);
				g.DrawImage(bitmap, r.ToRectangle(), 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel, attributes);
			}
		}
	}
}
