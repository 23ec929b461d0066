/*
 * Draws input form fields on a graphics canvas. The shared instance first paints the frame through
 * RenderHelpers2, and then, if content drawing is on, draws the field's text or a check mark
 * according to which input interface the report item implements; an item implementing both gets
 * both. Text sits inside the padding, vertically centered, with the style's spacing, wrap and
 * alignment. The check mark is a two-segment tick sized from the font size and centered in the
 * area.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.GraphicalRenderers.InputField
{
	using Converters = GrapeCity.ActiveReports.Rendering.Tools.Converters;
    /// <summary>
    /// InputFieldRenderer component - rendering state for Inputs.
    /// </summary>
    public class InputFieldRenderer : IGraphicsRenderer
    {
        /// <summary>
        /// Base forms InputFieldRenderer 
        /// </summary>
        public static readonly InputFieldRenderer Instance = new InputFieldRenderer();

        /// <inheritdoc />
        public void Render(GraphicsRenderContext context, ILayoutArea area)
        {
            IDrawingCanvas g = context.Canvas;
            // Background follows the context flag alone, while borders are also skipped when the
            // area's parent is a CellCollection2.
            RenderHelpers2.RenderFrame(context, area, context.DoBackground, !(area.Parent is CellCollection2) && context.DoBorders);

            // The frame has already been drawn by this point, so turning content off still leaves
            // background and borders.
            if (!context.DoContent)
                return;

            if (area.ReportItem is IInputTextField)
                RenderText(g, area);

            // This is a separate test rather than an else branch, so the text and check paths are
            // independent.
            if (area.ReportItem is IInputCheckBoxField)
                RenderCheck(g, area);
        }

        private void RenderText(IDrawingCanvas a, ILayoutArea b)
        {
            var item = b.ReportItem as IInputTextField;
            var s = item.Style;
            // A missing style or empty value leaves only the frame.
            if (s == null)
                return;
            if (string.IsNullOrEmpty(item.ContentValue))
                return;

            var foreColor = s.Color.ToColor(Color.Black);
            var brush = a.CreateSolidBrush(foreColor);
            // Left padding is added only when the area is first horizontally; otherwise the text
            // starts at the area's left edge.
            var firstHorizontally = b.IsFirstHorizontally ? s.PaddingLeft.ToTwips() : 0f;
            float t3 = s.PaddingTop.ToTwips();
            // The origin moves by the left and top padding only, but the size shrinks by all
            // margins and borders on each axis. For example, a 1440-twip-wide area with 200 twips
            // of horizontal margins and borders gives a 1240-twip-wide text box.
            var rect = new RectangleF(b.Left + firstHorizontally, b.Top + t3,
                b.Width - s.HorzMarginsAndBorders(),
                b.Height - s.VertMarginsAndBorders());

            // The alignment is computed from the style together with the item's value, so the
            // value can affect where the text lands.
            var al = s.GetHorizontalAlignment(item.Value);

            var format = StringFormatEx.GetGenericTypographic;
            format.LineSpacing = s.LineSpacing.ToTwips();
            format.CharacterSpacing = s.CharacterSpacing.ToTwips();
            format.WrapMode = Converters.WrapModeFromString(s.WrapMode);

            // Vertical centering is fixed here and does not come from the style.
            format.LineAlignment = StringLineAlignmentEx.Center;
            format.Alignment = al;
            var font = s.GetDrawingFont();
            a.DrawString(item.ContentValue, font, brush, rect, format);
        }

        private void RenderCheck(IDrawingCanvas g, ILayoutArea area)
        {
            var item = area.ReportItem as IInputCheckBoxField;
            var s = item.Style;
            if (s == null)
                return;

            // The check box side equals the font size in twips. For example, a 10pt font gives 200
            // twips.
            var diameter = s.FontSize.ToTwips();
            var r = new RectangleF(
                area.Left,
                area.Top,
                area.Width,
                area.Height);
            // If the area is smaller than the box in either direction, nothing is drawn.
            if (r.Width < diameter || r.Height < diameter)
                return;
            // This is the top-left corner of a square centered in the area. For example, an area
            // at (0,0) that is 1000 by 600, with a diameter of 200, gives (400,200).
            var p = new PointF
            {
                X = r.Left + r.Width / 2 - diameter / 2,
                Y = r.Top + r.Height / 2 - diameter / 2
            };

            var foreColor = s.Color.ToColor(Color.Black);

            using (var pen = g.CreatePen(foreColor))
            {
                // An unchecked box returns here, so only the frame shows.
                if (!item.Checked)
                    return;
                pen.Width *= 2;
                float step = diameter / 2f;
                float step2 = diameter / 3f;
                float step3 = diameter / 5f;
                // With a diameter of 200, the steps are 100, about 66.7 and 40. The tick runs from
                // (p.X+40, p.Y+100) down to (p.X+66.7, p.Y+160), then up to (p.X+160, p.Y+40),
                // drawn with a pen twice its default width.
                var p11 = new PointF(p.X + step3, p.Y + diameter - step);
                var p12 = new PointF(p.X + step2, p.Y + diameter - step3);
                var p13 = new PointF(p.X + diameter - step3, p.Y + step3);
                g.DrawLine(pen, p11, p12);
                g.DrawLine(pen, p12, p13);
            }
        }
    }
}
