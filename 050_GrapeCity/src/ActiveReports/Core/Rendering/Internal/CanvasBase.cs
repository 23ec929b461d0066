/*
 * Abstract drawing surface that derived canvases fill in through the abstract members. The base
 * class adds two things: a text measurement reduced to a bounding rectangle over MeasureTextEx,
 * and a Clip property that turns each real clip change into ResetClipCore and SetClipCore calls,
 * so implementations see no redundant or stacked clips.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal abstract class CanvasBase
    {
        private RectangleF? clip = null;

        /// <summary>
        /// Reduces the measured text outline to its axis-aligned bounding box, so rotated text
        /// yields the rectangle enclosing all its corners, paired with the measured text rectangle.
        /// </summary>
        public TextMeasure MeasureText(string text, PointF anchorPoint, TextStyle2 textStyle)
        {
            var ex = MeasureTextEx(text, anchorPoint, textStyle);
            return new TextMeasure(GraphicsHelper.GetPolygonBounds(ex.TextBounds), ex.TextRectangle);
        }

        protected abstract void ResetClipCore();
        protected abstract void SetClipCore(RectangleF value);
        internal abstract void DrawPolygonCore(Pen2 pen, PointF[] polygon, bool isPolygon, bool isFreeform);
        public abstract void FillPolygon(FillStyle2 fillStyle, PointF[] polygon);
        public abstract void FillAndDrawPath(FillStyle2 fillStyle, Pen2 pen, PathEx path);
        public abstract void DrawRectangle(Pen2 pen, RectangleF bounds, bool isCentered);
        public abstract void FillRectangle(FillStyle2 fillStyle, RectangleF bounds);
        public abstract void PushAAMode(AntiAliasMode mode);
        public abstract void PopAAMode();
        public abstract MeasuredText MeasureTextEx(string text, PointF anchorPoint, TextStyle2 textStyle);
        public abstract void DrawText(string text, TextStyle2 style, PointF anchorPoint);

        internal abstract void FlushCore();
        internal abstract void GetClipRegionCore(out RegionEx rex, out RectangleF rce);

        internal RectangleF? Clip
        {
            get { return clip; }
            set
            {
                var oldVal = clip;
                var newVal = value;

                // Assigning the current value does nothing, so the Core methods run only on a real
                // change.
                if (oldVal == newVal)
                {
                    return;
                }

                // An existing clip is reset before a new one is set: R1 to R2 calls ResetClipCore
                // then SetClipCore(R2), R to null only resets, and null to R only sets.
                if (clip != null)
                {
                    ResetClipCore();
                }

                if (newVal != null)
                {
                    SetClipCore(newVal.Value);
                }

                clip = value;
            }
        }
    }
}
