/*
 * Renders the report item that owns a layout area into a GDI+ bitmap for the viewer document
 * model, and exposes the area's position as scaled bounds. The constructor stores the area and its
 * rectangle scaled by 1/1440, and GetImage draws only image and chart owners. Image owners are
 * drawn through ImageSizeCanvas, which records the size passed to DrawImage; with proportional
 * fitting that size then replaces Bounds, so Bounds read after GetImage can differ from Bounds
 * read before. RenderContextFactory builds the render context, and NullTargetDevice reports every
 * feature as unsupported.
 */
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Drawing.Core;
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.Viewer.Common;
using static GrapeCity.Viewer.Common.Model.DocumentModel;
using IImage = GrapeCity.ActiveReports.Extensibility.Rendering.Components.IImage;
using Color = System.Drawing.Color;
using System.Collections.Generic;
using System.Numerics;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal sealed class LayoutAreaItem : IImageItem
	{
		private readonly int _index;

		/// <summary>
		/// Not readonly: set in the constructor and replaced by GetImage when an image uses
		/// FitProportional sizing.
		/// </summary>
		private Rect _bounds;

		private readonly ILayoutArea _area;

		public LayoutAreaItem(int index, ILayoutArea area)
		{
			if (area == null)
			{
				throw new ArgumentNullException("area");
			}
			// Each coordinate is multiplied by 1/1440, so an area 2880 wide becomes 2 wide.
			// GetImage applies the same factor to keep later bounds in the same scale.
			this._bounds = new Rect((double)area.Left, (double)area.Top, (double)area.Width, (double)area.Height).Scale(0.0006944444444444445);
			this._index = index;
			this._area = area;
		}

		public int ItemIndex
		{
			get
			{
				return this._index;
			}
		}

		public Rect Bounds
		{
			get
			{
				return this._bounds;
			}
		}

		/// <summary>
		/// Returns a new Bitmap that the caller owns and must dispose, or null when the area's
		/// owner is neither an image nor a chart. For images it may also update Bounds as a side
		/// effect.
		/// </summary>
		public IDisposable GetImage(float dpiX, float dpiY)
		{
            var renderItem = this._area.ContentRange.Owner;
            
            // The same type test as Acceptable, so items accepted there always get a bitmap here.
            if (renderItem is IImage || renderItem is IChart)
            {
                // Pixel size is inches times dots per inch, truncated: an item 2.5 inches wide at
                // 96 dpi gives (int)240.0 = 240 pixels, and 1.01 inches gives (int)96.96 = 96.
                var imageWidth = (int)(renderItem.Width.ToInches() * dpiX);
                var imageHeight = (int)(renderItem.Height.ToInches() * dpiY);

                var bitmap = new Bitmap(imageWidth, imageHeight);
                // Setting the bitmap resolution to the requested dpi ties the Graphics scale to
                // dpiX and dpiY rather than to the default bitmap resolution.
                bitmap.SetResolution(dpiX, dpiY);
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    var imageItem = renderItem as IImage;
                    var lineBreaking = this._area.GetLineBreaking();
                    // Charts get a plain twips canvas. Images get the recording wrapper so the
                    // drawn image size can be read back after rendering.
                    var canvas = imageItem == null
                        ? (IDrawingCanvas)
                        GraphicsCanvasFactory.Create(GraphicsUnits.TwipsUnit(graphics), GlobalFonts.Fonts, new GraphicsCanvasFactory.CanvasSettings{ LineBreaking = lineBreaking })
                        : new LayoutAreaItem.ImageSizeCanvas(graphics, lineBreaking);
            
                    // Uses the fonts factory offered by the report item when there is one, and
                    // otherwise the global fonts.
                    var fontsFactory = (this._area.ReportItem?.GetService(typeof(IFontsFactory)) as IFontsFactory) ?? GlobalFonts.Fonts;
                    var renderingContext = RenderContextFactory.Create(canvas, fontsFactory, lineBreaking);
            
                    // The renderer is chosen by the item type and draws the whole layout area onto
                    // the canvas.
                    renderingContext.RenderersFactory.GetRenderer<GrapeCity.ActiveReports.Drawing.IGraphicsRenderer>(renderItem)
                        .Render(renderingContext, this._area);

                    // Image sizing correction
                    if (imageItem != null && imageItem.Sizing == ImageSizing.FitProportional)
                    {
                        // imageItem is non-null here, so the canvas was created as ImageSizeCanvas
                        // and this cast does not yield null.
                        var sizeCanvas = canvas as LayoutAreaItem.ImageSizeCanvas;
                        // Keeps the area's original top-left and takes the width and height from
                        // the last DrawImage call. If no image was drawn, both stay 0.
                        var resultBounds =  new Rect(_area.Left, _area.Top, sizeCanvas.ImageWidth, sizeCanvas.ImageHeight);
                        // Scaled by 1/1440 like the constructor's bounds.
                        this._bounds = resultBounds.Scale(0.0006944444444444445);
                    }
                        
                    (canvas as IDisposable)?.Dispose();
                }

                return bitmap;
            }

            return null;
		}

        /// <summary>
        /// Lets callers test an item before creating a LayoutAreaItem, using the same
        /// image-or-chart rule as GetImage.
        /// </summary>
        public static bool Acceptable(IReportItem item)
        {
            return item is IImage || item is IChart;
        }

		/// <summary>
		/// Forwards every canvas call to an inner twips canvas. The one exception is DrawImage,
		/// which also records the drawn size and moves the image to the origin.
		/// </summary>
		private sealed class ImageSizeCanvas : IDrawingCanvas, IDisposable
		{
			private readonly IDrawingCanvas _canvas;
			
			public ImageSizeCanvas(Graphics g, LineBreakingAlgorithm lineBreaking)
			{
				// The inner canvas always uses the global fonts, even when GetImage found a fonts
				// factory on the report item.
				this._canvas = GraphicsCanvasFactory.Create(GraphicsUnits.TwipsUnit(g), GlobalFonts.Fonts, new GraphicsCanvasFactory.CanvasSettings()
				{
					LineBreaking = lineBreaking
				});
			}

			/// <summary>
			/// Disposes the inner canvas only when it implements IDisposable.
			/// </summary>
			public void Dispose()
			{
				IDisposable dss = this._canvas as IDisposable;

				if (dss != null)
				{
					dss.Dispose();
				}
			}

            /// <summary>
            /// Width and height of the most recent DrawImage call. They stay 0 until an image is
            /// drawn.
            /// </summary>
            public float ImageWidth { get; private set; }
            public float ImageHeight { get; private set; }
			
			public TextRenderingHintEx TextRenderingHint
			{
				get
				{
					return this._canvas.TextRenderingHint;
				}
				set
				{
					this._canvas.TextRenderingHint = value;
				}
			}

			public SmoothingModeEx SmoothingMode
			{
				get
				{
					return this._canvas.SmoothingMode;
				}
				set
				{
					this._canvas.SmoothingMode = value;
				}
			}

			public BrushEx CreateSolidBrush(Color color)
			{
				return this._canvas.CreateSolidBrush(color);
			}

			public BrushEx CreateLinearGradientBrush(PointF point1, PointF point2, Color color1, Color color2, BlendEx blend)
			{
				return this._canvas.CreateLinearGradientBrush(point1, point2, color1, color2, blend);
			}

			public BrushEx CreateRadialGradientBrush(PointF centerPoint, float radiusX, float radiusY, Color centerColor, Color surroundingColor)
			{
				return this._canvas.CreateRadialGradientBrush(centerPoint, radiusX, radiusY, centerColor, surroundingColor);
			}

			public BrushEx CreateLinearGradientBrush(PointF point1, PointF point2, Color color1, Color color2, IEnumerable<GradientStopColor> stops)
			{
				return this._canvas.CreateLinearGradientBrush(point1, point2, color1, color2, stops);
			}

			public BrushEx CreateRadialGradientBrush(PointF centerPoint, PointF focusPoint, PointF centerRadius, Color centerColor, Color surroundingColor, IEnumerable<GradientStopColor> stops, RectangleF? brushBounds, Matrix3x2? brushTransform)
			{
				return this._canvas.CreateRadialGradientBrush(centerPoint, focusPoint, centerRadius, centerColor, surroundingColor, stops, brushBounds, brushTransform);
			}

			public BrushEx CreateHatchBrush(HatchStyleEx hatchStyle, Color foreColor, Color backColor)
			{
				return this._canvas.CreateHatchBrush(hatchStyle, foreColor, backColor);
			}

			public PenEx CreatePen(Color color, float width)
			{
				return this._canvas.CreatePen(color, width);
			}

			public PenEx CreatePen(Color color)
			{
				return this._canvas.CreatePen(color);
			}

			public ImageEx CreateImage(ImageInfo image)
			{
				return this._canvas.CreateImage(image);
			}

			public ImageEx CreateImage(ImageInfo image, string cacheID)
			{
				return this._canvas.CreateImage(image, cacheID);
			}

			public void IntersectClip(RectangleF rect)
			{
				this._canvas.IntersectClip(rect);
			}

			public void IntersectClip(PathEx path)
			{
				this._canvas.IntersectClip(path);
			}

			public Matrix3x2 Transform
			{
				get
				{
					return this._canvas.Transform;
				}
				set
				{
					this._canvas.Transform = value;
				}
			}

			public void PushState()
			{
				this._canvas.PushState();
			}

			public void PopState()
			{
				this._canvas.PopState();
			}

			/// <summary>
			/// The x and y arguments are not passed on, so the image is drawn at 0,0 of the bitmap,
			/// which is sized to the item rather than to the page.
			/// </summary>
			public void DrawImage(ImageEx image, float x, float y, float width, float height, float opacity = 100f)
			{
				ImageWidth = width;
				ImageHeight = height;
				this._canvas.DrawImage(image, 0, 0, width, height, opacity);
			}

			public void DrawLine(PenEx pen, PointF x, PointF y)
			{
				this._canvas.DrawLine(pen, x, y);
			}

			public void DrawLines(PenEx pen, PointF[] polyline)
			{
				this._canvas.DrawLines(pen, polyline);
			}

			public void DrawRectangle(PenEx pen, RectangleF rect)
			{
				this._canvas.DrawRectangle(pen, rect);
			}

			public void FillRectangle(BrushEx brush, RectangleF rect)
			{
				this._canvas.FillRectangle(brush, rect);
			}

			public void DrawEllipse(PenEx pen, RectangleF rect)
			{
				this._canvas.DrawEllipse(pen, rect);
			}

			public void FillEllipse(BrushEx brush, RectangleF rect)
			{
				this._canvas.FillEllipse(brush, rect);
			}

			public void DrawPolygon(PenEx pen, PointF[] polygon)
			{
				this._canvas.DrawPolygon(pen, polygon);
			}

			public void FillPolygon(BrushEx brush, PointF[] polygon)
			{
				this._canvas.FillPolygon(brush, polygon);
			}

			public void DrawAndFillPath(PenEx pen, BrushEx brush, PathEx path)
			{
				this._canvas.DrawAndFillPath(pen, brush, path);
			}

			public void DrawString(string value, FontInfo font, BrushEx brush, RectangleF layoutRectangle, StringFormatEx format)
			{
				this._canvas.DrawString(value, font, brush, layoutRectangle, format);
			}
		}
    }

    /// <summary>
    /// Builds the render context shared by both GetImage branches, using the given canvas, fonts
    /// and line-breaking algorithm.
    /// </summary>
    internal static class RenderContextFactory
    {
        public static GraphicsRenderContext Create(IDrawingCanvas canvas, IFontsFactory fonts,
            LineBreakingAlgorithm lineBreaking)
        {
            // The text metrics provider and the renderers factory are built from the same fonts
            // factory as the canvas's context, so measurement and drawing use the same fonts.
            return new GraphicsRenderContext(new NullTargetDevice(), canvas,
                new TextMetricsProvider(fonts, new TextMetricsProvider.TextSettings { LineBreaking = lineBreaking }),
                new DocRenderersFactory(fonts), null, null, true, true, true);
        }
    }
    
    /// <summary>
    /// A target device that reports no capabilities, used when rendering to an off-screen bitmap.
    /// </summary>
    internal class NullTargetDevice : ITargetDevice
    {
        public DeviceCapabilities this[Features feature]
        {
            get
            {
                // The switch has only a default case, so every feature returns a capability whose
                // first argument is false and whose second is null.
                switch (feature)
                {
                    default:
                        return new DeviceCapabilities(false, null);
                }
            }
        }
    }
}
