/*
 * Implements Canvas2 with overrides that do nothing: drawing, filling, clipping, anti-alias and
 * state-reset calls are accepted and discarded. The only values it produces are a default text
 * layout from MeasureTextEx and an empty clip from GetClip, whatever was set before.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class GdiGraphicsRenderer : Canvas2
    {
        protected override void OnClipSet(System.Drawing.RectangleF clipRect)
        { }

        protected override void OnClipCleared()
        { }

        internal override void DrawPolygon(Pen2 pen, System.Drawing.PointF[] points, bool closed, bool smooth)
        { }

        public override void FillPolygon(FillBrush brush, System.Drawing.PointF[] points)
        { }

        public override void FillAndDrawPath(FillBrush brush, Pen2 pen, GrapeCity.ActiveReports.Drawing.PathEx path)
        { }

        public override void DrawRectangle(Pen2 pen, System.Drawing.RectangleF rect, bool snap)
        { }

        public override void FillRectangle(FillBrush brush, System.Drawing.RectangleF rect)
        { }

        /// <summary>
        /// No mode stack is kept, so unbalanced Push and Pop calls have no effect here.
        /// </summary>
        public override void PushAAMode(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode mode)
        { }

        public override void PopAAMode()
        { }

        public override TextLayout2 MeasureTextEx(string text, System.Drawing.PointF location, TextFont font)
        {
            // Gives the default value of TextLayout2 for any text, location or font.
            return default(TextLayout2);
        }

        public override void DrawText(string text, TextFont font, System.Drawing.PointF location)
        { }

        internal override void ResetCanvasState()
        { }

        internal override void GetClip(out GrapeCity.ActiveReports.Drawing.RegionEx region, out System.Drawing.RectangleF bounds)
        {
            // C# requires both out parameters to be assigned, so a new region and empty bounds are
            // returned even after OnClipSet.
            region = new GrapeCity.ActiveReports.Drawing.RegionEx();
            bounds = System.Drawing.RectangleF.Empty;
        }
    }
}
