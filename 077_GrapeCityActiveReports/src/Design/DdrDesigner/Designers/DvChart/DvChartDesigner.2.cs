/*
 * Draws a chart report item on the design surface from a cached bitmap. Paint calls Render, which
 * renders synchronously only when no bitmap exists yet, stretches the cached image into the
 * current Bounds and restarts a 100 ms timer. The timer tick re-renders at the latest captured
 * bounds and chart, gives the chart model to the designer and invalidates the area. RenderChart
 * sets _differedUpdate, so the repaint that follows skips rearming the timer and render and paint
 * do not loop. A rendering failure is shown as its message.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Rendering.Components.Dashboard;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	using ChartModel = GrapeCity.ActiveReports.Rendering.Components.DV.ChartModel;
	/// <summary>
	/// Pairs a component with its bounds, converted by ScalingWithCurrentTwipsPerPx and rounded to
	/// a pixel rectangle.
	/// </summary>
	internal struct Area
	{
		public Rectangle Rectangle;

		public IComponent Component;

		public Area(RectangleF bounds, IComponent comp)
		{
			bounds = bounds.ScalingWithCurrentTwipsPerPx();

			// A NaN width or height gives Rectangle.Empty instead of rounding NaN.
			if (float.IsNaN(bounds.Width) || float.IsNaN(bounds.Height))
				Rectangle = Rectangle.Empty;
			else
				Rectangle = Rectangle.Round(bounds);

			Component = comp;
		}
	}

	/// <summary>
	/// Represents the report item's body glyph.
	/// </summary>
	internal sealed class ChartBodyGlyph : ControlBodyGlyph, IImageGlyph, IDisposable
	{
		private readonly DvChartDesigner _designer;
		private readonly Behavior.Behavior _behavior;
		private readonly System.Windows.Forms.Timer _debounceTimer;
		/// <summary>
		/// Bounds captured by the last Render that armed the timer; the tick renders at this size
		/// and RenderChart invalidates it.
		/// </summary>
		private Rectangle _pendingBounds;
		/// <summary>
		/// Chart captured with _pendingBounds; RenderChart falls back to the designer's
		/// DesignTimeChart while this is still null.
		/// </summary>
		private IChart _pendingChart;
		/// <summary>
		/// Owned by the glyph: replaced and disposed in RenderChart, and disposed in Dispose.
		/// </summary>
		private Bitmap _renderedBitmap;
		/// <summary>
		/// Set by RenderChart so that the next Render, caused by its invalidation, does not restart
		/// the timer.
		/// </summary>
		private bool _differedUpdate;

		public ChartBodyGlyph(DvChartDesigner designer) : base(designer.BehaviorService, designer, null)
		{
			_designer = designer;
			_behavior = designer.Behavior;

			_debounceTimer = new System.Windows.Forms.Timer
			{
				Interval = 100
			};
			// Stopping makes the tick fire once per burst, because every qualifying paint restarts
			// the timer and the render runs 100 ms after the last one.
			_debounceTimer.Tick += (sender, args) =>
			{
				_debounceTimer.Stop();
				RenderChart(_pendingBounds);
			};
		}

		public override Behavior.Behavior Behavior => _behavior;

		internal override object GetObjectAtPoint(Point p)
		{
			// Hit testing selects the chart component itself on the designer before the base
			// lookup runs.
			_designer.SelectedItem = _designer.Component;
			return base.GetObjectAtPoint(p);
		}

		public override void Paint(PaintEventArgs pe)
		{
			Paint(pe, null);
		}

		public void Paint(PaintEventArgs pe, ColorMatrix colorMatrix)
		{
			if (!PaintSelectionOnly(pe))
			{
				// Save and Restore keep transforms set while drawing the chart from reaching the
				// selection and border drawing.
				var graphicsState = pe.Graphics.Save();
				try
				{
					Render(pe.Graphics, colorMatrix);
				}
				catch (Exception e)
				{
					RenderException(pe.Graphics, Bounds, e);
				}
				finally
				{
					pe.Graphics.Restore(graphicsState);
				}
			}

			// Drawn after the chart so selection and borders stay on top, and drawn even when
			// PaintSelectionOnly skipped the body.
			RenderSelectionAndBorders(pe, colorMatrix);
		}

		private static void RenderException(Graphics graphics, RectangleF bounds, Exception e)
		{
			using (var font = new Font(FontFamily.GenericSansSerif.Name, 8f))
			{
				graphics.FillRectangle(Brushes.White, bounds);
				bounds.Inflate(-2, -2);
				graphics.DrawString(string.Format(CommonResources.ChartInternalError, e.Message), font, Brushes.Black, bounds);
			}
		}

		public override Guid UIContext => UIContexts.DvChartUIContext;

		private void Render(Graphics graphics, ColorMatrix colorMatrix)
		{
			// Only the first paint renders synchronously; later paints reuse the cached image,
			// stretched to the current Bounds until the timer re-renders at the new size.
			if (_renderedBitmap == null)
				RenderChart(Bounds);

			var imageAttributes = new ImageAttributes();

			if (colorMatrix != null)
				imageAttributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

			graphics.DrawImage(_renderedBitmap, Bounds, 0, 0, _renderedBitmap.Width, _renderedBitmap.Height, GraphicsUnit.Pixel, imageAttributes);

			// Example: a resize produces several paints, each restarting the timer; 100 ms after
			// the last one the tick renders and invalidates, and that repaint sees the flag set,
			// skips the timer and clears the flag.
			if (!_differedUpdate)
			{
				_pendingBounds = Bounds;
				_pendingChart = _designer.DesignTimeChart;
				_debounceTimer.Stop();
				_debounceTimer.Start();
			}

			_differedUpdate = false;
		}

		private void RenderChart(Rectangle bounds)
		{
			try
			{
				// Set before rendering so the failure path also suppresses rearming the timer.
				_differedUpdate = true;

				var (bitmap, chartModel) = RenderChartToBitmap(bounds, _pendingChart ?? _designer.DesignTimeChart);

				_renderedBitmap?.Dispose();
				_renderedBitmap = bitmap;
				// Gives the designer the chart model produced by this render.
				_designer.SetModel(chartModel);

				_designer.BehaviorService.Invalidate(_pendingBounds);
			}
			catch (Exception e)
			{
				_renderedBitmap = RenderException(bounds, e);
				_designer.BehaviorService.Invalidate(_pendingBounds);
			}
		}

		private Bitmap RenderException(Rectangle bounds, Exception e)
		{
			var bmp = new Bitmap(bounds.Width, bounds.Height, PixelFormat.Format32bppArgb);
			var g = Graphics.FromImage(bmp);

			var designerZoom = _designer.ConversionService.ScalingFactor;
			g.ScaleTransform(designerZoom, designerZoom);

			GraphicsUnitConverter.TwipsUnit(g);

			// Twips per device pixel: at 96 DPI this is 1440/96 = 15, so a 200 px width at zoom 2
			// becomes 200*15/2 = 1500 twips, which the zoom transform scales back to fill the 200
			// px bitmap.
			var dpiScalingFactorX = 1440f / g.DpiX;
			var dpiScalingFactorY = 1440f / g.DpiY;

			bounds.X = 0;
			bounds.Y = 0;
			bounds.Width = (int)(bounds.Width * dpiScalingFactorX / designerZoom);
			bounds.Height = (int)(bounds.Height * dpiScalingFactorY / designerZoom);

			RenderException(g, bounds, e);
			return bmp;
		}

		internal (Bitmap Image, ChartModel ChartModel) RenderChartToBitmap(Rectangle bounds, IChart chart)
		{
			return RenderChartToBitmap(chart, bounds, _designer.MetricsProvider, _designer.FontsFactory, _designer.ConversionService.ScalingFactor);
		}

		/// <summary>
		/// Static form with every dependency passed in; the instance overload supplies the
		/// designer's metrics provider, fonts factory and zoom.
		/// </summary>
		internal static (Bitmap Image, ChartModel ChartModel) RenderChartToBitmap(IChart chart, Rectangle bounds, ITextMetricsProvider metricsProvider, IFontsFactory fontsFactory, float designerZoom)
		{
			if (chart == null)
				throw new NullReferenceException("Chart is null (likely its not implemented something)");

			var bmp = new Bitmap(bounds.Width, bounds.Height, PixelFormat.Format32bppArgb);
			var g = Graphics.FromImage(bmp);
			g.ScaleTransform(designerZoom, designerZoom);

			GraphicsUnitConverter.TwipsUnit(g);

			// Configuration supplies the canvas line breaking and the TrueType font hinting
			// choice.
			var configManager = GlobalServices.Instance.EnsureConfigurationManager(null);

			var canvas = GraphicsCanvasFactory.Create(g, fontsFactory, new GraphicsCanvasFactory.CanvasSettings
			{
				LineBreaking = configManager.GetLineBreaking(),
				FontHinting = configManager.IsTrueTypeFontHinting() ? FontHinting.TrueType : FontHinting.Off,
			});

			var dpiScalingFactorX = 1440f / g.DpiX;
			var dpiScalingFactorY = 1440f / g.DpiY;

			bounds.X = 0;
			bounds.Y = 0;
			bounds.Width = (int)(bounds.Width * dpiScalingFactorX / designerZoom);
			bounds.Height = (int)(bounds.Height * dpiScalingFactorY / designerZoom);

			var backgroundColor = chart.Style.BackgroundColor.ToColor();

			// A transparent background is painted white so the bitmap has an opaque base.
			var backgroundBrush = canvas.CreateSolidBrush(
				backgroundColor.IsTransparent() ?
					Color.White :
					chart.Style.BackgroundColor.ToColor());

			canvas.FillRectangle(backgroundBrush, bounds);

			var gradientEndColor = chart.Style.BackgroundGradientEndColor.ToColor();
			// Enum.Parse throws on an unknown gradient name; RenderChart catches it and shows the
			// message instead.
			var gradientType = (GradientType)Enum.Parse(typeof(GradientType), chart.Style.BackgroundGradientType);

			using (var backgroundGradientBrush = CreateGradientBrush(canvas, gradientType, backgroundColor, gradientEndColor, bounds))
				canvas.FillRectangle(backgroundGradientBrush, bounds);

			var textLayoutService = new TextLayoutService(chart.Style.Language);

			// The chart is laid out in the twips rectangle at the origin, drawn over the filled
			// background.
			ChartModel chartModel = ChartRenderer.Render(chart, metricsProvider, canvas, null, new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height), textLayoutService);
			return (bmp, chartModel);
		}

		public void Dispose()
		{
			_debounceTimer?.Dispose();
			_renderedBitmap?.Dispose();
		}

		public static BrushEx CreateGradientBrush(IDrawingCanvas canvas, GradientType gradientType, Color color, Color gradientEndColor, RectangleF bounds)
		{
			// A zero width or height gets a solid brush instead of a gradient over an empty area.
			if (bounds.Width == 0 || bounds.Height == 0)
			{
				return canvas.CreateSolidBrush(color);
			}

			BlendEx backgroundBlend = null;
			// The center variants blend 0, 1, 0 over positions 0, 0.5, 1, so the end color peaks
			// midway and the start color returns at both edges.
			if (gradientType == GradientType.HorizontalCenter || gradientType == GradientType.VerticalCenter)
			{
				backgroundBlend = new BlendEx
				{
					Positions = new[] { 0f, 0.5f, 1.0f },
					Factors = new[] { 0f, 1f, 0f }
				};
			}

			// HorizontalCenter runs top to bottom and VerticalCenter left to right; any type not
			// listed falls back to a solid brush.
			return gradientType switch
			{
				GradientType.None => canvas.CreateSolidBrush(color),
				GradientType.LeftRight => canvas.CreateLinearGradientBrush(new PointF(bounds.Left, bounds.Top), new PointF(bounds.Right, bounds.Top), color, gradientEndColor, null),
				GradientType.TopBottom => canvas.CreateLinearGradientBrush(new PointF(bounds.Left, bounds.Top), new PointF(bounds.Left, bounds.Bottom), color, gradientEndColor, null),
				GradientType.Center =>
					new Func<BrushEx>(() =>
					{
						// Scale is (√2−1)/2 ≈ 0.2071; inflating each side by it multiplies each
						// size by √2, so the centered ellipse passes through the corners: 1000 by
						// 600 gives radii of about 707 and 424.
						var scale = (float)(Math.Sqrt(2) - 1) / 2f;
						var ellipseBounds = RectangleF.Inflate(bounds, bounds.Width * scale, bounds.Height * scale);
						var center = new PointF(ellipseBounds.X + (ellipseBounds.Width / 2f), ellipseBounds.Y + (ellipseBounds.Height / 2f));
						return canvas.CreateRadialGradientBrush(center, Math.Abs(ellipseBounds.Width / 2f), Math.Abs(ellipseBounds.Height / 2f), color, gradientEndColor);
					})(),
				GradientType.HorizontalCenter => canvas.CreateLinearGradientBrush(new PointF(bounds.Left, bounds.Top), new PointF(bounds.Left, bounds.Bottom), color, gradientEndColor, backgroundBlend),
				GradientType.VerticalCenter => canvas.CreateLinearGradientBrush(new PointF(bounds.Left, bounds.Top), new PointF(bounds.Right, bounds.Top), color, gradientEndColor, backgroundBlend),
				GradientType.DiagonalLeft => canvas.CreateLinearGradientBrush(new PointF(bounds.Left, bounds.Top), new PointF(bounds.Right, bounds.Bottom), color, gradientEndColor, null),
				GradientType.DiagonalRight => canvas.CreateLinearGradientBrush(new PointF(bounds.Right, bounds.Top), new PointF(bounds.Left, bounds.Bottom), color, gradientEndColor, null),
				_ => canvas.CreateSolidBrush(color),
			};
		}
	}
}
