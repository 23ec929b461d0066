/*
 * Draws section-report controls inside the designer onto a GDI+ Graphics. The public Draw picks a
 * renderer from the compatibility mode, and the private Draw dispatches on the control's runtime
 * type to one renderer method. Both renderers share the base class's handling of rich text,
 * subreports, shapes, pictures, charts and barcodes. They differ in text, OLE, custom controls,
 * check boxes and input fields: the GDI+ one lays text out with RText, while the other builds a
 * StringFormatEx and draws through a drawing canvas in twips. Control geometry starts in inches,
 * is shifted by offsetP, and is turned into device pixels either by the control site or by
 * multiplying by the graphics DPI.
 */
using System;
using System.Numerics;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Document;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Text;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.BarCodes.Drawing;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.ActiveReports.Win;
using GrapeCity.ActiveReports.Win.Services;
using GrapeCity.Documents.Imaging;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;
using FontStyle = GrapeCity.ActiveReports.Document.Drawing.FontStyle;
using WrapMode = GrapeCity.ActiveReports.Document.Section.WrapMode;
using TextJustify = GrapeCity.ActiveReports.Document.Section.TextJustify;

namespace GrapeCity.ActiveReports.SectionReportModel.Design
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal static class DesignTimeRenderer
	{
		private const float TwipsPerInch = 1440f; // twips per inch
		private const float TwipsPerPoint = 20f; // twips per point
		/// <summary>
		/// Side of the check square handed to CalcContentAlignment, in inches; at 96 DPI it is 12
		/// pixels.
		/// </summary>
		private const float CHECKBOX_SIZE = 0.125f; // in inches
		/// <summary>
		/// Points per inch; dividing a point value such as a line weight, border width or spacing
		/// by it gives inches, for example 9 pt becomes 0.125 in.
		/// </summary>
		private const float INCHTOPOINT = 72f;

		// Used for minor control padding
		private const float PADDING = (1f / 72f);

		/// <summary>
		/// Both renderers are single shared instances, so the lazily created metrics provider each
		/// one caches lives for the whole process.
		/// </summary>
		private static readonly IDesignTimeRenderer GdiRenderer = new GdiTextDesignTimeRenderer();
		private static readonly IDesignTimeRenderer GcRenderer = new GcTextDesignTimeRenderer();

		/// <summary>
		/// Chooses the renderer before dispatching. GdiPlus mode gets the GDI+ renderer and every
		/// other mode gets the shared canvas renderer. The exception is DrawingCore with a font
		/// resolver, which builds a new canvas renderer over the resolver's fonts on every call
		/// instead of reusing one.
		/// </summary>
		internal static void Draw(this ARControl control, IARControlSite controlSite, Graphics g, PointF offsetP,
			CompatibilityModes compatibilityMode, IFontResolver fontResolver)
		{
			var renderer = compatibilityMode == CompatibilityModes.GdiPlus ? GdiRenderer : GcRenderer;
			if (compatibilityMode == CompatibilityModes.DrawingCore && fontResolver != null)
			{
				// This instance is not cached, so its metrics provider is created again for each
				// control drawn in this mode.
				renderer = new GcTextDesignTimeRenderer(new CustomFontsFactory(fontResolver));
			}
			control.Draw(controlSite, g, offsetP, renderer);
		}

		/// <summary>
		/// Type patterns are tried in order and the first match wins. A control whose type matches
		/// no case draws nothing.
		/// </summary>
		private static void Draw(this ARControl control, IARControlSite controlSite, Graphics g, PointF offsetP, IDesignTimeRenderer renderer)
		{
			switch (control)
			{
				case Barcode barcode: renderer.RenderBarcode(barcode, controlSite, g, offsetP); break;
				case ChartControl chart: renderer.RenderChart(chart, controlSite, g, offsetP); break;
				case CheckBox checkBox: renderer.RenderCheckBox(checkBox, controlSite, g, offsetP); break;
				case CustomControl customControl: renderer.RenderCustomControl(customControl, controlSite, g, offsetP); break;
				case Label label: renderer.RenderLabel(label, controlSite, g, offsetP); break;
				case OleObject oleObject: renderer.RenderOleObject(oleObject, controlSite, g, offsetP); break;
				case Picture picture: renderer.RenderPicture(picture, controlSite, g, offsetP); break;
				case ReportInfo reportInfo: renderer.RenderReportInfo(reportInfo, controlSite, g, offsetP); break;
				case Shape shape: renderer.RenderShape(shape, controlSite, g, offsetP); break;
				case SubReport subReport: renderer.RenderSubReport(subReport, controlSite, g, offsetP); break;
				case TextBox textBox: renderer.RenderTextBox(textBox, controlSite, g, offsetP); break;
				case RichTextBox rtb: renderer.RenderRTB(rtb, controlSite, g, offsetP); break;
				case InputField inputField: renderer.RenderInputField(inputField, controlSite, g, offsetP); break;
			}
		}

		/// <summary>
		/// One entry point per control kind. Each receives the control, the site that maps inches
		/// to device pixels, the target graphics and the offset of the containing section in
		/// inches.
		/// </summary>
		private interface IDesignTimeRenderer
		{
			void RenderBarcode(Barcode barcode, IARControlSite controlSite, Graphics g, PointF offsetP);
			void RenderChart(ChartControl chartControl, IARControlSite controlSite, Graphics g, PointF offsetP);
			void RenderCheckBox(CheckBox checkBox, IARControlSite controlSite, Graphics g, PointF offsetP);
			void RenderCustomControl(CustomControl customControl, IARControlSite controlSite, Graphics g, PointF offsetP);
			void RenderLabel(Label label, IARControlSite controlSite, Graphics g, PointF offsetP);
			void RenderOleObject(OleObject oleObject, IARControlSite controlSite, Graphics g, PointF offsetP);
			void RenderPicture(Picture picture, IARControlSite controlSite, Graphics g, PointF offsetP);
			void RenderReportInfo(ReportInfo reportInfo, IARControlSite controlSite, Graphics g, PointF offsetP);
			void RenderShape(Shape shape, IARControlSite controlSite, Graphics g, PointF offsetP);
			void RenderSubReport(SubReport subReport, IARControlSite controlSite, Graphics g, PointF offsetP);
			void RenderTextBox(TextBox textBox, IARControlSite controlSite, Graphics g, PointF offsetP);
			void RenderRTB(RichTextBox rtb, IARControlSite controlSite, Graphics g, PointF offsetP);
            void RenderInputField(InputField inputField, IARControlSite controlSite, Graphics g, PointF offsetP);
        }

		/// <summary>
		/// Holds the drawing that does not depend on the text engine. Subclasses supply the
		/// text-based controls and the metrics provider that the HTML rich text path needs.
		/// </summary>
		private abstract class DesignTimeRendererBase : IDesignTimeRenderer
		{
			public abstract void RenderOleObject(OleObject oleObject, IARControlSite controlSite, Graphics g, PointF offsetP);
			public abstract void RenderCustomControl(CustomControl customControl, IARControlSite controlSite, Graphics g, PointF offsetP);
			public abstract void RenderTextBox(TextBox textBox, IARControlSite controlSite, Graphics g, PointF offsetP);
			public abstract void RenderCheckBox(CheckBox checkBox, IARControlSite controlSite, Graphics g, PointF offsetP);
			public abstract void RenderReportInfo(ReportInfo reportInfo, IARControlSite controlSite, Graphics g, PointF offsetP);
			public abstract void RenderLabel(Label label, IARControlSite controlSite, Graphics g, PointF offsetP);
			public abstract void RenderInputField(InputField inputField, IARControlSite controlSite, Graphics g, PointF offsetP);
			
			/// <summary>
			/// Used only by RenderRTBHtml, which passes it into the render context for HTML layout.
			/// </summary>
			public abstract ITextMetricsProvider MetricsProvider { get; } 

			// Custom draw rich text box html
			private void RenderRTBHtml(RichTextBox rtb, Graphics g, Rectangle devRect, PointF location, GraphicsState state)
			{
				// Measuring happens before any clip or transform change, so it is not affected by
				// them.
				rtb.EnsureMeasured();
				try
				{
					// The caller saved the state before this call, and this method restores it in
					// the finally block. The caller therefore must not restore it again.
					g.IntersectClip(devRect);

					var tm = g.Transform;
					var elements = tm.Elements;
					// TranslateTransform prepends by default, so translating by minus the device
					// offset divided by the scale cancels the transform's offset while keeping its
					// scale. The offset is moved into the item location on the next line instead.
					g.TranslateTransform(-tm.OffsetX / elements[0], -tm.OffsetY / elements[3]);

                    // Convert location to twips
					rtb.HtmlItem.Location = new PointF((tm.OffsetX / (g.DpiX * elements[0]) + location.X) * TwipsPerInch, (tm.OffsetY / (g.DpiY * elements[3]) + location.Y) * TwipsPerInch);

					// The canvas works in inches over the same graphics, so the twip location set
					// above positions the HTML content absolutely.
					var rnd = GraphicsCanvasFactory.Create(g, GlobalFonts.Fonts, new GraphicsCanvasFactory.CanvasSettings
						{
							GraphicsUnit = GraphicsUnit.Inch,
							ImageConverterService = ImageConverterService.InstanceExport,
							LineBreaking = SettingsExtensions.LineBreaking
						});
					rtb.HtmlItem.Draw(new GrapeCity.ActiveReports.Drawing.GraphicsRenderContext(new GrapeCity.ActiveReports.Rendering.Export.TargetDevice(GrapeCity.ActiveReports.PageReportModel.TargetDeviceKind.Designer, InteractivityType.Interactive, null), rnd,
						MetricsProvider, Rendering.Tools.RenderersFactory.Instance, null, null, true, true, true));
					// The canvas is disposed only if its concrete type supports it, and before the
					// finally block restores the graphics state.
					if (rnd is IDisposable disposable)
					{
						disposable.Dispose();
					}
				}
				finally
				{
					g.Restore(state);
				}
			}

			/// <summary>
			/// Draws RTF in one of two ways. In any rendering type except Memory, the RTF service
			/// renders a bitmap sized from the device rectangle in inches, and that bitmap is drawn
			/// unscaled at the rectangle's corner. In Memory mode the DDWord object draws in inch
			/// coordinates. As with the HTML path, this method restores the caller's saved state.
			/// </summary>
			private void RenderRTBRtf(RichTextBox rtb, Graphics g, Rectangle devRect, PointF location, GraphicsState state)
			{
				try
				{
					g.IntersectClip(devRect);
					if (rtb.RtfRenderingType != RichTextRenderingType.Memory)
					{
						// Example for the bitmap size: a 192 × 96 pixel rectangle at 96 DPI asks
						// for a 2 × 1 inch bitmap at the vertical DPI.
						using (var ms = new MemoryStream(RichTextService.Instance.RenderBitmap(
							rtb.RTF,
							devRect.Width / g.DpiX, // width in inches
							true, // multiline
							0,
							devRect.Height / g.DpiY, // height in inches
							g.DpiY).Data))
						{
							Image bitmapImage = Image.FromStream(ms, false, false);
							g.DrawImage(bitmapImage, devRect.Location);
						}
					}
					else if (rtb.DDWord != null)
					{
						// Multiline is copied onto the DDWord object right before it renders, so
						// later edits to the control are picked up.
						rtb.DDWord.Multiline = rtb.Multiline;
						((IRichTextRenderer) rtb.DDWord).Render(g, location, rtb.Width, 0, rtb.Height);
					}
				}
				finally
				{
					g.Restore(state);
				}
			}

			/// <summary>
			/// The background fills the full device rectangle. The border compensation only insets
			/// the point where the text starts, by PADDING (one point) times each compensation
			/// factor.
			/// </summary>
			public void RenderRTB(RichTextBox rtb, IARControlSite controlSite, Graphics g, PointF offsetP)
			{
				var rect = new RectangleF(rtb.Location, rtb.Size);
				rect.Offset(offsetP);
				var devRect = controlSite.ToDevice(rect);

				rtb.CompensateForBorder(out var xCompensation, out var yCompensation);
				rect.Inflate(-PADDING * xCompensation, -PADDING * yCompensation);
				var point = rect.Location;

				if (rtb.BackColor != Color.Transparent
					&& rtb.BackColor != System.Drawing.Color.Transparent
					&& rtb.BackColor != Color.Empty)
				{
					g.FillRectangle(new SolidBrush(rtb.BackColor), devRect);
				}

				// Saved here and restored inside whichever helper runs. In modes other than
				// GdiPlus with no HTML item, only the background is drawn.
				var state = g.Save();

				if (rtb.HtmlItem != null)
				{
					RenderRTBHtml(rtb, g, devRect, point, state);
				}
				else if (rtb.CompatibilityMode == CompatibilityModes.GdiPlus)
				{
					RenderRTBRtf(rtb, g, devRect, point, state);
				}
			}

			/// <summary>
			/// Shows the subreport's name as a placeholder, and nothing when the name is null or
			/// empty. The rectangle is turned into pixels by multiplying inches by the graphics DPI
			/// rather than through the control site.
			/// </summary>
			public void RenderSubReport(SubReport subReport, IARControlSite controlSite, Graphics g, PointF offsetP)
			{
				if (string.IsNullOrEmpty(subReport.ReportName))
				{
					return;
				}

				var rect = new RectangleF(subReport.Location, subReport.Size);
				rect.Offset(offsetP);
				subReport.CompensateForBorder(out var xCompensation, out var yCompensation);
				rect.Inflate(-PADDING * xCompensation, -PADDING * yCompensation);
				using (var f = new System.Drawing.Font("Arial", 10.0f, System.Drawing.FontStyle.Regular))
				using (var strFormat = new StringFormat(StringFormat.GenericTypographic))
				{
					// The format object is configured but is not passed to the DrawString call
					// below.
					strFormat.Trimming = StringTrimming.EllipsisCharacter;

					g.DrawString(subReport.ReportName, f, SystemBrushes.ControlText,
						new RectangleF(
							rect.X * g.DpiX,
							rect.Y * g.DpiY,
							rect.Width * g.DpiX,
							rect.Height * g.DpiY));
				}
			}

			public void RenderShape(Shape shape, IARControlSite controlSite, Graphics g, PointF offsetP)
			{
				var rect = new RectangleF(shape.Location, shape.Size);
				rect.Offset(offsetP);
				var devRect = controlSite.ToDevice(rect);

				// Pen width equals half the line weight in pixels, never less than 1. Example at
				// 96 DPI: weight 3 pt gives 1.5 / 72 × 96 = 2 px, while weight 1 pt gives 0.66,
				// which truncates to 0 and is raised to 1.
				int lineShift = Math.Max(1, PointsToPixels(shape.LineWeight / 2f, g.DpiY));

				// The fill is drawn when either the color or the background style is
				// non-transparent. The brush is built from the style, pattern and gradient across
				// the device rectangle.
				if (shape.BackColor != Color.Transparent || shape.BackgroundStyle != BackgroundStyle.Transparent)
				{
					var brush = g.CreateBrush(shape.BackgroundStyle, shape.BackgroundPattern.ToGdi(), shape.GradientStyle,
						devRect,
						shape.BackColor, shape.BackColor2);

					switch (shape.Style)
					{
						case ShapeType.Rectangle:
							g.FillRectangle(brush, devRect);
							break;
						case ShapeType.RoundRectangle:
							// Each corner radius is stored in inches and converted with DpiX,
							// including the vertical ones.
							g.FillRound(devRect, brush, InchsToPixels(shape.RectRadiusTL, g.DpiX), InchsToPixels(shape.RectRadiusTR, g.DpiX),
								InchsToPixels(shape.RectRadiusBR, g.DpiX), InchsToPixels(shape.RectRadiusBL, g.DpiX));
							break;
						case ShapeType.Ellipse:
							g.FillEllipse(brush, devRect);
							break;
					}
					brush.Dispose();
				}
				if (shape.LineStyle != LineStyle.None)
				{
					using (var pen = new Pen(shape.LineColor, lineShift))
						switch (shape.Style)
						{
							case ShapeType.Rectangle:
								// A plain rectangle goes through the same double-line helper with
								// all radii at zero. The numeric LineStyle value selects how the
								// helper draws the line.
								g.DrawRoundWithDoubleLine(devRect, pen, (int)shape.LineStyle, 0, 0, 0, 0);
								break;
							case ShapeType.RoundRectangle:
								g.DrawRoundWithDoubleLine(devRect, pen, (int)shape.LineStyle,
									InchsToPixels(shape.RectRadiusTL, g.DpiX), InchsToPixels(shape.RectRadiusTR, g.DpiX),
									InchsToPixels(shape.RectRadiusBR, g.DpiX), InchsToPixels(shape.RectRadiusBL, g.DpiX));
								break;
							case ShapeType.Ellipse:
								g.DrawEllipseDoubleLine(devRect, pen, (int)shape.LineStyle);
								break;
						}
				}
			}

			/// <summary>
			/// A null radius counts as 0, and the result is truncated rather than rounded. Example:
			/// 0.1 in at 96 DPI gives 9.6, which becomes 9.
			/// </summary>
			private static int InchsToPixels(float? inchs, float dpi)
			{
				return (int)(inchs.GetValueOrDefault() * dpi);
			}

			/// <summary>
			/// Points to whole pixels by truncation, with null treated as 0. Example: 6 pt at 96
			/// DPI gives 6 / 72 × 96 = 8.
			/// </summary>
			private static int PointsToPixels(float? points, float dpi)
			{
				return (int)(points.GetValueOrDefault() / INCHTOPOINT * dpi);
			}

			public void RenderPicture(Picture picture, IARControlSite controlSite, Graphics g, PointF offsetP)
			{
				var rect = new RectangleF(picture.Location, picture.Size);
				rect.Offset(offsetP);
				// Uses the float device rectangle so that picture placement is not rounded to
				// whole pixels.
				var devRect = controlSite.ToDeviceF(rect);
				PictureDesignTimeRenderer.DrawContent(g, devRect, picture);
			}

			/// <summary>
			/// Clips the chart to its rectangle and turns on anti-aliasing, then undoes both.
			/// Smoothing mode and clip are put back explicitly before the saved state is restored,
			/// and the cloned clip is disposed last.
			/// </summary>
			public void RenderChart(ChartControl chart, IARControlSite controlSite, Graphics g, PointF offsetP)
			{
				var rect = new RectangleF(chart.Location, chart.Size);
				rect.Offset(offsetP);
				var devRect = controlSite.ToDevice(rect);

				var state = g.Save();
				var oldClip = g.Clip.Clone();
				g.IntersectClip(devRect);
				var oldMode = g.SmoothingMode;
				g.SmoothingMode = SmoothingMode.AntiAlias;
				GdiChartRenderer.Instance.DrawContent(
					chart.CoreChart,
					true,
					g,
					Rectangle.Round(devRect),
					Rectangle.Round(devRect),
					null, chart.CompatibilityMode == CompatibilityModes.DrawingCore);
				g.SmoothingMode = oldMode;
				g.Clip = oldClip;
				g.Restore(state);
				oldClip.Dispose();
			}

			/// <summary>
			/// Two rectangles are involved. The barcode bounds clip and size the symbol, while the
			/// background bounds receive the fill and any error text. The state variable is set to
			/// null once restored, so it is restored exactly once on each path.
			/// </summary>
			public void RenderBarcode(Barcode barcode, IARControlSite controlSite, Graphics g, PointF offsetP)
			{
				RectangleF barcodeRect = barcode.GetBarcodeBounds();
				barcodeRect.Offset(offsetP);
				var devRect = controlSite.ToDevice(barcodeRect);
				RectangleF bgRect = barcode.GetBgBounds();
				bgRect.Offset(offsetP);
				var devBgRect = controlSite.ToDevice(bgRect);

				if (barcode.BackColor != Color.Transparent && barcode.BackColor != Color.Empty)
				{
					using (var backgroundBrush = new SolidBrush(barcode.BackColor))
					{
						g.FillRectangle(backgroundBrush, devBgRect);
					}
				}

				GraphicsState state = g.Save();

				try
				{
					g.IntersectClip(devRect);

					// Device rectangle expressed in twips for RenderImpl. Example: X 96 px at 96
					// DPI gives 96 × 1440 / 96 = 1440 twips.
					var barcodeBounds = new RectangleF(devRect.X * TwipsPerInch / g.DpiX, devRect.Y * TwipsPerInch / g.DpiY,
						devRect.Width * TwipsPerInch / g.DpiX, devRect.Height * TwipsPerInch / g.DpiY);
					barcode.RenderImpl(
						barcodeBounds,
						dcBounds =>
						{
							// The factory wraps the same graphics, so the symbol is drawn under
							// the clip set above.
							IDrawingDevice draw=new DrawingDevice(g, barcode, dcBounds);
							return draw;
						},
						() =>
						{
							// Runs when RenderImpl reports that the symbol does not fit. The state
							// is restored first so the black box and message cover the whole
							// background rectangle and not just the clipped barcode area.
							g.Restore(state);
							state = null;
							g.FillRectangle(Brushes.Black, devBgRect);
							g.DrawString(CommonResources.ErrBarcodeFit, barcode.Font.ToGdi(), Brushes.White, devBgRect);
						}
					);
				}
				catch (Exception ex)
				{
					// Any exception while rendering is shown as a light gray box with the
					// barcode's error text, drawn after the clip has been removed.
					g.Restore(state);
					state = null;
					g.FillRectangle(Brushes.LightGray, devBgRect);
					g.DrawString(Barcode.GetErrorMessage(ex), barcode.Font.ToGdi(), Brushes.Black, devBgRect);
				}

				if (state != null)
				{
					g.Restore(state);
				}
			}
		}

		/// <summary>
		/// Lays out text-based controls with RText through a GraphicsCache, with rectangles kept in
		/// inches. OLE objects and custom controls are actually rendered instead of shown as
		/// placeholders.
		/// </summary>
		private class GdiTextDesignTimeRenderer : DesignTimeRendererBase
		{
			private ITextMetricsProvider _metricsProvider;

			/// <summary>
			/// Renders the OLE content into a metafile recorded against this graphics' device
			/// context, then plays it back at the origin. The metafile spans from (0,0) to the
			/// bottom-right corner of the device rectangle, so device coordinates work unchanged
			/// inside it. How the content is placed depends on SizeMode, and any other mode records
			/// only the background.
			/// </summary>
			public override void RenderOleObject(OleObject oleObject, IARControlSite controlSite, Graphics g, PointF offsetP)
			{
				var renderer = OleObjectRenderer.Instance;
				var ctrlBounds = new RectangleF(oleObject.Location, oleObject.Size);
				ctrlBounds.Offset(offsetP);
				var devRect = controlSite.ToDevice(ctrlBounds);

				var oldState = g.Save();
				var oldClip = g.Clip.Clone();

				// Save old clip, set new
				g.IntersectClip(devRect);

				// Associate temp. metafile with graphics
				var rc = new RectangleF(0, 0, devRect.Location.X + devRect.Width,
					devRect.Y + devRect.Height);

				var hdc = g.GetHdc();
				var mf = new Metafile(hdc, rc, MetafileFrameUnit.Pixel);
				// The device context is released right away, because the graphics cannot be used
				// for drawing while its HDC is held.
				g.ReleaseHdc(hdc);

				var newG = Graphics.FromImage(mf);

				// Fill background
				if (oleObject.BackColor != Color.Empty && oleObject.BackColor != Color.Transparent)
				{
					using (var backgroundBrush = new SolidBrush(oleObject.BackColor))
					{
						newG.FillRectangle(backgroundBrush, devRect);
					}
				}

				switch (oleObject.SizeMode)
				{
					case SizeModes.Stretch:
						renderer.DrawContent(oleObject, newG, devRect, devRect);
						break;

					case SizeModes.Zoom:
						float widthRatio, heightRatio;
						float newWidth, newHeight;
						Rectangle newbounds;
						var sourceSize = oleObject.ContentSize;

						// Compute scale ratios
						var tolerance = 1.0E-10f;
						// Ratios compare content size to control size, both in inches. The smaller
						// ratio picks the axis that limits the fit.
						widthRatio = sourceSize.Width / oleObject.Size.Width;
						heightRatio = sourceSize.Height / oleObject.Size.Height;

						// Compute image width and height to fit in destination area
						if (widthRatio < heightRatio)
						{
							if (sourceSize.Height > tolerance)
							{
								// Height fills the control and width keeps the aspect ratio.
								// Example: content 1 × 2 in a 1 × 1 control gives ratios 1 and 2,
								// so the width becomes 1 / 2 × 1 = 0.5 in, centered horizontally.
								// A content height near zero gives width 0.
								newWidth = oleObject.Size.Height / sourceSize.Height * sourceSize.Width;
							}
							else
							{
								newWidth = 0;
							}

							var imageSizeInPixels = controlSite.ToDeviceF(new SizeF(newWidth, 0));

							// Center image horizontally
							newbounds = devRect;
							newbounds.X = (int) (devRect.Left + (devRect.Width - imageSizeInPixels.Width) / 2);
							newbounds.Width = (int) imageSizeInPixels.Width;
						}
						else
						{
							if (sourceSize.Width > tolerance)
							{
								// Width fills the control and height keeps the aspect ratio.
								// Example: content 2 × 1 in a 1 × 1 control gives height 1 / 2 × 1
								// = 0.5 in, centered vertically.
								newHeight = oleObject.Size.Width / sourceSize.Width * sourceSize.Height;
							}
							else
							{
								newHeight = 0;
							}

							var imageSizeInPixels = controlSite.ToDeviceF(new SizeF(0, newHeight));

							// Center image vertically
							newbounds = devRect;
							newbounds.Y = (int) (devRect.Top + (devRect.Height - imageSizeInPixels.Height) / 2);
							newbounds.Height = (int) imageSizeInPixels.Height;
						}

						renderer.DrawContent(oleObject, newG, newbounds, devRect);
						break;

					case SizeModes.Clip:

						// Compute position of the rectangle with the image at its own size
						var zoomBounds = devRect;
						// Clip mode keeps the content at its natural size converted to device
						// pixels. TopLeft, and any alignment not listed below, leaves it at the
						// control's top-left corner.
						var contentSize = controlSite.ToDeviceF(oleObject.ContentSize);
						zoomBounds.Width = (int) contentSize.Width;
						zoomBounds.Height = (int) contentSize.Height;

						// Adjust image in area
						switch (oleObject.PictureAlignment)
						{
							case PictureAlignment.TopRight:
								zoomBounds.Offset((int) (devRect.Width - contentSize.Width), 0);
								break;
							case PictureAlignment.Center:
								// The difference is cast to int before halving, so the centering
								// offset uses integer division.
								zoomBounds.Offset((int) (devRect.Width - contentSize.Width) / 2,
									(int) (devRect.Height - contentSize.Height) / 2);
								break;
							case PictureAlignment.BottomLeft:
								zoomBounds.Offset(0, (int) (devRect.Height - contentSize.Height));
								break;
							case PictureAlignment.BottomRight:
								zoomBounds.Offset((int) (devRect.Width - contentSize.Width),
									(int) (devRect.Height - contentSize.Height));
								break;
						}

						renderer.DrawContent(oleObject, newG, zoomBounds, devRect);
						break;
				}

				// The recording graphics is disposed before the metafile is drawn, because a
				// metafile cannot be played while it is still being recorded.
				newG.Dispose();
				g.DrawImage(mf, new PointF(0, 0));

				g.Clip = oldClip;
				g.Restore(oldState);
				oldClip.Dispose();
			}

			/// <summary>
			/// Nothing is drawn when no control is set. A wrapped ARControl is drawn through the
			/// same dispatch with this renderer. Any other control is painted onto a bitmap at 96
			/// pixels per inch, which is then stretched into the device rectangle; for example, 2 ×
			/// 0.5 in becomes 192 × 48 pixels.
			/// </summary>
			public override void RenderCustomControl(CustomControl customControl,
				IARControlSite controlSite, Graphics g, PointF offsetP)
			{
				if (customControl.Control == null)
				{
					return;
				}

				if (customControl.Control is ARControl arControl)
				{
					Draw(arControl, controlSite, g, offsetP, this);
					return;
				}

				var w = (int)(customControl.Size.Width * 96);
				var h = (int)(customControl.Size.Height * 96);

				// A control under 1/96 inch on either side truncates to a zero-sized bitmap and is
				// skipped.
				if (w <= 0 || h <= 0)
				{
					return;
				}

				var ctrlRect = new Rectangle(0, 0, w, h);

				using (var surface = new Bitmap(w, h))
				{
					var ctrlBounds = new RectangleF(customControl.Location, customControl.Size);
					ctrlBounds.Offset(offsetP);
					var devRect = controlSite.ToDeviceF(ctrlBounds);
					try
					{
						CustomControlRenderer.Instance.DrawControlOnImage(customControl.Control, surface, ctrlRect);
						g.DrawImage(surface, devRect);
					}
					catch (Exception e)
					{
						// draw error directly on graphics
						g.FillRectangle(Brushes.White, devRect);
						// When painting fails, the exception message and stack trace are drawn
						// over a white box in place of the control.
						g.DrawString(e.Message + "\n\r" + e.StackTrace, new System.Drawing.Font("Arial", 10.0f), Brushes.Black, devRect);
					}
				}
			}

			/// <summary>
			/// The background fills the device rectangle first, so an empty text box still shows
			/// its color. The rest lays the text out with RText in inches.
			/// </summary>
			public override void RenderTextBox(TextBox textBox, IARControlSite controlSite, Graphics g, PointF offsetP)
			{
				var rect = new RectangleF(textBox.Location, textBox.Size);
				rect.Offset(offsetP);
				var devRect = controlSite.ToDevice(rect);

				if (textBox.BackColor != System.Drawing.Color.Transparent && textBox.BackColor != System.Drawing.Color.Empty)
				{
					using (var backgroundBrush = new System.Drawing.SolidBrush(textBox.BackColor))
					{
						g.FillRectangle(backgroundBrush, devRect);
					}
				}

				if (string.IsNullOrEmpty(textBox.Text))
					return;

				var rtext = new RText(RText.NormalizeLineFeeds(textBox.Text), textBox.Font.ToGdi(), textBox.ForeColor);

				rtext.Padding = textBox.Padding.ToGdiPadding();
				rtext.Alignment = textBox.Alignment;
				rtext.VertAlignment = textBox.VerticalAlignment;
				rtext.TextJustify = textBox.TextJustify;
				rtext.MultiLine = textBox.MultiLine;
				rtext.WrapMode = textBox.WrapMode;
				rtext.Kinsoku = textBox.Kinsoku;
				rtext.RightToLeft = textBox.RightToLeft;
				// Spacing values are in points and RText takes inches. Example: 3.6 pt becomes
				// 0.05 in.
				rtext.CharacterSpacing = textBox.CharacterSpacing / INCHTOPOINT;
				// Vertical text is applied only when no condensing is configured, that is when the
				// rate is 100.
				if (textBox.MinCondenseRate == 100)
				{
					rtext.VerticalText = textBox.VerticalText;
				}

				rtext.LineSpacing = textBox.LineSpacing / INCHTOPOINT;

				textBox.CompensateForBorder(out var xCompensation, out var yCompensation);

				// Border compensation values are in points and are divided by 72 to inset the
				// rectangle in inches.
				rect.Inflate(-xCompensation / 72, -yCompensation / 72);

				rtext.FormatText(new GraphicsCache(g), rect.Width);
				var lines = rtext.GetLines();
				if (lines == null)
					lines = new string[0];

				// A single justified line would be spread across the full width, so it falls back
				// to left alignment unless the justification is Adjust.
				if (lines.Length == 1 &&
					rtext.Alignment == TextAlignment.Justified &&
					textBox.TextJustify != TextJustify.Adjust)
					rtext.Alignment = TextAlignment.Left;

				// The text rectangle is recomputed from the formatted lines, the logical lines and
				// the paragraph width before the final render.
				rect = textBox.GetTextRectWithSkipCode(lines,
					rtext.GetLogicalLines(0),
					rtext.GetParagraphSize(new GraphicsCache(g), rect.Width).Width,
					rect);
				rtext.Render(new GraphicsCache(g), rect);
			}

			public override void RenderReportInfo(ReportInfo reportInfo, IARControlSite controlSite, Graphics g, PointF offsetP)
			{
				// Unlike the other controls, ReportInfo has no separate inset, so an empty Text
				// falls back to the control's Name. Nothing is drawn beyond the background when
				// both are empty.
				var rect = new RectangleF(reportInfo.Location + new SizeF(offsetP), reportInfo.Size);
				var devRect = controlSite.ToDevice(rect);

				if (reportInfo.BackColor != Color.Transparent && reportInfo.BackColor != Color.Empty)
				{
					using (var backgroundBrush = new SolidBrush(reportInfo.BackColor))
					{
						g.FillRectangle(backgroundBrush, devRect);
					}
				}

				string Text = reportInfo.Text;
				if (string.IsNullOrEmpty(Text))
				{
					Text = reportInfo.Name;
				}

				if (string.IsNullOrEmpty(Text))
				{
					return;
				}

				var rtext = new RText(RText.NormalizeLineFeeds(Text), reportInfo.Font.ToGdi(), reportInfo.ForeColor);
				rtext.Alignment = reportInfo.Alignment;
				rtext.VertAlignment = reportInfo.VerticalAlignment;
				rtext.MultiLine = reportInfo.MultiLine;
				rtext.WrapMode = reportInfo.WrapMode;
				rtext.Kinsoku = reportInfo.Kinsoku;
				rtext.RightToLeft = reportInfo.RightToLeft;

				reportInfo.CompensateForBorder(out var xCompensation, out var yCompensation);
				// The inset uses PADDING times the compensation factors rather than dividing the
				// compensation by 72 as the text box does.
				rect.Inflate(-PADDING * xCompensation, -PADDING * yCompensation);

				rtext.FormatText(new GraphicsCache(g), rect.Width);

				var lines = rtext.GetLines();
				if (lines == null)
					lines = new string[0];

				// A single justified line is shown left-aligned; there is no TextJustify exception
				// here.
				if (lines.Length == 1 && rtext.Alignment == TextAlignment.Justified)
					rtext.Alignment = TextAlignment.Left;

				rtext.m_bFormatted = false;
				rtext.Render(new GraphicsCache(g), rect);
			}

			/// <summary>
			/// The graphics state is saved first because the check-mark helper changes
			/// SmoothingMode. Restoring at the end undoes that change.
			/// </summary>
			public override void RenderInputField(InputField inputField, IARControlSite controlSite, Graphics g,
				PointF offsetP)
			{
				var oldState = g.Save();
				var rect = new RectangleF(inputField.Location, inputField.Size);
				rect.Offset(offsetP);
				var devRect = controlSite.ToDevice(rect);
				
				// Draw background
				if (inputField.BackColor != Color.Transparent && inputField.BackColor != Color.Empty)
				{
					using (var backgroundBrush = new SolidBrush(inputField.BackColor))
					{
						g.FillRectangle(backgroundBrush, devRect);
					}
				}

				// Adjust rectangle inside border
				if (inputField.BorderStyle != InputBorderStyle.NoBorder)
				{
					// Border width in points shrinks the content rectangle, in inches, on every
					// side. Example: a 3.6 pt border insets it by 0.05 in.
					rect.Inflate(-inputField.BorderWidth / INCHTOPOINT, -inputField.BorderWidth / INCHTOPOINT);
				}

				if (inputField is InputFieldText inputFieldText && !string.IsNullOrEmpty(inputFieldText.Text))
				{
					// Text receives the inset rectangle still in inches, while the check mark
					// below receives it converted to device pixels.
					RenderTextInputField(inputFieldText, g, rect);
				}

				if (inputField is InputFieldCheckBox inputFieldCheckBox && inputFieldCheckBox.Checked)
				{
					RenderCheckBoxInputField(inputFieldCheckBox, g, controlSite.ToDevice(rect));
				}

				// The border is drawn last, over the full device rectangle, so the content does
				// not cover it. Pen width is the border width converted to pixels with DpiX: 1.5
				// pt at 96 DPI gives 2 px.
				if (inputField.BorderStyle != InputBorderStyle.NoBorder && inputField.BorderWidth != 0f &&
				    inputField.BorderColor != Color.Transparent && inputField.BorderColor != Color.Empty)
				{
					using (var pen = new Pen(inputField.BorderColor, inputField.BorderWidth / INCHTOPOINT * g.DpiX))
					{
						pen.DashStyle = InputFieldBorderStyleToDashStyle(inputField.BorderStyle);
						g.DrawRectangle(pen, devRect);
					}
				}
				g.Restore(oldState);
			}

			/// <summary>
			/// Created on first use and then reused for the life of this shared renderer.
			/// </summary>
			public override ITextMetricsProvider MetricsProvider => _metricsProvider ?? (_metricsProvider = GrapeCity.ActiveReports.Tools.WinCoreTools.GetRTextMetricsFactory().CreateMetricsProvider());

			private void RenderTextInputField(InputFieldText inputField, Graphics g, RectangleF bounds)
			{
				// Alignment is converted by matching the enum name case-insensitively. Enum.Parse
				// throws if an InputTextAlign name has no TextAlignment counterpart. Text is
				// always centered vertically.
				var rText = new RText(
					RText.NormalizeLineFeeds(inputField.Text),
					inputField.Font.ToGdi(),
					inputField.ForeColor)
				{
					Alignment = (TextAlignment) Enum.Parse(typeof(TextAlignment), inputField.Alignment.ToString(), true),
					VertAlignment = VerticalTextAlignment.Middle,
					MultiLine = inputField.MultiLine,
					WrapMode = inputField.MultiLine ? WrapMode.CharWrap : WrapMode.NoWrap
				};

				rText.FormatText(new GraphicsCache(g), bounds.Width);
				rText.m_bFormatted = false;
				rText.Render(new GraphicsCache(g), bounds);
			}

			private void RenderCheckBoxInputField(InputFieldCheckBox inputField, Graphics g, RectangleF bounds)
			{
				// Check size in points converted to pixels with DpiX, which is used for both axes.
				// Example: 12 pt at 96 DPI gives 16 px. Bounds smaller than that draw nothing.
				float checkSize = inputField.CheckSize / INCHTOPOINT * g.DpiX;
				if (bounds.Width < checkSize || bounds.Height < checkSize)
				{
					return;
				}

				var checkPoint = new PointF
				{
					X = bounds.Left + bounds.Width / 2f - checkSize / 2f,
					Y = bounds.Top + bounds.Height / 2f - checkSize / 2f
				};

				float XOffset = checkSize / 2f;
				float YOffset = checkSize / 3f;
				float border = checkSize / 5f;

				// The mark is two strokes through three points of a square centered in the bounds.
				// For a 16 px square at (x,y), the points are (x+3.2, y+8), (x+5.33, y+12.8) and
				// (x+12.8, y+3.2).
				PointF point1 = new PointF(checkPoint.X + border, checkPoint.Y + checkSize - XOffset);
				PointF point2 = new PointF(checkPoint.X + YOffset, checkPoint.Y + checkSize - border);
				PointF point3 = new PointF(checkPoint.X + checkSize - border, checkPoint.Y + border);

				// This changes SmoothingMode on the shared graphics; the caller's saved state is
				// what restores it.
				g.SmoothingMode = SmoothingMode.HighQuality;
				using (var pen = new Pen(inputField.ForeColor, 2))
				{
					g.DrawLine(pen, point1, point2);
					g.DrawLine(pen, point2, point3);
				}
			}

			/// <summary>
			/// Only Dashed produces a dash pattern. Every other style, including unknown values,
			/// draws solid.
			/// </summary>
			private DashStyle InputFieldBorderStyleToDashStyle(InputBorderStyle inputBorderStyle)
			{
				return inputBorderStyle switch
				{
					InputBorderStyle.Solid => DashStyle.Solid,
					InputBorderStyle.Dashed => DashStyle.Dash,
					_ => DashStyle.Solid
				};
			}

            /// <summary>
            /// Same RText pipeline as the text box, but with a text angle and without the rectangle
            /// recomputation step.
            /// </summary>
            public override void RenderLabel(Label label, IARControlSite controlSite, Graphics g, PointF offsetP)
			{
				var rect = new RectangleF(label.Location, label.Size);
				rect.Offset(offsetP);
				var devRect = controlSite.ToDevice(rect);

				if (label.BackColor != Color.Transparent && label.BackColor != Color.Empty)
				{
					using (var backgroundBrush = new SolidBrush(label.BackColor))
					{
						g.FillRectangle(backgroundBrush, devRect);
					}
				}

				if (string.IsNullOrEmpty(label.Text))
					return;

				var rText = new RText(RText.NormalizeLineFeeds(label.Text), label.Font.ToGdi(), label.ForeColor);
				rText.Padding = label.Padding.ToGdiPadding();
				rText.Alignment = label.Alignment;
				rText.TextJustify = label.TextJustify;
				rText.MultiLine = label.MultiLine;
				// in grid MinCondenseRate always 100 (it is not set in grid)
				if (label.MinCondenseRate == 100)
				{
					rText.VerticalText = label.VerticalText;
					// Angle is stored in tenths of a degree. Example: 900 becomes 90 degrees.
					rText.TextAngle = label.Angle / 10f;
				}
				rText.WrapMode = label.WrapMode;
				rText.Kinsoku = label.Kinsoku;
				rText.RightToLeft = label.RightToLeft;
				rText.CharacterSpacing = label.CharacterSpacing / INCHTOPOINT;
				rText.LineSpacing = label.LineSpacing / INCHTOPOINT;
				rText.VertAlignment = label.VerticalAlignment;

				label.CompensateForBorder(out var xCompensation, out var yCompensation);
				// Border compensation in points insets the rectangle in inches.
				rect.Inflate(-xCompensation / INCHTOPOINT, -yCompensation / INCHTOPOINT);

				rText.FormatText(new GraphicsCache(g), rect.Width);
				var lines = rText.GetLines() ?? new string[0];
				if (lines.Length == 1 &&
					rText.Alignment == TextAlignment.Justified &&
					label.TextJustify != TextJustify.Adjust)
					rText.Alignment = TextAlignment.Left;

				rText.m_bFormatted = false;
				rText.Render(new GraphicsCache(g), rect);
			}

			/// <summary>
			/// The check square and the text share one CheckAlignment. Its horizontal part sets the
			/// text alignment and its vertical part sets the vertical alignment. Text alignment is
			/// configured before layout, while wrap mode and kinsoku are set only just before
			/// rendering.
			/// </summary>
			public override void RenderCheckBox(CheckBox checkBox, IARControlSite controlSite, Graphics g, PointF offsetP)
			{
				var rect = new RectangleF(checkBox.Location, checkBox.Size);
				rect.Offset(offsetP);
				Rectangle devCtrlBounds = controlSite.ToDevice(rect);

				if (checkBox.BackColor != Color.Transparent && checkBox.BackColor != Color.Empty)
				{
					using (var backgroundBrush = new SolidBrush(checkBox.BackColor))
					{
						g.FillRectangle(backgroundBrush, devCtrlBounds);
					}
				}

				RText rText = null;
				if (!string.IsNullOrEmpty(checkBox.Text))
				{
					rText = new RText(RText.NormalizeLineFeeds(checkBox.Text), checkBox.Font.ToGdi(), checkBox.ForeColor);
					rText.Padding = checkBox.Padding.ToGdiPadding();

					switch (checkBox.CheckAlignment)
					{
						case ContentAlignment.TopLeft:
						case ContentAlignment.MiddleLeft:
						case ContentAlignment.BottomLeft:
							rText.Alignment = TextAlignment.Left;
							break;

						case ContentAlignment.TopRight:
						case ContentAlignment.MiddleRight:
						case ContentAlignment.BottomRight:
							rText.Alignment = TextAlignment.Right;
							break;

						case ContentAlignment.TopCenter:
						case ContentAlignment.MiddleCenter:
						case ContentAlignment.BottomCenter:
							rText.Alignment = TextAlignment.Center;
							break;
					}

					switch (checkBox.CheckAlignment)
					{
						case ContentAlignment.TopLeft:
						case ContentAlignment.TopRight:
						case ContentAlignment.TopCenter:

							rText.VertAlignment = VerticalTextAlignment.Top;
							break;

						case ContentAlignment.MiddleLeft:
						case ContentAlignment.MiddleRight:
						case ContentAlignment.MiddleCenter:

							rText.VertAlignment = VerticalTextAlignment.Middle;
							break;

						case ContentAlignment.BottomLeft:
						case ContentAlignment.BottomRight:
						case ContentAlignment.BottomCenter:

							rText.VertAlignment = VerticalTextAlignment.Bottom;
							break;
					}

					rText.MultiLine = true;
				}

				RectangleF ctrlBounds = default;
				RectangleF rTextBounds = default;
				RectangleF devCheckBounds;

				// Splits the control rectangle into the check square's bounds and the text bounds,
				// with a gap of 0.025 in between.
				checkBox.CalcContentAlignment(rect, checkBox.CheckAlignment,
					new SizeF(CHECKBOX_SIZE, CHECKBOX_SIZE),
					.25f / 10,
					ref ctrlBounds, ref rTextBounds);

				checkBox.CompensateForBorder(out var xCompensation, out var yCompensation);
				rTextBounds.Inflate(-xCompensation / INCHTOPOINT, -yCompensation / INCHTOPOINT);
				devCheckBounds = controlSite.ToDeviceF(ctrlBounds);

				// The square is drawn only if it fits inside the control in device pixels, which
				// avoids a box overflowing a tiny control.
				if (devCheckBounds.Width <= devCtrlBounds.Width && devCheckBounds.Height <= devCtrlBounds.Height)
				{
					using (var pen = new Pen(checkBox.ForeColor, 1))
					{
						g.DrawRectangle(pen,
							devCheckBounds.Left,
							devCheckBounds.Top,
							devCheckBounds.Width,
							devCheckBounds.Height);

						if (checkBox.Checked)
						{
							// draw check mark
							devCheckBounds.Inflate(-2, -2);
							for (int j = 0; j < 3; ++j)
							{
								var s = new Point((int)(1 + devCheckBounds.Left + devCheckBounds.Width / 3 - 2),
									3 + (int)(devCheckBounds.Bottom - 4 - 1 - j));
								var m = new Point((int)(1 + devCheckBounds.Left + devCheckBounds.Width / 3),
									3 + (int)(devCheckBounds.Bottom - 3 - j));
								var e = new Point(m.X + (int)devCheckBounds.Width / 2, m.Y - (int)devCheckBounds.Width / 2);
								g.DrawLine(pen, s, m);
								g.DrawLine(pen, m, e);
							}
						}
					}
				}

				if (rText != null)
				{
					rText.WrapMode = checkBox.WrapMode;
					rText.Kinsoku = checkBox.Kinsoku;
					rText.Render(new GraphicsCache(g), rTextBounds);
				}
			}
		}

		/// <summary>
		/// Draws text by building a StringFormatEx and handing it to a drawing canvas that works in
		/// twips, with fonts from the factory given at construction. OLE objects and custom
		/// controls are shown only as labeled white placeholders.
		/// </summary>
		private sealed class GcTextDesignTimeRenderer : DesignTimeRendererBase
		{
			private readonly IFontsFactory _fontsFactory;
			private readonly LineBreakingAlgorithm _lineBreaking;
			private ITextMetricsProvider _metricsProvider;

			/// <summary>
			/// Angles in tenths of a degree: 90, 180, 270 and 360 degrees.
			/// </summary>
			private int _quarterRadiusCircle = 900;
			private int _halfRadiusCircle = 1800;
			private int _threefourthsRadiusCircle = 2700;
			private int _radiusCircle = 3600;

			/// <summary>
			/// With no factory, the default design-time font factory is used. The line-breaking
			/// setting is read once here, while the metrics provider reads it again when it is
			/// first created.
			/// </summary>
			public GcTextDesignTimeRenderer(IFontsFactory fontsFactory = null)
			{
				_fontsFactory = fontsFactory ?? DesignTimeFontFactory.Instance;
				_lineBreaking = SettingsExtensions.LineBreaking;
			}

			public override void RenderOleObject(OleObject oleObject, IARControlSite controlSite, Graphics g, PointF offsetP)
			{
				var rect = new RectangleF(oleObject.Location, oleObject.Size);
				rect.Offset(offsetP);
				RectangleF devRect = controlSite.ToDeviceF(rect);
				g.FillRectangle(Brushes.White, devRect);
				if (oleObject.Class != null)
				{
					// Only the OLE class name is shown, in the default system font, over a white
					// box.
					g.DrawString("OLE: " + oleObject.Class, SystemFonts.DefaultFont, Brushes.Black, devRect, StringFormat.GenericDefault);
				}
			}

			public override void RenderCustomControl(CustomControl customControl, IARControlSite controlSite, Graphics g, PointF offsetP)
			{
				var rect = new RectangleF(customControl.Location, customControl.Size);
				rect.Offset(offsetP);
				var devRect = controlSite.ToDeviceF(rect);
				g.FillRectangle(Brushes.White, devRect);
				if (customControl.Type != null)
				{
					// Shows the wrapped type's assembly-qualified name when the type is known;
					// otherwise the box is left blank.
					g.DrawString(customControl.Type.AssemblyQualifiedName, SystemFonts.DefaultFont, Brushes.Black, devRect, StringFormat.GenericDefault);
				}
			}

            public override void RenderTextBox(TextBox textBox, IARControlSite controlSite, Graphics g, PointF offsetP)
			{
				var rect = new RectangleF(textBox.Location, textBox.Size);
				rect.Offset(offsetP);
				var devRect = controlSite.ToDevice(rect);

                if (textBox.BackColor != Color.Transparent && textBox.BackColor != Color.Empty)
				{
					using (var backgroundBrush = new SolidBrush(textBox.BackColor))
					{
						g.FillRectangle(backgroundBrush, devRect);
					}
				}

                if (string.IsNullOrEmpty(textBox.Text))
                {
                    return;
                }

				textBox.CompensateForBorder(out var xCompensation, out var yCompensation);
				// Border compensation and padding are both in points. They are applied in inches
				// and then scaled to pixels. Example: X 1 in plus a 7.2 pt left padding gives 1.1
				// in, which is 105.6 px at 96 DPI.
				rect.Inflate(-xCompensation / INCHTOPOINT, -yCompensation / INCHTOPOINT);

				var padding = textBox.Padding;
				rect = new RectangleF(
					(rect.X + padding.Left / INCHTOPOINT) * g.DpiX,
					(rect.Y + padding.Top / INCHTOPOINT) * g.DpiY, (rect.Width - padding.Horizontal / INCHTOPOINT) * g.DpiX,
					(rect.Height - padding.Vertical / INCHTOPOINT) * g.DpiY);

				var text = NormalizeLineFeeds(textBox.Text);

				var stringFormat = new StringFormatEx();
				// Justification mode is set only for justified text; other alignments keep the
				// format's default.
				if (textBox.Alignment == TextAlignment.Justified)
				{
					stringFormat.TextJustify = ConvertTextJustify(textBox.TextJustify);
				}
				stringFormat.Alignment = HorizAlignToStringAlign(textBox.Alignment);

				if (!textBox.MultiLine)
				{
					stringFormat.WrapMode = GrapeCity.ActiveReports.Drawing.WrapMode.NoWrap;
					// Single-line text is cut down to its leading blank lines plus the first
					// non-blank line.
					text = GetOneLineText(text);
				}
				else
				{
					stringFormat.WrapMode = ConvertWrapMode(textBox.WrapMode);
				}
				stringFormat.IsRightToLeft = textBox.RightToLeft;
				// Spacing in points becomes twips for the canvas. Example: 1.5 pt becomes 30
				// twips.
				stringFormat.CharacterSpacing = textBox.CharacterSpacing * TwipsPerPoint;
				stringFormat.LineSpacing = textBox.LineSpacing * TwipsPerPoint;
				stringFormat.LineAlignment = VertAlignToStringAlign(textBox.VerticalAlignment);
				if (textBox.MinCondenseRate == 100)
				{
					stringFormat.IsVertical = textBox.VerticalText;
				}

				GraphicsState oldState = g.Save();
				// Text is clipped to the unpadded device rectangle, so overflow never paints
				// outside the control.
				g.IntersectClip(devRect);
                DrawString(g, NormalizeLineFeeds(text), textBox.Font, textBox.ForeColor, stringFormat, rect);
				g.Restore(oldState);
			}

			public override void RenderReportInfo(
                ReportInfo reportInfo, IARControlSite controlSite, Graphics g, PointF offsetP)
			{
				var rect = new RectangleF(reportInfo.Location + new SizeF(offsetP), reportInfo.Size);
				var devRect = controlSite.ToDevice(rect);

				if (reportInfo.BackColor != Color.Transparent && reportInfo.BackColor != Color.Empty)
				{
					using (Brush backgroundBrush = new SolidBrush(reportInfo.BackColor))
					{
						g.FillRectangle(backgroundBrush, devRect);
					}
				}

				string text = reportInfo.Text;
				if (string.IsNullOrEmpty(text))
				{
					text = reportInfo.Name;
				}

				if (string.IsNullOrEmpty(text))
				{
					return;
				}

				// Unlike the text box and label, no padding is applied here. Only the border
				// compensation insets the rectangle before it is scaled to pixels.
				text = NormalizeLineFeeds(text);

				reportInfo.CompensateForBorder(out var xCompensation, out var yCompensation);
				rect.Inflate(-xCompensation / INCHTOPOINT, -yCompensation / INCHTOPOINT);
				rect = new RectangleF(rect.X * g.DpiX, rect.Y * g.DpiY, rect.Width * g.DpiX, rect.Height * g.DpiY);

				var stringFormat = new StringFormatEx();
				if (reportInfo.Alignment == TextAlignment.Justified)
				{
					// Justified report info always spreads lines with the None justify mode,
					// whatever the control's TextJustify.
					stringFormat.Alignment = StringAlignmentEx.Justify;
					stringFormat.TextJustify = GrapeCity.ActiveReports.Drawing.TextJustify.None;
				}
				else
				{
					stringFormat.Alignment =
						reportInfo.Alignment == TextAlignment.Left ? StringAlignmentEx.Near :
						reportInfo.Alignment == TextAlignment.Right ? StringAlignmentEx.Far :
						StringAlignmentEx.Center;
				}

				if (!reportInfo.MultiLine)
				{
					stringFormat.WrapMode = GrapeCity.ActiveReports.Drawing.WrapMode.NoWrap;
					text = GetOneLineText(text);
				}
				else
				{
					stringFormat.WrapMode =
						reportInfo.WrapMode == WrapMode.WordWrap ? GrapeCity.ActiveReports.Drawing.WrapMode.WordWrap :
						reportInfo.WrapMode == WrapMode.CharWrap ? GrapeCity.ActiveReports.Drawing.WrapMode.CharWrap :
						GrapeCity.ActiveReports.Drawing.WrapMode.NoWrap;
				}
				stringFormat.IsRightToLeft = reportInfo.RightToLeft;
				stringFormat.LineAlignment =
					reportInfo.VerticalAlignment == VerticalTextAlignment.Top ? StringLineAlignmentEx.Near :
					reportInfo.VerticalAlignment == VerticalTextAlignment.Bottom ? StringLineAlignmentEx.Far :
					StringLineAlignmentEx.Center;

				var oldState = g.Save();
				g.IntersectClip(devRect);
                DrawString(g, NormalizeLineFeeds(text), reportInfo.Font, reportInfo.ForeColor, stringFormat, rect);
				g.Restore(oldState);
			}

			public override void RenderInputField(InputField inputField, IARControlSite controlSite, Graphics g, PointF offsetP)
			{
				GraphicsState oldState = g.Save();
				var rect = new RectangleF(inputField.Location, inputField.Size);
				rect.Offset(offsetP);
				var devRect = controlSite.ToDevice(rect);

				// Draw background
				if (inputField.BackColor != Color.Transparent && inputField.BackColor != Color.Empty)
				{
					using (var backgroundBrush = new SolidBrush(inputField.BackColor))
					{
						g.FillRectangle(backgroundBrush, devRect);
					}
				}

				// Adjust rectangle inside border
				if (inputField.BorderStyle != InputBorderStyle.NoBorder)
				{
					rect.Inflate(-inputField.BorderWidth / INCHTOPOINT, -inputField.BorderWidth / INCHTOPOINT);
				}

				// The inset rectangle is converted to pixels before both helpers run, so text and
				// check mark share the same device-space bounds.
				rect = new RectangleF(rect.X * g.DpiX, rect.Y * g.DpiY, rect.Width * g.DpiX, rect.Height * g.DpiY);

				if (inputField is InputFieldText inputFieldText && !string.IsNullOrEmpty(inputFieldText.Text))
				{
					RenderTextInputField(inputFieldText, g, rect);
				}

				if (inputField is InputFieldCheckBox inputFieldCheckBox && inputFieldCheckBox.Checked)
				{
					RenderCheckBoxInputField(inputFieldCheckBox, g, rect);
				}

				if (inputField.BorderStyle != InputBorderStyle.NoBorder && inputField.BorderWidth != 0f &&
				    inputField.BorderColor != Color.Transparent && inputField.BorderColor != Color.Empty)
				{
					using (var pen = new Pen(inputField.BorderColor, inputField.BorderWidth / INCHTOPOINT * g.DpiX))
					{
						pen.DashStyle = InputFieldBorderStyleToDashStyle(inputField.BorderStyle);
						g.DrawRectangle(pen, devRect);
					}
				}

				g.Restore(oldState);
			}

			/// <summary>
			/// Created on first use over this renderer's font factory.
			/// </summary>
			public override ITextMetricsProvider MetricsProvider => _metricsProvider ?? (_metricsProvider = new TextMetricsProvider(_fontsFactory, new TextMetricsProvider.TextSettings { LineBreaking = SettingsExtensions.LineBreaking }));

			private void RenderTextInputField(InputFieldText inputField, Graphics g, RectangleF bounds)
			{
				// Same layout rules as the GDI+ version, always centered vertically, but the text
				// is cut to one line when MultiLine is off.
				var text = NormalizeLineFeeds(inputField.Text);
				var stringFormat = new StringFormatEx
				{
					Alignment = TextAlignmentToStringAlignmentEx(inputField.Alignment),
					LineAlignment = StringLineAlignmentEx.Center
				};

				if (!inputField.MultiLine)
				{
					stringFormat.WrapMode = GrapeCity.ActiveReports.Drawing.WrapMode.NoWrap;
					text = GetOneLineText(text);
				}
				else
				{
					stringFormat.WrapMode = GrapeCity.ActiveReports.Drawing.WrapMode.CharWrap;
				}

				DrawString(g, NormalizeLineFeeds(text), inputField.Font, inputField.ForeColor, stringFormat, bounds);
			}

			private void RenderCheckBoxInputField(InputFieldCheckBox inputField, Graphics g, RectangleF bounds)
			{
				// Identical geometry to the GDI+ helper. The bounds arrive in pixels, and the
				// check size is converted with DpiX.
				float checkSize = inputField.CheckSize / INCHTOPOINT * g.DpiX;
				if (bounds.Width < checkSize || bounds.Height < checkSize)
				{
					return;
				}

				var checkPoint = new PointF
				{
					X = bounds.Left + bounds.Width / 2f - checkSize / 2f,
					Y = bounds.Top + bounds.Height / 2f - checkSize / 2f
				};

				float XOffset = checkSize / 2f;
				float YOffset = checkSize / 3f;
				float border = checkSize / 5f;

				PointF point1 = new PointF(checkPoint.X + border, checkPoint.Y + checkSize - XOffset);
				PointF point2 = new PointF(checkPoint.X + YOffset, checkPoint.Y + checkSize - border);
				PointF point3 = new PointF(checkPoint.X + checkSize - border, checkPoint.Y + border);

				g.SmoothingMode = SmoothingMode.HighQuality;
				using (var pen = new Pen(inputField.ForeColor, 2))
				{
					g.DrawLine(pen, point1, point2);
					g.DrawLine(pen, point2, point3);
				}
			}

			/// <summary>
			/// Unknown alignments fall back to Near.
			/// </summary>
			private StringAlignmentEx TextAlignmentToStringAlignmentEx(InputTextAlign textAlignment)
			{
				return textAlignment switch
				{
					InputTextAlign.Left => StringAlignmentEx.Near,
					InputTextAlign.Center => StringAlignmentEx.Center,
					InputTextAlign.Right => StringAlignmentEx.Far,
					_ => StringAlignmentEx.Near
				};
			}

			private DashStyle InputFieldBorderStyleToDashStyle(InputBorderStyle inputBorderStyle)
			{
				return inputBorderStyle switch
				{
					InputBorderStyle.Solid => DashStyle.Solid,
					InputBorderStyle.Dashed => DashStyle.Dash,
					_ => DashStyle.Solid
				};
			}
			
			/// <summary>
			/// Draws label text, optionally rotated. Without an angle it matches the text box path.
			/// With an angle (and no condensing), it measures the text, places a rotated text box
			/// inside the control in device space, and swaps in a transform that rotates about that
			/// box's center. The saved state restores the original transform afterwards.
			/// </summary>
			public override void RenderLabel(Label label, IARControlSite controlSite, Graphics g, PointF offsetP)
			{
				var rect = new RectangleF(label.Location, label.Size);
				rect.Offset(offsetP);
				var devRect = controlSite.ToDevice(rect);

				if (label.BackColor != Color.Transparent && label.BackColor != Color.Empty)
				{
					using (var backgroundBrush = new SolidBrush(label.BackColor))
					{
						g.FillRectangle(backgroundBrush, devRect);
					}
				}

				if (string.IsNullOrEmpty(label.Text))
					return;

				label.CompensateForBorder(out var xCompensation, out var yCompensation);
				rect.Inflate(-xCompensation / INCHTOPOINT, -yCompensation / INCHTOPOINT);

				var padding = label.Padding;
				rect = new RectangleF(
					(rect.X + padding.Left / INCHTOPOINT) * g.DpiX,
					(rect.Y + padding.Top / INCHTOPOINT) * g.DpiY, (rect.Width - padding.Horizontal / INCHTOPOINT) * g.DpiX,
					(rect.Height - padding.Vertical / INCHTOPOINT) * g.DpiY);

				var text = NormalizeLineFeeds(label.Text);

				var stringFormat = new StringFormatEx();
				if (label.Alignment == TextAlignment.Justified)
				{
					stringFormat.TextJustify = ConvertTextJustify(label.TextJustify);
				}
				stringFormat.Alignment = HorizAlignToStringAlign(label.Alignment);

				if (!label.MultiLine)
				{
					stringFormat.WrapMode = GrapeCity.ActiveReports.Drawing.WrapMode.NoWrap;
					text = GetOneLineText(text);
				}
				else
				{
					stringFormat.WrapMode = ConvertWrapMode(label.WrapMode);
				}
				stringFormat.IsRightToLeft = label.RightToLeft;
				stringFormat.CharacterSpacing = label.CharacterSpacing * TwipsPerPoint;
				stringFormat.LineSpacing = label.LineSpacing * TwipsPerPoint;
				stringFormat.LineAlignment = VertAlignToStringAlign(label.VerticalAlignment);
				// Unlike the text box, vertical text is applied here regardless of the condense
				// rate.
				stringFormat.IsVertical = label.VerticalText;

				var oldState = g.Save();
				g.IntersectClip(devRect);
				var newRect = rect;
				var oldMatrix = g.Transform;
                
				// in grid MinCondenseRate always 100 (it is not set in grid)
                if (label.MinCondenseRate == 100 && label.Angle != 0)
				{
                    int angle = label.Angle;
                    if (label.VerticalText)
                    {
                        // Vertical text is rotated a further quarter turn back before
                        // normalization.
                        angle -= _quarterRadiusCircle;
                    }

                    // Normalizes into 0..3599 tenths. Example: Angle 450 with vertical text gives
                    // 450 − 900 = −450, and −450 % 3600 = −450, which wraps to 3150.
                    angle = angle % _radiusCircle;
                    if(angle < 0)
                    {
                        angle += _radiusCircle;
                    }

                    // The rectangle is swapped to height × width, and the measured text size is
                    // swapped too. Transforming SizeF(textHeight, textWidth) below swaps it back,
                    // so size1 is the text size in device units.
                    rect = new RectangleF(new PointF(rect.X, rect.Y), new SizeF(rect.Height, rect.Width));
                    var size = g.MeasureString(label.Text, label.Font.ToGdi());

                    var textWidth = size.Height;
                    var textHeight = size.Width;

                    var oe = oldMatrix.Elements;
                    var oldMatrix3x2 = new Matrix3x2(oe[0], oe[1], oe[2], oe[3], oe[4], oe[5]);

                    var rect1 = MatrixTransformer.Transform(oldMatrix3x2, rect);
					var size1 = MatrixTransformer.Transform(oldMatrix3x2, new SizeF(textHeight, textWidth));

                    // Thickness t and length w are each clamped to what the control holds,
                    // choosing axes by whether the text is vertical.
                    var t = label.VerticalText ? Math.Min(size1.Width, rect1.Width) : Math.Min(size1.Height, rect1.Height);
                    var w = label.VerticalText ? Math.Min(size1.Height, rect1.Height) : Math.Min(size1.Width, rect1.Width);

                    // Rotation by minus the angle in degrees, converted to radians. Example: 3150
                    // tenths gives −315 degrees.
                    var rot = Matrix3x2.CreateRotation((float)(-angle / 10f * Math.PI / 180));
                    var textBounds = MatrixTransformer.TransformToQuadrilateral(rot, new RectangleF(0, 0, w, t)).ToRect();

                    // The offsets use the raw label.Angle, not the normalized value, so their 180
                    // and 270 degree special cases match only those exact stored values.
                    var xAlign = GetXAlign(label.VerticalAlignment, label.Angle, rect1, textBounds);
                    var yAlign = GetYAlign(label.Alignment, label.Angle, rect1, textBounds);

                    // Centers the w × t rectangle inside its rotated bounding box, shifted by the
                    // alignment offsets from the control's device origin.
                    var x = rect1.Location.X + xAlign + textBounds.Width / 2f - w / 2f;
                    var y = rect1.Location.Y + yAlign + textBounds.Height / 2f - t / 2f;

                    var newT = new RectangleF(x, y, w, t);
                    var newTextBounds = newT;

                    // The placed rectangle is in device space and is mapped back through the
                    // inverse of the old transform to get drawing coordinates. It stays in device
                    // space if the transform cannot be inverted.
                    if (Matrix3x2.Invert(oldMatrix3x2, out var inv))
                    {
                        newTextBounds = MatrixTransformer.Transform(inv, newTextBounds);
                    }

                    var loc = new PointF(newT.X + newT.Width / 2f, newT.Y + newT.Height / 2f);

                    var translateToOrigin = Matrix3x2.CreateTranslation(-loc.X, -loc.Y);
                    var translateBack = Matrix3x2.CreateTranslation(loc.X, loc.Y);

                    newRect = newTextBounds;

                    // With System.Numerics row vectors, the left factor applies first: world
                    // coordinates go through the old transform to device space, then rotate about
                    // the text box's device center.
                    var rotationMatrix = oldMatrix3x2 *
                                         translateToOrigin *
                                         rot *
                                         translateBack;

                    oldMatrix = new Matrix(rotationMatrix.M11, rotationMatrix.M12, rotationMatrix.M21, rotationMatrix.M22,
						rotationMatrix.M31, rotationMatrix.M32);
                }

                // Assigned on every path; without rotation this just sets the unchanged transform
                // again.
                g.Transform = oldMatrix;
                DrawString(g, NormalizeLineFeeds(text), label.Font, label.ForeColor, stringFormat, newRect);
                g.Restore(oldState);
			}

			/// <summary>
			/// Offset along the control's rotated height for the vertical alignment. Bottom gives
			/// the full remaining space, except at exactly 1800, where Top takes that role. Middle
			/// gives half, and anything else gives 0. Example: height 100 with rotated width 40
			/// gives 60 for Bottom and 30 for Middle.
			/// </summary>
			private float GetXAlign(VerticalTextAlignment aligment, float angle, RectangleF controlBounds,
				RectangleF rotatedRectBounds)
			{
				float xAlign = 0;

				if (VerticalTextAlignment.Bottom == aligment && angle != _halfRadiusCircle || aligment == VerticalTextAlignment.Top && angle == _halfRadiusCircle)
				{
					xAlign = (controlBounds.Height - rotatedRectBounds.Width);
				}
                else if (VerticalTextAlignment.Middle == aligment)
                {
                    xAlign = (controlBounds.Height - rotatedRectBounds.Width) / 2;
                }

				return xAlign;
			}

			/// <summary>
			/// Same scheme for horizontal alignment against the rotated width. Right takes the full
			/// remaining space, except at exactly 2700, where Left takes it instead. Center gives
			/// half.
			/// </summary>
			private float GetYAlign(TextAlignment aligment, float angle, RectangleF controlBounds,
				RectangleF rotatedRectBounds)
			{
				float yAlign = 0;
				if (TextAlignment.Right == aligment && angle != _threefourthsRadiusCircle || aligment == TextAlignment.Left && angle == _threefourthsRadiusCircle)
				{
					yAlign = (controlBounds.Width - rotatedRectBounds.Height);
				}
                else if (TextAlignment.Center == aligment)
                {
                    yAlign = (controlBounds.Width - rotatedRectBounds.Height) / 2;
                }

				return yAlign;
			}

			public override void RenderCheckBox(CheckBox checkBox, IARControlSite controlSite, Graphics g, PointF offsetP)
			{
				var rect = new RectangleF(checkBox.Location, checkBox.Size);
				rect.Offset(offsetP);
				Rectangle devCtrlBounds = controlSite.ToDevice(rect);
				if (checkBox.BackColor != Color.Transparent && checkBox.BackColor != Color.Empty)
				{
					using (var backgroundBrush = new SolidBrush(checkBox.BackColor))
					{
						g.FillRectangle(backgroundBrush, devCtrlBounds);
					}
				}
				RectangleF ctrlBounds = default;
				RectangleF rTextBounds = default;
				checkBox.CalcContentAlignment(rect, checkBox.CheckAlignment,
					new SizeF(CHECKBOX_SIZE, CHECKBOX_SIZE),
					.25f / 10,
					ref ctrlBounds, ref rTextBounds);
				checkBox.CompensateForBorder(out var xCompensation, out var yCompensation);
				// Border compensation and padding in points inset the text bounds, which are then
				// scaled to pixels. The check square is positioned without padding.
				rTextBounds.Inflate(-xCompensation / INCHTOPOINT, -yCompensation / INCHTOPOINT);
				var padding = checkBox.Padding;
				rTextBounds = new RectangleF(
					(rTextBounds.X + padding.Left / INCHTOPOINT) * g.DpiX,
					(rTextBounds.Y + padding.Top / INCHTOPOINT) * g.DpiY, (rTextBounds.Width - padding.Horizontal / INCHTOPOINT) * g.DpiX,
					(rTextBounds.Height - padding.Vertical / INCHTOPOINT) * g.DpiY);
				RectangleF devCheckBounds = controlSite.ToDeviceF(ctrlBounds);
				if (devCheckBounds.Width <= devCtrlBounds.Width && devCheckBounds.Height <= devCtrlBounds.Height)
				{
					using (var pen = new Pen(checkBox.ForeColor, 1))
					{
						g.DrawRectangle(pen,
							devCheckBounds.Left,
							devCheckBounds.Top,
							devCheckBounds.Width,
							devCheckBounds.Height);

						if (checkBox.Checked)
						{
							// draw check mark
							devCheckBounds.Inflate(-2, -2);
							for (int j = 0; j < 3; ++j)
							{
								var s = new Point((int)(1 + devCheckBounds.Left + devCheckBounds.Width / 3 - 2),
									3 + (int)(devCheckBounds.Bottom - 4 - 1 - j));
								var m = new Point((int)(1 + devCheckBounds.Left + devCheckBounds.Width / 3),
									3 + (int)(devCheckBounds.Bottom - 3 - j));
								var e = new Point(m.X + (int)devCheckBounds.Width / 2, m.Y - (int)devCheckBounds.Width / 2);
								g.DrawLine(pen, s, m);
								g.DrawLine(pen, m, e);
							}
						}
					}
				}

				if (!string.IsNullOrEmpty(checkBox.Text))
				{
					var stringFormat = new StringFormatEx();

					switch (checkBox.CheckAlignment)
					{
						case ContentAlignment.TopLeft:
						case ContentAlignment.MiddleLeft:
						case ContentAlignment.BottomLeft:
							stringFormat.Alignment = StringAlignmentEx.Near;
							break;

						case ContentAlignment.TopRight:
						case ContentAlignment.MiddleRight:
						case ContentAlignment.BottomRight:
							stringFormat.Alignment = StringAlignmentEx.Far;
							break;

						case ContentAlignment.TopCenter:
						case ContentAlignment.MiddleCenter:
						case ContentAlignment.BottomCenter:
							stringFormat.Alignment = StringAlignmentEx.Center;
							break;
					}

					switch (checkBox.CheckAlignment)
					{
						case ContentAlignment.TopLeft:
						case ContentAlignment.TopRight:
						case ContentAlignment.TopCenter:

							stringFormat.LineAlignment = StringLineAlignmentEx.Near;
							break;

						case ContentAlignment.MiddleLeft:
						case ContentAlignment.MiddleRight:
						case ContentAlignment.MiddleCenter:

							stringFormat.LineAlignment = StringLineAlignmentEx.Center;
							break;

						case ContentAlignment.BottomLeft:
						case ContentAlignment.BottomRight:
						case ContentAlignment.BottomCenter:

							stringFormat.LineAlignment = StringLineAlignmentEx.Far;
							break;
					}

					stringFormat.WrapMode = checkBox.WrapMode == WrapMode.WordWrap ? GrapeCity.ActiveReports.Drawing.WrapMode.WordWrap :
						checkBox.WrapMode == WrapMode.CharWrap ? GrapeCity.ActiveReports.Drawing.WrapMode.CharWrap :
						GrapeCity.ActiveReports.Drawing.WrapMode.NoWrap;

					GraphicsState oldState = g.Save();
					// The text is clipped to the whole control, not to the text bounds, so it may
					// run into the check area.
					g.IntersectClip(devCtrlBounds);
					DrawString(g, NormalizeLineFeeds(checkBox.Text), checkBox.Font, checkBox.ForeColor, stringFormat, rTextBounds);
					g.Restore(oldState);
				}
			}

            /// <summary>
            /// Keeps every leading blank or whitespace-only line and stops after the first
            /// non-blank one, joining them without separators. Example: "\n  \nabc\ndef" becomes "
            /// abc". Text made only of blank lines comes back with its line feeds removed.
            /// </summary>
            private static string GetOneLineText(string text)
			{
				if (text.Contains("\n"))
				{
					var sb = new StringBuilder();
					var lines = text.Split(new[] {'\n'});
					foreach (var line in lines)
					{
						sb.Append(line);
						if (!string.IsNullOrWhiteSpace(line))
						{
							break;
						}
					}

					text = sb.ToString();
				}

				return text;
			}

            /// <summary>
            /// Converts CRLF and lone CR to LF and returns the input unchanged when it has no line
            /// breaks. Applying it twice is harmless. Example: "a\r\nb\rc" becomes "a\nb\nc".
            /// </summary>
            public static string NormalizeLineFeeds(string inputString)
			{
				if (string.IsNullOrEmpty(inputString) || inputString.IndexOfAny(new[] {'\n', '\r'}) < 0)
					return inputString;

				return inputString.Replace("\r\n", "\n").Replace("\r", "\n");
			}

			/// <summary>
			/// Middle, and any unknown value, maps to Center.
			/// </summary>
			private static StringLineAlignmentEx VertAlignToStringAlign(VerticalTextAlignment vertAlign)
			{
				return vertAlign == VerticalTextAlignment.Top ? StringLineAlignmentEx.Near :
					vertAlign == VerticalTextAlignment.Bottom ? StringLineAlignmentEx.Far :
					StringLineAlignmentEx.Center;
			}

			/// <summary>
			/// Left, and any unknown value, maps to Near.
			/// </summary>
			private static StringAlignmentEx HorizAlignToStringAlign(TextAlignment alignment)
			{
				return alignment == TextAlignment.Center ? StringAlignmentEx.Center :
					alignment == TextAlignment.Right ? StringAlignmentEx.Far :
					alignment == TextAlignment.Justified ? StringAlignmentEx.Justify :
					StringAlignmentEx.Near;
			}

			/// <summary>
			/// Values other than Distribute and Adjust map to None.
			/// </summary>
			private static GrapeCity.ActiveReports.Drawing.TextJustify ConvertTextJustify(
				TextJustify textJustify)
			{
				return textJustify == TextJustify.Distribute ? GrapeCity.ActiveReports.Drawing.TextJustify.Distribute :
					textJustify == TextJustify.Adjust ? GrapeCity.ActiveReports.Drawing.TextJustify.Adjust :
					GrapeCity.ActiveReports.Drawing.TextJustify.None;
			}

			/// <summary>
			/// Values other than word and character wrap map to NoWrap.
			/// </summary>
			private static Drawing.WrapMode ConvertWrapMode(
				WrapMode wrapMode)
			{
				return wrapMode == WrapMode.WordWrap ? GrapeCity.ActiveReports.Drawing.WrapMode.WordWrap :
					wrapMode == WrapMode.CharWrap ? GrapeCity.ActiveReports.Drawing.WrapMode.CharWrap :
					GrapeCity.ActiveReports.Drawing.WrapMode.NoWrap;
			}

			/// <summary>
			/// Draws the text into the given device rectangle using the graphics' current transform.
			/// </summary>
			private void DrawString(Graphics graphics, string text, Font font, Color color, StringFormatEx format, RectangleF outRect)
			{
				// Converts the device-pixel rectangle to twips for the canvas. Example: 96 px at
				// 96 DPI becomes 1440 twips.
				var rect = new RectangleF(outRect.X * TwipsPerInch / graphics.DpiX, outRect.Y * TwipsPerInch / graphics.DpiY,
					outRect.Width * TwipsPerInch / graphics.DpiX, outRect.Height * TwipsPerInch / graphics.DpiY);
				var fontDecoration = FontDecoration.None;

				if ((font.Style & FontStyle.Underline) != 0)
				{
					fontDecoration |= FontDecoration.Underline;
				}

				if ((font.Style & FontStyle.Strikethrough) != 0)
				{
					fontDecoration |= FontDecoration.Strikethrough;
				}

				// Prefers the font's original name when one is recorded. Style flags are split
				// into italic, bold and a decoration mask for underline and strikethrough.
				var fontInfo = new FontInfo(!string.IsNullOrEmpty(font.OriginalFontName) ? font.OriginalFontName : font.Name,
					font.SizeInPoints,
					(font.Style & FontStyle.Italic) != 0 ? GrapeCity.ActiveReports.Drawing.FontStyle.Italic : GrapeCity.ActiveReports.Drawing.FontStyle.Normal,
					(font.Style & FontStyle.Bold) != 0 ? GrapeCity.ActiveReports.Drawing.FontWeight.Bold : GrapeCity.ActiveReports.Drawing.FontWeight.Normal,
					fontDecoration
				);

				try
				{
					DrawStringUsingCanvas(graphics, _fontsFactory, _lineBreaking, text, fontInfo, color, format, rect);
				}
				catch (Exception)
				{
					// Some fonts throw an exception when they are used for drawing on a graphics with transform set.
					// Fallback to more primitive bitmap-based drawing in this case.
					DrawStringDirectly(graphics, _fontsFactory, _lineBreaking, text, fontInfo, color, format, rect);
				}
			}

			/// <summary>
			/// Draws a string through a drawing canvas created over the graphics.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			private static void DrawStringUsingCanvas(Graphics graphics, IFontsFactory fontsFactory,
				LineBreakingAlgorithm lineBreaking, string text, FontInfo fontInfo, Color color,
				StringFormatEx format, RectangleF rect)
			{
				// The canvas draws straight onto the graphics, so its current transform and clip
				// apply. TrueType hinting is used only when the configuration enables it.
				var canvas = GraphicsCanvasFactory.Create(graphics, fontsFactory, new GraphicsCanvasFactory.CanvasSettings
				{
					ImageConverterService = ImageConverterService.InstanceViewer,
					LineBreaking = lineBreaking,
					FontHinting = GlobalServices.Instance.EnsureConfigurationManager(null).IsTrueTypeFontHinting() ? FontHinting.TrueType : FontHinting.None
				});

				using (var brush = canvas.CreateSolidBrush(color))
				{
					canvas.DrawString(text, fontInfo, brush, rect, format);
				}
			}

			/// <summary>
			/// Draws a string onto a temporary bitmap and then draws that bitmap onto the graphics.
			/// </summary>
			private static void DrawStringDirectly(Graphics graphics, IFontsFactory fontsFactory,
				LineBreakingAlgorithm lineBreaking, string value, FontInfo fontInfo, Color color,
				StringFormatEx format, RectangleF rect)
			{
				// get scale of graphics
				var matr = graphics.Transform.Elements;
				// These are the scale factors the current transform applies along each axis,
				// computed as the lengths of its matrix rows.
				var angleX = (float)Math.Sqrt(matr[0] * matr[0] + matr[2] * matr[2]);
				var angleY = (float)Math.Sqrt(matr[1] * matr[1] + matr[3] * matr[3]);

				// Size of the text rectangle in device pixels after scaling. Example: 1440 × 720
				// twips at 96 DPI with scale 2 gives 192 × 96.
				float width = rect.Width * angleX * graphics.DpiX / TwipsPerInch;
				float height = rect.Height * angleY * graphics.DpiY / TwipsPerInch;

				// Text less than half a pixel high or wide is skipped.
				if (height < .5 || width < .5)
				{
					return;
				}

				// proper determine of width prevent clipping text by ENDS of square
				width += Math.Max(1, (int) Math.Ceiling(angleX));
				// Rounded up to whole pixels. Example: a width of 192 plus the extra 2 gives 194.
				var k = (int) Math.Ceiling(width);
				var i = (int) Math.Ceiling(height);

				// The bitmap's DPI is multiplied by the scale, so twip coordinates on its canvas
				// land at the scaled pixel density.
				using (var tempBmp = new GcBitmap(k, i, false, graphics.DpiX * angleX, graphics.DpiY * angleY))
				{
					tempBmp.ApplyLicenseKey("YOUR-LICENSE-KEY");
					using (var gtemp = tempBmp.CreateGraphics(Color.Transparent))
					{
						// The temporary surface is cleared to transparent and drawn with aliasing,
						// so only the glyph pixels carry color.
						gtemp.Renderer.Aliased = true;

						var canvas = new GraphicsCanvas(gtemp, fontsFactory,
							new GraphicsCanvas.CanvasSettings
							{
								LineBreaking = lineBreaking
							});

						gtemp.FillRectangle(new System.Drawing.Rectangle(0, 0, k, i), Color.Transparent);


						using (var brush = canvas.CreateSolidBrush(color))
						{
							// Text is drawn at the bitmap origin using only the rectangle's size
							// in twips.
							canvas.DrawString(value, fontInfo, brush, new RectangleF(0, 0, rect.Width, rect.Height), format);
						}
					}
					// The bitmap is encoded as PNG into memory and decoded as a System.Drawing
					// image, which is how it reaches the GDI+ graphics.
					var ms = new MemoryStream();
					tempBmp.SaveAsPng(ms);
					ms.Position = 0;
					using (Image tempImage = Image.FromStream(ms))
					{
						// Converts back to unscaled pixels using DpiX on both axes. The graphics'
						// own transform then applies the scale again when the image is drawn.
						var rectImage = new RectangleF(rect.X * graphics.DpiX / TwipsPerInch, rect.Y * graphics.DpiX / TwipsPerInch,
							rect.Width * graphics.DpiX / TwipsPerInch, rect.Height * graphics.DpiX / TwipsPerInch);
						graphics.DrawImage(tempImage, rectImage);
					}
				}
			}
		}
	}
}
