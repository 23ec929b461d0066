/*
 * Draws report input fields on a canvas. Render first paints the frame: background, plus borders
 * unless the field sits in a grid cell list. When content is enabled, it draws either the field's
 * text or a check mark, depending on which input interface the report item implements. The
 * renderer keeps no state, so the single shared Instance serves every call.
 */
using System.Drawing;

using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Rendering.Components;

using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Rendering.Tools;

using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.GraphicalRenderers.InputField
{
    public class InputFieldRenderer : IGraphicsRenderer, IRenderer
    {

        public static readonly InputFieldRenderer Instance = new InputFieldRenderer();

        #region Implementation of IGraphicsRenderer

        public void Render(
            GrapeCity.ActiveReports.Drawing.GraphicsRenderContext context,
            GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea area)
        {
            #region Do actual rendering


            IDrawingCanvas currentCanvas = context.Canvas;

            GraphicalUtils.RenderFrame(
                context,
                area,
                context.DoBackground,
                !(area.Parent is GridCellList) && context.DoBorders);

            if (context.DoContent)
            {
                // The two interface checks are independent, so an item implementing both gets text
                // and a check mark.
                if (area.ReportItem is GrapeCity.ActiveReports.Rendering.Components.IInputTextField)
                {
                    this.RenderText(currentCanvas, area);
                }
                if (area.ReportItem is GrapeCity.ActiveReports.Rendering.Components.IInputCheckBoxField)
                {
                    this.RenderCheck(currentCanvas, area);
                }
            }
            #endregion
        }

        #endregion
        private void RenderText(IDrawingCanvas canvas, ILayoutArea area)
        {
            var item = area.ReportItem as GrapeCity.ActiveReports.Rendering.Components.IInputTextField;
            var style = item.Style;
            // Nothing is drawn when there is no style or the content value is null or empty.
            if (style == null) return;
            if (string.IsNullOrEmpty(item.ContentValue))
                return;

            var color = style.Color.ToColor(Color.Black);
            BrushEx foreBrush = canvas.CreateSolidBrush(color);

            // Left padding applies only to the first horizontal fragment, so continuation
            // fragments start at the area's left edge; top padding always applies.
            var paddingLeft = area.IsFirstHorizontally ? style.PaddingLeft.ToTwips() : 0;
            var paddingTop = style.PaddingTop.ToTwips();

            // Width and height shrink by the style's total horizontal and vertical margins and
            // borders.
            var rectF = new RectangleF(area.Left + paddingLeft, area.Top + paddingTop, area.Width - StyleExtensions.HorzMarginsAndBorders(style), area.Height - StyleExtensions.VertMarginsAndBorders(style));
            var alignment = StyleExtensions.GetHorizontalAlignment(style, item.Value);

            StringFormatEx format = StringFormatEx.GetGenericTypographic;

            format.LineSpacing = style.LineSpacing.ToTwips();
            format.CharacterSpacing = style.CharacterSpacing.ToTwips();

            format.WrapMode = Converters.WrapModeFromString(style.WrapMode);
            // Text is always centered vertically, whatever the style says.
            format.LineAlignment = StringLineAlignmentEx.Center;
            format.Alignment = alignment;

            FontInfo font = StyleExtensions.GetDrawingFont(style);

            canvas.DrawString(item.ContentValue, font, foreBrush, rectF, format);
        }

        private void RenderCheck(IDrawingCanvas canvas, ILayoutArea area)
        {
            var item = area.ReportItem as GrapeCity.ActiveReports.Rendering.Components.IInputCheckBoxField;

            var style = item.Style;
            if (style == null) return;
            // The font size in twips sets the side length of the check mark's square.
            var textSize = style.FontSize.ToTwips();
            var rectangleF = new RectangleF(area.Left, area.Top,
                area.Width, area.Height);
            // No mark is drawn when the area is narrower or shorter than that square.
            if (rectangleF.Width < textSize || rectangleF.Height < textSize)
                return;
            // Top-left corner of a square centered in the area; an area at (0,0) sized 600x400
            // with textSize 200 gives (200,100).
            var point = new PointF
            {
                X = rectangleF.Left + rectangleF.Width / 2 - (textSize / 2),
                Y = rectangleF.Top + rectangleF.Height / 2 - (textSize / 2)
            };
            var forecolor = style.Color.ToColor(Color.Black);
            using (PenEx blackPen = canvas.CreatePen(forecolor))
            {
                // The pen is created even for an unchecked box; the using block still disposes it
                // on this early return.
                if (!item.Checked)
                    return;
                blackPen.Width *= 2;
                float halfsize = textSize / 2;
                float thirdSize = textSize / 3;
                float fifthSize = textSize / 5;
                // The mark is two strokes, w to m and m to e. With textSize 200 at (200,100): half
                // 100, third about 66.7, fifth 40, so w=(240,200), m=(266.7,260), e=(360,140).
                var w = new PointF(point.X + fifthSize, point.Y + textSize - halfsize);
                var m = new PointF(point.X + thirdSize, point.Y + textSize - fifthSize);
                var e = new PointF(point.X + textSize - fifthSize, point.Y + fifthSize);
                canvas.DrawLine(blackPen, w, m);
                canvas.DrawLine(blackPen, m, e);
            }
        }

    }
}
