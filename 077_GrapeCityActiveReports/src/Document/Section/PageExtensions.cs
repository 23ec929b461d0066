using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Rendering;
using GrapeCity.ActiveReports.Core.Document.Utilities;
using GrapeCity.ActiveReports.Document.Section.Annotations;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	///		Extension methods for drawing GrapeCity.ActiveReports.Document.Section.Page objects.
	/// </summary>
	public static class PageExtensions
	{
		private static void Draw(this AnnotationCollection annotations, Graphics graphics, PointF location, bool printing, bool evaluation)
		{
			foreach (Annotation a in annotations)
			{
				if (a.Renderer == null)
				{
					a.Renderer = RendererFactory.CreateRenderer(a);
				}
				((IGdiRenderer)a.Renderer).Render(graphics, location, printing, evaluation);
			}
		}

		internal static RenderState Draw(this GrapeCity.ActiveReports.Core.Document.Page page, Graphics graphics, RectangleF bounds, TextRenderingHint textRenderHint, SizeF scale, bool printing, DrawOptions options)
		{
			// Scales of 0.01 or less draw nothing and return null instead of a render state.
			if (scale.Width <= 0.01f || scale.Height <= 0.01f)
			{
				return null;
			}
			Dictionary<int, IDisposable> polyBreaksCache = new();
			GdiCanvasItemRenderer renderer = new(polyBreaksCache);
			// Printer graphics are treated as printing even when the caller passed false.
			printing |= HostInfo.IsPrinterGraphics(graphics);
			try
			{
				// Locking the page serializes concurrent draws of the same page, since they share
				// its annotations and lazily created renderers.
				lock (page)
				{
					// Shrinking below 100% uses bicubic interpolation and anti-aliased text so
					// scaled-down content stays readable.
					if (scale.Width < 1f ||
						scale.Height < 1f)
					{
						graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
						graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
					}
					else
					{
						graphics.TextRenderingHint = textRenderHint;
						graphics.InterpolationMode = InterpolationMode.High;
					}

					graphics.PixelOffsetMode = PixelOffsetMode.None;
					graphics.SmoothingMode = SmoothingMode.None;
					SmoothingMode controlsSmoothing =
					  "2" == HostInfo.GetControlsSmoothing() ? SmoothingMode.HighQuality : SmoothingMode.Default;

					Region oldClip = graphics.Clip;
					Matrix oldTransform = null;
					// Bounds are in inches. The factor is 100 per inch when printing (hundredths
					// of an inch) and the device DPI otherwise. At 96 DPI, a bounds X of 2 gives
					// 192 pixels. Width is divided by the scale, so at scale 0.5 a width of 4
					// becomes 8 inches before conversion.
					RectangleF rf = new
					(
						bounds.X * (printing ? 100f
												   : graphics.DpiX),
						bounds.Y * (printing ? 100f
												   : graphics.DpiY),
						(bounds.Width / scale.Width) * (printing ? 100f
																 : graphics.DpiX),
						(bounds.Height / scale.Height) * (printing ? 100f
																   : graphics.DpiY)
					);
					Region pageRegionClip = new(rf);
					try
					{
						graphics.Clip = pageRegionClip;

						//If scale is 100% ignore the scaling
						if (scale.Width != 1 || scale.Height != 1)
						{
							oldTransform = graphics.Transform.Clone();

							// The offset keeps the clip corner fixed under scaling. At X 192 and
							// scale 0.5, dx is 96, and 96 + 192 × 0.5 = 192.
							float dx = rf.X * (1 - scale.Width);
							float dy = rf.Y * (1 - scale.Height);
							graphics.TranslateTransform(dx, dy);
							graphics.ScaleTransform(scale.Width, scale.Height);
						}

						renderer.Graphics = graphics;
						renderer.Reset(pageRegionClip);
						renderer.Origin.X = bounds.Left;
						renderer.Origin.Y = bounds.Top;
						renderer.Printing = printing;
						if ((options & DrawOptions.DrawPageItems) != 0)
						{
							renderer.BeginPage(page);
							try
							{
								RenderPage(page, graphics, printing, controlsSmoothing, renderer);
							}
							finally
							{
								renderer.EndPage();
							}
						}

						if ((options & DrawOptions.DrawAnno) != 0 && page.Annotations is { Count: > 0 })
						{
							// Clip is restored here because page rendering may have changed it,
							// and annotations must be clipped to the page region.
							graphics.Clip = pageRegionClip;
							Draw(page.Annotations, graphics, bounds.Location, printing, page.IsEval);
						}
					}
					finally
					{
						if (oldTransform != null)
						{
							graphics.Transform = oldTransform;
						}

						// The old transform and clip are restored even after an exception, because
						// the caller's Graphics is shared.
						graphics.Clip = oldClip;

						// Graphics.Clip returns a copy, so the saved region belongs to this method
						// and is disposed once it has been reassigned.
						oldClip.Dispose();
						pageRegionClip.Dispose();
					}
				}
			}
			finally
			{
				// dispose cache
				foreach (var polyBreaks in polyBreaksCache.Values)
				{
					polyBreaks.Dispose();
				}
			}
			// The state is read after the polyline break cache is disposed; only the renderer
			// remains in use.
			return renderer.State;
		}

		private static void RenderPage(Core.Document.Page page, Graphics graphics, bool printing, SmoothingMode controlsSmoothing, GdiCanvasItemRenderer renderer)
		{
			Stack<TextRenderingHint> textModes = new Stack<TextRenderingHint>();
			Stack<SmoothingMode> modeStack = new Stack<SmoothingMode>();
			foreach (CanvasItem item in page.CanvasItems.Where(i => i != null))
			{
				ControlInfo controlInfo = item as ControlInfo;
				// Text hint and smoothing overrides apply on screen only; while printing the
				// surface settings are left as set above.
				if (controlInfo != null && !printing)
				{
					if (controlInfo.ControlType == ControlType.RichText)
					{
						textModes.Push(graphics.TextRenderingHint);
						graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
					}

					if (controlInfo.ControlType != ControlType.Barcode)
					{
						modeStack.Push(graphics.SmoothingMode);
						graphics.SmoothingMode = controlsSmoothing;
					}
				}

				renderer.Render(item);
				// A ControlInfoEnd restores the modes pushed for its control. Barcodes push no
				// smoothing, so the pops rely on begin and end items nesting in order.
				if (item is ControlInfoEnd)
				{
					if (textModes.Count > 0)
					{
						graphics.TextRenderingHint = textModes.Pop();
					}

					if (modeStack.Count > 0)
					{
						graphics.SmoothingMode = modeStack.Pop();
					}
				}
			}

			// Evaluation items are drawn last, so they sit above every page item.
			if (page.IsEval)
			{
				foreach (CanvasItem item in page.EvalItems)
				{
					renderer.Render(item);
				}
			}
		}

		/// <summary>
		///		Draws the page.
		/// </summary>
		/// <param name="page">The page to draw.</param>
		/// <param name="graphics">The Graphics object on which to draw.</param>
		/// <param name="bounds">The invalid rectangular area of the page to draw.</param>
		public static void Draw(this GrapeCity.ActiveReports.Core.Document.Page page, Graphics graphics, RectangleF bounds)
		{
			// The scale is the ratio of target size to page size: a 4-inch-wide target for an
			// 8.5-inch page gives about 0.47.
			float ffx = bounds.Width / page.Width;
			float ffy = bounds.Height / page.Height;
			Draw(page, graphics, bounds, ffx, ffy);
		}

		/// <summary>
		///		Draws the page.
		/// </summary>
		/// <param name="page">The page to draw.</param>
		/// <param name="graphics">The Graphics object on which to draw.</param>
		/// <param name="bounds">The invalid rectangular area of the page to draw.</param>
		/// <param name="scaleFactorX">The scale factor in X.</param>
		/// <param name="scaleFactorY">The scale factor in Y.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void Draw(this GrapeCity.ActiveReports.Core.Document.Page page, Graphics graphics, RectangleF bounds, float scaleFactorX, float scaleFactorY)
		{
			Draw(page, graphics, bounds, TextRenderingHint.SystemDefault, new SizeF(scaleFactorX, scaleFactorY), false, DrawOptions.DrawAll);
		}

		/// <summary>
		///		Draws the page.
		/// </summary>
		/// <param name="page">The page to draw.</param>
		/// <param name="graphics">The Graphics object on which to draw.</param>
		/// <param name="bounds">The invalid rectangular area of the page to draw.</param>
		/// <param name="scaleFactorX">The scale factor in X.</param>
		/// <param name="scaleFactorY">The scale factor in Y.</param>
		/// <param name="printing">Value indicating whether drawing is performed for printing purposes.</param>
		public static void Draw(this GrapeCity.ActiveReports.Core.Document.Page page, Graphics graphics, RectangleF bounds, float scaleFactorX, float scaleFactorY, bool printing)
		{
			Draw(page, graphics, bounds, TextRenderingHint.SystemDefault, new SizeF(scaleFactorX, scaleFactorY), printing, DrawOptions.DrawAll);
		}

		/// <summary>
		///		Draws the page.
		/// </summary>
		/// <param name="page">The page to draw.</param>
		/// <param name="graphics">The Graphics object on which to draw.</param>
		/// <param name="bounds">The invalid rectangular area of the page to draw.</param>
		/// <param name="textRenderHint">A TextRenderingHint object that specifies the rendering mode to use for text.</param>
		/// <param name="scaleFactorX">The scale factor in X.</param>
		/// <param name="scaleFactorY">The scale factor in Y.</param>
		/// <param name="options">Object that specifies the characteristics of what to draw. By default all items are drawn.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void Draw(this GrapeCity.ActiveReports.Core.Document.Page page, Graphics graphics, RectangleF bounds, System.Drawing.Text.TextRenderingHint textRenderHint, float scaleFactorX, float scaleFactorY, DrawOptions options)
		{
			Draw(page, graphics, bounds, textRenderHint, new SizeF(scaleFactorX, scaleFactorY), false, options);
		}
	}
}
