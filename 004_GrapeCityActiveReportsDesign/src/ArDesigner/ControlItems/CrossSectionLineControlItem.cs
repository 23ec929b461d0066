/*
 * Moves and resizes a line that crosses report sections. The line is kept as Start and End points,
 * and the hit-test handle decides which point a drag changes. UpdateBounds writes the new points
 * to the control. AdjustNewBounds and GetMovingPoint work with a zero-width rectangle and the
 * point being dragged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ControlItems
{
    internal class CrossSectionLineControlItem : CrossSectionControlItem
    {
        public CrossSectionLineControlItem(ArDesigner.SurfaceItems.DesignSurfaceView host, ArDesigner.SurfaceItems.ISectionItem surfaceItem,
            CrossSectionControl control)
            : base(host, surfaceItem, control)
        {
        }

        public override void UpdateBounds(HitTestPoints hitTestPoints, SizeF size)
        {
            // Both endpoints are shifted by the drag offset and clamped at 0. For example, Start
            // (1, 0.5) with size (-2, 0.25) becomes (0, 0.75).
            PointF start = new PointF(Math.Max(Control.Start.X + size.Width, 0),
                                      Math.Max(Control.Start.Y + size.Height, 0));
            PointF end = new PointF(Math.Max(Control.End.X + size.Width, 0),
                                      Math.Max(Control.End.Y + size.Height, 0));

            // Only the point that belongs to the grabbed handle is written, so a top or start drag
            // leaves End as it is. Hit values not listed change nothing.
            switch (hitTestPoints)
            {
                case HitTestPoints.HitMove:
                    UpdateProperty<PointF>(Control, "Start", p => start);
                    UpdateProperty<PointF>(Control, "End", p => end);
                    break;

                case HitTestPoints.HitTop:
                case HitTestPoints.HitPointStart:
                    UpdateProperty<PointF>(Control, "Start", p => start);
                    break;

                case HitTestPoints.HitPointEnd:
                case HitTestPoints.HitBottom:
                    UpdateProperty<PointF>(Control, "End", p => end);
                    break;
            }
        }

        public override RectangleF EffectiveBoundsWithinSection
        {
            get
            {
                // The default is an empty rectangle at (Start.X, 0). On the start or end surface
                // it moves to that endpoint, keeping zero width and zero height.
                RectangleF bounds = RectangleF.FromLTRB(Control.Start.X, 0, Control.Start.X, 0);
                if (CurrentSurface == StartingSurface)
                {
                    bounds.Location = Control.Start;
                }
                else if (CurrentSurface == EndingSurface)
                {
                    bounds.Location = Control.End;
                }
                return bounds;
            }
        }

        /// <summary>
        /// Builds a zero-width rectangle at the current Left edge. Unlike UpdateBounds, nothing
        /// here is clamped. For example, a move of (0.5, 1) on bounds (2,1)-(2,4) gives
        /// (2.5,2)-(2.5,5).
        /// </summary>
        public override RectangleF AdjustNewBounds(HitTestPoints hitTestPoints, SizeF size)
        {
            RectangleF bounds = this.Bounds;
            float left = bounds.Left;
            float top = bounds.Top;
            float bottom = bounds.Bottom;

            switch (hitTestPoints)
            {
                case HitTestPoints.HitMove:
                    left += size.Width;
                    top += size.Height;
                    bottom += size.Height;
                    break;

                case HitTestPoints.HitTop:
                case HitTestPoints.HitPointStart:
                    top += size.Height;
                    break;

                case HitTestPoints.HitBottom:
                case HitTestPoints.HitPointEnd:
                    bottom += size.Height;
                    break;
            }

            return RectangleF.FromLTRB(left, top, left, bottom);
        }

        public override PointF GetMovingPoint(HitTestPoints hitTestPoints)
        {
            // A whole-line move follows Start. Any hit value outside these five throws
            // InvalidEnumArgumentException.
            switch (hitTestPoints)
            {
                case HitTestPoints.HitMove:
                case HitTestPoints.HitPointStart:
                case HitTestPoints.HitTop:
                    return Start;

                case HitTestPoints.HitPointEnd:
                case HitTestPoints.HitBottom:
                    return End;
            }
            throw new InvalidEnumArgumentException("hitTestPoints");
        }
    }
}
