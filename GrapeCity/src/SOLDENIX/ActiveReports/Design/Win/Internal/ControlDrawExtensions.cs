/*
 * Draws report controls onto a GDI+ Graphics surface, at positions given in inches and offset by
 * an origin, using either a GDI-based or a canvas-based text renderer. The public Draw picks the
 * renderer from the compatibility mode, and the private Draw tests the control's type and calls
 * the matching IControlRenderer method. ControlRendererBase holds the drawing both renderers
 * share: rich text, subreport, shape, picture, chart and barcode. GdiTextRenderer lays text out
 * through RText in inches, while CanvasTextRenderer builds a StringFormatEx and draws through an
 * IDrawingCanvas in twips. Each Render method converts control bounds to device pixels through the
 * control site, and many save and restore Graphics state around their clipping.
 */
using FontConverter3 = GrapeCity.ActiveReports.Design.Win.Internal.GdiConversionExtensions;
using GraphicsUnitConverter = GrapeCity.ActiveReports.Design.Win.Internal.GraphicsDrawingExtensions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Text;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Document;
using GrapeCity.ActiveReports.Win.Services;
using StringAlignment = System.Drawing.StringAlignment;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using GrapeCity.ActiveReports.Data;
	using GrapeCity.ActiveReports.Drawing;
	using GrapeCity.ActiveReports.Rendering.Tools;
	using GrapeCity.ActiveReports.Win;
	using IDrawingCanvas = GrapeCity.ActiveReports.Drawing.IDrawingCanvas;
	using WrapMode = GrapeCity.ActiveReports.Drawing.WrapMode;
	using TextJustify = GrapeCity.ActiveReports.Drawing.TextJustify;
	using TextAlignment = GrapeCity.ActiveReports.Document.Section.TextAlignment;
	using VerticalTextAlignment = GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment;
	using InputTextAlign = GrapeCity.ActiveReports.Document.Section.InputTextAlign;
	using InputBorderStyle = GrapeCity.ActiveReports.Document.Section.InputBorderStyle;
	using ContentAlignment = System.Drawing.ContentAlignment;
	using CompatibilityModes = GrapeCity.ActiveReports.Document.CompatibilityModes;

	/// <summary>
	/// Hidden from editor member lists; the class is internal and only serves the designer's
	/// drawing path.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal static class ControlDrawExtensions
	{
		/// <summary>
		/// 1440 twips per inch; converts pixel and inch values into the twip units the canvas and
		/// HTML renderers take.
		/// </summary>
		private const float TwipsPerInch = 1440f;
		/// <summary>
		/// 20 twips per point; converts character and line spacing given in points into twips for
		/// StringFormatEx.
		/// </summary>
		private const float TwipsPerPoint = 20f;
		/// <summary>
		/// Side of the check square, in inches, passed to CalcContentAlignment when laying out
		/// check boxes.
		/// </summary>
		private const float CHECKBOX_SIZE = 0.125f;
		/// <summary>
		/// Points per inch; border widths, padding and line weights arrive in points and are
		/// divided by this to get inches.
		/// </summary>
		private const float INCHTOPOINT = 72f;
		/// <summary>
		/// One seventy-second of an inch, so PADDING times a border width in points gives that
		/// width in inches, the same as dividing by INCHTOPOINT.
		/// </summary>
		private const float PADDING = 0.013888889f;
		#region Draw method
		/// <summary>
		/// Shared stateless renderer instances, reused for every GDI-mode draw and for
		/// cross-platform draws that have no font resolver.
		/// </summary>
		private static readonly IControlRenderer GdiRenderer = new GdiTextRenderer();
		/// <summary>
		/// A null fonts factory makes this shared canvas renderer fall back to
		/// FontsFactoryProvider.Instance whenever it draws text.
		/// </summary>
		private static readonly IControlRenderer GcRenderer = new CanvasTextRenderer(null);

		/// <summary>
		/// Entry point: picks a renderer from the compatibility mode and forwards to the private
		/// dispatcher. GDI mode uses the shared GDI renderer; any other mode uses the shared canvas
		/// renderer, unless the mode is CrossPlatform and a font resolver is supplied. In that case
		/// a fresh canvas renderer is built for this one call, so that fonts come from the
		/// resolver.
		/// </summary>
		internal static void Draw(this ARControl control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset, CompatibilityModes mode, GrapeCity.ActiveReports.IFontResolver fontResolver)
		{
			IControlRenderer renderer = mode == CompatibilityModes.GDI ? GdiRenderer : GcRenderer;
			if(mode == CompatibilityModes.CrossPlatform && fontResolver != null)
			{
				// Built per call because the resolver is call-specific and cannot live in the
				// shared static instance.
				renderer = new CanvasTextRenderer(new FontsFactoryAdapter(fontResolver));
			}
			Draw(control, controlSite, graphicsCache, originOffset, renderer);

		}

		/// <summary>
		/// Dispatches on the control's runtime type through a chain of type tests. The first test
		/// that matches wins, so if one of these types derives from another, the order of the chain
		/// decides which method runs. A control that matches none of the tests is not drawn.
		/// GdiTextRenderer also calls this to draw an ARControl that is hosted inside a
		/// CustomControl.
		/// </summary>
		private static void Draw(this ARControl control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset, IControlRenderer renderer)
		{

			if(control is Barcode barcode)
				renderer.RenderBarcode(barcode, controlSite, graphicsCache, originOffset);
			else if(control is ChartControl chartControl)
				renderer.RenderChart(chartControl, controlSite, graphicsCache, originOffset);
			else if(control is CheckBox checkBox)
				renderer.RenderCheckBox(checkBox, controlSite, graphicsCache, originOffset);
			else if(control is CustomControl customControl)
				renderer.RenderCustomControl(customControl, controlSite, graphicsCache, originOffset);
			else if(control is Label label)
				renderer.RenderLabel(label, controlSite, graphicsCache, originOffset);
			else if(control is OleObject oleObject)
				renderer.RenderOleObject(oleObject, controlSite, graphicsCache, originOffset);
			else if(control is Picture picture)
				renderer.RenderPicture(picture, controlSite, graphicsCache, originOffset);
			else if(control is ReportInfo reportInfo)
				renderer.RenderReportInfo(reportInfo, controlSite, graphicsCache, originOffset);
			else if(control is Shape shape)
				renderer.RenderShape(shape, controlSite, graphicsCache, originOffset);
			else if(control is SubReport subReport)
				renderer.RenderSubReport(subReport, controlSite, graphicsCache, originOffset);
			else if(control is TextBox textBox)
				renderer.RenderTextBox(textBox, controlSite, graphicsCache, originOffset);
			else if(control is RichTextBox textbox)
				renderer.RenderRTB(textbox, controlSite, graphicsCache, originOffset);
			else if(control is InputField inputField)
				renderer.RenderInputField(inputField, controlSite, graphicsCache, originOffset);
		}

		/// <summary>
		/// Implements the drawing that does not depend on the text engine (rich text, subreport,
		/// shape, picture, chart, barcode) and leaves the seven text-bearing or placeholder
		/// controls abstract for the two concrete renderers.
		/// </summary>
		private abstract class ControlRendererBase : IControlRenderer
		{
			public abstract void RenderOleObject(OleObject control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset);

			public abstract void RenderCustomControl(CustomControl control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset);

			public abstract void RenderTextBox(TextBox control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset);

			public abstract void RenderCheckBox(CheckBox control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset);

			public abstract void RenderReportInfo(ReportInfo control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset);

			public abstract void RenderLabel(Label control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset);

			public abstract void RenderInputField(InputField control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset);

			/// <summary>
			/// Draws an HTML-backed rich text box. Instead of drawing through the Graphics
			/// translation, it cancels the translation and moves HtmlItem.Location by the same
			/// amount, converted to twips. With an offset of 96 px, scale 1, 96 dpi and location.X
			/// of 0.5 in, the location becomes (1 + 0.5) × 1440 = 2160 twips. The caller's saved
			/// state is restored in the finally block.
			/// </summary>
			private void RenderRTBHtml(RichTextBox control, Graphics graphics, Rectangle devBox, PointF location, GraphicsState graphicsState)
			{
				// Measuring must happen before HtmlItem is positioned and drawn.
				control.EnsureMeasured();
				try
				{
					graphics.IntersectClip(devBox);
					var matrix = graphics.Transform;
					var elements = matrix.Elements;
					// The translation is applied in world units, so dividing by the scale elements
					// makes it cancel the device offset exactly once the transform scales it.
					graphics.TranslateTransform(-matrix.OffsetX / elements[0], -matrix.OffsetY / elements[3]);
					// Offset in pixels ÷ (dpi × scale) gives inches; adding the inner location and
					// multiplying by TwipsPerInch gives twips.
					control.HtmlItem.Location = new PointF((matrix.OffsetX / (graphics.DpiX * elements[0]) + location.X) * TwipsPerInch,
						(matrix.OffsetY / (graphics.DpiY * elements[3]) + location.Y) * TwipsPerInch);

					// The canvas works in inches on this Graphics, and images are converted with
					// the viewer converter service.
					var drawingCanvas = GrapeCity.ActiveReports.Drawing.Gdi.GraphicsCanvasFactory.Create(graphics, GlobalFonts.Fonts,
						new GrapeCity.ActiveReports.Drawing.Gdi.GraphicsCanvasFactory.CanvasSettings()
						{
							GraphicsUnit = GraphicsUnit.Inch,
							ImageConverterService = GrapeCity.ActiveReports.ReportsCore.Tools.ImageConverterService.InstanceViewer,
							LineBreaking = GrapeCity.ActiveReports.Configuration.SettingsExtensions.LineBreaking
						});
					control.HtmlItem.Draw(new GrapeCity.ActiveReports.Drawing.GraphicsRenderContext(
						new GrapeCity.ActiveReports.Rendering.Export.TargetDevice(
							GrapeCity.ActiveReports.PageReportModel.TargetDeviceKind.All,
							GrapeCity.ActiveReports.Rendering.Export.InteractivityType.BuiltinHyperlinks,
							null,
							false,
							false),
						drawingCanvas,
						control.MetricsProvider,
						RenderersFactory.Instance,
						null,
						null,
						true,
						true,
						true));
					(drawingCanvas as IDisposable)?.Dispose();
				}
				finally
				{
					// Restores the state saved in RenderRTB, which undoes both the clip and the
					// translation change even if drawing throws.
					graphics.Restore(graphicsState);
				}
			}

			/// <summary>
			/// Draws an RTF rich text box in one of two ways, chosen by RtfRenderingType. For any
			/// type other than RTF, the content is rasterised by RichTextService to a bitmap as
			/// wide as devBox in inches, then drawn at the device box corner. For RTF, the
			/// control's DDWord renderer draws directly at the inset location using the control's
			/// inch size; if DDWord is null, nothing but the background appears.
			/// </summary>
			private void RenderRTBRtf(RichTextBox control, Graphics graphics, Rectangle devBox, PointF location, GraphicsState graphicsState)
			{
				try
				{
					graphics.IntersectClip(devBox);
					if(control.RtfRenderingType != GrapeCity.ActiveReports.SectionReportModel.RichTextRenderingType.RTF)
					{
						// Device width and height are divided by dpi to give inches, and the
						// vertical dpi is passed so the bitmap matches the surface resolution.
						using(MemoryStream ms = new MemoryStream(RichTextService.Instance.RenderBitmap(
							control.RTF, devBox.Width / graphics.DpiX, true,
							0, devBox.Height / graphics.DpiY, graphics.DpiY).Data))
						{
							using(System.Drawing.Image image = System.Drawing.Image.FromStream(ms, false, false))
								graphics.DrawImage(image, devBox.Location);
						}
					}
					else
					{
						if(control.DDWord != null)
						{
							// Copies the Multiline setting onto the renderer before each draw, so
							// that changes made in the designer take effect.
							control.DDWord.Multiline = control.Multiline;
							(control.DDWord as IRichTextRenderer)
								.Render(graphics, location, control.Width, 0, control.Height);
						}
					}
				}
				finally
				{
					// Undoes the clip set above, using the state saved by the caller.
					graphics.Restore(graphicsState);
				}
			}

			/// <summary>
			/// Fills the background over the full device box. It then draws the content inset by
			/// the border, converted from points to inches through PADDING. HtmlItem takes
			/// precedence over RTF. The RTF path runs only in GDI compatibility mode, so a non-GDI
			/// control with no HtmlItem shows just its background.
			/// </summary>
			public void RenderRTB(RichTextBox control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset)
			{
				Graphics graphics = graphicsCache.Graphics;
				RectangleF controlBounds = new RectangleF(control.Location, control.Size);
				controlBounds.Offset(originOffset);
				// The device box is taken before the border inset, so the background and clip
				// cover the whole control.
				Rectangle devBox = controlSite.ToDevice(controlBounds);

				control.CompensateForBorder(out float borderWidth, out float borderHeight);
				controlBounds.Inflate(-PADDING * borderWidth, -PADDING * borderHeight);
				PointF location = controlBounds.Location;

				if(control.BackColor != Color.Transparent &&
				   control.BackColor != Color.Transparent &&
				   control.BackColor != Color.Empty)
				{
					graphics.FillRectangle(new SolidBrush(control.BackColor), devBox);
				}

				// Saved here so that each helper's finally block can return the Graphics to this
				// state.
				var graphicsState = graphics.Save();
				if(control.HtmlItem != null)
				{
					RenderRTBHtml(control, graphics, devBox, location, graphicsState);

				}
				else if(control.CompatibilityMode == CompatibilityModes.GDI)
				{
					RenderRTBRtf(control, graphics, devBox, location, graphicsState);
				}
			}

			/// <summary>
			/// Shows a subreport in the designer as its report name, in Arial 10 pt, trimmed with
			/// an ellipsis. When no report name is set, nothing is drawn.
			/// </summary>
			public void RenderSubReport(SubReport control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset)
			{
				if(string.IsNullOrEmpty(control.ReportName))
					return;

				RectangleF controlBounds = new RectangleF(control.Location, control.Size);
				controlBounds.Offset(originOffset);

				control.CompensateForBorder(out float borderWidth, out float borderHeight);

				controlBounds.Inflate(-PADDING * borderWidth, -PADDING * borderHeight);
				// Holds the font family name used for the caption.
				const string subReportText = "Arial";
				using(System.Drawing.Font font = new System.Drawing.Font(subReportText, 10f, System.Drawing.FontStyle.Regular))
				{
					using(var stringFormat = new StringFormat(StringFormat.GenericTypographic))
					{
						stringFormat.Trimming = StringTrimming.EllipsisCharacter;
						// The inch bounds are multiplied by the cache's dpi to get pixels
						// directly, not converted through the control site.
						graphicsCache.Graphics.DrawString(control.ReportName, font, SystemBrushes.ControlText, new RectangleF(controlBounds.X * graphicsCache.DpiX, controlBounds.Y * graphicsCache.DpiY, controlBounds.Width * graphicsCache.DpiX,
							controlBounds.Height * graphicsCache.DpiY));
					}
				}
			}

			/// <summary>
			/// Fills the shape, then outlines it. The background is filled when the colour is not
			/// transparent or when a gradient or pattern style is used. The outline is skipped when
			/// LineStyle is Transparent. Corner radii are in inches and converted with the
			/// horizontal dpi for all four corners.
			/// </summary>
			public void RenderShape(Shape control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset)
			{
				RectangleF controlBounds = new RectangleF(control.Location, control.Size);
				controlBounds.Offset(originOffset);
				var gr = graphicsCache.Graphics;
				var devBox = controlSite.ToDevice(controlBounds);
				// Half the line weight converted from points to pixels, with a floor of 1. A 3 pt
				// line at 96 dpi gives 1.5/72×96 = 2 px. A 1 pt line gives 0.67, which truncates
				// to 0 and is raised to 1.
				int halfLineWeight = Math.Max(1, PointsToPixels(control.LineWeight / 2f, gr.DpiY));

				// A non-solid style is filled even when BackColor is transparent, because
				// gradients and patterns also use BackColor2.
				if(control.BackColor != Color.Transparent || control.BackgroundStyle != BackgroundStyle.Solid)
				{
					var brush = GraphicsUnitConverter.CreateBrush(gr, control.BackgroundStyle,
						FontConverter3.ToGdi(control.BackgroundPattern), control.GradientStyle,
						devBox, control.BackColor, control.BackColor2);
					switch(control.Style)
					{
						case ShapeType.Rectangle:
							gr.FillRectangle(brush, devBox);
							break;
						case ShapeType.RoundRect:
							GraphicsUnitConverter.FillRound(gr, devBox, brush,
								InchsToPixels(control.RectRadiusTL, gr.DpiX),
								InchsToPixels(control.RectRadiusTR, gr.DpiX),
								InchsToPixels(control.RectRadiusBR, gr.DpiX),
								InchsToPixels(control.RectRadiusBL, gr.DpiX));
							break;
						case ShapeType.Ellipse:
							gr.FillEllipse(brush, devBox);
							break;
					}
					brush.Dispose();
				}

				if(control.LineStyle != LineStyle.Transparent)
				{
					using(Pen pen = new Pen(control.LineColor, halfLineWeight))
					{
						switch(control.Style)
						{
							case ShapeType.Rectangle:
								// A plain rectangle reuses the rounded outline routine with all
								// four radii at zero; the line style enum is passed as its integer
								// value.
								GraphicsUnitConverter.DrawRoundWithDoubleLine(gr, devBox, pen, (int)control.LineStyle, 0, 0, 0, 0);
								break;
							case ShapeType.RoundRect:
								GraphicsUnitConverter.DrawRoundWithDoubleLine(gr, devBox, pen, (int)control.LineStyle,
									InchsToPixels(control.RectRadiusTL, gr.DpiX),
									InchsToPixels(control.RectRadiusTR, gr.DpiX),
									InchsToPixels(control.RectRadiusBR, gr.DpiX),
									InchsToPixels(control.RectRadiusBL, gr.DpiX));
								break;
							case ShapeType.Ellipse:
								GraphicsUnitConverter.DrawEllipseDoubleLine(gr, devBox, pen, (int)control.LineStyle);
								break;
						}
					}
				}
			}

			/// <summary>
			/// Inches to pixels with truncation; a null value counts as zero. For example, 0.25 in
			/// at 96 dpi gives 24 px.
			/// </summary>
			private static int InchsToPixels(float? a, float b) => (int)(a.GetValueOrDefault() * b);

			/// <summary>
			/// Points to pixels with truncation; a null value counts as zero. For example, 9 pt at
			/// 96 dpi gives 9/72×96 = 12 px.
			/// </summary>
			private static int PointsToPixels(float? a, float b) => (int)(a.GetValueOrDefault() / INCHTOPOINT * b);

			/// <summary>
			/// Picture drawing is handed to PictureRenderer with an unrounded float device
			/// rectangle.
			/// </summary>
			public void RenderPicture(Picture control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset)
			{
				RectangleF controlBounds = new RectangleF(control.Location, control.Size);
				controlBounds.Offset(originOffset);
				var gr = graphicsCache.Graphics;
				var devBox = controlSite.ToDeviceF(controlBounds);
				PictureRenderer.DrawContent(gr, devBox, control);
			}

			/// <summary>
			/// Draws the chart clipped to its device box with anti-aliasing on. It then restores
			/// the smoothing mode, the cloned clip and the saved state, and disposes the clone. The
			/// final argument tells the chart renderer whether the control is in cross-platform
			/// mode.
			/// </summary>
			public void RenderChart(ChartControl control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset)
			{
				RectangleF controlBounds = new RectangleF(control.Location, control.Size);
				controlBounds.Offset(originOffset);
				var devBox = controlSite.ToDevice(controlBounds);
				var gr = graphicsCache.Graphics;

				var stateClip = gr.Save();
				var preClip = gr.Clip.Clone();
				gr.IntersectClip(devBox);
				var stateSmoothing = gr.SmoothingMode;
				gr.SmoothingMode = SmoothingMode.AntiAlias;
				GdiChartRenderer.Instance.DrawContent(control.CoreChart, true, gr, Rectangle.Round(devBox), Rectangle.Round(devBox), null, control.CompatibilityMode == CompatibilityModes.CrossPlatform);
				gr.SmoothingMode = stateSmoothing;
				gr.Clip = preClip;
				gr.Restore(stateClip);
				preClip.Dispose();
			}

			/// <summary>
			/// Draws a barcode. Two rectangles are used: the barcode bounds clip the bars, and the
			/// wider background bounds receive the back colour and any error text. The clipped
			/// device box is converted back to twips for RenderImpl. RenderImpl receives a factory
			/// for the drawing device and a callback for the no-fit case.
			/// </summary>
			public void RenderBarcode(Barcode barcode, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset)
			{
				var gr = graphicsCache.Graphics;
				var controlBounds = barcode.GetBarcodeBounds();
				controlBounds.Offset(originOffset);
				var devBox = controlSite.ToDevice(controlBounds);
				var bgBounds = barcode.GetBgBounds();
				bgBounds.Offset(originOffset);
				var devBgRect = controlSite.ToDevice(bgBounds);
				if(barcode.BackColor != Color.Transparent && barcode.BackColor != Color.Empty)
				{
					using(var brush = new SolidBrush(barcode.BackColor))
					{
						gr.FillRectangle(brush, devBgRect);
					}
				}
				var graphicsState = gr.Save();
				try
				{
					gr.IntersectClip(devBox);
					// Pixels × 1440 ÷ dpi gives twips; at 96 dpi, a box at x = 96 px starts at
					// 1440 twips.
					var locClipRect = new RectangleF(devBox.X * TwipsPerInch / gr.DpiX, devBox.Y * TwipsPerInch / gr.DpiY, devBox.Width * TwipsPerInch / gr.DpiX, devBox.Height * TwipsPerInch / gr.DpiY);
					barcode.RenderImpl(locClipRect, (devBoxF) => new BarcodeDrawingDevice(gr, barcode, devBoxF), () =>
					{
						// The state is restored first so that the clip to the bar area is removed
						// before the message fills the whole background. It is then set to null so
						// that the restore at the end does not run a second time.
						gr.Restore(graphicsState);
						graphicsState = null;
						// Paints the ErrBarcodeFit resource text in white on a black background
						// over the full background rectangle.
						gr.FillRectangle(Brushes.Black, devBgRect);
						gr.DrawString(GrapeCity.ActiveReports.Design.Resources.CommonResources.ErrBarcodeFit, FontConverter3.ToGdi(barcode.Font), Brushes.White, devBgRect);
					});
				}
				catch(Exception ex)
				{
					// For an exception, the same steps are followed, but with a light grey fill
					// and the message from Barcode.GetErrorMessage.
					gr.Restore(graphicsState);
					graphicsState = null;
					gr.FillRectangle(Brushes.LightGray, devBgRect);
					gr.DrawString(Barcode.GetErrorMessage(ex), FontConverter3.ToGdi(barcode.Font), Brushes.Black, devBgRect);
				}
				// Runs only when neither the no-fit callback nor the exception handler has already
				// restored the state.
				if(graphicsState != null)
					gr.Restore(graphicsState);
			}
		}
		/// <summary>
		/// Draws text-bearing controls by converting pixel bounds to twips and calling
		/// IDrawingCanvas.DrawString with a StringFormatEx built from the control's properties. OLE
		/// and custom controls are drawn as white placeholder boxes showing their class or type
		/// name.
		/// </summary>
		private sealed class CanvasTextRenderer : ControlRendererBase
		{
			private readonly GrapeCity.ActiveReports.Drawing.Core.IFontsFactory _fontsFactory;
			private readonly GrapeCity.ActiveReports.Drawing.Core.LineBreakingAlgorithm _lineBreaking;

			public CanvasTextRenderer(GrapeCity.ActiveReports.Drawing.Core.IFontsFactory fontsFactory = null)
			{
				_fontsFactory = fontsFactory;
				// The line-breaking setting is read once, at construction, so the static shared
				// instance keeps whatever value was current when it was created.
				_lineBreaking = GrapeCity.ActiveReports.Configuration.SettingsExtensions.LineBreaking;
			}

			/// <summary>
			/// Placeholder only: a white box showing "OLE: " followed by the class, or an empty box
			/// when the class is null.
			/// </summary>
			public override void RenderOleObject(OleObject control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset)
			{
				RectangleF boundsF = new RectangleF(control.Location, control.Size);
				boundsF.Offset(originOffset);
				RectangleF devBox = controlSite.ToDeviceF(boundsF);
				graphicsCache.Graphics.FillRectangle(Brushes.White, devBox);
				if(control.Class != null)
				{
					graphicsCache.Graphics.DrawString("OLE: " + control.Class, SystemFonts.DefaultFont, Brushes.Black, devBox, StringFormat.GenericDefault);
				}
			}

			/// <summary>
			/// Placeholder only: a white box showing the assembly-qualified type name, or an empty
			/// box when the type is null.
			/// </summary>
			public override void RenderCustomControl(CustomControl control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset)
			{
				RectangleF boundsF = new RectangleF(control.Location, control.Size);
				boundsF.Offset(originOffset);
				RectangleF devBox = controlSite.ToDeviceF(boundsF);
				graphicsCache.Graphics.FillRectangle(Brushes.White, devBox);
				if(control.Type != null)
				{
					graphicsCache.Graphics.DrawString(control.Type.AssemblyQualifiedName, SystemFonts.DefaultFont, Brushes.Black, devBox, StringFormat.GenericDefault);
				}
			}

			/// <summary>
			/// Fills the background, then returns early when there is no text. Otherwise the text
			/// box is inset by the border and padding, both in points. The box is converted to
			/// pixels, a StringFormatEx is built from the alignment, wrap, spacing and direction
			/// settings, and the text is drawn clipped to the device box.
			/// </summary>
			public override void RenderTextBox(TextBox control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset)
			{
				Graphics graphics = graphicsCache.Graphics;
				RectangleF controlBounds = new RectangleF(control.Location, control.Size);
				controlBounds.Offset(originOffset);
				Rectangle devBox = controlSite.ToDevice(controlBounds);

				if(control.BackColor != Color.Transparent &&
				   control.BackColor != Color.Empty)
				{
					using(var brush = new SolidBrush(control.BackColor))
					{
						graphics.FillRectangle(brush, devBox);
					}
				}

				if(string.IsNullOrEmpty(control.Text))
				{
					return;
				}

				control.CompensateForBorder(out float borderWidth, out float borderHeight);

				// Border sizes are in points; dividing by 72 gives the inch inset taken from each
				// side.
				controlBounds.Inflate(-borderWidth / INCHTOPOINT, -borderHeight / INCHTOPOINT);

				var padding = control.Padding;
				// Padding in points is converted to inches and then to pixels. With X = 1 in, Left
				// padding of 7.2 pt and 96 dpi, X becomes (1 + 0.1) × 96 = 105.6 px.
				controlBounds = new RectangleF((controlBounds.X + padding.Left / INCHTOPOINT) * graphicsCache.DpiX, (controlBounds.Y + padding.Top / INCHTOPOINT) * graphicsCache.DpiY,
					(controlBounds.Width - padding.Horizontal / INCHTOPOINT) * graphicsCache.DpiX, (controlBounds.Height - padding.Vertical / INCHTOPOINT) * graphicsCache.DpiY);

				var text = RText.NormalizeLineFeeds(control.Text);
				var format = new StringFormatEx();

				if(control.Alignment == TextAlignment.Justify)
				{
					format.Alignment = StringAlignmentEx.Justify;
					// Auto and Distribute map by name, and every other TextJustify value becomes
					// DistributeAllLines.
					format.TextJustify = control.TextJustify == GrapeCity.ActiveReports.Document.Section.TextJustify.Auto ? TextJustify.Auto
						: control.TextJustify == GrapeCity.ActiveReports.Document.Section.TextJustify.Distribute ? TextJustify.Distribute : TextJustify.DistributeAllLines;
				}
				else
				{
					// The cast keeps the numeric value, so this mapping relies on
					// StringAlignmentEx sharing Near, Center and Far values with StringAlignment.
					// Any alignment other than Left or Right becomes Center.
					format.Alignment = (StringAlignmentEx)(control.Alignment == TextAlignment.Left
						? StringAlignment.Near
						: control.Alignment == TextAlignment.Right ? StringAlignment.Far : StringAlignment.Center);
				}
				if(!control.MultiLine)
				{
					format.WrapMode = WrapMode.NoWrap;
					// Single-line controls do not wrap and show only the text up to the first
					// non-blank line.
					text = GetOneLineText(text);

				}
				else
				{
					format.WrapMode = control.WrapMode== GrapeCity.ActiveReports.Document.Section.WrapMode.WordWrap ? WrapMode.WordWrap
							: control.WrapMode== GrapeCity.ActiveReports.Document.Section.WrapMode.CharWrap ? WrapMode.CharWrap : WrapMode.NoWrap;
				}
				format.IsRightToLeft = control.RightToLeft;
				// Spacing in points is converted to twips, so 1.5 pt becomes 30.
				format.CharacterSpacing = control.CharacterSpacing * TwipsPerPoint;
				format.LineSpacing =  control.LineSpacing * TwipsPerPoint;
				format.LineAlignment = (StringLineAlignmentEx)(control.VerticalAlignment == VerticalTextAlignment.Top
					? StringAlignment.Near
					: control.VerticalAlignment == VerticalTextAlignment.Bottom ? StringAlignment.Far : StringAlignment.Center);
				// Vertical text applies only when MinCondenseRate is 100; otherwise the format
				// keeps its default orientation.
				if(control.MinCondenseRate == 100)
				{
					format.IsVertical = control.VerticalText;
				}

				// State is saved before clipping so that the Restore at the end removes the clip
				// for the next control.
				var graphicsState = graphicsCache.Graphics.Save();
				graphicsCache.Graphics.IntersectClip(devBox);
				var canvas = GrapeCity.ActiveReports.Drawing.Gdi.GraphicsCanvasFactory.Create(graphicsCache.Graphics,
					_fontsFactory ?? FontsFactoryProvider.Instance,
					new GrapeCity.ActiveReports.Drawing.Gdi.GraphicsCanvasFactory.CanvasSettings()
					{
						LineBreaking = _lineBreaking
					});
				using(var brush = canvas.CreateSolidBrush(control.ForeColor))
				{
					DrawString(canvas, text, control.Font, brush, format, controlBounds, graphicsCache.Graphics.DpiX, graphicsCache.Graphics.DpiY);
				}
				graphicsCache.Graphics.Restore(graphicsState);
			}

			/// <summary>
			/// Same canvas text path as RenderTextBox, with three differences: an empty Text falls
			/// back to the control Name, no padding or spacing is applied, and justified text
			/// always uses TextJustify.Auto. Nothing is drawn when both Text and Name are empty.
			/// </summary>
			public override void RenderReportInfo(ReportInfo control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset)
			{
				Graphics graphics = graphicsCache.Graphics;
				// The origin offset is added to the location before the rectangle is built, which
				// gives the same result as offsetting afterwards.
				RectangleF controlBounds = new RectangleF(control.Location + new SizeF(originOffset), control.Size);

				Rectangle devBox = controlSite.ToDevice(controlBounds);

				if(control.BackColor != Color.Transparent &&
				   control.BackColor != Color.Empty)
				{
					using(Brush brush = new SolidBrush(control.BackColor))
					{
						graphics.FillRectangle(brush, devBox);
					}
				}

				string text = control.Text;

				if(string.IsNullOrEmpty(text))
				{
					text = control.Name;
				}
				if(string.IsNullOrEmpty(text))
					return;
				text = RText.NormalizeLineFeeds(text);

				control.CompensateForBorder(out float borderWidth, out float borderHeight);

				controlBounds.Inflate(-borderWidth / INCHTOPOINT, -borderHeight / INCHTOPOINT);
				controlBounds = new RectangleF(controlBounds.X * graphicsCache.DpiX, controlBounds.Y * graphicsCache.DpiY, controlBounds.Width * graphicsCache.DpiX, controlBounds.Height * graphicsCache.DpiY);

				var format = new StringFormatEx();

				if(control.Alignment == TextAlignment.Justify)
				{
					format.Alignment = StringAlignmentEx.Justify;
					format.TextJustify = TextJustify.Auto;
				}
				else
				{
					format.Alignment = (StringAlignmentEx)(control.Alignment == TextAlignment.Left
						? StringAlignment.Near
						: control.Alignment == TextAlignment.Right ? StringAlignment.Far : StringAlignment.Center);
				}

				if(!control.MultiLine)
				{
					format.WrapMode = WrapMode.NoWrap;
					text = GetOneLineText(text);
				}
				else
				{
					format.WrapMode = control.WrapMode == GrapeCity.ActiveReports.Document.Section.WrapMode.WordWrap ? WrapMode.WordWrap :
						control.WrapMode == GrapeCity.ActiveReports.Document.Section.WrapMode.CharWrap ? WrapMode.CharWrap : WrapMode.NoWrap;
				}

				format.IsRightToLeft = control.RightToLeft;

				format.LineAlignment = (StringLineAlignmentEx)(control.VerticalAlignment == VerticalTextAlignment.Top
					? StringAlignment.Near
					: control.VerticalAlignment == VerticalTextAlignment.Bottom ? StringAlignment.Far : StringAlignment.Center);
				var graphicsState = graphicsCache.Graphics.Save();
				graphicsCache.Graphics.IntersectClip(devBox);
				var canvas = GrapeCity.ActiveReports.Drawing.Gdi.GraphicsCanvasFactory.Create(graphicsCache.Graphics,
					_fontsFactory ?? FontsFactoryProvider.Instance,
					new GrapeCity.ActiveReports.Drawing.Gdi.GraphicsCanvasFactory.CanvasSettings()
					{
						LineBreaking = _lineBreaking
					});
				using(var brush = canvas.CreateSolidBrush(control.ForeColor))
					DrawString(canvas, text, control.Font,
						brush, format, controlBounds, graphicsCache.Graphics.DpiX, graphicsCache.Graphics.DpiY);
				graphicsCache.Graphics.Restore(graphicsState);
			}

			/// <summary>
			/// Fills the background, then draws the content inset by the border width in points
			/// when a border style is set. It then draws the field's text or check mark, and
			/// finally the border over the full device box. The Graphics state is saved first, so
			/// the smoothing mode changed by the check mark helper is restored at the end.
			/// </summary>
			public override void RenderInputField(InputField control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset)
			{
				var prevClip = graphicsCache.Graphics.Save();

				RectangleF controlBounds = new RectangleF(control.Location, control.Size);
				controlBounds.Offset(originOffset);

				Rectangle devBox = controlSite.ToDevice(controlBounds);

				if(control.BackColor != Color.Transparent &&
				   control.BackColor != Color.Empty)
				{
					using(var brush = new SolidBrush(control.BackColor))
					{
						graphicsCache.Graphics.FillRectangle(brush, devBox);
					}
				}

				if(control.BorderStyle != InputBorderStyle.None)
				{
					controlBounds.Inflate(-control.BorderWidth / INCHTOPOINT, -control.BorderWidth / INCHTOPOINT);
				}
				// From here on the bounds are in pixels, which both helpers in this class expect.
				controlBounds = new RectangleF(controlBounds.X * graphicsCache.DpiX, controlBounds.Y * graphicsCache.DpiY, controlBounds.Width * graphicsCache.DpiX, controlBounds.Height * graphicsCache.DpiY);

				if(control is InputFieldText inputFieldText && !string.IsNullOrEmpty(inputFieldText.Text))
				{
					RenderTextInputField(inputFieldText, graphicsCache, controlBounds);
				}
				if(control is InputFieldCheckBox inputFieldCheckBox && inputFieldCheckBox.Checked)
				{
					RenderCheckBoxInputField(inputFieldCheckBox, graphicsCache, controlBounds);
				}
				// A border is drawn only when there is a style, a non-zero width and a visible
				// colour.
				if(control.BorderStyle != InputBorderStyle.None && control.BorderWidth != 0 && control.BorderColor !=Color.Transparent && control.BorderColor != Color.Empty)
				{
					// Pen width is converted from points to pixels using the horizontal dpi; 1.5
					// pt at 96 dpi gives 2 px.
					using(Pen pen = new Pen(control.BorderColor, control.BorderWidth / INCHTOPOINT * graphicsCache.Graphics.DpiX))
					{
						pen.DashStyle = InputFieldBorderStyleToDashStyle(control.BorderStyle);
						graphicsCache.Graphics.DrawRectangle(pen, devBox);
					}
				}

				graphicsCache.Graphics.Restore(prevClip);
			}

			/// <summary>
			/// Draws input text centred vertically in the pixel bounds. Single-line fields show
			/// only the text up to the first non-blank line without wrapping; multi-line fields
			/// wrap by character.
			/// </summary>
			private void RenderTextInputField(InputFieldText control, GraphicsCache graphicsCache, RectangleF controlBounds)
			{
				var text = RText.NormalizeLineFeeds(control.Text);
				var format = new StringFormatEx
				{
					Alignment = TextAlignmentToStringAlignmentEx(control.Alignment),
					LineAlignment = StringLineAlignmentEx.Center
				};
				if(!control.MultiLine)
				{
					format.WrapMode = WrapMode.NoWrap;
					text = GetOneLineText(text);
				}
				else
				{
					format.WrapMode = WrapMode.CharWrap;
				}

				var canvas = GrapeCity.ActiveReports.Drawing.Gdi.GraphicsCanvasFactory.Create(graphicsCache.Graphics,
					_fontsFactory ?? FontsFactoryProvider.Instance,
					new GrapeCity.ActiveReports.Drawing.Gdi.GraphicsCanvasFactory.CanvasSettings()
					{
						LineBreaking = _lineBreaking
					});
				using(var brush = canvas.CreateSolidBrush(control.ForeColor))
				{
					DrawString(canvas, text, control.Font, brush, format, controlBounds, graphicsCache.Graphics.DpiX, graphicsCache.Graphics.DpiY);
				}
			}

			/// <summary>
			/// Draws a two-stroke check mark in a square CheckSize points wide, centred in the
			/// pixel bounds, and skips it when the bounds are smaller than that square. The
			/// variable named center holds the square's top-left corner. For a 12 px square: p1 =
			/// (x+2.4, y+6), p2 = (x+4, y+9.6), p3 = (x+9.6, y+2.4).
			/// </summary>
			private void RenderCheckBoxInputField(InputFieldCheckBox control, GraphicsCache graphicsCache, RectangleF controlBounds)
			{
				float minSize = control.CheckSize / INCHTOPOINT * graphicsCache.Graphics.DpiX;
				if(controlBounds.Width < minSize || controlBounds.Height < minSize)
					return;

				PointF center = new PointF();
				center.X = controlBounds.Left + controlBounds.Width / 2f - minSize / 2f;
				center.Y = controlBounds.Top + controlBounds.Height / 2f - minSize / 2f;
				var marginSize = minSize / 2f;
				var bezierSize = minSize / 3f;
				var lineSize = minSize / 5f;
				var p1 = new PointF { X = center.X + lineSize, Y = center.Y + minSize - marginSize };
				var p2 = new PointF { X = center.X + bezierSize, Y = center.Y + minSize - lineSize };
				var p3 = new PointF { X = center.X + minSize - lineSize, Y = center.Y + lineSize };
				// Changes smoothing on the shared Graphics; RenderInputField restores it through
				// its saved state.
				graphicsCache.Graphics.SmoothingMode = SmoothingMode.HighQuality;
				using(var pen = new Pen(control.ForeColor, 2))
				{
					graphicsCache.Graphics.DrawLine(pen, p1, p2);
					graphicsCache.Graphics.DrawLine(pen, p2, p3);
				}
			}

			/// <summary>
			/// Unrecognised alignment values fall back to Near, like Left.
			/// </summary>
			private StringAlignmentEx TextAlignmentToStringAlignmentEx(InputTextAlign alignment)
			{
				switch(alignment)
				{
					case InputTextAlign.Left:
						return StringAlignmentEx.Near;
					case InputTextAlign.Center:
						return StringAlignmentEx.Center;
					case InputTextAlign.Right:
						return StringAlignmentEx.Far;
					default:
						return StringAlignmentEx.Near;
				}
			}

			/// <summary>
			/// Only Dashed gives a dashed pen; every other style is drawn solid.
			/// </summary>
			private DashStyle InputFieldBorderStyleToDashStyle(InputBorderStyle borderStyle)
			{
				switch(borderStyle)
				{
					case InputBorderStyle.Solid:
						return DashStyle.Solid;
					case InputBorderStyle.Dashed:
						return DashStyle.Dash;
					default:
						return DashStyle.Solid;
				}
			}

			/// <summary>
			/// Same canvas text path as RenderTextBox, with an added rotation step. When
			/// MinCondenseRate is 100 and Angle is non-zero, the text is drawn rotated inside the
			/// label. Angle is in tenths of a degree, so 900 means 90°.
			/// </summary>
			public override void RenderLabel(Label control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset)
			{
				Graphics graphics = graphicsCache.Graphics;

				RectangleF controlBounds = new RectangleF(control.Location, control.Size);
				controlBounds.Offset(originOffset);
				Rectangle devBox = controlSite.ToDevice(controlBounds);

				if(control.BackColor != Color.Transparent &&
				   control.BackColor != Color.Empty)
				{
					using(Brush brush = new SolidBrush(control.BackColor))
					{
						graphics.FillRectangle(brush, devBox);
					}
				}

				if(string.IsNullOrEmpty(control.Text))
				{
					return;
				}

				control.CompensateForBorder(out float borderWidth, out float borderHeight);

				controlBounds.Inflate(-borderWidth / INCHTOPOINT, -borderHeight / INCHTOPOINT);

				var padding = control.Padding;
				controlBounds = new RectangleF((controlBounds.X + padding.Left / INCHTOPOINT) * graphicsCache.DpiX, (controlBounds.Y + padding.Top / INCHTOPOINT) * graphicsCache.DpiY,
					(controlBounds.Width - padding.Horizontal / INCHTOPOINT) * graphicsCache.DpiX, (controlBounds.Height - padding.Vertical / INCHTOPOINT) * graphicsCache.DpiY);

				var text = RText.NormalizeLineFeeds(control.Text);
				var format = new StringFormatEx();

				if(control.Alignment == TextAlignment.Justify)
				{
					format.Alignment = StringAlignmentEx.Justify;
					format.TextJustify = control.TextJustify == GrapeCity.ActiveReports.Document.Section.TextJustify.Auto ? TextJustify.Auto
					: control.TextJustify == GrapeCity.ActiveReports.Document.Section.TextJustify.Distribute ? TextJustify.Distribute : TextJustify.DistributeAllLines;
				}
				else
				{
					format.Alignment = (StringAlignmentEx)(control.Alignment == TextAlignment.Left
					? StringAlignment.Near
					: control.Alignment == TextAlignment.Right ? StringAlignment.Far : StringAlignment.Center);
				}
				if(!control.MultiLine)
				{
					format.WrapMode = WrapMode.NoWrap;
					text = GetOneLineText(text);
				}
				else
				{
					format.WrapMode = control.WrapMode == GrapeCity.ActiveReports.Document.Section.WrapMode.WordWrap ? WrapMode.WordWrap
							: control.WrapMode == GrapeCity.ActiveReports.Document.Section.WrapMode.CharWrap ? WrapMode.CharWrap : WrapMode.NoWrap;
				}
				format.IsRightToLeft = control.RightToLeft;
				format.CharacterSpacing = control.CharacterSpacing * TwipsPerPoint;
				format.LineSpacing = control.LineSpacing * TwipsPerPoint;
				format.LineAlignment = (StringLineAlignmentEx)(control.VerticalAlignment == VerticalTextAlignment.Top
					? StringAlignment.Near
					: control.VerticalAlignment == VerticalTextAlignment.Bottom ? StringAlignment.Far : StringAlignment.Center);

				var graphicsState = graphicsCache.Graphics.Save();
				graphicsCache.Graphics.IntersectClip(devBox);
				var canvas = GrapeCity.ActiveReports.Drawing.Gdi.GraphicsCanvasFactory.Create(graphicsCache.Graphics,
					_fontsFactory ?? FontsFactoryProvider.Instance,
					new GrapeCity.ActiveReports.Drawing.Gdi.GraphicsCanvasFactory.CanvasSettings()
					{
						LineBreaking = _lineBreaking
					});
				// Unrotated labels draw into these bounds with the canvas's existing transform.
				var boundsF = controlBounds;
				var transform = canvas.Transform;
				if(control.MinCondenseRate == 100)
				{
					format.IsVertical = control.VerticalText;
					if(control.Angle != 0)
					{
						// The text size is measured in pixels with GDI and the GDI version of the
						// font, then mapped with the control bounds into the canvas transform's
						// space.
						var measure = graphicsCache.Graphics.MeasureString(control.Text, FontConverter3.ToGdi(control.Font));
						var textHeight = measure.Height;
						var textWidth = measure.Width;
						var controlTransform = canvas.Transform;
						var transformedControlBounds = GeometryTransforms.Transform(controlTransform, controlBounds);
						var transformedText = GeometryTransforms.Transform(controlTransform, new SizeF(textWidth, textHeight));

						// Text larger than the control is clamped to the control's size before the
						// rotated box is computed.
						var transformedWidth = Math.Min(transformedText.Width, transformedControlBounds.Width);
						var transformedHeight = Math.Min(transformedText.Height, transformedControlBounds.Height);
						// The negated angle is converted to radians; 900 tenths gives -π/2.
						var toDrawTextTransform = Matrix3x2.CreateRotation((float)(-control.Angle / 10f * Math.PI / 180));
						// Axis-aligned bounding box of the rotated text rectangle, used to align
						// the rotated text within the control.
						var toDrawTextBounds = GeometryTransforms.TransformToQuadrilateral(toDrawTextTransform, new RectangleF(0, 0, transformedWidth, transformedHeight)).ToRect();
						// The rotated box is placed left, centred or right by its width. With a
						// control 200 wide and a rotated box 50 wide, Right shifts it by 150 and
						// Center by 75.
						var horizontalShift = control.Alignment == TextAlignment.Right
							? transformedControlBounds.Width - toDrawTextBounds.Width
							: control.Alignment == TextAlignment.Center ? (transformedControlBounds.Width - toDrawTextBounds.Width) / 2 : 0;
						var verticalShift = control.VerticalAlignment == VerticalTextAlignment.Bottom
							? transformedControlBounds.Height - toDrawTextBounds.Height
							: control.VerticalAlignment == VerticalTextAlignment.Middle ? (transformedControlBounds.Height - toDrawTextBounds.Height) / 2 : 0;

						// An unrotated text-sized rectangle is centred on the aligned rotated box,
						// so that rotating it about its centre fills that box.
						var alignedControlBounds = new RectangleF(
							transformedControlBounds.Location.X + horizontalShift + toDrawTextBounds.Width / 2 - transformedWidth / 2,
							transformedControlBounds.Location.Y + verticalShift + toDrawTextBounds.Height / 2 - transformedHeight / 2,
							transformedWidth, transformedHeight);
						var resultBoundsF = alignedControlBounds;
						// When the control transform cannot be inverted, the bounds stay in
						// transformed space.
						if(Matrix3x2.Invert(controlTransform, out var invertedControlTransform))
						{
							resultBoundsF = GeometryTransforms.Transform(invertedControlTransform, resultBoundsF);
						}

						boundsF = resultBoundsF;

						var center = new PointF(alignedControlBounds.X + alignedControlBounds.Width / 2, alignedControlBounds.Y + alignedControlBounds.Height / 2);
						var beginInverted = Matrix3x2.CreateTranslation(-center.X, -center.Y);
						var endInverted = Matrix3x2.CreateTranslation(center.X, center.Y);

						// System.Numerics uses row vectors, so a point passes through the control
						// transform first, then a rotation about the aligned centre.
						transform = controlTransform * beginInverted * toDrawTextTransform * endInverted;
					}
				}
				canvas.Transform = transform;
				using(var brush = canvas.CreateSolidBrush(control.ForeColor))
				{
					DrawString(canvas, text, control.Font, brush, format, boundsF, graphicsCache.Graphics.DpiX, graphicsCache.Graphics.DpiY);
				}
				graphicsCache.Graphics.Restore(graphicsState);
			}

			/// <summary>
			/// Fills the background, then asks CalcContentAlignment to split the control into the
			/// check square (box) and the text area (box1), both in inches. The square is drawn
			/// only when it fits inside the device box. Text is aligned to the same side and row as
			/// CheckAlignment and drawn clipped to the control.
			/// </summary>
			public override void RenderCheckBox(CheckBox control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset)
			{
				RectangleF controlBounds = new RectangleF(control.Location, control.Size);
				controlBounds.Offset(originOffset);
				Rectangle devBox = controlSite.ToDevice(controlBounds);

				if(control.BackColor != Color.Transparent && control.BackColor != Color.Empty)
				{
					using(var brush = new SolidBrush(control.BackColor))
					{
						graphicsCache.Graphics.FillRectangle(brush, devBox);
					}
				}

				RectangleF box = default(RectangleF), box1 = default(RectangleF);
				control.CalcContentAlignment(controlBounds, control.CheckAlignment, new SizeF(CHECKBOX_SIZE, CHECKBOX_SIZE), 0.025f, ref box, ref box1);

				control.CompensateForBorder(out float borderWidth, out float borderHeight);

				// Only the text area is inset by the border and padding; the check square keeps
				// its computed position.
				box1.Inflate(-borderWidth / INCHTOPOINT, -borderHeight / INCHTOPOINT);
				var padding = control.Padding;
				box1 = new RectangleF((box1.X + padding.Left / INCHTOPOINT) * graphicsCache.DpiX, (box1.Y + padding.Top / INCHTOPOINT) * graphicsCache.DpiY,
					(box1.Width - padding.Horizontal / INCHTOPOINT) * graphicsCache.DpiX, (box1.Height - padding.Vertical / INCHTOPOINT) * graphicsCache.DpiY);

				box = controlSite.ToDeviceF(box);

				if(box.Width <= devBox.Width && box.Height <= devBox.Height)
				{
					using(var pen = new Pen(control.ForeColor, 1))
					{
						graphicsCache.Graphics.DrawRectangle(pen, box.Left, box.Top, box.Width, box.Height);

						if(control.Checked)
						{
							// The square is shrunk 2 px on each side. Three passes, each one pixel
							// higher, thicken the check mark. For an 8×8 inner box at (2,2), the
							// first pass draws (3,8)→(5,10)→(9,6).
							box.Inflate(-2f, -2f);
							for(int k = 0; k < 3; k++)
							{
								Point p1 = new Point((int)(1f + box.Left + box.Width / 3f - 2f), 3 + (int)(box.Bottom - 4f - 1f - k));
								Point p2 = new Point((int)(1f + box.Left + box.Width / 3f), 3 + (int)(box.Bottom - 3f - k));
								Point p3 = new Point(p2.X + (int)box.Width / 2, p2.Y - (int)box.Width / 2);
								graphicsCache.Graphics.DrawLine(pen, p1, p2);
								graphicsCache.Graphics.DrawLine(pen, p2, p3);
							}
						}
					}
				}

				if(string.IsNullOrEmpty(control.Text)) return;
				var format = new StringFormatEx();

				switch(control.CheckAlignment)
				{
					case ContentAlignment.TopLeft:
					case ContentAlignment.MiddleLeft:
					case ContentAlignment.BottomLeft:
						format.Alignment = StringAlignmentEx.Near;
						break;

					case ContentAlignment.TopRight:
					case ContentAlignment.MiddleRight:
					case ContentAlignment.BottomRight:
						format.Alignment = StringAlignmentEx.Far;
						break;

					case ContentAlignment.TopCenter:
					case ContentAlignment.MiddleCenter:
					case ContentAlignment.BottomCenter:
						format.Alignment = StringAlignmentEx.Center;
						break;
				}

				switch(control.CheckAlignment)
				{
					case ContentAlignment.BottomLeft:
					case ContentAlignment.BottomCenter:
					case ContentAlignment.BottomRight:
						format.LineAlignment = StringLineAlignmentEx.Far;
						break;

					case ContentAlignment.MiddleLeft:
					case ContentAlignment.MiddleCenter:
					case ContentAlignment.MiddleRight:
						format.LineAlignment = StringLineAlignmentEx.Center;
						break;

					case ContentAlignment.TopLeft:
					case ContentAlignment.TopCenter:
					case ContentAlignment.TopRight:
						format.LineAlignment = StringLineAlignmentEx.Near;
						break;
				}

				// Wrap mode is taken directly from the control; there is no MultiLine switch here.
				format.WrapMode = control.WrapMode == GrapeCity.ActiveReports.Document.Section.WrapMode.WordWrap ? WrapMode.WordWrap
					: control.WrapMode == GrapeCity.ActiveReports.Document.Section.WrapMode.CharWrap ? WrapMode.CharWrap : WrapMode.NoWrap;

				var graphicsState = graphicsCache.Graphics.Save();
				graphicsCache.Graphics.IntersectClip(devBox);
				var canvas = GrapeCity.ActiveReports.Drawing.Gdi.GraphicsCanvasFactory.Create(graphicsCache.Graphics,
					_fontsFactory ?? FontsFactoryProvider.Instance,
					new GrapeCity.ActiveReports.Drawing.Gdi.GraphicsCanvasFactory.CanvasSettings()
					{
						LineBreaking = _lineBreaking
					});
				using(var brush = canvas.CreateSolidBrush(control.ForeColor))
				{
					DrawString(canvas, RText.NormalizeLineFeeds(control.Text), control.Font,
						brush, format, box1, graphicsCache.Graphics.DpiX, graphicsCache.Graphics.DpiY);
				}
				graphicsCache.Graphics.Restore(graphicsState);
			}

			/// <summary>
			/// Returns text unchanged when it has no line feed. Otherwise it joins the split parts,
			/// without separators, up to and including the first part that is not blank. For
			/// example, "\n  \nAbc\nDef" becomes "  Abc". Each caller checks for empty text before
			/// calling.
			/// </summary>
			private static string GetOneLineText(string text)
			{
				if(text.Contains("\n"))
				{
					var stringBuilder = new StringBuilder();
					foreach(var textPart in text.Split(new char[] {'\n'}))
					{
						stringBuilder.Append(textPart);
						if(!string.IsNullOrWhiteSpace(textPart))
							break;
					}

					text = stringBuilder.ToString();
				}

				return text;
			}

			/// <summary>
			/// Turns the document font into a FontInfo: strikeout and underline become decorations,
			/// italic and bold become style and weight, and OriginalFontName is preferred when set.
			/// The pixel box is converted to twips using each axis's dpi; at 96 dpi, x = 96 becomes
			/// 1440.
			/// </summary>
			private static void DrawString(IDrawingCanvas canvas, string text, GrapeCity.ActiveReports.Document.Drawing.Font font, BrushEx brush, StringFormatEx stringFormat, RectangleF box, float deviceHorizontalDpi, float deviceVerticalDpi)
			{
				FontDecoration fontDecoration = FontDecoration.None;
				if((font.Style & GrapeCity.ActiveReports.Document.Drawing.FontStyle.Strikeout) != 0)
				{
					fontDecoration |= FontDecoration.Linethrough;
				}
				if((font.Style & GrapeCity.ActiveReports.Document.Drawing.FontStyle.Underline) != 0)
				{
					fontDecoration |= FontDecoration.Underline;
				}
				var fontInfo = new FontInfo
				(
					string.IsNullOrEmpty(font.OriginalFontName) ? font.Name : font.OriginalFontName,
					font.SizeInPoints,
					(font.Style & GrapeCity.ActiveReports.Document.Drawing.FontStyle.Italic) != 0 ? GrapeCity.ActiveReports.Drawing.FontStyle.Italic : GrapeCity.ActiveReports.Drawing.FontStyle.Normal,
					(font.Style & GrapeCity.ActiveReports.Document.Drawing.FontStyle.Bold) != 0 ? FontWeight.Bold : FontWeight.Normal,
					fontDecoration
				);

				var boundsF = new RectangleF(
						box.X * TwipsPerInch / deviceHorizontalDpi,
						box.Y * TwipsPerInch / deviceVerticalDpi,
						box.Width * TwipsPerInch / deviceHorizontalDpi,
						box.Height * TwipsPerInch / deviceVerticalDpi);

				canvas.DrawString(text, fontInfo, brush, boundsF, stringFormat);
			}
		}

		/// <summary>
		/// Draws text-bearing controls through RText, which takes inch bounds and GDI fonts. OLE
		/// objects are drawn through a metafile, and custom controls through a bitmap or by
		/// recursive dispatch.
		/// </summary>
		private class GdiTextRenderer : ControlRendererBase
		{
			/// <summary>
			/// Records the OLE content into a metafile whose frame runs from the origin to devBox's
			/// far corner, so devBox coordinates work unchanged inside it. The metafile is then
			/// drawn at (0,0) under a clip to the device box. SizeMode chooses stretched, zoomed or
			/// clipped placement of the content.
			/// </summary>
			public override void RenderOleObject(OleObject control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset)
			{
				var renderer = OleObjectRenderer.Instance;
				var controlBounds = new RectangleF(control.Location, control.Size);
				controlBounds.Offset(originOffset);
				Rectangle devBox = controlSite.ToDevice(controlBounds);

				Graphics graphics = graphicsCache.Graphics;
				var graphicsState = graphics.Save();
				var preClip = graphics.Clip.Clone();
				graphics.IntersectClip(devBox);

				var bounds = new RectangleF(0, 0, devBox.Location.X + devBox.Width, devBox.Y + devBox.Height);
				IntPtr hdc = graphics.GetHdc();
				using Metafile image = new Metafile(hdc, bounds, MetafileFrameUnit.Pixel);
				// The device context is released before any further drawing, because a Graphics
				// cannot be used while its HDC is held.
				graphics.ReleaseHdc(hdc);
				Graphics gr = Graphics.FromImage(image);
				if(!(control.BackColor == Color.Empty || control.BackColor == Color.Transparent))
				{
					using(Brush brush = new SolidBrush(control.BackColor))
					{
						gr.FillRectangle(brush, devBox);
					}
				}
				switch(control.SizeMode)
				{
					case SizeModes.Stretch:
						renderer.DrawContent(control, gr, devBox, devBox);
						break;
					case SizeModes.Zoom:
						var contentSize = control.ContentSize;
						var xRatio = contentSize.Width / control.Size.Width;
						var yRatio = contentSize.Height / control.Size.Height;
						var errorThreshold = 1e-10f;
						var newBounds = devBox;
						// Zoom keeps the aspect ratio. For a 2×1 in control and 4×4 in content,
						// xRatio is 2 and yRatio is 4. The width is then fitted to 1/4×4 = 1 in
						// and centred horizontally. The threshold turns near-zero content sizes
						// into a zero extent instead of dividing by them.
						if(xRatio < yRatio)
						{
							var adjH = contentSize.Height > errorThreshold ? control.Size.Height / contentSize.Height * contentSize.Width : 0;
							var asize = controlSite.ToDeviceF(new SizeF(adjH, 0));
							newBounds = devBox;
							newBounds.X = (int)(devBox.Left + (devBox.Width - asize.Width) / 2);
							newBounds.Width = (int)asize.Width;
						}
						else
						{
							var adjw = contentSize.Width > errorThreshold ? control.Size.Width / contentSize.Width * contentSize.Height : 0;
							var asize = controlSite.ToDeviceF(new SizeF(0, adjw));
							newBounds = devBox;
							newBounds.Y = (int)(devBox.Top + (devBox.Height - asize.Height) / 2);
							newBounds.Height = (int)asize.Height;
						}
						renderer.DrawContent(control, gr, newBounds, devBox);
						break;
					case SizeModes.Clip:
						var clipBounds = devBox;
						var controlContentSize = controlSite.ToDeviceF(control.ContentSize);
						clipBounds.Width = (int)controlContentSize.Width;
						clipBounds.Height = (int)controlContentSize.Height;
						// The content keeps its own device size and is moved to the chosen corner
						// or centre; TopLeft and any unlisted value leave it at the box origin.
						switch(control.PictureAlignment)
						{
							case PictureAlignment.TopRight:
								clipBounds.Offset((int)(devBox.Width - controlContentSize.Width), 0);
								break;
							case PictureAlignment.Center:
								clipBounds.Offset((int)(devBox.Width - controlContentSize.Width) / 2, (int)(devBox.Height - controlContentSize.Height) / 2);
								break;
							case PictureAlignment.BottomLeft:
								clipBounds.Offset(0, (int)(devBox.Height - controlContentSize.Height));
								break;
							case PictureAlignment.BottomRight:
								clipBounds.Offset((int)(devBox.Width - controlContentSize.Width), (int)(devBox.Height - controlContentSize.Height));
								break;
							case PictureAlignment.TopLeft:
								break;
						}
						renderer.DrawContent(control, gr, clipBounds, devBox);
						break;
				}
				// The recording Graphics is disposed before the metafile is drawn, which completes
				// the recording.
				gr.Dispose();
				graphics.DrawImage(image, new PointF(0, 0));
				graphics.Clip = preClip;
				graphics.Restore(graphicsState);
				preClip.Dispose();
			}

			/// <summary>
			/// Does nothing when there is no hosted control. A hosted ARControl is drawn
			/// recursively through this renderer. Any other control is drawn onto a bitmap at 96
			/// pixels per inch and scaled into the device bounds, and a zero-sized bitmap is
			/// skipped. If drawing throws, a white box with the exception message and stack trace
			/// is shown instead.
			/// </summary>
			public override void RenderCustomControl(CustomControl control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset)
			{
				if(control.Control == null)
				{
					return;
				}
				if(control.Control is ARControl arControl)
				{
					Draw(arControl, controlSite, graphicsCache, originOffset, this);
					return;
				}

				var controlSize = new Size((int)(control.Size.Width * 96f), (int)(control.Size.Height * 96f));
				if(controlSize.Width <= 0 || controlSize.Height <= 0)
				{
					return;
				}
				var bounds = new Rectangle(0, 0, controlSize.Width, controlSize.Height);
				using(var image = new Bitmap(controlSize.Width, controlSize.Height))
				{
					RectangleF controlBounds = new RectangleF(control.Location, control.Size);
					controlBounds.Offset(originOffset);
					RectangleF deviceBounds = controlSite.ToDeviceF(controlBounds);
					try
					{
						CustomControlRenderer.Instance.DrawControlOnImage(control.Control, image, bounds);
						graphicsCache.Graphics.DrawImage(image, deviceBounds);
					}
					catch(Exception ex)
					{
						graphicsCache.Graphics.FillRectangle(Brushes.White, deviceBounds);
						graphicsCache.Graphics.DrawString(ex.Message + "\n\r" + ex.StackTrace, new System.Drawing.Font("Arial", 10f),
							Brushes.Black, deviceBounds);
					}
				}
			}

			/// <summary>
			/// Configures RText from the control's properties and formats it at the width left
			/// after the border inset. Single-line justified text, unless it is DistributeAllLines,
			/// is switched to left alignment. The bounds are adjusted by GetTextRectWithSkipCode
			/// before rendering. Spacing is converted from points to inches, so 3.6 pt becomes 0.05
			/// in.
			/// </summary>
			public override void RenderTextBox(TextBox control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset)
			{
				Graphics graphics = graphicsCache.Graphics;
				RectangleF controlBounds = new RectangleF(control.Location, control.Size);
				controlBounds.Offset(originOffset);
				Rectangle devBox = controlSite.ToDevice(controlBounds);

				if(control.BackColor != Color.Transparent && control.BackColor != Color.Empty)
				{
					using(Brush brush = new SolidBrush(control.BackColor))
					{
						graphics.FillRectangle(brush, devBox);
					}
				}
				if(string.IsNullOrEmpty(control.Text)) return;

				RText text = new RText(RText.NormalizeLineFeeds(control.Text), FontConverter3.ToGdi(control.Font), control.ForeColor);
				text.Padding = control.Padding.ToGdiPadding();
				text.Alignment = control.Alignment;
				text.VertAlignment = control.VerticalAlignment;
				text.TextJustify = control.TextJustify;
				text.MultiLine = control.MultiLine;
				text.WrapMode = control.WrapMode;
				text.Kinsoku = control.Kinsoku;
				text.RightToLeft = control.RightToLeft;
				text.CharacterSpacing = control.CharacterSpacing / INCHTOPOINT;
				if(control.MinCondenseRate == 100)
				{
					text.VerticalText = control.VerticalText;
				}
				text.LineSpacing = control.LineSpacing / INCHTOPOINT;

				control.CompensateForBorder(out float borderWidth, out float borderHeight);

				controlBounds.Inflate(-borderWidth / INCHTOPOINT, -borderHeight / INCHTOPOINT);
				text.FormatText(graphicsCache, controlBounds.Width);
				var lines = text.GetLines();
				// A null result from GetLines is treated as no lines, so the single-line check
				// stays valid.
				if(lines == null)
				{
					lines = new string[0];
				}
				if(lines.Length == 1 && text.Alignment == TextAlignment.Justify && control.TextJustify != GrapeCity.ActiveReports.Document.Section.TextJustify.DistributeAllLines)
				{
					text.Alignment = TextAlignment.Left;
				}
				controlBounds = control.GetTextRectWithSkipCode(lines, text.GetLogicalLines(0), text.GetParagraphSize(graphicsCache, controlBounds.Width).Width, controlBounds);
				text.Render(graphicsCache, controlBounds);
			}

			/// <summary>
			/// Falls back to Name when Text is empty and returns when both are empty. The border
			/// inset uses PADDING in this method. A single formatted line that is justified is
			/// switched to left alignment, and the formatted flag is cleared before Render.
			/// </summary>
			public override void RenderReportInfo(ReportInfo control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset)
			{
				Graphics graphics = graphicsCache.Graphics;
				RectangleF controlBounds = new RectangleF(control.Location + new SizeF(originOffset), control.Size);

				Rectangle devBox = controlSite.ToDevice(controlBounds);

				if(control.BackColor != Color.Transparent && control.BackColor != Color.Empty)
				{
					using(Brush brush = new SolidBrush(control.BackColor))
					{
						graphics.FillRectangle(brush, devBox);
					}
				}

				string text = control.Text;

				if(string.IsNullOrEmpty(text))
				{
					text = control.Name;
				}
				if(string.IsNullOrEmpty(text)) return;

				var formattedText = new RText(RText.NormalizeLineFeeds(text), FontConverter3.ToGdi(control.Font), control.ForeColor);
				formattedText.Alignment = control.Alignment;
				formattedText.VertAlignment = control.VerticalAlignment;
				formattedText.MultiLine = control.MultiLine;
				formattedText.WrapMode = control.WrapMode;
				formattedText.Kinsoku = control.Kinsoku;
				formattedText.RightToLeft = control.RightToLeft;

				control.CompensateForBorder(out float borderWidth, out float borderHeight);

				controlBounds.Inflate(-PADDING * borderWidth, -PADDING * borderHeight);
				formattedText.FormatText(graphicsCache, controlBounds.Width);
				if((formattedText.GetLines() ?? new string[0]).Length == 1 && formattedText.Alignment == TextAlignment.Justify)
				{
					formattedText.Alignment = TextAlignment.Left;
				}
				formattedText.m_bFormatted = false;
				formattedText.Render(graphicsCache, controlBounds);
			}

			/// <summary>
			/// Fills the background, insets the bounds by the border width in points when there is
			/// a border, then draws the text or check mark and the border. Unlike the canvas
			/// version, the bounds stay in inches for RText. The check mark helper receives them
			/// converted to device pixels.
			/// </summary>
			public override void RenderInputField(InputField control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset)
			{
				var prevClip = graphicsCache.Graphics.Save();

				RectangleF controlBounds = new RectangleF(control.Location, control.Size);
				controlBounds.Offset(originOffset);

				Rectangle devBox = controlSite.ToDevice(controlBounds);

				if(control.BackColor != Color.Transparent &&
				   control.BackColor != Color.Empty)
				{
					using(var brush = new SolidBrush(control.BackColor))
					{
						graphicsCache.Graphics.FillRectangle(brush, devBox);
					}
				}

				if(control.BorderStyle != InputBorderStyle.None)
				{
					controlBounds.Inflate(-control.BorderWidth / INCHTOPOINT, -control.BorderWidth / INCHTOPOINT);
				}

				if(control is InputFieldText inputFieldText && !string.IsNullOrEmpty(inputFieldText.Text))
				{
					RenderTextInputField(inputFieldText, graphicsCache, controlBounds);
				}
				if(control is InputFieldCheckBox inputFieldCheckBox && inputFieldCheckBox.Checked)
				{
					RenderCheckBoxInputField(inputFieldCheckBox, graphicsCache, controlSite.ToDevice(controlBounds));
				}
				if(control.BorderStyle != InputBorderStyle.None && control.BorderWidth != 0 && control.BorderColor != Color.Transparent && control.BorderColor != Color.Empty)
				{
					using(Pen pen = new Pen(control.BorderColor, control.BorderWidth / INCHTOPOINT * graphicsCache.Graphics.DpiX))
					{
						pen.DashStyle = InputFieldBorderStyleToDashStyle(control.BorderStyle);
						graphicsCache.Graphics.DrawRectangle(pen, devBox);
					}
				}
				graphicsCache.Graphics.Restore(prevClip);
			}

			/// <summary>
			/// The alignment is converted by enum name, ignoring case, so Left, Center and Right
			/// map to the TextAlignment members of the same name. Multi-line fields wrap by
			/// character and single-line fields do not wrap.
			/// </summary>
			private void RenderTextInputField(InputFieldText control, GraphicsCache graphicsCache, RectangleF controlBounds)
			{
				var text = new RText(RText.NormalizeLineFeeds(control.Text), FontConverter3.ToGdi(control.Font), control.ForeColor)
				{
					Alignment = (GrapeCity.ActiveReports.Document.Section.TextAlignment)Enum.Parse(typeof(GrapeCity.ActiveReports.Document.Section.TextAlignment), control.Alignment.ToString(), true),
					VertAlignment = GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment.Middle,
					MultiLine = control.MultiLine,
					WrapMode = control.MultiLine
							? GrapeCity.ActiveReports.Document.Section.WrapMode.CharWrap
							: GrapeCity.ActiveReports.Document.Section.WrapMode.NoWrap
				};
				text.FormatText(graphicsCache, controlBounds.Width);
				text.m_bFormatted = false;
				text.Render(graphicsCache, controlBounds);
			}

			/// <summary>
			/// Same geometry as the canvas version; it expects pixel bounds.
			/// </summary>
			private void RenderCheckBoxInputField(InputFieldCheckBox control, GraphicsCache graphicsCache, RectangleF controlBounds)
			{
				float minSize = control.CheckSize / INCHTOPOINT * graphicsCache.Graphics.DpiX;
				if(controlBounds.Width < minSize || controlBounds.Height < minSize)
					return;

				PointF center = new PointF();
				center.X = controlBounds.Left + controlBounds.Width / 2f - minSize / 2f;
				center.Y = controlBounds.Top + controlBounds.Height / 2f - minSize / 2f;
				var marginSize = minSize / 2f;
				var bezierSize = minSize / 3f;
				var lineSize = minSize / 5f;
				var p1 = new PointF { X = center.X + lineSize, Y = center.Y + minSize - marginSize };
				var p2 = new PointF { X = center.X + bezierSize, Y = center.Y + minSize - lineSize };
				var p3 = new PointF { X = center.X + minSize - lineSize, Y = center.Y + lineSize };
				graphicsCache.Graphics.SmoothingMode = SmoothingMode.HighQuality;
				using(var pen = new Pen(control.ForeColor, 2))
				{
					graphicsCache.Graphics.DrawLine(pen, p1, p2);
					graphicsCache.Graphics.DrawLine(pen, p2, p3);
				}
			}

			private DashStyle InputFieldBorderStyleToDashStyle(InputBorderStyle borderStyle)
			{
				switch(borderStyle)
				{
					case InputBorderStyle.Solid:
						return DashStyle.Solid;
					case InputBorderStyle.Dashed:
						return DashStyle.Dash;
					default:
						return DashStyle.Solid;
				}
			}

			/// <summary>
			/// Same RText path as RenderTextBox, but without the GetTextRectWithSkipCode
			/// adjustment. When MinCondenseRate is 100, the vertical text setting and the rotation,
			/// converted from tenths of a degree to degrees, are also applied.
			/// </summary>
			public override void RenderLabel(Label control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset)
			{
				Graphics graphics = graphicsCache.Graphics;

				RectangleF controlBounds = new RectangleF(control.Location, control.Size);
				controlBounds.Offset(originOffset);
				Rectangle devBox = controlSite.ToDevice(controlBounds);

				if(control.BackColor != Color.Transparent && control.BackColor != Color.Empty)
				{
					using(Brush brush = new SolidBrush(control.BackColor))
					{
						graphics.FillRectangle(brush, devBox);
					}
				}

				if(string.IsNullOrEmpty(control.Text))
					return;

				RText text = new RText(RText.NormalizeLineFeeds(control.Text), FontConverter3.ToGdi(control.Font), control.ForeColor);
				text.Padding = control.Padding.ToGdiPadding();
				text.Alignment = control.Alignment;
				text.TextJustify = control.TextJustify;
				text.MultiLine = control.MultiLine;
				if(control.MinCondenseRate == 100)
				{
					text.VerticalText = control.VerticalText;
					text.TextAngle = control.Angle / 10f;
				}
				text.WrapMode = control.WrapMode;
				text.Kinsoku = control.Kinsoku;
				text.RightToLeft = control.RightToLeft;
				text.CharacterSpacing = control.CharacterSpacing / INCHTOPOINT;
				text.LineSpacing = control.LineSpacing / INCHTOPOINT;
				text.VertAlignment = control.VerticalAlignment;

				control.CompensateForBorder(out float borderWidth, out float borderHeight);

				controlBounds.Inflate(-borderWidth / INCHTOPOINT, -borderHeight / INCHTOPOINT);
				text.FormatText(graphicsCache, controlBounds.Width);
				var lines = text.GetLines();
				if(lines == null)
				{
					lines = new string[0];
				}
				if(lines.Length == 1 && control.Alignment == TextAlignment.Justify && control.TextJustify != GrapeCity.ActiveReports.Document.Section.TextJustify.DistributeAllLines)
				{
					text.Alignment = TextAlignment.Left;
				}
				text.m_bFormatted = false;
				text.Render(graphicsCache, controlBounds);
			}

			/// <summary>
			/// Builds the RText for the caption first, aligned to match CheckAlignment and always
			/// multi-line. It then lays out the check square and text area with
			/// CalcContentAlignment. The square is drawn with the same three-pass check mark as the
			/// canvas version, and the text is rendered into the inch text area.
			/// </summary>
			public override void RenderCheckBox(CheckBox control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset)
			{
				RectangleF controlBounds = new RectangleF(control.Location, control.Size);
				controlBounds.Offset(originOffset);
				Rectangle devBox = controlSite.ToDevice(controlBounds);

				if(control.BackColor != Color.Transparent && control.BackColor != Color.Empty)
				{
					using(var brush = new SolidBrush(control.BackColor))
					{
						graphicsCache.Graphics.FillRectangle(brush, devBox);
					}
				}

				RText text = null;
				if(!string.IsNullOrEmpty(control.Text))
				{
					text = new RText(RText.NormalizeLineFeeds(control.Text), FontConverter3.ToGdi(control.Font), control.ForeColor);
					// Padding is carried by RText here, so box1 below is inset only by the border.
					text.Padding = control.Padding.ToGdiPadding();
					switch(control.CheckAlignment)
					{
						case ContentAlignment.TopLeft:
						case ContentAlignment.MiddleLeft:
						case ContentAlignment.BottomLeft:
							text.Alignment = GrapeCity.ActiveReports.Document.Section.TextAlignment.Left;
							break;

						case ContentAlignment.TopRight:
						case ContentAlignment.MiddleRight:
						case ContentAlignment.BottomRight:
							text.Alignment = GrapeCity.ActiveReports.Document.Section.TextAlignment.Right;
							break;

						case ContentAlignment.TopCenter:
						case ContentAlignment.MiddleCenter:
						case ContentAlignment.BottomCenter:
							text.Alignment = GrapeCity.ActiveReports.Document.Section.TextAlignment.Center;
							break;
					}

					switch(control.CheckAlignment)
					{
						case ContentAlignment.BottomLeft:
						case ContentAlignment.BottomCenter:
						case ContentAlignment.BottomRight:
							text.VertAlignment = GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment.Bottom;
							break;

						case ContentAlignment.MiddleLeft:
						case ContentAlignment.MiddleCenter:
						case ContentAlignment.MiddleRight:
							text.VertAlignment = GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment.Middle;
							break;

						case ContentAlignment.TopLeft:
						case ContentAlignment.TopCenter:
						case ContentAlignment.TopRight:
							text.VertAlignment = GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment.Top;
							break;
					}

					text.MultiLine = true;
				}

				RectangleF box = default(RectangleF), box1 = default(RectangleF);
				control.CalcContentAlignment(controlBounds, control.CheckAlignment, new SizeF(CHECKBOX_SIZE, CHECKBOX_SIZE), 0.025f, ref box, ref box1);

				control.CompensateForBorder(out float borderWidth, out float borderHeight);

				box1.Inflate(-borderWidth / INCHTOPOINT, -borderHeight / INCHTOPOINT);
				box = controlSite.ToDeviceF(box);

				if(box.Width <= devBox.Width && box.Height <= devBox.Height)
				{
					using(var pen = new Pen(control.ForeColor, 1))
					{
						graphicsCache.Graphics.DrawRectangle(pen, box.Left, box.Top, box.Width, box.Height);

						if(control.Checked)
						{
							box.Inflate(-2f, -2f);
							for(int k = 0; k < 3; k++)
							{
								Point p1 = new Point((int)(1f + box.Left + box.Width / 3f - 2f), 3 + (int)(box.Bottom - 4f - 1f - k));
								Point p2 = new Point((int)(1f + box.Left + box.Width / 3f), 3 + (int)(box.Bottom - 3f - k));
								Point p3 = new Point(p2.X + (int)box.Width / 2, p2.Y - (int)box.Width / 2);
								graphicsCache.Graphics.DrawLine(pen, p1, p2);
								graphicsCache.Graphics.DrawLine(pen, p2, p3);
							}
						}
					}
				}

				if(text != null)
				{
					text.WrapMode = control.WrapMode;
					text.Kinsoku = control.Kinsoku;
					text.Render(graphicsCache, box1);
				}
			}
		}

		/// <summary>
		/// One method per control kind handled by the dispatcher; both concrete renderers implement
		/// it through ControlRendererBase.
		/// </summary>
		private interface IControlRenderer
		{
			void RenderBarcode(Barcode control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset);

			void RenderChart(ChartControl control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset);

			void RenderCheckBox(CheckBox control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset);

			void RenderCustomControl(CustomControl control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset);

			void RenderLabel(Label control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset);

			void RenderOleObject(OleObject control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset);

			void RenderPicture(Picture control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset);

			void RenderReportInfo(ReportInfo control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset);

			void RenderShape(Shape control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset);

			void RenderSubReport(SubReport control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset);

			void RenderTextBox(TextBox control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset);

			void RenderRTB(RichTextBox control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset);

			void RenderInputField(InputField control, IARControlSite controlSite, GraphicsCache graphicsCache, PointF originOffset);
		}
		#endregion
	}
}
