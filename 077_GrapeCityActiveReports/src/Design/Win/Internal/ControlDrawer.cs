/*
 * Draws report controls onto a System.Drawing Graphics for the designer surface. The Draw
 * extension picks a renderer by compatibility mode: a GDI renderer that lays out text with RText,
 * or a canvas renderer that draws text through an IDrawingCanvas and a fonts factory. The private
 * Draw overload then dispatches on the control's runtime type to the matching IControlRenderer
 * method. The abstract base holds drawing shared by both renderers (rich text, subreport, shape,
 * picture, chart, barcode), and each subclass supplies its own text, label, checkbox, OLE, custom
 * control and input field drawing. Methods offset the control's inch-based bounds by the given
 * location, convert them to device pixels through the site, and usually save and restore graphics
 * state around clipping.
 */
using BorderLineHelper = GrapeCity.ActiveReports.Design.Win.Internal.GraphicsDrawingExtensions;
using GdiConverter = GrapeCity.ActiveReports.Design.Win.Internal.GdiConversionExtensions;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;

using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Document;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Win;
using GrapeCity.ActiveReports.Win.Services;

using ContentAlignment = System.Drawing.ContentAlignment;
using FontStyle = GrapeCity.ActiveReports.Drawing.FontStyle;
using WrapMode = GrapeCity.ActiveReports.Drawing.WrapMode;
using TextJustify = GrapeCity.ActiveReports.Drawing.TextJustify;
using Section = GrapeCity.ActiveReports.Document.Section;
using Gdi = GrapeCity.ActiveReports.Drawing.Gdi;
using TargetDeviceKind = GrapeCity.ActiveReports.PageReportModel.TargetDeviceKind;
using GcBitmap = GrapeCity.Documents.Imaging.GcBitmap;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using TextAlignment = global::GrapeCity.ActiveReports.Document.Section.TextAlignment;
	using VerticalTextAlignment = global::GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment;
	//! This class is for internal use only or it can be changed or removed in the future.
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal static class ControlDrawer
	{
		/// <summary>
		/// Shared GDI renderer instance; its only state is a metrics provider it creates lazily and
		/// then reuses for every later call.
		/// </summary>
		private static readonly IControlRenderer GdiRenderer = new GdiControlRenderer();
		/// <summary>
		/// Shared canvas renderer; passing null makes its constructor fall back to
		/// FontsFactoryProvider.Instance.
		/// </summary>
		private static readonly IControlRenderer GcRenderer = new CanvasControlRenderer(null);

		internal static void Draw(this ARControl control, IARControlSite site, Graphics g, PointF loc, CompatibilityModes compatibilityMode, IFontResolver fontResolver)
		{
#pragma warning disable 618
			// Only CompatibilityModes.GDI uses the GDI renderer. Every other mode,
			// CrossPlatform included, starts with the shared canvas renderer that uses the default
			// fonts factory.
			var renderer = compatibilityMode == CompatibilityModes.GDI ? GdiRenderer : GcRenderer;
#pragma warning restore 618
			// A CrossPlatform call with a font resolver gets a new renderer wrapping that
			// resolver, so its lazily built metrics provider lives only for this call. With a null
			// resolver the shared canvas renderer is kept.
			if (compatibilityMode == CompatibilityModes.CrossPlatform)
			{
				// Without a resolver, CrossPlatform draws with the same fonts factory as every
				// other non-GDI mode.
				if (fontResolver != null)
					renderer = new CanvasControlRenderer(new CustomFontsFactory(fontResolver));
			}
			// Hands off to the private overload, which picks the Render method from the control's
			// type.
			control.Draw(site, g, loc, renderer);
		}

		/// <summary>
		/// Cases are tested in order and the first matching type wins, so a listed type that
		/// derives from another listed type must sit above it. A control whose type matches no case
		/// draws nothing.
		/// </summary>
		private static void Draw(this ARControl control, IARControlSite site, Graphics graph, PointF loc, IControlRenderer renderer)
		{
			switch (control)
			{
				case Barcode barcode:
					renderer.RenderBarcode(barcode, site, graph, loc);
					break;
				case ChartControl chart:
					renderer.RenderChart(chart, site, graph, loc);
					break;
				case CheckBox checkbox:
					renderer.RenderCheckBox(checkbox, site, graph, loc);
					break;
				case CustomControl customCtl:
					renderer.RenderCustomControl(customCtl, site, graph, loc);
					break;
				case Label label:
					renderer.RenderLabel(label, site, graph, loc);
					break;
				case OleObject ole:
					renderer.RenderOleObject(ole, site, graph, loc);
					break;
				case Picture picture:
					renderer.RenderPicture(picture, site, graph, loc);
					break;
				case ReportInfo reportInfo:
					renderer.RenderReportInfo(reportInfo, site, graph, loc);
					break;
				case Shape shape:
					renderer.RenderShape(shape, site, graph, loc);
					break;
				case SubReport subReport:
					renderer.RenderSubReport(subReport, site, graph, loc);
					break;
				case TextBox textBox:
					renderer.RenderTextBox(textBox, site, graph, loc);
					break;
				case RichTextBox richTextBox:
					renderer.RenderRTB(richTextBox, site, graph, loc);
					break;
				case InputField inputField:
					renderer.RenderInputField(inputField, site, graph, loc);
					break;
			}
		}

		/// <summary>
		/// Used to turn inch values into twips for the canvas text and barcode code. For example, 1
		/// inch becomes 1440 twips.
		/// </summary>
		private const float TwipsPerInch = 1440f;
		/// <summary>
		/// Scales character and line spacing, given in points, into twips for StringFormatEx. For
		/// example, 2 points becomes 40.
		/// </summary>
		private const float TwipsPerPoint = 20f;

		/// <summary>
		/// Edge length in inches of the square check box that CalcContentAlignment reserves inside
		/// a CheckBox control.
		/// </summary>
		private const float CHECKBOX_SIZE = 0.125f;

		/// <summary>
		/// Dividing a point value by this gives inches. For example, a 1.5 pt border is 1.5 / 72 ≈
		/// 0.0208 inch.
		/// </summary>
		private const float INCHTOPOINT = 72f; //inch/point

		// one point in inches, used to shrink a rectangle by the border width
		private const float PADDING = 1 / INCHTOPOINT;

		/// <summary>
		/// Holds the drawing code that does not depend on the text engine. Subclasses provide the
		/// text-based controls and the metrics provider that the HTML rich text path needs.
		/// </summary>
		private abstract class BaseControlRenderer : IControlRenderer
		{
			public abstract void RenderOleObject(OleObject ole, IARControlSite controlSite, Graphics graph, PointF offset);
			public abstract void RenderCustomControl(CustomControl customCtl, IARControlSite controlSite, Graphics graph, PointF offset);
			public abstract void RenderTextBox(TextBox textBox, IARControlSite site, Graphics graph, PointF loc);
			public abstract void RenderCheckBox(CheckBox checkbox, IARControlSite site, Graphics graph, PointF offset);
			public abstract void RenderReportInfo(ReportInfo reportInfo, IARControlSite site, Graphics graph, PointF loc);
			public abstract void RenderLabel(Label label, IARControlSite site, Graphics graph, PointF offset);
			public abstract void RenderInputField(InputField inputField, IARControlSite site, Graphics graph, PointF offset);
			/// <summary>
			/// Consumed by RenderRTBHtml when it builds the GraphicsRenderContext for the HTML
			/// item.
			/// </summary>
			public abstract ITextMetricsProvider MetricsProvider { get; }

			/// <summary>
			/// Draws the HTML form of a rich text box. It clips to the control, undoes the device
			/// translation of the Graphics, and instead stores the absolute position in
			/// HtmlItem.Location in twips. The item is then drawn through a canvas that works in
			/// inches. The caller's saved state is restored in finally, so the clip and translation
			/// changes never leak out, even if drawing throws.
			/// </summary>
			private void RenderRTBHtml(RichTextBox richTextBox, Graphics g, Rectangle proj, PointF locDoc, GraphicsState graphicsState)
			{
				//EnsureMeasured method is required to get item height for proper visualizing in .net Core environment.
				richTextBox.EnsureMeasured();
				try
				{
					g.IntersectClip(proj); // clip control area
										   // no way to get back translated dc position, use matrix (we can predict rotation 180 grad)
					var pos = g.Transform;
					var el = pos.Elements;
					// Dividing each offset by the matching scale element cancels the translation
					// in the scaled space. This works only while the matrix has no shear; a sign
					// flip (180 degree rotation) is handled because the element carries the sign.
					g.TranslateTransform(-pos.OffsetX / el[0], -pos.OffsetY / el[3]);
					// Converts the removed pixel offset back to inches, adds the document
					// location, and scales to twips. For example, OffsetX 96, scale 1 at 96 dpi
					// with locDoc.X 0.5 gives (1 + 0.5) × 1440 = 2160.
					richTextBox.HtmlItem.Location = new PointF(((pos.OffsetX / (g.DpiX * el[0])) + locDoc.X) * TwipsPerInch, ((pos.OffsetY / (g.DpiY * el[3])) + locDoc.Y) * TwipsPerInch);
					// The canvas works in inches and uses the global fonts and export image
					// converter, matching the twip-based location set above.
					var canvas = Gdi.GraphicsCanvasFactory.Create(g, GlobalFonts.Fonts, new Gdi.GraphicsCanvasFactory.CanvasSettings
					{
						GraphicsUnit = GraphicsUnit.Inch,
						ImageConverterService = ImageConverterService.InstanceExport,
						LineBreaking = SettingsExtensions.LineBreaking
					});
					richTextBox.HtmlItem.Draw(new GraphicsRenderContext(
						new TargetDevice(
							TargetDeviceKind.All,
							InteractivityType.BuiltinHyperlinks,
							null,
							false,
							false),
						canvas,
						MetricsProvider,
						RenderersFactory.Instance,
						null,
						null,
						true,
						true,
						true)
					);
					(canvas as IDisposable)?.Dispose();
				}
				finally
				{
					// Restores the state saved by RenderRTB, which also drops the clip and the
					// translation applied above.
					g.Restore(graphicsState);
				}
			}
			/// <summary>
			/// Draws RTF content in one of two ways. The PNG path renders the RTF to a bitmap sized
			/// from the device rectangle and draws it at the rectangle's top-left corner. The other
			/// path asks the DDWord renderer to draw directly at the document location. If DDWord
			/// is null, nothing beyond the background appears.
			/// </summary>
			private void RenderRTBRtf(RichTextBox richTextBox, Graphics g, Rectangle proj, PointF locDoc, GraphicsState graphicsState)
			{
				try
				{
					g.IntersectClip(proj); // clip control area
					// The state is restored in finally, so a failure while rendering leaves the
					// Graphics as the caller saved it.
					if (richTextBox.RtfRenderingType == RichTextRenderingType.PNG)
					{
						// The width and height are passed in inches, computed as pixels divided by
						// dpi. For example, a 192 px wide rectangle at 96 dpi is 2 inches.
						using var strm = new MemoryStream(RichTextService.Instance.RenderBitmap(richTextBox.RTF, proj.Width / g.DpiX, true, 0, proj.Height / g.DpiY, g.DpiY).Data);
						// The decoded image and its stream are disposed when the block ends, after
						// DrawImage has used them.
						using var bmp = Image.FromStream(strm, false, false);
						g.DrawImage(bmp, proj.Location);
					}
					else
					{
						if (richTextBox.DDWord != null)
						{
							// The multiline flag is copied onto the renderer just before drawing,
							// so it always matches the control's current setting.
							richTextBox.DDWord!.Multiline = richTextBox.Multiline;
							((IRichTextRenderer)richTextBox.DDWord!).Render(g, locDoc, richTextBox.Width, 0, richTextBox.Height);
						}
					}
				}
				finally
				{
					g.Restore(graphicsState);
				}
			}
			/// <summary>
			/// Rich text drawing order: the background is filled on the full device rectangle first
			/// and outside the saved state. An HTML item then takes priority. The RTF path runs
			/// only in GDI compatibility mode; any other mode with no HTML item shows just the
			/// background.
			/// </summary>
			public void RenderRTB(RichTextBox richTextBox, IARControlSite site, Graphics g, PointF loc)
			{
				RectangleF documentBounds = new RectangleF(richTextBox.Location, richTextBox.Size);
				documentBounds.Offset(loc);
				// proj covers the whole control including its border and serves as both the fill
				// area and the clip.
				Rectangle proj = site.ToDevice(documentBounds);
				// get document area excluding borders
				richTextBox.CompensateForBorder(out var dx, out var dy);
				// dx and dy are border widths in points, and PADDING is one point in inches. For
				// example, dx = 2 shrinks each side by 2/72 inch, so the width drops by 4/72 inch.
				documentBounds.Inflate(-PADDING * dx, -PADDING * dy);
				PointF locDoc = documentBounds.Location;
				if (richTextBox.BackColor != Color.Transparent
				 && richTextBox.BackColor != Color.Transparent
				 && richTextBox.BackColor != Color.Empty)
				{
					g.FillRectangle(new SolidBrush(richTextBox.BackColor), proj);
				}
				// Saved after the background fill so that both helpers restore to this point in
				// their finally blocks.
				var graphicsState = g.Save();
				if (richTextBox.HtmlItem != null)
				{
					RenderRTBHtml(richTextBox, g, proj, locDoc, graphicsState);
				}
#pragma warning disable 618
				else if (richTextBox.CompatibilityMode == CompatibilityModes.GDI)
				{
					RenderRTBRtf(richTextBox, g, proj, locDoc, graphicsState);
				}
#pragma warning restore 618
			}

			/// <summary>
			/// Draws a placeholder showing only the subreport's name in 10 pt Arial, with an
			/// ellipsis when the name does not fit. Nothing is drawn when ReportName is null or
			/// empty.
			/// </summary>
			public void RenderSubReport(SubReport subReport, IARControlSite site, Graphics g, PointF loc)
			{
				if (string.IsNullOrEmpty(subReport.ReportName))
					return;

				var documentBounds = new RectangleF(subReport.Location, subReport.Size);
				documentBounds.Offset(loc);
				// get document area excluding borders
				subReport.CompensateForBorder(out var dx, out var dy);
				documentBounds.Inflate(-PADDING * dx, -PADDING * dy);

				using Font font = new Font("Arial", 10f, System.Drawing.FontStyle.Regular);
				using var stringFormat = new StringFormat(StringFormat.GenericTypographic);
				stringFormat.Trimming = StringTrimming.EllipsisCharacter;
				// The bounds are scaled from inches to pixels by the Graphics dpi directly rather
				// than through the site. For example, 1.5 inch at 96 dpi is 144 px.
				g.DrawString(subReport.ReportName, font, SystemBrushes.ControlText,
					new RectangleF(documentBounds.X * g.DpiX, documentBounds.Y * g.DpiY, documentBounds.Width * g.DpiX, documentBounds.Height * g.DpiY),
					stringFormat);
			}

			/// <summary>
			/// Draws a rectangle, rounded rectangle or ellipse: a fill first, then an outline on
			/// top. Corner radii are given in inches and converted to pixels per corner.
			/// </summary>
			public void RenderShape(Shape shape, IARControlSite site, Graphics g, PointF loc)
			{
				var documentBounds = new RectangleF(shape.Location, shape.Size);
				documentBounds.Offset(loc);
				var proj = site.ToDevice(documentBounds);

				// The pen width is half the line weight in pixels, clamped to at least 1. For
				// example, 3 pt at 96 dpi gives 1.5 / 72 × 96 = 2 px, and 1 pt gives 0.66, which
				// truncates to 0 and is raised to 1.
				var lineWeight = Math.Max(1, PointsToPixels((shape.LineWeight) / 2, g.DpiY));
				// A fill happens even with a transparent BackColor whenever the background style
				// is not Solid, so a gradient or pattern that uses BackColor2 still shows.
				if (shape.BackColor != Color.Transparent || shape.BackgroundStyle != SectionReportModel.BackgroundStyle.Solid)
				{
					var brush = BorderLineHelper.CreateBrush(
						g,
						shape.BackgroundStyle,
						GdiConverter.ToGdi(shape.BackgroundPattern),
						shape.GradientStyle,
						proj,
						shape.BackColor,
						shape.BackColor2);

					// A style not listed here fills nothing, but the brush is still disposed
					// below.
					switch (shape.Style)
					{
						case ShapeType.Rectangle:
							g.FillRectangle(brush, proj);
							break;
						case ShapeType.RoundRect:
							BorderLineHelper.FillRound(g, proj, brush,
								InchsToPixels(shape.RectRadiusTL, g.DpiX),
								InchsToPixels(shape.RectRadiusTR, g.DpiX),
								InchsToPixels(shape.RectRadiusBR, g.DpiX),
								InchsToPixels(shape.RectRadiusBL, g.DpiX));
							break;
						case ShapeType.Ellipse:
							g.FillEllipse(brush, proj);
							break;
					}
					// Disposed by hand because the brush comes from the helper rather than a using
					// declaration.
					brush.Dispose();
				}

				if (shape.LineStyle != LineStyle.Transparent)
				{
					using var pen = new Pen(shape.LineColor, lineWeight);
					switch (shape.Style)
					{
						case ShapeType.Rectangle:
							// A plain rectangle goes through the rounded helper with zero radii,
							// so double-line styles are handled in one place.
							BorderLineHelper.DrawRoundWithDoubleLine(g, proj, pen, (int)shape.LineStyle, 0, 0, 0, 0);
							break;
						case ShapeType.RoundRect:
							BorderLineHelper.DrawRoundWithDoubleLine(g, proj, pen, (int)shape.LineStyle,
								InchsToPixels(shape.RectRadiusTL, g.DpiX),
								InchsToPixels(shape.RectRadiusTR, g.DpiX),
								InchsToPixels(shape.RectRadiusBR, g.DpiX),
								InchsToPixels(shape.RectRadiusBL, g.DpiX));
							break;
						case ShapeType.Ellipse:
							BorderLineHelper.DrawEllipseDoubleLine(g, proj, pen, (int)shape.LineStyle);
							break;
					}
				}
			}

			/// <summary>
			/// Null counts as zero, and the fraction is truncated. For example, 0.1 inch at 96 dpi
			/// gives 9.6, which becomes 9.
			/// </summary>
			private static int InchsToPixels(float? sz, float dpi)
			{
				return (int)((sz ?? 0f) * dpi);
			}

			/// <summary>
			/// Converts points to pixels through inches. For example, 36 pt at 96 dpi gives 0.5 ×
			/// 96 = 48.
			/// </summary>
			private static int PointsToPixels(float? sz, float dpi)
			{
				return (int)((sz ?? 0f) / INCHTOPOINT * dpi);
			}

			/// <summary>
			/// Uses float device bounds so that PictureRenderer can place the image without integer
			/// rounding.
			/// </summary>
			public void RenderPicture(Picture picture, IARControlSite controlSite, Graphics graph, PointF offset)
			{
				var documentBounds = new RectangleF(picture.Location, picture.Size);
				documentBounds.Offset(offset);
				var controlBounds = controlSite.ToDeviceF(documentBounds);
				PictureRenderer.DrawContent(graph, controlBounds, picture);
			}

			/// <summary>
			/// Draws the chart clipped to its device rectangle with antialiasing. The clip is
			/// cloned and the smoothing mode captured separately from Save, then each is put back
			/// in reverse order and the cloned region is disposed.
			/// </summary>
			public void RenderChart(ChartControl chart, IARControlSite controlSite, Graphics graph, PointF offset)
			{
				var documentBounds = new RectangleF(chart.Location, chart.Size);
				documentBounds.Offset(offset);
				Rectangle displayBounds = controlSite.ToDevice(documentBounds);

				GraphicsState oldState = graph.Save();
				Region old = graph.Clip.Clone();
				graph.IntersectClip(displayBounds);
				var oldMode = graph.SmoothingMode;
				graph.SmoothingMode = SmoothingMode.AntiAlias;
				// The last argument is true only in CrossPlatform mode, so the chart renderer can
				// choose its cross-platform behaviour.
				GdiChartRenderer.Instance.DrawContent(
					chart.CoreChart,
					true,
					graph,
					Rectangle.Round(displayBounds),
					Rectangle.Round(displayBounds),
					null,
					chart.CompatibilityMode == CompatibilityModes.CrossPlatform
				);
				graph.SmoothingMode = oldMode;
				graph.Clip = old;
				graph.Restore(oldState);
				old.Dispose();
			}

			/// <summary>
			/// The barcode's bar area and its background area can differ, so each is projected
			/// separately. The background is filled before any clip is applied. RenderImpl then
			/// draws within the bar area, given in twips. If the barcode does not fit, a callback
			/// paints a black box with white text; if it throws, a light gray box with the
			/// exception's message is painted.
			/// </summary>
			public void RenderBarcode(Barcode barcode, IARControlSite controlSite, Graphics graph, PointF offset)
			{
				var documentBounds = barcode.GetBarcodeBounds();
				documentBounds.Offset(offset);
				var displayBounds = controlSite.ToDevice(documentBounds);

				var documentBgBounds = barcode.GetBgBounds();
				documentBgBounds.Offset(offset);
				var devBgRect = controlSite.ToDevice(documentBgBounds);
				if (barcode.BackColor != Color.Transparent && barcode.BackColor != Color.Empty)
				{
					using var bgBrush = new SolidBrush(barcode.BackColor);
					graph.FillRectangle(bgBrush, devBgRect);
				}

				var oldState = graph.Save();
				try
				{
					graph.IntersectClip(displayBounds);
					// Device pixels are converted to twips. For example, X = 96 at 96 dpi becomes
					// 96 × 1440 / 96 = 1440.
					var clipBounds = new RectangleF(
						displayBounds.X * TwipsPerInch / graph.DpiX,
						displayBounds.Y * TwipsPerInch / graph.DpiY,
						displayBounds.Width * TwipsPerInch / graph.DpiX,
						displayBounds.Height * TwipsPerInch / graph.DpiY);
					// The factory builds a drawing device for each render rectangle that
					// RenderImpl asks for.
					barcode.RenderImpl(clipBounds,
						renderBounds => new BarcodeDrawingDevice(graph, barcode, renderBounds),
						() =>
						{
							// Restoring here removes the clip, so the message can use the whole
							// background rectangle. Nulling the state stops it from being restored
							// a second time below.
							graph.Restore(oldState);
							oldState = null;
							graph.FillRectangle(Brushes.Black, devBgRect);
							graph.DrawString(CommonResources.ErrBarcodeFit, GdiConverter.ToGdi(barcode.Font), Brushes.White, devBgRect);
						});
				}
				catch (Exception ex)
				{
					// Same reset as the callback, so the error text is not clipped to the bar area
					// and the state is restored only once.
					graph.Restore(oldState);
					oldState = null;
					graph.FillRectangle(Brushes.LightGray, devBgRect);
					graph.DrawString(Barcode.GetErrorMessage(ex), GdiConverter.ToGdi(barcode.Font), Brushes.Black, devBgRect);
				}
				// Restores the state only when neither error path has already done so.
				if (oldState != null)
					graph.Restore(oldState);
			}
		}
		/// <summary>
		/// Draws text-based controls through an IDrawingCanvas using a fonts factory and a
		/// line-breaking algorithm captured at construction. If the canvas throws, it falls back to
		/// rendering the text into a bitmap. OLE objects and custom controls appear only as
		/// labelled white placeholders.
		/// </summary>
		private sealed class CanvasControlRenderer : BaseControlRenderer
		{
			private readonly IFontsFactory _fontsFactory;
			private readonly LineBreakingAlgorithm _lineBreaking;
			private ITextMetricsProvider _metricsProvider;

			/// <summary>
			/// A null factory falls back to the provider's default instance. Line breaking is read
			/// once here; the metrics provider reads the setting again when it is first created.
			/// </summary>
			public CanvasControlRenderer(IFontsFactory fontsFactory = null)
			{
				_fontsFactory = fontsFactory ?? FontsFactoryProvider.Instance;
				_lineBreaking = SettingsExtensions.LineBreaking;
			}

			/// <summary>
			/// OLE objects are not rendered in this mode. A white box shows "OLE: " and the class
			/// name, or stays blank when the class is null.
			/// </summary>
			public override void RenderOleObject(OleObject ole, IARControlSite controlSite, Graphics graph, PointF offset)
			{
				var documentBounds = new RectangleF(ole.Location, ole.Size);
				documentBounds.Offset(offset);
				var controlBounds = controlSite.ToDeviceF(documentBounds);

				graph.FillRectangle(Brushes.White, controlBounds);
				if (ole.Class != null)
					graph.DrawString("OLE: " + ole.Class, SystemFonts.DefaultFont, Brushes.Black, controlBounds, StringFormat.GenericDefault);
			}

			/// <summary>
			/// The control itself is not drawn here. Its assembly-qualified type name is shown
			/// instead, and a null type leaves an empty white box.
			/// </summary>
			public override void RenderCustomControl(CustomControl customControl, IARControlSite controlSite, Graphics graph, PointF offset)
			{
				var documentBounds = new RectangleF(customControl.Location, customControl.Size);
				documentBounds.Offset(offset);
				var controlBounds = controlSite.ToDeviceF(documentBounds);

				graph.FillRectangle(Brushes.White, controlBounds);
				if (customControl.Type != null)
					graph.DrawString(customControl.Type.AssemblyQualifiedName, SystemFonts.DefaultFont, Brushes.Black, controlBounds, StringFormat.GenericDefault);
			}

			/// <summary>
			/// Canvas text box drawing. The background is filled on the full device rectangle, and
			/// drawing stops if the text is empty. Otherwise the bounds are shrunk by the border
			/// (points to inches), then by the padding, and scaled to pixels. DrawString converts
			/// them to twips again.
			/// </summary>
			public override void RenderTextBox(TextBox textBox, IARControlSite site, Graphics graph, PointF loc)
			{
				var documentBounds = new RectangleF(textBox.Location, textBox.Size);
				documentBounds.Offset(loc);
				var proj = site.ToDevice(documentBounds);

				if (textBox.BackColor != Color.Transparent && textBox.BackColor != Color.Empty)
				{
					using var brush = new SolidBrush(textBox.BackColor);
					graph.FillRectangle(brush, proj);
				}

				if (string.IsNullOrEmpty(textBox.Text))
					return;

				// get document area excluding borders
				textBox.CompensateForBorder(out var dx, out var dy);
				// dx divided by 72 is the border width in inches, the same amount the base class
				// computes as PADDING times dx.
				documentBounds.Inflate(-dx / INCHTOPOINT, -dy / INCHTOPOINT);

				// Apply padding to bounds
				var padding = textBox.Padding;
				// Padding is read in points. For example, X = 1 inch and Left = 4 pt at 96 dpi
				// give (1 + 4/72) × 96 ≈ 101.3 px, while padding.Horizontal reduces the width.
				documentBounds = new RectangleF(
						(documentBounds.X + padding.Left / INCHTOPOINT) * graph.DpiX,
						(documentBounds.Y + padding.Top / INCHTOPOINT) * graph.DpiY,
						(documentBounds.Width - padding.Horizontal / INCHTOPOINT) * graph.DpiX,
						(documentBounds.Height - padding.Vertical / INCHTOPOINT) * graph.DpiY
						);

				var text = NormalizeLineFeeds(textBox.Text);
				var stringFormat = new StringFormatEx();

				// Justify mode is set only for justified alignment; otherwise TextJustify keeps
				// its default.
				if (textBox.Alignment == TextAlignment.Justify)
					stringFormat.TextJustify = ConvertTextJustify(textBox.TextJustify);
				stringFormat.Alignment = HorizAlignToStringAlign(textBox.Alignment);
				// A single-line box never wraps and keeps only the text up to and including the
				// first non-blank line.
				if (!textBox.MultiLine)
				{
					stringFormat.WrapMode = WrapMode.NoWrap;
					text = GetOneLineText(text);
				}
				else
				{
					stringFormat.WrapMode = ConvertWrapMode(textBox.WrapMode);
				}

				stringFormat.IsRightToLeft = textBox.RightToLeft;
				stringFormat.CharacterSpacing = textBox.CharacterSpacing * TwipsPerPoint;
				stringFormat.LineSpacing = textBox.LineSpacing * TwipsPerPoint;
				stringFormat.LineAlignment = VertAlignToStringAlign(textBox.VerticalAlignment);
				// Vertical text is applied only when MinCondenseRate equals 100; any other rate
				// draws horizontally.
				if (textBox.MinCondenseRate == 100)
					stringFormat.IsVertical = textBox.VerticalText;

				// Clipping to the full control rectangle keeps overflowing text inside the
				// control; Restore removes the clip afterwards.
				var state = graph.Save();
				graph.IntersectClip(proj);
				DrawString(graph, NormalizeLineFeeds(text), textBox.Font, textBox.ForeColor, stringFormat, documentBounds);
				graph.Restore(state);
			}

			/// <summary>
			/// Report info drawing follows the text box steps, but with no padding, spacing,
			/// justify choice or vertical text. When Text is empty the control's Name is shown, and
			/// only if both are empty is nothing drawn.
			/// </summary>
			public override void RenderReportInfo(ReportInfo reportInfo, IARControlSite site, Graphics graph, PointF loc)
			{
				var documentBounds = new RectangleF(reportInfo.Location + new SizeF(loc), reportInfo.Size);
				var proj = site.ToDevice(documentBounds);

				// The background is filled only when the color is neither transparent nor empty.
				if (reportInfo.BackColor != Color.Transparent)
				{
					if (reportInfo.BackColor != Color.Empty)
						using (Brush brush = new SolidBrush(reportInfo.BackColor))
							graph.FillRectangle(brush, proj);
				}

				var text = reportInfo.Text;
				if (string.IsNullOrEmpty(text))
					text = reportInfo.Name;
				if (string.IsNullOrEmpty(text))
					return;

				text = NormalizeLineFeeds(text);

				// get document area excluding borders
				reportInfo.CompensateForBorder(out var dx, out var dy);
				documentBounds.Inflate(-dx / INCHTOPOINT, -dy / INCHTOPOINT);

				documentBounds = new RectangleF(
						documentBounds.X * graph.DpiX,
						documentBounds.Y * graph.DpiY,
						documentBounds.Width * graph.DpiX,
						documentBounds.Height * graph.DpiY
						);

				var stringFormat = new StringFormatEx();
				// Justified report info always uses automatic justification, because this
				// control's own justify setting is never read.
				if (reportInfo.Alignment == TextAlignment.Justify)
				{
					stringFormat.Alignment = StringAlignmentEx.Justify;
					stringFormat.TextJustify = TextJustify.Auto;
				}
				else
				{
					// Left maps to Near and Right to Far; any other value is centered.
					stringFormat.Alignment = reportInfo.Alignment == TextAlignment.Left ?
						StringAlignmentEx.Near :
						(reportInfo.Alignment == TextAlignment.Right ? StringAlignmentEx.Far : StringAlignmentEx.Center);
				}

				if (!reportInfo.MultiLine)
				{
					stringFormat.WrapMode = WrapMode.NoWrap;
					text = GetOneLineText(text);
				}
				else
				{
					// Only WordWrap and CharWrap wrap; any other value draws without wrapping.
					stringFormat.WrapMode = reportInfo.WrapMode == Section.WrapMode.WordWrap ?
						WrapMode.WordWrap : reportInfo.WrapMode == Section.WrapMode.CharWrap ? WrapMode.CharWrap : WrapMode.NoWrap;
				}

				stringFormat.IsRightToLeft = reportInfo.RightToLeft;
				// Top maps to Near and Bottom to Far; anything else, including Middle, centers
				// vertically.
				stringFormat.LineAlignment = reportInfo.VerticalAlignment == VerticalTextAlignment.Top ?
					StringLineAlignmentEx.Near :
					(reportInfo.VerticalAlignment == VerticalTextAlignment.Bottom ? StringLineAlignmentEx.Far : StringLineAlignmentEx.Center);

				var state = graph.Save();
				graph.IntersectClip(proj);
				DrawString(graph, NormalizeLineFeeds(text), reportInfo.Font, reportInfo.ForeColor, stringFormat, documentBounds);
				graph.Restore(state);
			}

			/// <summary>
			/// Canvas input field drawing. The state is saved first, so the smoothing mode set by
			/// the checkbox helper is undone at the end. The order is background, inner bounds
			/// shrunk by the border when it is shown, text or check mark, and finally the border on
			/// the full device rectangle, so it sits on top of the content.
			/// </summary>
			public override void RenderInputField(InputField inputField, IARControlSite site, Graphics graph, PointF offset)
			{
				var state = graph.Save();
				var documentBounds = new RectangleF(inputField.Location, inputField.Size);
				documentBounds.Offset(offset);
				var proj = site.ToDevice(documentBounds);

				if (inputField.BackColor != Color.Transparent && inputField.BackColor != Color.Empty)
				{
					using var brush = new SolidBrush(inputField.BackColor);
					graph.FillRectangle(brush, proj);
				}

				if (inputField.BorderStyle != InputBorderStyle.None)
					documentBounds.Inflate(-inputField.BorderWidth / INCHTOPOINT, -inputField.BorderWidth / INCHTOPOINT);

				documentBounds = new RectangleF(
						documentBounds.X * graph.DpiX,
						documentBounds.Y * graph.DpiY,
						documentBounds.Width * graph.DpiX,
						documentBounds.Height * graph.DpiY
						);

				// The two type tests are independent. An empty text field or an unchecked checkbox
				// draws no content.
				if (inputField is InputFieldText inputFieldText && !string.IsNullOrEmpty(inputFieldText.Text))
					RenderTextInputField(inputFieldText, graph, documentBounds);
				if (inputField is InputFieldCheckBox inputFieldCheckBox && inputFieldCheckBox.Checked)
					RenderCheckBoxInputField(inputFieldCheckBox, graph, documentBounds);

				if (inputField.BorderStyle != InputBorderStyle.None && inputField.BorderWidth != 0 &&
					inputField.BorderColor != Color.Transparent && inputField.BorderColor != Color.Empty)
				{
					// The border width is converted from points to pixels. For example, 1 pt at 96
					// dpi gives a 1.33 px pen.
					using var pen = new Pen(inputField.BorderColor, inputField.BorderWidth / INCHTOPOINT * graph.DpiX);
					pen.DashStyle = InputFieldBorderStyleToDashStyle(inputField.BorderStyle);
					graph.DrawRectangle(pen, proj);
				}

				graph.Restore(state);
			}

			public override ITextMetricsProvider MetricsProvider
			{
				// Created on first use and then kept for the life of this renderer instance.
				get { return _metricsProvider ??= new TextMetricsProvider(_fontsFactory, new TextMetricsProvider.TextSettings() { LineBreaking = SettingsExtensions.LineBreaking }); }
			}

			/// <summary>
			/// Field text is always centered vertically. Multiline fields wrap by character, and
			/// single-line fields keep only the first non-blank line.
			/// </summary>
			private void RenderTextInputField(InputFieldText inputFieldText, Graphics graph, RectangleF documentBounds)
			{
				var text = NormalizeLineFeeds(inputFieldText.Text);
				var format = new StringFormatEx()
				{
					Alignment = TextAlignmentToStringAlignmentEx(inputFieldText.Alignment),
					LineAlignment = StringLineAlignmentEx.Center
				};

				if (!inputFieldText.MultiLine)
				{
					format.WrapMode = WrapMode.NoWrap;
					text = GetOneLineText(text);
				}
				else
					format.WrapMode = WrapMode.CharWrap;

				DrawString(graph, NormalizeLineFeeds(text), inputFieldText.Font, inputFieldText.ForeColor, format, documentBounds);
			}

			/// <summary>
			/// Draws a two-stroke check mark centered in the bounds, or nothing if the box does not
			/// fit. For example, CheckSize 12 pt at 96 dpi gives a 16 px box, and the strokes run
			/// from (x+3.2, y+8) to (x+5.33, y+12.8) to (x+12.8, y+3.2).
			/// </summary>
			private void RenderCheckBoxInputField(InputFieldCheckBox inputFieldCheckBox, Graphics graph, RectangleF documentBounds)
			{
				var boxSize = inputFieldCheckBox.CheckSize / INCHTOPOINT * graph.DpiX;

				if (documentBounds.Width < boxSize || documentBounds.Height < boxSize)
					return;

				PointF location = default;
				location.X = documentBounds.Left + documentBounds.Width / 2f - boxSize / 2f;
				location.Y = documentBounds.Top + documentBounds.Height / 2f - boxSize / 2f;

				var wHalf = boxSize / 2f;
				var wThird = boxSize / 3f;
				var wFifth = boxSize / 5f;
				PointF p1 = new PointF(location.X + wFifth, location.Y + boxSize - wHalf);
				PointF p2 = new PointF(location.X + wThird, location.Y + boxSize - wFifth);
				PointF p3 = new PointF(location.X + boxSize - wFifth, location.Y + wFifth);

				// The smoothing mode is not reset here. RenderInputField restores the state it
				// saved, which brings back the earlier mode.
				graph.SmoothingMode = SmoothingMode.HighQuality;
				using var pen = new Pen(inputFieldCheckBox.ForeColor, 2f);
				graph.DrawLine(pen, p1, p2);
				graph.DrawLine(pen, p2, p3);
			}

			/// <summary>
			/// An unlisted alignment value falls back to left-aligned (Near).
			/// </summary>
			private StringAlignmentEx TextAlignmentToStringAlignmentEx(InputTextAlign alignment)
			{
				switch (alignment)
				{
					case InputTextAlign.Left: return StringAlignmentEx.Near;
					case InputTextAlign.Center: return StringAlignmentEx.Center;
					case InputTextAlign.Right: return StringAlignmentEx.Far;
					default: return StringAlignmentEx.Near;
				}
			}

			/// <summary>
			/// Only Dashed gives a dashed pen; every other style draws solid.
			/// </summary>
			private DashStyle InputFieldBorderStyleToDashStyle(InputBorderStyle inputBorderStyle)
			{
				switch (inputBorderStyle)
				{
					case InputBorderStyle.Solid: return DashStyle.Solid;
					case InputBorderStyle.Dashed: return DashStyle.Dash;
					default: return DashStyle.Solid;
				}
			}

			/// <summary>
			/// Canvas label drawing: the same steps as the text box, plus rotation. When Angle is
			/// non-zero and MinCondenseRate is 100, the text box is rebuilt around its rotated
			/// footprint, and the Graphics transform is replaced with one that rotates about that
			/// box's center.
			/// </summary>
			public override void RenderLabel(Label label, IARControlSite site, Graphics graph, PointF offset)
			{
				var documentBounds = new RectangleF(label.Location, label.Size);
				documentBounds.Offset(offset);
				var proj = site.ToDevice(documentBounds);

				if (label.BackColor != Color.Transparent && label.BackColor != Color.Empty)
				{
					using var brush = new SolidBrush(label.BackColor);
					graph.FillRectangle(brush, proj);
				}

				if (string.IsNullOrEmpty(label.Text))
					return;

				// get document area excluding borders
				label.CompensateForBorder(out var dx, out var dy);
				documentBounds.Inflate(-dx / INCHTOPOINT, -dy / INCHTOPOINT);

				// Apply padding to bounds
				var padding = label.Padding;
				documentBounds = new RectangleF(
						(documentBounds.X + padding.Left / INCHTOPOINT) * graph.DpiX,
						(documentBounds.Y + padding.Top / INCHTOPOINT) * graph.DpiY,
						(documentBounds.Width - padding.Horizontal / INCHTOPOINT) * graph.DpiX,
						(documentBounds.Height - padding.Vertical / INCHTOPOINT) * graph.DpiY
						);

				var text = NormalizeLineFeeds(label.Text);
				var stringFormat = new StringFormatEx();

				if (label.Alignment == TextAlignment.Justify)
					stringFormat.TextJustify = ConvertTextJustify(label.TextJustify);
				stringFormat.Alignment = HorizAlignToStringAlign(label.Alignment);
				if (!label.MultiLine)
				{
					stringFormat.WrapMode = WrapMode.NoWrap;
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

				var state = graph.Save();
				graph.IntersectClip(proj);
				// Starts as the current transform and is replaced only when the label is rotated.
				var translate = graph.Transform;
				if (label.MinCondenseRate == 100)
				{
					stringFormat.IsVertical = label.VerticalText;
					// Angle is stored in tenths of a degree. For example, 900 means 90 degrees,
					// and the rotation uses the negative of it in radians.
					if (label.Angle != 0)
					{
						// The unwrapped text is measured with the GDI version of the font to size
						// the rotated text box.
						var size = graph.MeasureString(label.Text, GdiConverter.ToGdi(label.Font));
						var textWidth = size.Width;
						var textHeight = size.Height;

						var values = translate.Elements;
						var transformMatrix = new System.Numerics.Matrix3x2(
							values[0], values[1],
							values[2], values[3],
							values[4], values[5]
						);
						// All of this works in device space. The bounds and the text size pass
						// through the current matrix, and the text box is clamped to whichever is
						// smaller in each direction.
						var transformedBounds = MatrixTransformHelper.Transform(transformMatrix, documentBounds);
						var transformedSize = MatrixTransformHelper.Transform(transformMatrix, new SizeF(textWidth, textHeight));
						var smaller = Math.Min(transformedSize.Width, transformedBounds.Width);
						var smallest = Math.Min(transformedSize.Height, transformedBounds.Height);

						var rotateTransform = System.Numerics.Matrix3x2.CreateRotation((float)(-label.Angle / 10f * Math.PI / 180));
						// The axis-aligned box around the rotated text. For example, a 100×20
						// rectangle turned 90 degrees gives a 20×100 box.
						var rotatedBounds = MatrixTransformHelper.TransformToQuadrilateral(rotateTransform, new RectangleF(0, 0, smaller, smallest)).ToRect();

						// Places the rotated footprint within the bounds according to alignment:
						// flush right for Right, half the spare space for Center, and zero
						// otherwise. The vertical offset follows the same rule.
						var offsetX = label.Alignment == TextAlignment.Right
							? transformedBounds.Width - rotatedBounds.Width
							: label.Alignment == TextAlignment.Center ? (transformedBounds.Width - rotatedBounds.Width) / 2 : 0f;
						var offsetY = label.VerticalAlignment == VerticalTextAlignment.Bottom
							? transformedBounds.Height - rotatedBounds.Height
							: label.VerticalAlignment == VerticalTextAlignment.Middle ? (transformedBounds.Height - rotatedBounds.Height) / 2 : 0f;
						// The unrotated text rectangle centered on the footprint's center, so
						// rotating it about that center fills the footprint.
						var resultRect = new RectangleF(
							transformedBounds.Location.X + offsetX + rotatedBounds.Width / 2 - smaller / 2,
							transformedBounds.Location.Y + offsetY + rotatedBounds.Height / 2 - smallest / 2,
							smaller,
							smallest
						);

						var rectRotatedCS = resultRect;
						// Maps the rectangle back to pre-transform coordinates. If the matrix
						// cannot be inverted, the rectangle stays in device coordinates.
						if (System.Numerics.Matrix3x2.Invert(transformMatrix, out var transformInverter))
							rectRotatedCS = MatrixTransformHelper.Transform(transformInverter, rectRotatedCS);
						var center = new PointF(resultRect.X + resultRect.Width / 2, resultRect.Y + resultRect.Height / 2);
						var centerMTranslator = System.Numerics.Matrix3x2.CreateTranslation(-center.X, -center.Y);
						var centerPTranslator = System.Numerics.Matrix3x2.CreateTranslation(center.X, center.Y);
						documentBounds = rectRotatedCS;
						// System.Numerics multiplies row vectors, so this applies the original
						// transform, moves the center to the origin, rotates, and moves it back.
						var mixedMatrix = transformMatrix * centerMTranslator * rotateTransform * centerPTranslator;
						// Copies the same six elements into a GDI+ Matrix.
						translate = new Matrix(
							mixedMatrix.M11, mixedMatrix.M12,
							mixedMatrix.M21, mixedMatrix.M22,
							mixedMatrix.M31, mixedMatrix.M32
						);
					}
				}
				// Without rotation this assigns the transform the Graphics already had, so drawing
				// is unchanged.
				graph.Transform = translate;
				DrawString(graph, NormalizeLineFeeds(text), label.Font, label.ForeColor, stringFormat, documentBounds);
				graph.Restore(state);
			}

			/// <summary>
			/// Canvas checkbox drawing. CalcContentAlignment splits the bounds into a box area and
			/// a text area by CheckAlignment. The text area is shrunk by border and padding and
			/// scaled to pixels. The box is drawn only if it fits inside the control, and the text
			/// is aligned toward the same side as the box.
			/// </summary>
			public override void RenderCheckBox(CheckBox PResult, IARControlSite site, Graphics Graph, PointF Loc)
			{
				var documentBounds = new RectangleF(PResult.Location, PResult.Size);
				documentBounds.Offset(Loc);
				var deviceBounds = site.ToDevice(documentBounds);

				if (PResult.BackColor != Color.Transparent && PResult.BackColor != Color.Empty)
				{
					using var backgroundBrush = new SolidBrush(PResult.BackColor);
					Graph.FillRectangle(backgroundBrush, deviceBounds);
				}

				RectangleF checkBounds = default, textBounds = default;
				PResult.CalcContentAlignment(
					documentBounds, PResult.CheckAlignment, new SizeF(CHECKBOX_SIZE, CHECKBOX_SIZE),
					0.025f, ref checkBounds, ref textBounds);

				// get document area excluding borders
				PResult.CompensateForBorder(out var dx, out var dy);
				textBounds.Inflate(-dx / INCHTOPOINT, -dy / INCHTOPOINT);

				// Apply padding to bounds
				var padding = PResult.Padding;
				textBounds = new RectangleF(
						(textBounds.X + padding.Left / INCHTOPOINT) * Graph.DpiX,
						(textBounds.Y + padding.Top / INCHTOPOINT) * Graph.DpiY,
						(textBounds.Width - padding.Horizontal / INCHTOPOINT) * Graph.DpiX,
						(textBounds.Height - padding.Vertical / INCHTOPOINT) * Graph.DpiY
						);

				// The box is projected through the site, and the size test below compares it with
				// the control's device rectangle.
				checkBounds = site.ToDeviceF(checkBounds);
				if (checkBounds.Width <= deviceBounds.Width && checkBounds.Height <= deviceBounds.Height)
				{
					using var pen = new Pen(PResult.ForeColor, 1);
					Graph.DrawRectangle(pen, checkBounds.Left, checkBounds.Top, checkBounds.Width, checkBounds.Height);

					if (PResult.Checked)
					{
						// The mark is drawn inside the box shrunk by 2 px on each side, as three
						// copies one pixel apart to make it thicker. For example, with Left 10,
						// Bottom 30 and Width 12, the first pass runs from (13,28) to (15,30) to
						// (21,24).
						checkBounds.Inflate(-2f, -2f);
						for (int i = 0; i < 3; i++)
						{
							Point p1 = new Point((int)(1 + checkBounds.Left + checkBounds.Width / 3 - 2), 3 + (int)(checkBounds.Bottom - 4 - 1 - i));
							Point p2 = new Point((int)(1 + checkBounds.Left + checkBounds.Width / 3), 3 + (int)(checkBounds.Bottom - 3 - i));
							Point p3 = new Point(p2.X + (int)checkBounds.Width / 2, p2.Y - (int)checkBounds.Width / 2);
							Graph.DrawLine(pen, p1, p2);
							Graph.DrawLine(pen, p2, p3);
						}
					}
				}

				// With no text, only the background and box appear.
				if (string.IsNullOrEmpty(PResult.Text))
					return;
				var stringFormat = new StringFormatEx();
				switch (PResult.CheckAlignment)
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

				switch (PResult.CheckAlignment)
				{
					case ContentAlignment.BottomLeft:
					case ContentAlignment.BottomCenter:
					case ContentAlignment.BottomRight:
						stringFormat.LineAlignment = StringLineAlignmentEx.Far;
						break;
					case ContentAlignment.MiddleLeft:
					case ContentAlignment.MiddleCenter:
					case ContentAlignment.MiddleRight:
						stringFormat.LineAlignment = StringLineAlignmentEx.Center;
						break;
					case ContentAlignment.TopLeft:
					case ContentAlignment.TopCenter:
					case ContentAlignment.TopRight:
						stringFormat.LineAlignment = StringLineAlignmentEx.Near;
						break;
				}
				// Word and character wrap are the only wrapping modes here. Spacing, right-to-left
				// and justify are not applied to checkbox text in this renderer.
				stringFormat.WrapMode = PResult.WrapMode == Section.WrapMode.WordWrap ?
					WrapMode.WordWrap : PResult.WrapMode == Section.WrapMode.CharWrap ? WrapMode.CharWrap : WrapMode.NoWrap;
				var state = Graph.Save();
				// The clip is the full control rectangle, not the text area, so padding does not
				// clip the text.
				Graph.IntersectClip(deviceBounds);
				DrawString(Graph, NormalizeLineFeeds(PResult.Text), PResult.Font, PResult.ForeColor, stringFormat, textBounds);
				Graph.Restore(state);
			}

			/// <summary>
			/// Keeps everything up to and including the first line that is not blank; the leading
			/// blank lines are joined without separators. For example, "\n  \nAbc\nDef" becomes "
			/// Abc". It splits only on '\n', so callers normalize line feeds first. Text without
			/// '\n' is returned unchanged.
			/// </summary>
			private static string GetOneLineText(string text)
			{
				if (text.Contains("\n"))
				{
					var sb = new System.Text.StringBuilder();
					foreach (var line in text.Split('\n'))
					{
						sb.Append(line);
						if (!string.IsNullOrWhiteSpace(line))
							break;
					}
					text = sb.ToString();
				}

				return text;
			}

			/// <summary>
			/// Turns CRLF pairs into LF first and then lone CR into LF. Doing CR first would make
			/// each CRLF two line breaks. Null, empty, or break-free text is returned as is.
			/// </summary>
			public static string NormalizeLineFeeds(string text)
			{
				if (string.IsNullOrEmpty(text))
					return text;
				if (text.IndexOfAny(new[] { '\n', '\r' }) < 0)
					return text;
				return text.Replace("\r\n", "\n").Replace("\r", "\n");
			}

			/// <summary>
			/// Middle, and any value not listed, centers the text vertically.
			/// </summary>
			private static StringLineAlignmentEx VertAlignToStringAlign(VerticalTextAlignment align)
			{
				var format = align switch
				{
					VerticalTextAlignment.Top => StringLineAlignmentEx.Near,
					VerticalTextAlignment.Bottom => StringLineAlignmentEx.Far,
					_ => StringLineAlignmentEx.Center,
				};
				return format;
			}

			/// <summary>
			/// Left, and any value not listed, maps to Near.
			/// </summary>
			private static StringAlignmentEx HorizAlignToStringAlign(TextAlignment align)
			{
				StringAlignmentEx horizAlignment;
				switch (align)
				{
					case TextAlignment.Center:
						horizAlignment = StringAlignmentEx.Center;
						break;
					case TextAlignment.Right:
						horizAlignment = StringAlignmentEx.Far;
						break;
					case TextAlignment.Justify:
						horizAlignment = StringAlignmentEx.Justify;
						break;
					default:
						horizAlignment = StringAlignmentEx.Near;
						break;
				}
				return horizAlignment;
			}

			/// <summary>
			/// Any value other than the two distribute modes becomes Auto.
			/// </summary>
			private static TextJustify ConvertTextJustify(Section.TextJustify textJustify)
			{
				return textJustify switch
				{
					Section.TextJustify.Distribute => TextJustify.Distribute,
					Section.TextJustify.DistributeAllLines => TextJustify.DistributeAllLines,
					_ => TextJustify.Auto,
				};
			}

			/// <summary>
			/// Any value other than word or character wrap disables wrapping.
			/// </summary>
			private static WrapMode ConvertWrapMode(Section.WrapMode mode)
			{
				return mode switch
				{
					Section.WrapMode.WordWrap => WrapMode.WordWrap,
					Section.WrapMode.CharWrap => WrapMode.CharWrap,
					_ => WrapMode.NoWrap,
				};
			}

			/// <summary>
			/// Takes bounds in pixels, converts them to twips, and builds a FontInfo with bold,
			/// italic, underline and strikeout from the font style. OriginalFontName is used when
			/// it is set, and Name otherwise. If the canvas path throws any exception, the bitmap
			/// path is tried with the same inputs.
			/// </summary>
			private void DrawString(Graphics g, string s, Document.Drawing.Font font, Color color, StringFormatEx stringFormat, RectangleF documentBounds)
			{
				// For example, 192 px at 96 dpi becomes 192 × 1440 / 96 = 2880 twips.
				var renderBounds = new RectangleF(
					documentBounds.X * TwipsPerInch / g.DpiX,
					documentBounds.Y * TwipsPerInch / g.DpiY,
					documentBounds.Width * TwipsPerInch / g.DpiX,
					documentBounds.Height * TwipsPerInch / g.DpiY);

				var fontStyle = FontDecoration.None;
				if ((font.Style & Document.Drawing.FontStyle.Strikeout) != 0)
					fontStyle |= FontDecoration.Linethrough;
				if ((font.Style & Document.Drawing.FontStyle.Underline) != 0)
					fontStyle |= FontDecoration.Underline;
				var fontInfo = new FontInfo(
					string.IsNullOrEmpty(font.OriginalFontName) ? font.Name : font.OriginalFontName,
					font.SizeInPoints,
					(font.Style & Document.Drawing.FontStyle.Italic) != 0 ? FontStyle.Italic : FontStyle.Normal,
					(font.Style & Document.Drawing.FontStyle.Bold) != 0 ? FontWeight.Bold : FontWeight.Normal,
					fontStyle);

				try
				{
					DrawStringUsingCanvas(g, _fontsFactory, _lineBreaking, s, fontInfo, color, stringFormat, renderBounds);
				}
				catch (Exception)
				{
					DrawStringDirectly(g, _fontsFactory, _lineBreaking, s, fontInfo, color, stringFormat, renderBounds);
				}
			}

			/// <summary>
			/// NoInlining keeps this a separate call, so a failure while compiling or running its
			/// canvas code is raised inside the try block in DrawString and can be caught there.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			private static void DrawStringUsingCanvas(Graphics g, IFontsFactory fontsFactory, LineBreakingAlgorithm lineBreaking, string s, FontInfo fontInfo, Color color, StringFormatEx stringFormat, RectangleF renderBounds)
			{
				// The font hinting mode comes from the configuration: TrueType hinting when it is
				// enabled, and the default otherwise.
				IDrawingCanvas canvas = Gdi.GraphicsCanvasFactory.Create(g, fontsFactory, new Gdi.GraphicsCanvasFactory.CanvasSettings
				{
					ImageConverterService = ImageConverterService.InstanceViewer,
					LineBreaking = lineBreaking,
#pragma warning disable CS0618 // Type or member is obsolete
					FontHinting = SettingsExtensions.IsTrueTypeFontHinting(GlobalServices.Instance.EnsureConfigurationManager(null)) ? GrapeCity.ActiveReports.Core.Document.Drawing.GcGdi.FontHinting.TrueType : GrapeCity.ActiveReports.Core.Document.Drawing.GcGdi.FontHinting.Default
#pragma warning restore CS0618 // Type or member is obsolete
				});

				// The brush is disposed once the string has been drawn.
				using var fontBrush = canvas.CreateSolidBrush(color);
				canvas.DrawString(s, fontInfo, fontBrush, renderBounds, stringFormat);
			}

			// There is a problem with measurement/rendering precision in Graphics.DrawString, which causes the last character in a word to wrap on a new line in print preview.
			// This method draws the string into a Bitmap and then draws the Bitmap onto a Graphics. From observations, the measurements for the string in the Bitmap are accurate.
			private static void DrawStringDirectly(Graphics g, IFontsFactory fontsFactory, LineBreakingAlgorithm lineBreaking, string s, FontInfo fontInfo, Color color, StringFormatEx stringFormat, RectangleF renderBounds)
			{
				// Skip too small text to doesn't reduce rendering quality.
				var matrix = g.Transform.Elements;
				// With a plain 2× zoom matrix (elements 2,0,0,2), both scales come out as 2; with
				// no transform they are 1.
				var scaleX = (float)Math.Sqrt((matrix[0] * matrix[0]) + (matrix[2] * matrix[2])); // hypotenuse by sides of transformation's matrix.
				var scaleY = (float)Math.Sqrt((matrix[1] * matrix[1]) + (matrix[3] * matrix[3])); // hypotenuse by sides of transformation's matrix.
				// Converts the twip size to device pixels. For example, 2880 twips at scale 1 and
				// 96 dpi gives 192 px.
				var width = renderBounds.Width * scaleX * g.DpiX / TwipsPerInch;
				var height = renderBounds.Height * scaleY * g.DpiY / TwipsPerInch;
				// Text smaller than half a pixel in either direction is skipped entirely.
				if (height < 0.5 || width < 0.5)
					return;

				// Adding some reserved space at the end of the ending point to guarantee checking of plaintext getting (with style trimming hyphens) from Graphics.DrawString function and from drawing directly via the GcBitmap.DrawString
				width += Math.Max(1, (int)Math.Ceiling(scaleX)); // add more area to ensure that last symbol doesn't clip.
				// The bitmap size is rounded up to whole pixels after the extra right-edge margin
				// is added.
				int w = (int)Math.Ceiling(width);
				int h = (int)Math.Ceiling(height);
				// The bitmap's resolution includes the transform scale, so text laid out in twips
				// fills it at the same pixel density the device will show.
				using var bmp = new GcBitmap(w, h, false, g.DpiX * scaleX, g.DpiY * scaleY, false);
				bmp.ApplyLicenseKey("<license-key>");
				using (var g1 = bmp.CreateGraphics(Color.Transparent))
				{
					// Aliased drawing is used for the off-screen text.
					g1.Renderer.Aliased = true;

					IDrawingCanvas canvas = new GrapeCity.ActiveReports.Drawing.Core.GraphicsCanvas(g1, fontsFactory, new GrapeCity.ActiveReports.Drawing.Core.GraphicsCanvas.CanvasSettings
					{
						LineBreaking = lineBreaking,
					});
					// Cleared to transparent so that only the glyphs cover what is already on the
					// target Graphics.
					g1.FillRectangle(new Rectangle(0, 0, w, h), Color.Transparent);

					using var fontBrush = canvas.CreateSolidBrush(color);
					// Drawn at the bitmap origin in twips, because the final position is applied
					// when the image is placed.
					canvas.DrawString(s, fontInfo, fontBrush, new RectangleF(0, 0, renderBounds.Width, renderBounds.Height), stringFormat);
				}

				// A PNG round trip turns the bitmap into a System.Drawing image that the target
				// Graphics can draw.
				var stream = new MemoryStream();
				bmp.SaveAsPng(stream);
				stream.Position = 0;
				using var imageFile = System.Drawing.Image.FromStream(stream);

				// Converts the twip bounds back to page pixels; DrawImage then places the bitmap
				// there under the current transform.
				var dpi = g.DpiX;
				var name = new RectangleF(renderBounds.X * dpi / TwipsPerInch, renderBounds.Y * dpi / TwipsPerInch,
					renderBounds.Width * dpi / TwipsPerInch, renderBounds.Height * dpi / TwipsPerInch);
				g.DrawImage(imageFile, name);
			}
		}
		/// <summary>
		/// Renders controls with GDI+ and RText layout. Text bounds stay in inches and are handed
		/// to RText with a GraphicsCache. OLE objects and custom controls are drawn live: OLE
		/// content through a metafile, and custom controls through a bitmap or a nested Draw call.
		/// </summary>
		private class GdiControlRenderer : BaseControlRenderer
		{
			private ITextMetricsProvider _metricsProvider;
			/// <summary>
			/// OLE drawing records the content into a metafile created against the target's device
			/// context, then plays it back at the origin. The metafile spans from (0,0) to the
			/// control's bottom-right corner, so device coordinates work unchanged inside it. The
			/// clip and state are restored afterwards, and the cloned region is disposed.
			/// </summary>
			public override void RenderOleObject(OleObject ole, IARControlSite controlSite, Graphics graph, PointF offset)
			{
				var oleRanderer = OleObjectRenderer.Instance;

				var documentBounds = new RectangleF(ole.Location, ole.Size);
				documentBounds.Offset(offset);
				var controlBounds = controlSite.ToDevice(documentBounds);
				GraphicsState oldState = graph.Save();
				Region old = graph.Clip.Clone();
				graph.IntersectClip(controlBounds);
				RectangleF metaBounds = new RectangleF(0, 0,
					controlBounds.Location.X + controlBounds.Width,
					controlBounds.Y + controlBounds.Height);
				// The HDC is released right after the metafile is created, because GDI+ does not
				// allow drawing on the Graphics while it is held.
				IntPtr hDC = graph.GetHdc();
				using Metafile MF = new Metafile(hDC, metaBounds, MetafileFrameUnit.Pixel);
				graph.ReleaseHdc(hDC);
				Graphics g = Graphics.FromImage(MF);

				if (ole.BackColor != Color.Empty && ole.BackColor != Color.Transparent)
				{
					using Brush brush = new SolidBrush(ole.BackColor);
					g.FillRectangle(brush, controlBounds);
				}

				// Stretch fills the control; Zoom keeps the aspect ratio and centers the content
				// along one axis; Clip draws the content at its own size, aligned by
				// PictureAlignment. Any other mode draws only the background.
				switch (ole.SizeMode)
				{
					case SizeModes.Stretch:
						oleRanderer.DrawContent(ole, g, controlBounds, controlBounds);
						break;

					case SizeModes.Zoom:
						Rectangle bounds;
						double minValue = 1e-10;
						var size = ole.ContentSize;
						var widthRatio = size.Width / ole.Size.Width;
						var heightRatio = size.Height / ole.Size.Height;
						// For example, a 2×1 inch control with 1×1 inch content gives ratios 0.5
						// and 1. The width is then 1 inch, which at 96 dpi is 96 px centered in
						// 192 px, starting 48 px in. A content size at or below 1e-10 gives width
						// 0 rather than dividing by zero.
						if (widthRatio < heightRatio)
						{
							var width = size.Height > minValue ? (ole.Size.Height / size.Height) * size.Width : 0.0;
							var srcOleSize = controlSite.ToDeviceF(new SizeF((float)width, 0));
							bounds = controlBounds;
							bounds.X = (int)(controlBounds.Left + ((double)controlBounds.Width - srcOleSize.Width) / 2);
							bounds.Width = (int)srcOleSize.Width;
						}
						else
						{
							var height = size.Width > minValue ? (ole.Size.Width / size.Width) * size.Height : 0.0;
							var srcOleSize = controlSite.ToDeviceF(new SizeF(0, (float)height));
							bounds = controlBounds;
							bounds.Y = (int)(controlBounds.Top + ((double)controlBounds.Height - srcOleSize.Height) / 2);
							bounds.Height = (int)srcOleSize.Height;
						}

						oleRanderer.DrawContent(ole, g, bounds, controlBounds);
						break;

					case SizeModes.Clip:
						var clippedBounds = controlBounds;
						var oleSize = controlSite.ToDeviceF(ole.ContentSize);
						clippedBounds.Width = (int)oleSize.Width;
						clippedBounds.Height = (int)oleSize.Height;
						// TopLeft and any unlisted alignment keep the content at the control's
						// top-left corner.
						switch (ole.PictureAlignment)
						{
							case PictureAlignment.TopRight:
								clippedBounds.Offset((int)(controlBounds.Width - oleSize.Width), 0);
								break;
							case PictureAlignment.Center:
								clippedBounds.Offset((int)(controlBounds.Width - oleSize.Width) / 2, (int)(controlBounds.Height - oleSize.Height) / 2);
								break;
							case PictureAlignment.BottomLeft:
								clippedBounds.Offset(0, (int)(controlBounds.Height - oleSize.Height));
								break;
							case PictureAlignment.BottomRight:
								clippedBounds.Offset((int)(controlBounds.Width - oleSize.Width), (int)(controlBounds.Height - oleSize.Height));
								break;
						}

						oleRanderer.DrawContent(ole, g, clippedBounds, controlBounds);
						break;
				}
				// Disposing the recording Graphics completes the metafile before it is played back
				// onto the target.
				g.Dispose();
				graph.DrawImage(MF, new PointF(0, 0));
				graph.Clip = old;
				graph.Restore(oldState);
				old.Dispose();
			}

			/// <summary>
			/// Custom controls: nothing is drawn for a null control. A control that is an ARControl
			/// is drawn again through this renderer with the same site and offset. Any other
			/// control is painted onto a bitmap and stretched into the device rectangle; if that
			/// throws, the exception message and stack trace are shown on a white box.
			/// </summary>
			public override void RenderCustomControl(CustomControl customCtl, IARControlSite controlSite, Graphics graph, PointF offset)
			{
				if (customCtl.Control == null)
					return;

				if (customCtl.Control is ARControl ctl)
				{
					ctl.Draw(controlSite, graph, offset, this);
				}
				else
				{
					var size = new Size((int)(customCtl.Size.Width * 96), (int)(customCtl.Size.Height * 96));
					// A zero or negative size would make the Bitmap constructor throw, so drawing
					// stops here.
					if (size.Width <= 0 || size.Height <= 0)
						return;
					var bounds = new Rectangle(0, 0, size.Width, size.Height);
					using var bmp = new Bitmap(size.Width, size.Height);
					RectangleF rect = new RectangleF(customCtl.Location, customCtl.Size);
					rect.Offset(offset);
					var docBounds = controlSite.ToDeviceF(rect);
					try
					{
						CustomControlRenderer.Instance.DrawControlOnImage(customCtl.Control, bmp, bounds);
						graph.DrawImage(bmp, docBounds);
					}
					catch (Exception ex)
					{
						graph.FillRectangle(Brushes.White, docBounds);
						graph.DrawString(ex.Message + "\n\r" + ex.StackTrace, new Font("Arial", 10), Brushes.Black, docBounds);
					}
				}
			}

			/// <summary>
			/// GDI text box drawing. RText is configured from the control, with spacing converted
			/// from points to inches. The text is formatted to the border-reduced width in inches.
			/// A single justified line falls back to left alignment unless DistributeAllLines is
			/// set. GetTextRectWithSkipCode then adjusts the rectangle before rendering.
			/// </summary>
			public override void RenderTextBox(TextBox textBox, IARControlSite site, Graphics graph, PointF loc)
			{
				var documentBounds = new RectangleF(textBox.Location, textBox.Size);
				documentBounds.Offset(loc);
				var proj = site.ToDevice(documentBounds);

				if (textBox.BackColor != Color.Transparent && textBox.BackColor != Color.Empty)
				{
					using var brush = new SolidBrush(textBox.BackColor);
					graph.FillRectangle(brush, proj);
				}

				if (string.IsNullOrEmpty(textBox.Text))
					return;

				var text = new Core.Document.Drawing.Gdi.Text.RText(Core.Document.Drawing.Gdi.Text.RText.NormalizeLineFeeds(textBox.Text), GdiConverter.ToGdi(textBox.Font), textBox.ForeColor);
				text.Padding = textBox.Padding.ToGdiPadding();

				text.Alignment = textBox.Alignment;
				text.VertAlignment = textBox.VerticalAlignment;
				text.TextJustify = textBox.TextJustify;
				text.MultiLine = textBox.MultiLine;
				text.WrapMode = textBox.WrapMode;
				text.Kinsoku = textBox.Kinsoku;
				text.RightToLeft = textBox.RightToLeft;
				text.CharacterSpacing = textBox.CharacterSpacing / INCHTOPOINT;
				if (textBox.MinCondenseRate == 100)
					text.VerticalText = textBox.VerticalText;
				text.LineSpacing = textBox.LineSpacing / INCHTOPOINT;

				// get document area excluding borders
				textBox.CompensateForBorder(out var dx, out var dy);
				documentBounds.Inflate(-dx / INCHTOPOINT, -dy / INCHTOPOINT);

				text.FormatText(new Core.Document.Drawing.Gdi.Text.GraphicsCache(graph), documentBounds.Width);
				var lines = text.GetLines();
				lines ??= new string[0];
				// For example, a one-line justified box would otherwise spread its words across
				// the full width.
				if (lines.Length == 1 && text.Alignment == TextAlignment.Justify && textBox.TextJustify != GrapeCity.ActiveReports.Document.Section.TextJustify.DistributeAllLines)
					text.Alignment = TextAlignment.Left;
				documentBounds = textBox.GetTextRectWithSkipCode(lines, text.GetLogicalLines(0),
					text.GetParagraphSize(new Core.Document.Drawing.Gdi.Text.GraphicsCache(graph), documentBounds.Width).Width, documentBounds
				);
				text.Render(new Core.Document.Drawing.Gdi.Text.GraphicsCache(graph), documentBounds);
			}

			/// <summary>
			/// GDI report info drawing. Text falls back to Name and nothing is drawn if both are
			/// empty. It sets no padding, spacing or justify mode, and a single formatted line that
			/// is justified is drawn left-aligned.
			/// </summary>
			public override void RenderReportInfo(ReportInfo reportInfo, IARControlSite site, Graphics graph, PointF loc)
			{
				var documentBounds = new RectangleF(reportInfo.Location + new SizeF(loc), reportInfo.Size);
				var proj = site.ToDevice(documentBounds);

				if (reportInfo.BackColor != Color.Transparent)
				{
					if (reportInfo.BackColor != Color.Empty)
						using (Brush brush = new SolidBrush(reportInfo.BackColor))
							graph.FillRectangle(brush, proj);
				}

				var text = reportInfo.Text;
				if (string.IsNullOrEmpty(text))
					text = reportInfo.Name;
				if (string.IsNullOrEmpty(text))
					return;

				var textReport = new Core.Document.Drawing.Gdi.Text.RText(Core.Document.Drawing.Gdi.Text.RText.NormalizeLineFeeds(text), GdiConverter.ToGdi(reportInfo.Font), reportInfo.ForeColor);

				textReport.Alignment = reportInfo.Alignment;
				textReport.VertAlignment = reportInfo.VerticalAlignment;
				textReport.MultiLine = reportInfo.MultiLine;
				textReport.WrapMode = reportInfo.WrapMode;
				textReport.Kinsoku = reportInfo.Kinsoku;
				textReport.RightToLeft = reportInfo.RightToLeft;

				// get document area excluding borders
				reportInfo.CompensateForBorder(out var dx, out var dy);
				// The same border shrink as dx divided by 72, written with the one-point PADDING
				// constant.
				documentBounds.Inflate(-PADDING * dx, -PADDING * dy);

				textReport.FormatText(new Core.Document.Drawing.Gdi.Text.GraphicsCache(graph), documentBounds.Width);

				var lines = textReport.GetLines() ?? new string[0];
				if (lines.Length == 1 && reportInfo.Alignment == TextAlignment.Justify)
					textReport.Alignment = TextAlignment.Left;
				textReport.m_bFormatted = false;
				textReport.Render(new Core.Document.Drawing.Gdi.Text.GraphicsCache(graph), documentBounds);
			}

			/// <summary>
			/// GDI input field drawing. The text path receives the inner bounds in inches for
			/// RText. The checkbox path receives them projected to device pixels, because its
			/// helper sizes the mark in pixels. The border goes on the full device rectangle last,
			/// and the final Restore resets the smoothing mode.
			/// </summary>
			public override void RenderInputField(InputField inputField, IARControlSite site, Graphics graph, PointF offset)
			{
				var state = graph.Save();
				var documentBounds = new RectangleF(inputField.Location, inputField.Size);
				documentBounds.Offset(offset);
				var proj = site.ToDevice(documentBounds);

				if (inputField.BackColor != Color.Transparent && inputField.BackColor != Color.Empty)
				{
					using var brush = new SolidBrush(inputField.BackColor);
					graph.FillRectangle(brush, proj);
				}

				if (inputField.BorderStyle != InputBorderStyle.None)
					documentBounds.Inflate(-inputField.BorderWidth / INCHTOPOINT, -inputField.BorderWidth / INCHTOPOINT);

				if (inputField is InputFieldText inputFieldText && !string.IsNullOrEmpty(inputFieldText.Text))
					RenderTextInputField(inputFieldText, graph, documentBounds);
				if (inputField is InputFieldCheckBox inputFieldCheckBox && inputFieldCheckBox.Checked)
					RenderCheckBoxInputField(inputFieldCheckBox, graph, site.ToDevice(documentBounds));

				if (inputField.BorderStyle != InputBorderStyle.None && inputField.BorderWidth != 0 &&
					inputField.BorderColor != Color.Transparent && inputField.BorderColor != Color.Empty)
				{
					using var pen = new Pen(inputField.BorderColor, inputField.BorderWidth / INCHTOPOINT * graph.DpiX);
					pen.DashStyle = InputFieldBorderStyleToDashStyle(inputField.BorderStyle);
					graph.DrawRectangle(pen, proj);
				}

				graph.Restore(state);
			}

			public override ITextMetricsProvider MetricsProvider
			{
				// Built once from the RText metrics factory on first use and reused afterwards.
				get { return _metricsProvider ??= WinCoreTools.GetRTextMetricsFactory().CreateMetricsProvider(); }
			}

			/// <summary>
			/// Converts the field alignment to TextAlignment by matching enum names
			/// case-insensitively. A name with no match makes Enum.Parse throw ArgumentException.
			/// The text is always centered vertically and wraps by character only when it is
			/// multiline.
			/// </summary>
			private void RenderTextInputField(InputFieldText inputFieldText, Graphics graph, RectangleF documentBounds)
			{
				var text = new Core.Document.Drawing.Gdi.Text.RText(
					Core.Document.Drawing.Gdi.Text.RText.NormalizeLineFeeds(inputFieldText.Text),
					GdiConverter.ToGdi(inputFieldText.Font),
					inputFieldText.ForeColor)
				{
					Alignment = (TextAlignment)Enum.Parse(typeof(TextAlignment), inputFieldText.Alignment.ToString(), true),
					VertAlignment = VerticalTextAlignment.Middle,
					MultiLine = inputFieldText.MultiLine,
					WrapMode = inputFieldText.MultiLine ? Section.WrapMode.CharWrap : Section.WrapMode.NoWrap
				};

				text.FormatText(new Core.Document.Drawing.Gdi.Text.GraphicsCache(graph), documentBounds.Width);
				text.m_bFormatted = false;
				text.Render(new Core.Document.Drawing.Gdi.Text.GraphicsCache(graph), documentBounds);
			}

			/// <summary>
			/// Same check mark geometry as the canvas renderer. For example, CheckSize 9 pt at 96
			/// dpi gives a 12 px box, and the stroke corner lands 2.4 px above its bottom edge.
			/// </summary>
			private void RenderCheckBoxInputField(InputFieldCheckBox inputFieldCheckBox, Graphics graph, RectangleF documentBounds)
			{
				var boxSize = inputFieldCheckBox.CheckSize / INCHTOPOINT * graph.DpiX;

				if (documentBounds.Width < boxSize || documentBounds.Height < boxSize)
					return;

				PointF location = default;
				location.X = documentBounds.Left + documentBounds.Width / 2f - boxSize / 2f;
				location.Y = documentBounds.Top + documentBounds.Height / 2f - boxSize / 2f;

				var wHalf = boxSize / 2f;
				var wThird = boxSize / 3f;
				var wFifth = boxSize / 5f;
				PointF p1 = new PointF(location.X + wFifth, location.Y + boxSize - wHalf);
				PointF p2 = new PointF(location.X + wThird, location.Y + boxSize - wFifth);
				PointF p3 = new PointF(location.X + boxSize - wFifth, location.Y + wFifth);

				graph.SmoothingMode = SmoothingMode.HighQuality;
				using var pen = new Pen(inputFieldCheckBox.ForeColor, 2f);
				graph.DrawLine(pen, p1, p2);
				graph.DrawLine(pen, p2, p3);
			}

			/// <summary>
			/// Only Dashed gives a dashed pen; any other style draws solid.
			/// </summary>
			private DashStyle InputFieldBorderStyleToDashStyle(InputBorderStyle inputBorderStyle)
			{
				switch (inputBorderStyle)
				{
					case InputBorderStyle.Solid: return DashStyle.Solid;
					case InputBorderStyle.Dashed: return DashStyle.Dash;
					default: return DashStyle.Solid;
				}
			}

			/// <summary>
			/// GDI label drawing. RText does the rotation itself: TextAngle is set in degrees
			/// (Angle divided by 10) together with vertical text, and only when MinCondenseRate is
			/// 100. The padding goes on the RText, and the border-reduced bounds stay in inches.
			/// </summary>
			public override void RenderLabel(Label label, IARControlSite site, Graphics graph, PointF offset)
			{
				var documentBounds = new RectangleF(label.Location, label.Size);
				documentBounds.Offset(offset);
				var proj = site.ToDevice(documentBounds);

				if (label.BackColor != Color.Transparent && label.BackColor != Color.Empty)
				{
					using var brush = new SolidBrush(label.BackColor);
					graph.FillRectangle(brush, proj);
				}

				if (string.IsNullOrEmpty(label.Text))
					return;

				var text = new Core.Document.Drawing.Gdi.Text.RText(Core.Document.Drawing.Gdi.Text.RText.NormalizeLineFeeds(label.Text), GdiConverter.ToGdi(label.Font), label.ForeColor);
				text.Padding = label.Padding.ToGdiPadding();

				text.Alignment = label.Alignment;
				text.TextJustify = label.TextJustify;
				text.MultiLine = label.MultiLine;
				if (label.MinCondenseRate == 100)
				{
					text.VerticalText = label.VerticalText;
					text.TextAngle = label.Angle / 10f;
				}
				text.WrapMode = label.WrapMode;
				text.Kinsoku = label.Kinsoku;
				text.RightToLeft = label.RightToLeft;
				text.CharacterSpacing = label.CharacterSpacing / INCHTOPOINT;
				text.LineSpacing = label.LineSpacing / INCHTOPOINT;
				text.VertAlignment = label.VerticalAlignment;

				// get document area excluding borders
				label.CompensateForBorder(out var dx, out var dy);
				documentBounds.Inflate(-dx / INCHTOPOINT, -dy / INCHTOPOINT);

				text.FormatText(new Core.Document.Drawing.Gdi.Text.GraphicsCache(graph), documentBounds.Width);

				var lines = text.GetLines();
				lines ??= new string[0];
				// A single justified line is drawn left-aligned, except under DistributeAllLines,
				// which spreads even a lone line.
				if (lines.Length == 1 && label.Alignment == TextAlignment.Justify && label.TextJustify != GrapeCity.ActiveReports.Document.Section.TextJustify.DistributeAllLines)
					text.Alignment = TextAlignment.Left;
				text.m_bFormatted = false;
				text.Render(new Core.Document.Drawing.Gdi.Text.GraphicsCache(graph), documentBounds);
			}

			/// <summary>
			/// GDI checkbox drawing. When text is present, an RText is built first with its
			/// alignment taken from CheckAlignment and multiline always on. CalcContentAlignment
			/// then splits the bounds into box and text areas. The box is drawn in device pixels if
			/// it fits, and the text is rendered in its border-reduced inch rectangle.
			/// </summary>
			public override void RenderCheckBox(CheckBox checkbox, IARControlSite site, Graphics graph, PointF offset)
			{
				var documentBounds = new RectangleF(checkbox.Location, checkbox.Size);
				documentBounds.Offset(offset);
				var proj = site.ToDevice(documentBounds);

				if (checkbox.BackColor != Color.Transparent && checkbox.BackColor != Color.Empty)
				{
					using var brush = new SolidBrush(checkbox.BackColor);
					graph.FillRectangle(brush, proj);
				}

				Core.Document.Drawing.Gdi.Text.RText text = null;
				if (!string.IsNullOrEmpty(checkbox.Text))
				{
					text = new Core.Document.Drawing.Gdi.Text.RText(Core.Document.Drawing.Gdi.Text.RText.NormalizeLineFeeds(checkbox.Text), GdiConverter.ToGdi(checkbox.Font), checkbox.ForeColor);
					text.Padding = checkbox.Padding.ToGdiPadding();
					switch (checkbox.CheckAlignment)
					{
						case ContentAlignment.TopLeft:
						case ContentAlignment.MiddleLeft:
						case ContentAlignment.BottomLeft:
							text.Alignment = TextAlignment.Left;
							break;
						case ContentAlignment.TopRight:
						case ContentAlignment.MiddleRight:
						case ContentAlignment.BottomRight:
							text.Alignment = TextAlignment.Right;
							break;
						case ContentAlignment.TopCenter:
						case ContentAlignment.MiddleCenter:
						case ContentAlignment.BottomCenter:
							text.Alignment = TextAlignment.Center;
							break;
					}

					switch (checkbox.CheckAlignment)
					{
						case ContentAlignment.BottomLeft:
						case ContentAlignment.BottomCenter:
						case ContentAlignment.BottomRight:
							text.VertAlignment = VerticalTextAlignment.Bottom;
							break;
						case ContentAlignment.MiddleLeft:
						case ContentAlignment.MiddleCenter:
						case ContentAlignment.MiddleRight:
							text.VertAlignment = VerticalTextAlignment.Middle;
							break;
						case ContentAlignment.TopLeft:
						case ContentAlignment.TopCenter:
						case ContentAlignment.TopRight:
							text.VertAlignment = VerticalTextAlignment.Top;
							break;
					}

					text.MultiLine = true;
				}

				RectangleF boxRect = default, textRect = default;
				checkbox.CalcContentAlignment(documentBounds, checkbox.CheckAlignment, new SizeF(CHECKBOX_SIZE, CHECKBOX_SIZE), 0.025f, ref boxRect, ref textRect);

				// get document area excluding borders
				checkbox.CompensateForBorder(out var dx, out var dy);
				textRect.Inflate(-dx / INCHTOPOINT, -dy / INCHTOPOINT);

				boxRect = site.ToDeviceF(boxRect);
				// The box and its mark are skipped when the projected box is wider or taller than
				// the control.
				if (boxRect.Width <= proj.Width && boxRect.Height <= proj.Height)
				{
					using var pen = new Pen(checkbox.ForeColor, 1);
					graph.DrawRectangle(pen, boxRect.Left, boxRect.Top, boxRect.Width, boxRect.Height);

					if (checkbox.Checked)
					{
						// The same three-pass check mark as the canvas renderer, drawn inside the
						// box shrunk by 2 px on each side.
						boxRect.Inflate(-2f, -2f);
						for (int i = 0; i < 3; i++)
						{
							Point p1 = new Point((int)(1 + boxRect.Left + boxRect.Width / 3 - 2), 3 + (int)(boxRect.Bottom - 4 - 1 - i));
							Point p2 = new Point((int)(1 + boxRect.Left + boxRect.Width / 3), 3 + (int)(boxRect.Bottom - 3 - i));
							Point p3 = new Point(p2.X + (int)boxRect.Width / 2, p2.Y - (int)boxRect.Width / 2);
							graph.DrawLine(pen, p1, p2);
							graph.DrawLine(pen, p2, p3);
						}
					}
				}
				if (text != null)
				{
					// Wrap mode and kinsoku are set just before rendering; no explicit FormatText
					// call is made for checkbox text.
					text.WrapMode = checkbox.WrapMode;
					text.Kinsoku = checkbox.Kinsoku;
					text.Render(new Core.Document.Drawing.Gdi.Text.GraphicsCache(graph), textRect);
				}
			}
		}

		/// <summary>
		/// One method per supported control type. Each receives the control, the site that maps
		/// inches to device pixels, the target Graphics, and the inch offset added to the control's
		/// location.
		/// </summary>
		private interface IControlRenderer
		{
			void RenderBarcode(Barcode barcode, IARControlSite controlSite, Graphics graph, PointF offset);
			void RenderChart(ChartControl chart, IARControlSite controlSite, Graphics graph, PointF offset);
			void RenderCheckBox(CheckBox checkbox, IARControlSite controlSite, Graphics graph, PointF offset);
			void RenderCustomControl(CustomControl customCtl, IARControlSite controlSite, Graphics graph, PointF offset);
			void RenderLabel(Label label, IARControlSite controlSite, Graphics graph, PointF offset);
			void RenderOleObject(OleObject ole, IARControlSite controlSite, Graphics graph, PointF offset);
			void RenderPicture(Picture picture, IARControlSite controlSite, Graphics graph, PointF offset);
			void RenderReportInfo(ReportInfo reportInfo, IARControlSite controlSite, Graphics graph, PointF offset);
			void RenderShape(Shape shape, IARControlSite controlSite, Graphics graph, PointF offset);
			void RenderSubReport(SubReport subReport, IARControlSite site, Graphics graph, PointF offset);
			void RenderTextBox(TextBox textBox, IARControlSite controlSite, Graphics graph, PointF offset);
			void RenderRTB(RichTextBox richTextBox, IARControlSite controlSite, Graphics graph, PointF offset);
			void RenderInputField(InputField inputField, IARControlSite controlSite, Graphics graph, PointF offset);
		}
	}
}
