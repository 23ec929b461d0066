/*
 * Paints report designer controls onto a GDI+ Graphics surface. Draw chooses a renderer by
 * compatibility mode: GdiTextRenderer lays text out with RText, and CanvasRenderer draws text
 * through a graphics canvas built on a fonts factory. Draw then dispatches on the control's
 * runtime type to the matching IControlRenderer method. RendererBase holds the drawing shared by
 * both renderers (rich text, subreports, shapes, pictures, charts and barcodes), and each subclass
 * supplies the text-based controls, check boxes, input fields, OLE objects and custom controls.
 * Most render methods start from the control's location and size in inches, shift them by offsetP,
 * convert them to device pixels through the control site, and save and restore Graphics state
 * around any clipping or transform change. The two renderers used when no font resolver applies
 * are static instances shared by every call, and each one caches its metrics provider on first
 * use.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Document;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Text;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Tools;
using InputField = GrapeCity.ActiveReports.SectionReportModel.InputField;
using CheckBox = GrapeCity.ActiveReports.SectionReportModel.CheckBox;
using ContentAlignment = System.Drawing.ContentAlignment;
using Font = System.Drawing.Font;
using FontStyle = GrapeCity.ActiveReports.Document.Drawing.FontStyle;
using WrapMode = GrapeCity.ActiveReports.Drawing.WrapMode;
using TextAlignment = GrapeCity.ActiveReports.Document.Section.TextAlignment;
using VerticalTextAlignment = GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment;
using InputBorderStyle = GrapeCity.ActiveReports.Document.Section.InputBorderStyle;
using InputTextAlign = GrapeCity.ActiveReports.Document.Section.InputTextAlign;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using Shape = GrapeCity.ActiveReports.SectionReportModel.Shape;
    using TextBox = GrapeCity.ActiveReports.SectionReportModel.TextBox;
    using TextJustify = GrapeCity.ActiveReports.Drawing.TextJustify;
    /// <summary>
    /// Extensions for ARControl to draw it
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal static class ControlDrawing
    {
        #region const
        /// <summary>
        /// Twips per inch, used to convert between device pixels and the twip coordinates that the
        /// canvas, barcode and HTML layout calls expect. For example, 96 px at 96 dpi is 1 in,
        /// which is 1440 twips.
        /// </summary>
        private const float TwipsPerInch = 1440;
        /// <summary>
        /// Twips per point. CanvasRenderer multiplies character and line spacing given in points by
        /// 20, because its text rectangles are in twips.
        /// </summary>
        private const float TwipsPerPoint = 20;
        /// <summary>
        /// Side length of the check square in inches. At 0.125 in it is 12 px at 96 dpi. Both check
        /// box renderers pass it to CalcContentAlignment.
        /// </summary>
        private const float CHECKBOX_SIZE = 0.125f;
        /// <summary>
        /// Points per inch. Dividing a point value such as a border width, padding or spacing by 72
        /// gives inches. For example, 6 pt becomes 0.0833 in.
        /// </summary>
        private const float INCHTOPOINT = 72;
        /// <summary>
        /// One point expressed in inches. It is the inset applied on each side for rich text,
        /// subreports and the GDI report info text, scaled by the border compensation factors.
        /// </summary>
        private const float PADDING = 1 / 72f;
        #endregion

        /// <summary>
        /// With Gdi mode this uses the shared GdiTextRenderer, and with any other mode the shared
        /// CanvasRenderer. The exception is Gc mode with a non-null font resolver: that call builds
        /// its own CanvasRenderer around the resolver, so resolver fonts apply to this one call and
        /// the shared instance is left alone.
        /// </summary>
        internal static void Draw(this ARControl control, IARControlSite controlSite, Graphics g, PointF offsetP, CompatibilityModes compatibilityMode, IFontResolver fontResolver)
        {
            // Picks the default renderer from the mode. It may be replaced just below when a
            // resolver is supplied.
            IControlRenderer renderer = compatibilityMode == CompatibilityModes.Gdi ? GdiRenderer : GcRenderer;
            if (compatibilityMode == CompatibilityModes.Gc && fontResolver != null)
            {
                renderer = new CanvasRenderer(new FontResolverAdapter(fontResolver));
            }
            Draw(control, controlSite, g, offsetP, renderer);
        }

        /// <summary>
        /// Routes the control to the renderer method for its runtime type. The first matching case
        /// wins, and a control that matches no case is skipped without drawing anything.
        /// GdiTextRenderer.RenderCustomControl also calls this recursively for hosted ARControl
        /// children, passing itself as the renderer.
        /// </summary>
        private static void Draw(this ARControl control, IARControlSite controlSite, Graphics g, PointF offsetP, IControlRenderer renderer)
        {
            switch (control)
            {
                case Barcode barcode:
                    renderer.RenderBarcode(barcode, controlSite, g, offsetP);
                    break;
                case ChartControl chart:
                    renderer.RenderChart(chart, controlSite, g, offsetP);
                    break;
                case CheckBox checkBoX:
                    renderer.RenderCheckBox(checkBoX, controlSite, g, offsetP);
                    break;
                case CustomControl customControl:
                    renderer.RenderCustomControl(customControl, controlSite, g, offsetP);
                    break;
                case GrapeCity.ActiveReports.SectionReportModel.Label label:
                    renderer.RenderLabel(label, controlSite, g, offsetP);
                    break;
                case OleObject oleObject:
                    renderer.RenderOleObject(oleObject, controlSite, g, offsetP);
                    break;
                case Picture picture:
                    renderer.RenderPicture(picture, controlSite, g, offsetP);
                    break;
                case ReportInfo info:
                    renderer.RenderReportInfo(info, controlSite, g, offsetP);
                    break;
                case Shape shape:
                    renderer.RenderShape(shape, controlSite, g, offsetP);
                    break;
                case SubReport subReport:
                    renderer.RenderSubReport(subReport, controlSite, g, offsetP);
                    break;
                case TextBox textBox:
                    renderer.RenderTextBox(textBox, controlSite, g, offsetP);
                    break;
                case RichTextBox rtb:
                    renderer.RenderRTB(rtb, controlSite, g, offsetP);
                    break;
                case InputField input:
                    renderer.RenderInputField(input, controlSite, g, offsetP);
                    break;
            }
        }

        /// <summary>
        /// Shared GDI renderer used for every Gdi-mode call. The only state it holds is its lazily
        /// created metrics provider.
        /// </summary>
        private static readonly IControlRenderer GdiRenderer = new GdiTextRenderer();
        /// <summary>
        /// Shared canvas renderer used for non-Gdi calls without a font resolver. It uses the
        /// default fonts factory provider.
        /// </summary>
        private static readonly IControlRenderer GcRenderer = new CanvasRenderer();

        /// <summary>
        /// Implements the controls whose drawing does not depend on the text engine, and leaves the
        /// text-bearing and placeholder controls abstract. MetricsProvider is the hook the HTML
        /// rich text path uses to hand the subclass's text metrics to the render context.
        /// </summary>
        private abstract class RendererBase : IControlRenderer
        {
            public abstract void RenderOleObject(OleObject oleObject, IARControlSite controlSite, Graphics g, PointF offsetP);

            public abstract void RenderCustomControl(CustomControl customControl, IARControlSite controlSite, Graphics g, PointF offsetP);

            public abstract void RenderTextBox(TextBox textBox, IARControlSite controlSite, Graphics g, PointF offsetP);

            public abstract void RenderCheckBox(CheckBox checkBox, IARControlSite controlSite, Graphics g, PointF offsetP);

            public abstract void RenderReportInfo(ReportInfo reportInfo, IARControlSite controlSite, Graphics g, PointF offsetP);

            public abstract void RenderLabel(GrapeCity.ActiveReports.SectionReportModel.Label label, IARControlSite controlSite, Graphics g, PointF offsetP);

            public abstract void RenderInputField(InputField inputField, IARControlSite controlSite, Graphics g, PointF offsetP);

            /// <summary>
            /// Text metrics supplied by the subclass. In this class it is read only when building
            /// the GraphicsRenderContext for HTML rich text.
            /// </summary>
            public abstract GrapeCity.ActiveReports.Drawing.ITextMetricsProvider MetricsProvider { get; }

            /// <summary>
            /// Draws HTML rich text. The caller must pass a state saved before this method changes
            /// the clip or transform. The finally block restores that state, so those changes do
            /// not outlast the call even when layout or drawing throws. EnsureMeasured runs before
            /// any geometry is read from the item.
            /// </summary>
            private void RenderRTBHtml(RichTextBox rtb, Graphics g, Rectangle devRect, PointF location, GraphicsState state)
            {
                rtb.EnsureMeasured();
                try
                {
                    // Limits drawing to the control's device bounds. This stays in effect until
                    // the restore in finally.
                    g.IntersectClip(devRect);
                    var matrix = g.Transform;
                    float[] m = matrix.Elements;
                    // Undoes the current translation in the transform's own scaled units, dividing
                    // the offsets by the scale elements m[0] and m[3]. The offset is then carried
                    // by the item's location below instead of by the transform. For example,
                    // OffsetX 48 at scale 2 translates by -24.
                    g.TranslateTransform(-matrix.OffsetX / m[0], -matrix.OffsetY / m[3]);
                    // Places the HTML item in twips. The device offset is converted to inches
                    // (offset / (dpi × scale)), the control's inch location is added, and the sum
                    // is multiplied by 1440. For example, OffsetX 96, DpiX 96, scale 1 and
                    // location X 0.5 give (1 + 0.5) × 1440 = 2160.
                    rtb.HtmlItem.Location = new PointF(
                        (matrix.OffsetX / (g.DpiX * m[0]) + location.X) * TwipsPerInch,
                        (matrix.OffsetY / (g.DpiY * m[3]) + location.Y) * TwipsPerInch);
                    // Builds a canvas in inch units using the global font collection, the export
                    // image converter and the configured line breaking, so HTML content is laid
                    // out the same way as in export.
                    var canvas = GraphicsCanvasFactory.Create(
                        graphics: g,
                        GlobalFonts.Fonts,
                        new GrapeCity.ActiveReports.Drawing.Gdi.GraphicsCanvasFactory.CanvasSettings
                        {
                            GraphicsUnit = System.Drawing.GraphicsUnit.Inch,
                            ImageConverterService = ImageConverterService.InstanceExport,
                            LineBreaking = ActiveReports.Configuration.SettingsExtensions.LineBreaking
                        });
                    // Renders the HTML item through a render context aimed at a Gc target device
                    // with no interactivity, using this renderer's metrics provider.
                    rtb.HtmlItem.Draw(new GraphicsRenderContext(new TargetDevice(TargetDeviceKind.Gc, InteractivityType.None, null, false, false), canvas, MetricsProvider, RenderersFactory.Instance, null, null, true, true, true));
                    (canvas as IDisposable)?.Dispose();
                }
                finally
                {
                    g.Restore(state);
                }
            }

            /// <summary>
            /// Draws RTF rich text under the same state contract as the HTML path: the passed state
            /// is restored in finally. In Bitmap rendering mode the RTF is rasterized to the device
            /// rectangle's size and pasted. Otherwise the DDWord renderer draws directly at the
            /// inch location, and nothing is drawn when DDWord is null.
            /// </summary>
            private void RenderRTBRtf(RichTextBox rtb, Graphics g, Rectangle devRect, PointF location, GraphicsState state)
            {
                try
                {
                    g.IntersectClip(devRect);
                    if (rtb.RtfRenderingType == RichTextRenderingType.Bitmap)
                    {
                        // Requests a bitmap whose width and height are the device rectangle in
                        // inches, rendered at DpiY. For example, a 192 px wide rectangle at 96 dpi
                        // asks for 2 in. The returned bytes are decoded through a memory stream.
                        using (var stream = new System.IO.MemoryStream(GrapeCity.ActiveReports.Win.Services.RichTextService.Instance.RenderBitmap(rtb.RTF, devRect.Width / g.DpiX, true, 0f, devRect.Height / g.DpiY, g.DpiY).Data))
                        {
                            using (Image im = Image.FromStream(stream, false, false))
                            {
                                // Draws the decoded image at the rectangle's top-left corner at
                                // its own size, clipped by the IntersectClip above.
                                g.DrawImage(im, devRect.Location);
                            }
                        }
                    }
                    else
                    {
                        if (rtb.DDWord != null)
                        {
                            // Copies the control's Multiline setting into the renderer just before
                            // drawing, so the output follows the current property value.
                            rtb.DDWord.Multiline = rtb.Multiline;
                            (rtb.DDWord as GrapeCity.ActiveReports.Win.IRichTextRenderer).Render(g, location, rtb.Width, 0, rtb.Height);
                        }
                    }
                }
                finally
                {
                    g.Restore(state);
                }
            }

            /// <summary>
            /// Computes the device rectangle from the full bounds, fills the background over it,
            /// then insets the inch rectangle by one point on each side (scaled by border
            /// compensation) to get the text origin. HTML content takes priority. RTF is drawn only
            /// when the control's own compatibility mode is Gdi. Otherwise only the background
            /// appears.
            /// </summary>
            public void RenderRTB(RichTextBox rtb, IARControlSite controlSite, Graphics g, PointF offsetP)
            {
                RectangleF rect = new RectangleF(rtb.Location, rtb.Size);
                rect.Offset(offsetP);
                var devRect = controlSite.ToDevice(rect);
                rtb.CompensateForBorder(out var scaleWidth, out var scaleHeight);
                rect.Inflate(-(PADDING * scaleWidth), -(PADDING * scaleHeight));
                var location = rect.Location;
                // Skips the fill for transparent or empty back colors, so the section underneath
                // shows through.
                if (rtb.BackColor != Color.Transparent
                    && rtb.BackColor != System.Drawing.Color.Transparent
                    && rtb.BackColor != Color.Empty)
                {
                    g.FillRectangle(new SolidBrush(rtb.BackColor), devRect);
                }

                // Saves state before either content path changes the clip. Each path restores this
                // state in its finally block.
                var state = g.Save();
                if (rtb.HtmlItem != null)
                {
                    RenderRTBHtml(rtb, g, devRect, location, state);
                }
                else if (rtb.CompatibilityMode == CompatibilityModes.Gdi)
                {
                    RenderRTBRtf(rtb, g, devRect, location, state);
                }
            }

            /// <summary>
            /// Draws a subreport placeholder: the report name in 10 pt Arial, trimmed with an
            /// ellipsis, inside the bounds inset by one point. Nothing at all is drawn when
            /// ReportName is null or empty.
            /// </summary>
            public void RenderSubReport(SubReport subReport, IARControlSite controlSite, Graphics g, PointF offsetP)
            {
                if (string.IsNullOrEmpty(subReport.ReportName))
                    return;
                RectangleF rect = new RectangleF(subReport.Location, subReport.Size);
                rect.Offset(offsetP);
                subReport.CompensateForBorder(out var scaleWidth, out var scaleHeight);
                rect.Inflate(-(PADDING * scaleWidth), -(PADDING * scaleHeight));

                using (Font f = new Font("Arial", 10))
                using (StringFormat sf = new StringFormat(StringFormat.GenericTypographic))
                {
                    sf.Trimming = StringTrimming.EllipsisCharacter;
                    // Converts the inset inch rectangle to pixels by multiplying directly by DPI
                    // rather than through the control site, so any zoom comes from the Graphics
                    // transform.
                    g.DrawString(
                        subReport.ReportName,
                        f,
                        SystemBrushes.ControlText,
                        new RectangleF(rect.X * g.DpiX, rect.Y * g.DpiY, rect.Width * g.DpiX, rect.Height * g.DpiY));
                }
            }

            /// <summary>
            /// Fills the shape first and then strokes its outline on top, so the outline is not
            /// covered by the fill. Rectangle, RoundRect and Ellipse are handled, and any other
            /// style gets neither fill nor outline.
            /// </summary>
            public void RenderShape(Shape shape, IARControlSite controlSite, Graphics g, PointF offsetP)
            {
                RectangleF rect = new RectangleF(shape.Location, shape.Size);
                rect.Offset(offsetP);
                Rectangle devRect = controlSite.ToDevice(rect);
                // 2 = (1/2 (1 / (72 [dpi in inch])) * 96 [screen dpi]) * 3 [line factor] => line weight *2 = fixed visual representation
                var lineWeight = Math.Max(1, PointsToPixels(shape.LineWeight / 2.0f, g.DpiY));
                // Fills when the back color is visible or a background style such as a gradient or
                // pattern is set. A gradient can show even with a transparent first color.
                if (shape.BackColor != Color.Transparent || shape.BackgroundStyle != BackgroundStyle.None)
                {
                    // Builds the brush over the device rectangle, so gradients and patterns span
                    // the shape's pixel bounds. It is disposed after the fill switch.
                    var brush = GraphicsDrawingExtensions.CreateBrush(g, shape.BackgroundStyle, shape.BackgroundPattern.ToGdi(), shape.GradientStyle, devRect, shape.BackColor, shape.BackColor2);
                    switch (shape.Style)
                    {
                        case ShapeType.Rectangle:
                            g.FillRectangle(brush, devRect); break;
                        case ShapeType.RoundRect:
                            // Converts each corner radius from inches to whole pixels using DpiX
                            // for all four corners.
                            GraphicsDrawingExtensions.FillRound(g, devRect, brush,
                                InchsToPixels(shape.RectRadiusTL, g.DpiX),
                                InchsToPixels(shape.RectRadiusTR, g.DpiX),
                                InchsToPixels(shape.RectRadiusBR, g.DpiX),
                                InchsToPixels(shape.RectRadiusBL, g.DpiX)); break;
                        case ShapeType.Ellipse:
                            g.FillEllipse(brush, devRect); break;
                    }
                    brush.Dispose();
                }

                // Strokes only when a line style is set. The style is passed to the helpers as an
                // int, so they decide how double or dashed lines are drawn.
                if (shape.LineStyle != LineStyle.None)
                {
                    using (var pen = new Pen(shape.LineColor, lineWeight))
                    {
                        switch (shape.Style)
                        {
                            case ShapeType.Rectangle:
                                // Draws a plain rectangle through the rounded-rectangle helper
                                // with all four radii zero, so it supports the same line styles as
                                // rounded shapes.
                                GraphicsDrawingExtensions.DrawRoundWithDoubleLine(g, devRect, pen, (int)shape.LineStyle, 0, 0, 0, 0);
                                break;
                            case ShapeType.RoundRect:
                                // These four values are the corner radii in pixels, in the TL, TR,
                                // BR, BL order used by the fill call, despite the local names.
                                var width = InchsToPixels(shape.RectRadiusTL, g.DpiX);
                                var height = InchsToPixels(shape.RectRadiusTR, g.DpiX);
                                var widthBR = InchsToPixels(shape.RectRadiusBR, g.DpiX);
                                var heightBL = InchsToPixels(shape.RectRadiusBL, g.DpiX);
                                GraphicsDrawingExtensions.DrawRoundWithDoubleLine(g, devRect, pen, (int)shape.LineStyle,
                                    width, height, widthBR, heightBL);
                                break;
                            case ShapeType.Ellipse:
                                GraphicsDrawingExtensions.DrawEllipseDoubleLine(g, devRect, pen, (int)shape.LineStyle);
                                break;
                        }
                    }
                }
            }

            /// <summary>
            /// Converts a nullable inch value to whole pixels, with null treated as 0 and the
            /// fraction truncated. For example, 0.25 in at 96 dpi gives 24 px.
            /// </summary>
            private static int InchsToPixels(float? inchs, float dpi) => (int)((inchs ?? 0) * dpi);

            /// <summary>
            /// Converts a nullable point value to whole pixels, with null treated as 0 and the
            /// fraction truncated. For example, 12 pt at 96 dpi gives 16 px, and 0.5 pt gives 0.67,
            /// which truncates to 0.
            /// </summary>
            private static int PointsToPixels(float? points, float dpi) => (int)((points ?? 0) / 72.0f * dpi);

            /// <summary>
            /// Uses a float device rectangle so fractional pixel positions are kept, and leaves
            /// sizing and alignment of the image to PictureRenderer.
            /// </summary>
            public void RenderPicture(Picture picture, IARControlSite controlSite, Graphics g, PointF offsetP)
            {
                RectangleF rect = new RectangleF(picture.Location, picture.Size);
                rect.Offset(offsetP);
                RectangleF devRect = controlSite.ToDeviceF(rect);
                PictureRenderer.DrawContent(g, devRect, picture);
            }

            /// <summary>
            /// Saves both the Graphics state and a clone of the current clip, clips to the chart
            /// bounds and enables antialiasing for the chart. It then restores smoothing, clip and
            /// state in that order and disposes the cloned region. The last argument tells the
            /// chart renderer whether the control is in Gc compatibility mode.
            /// </summary>
            public void RenderChart(ChartControl chart, IARControlSite controlSite, Graphics g, PointF offsetP)
            {
                RectangleF controlRect = new RectangleF(chart.Location, chart.Size);
                controlRect.Offset(offsetP);
                Rectangle devRect = controlSite.ToDevice(controlRect);

                GraphicsState state = g.Save();
                Region oldRegion = g.Clip.Clone();

                g.IntersectClip(devRect);
                var oldMode = g.SmoothingMode;
                g.SmoothingMode = SmoothingMode.AntiAlias;

                GrapeCity.ActiveReports.Win.Services.GdiChartRenderer.Instance.DrawContent(chart.CoreChart, true, g, Rectangle.Round(devRect), Rectangle.Round(devRect), null, chart.CompatibilityMode == CompatibilityModes.Gc);
                g.SmoothingMode = oldMode;
                g.Clip = oldRegion;
                g.Restore(state);
                oldRegion.Dispose();
            }

            /// <summary>
            /// A barcode has two rectangles: the barcode area, which is clipped to and drawn into,
            /// and a background area, which is filled and also used for error messages. Both are
            /// offset and converted to device pixels separately.
            /// </summary>
            public void RenderBarcode(Barcode barcode, IARControlSite controlSite, Graphics g, PointF offsetP)
            {
                RectangleF inputRect = barcode.GetBarcodeBounds();
                inputRect.Offset(offsetP);
                Rectangle devRect = controlSite.ToDevice(inputRect);

                RectangleF bgRect = barcode.GetBgBounds();
                bgRect.Offset(offsetP);
                Rectangle devBgRect = controlSite.ToDevice(bgRect);

                if (barcode.BackColor != Color.Transparent && barcode.BackColor != Color.Empty)
                {
                    using (var b = new SolidBrush(barcode.BackColor))
                    {
                        g.FillRectangle(b, devBgRect);
                    }
                }

                // Saved before clipping. Exactly one of three places restores it: the fit
                // callback, the catch block, or the check at the end.
                var state = g.Save();
                try
                {
                    g.IntersectClip(devRect);
                    // Converts the device rectangle to twips for the barcode renderer (px × 1440 /
                    // dpi). For example, a 96 px wide rectangle at 96 dpi becomes 1440 twips.
                    var impDevRect = new RectangleF(devRect.X * TwipsPerInch / g.DpiX, devRect.Y * TwipsPerInch / g.DpiY,
                        devRect.Width * TwipsPerInch / g.DpiX, devRect.Height * TwipsPerInch / g.DpiY);

                    // RenderImpl receives a factory that creates a drawing device over the bounds
                    // it chooses, and a callback it invokes when the symbol cannot fit. The
                    // callback drops the clip first, then paints a black box with white error text
                    // over the whole background rectangle.
                    barcode.RenderImpl(impDevRect,
                        (dcBounds) => new BarcodeDrawingDevice(g, barcode, dcBounds),
                        () =>
                        {
                            // Nulling the state tells the final check that the state has already
                            // been restored, so it is not restored a second time.
                            g.Restore(state); state = null; //to avoid double restore
                            g.FillRectangle(Brushes.Black, devBgRect);
                            g.DrawString(GrapeCity.ActiveReports.Design.Resources.CommonResources.ErrBarcodeFit, barcode.Font.ToGdi(), Brushes.White, devBgRect);
                        });
                }
                catch (Exception e)
                {
                    // Any exception during barcode rendering drops the clip and replaces the
                    // barcode with a light gray box holding the message from
                    // Barcode.GetErrorMessage.
                    g.Restore(state); state = null; //to avoid double restore
                    g.FillRectangle(Brushes.LightGray, devBgRect);
                    g.DrawString(Barcode.GetErrorMessage(e), barcode.Font.ToGdi(), Brushes.Black, devBgRect);
                }

                // Reached only on the normal path, when neither the fit callback nor the catch
                // block has restored the state.
                if (state != null)
                {
                    g.Restore(state);
                }
            }
        }

        /// <summary>
        /// Draws text through a graphics canvas backed by a fonts factory and a StringFormatEx,
        /// working in twips. Labels are rotated by building an explicit transform. The angle fields
        /// are in tenths of a degree: 900 is 90°, 1800 is 180°, 2700 is 270°, and 3600 is a full
        /// turn.
        /// </summary>
        private sealed class CanvasRenderer : RendererBase
        {
            /// <summary>
            /// Fonts used for canvas text. When the constructor gets null, this falls back to the
            /// provider's shared instance.
            /// </summary>
            private readonly IFontsFactory _fontsFactory;
            /// <summary>
            /// Created on the first MetricsProvider read and reused after that.
            /// </summary>
            private GrapeCity.ActiveReports.Drawing.ITextMetricsProvider _metricsProvider;
            /// <summary>
            /// Line breaking captured once at construction. Later configuration changes do not
            /// affect DrawString for this instance.
            /// </summary>
            private readonly LineBreakingAlgorithm _lineBreaking;
            private int _quarterRadiusCircle = 900;
            private int _halfRadiusCircle = 1800;
            private int _threefourthsRadiusCircle = 2700;
            private int _radiusCircle = 3600;

            public CanvasRenderer(IFontsFactory fontsFactory = null)
            {
                _fontsFactory = fontsFactory ?? FontsFactoryProvider.Instance;
                _lineBreaking = ActiveReports.Configuration.SettingsExtensions.LineBreaking;
            }

            /// <summary>
            /// Draws an OLE placeholder: a white box with "OLE: " and the class name in the default
            /// system font. When Class is null only the white box is drawn.
            /// </summary>
            public override void RenderOleObject(OleObject oleObject, IARControlSite controlSite, Graphics g, PointF offsetP)
            {
                RectangleF rect = new RectangleF(oleObject.Location, oleObject.Size);
                rect.Offset(offsetP);
                RectangleF devRect = controlSite.ToDeviceF(rect);
                g.FillRectangle(Brushes.White, devRect);
                if (oleObject.Class != null)
                    g.DrawString("OLE: " + oleObject.Class, SystemFonts.DefaultFont, Brushes.Black, devRect, StringFormat.GenericDefault);
            }

            /// <summary>
            /// Draws a custom control placeholder: a white box with the hosted type's
            /// assembly-qualified name. When Type is null the box is left blank.
            /// </summary>
            public override void RenderCustomControl(CustomControl customControl, IARControlSite controlSite, Graphics g, PointF offsetP)
            {
                RectangleF rect = new RectangleF(customControl.Location, customControl.Size);
                rect.Offset(offsetP);
                RectangleF devRect = controlSite.ToDeviceF(rect);
                g.FillRectangle(Brushes.White, devRect);
                if (customControl.Type != null)
                    g.DrawString(customControl.Type.AssemblyQualifiedName, SystemFonts.DefaultFont, Brushes.Black, devRect,
                        StringFormat.GenericDefault);
            }

            /// <summary>
            /// Fills the background over the device bounds, then lays text out in a pixel rectangle
            /// that has been inset by border compensation and padding. The text is clipped to the
            /// control bounds and drawn through DrawString. Empty text leaves just the background.
            /// </summary>
            public override void RenderTextBox(TextBox textBox, IARControlSite controlSite, Graphics g, PointF offsetP)
            {
                RectangleF rect = new RectangleF(textBox.Location, textBox.Size);
                rect.Offset(offsetP);
                var devRect = controlSite.ToDevice(rect);

                if (textBox.BackColor != Color.Transparent && textBox.BackColor != Color.Empty)
                {
                    using (var b = new SolidBrush(textBox.BackColor))
                    {
                        g.FillRectangle(b, devRect);
                    }
                }

                string text = textBox.Text;
                if (String.IsNullOrEmpty(text))
                    return;

                // Insets by the border compensation in points, then applies padding in points, and
                // multiplies by DPI to get pixels. For example, with no border, padding left 6 and
                // horizontal 12 on a 1 in box at X 0 and 96 dpi: X = 6/72 × 96 = 8 px and width =
                // (1 - 12/72) × 96 = 80 px.
                textBox.CompensateForBorder(out var scaleWidth, out var scaleHeight);
                rect.Inflate(-scaleWidth / INCHTOPOINT, -scaleHeight / INCHTOPOINT);
                PaddingEx padding = textBox.Padding;
                rect = new RectangleF(
                    (rect.X + padding.Left / INCHTOPOINT) * g.DpiX,
                    (rect.Y + padding.Top / INCHTOPOINT) * g.DpiY,
                    (rect.Width - padding.Horizontal / INCHTOPOINT) * g.DpiX,
                    (rect.Height - padding.Vertical / INCHTOPOINT) * g.DpiY);
                text = NormalizeLineFeeds(text);
                var format = new StringFormatEx();
                // Sets the justification mode only for justified alignment. Other alignments keep
                // the format's default.
                if (textBox.Alignment == TextAlignment.Justified)
                {
                    format.TextJustify = ConvertTextJustify(textBox.TextJustify);
                }
                format.Alignment = HorizAlignToStringAlign(textBox.Alignment);
                // Single-line boxes use no wrapping and keep only the text up to the first
                // non-blank line, as GetOneLineText computes.
                if (!textBox.MultiLine)
                {
                    format.WrapMode = WrapMode.NoWrap;
                    text = GetOneLineText(text);
                }
                else
                {
                    format.WrapMode = ConvertWrapMode(textBox.WrapMode);
                }
                format.IsRightToLeft = textBox.RightToLeft;
                // Converts spacing from points to twips to match DrawString's twip rectangle. For
                // example, 1.5 pt becomes 30 twips.
                format.CharacterSpacing = textBox.CharacterSpacing * TwipsPerPoint;
                format.LineSpacing = textBox.LineSpacing * TwipsPerPoint;
                format.LineAlignment = VertAlignToStringAlign(textBox.VerticalAlignment);

                // Vertical text is applied only when no condensing is configured (MinCondenseRate
                // 100).
                if (textBox.MinCondenseRate == 100)
                {
                    format.IsVertical = textBox.VerticalText;
                }

                // Clips to the unpadded device bounds so overflowing text is cut at the control
                // edge. The state restore afterwards removes the clip.
                var state = g.Save();
                g.IntersectClip(devRect);

                DrawString(g, NormalizeLineFeeds(text), textBox.Font, textBox.ForeColor, format, rect);

                g.Restore(state);
            }

            /// <summary>
            /// Report info text falls back to the control's Name when Text is null or empty, and
            /// nothing beyond the background is drawn when both are empty. Only the border
            /// compensation is applied as inset; there is no padding or spacing.
            /// </summary>
            public override void RenderReportInfo(ReportInfo reportInfo, IARControlSite controlSite, Graphics g, PointF offsetP)
            {
                // Adding the offset to the location is the same shift that the other methods make
                // with Offset.
                var rect = new RectangleF(reportInfo.Location + new SizeF(offsetP), reportInfo.Size);
                var devRect = controlSite.ToDevice(rect);

                if (reportInfo.BackColor != Color.Transparent && reportInfo.BackColor != Color.Empty)
                {
                    using (Brush b = new SolidBrush(reportInfo.BackColor))
                    {
                        g.FillRectangle(b, devRect);
                    }
                }

                var text = reportInfo.Text;
                if (string.IsNullOrEmpty(text))
                {
                    text = reportInfo.Name;
                }

                if (string.IsNullOrEmpty(text))
                {
                    return;
                }

                text = NormalizeLineFeeds(text);

                // Simulate semi-correctly how text looks in the viewer
                reportInfo.CompensateForBorder(out var scaleWidth, out var scaleHeight);
                rect.Inflate(-scaleWidth / INCHTOPOINT, -scaleHeight / INCHTOPOINT);
                rect = new RectangleF(
                    rect.X * g.DpiX,
                    rect.Y * g.DpiY,
                    rect.Width * g.DpiX,
                    rect.Height * g.DpiY);

                var format = new StringFormatEx();
                if (reportInfo.Alignment == TextAlignment.Justified)
                {
                    // Justified text uses the Justify alignment with no inter-character or
                    // distributed justification.
                    format.Alignment = StringAlignmentEx.Justify;
                    format.TextJustify = TextJustify.No;
                }
                else
                {
                    // Left maps to Near and Right to Far. Every other value, including Center,
                    // maps to Center.
                    format.Alignment =
                        reportInfo.Alignment == TextAlignment.Left
                            ? StringAlignmentEx.Near
                            : reportInfo.Alignment == TextAlignment.Right
                                ? StringAlignmentEx.Far
                                : StringAlignmentEx.Center;
                }

                if (!reportInfo.MultiLine)
                {
                    format.WrapMode = WrapMode.NoWrap;
                    text = GetOneLineText(text);
                }
                else
                {
                    // Word and WordWithOverflow map to the canvas equivalents, and every other
                    // mode turns wrapping off. This is the same mapping ConvertWrapMode performs.
                    format.WrapMode = reportInfo.WrapMode == GrapeCity.ActiveReports.Document.Section.WrapMode.Word ? WrapMode.Word : reportInfo.WrapMode == GrapeCity.ActiveReports.Document.Section.WrapMode.WordWithOverflow ? WrapMode.WordWithOverflow : WrapMode.NoWrap;
                }
                format.IsRightToLeft = reportInfo.RightToLeft;
                // Top maps to Near and Bottom to Far, and anything else is centered vertically.
                format.LineAlignment =
                    reportInfo.VerticalAlignment == VerticalTextAlignment.Top
                        ? StringLineAlignmentEx.Near
                        : reportInfo.VerticalAlignment == VerticalTextAlignment.Bottom
                            ? StringLineAlignmentEx.Far
                            : StringLineAlignmentEx.Center;
                var state = g.Save();
                g.IntersectClip(devRect);

                DrawString(g, NormalizeLineFeeds(text), reportInfo.Font, reportInfo.ForeColor, format, rect);

                g.Restore(state);
            }

            /// <summary>
            /// Saves state at the start because the check mark helper changes SmoothingMode. The
            /// order is background, then inset by border width, then conversion of the inset
            /// rectangle to pixels, then the value, then the border. The border is stroked last on
            /// the uninset device rectangle, so it lies over the content.
            /// </summary>
            public override void RenderInputField(InputField inputField, IARControlSite controlSite, Graphics g, PointF offsetP)
            {
                var state = g.Save();
                var rect = new RectangleF(inputField.Location, inputField.Size);
                rect.Offset(offsetP);
                var devRect = controlSite.ToDevice(rect);

                // draw background
                if (inputField.BackColor != Color.Transparent && inputField.BackColor != Color.Empty)
                {
                    using (var b = new SolidBrush(inputField.BackColor))
                    {
                        g.FillRectangle(b, devRect);
                    }
                }

                // update rect if border is not none
                if (inputField.BorderStyle != InputBorderStyle.None)
                {
                    // Insets each side by the border width in inches. For example, a 2 pt border
                    // removes 2/72 in from every side.
                    rect.Inflate(-inputField.BorderWidth / INCHTOPOINT, -inputField.BorderWidth / INCHTOPOINT);
                }

                // update rect to device rect
                rect = new RectangleF(
                    rect.X * g.DpiX,
                    rect.Y * g.DpiY,
                    rect.Width * g.DpiX,
                    rect.Height * g.DpiY);

                // draw values
                if (inputField is InputFieldText inputFieldText && !String.IsNullOrEmpty(inputFieldText.Text))
                {
                    // Draws text only for text fields with non-empty Text.
                    RenderTextInputField(inputFieldText, g, rect);
                }

                // Draws the check mark only for a checked check box field. An unchecked one shows
                // just the background and border.
                if (inputField is InputFieldCheckBox inputFieldCheckBox && inputFieldCheckBox.Checked)
                {
                    RenderCheckBoxInputField(inputFieldCheckBox, g, rect);
                }

                // draw border
                if (inputField.BorderStyle != InputBorderStyle.None && inputField.BorderWidth != 0
                    && inputField.BorderColor != Color.Transparent && inputField.BorderColor != Color.Empty)
                {
                    // Converts the pen width from points to pixels with DpiX. For example, 1.5 pt
                    // at 96 dpi gives a 2 px pen.
                    using (var pen = new Pen(inputField.BorderColor, inputField.BorderWidth / INCHTOPOINT * g.DpiX))
                    {
                        pen.DashStyle = InputFieldBorderStyleToDashStyle(inputField.BorderStyle);
                        g.DrawRectangle(pen, devRect);
                    }
                }

                g.Restore(state);
            }

            /// <summary>
            /// Created once on first read, using the line breaking setting at that moment and this
            /// renderer's fonts factory.
            /// </summary>
            public override GrapeCity.ActiveReports.Drawing.ITextMetricsProvider MetricsProvider => _metricsProvider ??= new TextMetricsProvider(_fontsFactory, new TextMetricsProvider.TextSettings { LineBreaking = ActiveReports.Configuration.SettingsExtensions.LineBreaking });

            /// <summary>
            /// Always centers the value vertically and maps the field's alignment to the canvas.
            /// Single-line fields keep only the first non-blank line of the text.
            /// </summary>
            private void RenderTextInputField(InputFieldText inputField, Graphics g, RectangleF bounds)
            {
                var text = NormalizeLineFeeds(inputField.Text);

                var format = new StringFormatEx
                {
                    Alignment = TextAlignmentToStringAlignmentEx(inputField.Alignment),
                    LineAlignment = StringLineAlignmentEx.Center,
                };

                if (!inputField.MultiLine)
                {
                    format.WrapMode = WrapMode.NoWrap;
                    text = GetOneLineText(text);
                }
                else
                {
                    // The Kinsoku logic with word wrapping is not implemented for inputfields, so we use this intead of the user defined setting
                    format.WrapMode = WrapMode.WordWithOverflow;
                }

                DrawString(g, NormalizeLineFeeds(text), inputField.Font, inputField.ForeColor, format, bounds);
            }

            /// <summary>
            /// Draws a tick centered in the bounds, sized from CheckSize in points, and skips
            /// drawing when the bounds are smaller than the tick. For example, 12 pt at 96 dpi
            /// gives size 16, edge 3.2, centerX 5.33 and centerY 8. The points relative to the
            /// top-left corner are then p1 (3.2, 8), p2 (5.33, 12.8) and p3 (12.8, 3.2).
            /// </summary>
            private void RenderCheckBoxInputField(InputFieldCheckBox inputField, Graphics g, RectangleF bounds)
            {
                var size = inputField.CheckSize / INCHTOPOINT * g.DpiX;
                if (bounds.Width < size || bounds.Height < size)
                {
                    return;
                }
                var topLeft = new PointF
                {
                    X = bounds.Left + bounds.Width / 2f - size / 2,
                    Y = bounds.Top + bounds.Height / 2f - size / 2
                };
                var centerY = size / 2;
                var centerX = size / 3;
                var edge = size / 5;
                var p1 = new PointF(topLeft.X + edge, topLeft.Y + size - centerY);
                var p2 = new PointF(topLeft.X + centerX, topLeft.Y + size - edge);
                var p3 = new PointF(topLeft.X + size - edge, topLeft.Y + edge);
                // Changes smoothing on the caller's Graphics. RenderInputField's state restore
                // puts it back.
                g.SmoothingMode = SmoothingMode.HighQuality;
                using (var pen = new Pen(inputField.ForeColor, 2))
                {
                    g.DrawLine(pen, p1, p2);
                    g.DrawLine(pen, p2, p3);
                }
            }

            /// <summary>
            /// Maps Left, Center and Right directly, and any other value falls back to Near.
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

            /// <summary>
            /// Only Dashed produces a dashed pen. Solid and every other style draw solid.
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
            /// Fills the background, insets the text rectangle by border and padding, and converts
            /// it to pixels. A nonzero angle with no condensing rotates the text about the center
            /// of an aligned box computed in device space. The final transform is assigned to the
            /// Graphics just before drawing and removed by the state restore.
            /// </summary>
            public override void RenderLabel(GrapeCity.ActiveReports.SectionReportModel.Label label, IARControlSite controlSite, Graphics g, PointF offsetP)
            {
                // Reads Location and Size through the ARControl base type.
                RectangleF rect = new RectangleF(((ARControl)label).Location, ((ARControl)label).Size);
                rect.Offset(offsetP);
                Rectangle devRect = controlSite.ToDevice(rect);

                if (label.BackColor != Color.Transparent && label.BackColor != Color.Empty)
                {
                    using (var b = new SolidBrush(label.BackColor))
                    {
                        g.FillRectangle(b, devRect);
                    }
                }

                string text = label.Text;
                if (String.IsNullOrEmpty(text))
                    return;

                label.CompensateForBorder(out var scaleWidth, out var scaleHeight);
                rect.Inflate(-scaleWidth / INCHTOPOINT, -scaleHeight / INCHTOPOINT);
                PaddingEx padding = label.Padding;
                rect = new RectangleF(
                    (rect.X + padding.Left / INCHTOPOINT) * g.DpiX,
                    (rect.Y + padding.Top / INCHTOPOINT) * g.DpiY,
                    (rect.Width - padding.Horizontal / INCHTOPOINT) * g.DpiX,
                    (rect.Height - padding.Vertical / INCHTOPOINT) * g.DpiY);
                text = NormalizeLineFeeds(text);
                var format = new StringFormatEx();
                if (label.Alignment == TextAlignment.Justified)
                {
                    format.TextJustify = ConvertTextJustify(label.TextJustify);
                }

                format.Alignment = HorizAlignToStringAlign(label.Alignment);
                if (!label.MultiLine)
                {
                    format.WrapMode = WrapMode.NoWrap;
                    text = GetOneLineText(text);
                }
                else
                {
                    format.WrapMode = ConvertWrapMode(label.WrapMode);
                }
                format.IsRightToLeft = label.RightToLeft;
                format.CharacterSpacing = label.CharacterSpacing * TwipsPerPoint;
                format.LineSpacing = label.LineSpacing * TwipsPerPoint;
                format.LineAlignment = VertAlignToStringAlign(label.VerticalAlignment);
                format.IsVertical = label.VerticalText;

                var state = g.Save();
                g.IntersectClip(devRect);

                var restorePosition = rect;

                // Starts from the current transform. It is replaced only when the text is rotated,
                // and assigned back to the Graphics either way.
                var restoreMatrix = g.Transform;

                // Rotates only when no condensing is configured and the angle is nonzero.
                if (label.MinCondenseRate == 100 && label.Angle != 0)
                {
                    var angle = label.Angle;

                    if (label.VerticalText)
                    {
                        angle -= _quarterRadiusCircle;
                    }

                    // Normalizes the angle to the range 0 to 3599 tenths of a degree. For example,
                    // -900 % 3600 is -900, and adding 3600 gives 2700.
                    angle = label.Angle % _radiusCircle;

                    if (angle < 0)
                    {
                        angle += _radiusCircle;
                    }

                    // Swaps width and height because the text is laid out along the rotated axis.
                    rect = new RectangleF(new PointF(rect.X, rect.Y), new SizeF(rect.Height, rect.Width));

                    // Measures the unwrapped text with GDI+ in the Graphics' current units. The
                    // result is used as the natural extent of the text.
                    var size = g.MeasureString(label.Text, label.Font.ToGdi());

                    var height = size.Height;

                    var width = size.Width;

                    var elements = restoreMatrix.Elements;

                    // Copies the current GDI+ transform into a System.Numerics matrix. The
                    // elements keep the order m11, m12, m21, m22, dx, dy.
                    var gdiMatrix = new System.Numerics.Matrix3x2(elements[0], elements[1], elements[2], elements[3], elements[4], elements[5]);

                    // Maps the control rectangle and the text size into device space, so alignment
                    // is computed in actual pixels.
                    var controlRectTransformed = gdiMatrix.Transform(rect);

                    var textSizeTransformed = gdiMatrix.Transform(new SizeF(width, height));

                    // The rotated box is the text's extent clamped to the control's extent. Which
                    // axis pairs with which depends on whether the text is vertical.
                    var secondRectWidth = label.VerticalText ? Math.Min(textSizeTransformed.Width, controlRectTransformed.Width) : Math.Min(textSizeTransformed.Height, controlRectTransformed.Height);
                    var secondRectHeight = label.VerticalText ? Math.Min(textSizeTransformed.Height, controlRectTransformed.Height) : Math.Min(textSizeTransformed.Width, controlRectTransformed.Width);

                    // Converts tenths of a degree to radians with the sign flipped. For example,
                    // 900 gives -π/2.
                    var newMatrix = System.Numerics.Matrix3x2.CreateRotation((float)(-angle / 10f / 360d * System.Math.PI * 2));

                    // Gets the axis-aligned bounding box of the rotated text box, which is what is
                    // aligned inside the control.
                    var rotatedRect = newMatrix.TransformToQuadrilateral(new RectangleF(0, 0, secondRectHeight, secondRectWidth)).ToRect();

                    // GetXAlign and GetYAlign compare the raw label.Angle rather than the
                    // normalized value.
                    var xAlign = GetXAlign(label.VerticalAlignment, label.Angle, controlRectTransformed, rotatedRect);
                    var yAlign = GetYAlign(label.Alignment, label.Angle, controlRectTransformed, rotatedRect);

                    // Places the box so that the rotated bounding box's center lands at the
                    // aligned position. The offset is the control origin, plus the alignment, plus
                    // half the rotated width, minus half the unrotated width.
                    var x = controlRectTransformed.Location.X + xAlign + rotatedRect.Width / 2 - secondRectHeight / 2;
                    var y = controlRectTransformed.Location.Y + yAlign + rotatedRect.Height / 2 - secondRectWidth / 2;

                    var newRect = new RectangleF(x, y, secondRectHeight, secondRectWidth);

                    var outRect = newRect;

                    // Maps the device-space box back to world coordinates so DrawString's
                    // rectangle matches the current transform. If the transform cannot be
                    // inverted, the device-space box is used as is.
                    if (System.Numerics.Matrix3x2.Invert(gdiMatrix, out var matrix))
                    {
                        outRect = matrix.Transform(outRect);
                    }

                    // Rotates about the box center. System.Numerics uses row vectors, so the
                    // product applies left to right: the original transform, a move of the center
                    // to the origin, the rotation, and a move back.
                    var center = new PointF(newRect.X + newRect.Width / 2, newRect.Y + newRect.Height / 2);

                    var m = System.Numerics.Matrix3x2.CreateTranslation(-center.X, -center.Y);
                    var m2 = System.Numerics.Matrix3x2.CreateTranslation(center.X, center.Y);

                    rect = outRect;

                    var resultMatrix = gdiMatrix * m * newMatrix * m2;
                    // Builds a GDI+ Matrix from the six components of the combined matrix.
                    restoreMatrix = new Matrix(resultMatrix.M11, resultMatrix.M12, resultMatrix.M21, resultMatrix.M22, resultMatrix.M31, resultMatrix.M32);
                }

                g.Transform = restoreMatrix;

                DrawString(g, NormalizeLineFeeds(text), label.Font, label.ForeColor, format, rect);

                g.Restore(state);
            }

            /// <summary>
            /// Returns the device-space offset along the control's height for the rotated box.
            /// Bottom alignment pushes the box to the far end except at exactly 1800, where Top
            /// does that instead. Middle centers the box, and other cases return 0. For example,
            /// height 100 and rotated width 40 with Middle gives 30.
            /// </summary>
            private float GetXAlign(VerticalTextAlignment aligment, float angle, RectangleF controlBounds, RectangleF rotatedRectBounds)
            {
                float xAlign = 0;

                if (VerticalTextAlignment.Bottom == aligment && angle != _halfRadiusCircle ||
                    aligment == VerticalTextAlignment.Top && angle == _halfRadiusCircle)
                {
                    xAlign = controlBounds.Height - rotatedRectBounds.Width;
                }
                else if (VerticalTextAlignment.Middle == aligment)
                {
                    xAlign = (controlBounds.Height - rotatedRectBounds.Width) / 2;
                }

                return xAlign;
            }

            /// <summary>
            /// Returns the offset along the control's width. Right alignment pushes the box to the
            /// far end except at exactly 2700, where Left does that instead. Center centers the
            /// box, and other cases return 0. For example, width 120 and rotated height 40 with
            /// Right at angle 900 gives 80.
            /// </summary>
            private float GetYAlign(TextAlignment aligment, float angle, RectangleF controlBounds, RectangleF rotatedRectBounds)
            {
                float yAlign = 0;

                if (TextAlignment.Right == aligment && angle != _threefourthsRadiusCircle ||
                    aligment == TextAlignment.Left && angle == _threefourthsRadiusCircle)
                {
                    yAlign = controlBounds.Width - rotatedRectBounds.Height;
                }
                else if (TextAlignment.Center == aligment)
                {
                    yAlign = (controlBounds.Width - rotatedRectBounds.Height) / 2;
                }

                return yAlign;
            }

            /// <summary>
            /// Splits the inch bounds into a check square and a text area according to
            /// CheckAlignment. It draws the square and, when checked, a thick tick. The text goes
            /// in the text area after the border inset and padding, clipped to the control bounds.
            /// </summary>
            public override void RenderCheckBox(CheckBox checkBox, IARControlSite controlSite, Graphics g, PointF offsetP)
            {
                RectangleF rect = new RectangleF(checkBox.Location, checkBox.Size);
                rect.Offset(offsetP);
                Rectangle devRect = controlSite.ToDevice(rect);

                if (checkBox.BackColor != Color.Transparent && checkBox.BackColor != Color.Empty)
                {
                    using (var b = new SolidBrush(checkBox.BackColor))
                    {
                        g.FillRectangle(b, devRect);
                    }
                }

                RectangleF checkContentRect = new RectangleF();
                RectangleF contentRect = new RectangleF();
                checkBox.CalcContentAlignment(rect, checkBox.CheckAlignment, new SizeF(CHECKBOX_SIZE, CHECKBOX_SIZE), 1 / 40f,
                    ref checkContentRect, ref contentRect);
                checkBox.CompensateForBorder(out var scaleWidth, out var scaleHeight);
                contentRect.Inflate(-scaleWidth / INCHTOPOINT, -scaleHeight / INCHTOPOINT);
                PaddingEx padding = checkBox.Padding;
                contentRect = new RectangleF(
                    (contentRect.X + padding.Left / INCHTOPOINT) * g.DpiX,
                    (contentRect.Y + padding.Top / INCHTOPOINT) * g.DpiY,
                    (contentRect.Width - padding.Horizontal / INCHTOPOINT) * g.DpiX,
                    (contentRect.Height - padding.Vertical / INCHTOPOINT) * g.DpiY);

                // Converts the check square to device pixels as floats, so the outline keeps
                // fractional positions.
                checkContentRect = controlSite.ToDeviceF(checkContentRect);

                // Draws the box only when it fits within the control's device bounds. A control
                // smaller than the square gets no box.
                if (checkContentRect.Width <= devRect.Width && checkContentRect.Height <= devRect.Height)
                {
                    using (var pen = new Pen(checkBox.ForeColor, 1))
                    {
                        g.DrawRectangle(pen, checkContentRect.Left, checkContentRect.Top, checkContentRect.Width, checkContentRect.Height);

                        if (checkBox.Checked)
                        {
                            // Shrinks the square by 2 px per side, then draws three ticks, each 1
                            // px higher than the last, to thicken the strokes. For example, a
                            // square at (0, 0) of 12 × 12 shrinks to (2, 2, 8, 8), and pass 0
                            // draws from (3, 8) to (5, 10) to (9, 6).
                            checkContentRect.Inflate(-2, -2);
                            for (int i = 0; i < 3; i++)
                            {
                                var p1 = new Point((int)(1 + checkContentRect.Left + checkContentRect.Width / 3 - 2), 3 + (int)(checkContentRect.Bottom - 4 - 1 - i));
                                var p2 = new Point((int)(1 + checkContentRect.Left + checkContentRect.Width / 3), 3 + (int)(checkContentRect.Bottom - 3 - i));
                                var p3 = new Point(p2.X + (int)checkContentRect.Width / 2, p2.Y - (int)checkContentRect.Width / 2);
                                g.DrawLine(pen, p1, p2);
                                g.DrawLine(pen, p2, p3);
                            }
                        }
                    }
                }

                // The box is drawn even when the check box has no text. Only the text step is
                // skipped.
                if (String.IsNullOrEmpty(checkBox.Text))
                    return;

                var format = new StringFormatEx();
                // Horizontal text alignment follows the column of CheckAlignment (left, center or
                // right).
                switch (checkBox.CheckAlignment)
                {
                    case ContentAlignment.TopLeft:
                    case ContentAlignment.MiddleLeft:
                    case ContentAlignment.BottomLeft:
                        format.Alignment = StringAlignmentEx.Near; break;
                    case ContentAlignment.TopRight:
                    case ContentAlignment.MiddleRight:
                    case ContentAlignment.BottomRight:
                        format.Alignment = StringAlignmentEx.Far; break;
                    case ContentAlignment.TopCenter:
                    case ContentAlignment.MiddleCenter:
                    case ContentAlignment.BottomCenter:
                        format.Alignment = StringAlignmentEx.Center; break;
                }

                // Vertical text alignment follows the row of CheckAlignment (top, middle or
                // bottom).
                switch (checkBox.CheckAlignment)
                {
                    case ContentAlignment.TopLeft:
                    case ContentAlignment.TopRight:
                    case ContentAlignment.TopCenter:
                        format.LineAlignment = StringLineAlignmentEx.Near; break;
                    case ContentAlignment.MiddleLeft:
                    case ContentAlignment.MiddleRight:
                    case ContentAlignment.MiddleCenter:
                        format.LineAlignment = StringLineAlignmentEx.Center; break;
                    case ContentAlignment.BottomLeft:
                    case ContentAlignment.BottomRight:
                    case ContentAlignment.BottomCenter:
                        format.LineAlignment = StringLineAlignmentEx.Far; break;
                }

                format.WrapMode =
                    checkBox.WrapMode == GrapeCity.ActiveReports.Document.Section.WrapMode.Word
                        ? WrapMode.Word
                        : checkBox.WrapMode == GrapeCity.ActiveReports.Document.Section.WrapMode.WordWithOverflow
                            ? WrapMode.WordWithOverflow
                            : WrapMode.NoWrap;

                var state = g.Save();
                g.IntersectClip(devRect);

                DrawString(g, NormalizeLineFeeds(checkBox.Text), checkBox.Font, checkBox.ForeColor, format, contentRect);

                g.Restore(state);
            }

            #region .. Internal methods ..

            /// <summary>
            /// Appends the segments between '\n' characters until it reaches one that is not blank.
            /// Leading blank lines are therefore joined, without separators, to the first non-blank
            /// one. For example, "\n  \nAbc\nDef" gives "  Abc". If every line is blank, all of
            /// them are joined into one string.
            /// </summary>
            private static string GetOneLineText(string text)
            {
                if (text.Contains("\n"))
                {
                    var firstLine = new System.Text.StringBuilder();
                    foreach (var line in text.Split('\n'))
                    {
                        firstLine.Append(line);
                        if (!string.IsNullOrWhiteSpace(line))
                            break;
                    }
                    text = firstLine.ToString();
                }

                return text;
            }

            /// <summary>
            /// Returns null, empty, or break-free input unchanged. Otherwise it converts CRLF and
            /// then lone CR to LF. For example, "a\r\nb\rc" becomes "a\nb\nc".
            /// </summary>
            public static string NormalizeLineFeeds(string inputString)
            {
                if (String.IsNullOrEmpty(inputString) || inputString.IndexOfAny(new[] { '\n', '\r' }) < 0)
                    return inputString;
                return inputString.Replace("\r\n", "\n").Replace("\r", "\n");
            }

            /// <summary>
            /// Top maps to Near and Bottom to Far, and any other value is centered.
            /// </summary>
            private static StringLineAlignmentEx VertAlignToStringAlign(VerticalTextAlignment vertAlign)
            {
                return vertAlign == VerticalTextAlignment.Top
                    ? StringLineAlignmentEx.Near
                    : vertAlign == VerticalTextAlignment.Bottom
                        ? StringLineAlignmentEx.Far
                        : StringLineAlignmentEx.Center;
            }

            /// <summary>
            /// Left and any value not listed map to Near.
            /// </summary>
            private static StringAlignmentEx HorizAlignToStringAlign(TextAlignment alignment) => alignment switch
            {
                TextAlignment.Center => StringAlignmentEx.Center,
                TextAlignment.Right => StringAlignmentEx.Far,
                TextAlignment.Justified => StringAlignmentEx.Justify,
                _ => StringAlignmentEx.Near,
            };

            /// <summary>
            /// Distribute and Inter map to their canvas equivalents, and anything else disables
            /// special justification.
            /// </summary>
            private static TextJustify ConvertTextJustify(GrapeCity.ActiveReports.Document.Section.TextJustify textJustify) => textJustify switch
            {
                GrapeCity.ActiveReports.Document.Section.TextJustify.Distribute => TextJustify.Distribute,
                GrapeCity.ActiveReports.Document.Section.TextJustify.Inter => TextJustify.InterCharacter,
                _ => TextJustify.No,
            };

            /// <summary>
            /// Word and WordWithOverflow are kept, and every other mode disables wrapping.
            /// </summary>
            private static WrapMode ConvertWrapMode(GrapeCity.ActiveReports.Document.Section.WrapMode wrapMode) => wrapMode switch
            {
                GrapeCity.ActiveReports.Document.Section.WrapMode.Word => WrapMode.Word,
                GrapeCity.ActiveReports.Document.Section.WrapMode.WordWithOverflow => WrapMode.WordWithOverflow,
                _ => WrapMode.NoWrap,
            };

            /// <summary>
            /// Converts the pixel rectangle to twips (px × 1440 / dpi; 96 px at 96 dpi is 1440) and
            /// builds a FontInfo from the model font. It uses OriginalFontName when set, the size
            /// in points, italic, bold, and underline or strikeout as decorations. It tries the
            /// canvas path first, and on any exception falls back to drawing through an offscreen
            /// bitmap.
            /// </summary>
            private void DrawString(Graphics graphics, string text, GrapeCity.ActiveReports.Document.Drawing.Font font, Color color, StringFormatEx format, RectangleF outRect)
            {
                var rect = new RectangleF(
                    outRect.X * TwipsPerInch / graphics.DpiX,
                    outRect.Y * TwipsPerInch / graphics.DpiY,
                    outRect.Width * TwipsPerInch / graphics.DpiX,
                    outRect.Height * TwipsPerInch / graphics.DpiY);
                var decoration = FontDecoration.None;
                if ((font.Style & FontStyle.Underline) != 0)
                {
                    decoration |= FontDecoration.Underline;
                }

                if ((font.Style & FontStyle.Strikeout) != 0)
                {
                    decoration |= FontDecoration.Strikethrough;
                }

                var fontInfo = new FontInfo(string.IsNullOrEmpty(font.OriginalFontName) ? font.Name : font.OriginalFontName,
                font.SizeInPoints,
                ((font.Style & FontStyle.Italic) != 0) ? GrapeCity.ActiveReports.Drawing.FontStyle.Italic : GrapeCity.ActiveReports.Drawing.FontStyle.None,
                ((font.Style & FontStyle.Bold) != 0) ? FontWeight.Bold : FontWeight.Normal,
                decoration
                );
                try
                {
                    DrawStringUsingCanvas(graphics, _fontsFactory, _lineBreaking, text, fontInfo, color, format, rect);
                }
                catch (Exception)
                {
                    DrawStringDirectly(graphics, _fontsFactory, _lineBreaking, text, fontInfo, color, format, rect);
                }
            }
            /// <summary>
            /// With inlining disabled, this body is compiled and run as its own method, so a
            /// failure while it loads or runs surfaces inside DrawString's try block and can reach
            /// the fallback.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private static void DrawStringUsingCanvas(Graphics graphics, IFontsFactory fontsFactory, LineBreakingAlgorithm lineBreaking, string text, FontInfo fontInfo, Color color, StringFormatEx format, RectangleF rect)
            {
                // A new canvas is created for each call over the caller's Graphics. TrueType
                // hinting is enabled only when the configuration asks for it.
                var canvas = GraphicsCanvasFactory.Create(
                    graphics,
                    fontsFactory,
                    new GrapeCity.ActiveReports.Drawing.Gdi.GraphicsCanvasFactory.CanvasSettings
                    {
                        ImageConverterService = ImageConverterService.InstanceViewer,
                        LineBreaking = lineBreaking,
                        FontHinting = ActiveReports.Configuration.SettingsExtensions.IsTrueTypeFontHinting(GlobalServices.Instance.EnsureConfigurationManager()) ? FontHinting.TrueType : FontHinting.None,
                    });

                using (var brush = canvas.CreateSolidBrush(color))
                {
                    canvas.DrawString(text, fontInfo, brush, rect, format);
                }
            }
            /// <summary>
            /// Renders the text into an offscreen bitmap at the effective zoomed resolution,
            /// encodes it as PNG, reloads it as a GDI+ image and draws it into the text rectangle.
            /// </summary>
            private static void DrawStringDirectly(Graphics graphics, IFontsFactory fontsFactory, LineBreakingAlgorithm lineBreaking, string value, FontInfo fontInfo, Color color, StringFormatEx format, RectangleF rect)
            {
                //Draw using GC to second bitmap and then paste it
                var matrix = graphics.Transform.Elements;
                // Derives the x and y scale as the lengths of the transform's column vectors,
                // which includes any rotation. For example, a uniform zoom of 2 gives scaleX =
                // scaleY = 2.
                var scaleX = (float)Math.Sqrt(matrix[0] * matrix[0] + matrix[2] * matrix[2]);
                var scaleY = (float)Math.Sqrt(matrix[1] * matrix[1] + matrix[3] * matrix[3]);

                // Computes the rectangle's size in real device pixels at the current zoom: twips ×
                // scale × dpi / 1440. For example, 1440 twips at 96 dpi and scale 1.5 gives 144
                // px.
                float widthReal = rect.Width * scaleX * graphics.DpiX / TwipsPerInch;
                float heightReal = rect.Height * scaleY * graphics.DpiY / TwipsPerInch;
                // don't draw if text height or width is too small
                if (heightReal < 0.5f || widthReal < 0.5f)
                {
                    return;
                }
                // Widens the bitmap by ceil(scaleX) pixels, at least 1, before rounding up. For
                // example, 144.2 px at scale 1.5 becomes 146.2 and then 147.
                widthReal += Math.Max(1, (int)Math.Ceiling(scaleX));
                var width = (int)Math.Ceiling(widthReal);
                var height = (int)Math.Ceiling(heightReal);
                // Gives the bitmap a DPI scaled by the zoom, so the twip rectangle drawn at the
                // origin fills it at full zoomed resolution.
                using (var bmp = new GrapeCity.Documents.Imaging.GcBitmap(
                    width, height,
                    false,
                    graphics.DpiX * scaleX,
                    graphics.DpiY * scaleY))
                {
                    bmp.ApplyLicenseKey("<imaging-license-key>");
                    using (var gc = bmp.CreateGraphics(Color.Transparent))
                    {
                        // Turns off antialiasing for text drawn into the bitmap.
                        gc.Renderer.Aliased = true;
                        var canvas = new GraphicsCanvas(
                            gc,
                            fontsFactory,
                            new GraphicsCanvas.CanvasSettings
                            {
                                LineBreaking = lineBreaking
                            });
                        // Clears the bitmap to transparent, so only the glyphs cover the report
                        // surface when the image is pasted.
                        gc.FillRectangle(new Rectangle(0, 0, width, height), Color.Transparent);
                        using (var brush = canvas.CreateSolidBrush(color))
                        {
                            // Draws at the bitmap origin with the same twip width and height as
                            // the target rectangle.
                            canvas.DrawString(value, fontInfo, brush, new RectangleF(0, 0, rect.Width, rect.Height), format);
                        }
                    }

                    // Round-trips the bitmap through PNG so it can be drawn with GDI+ DrawImage.
                    var ms = new System.IO.MemoryStream();
                    bmp.SaveAsPng(ms);
                    ms.Position = 0;
                    using (var image = Image.FromStream(ms))
                    {
                        // The destination is the unzoomed pixel rectangle. The Graphics transform
                        // then scales the high-resolution image back up to the zoomed size.
                        RectangleF rectF = new RectangleF(
                            rect.X * graphics.DpiX / TwipsPerInch,
                            rect.Y * graphics.DpiX / TwipsPerInch,
                            rect.Width * graphics.DpiX / TwipsPerInch,
                            rect.Height * graphics.DpiX / TwipsPerInch);
                        graphics.DrawImage(image, rectF);
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Lays text out with RText over a GraphicsCache in inch units, and draws OLE objects and
        /// hosted controls with their own services rather than as placeholders.
        /// </summary>
        private class GdiTextRenderer : RendererBase
        {
            /// <summary>
            /// Created on the first MetricsProvider read from the RText metrics factory.
            /// </summary>
            private GrapeCity.ActiveReports.Drawing.ITextMetricsProvider _metricsProvider;

            /// <summary>
            /// Records the OLE content into a metafile created against the screen DC, then plays
            /// the metafile back at (0, 0) under a clip to the control bounds. Because the metafile
            /// spans from the origin to the control's bottom-right corner, device coordinates can
            /// be used inside it unchanged.
            /// </summary>
            public override void RenderOleObject(OleObject oleObject, IARControlSite controlSite, Graphics g, PointF offsetP)
            {
                GrapeCity.ActiveReports.Win.Services.OleObjectRenderer renderer = GrapeCity.ActiveReports.Win.Services.OleObjectRenderer.Instance;

                RectangleF rect = new RectangleF(oleObject.Location, oleObject.Size);
                rect.Offset(offsetP);
                Rectangle devRect = controlSite.ToDevice(rect);

                GraphicsState state = g.Save();
                Region oldRegion = g.Clip.Clone();

                g.IntersectClip(devRect);

                // The recording frame runs from (0, 0) to the control's right and bottom edges.
                // For example, devRect (10, 20, 100, 50) gives a frame of (0, 0, 110, 70).
                RectangleF inRect = new RectangleF(0, 0, devRect.X + devRect.Width, devRect.Y + devRect.Height);
                // Holds the HDC only long enough to create the metafile and releases it before
                // anything else draws on g, because GDI+ drawing on a Graphics is not possible
                // while its HDC is held.
                IntPtr hdc = g.GetHdc();
                using Metafile gdImage = new Metafile(hdc, inRect, MetafileFrameUnit.Pixel);
                g.ReleaseHdc(hdc);
                Graphics gcImage = Graphics.FromImage(gdImage);
                if (oleObject.BackColor != Color.Empty && oleObject.BackColor != Color.Transparent)
                {
                    using (Brush b = new SolidBrush(oleObject.BackColor))
                    {
                        gcImage.FillRectangle(b, devRect);
                    }
                }
                // Stretch fills the control. Zoom keeps the aspect ratio and centers the content
                // along the axis with space to spare. Clip draws at the natural size, placed by
                // PictureAlignment. Any other mode draws only the background.
                switch (oleObject.SizeMode)
                {
                    case SizeModes.Stretch:
                        renderer.DrawContent(oleObject, gcImage, devRect, devRect);
                        break;
                    case SizeModes.Zoom:
                        SizeF contentSize = oleObject.ContentSize;

                        // Ratios of content size to control size. Comparing them decides whether
                        // height or width limits the zoomed size.
                        float scaleX = contentSize.Width / oleObject.Size.Width;
                        float scaleY = contentSize.Height / oleObject.Size.Height;

                        Rectangle destRect;

                        // Guards against dividing by a near-zero content dimension. A degenerate
                        // content size gives a zero-width or zero-height destination.
                        const float tolerance = 0.0000000001f;
                        // The content is relatively taller than the control, so the height is
                        // fitted and the width scaled. For example, a 2 × 1 in control with 1 × 1
                        // in content gives scaleX 0.5 < scaleY 1, and width = 1 / 1 × 1 = 1 in,
                        // centered with 0.5 in on each side.
                        if (scaleX < scaleY) //Origin: contentSize.Height / oleObject.Size.Height > contentSize.Width / oleObject.Size.Width
                        {
                            float width = contentSize.Height > tolerance ?
                                oleObject.Size.Height / contentSize.Height * contentSize.Width
                                : 0;
                            SizeF deviceSize = controlSite.ToDeviceF(new SizeF(width, 0));
                            destRect = devRect;
                            destRect.X = (int)(devRect.Left + (devRect.Width - deviceSize.Width) / 2);
                            destRect.Width = (int)deviceSize.Width;
                        }
                        else
                        {
                            float height = contentSize.Width > tolerance ?
                                 oleObject.Size.Width / contentSize.Width * contentSize.Height
                                : 0;
                            SizeF deviceSize = controlSite.ToDeviceF(new SizeF(0, height));
                            destRect = devRect;
                            destRect.Y = (int)(devRect.Top + (devRect.Height - deviceSize.Height) / 2);
                            destRect.Height = (int)deviceSize.Height;
                        }

                        renderer.DrawContent(oleObject, gcImage, destRect, devRect);
                        break;
                    case SizeModes.Clip:
                        Rectangle originRect = devRect;
                        // Natural content size in device pixels. It may be larger than the
                        // control, and the clip crops the overflow.
                        SizeF size = controlSite.ToDeviceF(oleObject.ContentSize);
                        originRect.Width = (int)size.Width;
                        originRect.Height = (int)size.Height;
                        // TopLeft, and any alignment not listed, keeps the content at the
                        // control's top-left corner. For example, Center with a 100 px control and
                        // 60 px content shifts it by 20 px.
                        switch (oleObject.PictureAlignment)
                        {
                            case PictureAlignment.TopLeft:
                                break;
                            case PictureAlignment.TopRight:
                                originRect.Offset((int)(devRect.Width - size.Width), 0);
                                break;
                            case PictureAlignment.Center:
                                originRect.Offset((int)(devRect.Width - size.Width) / 2, (int)(devRect.Height - size.Height) / 2);
                                break;
                            case PictureAlignment.BottomLeft:
                                originRect.Offset(0, (int)(devRect.Height - size.Height));
                                break;
                            case PictureAlignment.BottomRight:
                                originRect.Offset((int)(devRect.Width - size.Width), (int)(devRect.Height - size.Height));
                                break;
                        }

                        renderer.DrawContent(oleObject, gcImage, originRect, devRect);
                        break;
                }
                // Disposes the metafile's Graphics before drawing the metafile, which closes the
                // recording so it can be played back.
                gcImage.Dispose();
                g.DrawImage(gdImage, new PointF(0, 0));

                // Restores the original clip and state, then frees the cloned region.
                g.Clip = oldRegion;
                g.Restore(state);
                oldRegion.Dispose();
            }

            /// <summary>
            /// Does nothing when no control is hosted. A hosted ARControl is drawn recursively with
            /// this same renderer. Any other hosted control is drawn to a bitmap by the custom
            /// control service and scaled into the device bounds. A failure is shown as the
            /// exception's message and stack trace in a white box.
            /// </summary>
            public override void RenderCustomControl(CustomControl customControl, IARControlSite controlSite, Graphics g, PointF offsetP)
            {
                if (customControl.Control == null)
                    return;

                if (customControl.Control is ARControl drawingChild)
                {
                    Draw(drawingChild, controlSite, g, offsetP, this);
                }
                else
                {
                    // Sizes the bitmap at a fixed 96 px per inch, regardless of the Graphics DPI.
                    // For example, a 1.5 × 0.5 in control gives 144 × 48 px.
                    Size size = new Size((int)(customControl.Size.Width * 96), (int)(customControl.Size.Height * 96));
                    // urgh! If size is 0 then control is in indeterminate state - don't do anything?
                    if (size.Width <= 0 || size.Height <= 0)
                        return;
                    Rectangle bounds = new Rectangle(0, 0, size.Width, size.Height);

                    using (Bitmap designControlImage = new Bitmap(size.Width, size.Height))
                    {
                        RectangleF rect = new RectangleF(customControl.Location, customControl.Size);
                        rect.Offset(offsetP);
                        RectangleF devRect = controlSite.ToDeviceF(rect);
                        try
                        {
                            GrapeCity.ActiveReports.Win.Services.CustomControlRenderer.Instance.DrawControlOnImage(customControl.Control, designControlImage, bounds);
                            g.DrawImage(designControlImage, devRect);
                        }
                        catch (Exception ex)
                        {
                            g.FillRectangle(Brushes.White, devRect);
                            g.DrawString(ex.Message + "\n\r" + ex.StackTrace, new Font("Arial", 10), Brushes.Black, devRect);
                        }
                    }
                }
            }

            /// <summary>
            /// Builds an RText from the control's text properties, formats it at the width inside
            /// the border, and computes the final text rectangle from the resulting lines. Padding
            /// is handed to RText as a property rather than subtracted here. Character and line
            /// spacing are converted from points to inches.
            /// </summary>
            public override void RenderTextBox(TextBox textBox, IARControlSite controlSite, Graphics g, PointF offsetP)
            {
                RectangleF rect = new RectangleF(textBox.Location, textBox.Size);
                rect.Offset(offsetP);
                Rectangle devRect = controlSite.ToDevice(rect);

                if (textBox.BackColor != Color.Transparent && textBox.BackColor != Color.Empty)
                {
                    using (var b = new SolidBrush(textBox.BackColor))
                    {
                        g.FillRectangle(b, devRect);
                    }
                }

                string text = textBox.Text;
                if (String.IsNullOrEmpty(text))
                    return;

                var rtext = new GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Text.RText(
                    RText.NormalizeLineFeeds(text), textBox.Font.ToGdi(), textBox.ForeColor);
                rtext.Padding = textBox.Padding.ToGdiPadding();
                rtext.Alignment = textBox.Alignment;
                rtext.VertAlignment = textBox.VerticalAlignment;
                rtext.TextJustify = textBox.TextJustify;
                rtext.MultiLine = textBox.MultiLine;
                rtext.WrapMode = textBox.WrapMode;
                rtext.Kinsoku = textBox.Kinsoku;
                rtext.RightToLeft = textBox.RightToLeft;
                rtext.CharacterSpacing = (textBox.CharacterSpacing / INCHTOPOINT);
                // Vertical text is applied only when no condensing is configured.
                if (textBox.MinCondenseRate == 100)
                {
                    rtext.VerticalText = textBox.VerticalText;
                }
                rtext.LineSpacing = textBox.LineSpacing / INCHTOPOINT;

                // Insets only by border compensation; padding is carried by rtext.Padding.
                textBox.CompensateForBorder(out var scaleWidth, out var scaleHeight);
                rect.Inflate(-scaleWidth / INCHTOPOINT, -scaleHeight / INCHTOPOINT);
                // A first formatting pass at the inset width yields the wrapped lines used below.
                // A null result is treated as zero lines.
                rtext.FormatText(new GraphicsCache(g), rect.Width);
                string[] lines = rtext.GetLines();
                if (lines == null)
                    lines = new string[0];
                // A justified box whose text fits on one line, and that does not use Inter
                // justification, is drawn left-aligned instead.
                if (lines.Length == 1
                    && rtext.Alignment == TextAlignment.Justified
                    && textBox.TextJustify != GrapeCity.ActiveReports.Document.Section.TextJustify.Inter)
                {
                    rtext.Alignment = TextAlignment.Left;
                }
                // Adjusts the text rectangle from the wrapped lines, the logical lines of the
                // first paragraph and the paragraph width before rendering.
                rect = textBox.GetTextRectWithSkipCode(lines, rtext.GetLogicalLines(0),
                    rtext.GetParagraphSize(new GraphicsCache(g), rect.Width).Width, rect);
                rtext.Render(new GraphicsCache(g), rect);
            }

            /// <summary>
            /// Report info text falls back to the control's Name when Text is empty, and nothing
            /// beyond the background is drawn when both are empty. It uses a one-point inset scaled
            /// by border compensation, with no padding, spacing or justification mode.
            /// </summary>
            public override void RenderReportInfo(ReportInfo reportInfo, IARControlSite controlSite, Graphics g, PointF offsetP)
            {
                var rect = new RectangleF(reportInfo.Location + new SizeF(offsetP), reportInfo.Size);
                var devRect = controlSite.ToDevice(rect);

                // The background is filled only for a color that is neither transparent nor empty.
                if (reportInfo.BackColor != Color.Transparent)
                {
                    if (reportInfo.BackColor != Color.Empty)
                    {
                        using (var b = new SolidBrush(reportInfo.BackColor))
                        {
                            g.FillRectangle(b, devRect);
                        }
                    }
                }

                string text = reportInfo.Text;
                if (string.IsNullOrEmpty(text))
                {
                    text = reportInfo.Name;
                }

                if (string.IsNullOrEmpty(text))
                    return;

                var rtext = new RText(RText.NormalizeLineFeeds(text), reportInfo.Font.ToGdi(), reportInfo.ForeColor);
                rtext.Alignment = reportInfo.Alignment;
                rtext.VertAlignment = reportInfo.VerticalAlignment;
                rtext.MultiLine = reportInfo.MultiLine;
                rtext.WrapMode = reportInfo.WrapMode;
                rtext.Kinsoku = reportInfo.Kinsoku;
                rtext.RightToLeft = reportInfo.RightToLeft;

                // Simulate semi-correctly how text looks in the viewer
                reportInfo.CompensateForBorder(out var scaleWidth, out var scaleHeight);
                rect.Inflate(-PADDING * scaleWidth, -PADDING * scaleHeight);
                rtext.FormatText(new GraphicsCache(g), rect.Width);
                var lines = rtext.GetLines();
                if (lines == null)
                    lines = new string[0];
                // Any justified report info text that fits on one line is drawn left-aligned,
                // whatever the justification mode.
                if (lines.Length == 1 && rtext.Alignment == TextAlignment.Justified)
                    rtext.Alignment = TextAlignment.Left;

                // Clears m_bFormatted after the measuring pass, just before rendering.
                rtext.m_bFormatted = false;
                rtext.Render(new GraphicsCache(g), rect);
            }

            /// <summary>
            /// Same drawing order as the canvas version: background, value, then border. Here the
            /// text bounds stay in inches for RText, while the check mark bounds are converted to
            /// device pixels through the control site.
            /// </summary>
            public override void RenderInputField(InputField inputField, IARControlSite controlSite, Graphics g, PointF offsetP)
            {
                var state = g.Save();
                var rect = new RectangleF(inputField.Location, inputField.Size);
                rect.Offset(offsetP);
                var devRect = controlSite.ToDevice(rect);

                // draw background
                if (inputField.BackColor != Color.Transparent && inputField.BackColor != Color.Empty)
                {
                    using (var b = new SolidBrush(inputField.BackColor))
                    {
                        g.FillRectangle(b, devRect);
                    }
                }

                // update rect if border is not none
                if (inputField.BorderStyle != InputBorderStyle.None)
                {
                    rect.Inflate(-inputField.BorderWidth / INCHTOPOINT, -inputField.BorderWidth / INCHTOPOINT);
                }

                // draw values
                if (inputField is InputFieldText inputFieldText && !String.IsNullOrEmpty(inputFieldText.Text))
                {
                    RenderTextInputField(inputFieldText, g, rect);
                }

                if (inputField is InputFieldCheckBox inputFieldCheckBox && inputFieldCheckBox.Checked)
                {
                    // Converts the border-inset inch rectangle to device pixels, because the tick
                    // helper works in pixels.
                    RenderCheckBoxInputField(inputFieldCheckBox, g, controlSite.ToDevice(rect));
                }
                // draw border
                if (inputField.BorderStyle != InputBorderStyle.None && inputField.BorderWidth != 0
                    && inputField.BorderColor != Color.Transparent && inputField.BorderColor != Color.Empty)
                {
                    using (var pen = new Pen(inputField.BorderColor, inputField.BorderWidth / INCHTOPOINT * g.DpiX))
                    {
                        pen.DashStyle = InputFieldBorderStyleToDashStyle(inputField.BorderStyle);
                        g.DrawRectangle(pen, devRect);
                    }
                }

                g.Restore(state);
            }

            public override GrapeCity.ActiveReports.Drawing.ITextMetricsProvider MetricsProvider => _metricsProvider ??= GrapeCity.ActiveReports.Tools.WinCoreTools.GetRTextMetricsFactory().CreateMetricsProvider();

            /// <summary>
            /// Converts the field's alignment by parsing its name into TextAlignment,
            /// case-insensitively. Enum.Parse throws if no member has that name. Multi-line fields
            /// use WordWithOverflow and single-line fields use no wrapping, always centered
            /// vertically.
            /// </summary>
            private void RenderTextInputField(InputFieldText inputField, Graphics g, RectangleF bounds)
            {
                var rtext = new RText(RText.NormalizeLineFeeds(inputField.Text), inputField.Font.ToGdi(), inputField.ForeColor)
                {
                    Alignment = (TextAlignment)Enum.Parse(typeof(TextAlignment), inputField.Alignment.ToString(), true),
                    VertAlignment = VerticalTextAlignment.Middle,
                    MultiLine = inputField.MultiLine,
                    WrapMode = inputField.MultiLine ? GrapeCity.ActiveReports.Document.Section.WrapMode.WordWithOverflow : GrapeCity.ActiveReports.Document.Section.WrapMode.NoWrap
                };
                rtext.FormatText(new GraphicsCache(g), bounds.Width);
                rtext.m_bFormatted = false;
                rtext.Render(new GraphicsCache(g), bounds);
            }

            /// <summary>
            /// Draws the same tick as the canvas version: it is centered, sized from CheckSize in
            /// points, and skipped when the bounds are smaller than the tick.
            /// </summary>
            private void RenderCheckBoxInputField(InputFieldCheckBox inputField, Graphics g, RectangleF bounds)
            {
                var size = inputField.CheckSize / INCHTOPOINT * g.DpiX;
                if (bounds.Width < size || bounds.Height < size)
                {
                    return;
                }
                var topLeft = new PointF
                {
                    X = bounds.Left + bounds.Width / 2 - size / 2,
                    Y = bounds.Top + bounds.Height / 2 - size / 2
                };
                var centerY = size / 2;
                var centerX = size / 3;
                var edge = size / 5;
                var p1 = new PointF(topLeft.X + edge, topLeft.Y + size - centerY);
                var p2 = new PointF(topLeft.X + centerX, topLeft.Y + size - edge);
                var p3 = new PointF(topLeft.X + size - edge, topLeft.Y + edge);
                // Changes smoothing on the caller's Graphics. RenderInputField's state restore
                // puts it back.
                g.SmoothingMode = SmoothingMode.HighQuality;
                using (var pen = new Pen(inputField.ForeColor, 2))
                {
                    g.DrawLine(pen, p1, p2);
                    g.DrawLine(pen, p2, p3);
                }
            }

            /// <summary>
            /// Only Dashed produces a dashed pen. Solid and every other style draw solid.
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
            /// Draw label for GCEditor
            /// </summary>
            /// <param name="label">Label.</param>
            /// <param name="controlSite">Control site</param>
            /// <param name="g">Designer surface</param>
            /// <param name="offsetP">Offset point</param>
            public override void RenderLabel(GrapeCity.ActiveReports.SectionReportModel.Label label, IARControlSite controlSite, Graphics g, PointF offsetP)
            {
                RectangleF rect = new RectangleF(label.Location, label.Size);
                rect.Offset(offsetP);
                Rectangle devRect = controlSite.ToDevice(rect);

                if (label.BackColor != Color.Transparent && label.BackColor != Color.Empty)
                {
                    using (var b = new SolidBrush(label.BackColor))
                    {
                        g.FillRectangle(b, devRect);
                    }
                }

                string text = label.Text;
                if (String.IsNullOrEmpty(text))
                    return;

                // The RText carries the label's padding, justification, spacing and wrapping.
                // Rotation is applied by RText itself through TextAngle rather than by a transform
                // built here.
                var rtext = new RText(RText.NormalizeLineFeeds(text), label.Font.ToGdi(), label.ForeColor);
                rtext.Padding = label.Padding.ToGdiPadding();
                rtext.Alignment = label.Alignment;
                rtext.TextJustify = label.TextJustify;
                rtext.MultiLine = label.MultiLine;
                // Vertical text and rotation apply only when no condensing is configured. Angle is
                // in tenths of a degree, so 450 becomes 45°.
                if (label.MinCondenseRate == 100)
                {
                    rtext.VerticalText = label.VerticalText;
                    rtext.TextAngle = label.Angle / 10f;
                }
                rtext.WrapMode = label.WrapMode;
                rtext.Kinsoku = label.Kinsoku;
                rtext.RightToLeft = label.RightToLeft;
                rtext.CharacterSpacing = (label.CharacterSpacing / INCHTOPOINT);
                rtext.LineSpacing = label.LineSpacing / INCHTOPOINT;
                rtext.VertAlignment = label.VerticalAlignment;

                label.CompensateForBorder(out var scaleWidth, out var scaleHeight);
                rect.Inflate(-scaleWidth / INCHTOPOINT, -scaleHeight / INCHTOPOINT);
                rtext.FormatText(new GraphicsCache(g), rect.Width);
                string[] lines = rtext.GetLines();
                if (lines == null)
                    lines = new string[0];
                // Single-line justified labels without Inter justification fall back to left
                // alignment, as in the TextBox path.
                if (lines.Length == 1 && label.Alignment == TextAlignment.Justified && label.TextJustify != GrapeCity.ActiveReports.Document.Section.TextJustify.Inter)
                {
                    rtext.Alignment = TextAlignment.Left;
                }

                rtext.m_bFormatted = false;
                rtext.Render(new GraphicsCache(g), rect);
            }

            /// <summary>
            /// Builds the text RText first, when there is text, with alignment taken from
            /// CheckAlignment and multi-line always on. It then draws the check square and tick
            /// exactly as the canvas version does, and finally renders the text in the border-inset
            /// inch content area. Padding is carried by RText rather than subtracted here.
            /// </summary>
            public override void RenderCheckBox(CheckBox checkBox, IARControlSite controlSite, Graphics g, PointF offsetP)
            {
                RectangleF rect = new RectangleF(checkBox.Location, checkBox.Size);
                rect.Offset(offsetP);
                Rectangle devRect = controlSite.ToDevice(rect);

                if (checkBox.BackColor != Color.Transparent && checkBox.BackColor != Color.Empty)
                {
                    using (var b = new SolidBrush(checkBox.BackColor))
                    {
                        g.FillRectangle(b, devRect);
                    }
                }

                RText rtext = null;
                if (!String.IsNullOrEmpty(checkBox.Text))
                {
                    rtext = new RText(RText.NormalizeLineFeeds(checkBox.Text), checkBox.Font.ToGdi(), checkBox.ForeColor);
                    rtext.Padding = checkBox.Padding.ToGdiPadding();
                    switch (checkBox.CheckAlignment)
                    {
                        case ContentAlignment.TopLeft:
                        case ContentAlignment.MiddleLeft:
                        case ContentAlignment.BottomLeft:
                            rtext.Alignment = TextAlignment.Left; break;
                        case ContentAlignment.TopRight:
                        case ContentAlignment.MiddleRight:
                        case ContentAlignment.BottomRight:
                            rtext.Alignment = TextAlignment.Right; break;
                        case ContentAlignment.TopCenter:
                        case ContentAlignment.MiddleCenter:
                        case ContentAlignment.BottomCenter:
                            rtext.Alignment = TextAlignment.Center; break;
                    }

                    switch (checkBox.CheckAlignment)
                    {
                        case ContentAlignment.TopLeft:
                        case ContentAlignment.TopRight:
                        case ContentAlignment.TopCenter:
                            rtext.VertAlignment = VerticalTextAlignment.Top; break;
                        case ContentAlignment.MiddleLeft:
                        case ContentAlignment.MiddleRight:
                        case ContentAlignment.MiddleCenter:
                            rtext.VertAlignment = VerticalTextAlignment.Middle; break;
                        case ContentAlignment.BottomLeft:
                        case ContentAlignment.BottomRight:
                        case ContentAlignment.BottomCenter:
                            rtext.VertAlignment = VerticalTextAlignment.Bottom; break;
                    }

                    // Multi-line is enabled regardless of any control setting, so wrapping depends
                    // only on WrapMode, which is set just before rendering.
                    rtext.MultiLine = true;
                }

                RectangleF checkContentRect = new RectangleF();
                RectangleF contentRect = new RectangleF();
                checkBox.CalcContentAlignment(rect, checkBox.CheckAlignment, new SizeF(CHECKBOX_SIZE, CHECKBOX_SIZE), 1.0f / 40,
                    ref checkContentRect, ref contentRect);
                checkBox.CompensateForBorder(out var scaleWidth, out var scaleHeight);
                contentRect.Inflate(-scaleWidth / INCHTOPOINT, -scaleHeight / INCHTOPOINT);

                checkContentRect = controlSite.ToDeviceF(checkContentRect);

                if (checkContentRect.Width <= devRect.Width && checkContentRect.Height <= devRect.Height)
                {
                    using (var pen = new Pen(checkBox.ForeColor, 1))
                    {
                        g.DrawRectangle(pen, checkContentRect.Left, checkContentRect.Top, checkContentRect.Width, checkContentRect.Height);

                        if (checkBox.Checked)
                        {
                            checkContentRect.Inflate(-2, -2);
                            for (int i = 0; i < 3; i++)
                            {
                                var p1 = new Point((int)(1 + checkContentRect.Left + checkContentRect.Width / 3 - 2), 3 + (int)(checkContentRect.Bottom - 4 - 1 - i));
                                var p2 = new Point((int)(1 + checkContentRect.Left + checkContentRect.Width / 3), 3 + (int)(checkContentRect.Bottom - 3 - i));
                                var p3 = new Point(p2.X + (int)checkContentRect.Width / 2, p2.Y - (int)checkContentRect.Width / 2);
                                g.DrawLine(pen, p1, p2);
                                g.DrawLine(pen, p2, p3);
                            }
                        }
                    }
                }

                // Wrap mode and Kinsoku are assigned just before rendering. No separate FormatText
                // pass runs in this method.
                if (rtext != null)
                {
                    rtext.WrapMode = checkBox.WrapMode;
                    rtext.Kinsoku = checkBox.Kinsoku;
                    rtext.Render(new GraphicsCache(g), contentRect);
                }
            }
        }


        /// <summary>
        /// One method per supported control kind. Draw's type switch is the only caller in this
        /// class, and both renderers implement every method, partly through RendererBase.
        /// </summary>
        private interface IControlRenderer
        {
            void RenderBarcode(Barcode barcode, IARControlSite controlSite, Graphics g, PointF offsetP);
            void RenderChart(ChartControl chartControl, IARControlSite controlSite, Graphics g, PointF offsetP);
            void RenderCheckBox(CheckBox checkBox, IARControlSite controlSite, Graphics g, PointF offsetP);
            void RenderCustomControl(CustomControl customControl, IARControlSite controlSite, Graphics g, PointF offsetP);
            void RenderLabel(GrapeCity.ActiveReports.SectionReportModel.Label label, IARControlSite controlSite, Graphics g, PointF offsetP);
            void RenderOleObject(OleObject oleObject, IARControlSite controlSite, Graphics g, PointF offsetP);
            void RenderPicture(Picture picture, IARControlSite controlSite, Graphics g, PointF offsetP);
            void RenderReportInfo(ReportInfo reportInfo, IARControlSite controlSite, Graphics g, PointF offsetP);
            void RenderShape(Shape shape, IARControlSite controlSite, Graphics g, PointF offsetP);
            void RenderSubReport(SubReport subReport, IARControlSite controlSite, Graphics g, PointF offsetP);
            void RenderTextBox(TextBox textBox, IARControlSite controlSite, Graphics g, PointF offsetP);
            void RenderRTB(RichTextBox rtb, IARControlSite controlSite, Graphics g, PointF offsetP);
            void RenderInputField(InputField inputField, IARControlSite controlSite, Graphics g, PointF offsetP);
        }
    }
}
