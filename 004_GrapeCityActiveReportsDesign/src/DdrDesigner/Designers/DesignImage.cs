/*
 * Loads report images for the designer and draws them onto GDI+ surfaces, using twips (1440 per
 * inch) for all sizes and rectangles. FromStream picks the concrete subclass: SVG is rasterised
 * once to an in-memory PNG, metafiles and bitmaps keep their System.Drawing image, and anything
 * that cannot be read becomes the shared empty image. Each subclass converts twips to device
 * pixels itself. SVG and metafile drawing go through DrawWithOpacity, so image attributes are
 * applied by drawing into an offscreen bitmap first. FillBackground tiles any of them across a
 * pixel rectangle and clips the last row and column.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.DdrDesigner.Globalization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Svg;
using GrapeCity.Documents.Text;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal abstract class DesignImage : IDisposable
	{
		/// <summary>
		/// Shared null object with zero size: every draw is a no-op, Dispose does nothing and Copy
		/// returns the same instance, so callers need no null checks.
		/// </summary>
		private class EmptyImage : DesignImage
		{
			public static readonly DesignImage.EmptyImage Instance = new DesignImage.EmptyImage();

			public override System.Drawing.SizeF Size
			{
				get
				{
					return System.Drawing.SizeF.Empty;
				}
			}

			private EmptyImage()
			{
			}

			public override void Dispose()
			{
			}

			public override void Draw(System.Drawing.Graphics graphics, GrapeCity.ActiveReports.Drawing.ITextMetricsProvider metricsProvider, System.Drawing.RectangleF target, System.Drawing.RectangleF source, System.Drawing.Imaging.ImageAttributes imageAttributes)
			{
			}

			public override void DrawUnscaled(System.Drawing.Graphics graphics, GrapeCity.ActiveReports.Drawing.ITextMetricsProvider metricsProvider, int x, int y)
			{
			}

			public override GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DesignImage Copy()
			{
				return DesignImage.EmptyImage.Instance;
			}
		}

		internal class SvgDesignImage : GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DesignImage
		{
			/// <summary>
			/// Applied to each bitmap the SVG is rendered into.
			/// </summary>
			private const string LicenseKey = "YOUR-LICENSE-KEY";

			/// <summary>
			/// Holds the rendered PNG, not the original SVG, and is read from the start on every
			/// draw.
			/// </summary>
			private readonly Stream _stream;

			private readonly IFontsFactory _fontsFactory;

			/// <summary>
			/// Measured SVG size in twips, used as the full source region when drawing.
			/// </summary>
			private readonly System.Drawing.SizeF _size;

			public override System.Drawing.SizeF Size
			{
				get
				{
					return this._size;
				}
			}

			/// <summary>
			/// Runs once, the first time the type is used, and registers a default designer size
			/// for SVG components if the culture service is available.
			/// </summary>
			static SvgDesignImage()
			{
				DesignerCultureService cultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
				if (cultureService != null)
				{
					cultureService.AddPreferableComponentSize(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DesignImage.SvgDesignImage), new DesignSize(cultureService.SvgImageDefaultWidth, cultureService.SvgImageDefaultHeight));
				}
			}

			/// <summary>
			/// Used only by Copy; the copy shares the same PNG stream and size.
			/// </summary>
			private SvgDesignImage(Stream stream, IFontsFactory fontsFactory, System.Drawing.SizeF size)
			{
				this._stream = stream;
				this._fontsFactory = fontsFactory;
				this._size = size;
			}

			public SvgDesignImage(Stream stream, IFontsFactory fontsFactory)
			{
				using (GcSvgDocument gcSvgDocument = GcSvgDocument.FromStream(stream.MakeUndisposable()))
				{
					// Rewinds the caller's stream after the SVG document has read it.
					stream.Position = 0L;
					FontCollection fonts = (fontsFactory as IGlobalFontsProvider).GetFonts();
					// When global fonts exist, text in the SVG is resolved only from those
					// collections.
					if (fonts != null && fonts.Count > 0)
					{
						gcSvgDocument.FontCollection = fonts;
						gcSvgDocument.FontFallbackScope = FontFallbackScope.GlobalCollections;
						gcSvgDocument.RestrictedFontLookup = true;
					}
					// Measuring at 1440 gives the size in twips.
					this._size = gcSvgDocument.Measure(System.Drawing.PointF.Empty, 1440f).Size;
					// Rasterises at twice 96 DPI so scaled drawing stays sharp; a 1440 × 720 twip
					// SVG becomes a 192 × 96 pixel bitmap.
					GcBitmap gcBitmap = new GcBitmap((int)(this._size.Width * 96f * 2f / 1440f), (int)(this._size.Height * 96f * 2f / 1440f), true, 96f, 96f, false);
					try
					{
						gcBitmap.ApplyLicenseKey(LicenseKey);
						using (GcBitmapGraphics gcBitmapGraphics = gcBitmap.CreateGraphics(System.Drawing.Color.Transparent))
						{
							((GcGraphics)gcBitmapGraphics).DrawSvg(gcSvgDocument, new System.Drawing.RectangleF(0f, 0f, (float)gcBitmap.Width, (float)gcBitmap.Height), 1f);
							// The PNG is kept in memory and the bitmap is disposed, so later draws
							// only decode the PNG.
							MemoryStream memoryStream = new MemoryStream();
							gcBitmap.SaveAsPng(memoryStream, null);
							memoryStream.Position = 0L;
							this._stream = memoryStream.MakeUndisposable();
						}
					}
					finally
					{
						if (gcBitmap != null)
						{
							((IDisposable)gcBitmap).Dispose();
						}
					}
				}
			}

			/// <summary>
			/// Releases nothing; the PNG stream may be shared with copies.
			/// </summary>
			public override void Dispose()
			{
			}

			public override void Draw(System.Drawing.Graphics graphics, GrapeCity.ActiveReports.Drawing.ITextMetricsProvider metricsProvider, System.Drawing.RectangleF target, System.Drawing.RectangleF source = default(System.Drawing.RectangleF), System.Drawing.Imaging.ImageAttributes attributes = null)
			{
				DesignImage.DrawWithOpacity(graphics, metricsProvider, target, source, attributes, delegate(System.Drawing.Graphics g, GrapeCity.ActiveReports.Drawing.ITextMetricsProvider i, System.Drawing.RectangleF d, System.Drawing.RectangleF s)
				{
					this.DrawInternal(g, i, d, s);
				});
			}

			public override void DrawUnscaled(System.Drawing.Graphics graphics, GrapeCity.ActiveReports.Drawing.ITextMetricsProvider metricsProvider, int x, int y)
			{
				this.Draw(graphics, metricsProvider, new System.Drawing.RectangleF((float)x, (float)y, this.Size.Width, this.Size.Height), default(System.Drawing.RectangleF), null);
			}

			private void DrawInternal(System.Drawing.Graphics graphics, GrapeCity.ActiveReports.Drawing.ITextMetricsProvider metricsProvider, System.Drawing.RectangleF target, System.Drawing.RectangleF sourceRect)
			{
				// The graphics state is saved so that the canvas transform does not leak to the
				// caller; it is restored at the end.
				System.Drawing.Drawing2D.GraphicsState state = graphics.Save();
				IConfigurationManager configurationManager = GlobalServices.Instance.EnsureConfigurationManager(null);
				IDrawingCanvas canvas = GraphicsCanvasFactory.Create(graphics.TwipsUnit(), (IFontsFactory)(this._fontsFactory ?? FontsFactoryProvider.Instance), new GraphicsCanvasFactory.CanvasSettings
				{
					ImageConverterService = ImageConverterService.InstanceViewer,
					LineBreaking = configurationManager.GetLineBreaking(),
					FontHinting = (configurationManager.IsTrueTypeFontHinting() ? FontHinting.TrueTypeFontHinting : FontHinting.DisableTrueTypeFontHinting)
				});
				// An empty source means the whole image, given by its measured twip size.
				if (sourceRect.IsEmpty)
				{
					sourceRect = new System.Drawing.RectangleF(System.Drawing.PointF.Empty, this._size);
				}
				// Still false only when the measured size is itself empty; in that case no
				// transform is applied.
				if (!sourceRect.IsEmpty)
				{
					// Combines offsets by the target and source origins with a scale of target
					// size over source size; afterwards the image is drawn in source coordinates
					// from the origin.
					canvas.Transform = MatrixEx.Scale(MatrixEx.Translate(MatrixEx.Translate(canvas.Transform, -sourceRect.Left, -sourceRect.Top, MatrixOrderEx.Prepend), target.Left, target.Top, MatrixOrderEx.Prepend), target.Width / sourceRect.Width, target.Height / sourceRect.Height, MatrixOrderEx.Prepend);
					target = new System.Drawing.RectangleF(0f, 0f, sourceRect.Width, sourceRect.Height);
				}
				using (ImageEx image = canvas.CreateImage(new ImageInfo(this._stream, "image/png")))
				{
					canvas.DrawImage(image, target.X, target.Y, this._size.Width, this._size.Height, 100f);
				}
				// Rewinds the PNG so the next draw can read it again.
				this._stream.Position = 0L;
				graphics.Restore(state);
			}

			public override GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DesignImage Copy()
			{
				return new DesignImage.SvgDesignImage(this._stream, this._fontsFactory, this._size);
			}
		}

		/// <summary>
		/// Base for images backed by a System.Drawing image, which this object owns and disposes.
		/// </summary>
		internal abstract class DesignRasterImage : DesignImage
		{
			internal readonly System.Drawing.Image Image;

			protected DesignRasterImage(System.Drawing.Image image)
			{
				this.Image = image;
			}

			public override void DrawUnscaled(System.Drawing.Graphics graphics, GrapeCity.ActiveReports.Drawing.ITextMetricsProvider metricsProvider, int x, int y)
			{
				// Draws at the image's own pixel size, ignoring twips.
				graphics.DrawImageUnscaled(this.Image, x, y);
			}

			/// <summary>
			/// Rotates or flips the image in place according to its EXIF orientation tag.
			/// </summary>
			public void ApplyExifOrientation()
			{
				ImageExtensions.ApplyExifOrientation(this.Image);
			}
		}

		private class DesignBitmapImage : GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DesignImage.DesignRasterImage
		{
			/// <summary>
			/// Size in twips, taken from the file dimensions rather than from the decoded pixels.
			/// </summary>
			private readonly System.Drawing.SizeF _size;

			public override System.Drawing.SizeF Size
			{
				get
				{
					return this._size;
				}
			}

			public DesignBitmapImage(System.Drawing.Image image, System.Drawing.SizeF size) : base(image)
			{
				this._size = size;
			}

			public override void Draw(System.Drawing.Graphics graphics, GrapeCity.ActiveReports.Drawing.ITextMetricsProvider metricsProvider, System.Drawing.RectangleF target, System.Drawing.RectangleF source = default(System.Drawing.RectangleF), System.Drawing.Imaging.ImageAttributes imageAttributes = null)
			{
				// Converts the twip target to device pixels; at 96 DPI a 1440 twip target becomes
				// 96 px.
				System.Drawing.RectangleF rectangleF = target.Scale(graphics.DpiX / 1440f, graphics.DpiY / 1440f);
				// Maps a twip source rectangle into image pixels; with a 200 px image measured as
				// 3000 twips, a 1500 twip source becomes 100 px.
				System.Drawing.RectangleF rectangleF2 = source.Scale((float)this.Image.Width / this._size.Width, (float)this.Image.Height / this._size.Height);
				// Targets of one pixel or less are skipped.
				if (rectangleF.Width <= 1f || rectangleF.Height <= 1f)
				{
					return;
				}
				if (source.IsEmpty)
				{
					rectangleF2 = new System.Drawing.RectangleF(0f, 0f, (float)this.Image.Size.Width, (float)this.Image.Size.Height);
				}
				graphics.DrawImage(this.Image, rectangleF.ToRectangle(), rectangleF2.Left, rectangleF2.Top, rectangleF2.Width, rectangleF2.Height, GraphicsUnit.Pixel, imageAttributes);
			}

			public override void Dispose()
			{
				this.Image.Dispose();
			}

			public override GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DesignImage Copy()
			{
				return new DesignImage.DesignBitmapImage(this.Image.Clone() as System.Drawing.Image, this._size);
			}
		}

		private class DesignMetafileImage : GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DesignImage.DesignRasterImage
		{
			/// <summary>
			/// Converts pixels to twips using the metafile's own resolution; 300 px at 96 DPI gives
			/// 4500 twips.
			/// </summary>
			public override System.Drawing.SizeF Size
			{
				get
				{
					return new System.Drawing.SizeF((float)(this.Image.Width * 1440 / this.Image.HorizontalResolution), (float)(this.Image.Height * 1440 / this.Image.VerticalResolution));
				}
			}

			public DesignMetafileImage(System.Drawing.Imaging.Metafile image) : base(image)
			{
			}

			public override void Draw(System.Drawing.Graphics graphics, GrapeCity.ActiveReports.Drawing.ITextMetricsProvider metricsProvider, System.Drawing.RectangleF target, System.Drawing.RectangleF source = default(System.Drawing.RectangleF), System.Drawing.Imaging.ImageAttributes attributes = null)
			{
				DesignImage.DrawWithOpacity(graphics, metricsProvider, target, source, attributes, delegate(System.Drawing.Graphics g, GrapeCity.ActiveReports.Drawing.ITextMetricsProvider i, System.Drawing.RectangleF d, System.Drawing.RectangleF s)
				{
					this.DrawInternal(g, i, d, s);
				});
			}

			private void DrawInternal(System.Drawing.Graphics graphics, GrapeCity.ActiveReports.Drawing.ITextMetricsProvider metricsProvider, System.Drawing.RectangleF target, System.Drawing.RectangleF sourceRect)
			{
				// Converts both rectangles from twips to device pixels.
				System.Drawing.RectangleF rectangleF = target.FromTwipsToPx(graphics.DpiX, graphics.DpiY);
				System.Drawing.RectangleF rectangleF2 = sourceRect.FromTwipsToPx(graphics.DpiX, graphics.DpiY);
				if (rectangleF.Width <= 1f || rectangleF.Height <= 1f)
				{
					return;
				}
				// Rescales the source from device pixels to the metafile's resolution so that it
				// indexes the image's own pixel grid.
				rectangleF2 = rectangleF2.Scale((float)this.Image.HorizontalResolution / graphics.DpiX, (float)this.Image.VerticalResolution / graphics.DpiY);
				if (rectangleF2.IsEmpty)
				{
					rectangleF2 = new System.Drawing.RectangleF(0f, 0f, (float)this.Image.Size.Width, (float)this.Image.Size.Height);
				}
				// When the source covers the whole image within one pixel, the simpler overload
				// stretches the complete metafile into the target.
				if (System.Math.Abs(rectangleF2.Width - (float)this.Image.Width) <= 1f && System.Math.Abs(rectangleF2.Height - (float)this.Image.Height) <= 1f)
				{
					graphics.DrawImage(this.Image, rectangleF.ToRectangle());
					return;
				}
				graphics.DrawImage(this.Image, rectangleF.ToRectangle(), rectangleF2.Left, rectangleF2.Top, rectangleF2.Width, rectangleF2.Height, GraphicsUnit.Pixel);
			}

			public override void Dispose()
			{
				this.Image.Dispose();
			}

			public override GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DesignImage Copy()
			{
				return new DesignImage.DesignMetafileImage(this.Image.Clone() as System.Drawing.Imaging.Metafile);
			}
		}

		/// <summary>
		/// Set only by FromStream; the empty image keeps the empty string.
		/// </summary>
		public string MimeType
		{
			get;
			private set;
		} = string.Empty;


		public abstract System.Drawing.SizeF Size { get; }

		protected DesignImage()
		{
		}

		public abstract void Dispose();

		public abstract void Draw(System.Drawing.Graphics graphics, GrapeCity.ActiveReports.Drawing.ITextMetricsProvider metricsProvider, System.Drawing.RectangleF target, System.Drawing.RectangleF source = default(System.Drawing.RectangleF), System.Drawing.Imaging.ImageAttributes imageAttributes = null);

		public abstract void DrawUnscaled(System.Drawing.Graphics graphics, GrapeCity.ActiveReports.Drawing.ITextMetricsProvider metricsProvider, int x, int y);

		public abstract GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DesignImage Copy();

		public static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DesignImage FromStream(Stream stream, string mimeType, IFontsFactory fontsFactory)
		{
			// The MIME type returned here replaces the caller's value, and it decides between SVG
			// and System.Drawing loading.
			mimeType = ImageStreamHelper.GetMimeType(stream, mimeType);
			GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DesignImage result;
			if (mimeType == "image/svg+xml")
			{
				result = new DesignImage.SvgDesignImage(stream, fontsFactory);
			}
			else
			{
				try
				{
					System.Drawing.Image image = System.Drawing.Image.FromStream(stream);
					if (image.PropertyIdList.Count<int>() > 0)
					{
						_ = image.PropertyItems.Length;
					}
					// Rewinds the stream so that the dimensions below are read from the start.
					stream.Position = 0L;
					Metafile metafile = image as Metafile;
					if (metafile == null)
					{
						result = new DesignImage.DesignBitmapImage(image, ImageHelper.GetDimensions(stream));
					}
					else
					{
						result = new DesignImage.DesignMetafileImage(metafile);
					}
				}
				catch
				{
					// A known but undecodable type gives the empty image. With no type at all, the
					// data is tried as SVG, and the empty image is returned if that fails too.
					if (!string.IsNullOrEmpty(mimeType))
					{
						return DesignImage.Empty;
					}
					try
					{
						stream.Position = 0L;
						result = new DesignImage.SvgDesignImage(stream, fontsFactory);
					}
					catch
					{
						return DesignImage.Empty;
					}
				}
			}
			// Paths that return the empty image skip this assignment.
			result.MimeType = mimeType;
			return result;
		}

		public static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DesignImage FromFile(string fileName, string mimeType, IFontsFactory fontsFactory)
		{
			// The exception message carries the full path, which makes a relative name easier to
			// trace.
			if (!File.Exists(fileName))
			{
				fileName = Path.GetFullPath(fileName);
				throw new FileNotFoundException(fileName);
			}
			GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DesignImage result;
			// The file stream is closed once FromStream returns.
			using (FileStream fileStream = File.OpenRead(fileName))
			{
				result = DesignImage.FromStream(fileStream, mimeType, fontsFactory);
			}
			return result;
		}

		public static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DesignImage Empty
		{
			get
			{
				return DesignImage.EmptyImage.Instance;
			}
		}

		public void FillBackground(System.Drawing.Graphics graphics, GrapeCity.ActiveReports.Drawing.ITextMetricsProvider metricsProvider, BackgroundRepeat repeatOption, System.Drawing.Rectangle backgroundBounds)
		{
			if (graphics == null)
			{
				return;
			}
			// Bounds arrive in device pixels and are converted to twips so that they match Size.
			float num = (float)backgroundBounds.Width / graphics.DpiX * 1440f;
			float num2 = (float)backgroundBounds.Left / graphics.DpiX * 1440f;
			float num3 = (float)backgroundBounds.Height / graphics.DpiY * 1440f;
			float num4 = (float)backgroundBounds.Top / graphics.DpiY * 1440f;
			// A zero image dimension falls back to the bounds, giving a single tile on that axis.
			float num5 = (this.Size.Width > 0f) ? this.Size.Width : num;
			float num6 = (this.Size.Height > 0f) ? this.Size.Height : num3;
			int num7;
			if (repeatOption == BackgroundRepeat.Repeat || repeatOption == BackgroundRepeat.RepeatY)
			{
				// Rounds the tile count up: bounds 2000 twips high with 1440 twip tiles gives 1
				// and then 2.
				num7 = (int)(num3 / num6);
				if ((float)num7 * num6 < num3)
				{
					num7++;
				}
			}
			else
			{
				num7 = 1;
			}
			int num8;
			if (repeatOption == BackgroundRepeat.Repeat || repeatOption == BackgroundRepeat.RepeatX)
			{
				num8 = (int)(num / num5);
				if ((float)num8 * num5 < num)
				{
					num8++;
				}
			}
			else
			{
				num8 = 1;
			}
			// Each tile that ends past the bounds gets a negative overflow below and is drawn
			// clipped instead of whole.
			for (int i = 0; i < num7; i++)
			{
				for (int j = 0; j < num8; j++)
				{
					float num9 = num2 + (float)j * num5;
					float num10 = num4 + (float)i * num6;
					float num11 = num + num2 - (num9 + num5);
					float num12 = num3 + num4 - (num10 + num6);
					if (num11 >= 0f && num12 >= 0f)
					{
						this.Draw(graphics, metricsProvider, new System.Drawing.RectangleF(num9, num10, num5, num6), default(System.Drawing.RectangleF), null);
					}
					else
					{
						// Shortens the clipped tile by its overflow; the second 1440 twip tile in
						// 2000 twips overflows by 880 and draws 560 twips of both the target and
						// the source.
						num11 = ((num11 >= 0f) ? this.Size.Width : (this.Size.Width + num11));
						num12 = ((num12 >= 0f) ? this.Size.Height : (this.Size.Height + num12));
						this.Draw(graphics, metricsProvider, new System.Drawing.RectangleF(num9, num10, num11, num12), new System.Drawing.RectangleF(0f, 0f, num11, num12), null);
					}
				}
			}
		}

		/// <summary>
		/// Without image attributes the delegate draws straight onto the caller's graphics.
		/// </summary>
		private static void DrawWithOpacity(System.Drawing.Graphics graphics, GrapeCity.ActiveReports.Drawing.ITextMetricsProvider metricsProvider, System.Drawing.RectangleF target, System.Drawing.RectangleF sourceRect, System.Drawing.Imaging.ImageAttributes imageAttributes, System.Action<System.Drawing.Graphics, GrapeCity.ActiveReports.Drawing.ITextMetricsProvider, System.Drawing.RectangleF, System.Drawing.RectangleF> draw)
		{
			if (imageAttributes != null)
			{
				System.Drawing.RectangleF rectangleF = target.FromTwipsToPx(graphics.DpiX, graphics.DpiY);
				// Renders into an offscreen bitmap the size of the target in pixels, then draws
				// that bitmap through the attributes so they act on the finished result.
				using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap((int)rectangleF.Width, (int)rectangleF.Height))
				{
					using (System.Drawing.Graphics graphics2 = System.Drawing.Graphics.FromImage(bitmap))
					{
						draw(graphics2, metricsProvider, new System.Drawing.RectangleF(0f, 0f, target.Width, target.Height), sourceRect);
						graphics.DrawImage(bitmap, rectangleF.ToRectangle(), 0f, 0f, (float)bitmap.Width, (float)bitmap.Height, GraphicsUnit.Pixel, imageAttributes);
					}
					return;
				}
			}
			draw(graphics, metricsProvider, target, sourceRect);
		}
	}
}
