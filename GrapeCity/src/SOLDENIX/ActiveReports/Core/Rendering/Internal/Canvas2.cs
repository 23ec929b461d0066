/*
 * Abstract drawing surface. Subclasses supply the filling, stroking, text and anti-alias
 * operations. The base class adds two pieces of shared logic: a text measurement built on
 * MeasureTextEx, and a clip property that turns changes of the stored clip rectangle into
 * OnClipCleared and OnClipSet callbacks.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal abstract class Canvas2
    {
        public TextMeasurement2 MeasureText(string text, PointF location, TextFont font)
        {
            TextLayout2 layout = MeasureTextEx(text, location, font);
            // GeometryHelper.GetPolygonBounds reduces the layout's TextBounds polygon to its
            // axis-aligned bounding box, which is returned together with the layout's
            // TextRectangle as given.
            return new TextMeasurement2(GeometryHelper.GetPolygonBounds(layout.TextBounds), layout.TextRectangle);
        }
        public abstract void FillPolygon(FillBrush brush, PointF[] points);
        public abstract void FillAndDrawPath(FillBrush brush, Pen2 pen, GrapeCity.ActiveReports.Drawing.PathEx path);
        public abstract void DrawRectangle(Pen2 pen, RectangleF rectangle, bool flag);
        public abstract void FillRectangle(FillBrush brush, RectangleF rectangle);
        public abstract void PushAAMode(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode mode);
        public abstract void PopAAMode();
        public abstract TextLayout2 MeasureTextEx(string text, PointF location, TextFont font);
        public abstract void DrawText(string text, TextFont font, PointF location);
        internal abstract void ResetCanvasState();
        internal abstract void GetClip(out GrapeCity.ActiveReports.Drawing.RegionEx region, out RectangleF bounds);
        protected abstract void OnClipCleared();
        protected abstract void OnClipSet(RectangleF bounds);
        internal abstract void DrawPolygon(Pen2 pen, PointF[] points, bool flag1, bool flag2);
        internal RectangleF? ClipBounds
        {
            get { return clipBounds; }
            set
            {
                // Assigning the value already held fires no callbacks. Moving from clip A to clip
                // B calls OnClipCleared and then OnClipSet(B). Clearing to null calls only
                // OnClipCleared. The field is written after the callbacks, so it changes only if
                // they return normally.
                if (clipBounds == value)
                    return;
                if (clipBounds.HasValue)
                    OnClipCleared();
                if (value.HasValue)
                    OnClipSet(value.Value);
                clipBounds = value;
            }
        }
        private RectangleF? clipBounds;
    }
}
