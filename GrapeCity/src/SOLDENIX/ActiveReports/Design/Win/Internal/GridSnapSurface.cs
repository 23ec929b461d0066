/*
 * Implements the SnapSurface contract three ways and adds a painter for snap lines.
 * GridSnapSurface rounds a moving control's reference point to the designer grid in twips.
 * NullSnapSurface passes every movement through unchanged. CompositeSnapSurface runs a snap-line
 * controller and a grid surface side by side and keeps whichever changes the requested offset
 * less. Calls must go BeginMove, then MoveControls, then EndMove, because the grid surface keeps
 * the first moving control and its hit point between those calls. SnapLinePainter draws one
 * segment as a decoration and reports the band around it for repainting.
 */
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal {
    internal sealed class GridSnapSurface : SnapSurface {
        private readonly float _stepX;
        private readonly float _stepY;
        private ControlView _movingControl;
        private HitTestPoints _hitTestPoints;

        internal const int GridConstraintStep = 1000;

        public GridSnapSurface(IServiceProvider serviceProvider) {
            ServiceProvider = serviceProvider;
            ConversionService = ReportDesignHelpers.GetService<ConversionService>(ServiceProvider, "ConversionService");
            DesignerHost = ReportDesignHelpers.GetService<IDesignerHost>(ServiceProvider, "IDesignerHost");
            // Grid steps are read once, in twips, from the report designer's GridSpacing. The
            // fields are readonly, so a later spacing change isn't seen by this instance.
            _stepX = ReportDesigner.GridSpacing.ToTwips();
            _stepY = ReportDesigner.GridSpacing.ToTwips();
        }

        private IServiceProvider ServiceProvider { get; set; }

        private ConversionService ConversionService { get; set; }

        private IDesignerHost DesignerHost { get; set; }
        /// <summary>
        /// Looked up on each access. It is null when the root component isn't a PageReport or when
        /// its Report has no ReportDesigner.
        /// </summary>
        private ReportDesigner ReportDesigner => DesignerHost.RootComponent is PageReport pageReport ? DesignerHost.GetDesigner((System.ComponentModel.IComponent)pageReport.Report) as ReportDesigner : null;
        /// <summary>
        /// Subtracts the moving control's report offset so that rounding happens in report
        /// coordinates. Containers use GetReportOffsetForChild(null), control bodies use
        /// GetReportOffset, and anything else gets no offset. For example, point (1500,900) with
        /// offset (300,300) becomes (1200,600).
        /// </summary>
        private PointF RecalcCoordinates(PointF a) {
            ReportComponentDesigner cb;
            SizeF by;
            if (_movingControl is ContainerGlyph cd) {
                cb = cd.ComponentDesigner as ReportComponentDesigner;
                by = cb != null ? cb.GetReportOffsetForChild(null) : SizeF.Empty;
            }
            else {
                cb = null;
                by = SizeF.Empty;
            }
            if (cb == null) {
                if (!(_movingControl is ControlBodyGlyph ce))
                {
                    cb = null;
                    by = SizeF.Empty;
                }
                else {
                    cb = ce.ComponentDesigner as ReportComponentDesigner;
                    by = cb != null ? cb.GetReportOffset() : SizeF.Empty;
                }
            }
            return a - by;
        }

        /// <summary>
        /// Only the first control in the list is kept, and snapping is computed for it alone. A
        /// null or empty list throws before any state changes.
        /// </summary>
        void SnapSurface.BeginMove(IList<ControlView> a, HitTestPoints b) {
            if (a == null) {
                throw new ArgumentNullException("controlViews");
            }
            if (a.Count == 0) {
                throw new ArgumentException("Expected at least one control", "controlViews");
            }
            if (a.Count > 0) {
                _movingControl = a[0];
                _hitTestPoints = b;
            }
        }

        /// <summary>
        /// Clears the state, so a second EndMove without a new BeginMove throws.
        /// </summary>
        void SnapSurface.EndMove() {
            if (_movingControl == null) {
                throw new InvalidOperationException("EndMove call without prior BeginMove");
            }
            _movingControl = null;
            _hitTestPoints = HitTestPoints.HitNull;
        }

        /// <summary>
        /// The grid surface paints nothing.
        /// </summary>
        void SnapSurface.PaintDecoration(SizeF a, MoveControlsOptions b) {
        }

        /// <summary>
        /// Size of one screen pixel in twips, e.g. at 96 dpi with 20 twips per point: 72 * 20 / 96
        /// = 15.
        /// </summary>
        public static SizeF PixelStep => new SizeF(72f * TwipsPerPoint / GridSettings2.dpiX, 72f * TwipsPerPoint / GridSettings2.dpiY);

        /// <summary>
        /// Twips in one point, used by PixelStep.
        /// </summary>
        private static readonly float TwipsPerPoint = new Length("1pt").ToTwips();
        private const int PointsPerInch = 72;

        /// <summary>
        /// NoSnap returns the offset untouched, and a HitNull hit point yields no movement at all.
        /// </summary>
        SizeF SnapSurface.MoveControls(SizeF a, MoveControlsOptions b) {
            if (_movingControl == null) {
                throw new InvalidOperationException("No beginMove call was made");
            }
            if ((b & MoveControlsOptions.NoSnap) != 0) {
                return a;
            }

            if (_hitTestPoints == HitTestPoints.HitNull) {
                return SizeF.Empty;
            }
            // by is the control's current reference point in report coordinates, and cb is where
            // the requested offset would put it.
            var by = RecalcCoordinates(_movingControl.GetMovingPoint(_hitTestPoints));
            var cb = by + a;
            var cc = cb;

            bool cd = true;
            bool ce = true;
            // Top and bottom handles snap only Y, left and right handles snap only X, and every
            // other hit point snaps both axes.
            if (_hitTestPoints == HitTestPoints.HitTop || _hitTestPoints == HitTestPoints.HitBottom) {
                cd = false;
            }
            else if (_hitTestPoints == HitTestPoints.HitRight || _hitTestPoints == HitTestPoints.HitLeft) {
                ce = false;
            }
            if (cd) {
                // Rounds to the nearest grid line. With a 180-twip step, a target X of 1000 gives
                // round(5.56)=6, which is 1080.
                cc.X = ((float)Math.Round(cb.X / _stepX)) * _stepX;
            }
            if (ce) {
                cc.Y = ((float)Math.Round(cb.Y / _stepY)) * _stepY;
            }
            // Returns the offset from the current point to the snapped point. For example, with
            // current X 700 and target 1000 snapped to 1080, the result is 380 rather than the
            // requested 300.
            return new SizeF(cc) - new SizeF(by);
        }

        SizeF SnapSurface.MoveByStep(SizeF a, MoveControlsOptions b, SnapLineType c) {
            // Only the direction of the request counts. Without snapping, the result is one screen
            // pixel (PixelStep) in that direction.
            a = new SizeF(Math.Sign(a.Width), Math.Sign(a.Height));
            var by = PixelStep;
            by.Width *= a.Width;
            by.Height *= a.Height;
            // With snapping, asks for one grid step and then corrects it so the control lands on
            // the next grid line in the direction of travel.
            if ((b & MoveControlsOptions.NoSnap) == 0) {
                by = ((SnapSurface)this).MoveControls(new SizeF(_stepX * a.Width, _stepY * a.Height), MoveControlsOptions.None);
                // A result that is zero or points backwards gets one more step. A result longer
                // than one step (with a .001 tolerance) loses one. For example, with step 180 and
                // X at 1000, moving right gives target 1180, snapped to 1260, offset 260,
                // corrected to 80, landing on 1080.
                if (Math.Sign(by.Width) != a.Width) {
                    by.Width += a.Width * _stepX;
                }
                else if (Math.Abs(by.Width) > _stepX + .001f) {
                    by.Width -= _stepX * a.Width;
                }
                if (Math.Sign(by.Height) != a.Height) {
                    by.Height += a.Height * _stepY;
                }
                else if (Math.Abs(by.Height) > _stepY + .001f) {
                    by.Height -= _stepY * a.Height;
                }
                // An axis with no requested direction is forced to zero, even if grid rounding or
                // the correction moved it.
                if (a.Width == 0) {
                    by.Width = 0;
                }
                if (a.Height == 0) {
                    by.Height = 0;
                }
            }
            return by;
        }
    }
    /// <summary>
    /// Stateless singleton reached through Instance, so it needs no BeginMove and never throws.
    /// </summary>
    internal sealed class NullSnapSurface : SnapSurface {
        private NullSnapSurface() {
        }

        public static SnapSurface Instance => Surface;

        private static readonly SnapSurface Surface = new NullSnapSurface();

        public void BeginMove(IList<ControlView> a, HitTestPoints b) {
        }

        public void EndMove() {
        }

        public void PaintDecoration(SizeF a, MoveControlsOptions b) {
        }

        public SizeF MoveControls(SizeF a, MoveControlsOptions b) {
            return a;
        }

        public SizeF MoveByStep(SizeF a, MoveControlsOptions b, SnapLineType c) {
            return a;
        }
    }

    internal sealed class CompositeSnapSurface : SnapSurface {
        private readonly SnapSurface _snapLinesSurface;
        private readonly SnapSurface _snapGridSurface;

        /// <summary>
        /// Builds a snap-line controller on the given glyph and a grid surface from the service
        /// provider.
        /// </summary>
        internal CompositeSnapSurface(Glyph a, IServiceProvider b) {
            _snapLinesSurface = new SnapController(a);
            _snapGridSurface = new GridSnapSurface(b);
        }

        /// <summary>
        /// Note the order: the first argument is the grid surface and the second the snap-line
        /// surface.
        /// </summary>
        internal CompositeSnapSurface(SnapSurface a, SnapSurface b) {
            _snapGridSurface = a;
            _snapLinesSurface = b;
        }

        internal void SetIsSnappingToLine_FOR_TEST_ONLY(bool a) {
            IsSnappingToLine = a;
        }

        /// <summary>
        /// Returns b minus a, the adjustment a surface made to the requested offset.
        /// </summary>
        private static SizeF Diff(SizeF a, SizeF b) {
            return new SizeF(b.Width - a.Width, b.Height - a.Height);
        }

        /// <summary>
        /// Both surfaces get every call, grid first, so both hold the same moving controls.
        /// </summary>
        public void BeginMove(IList<ControlView> a, HitTestPoints b) {
            _snapGridSurface.BeginMove(a, b);
            _snapLinesSurface.BeginMove(a, b);
        }

        public void EndMove() {
            _snapGridSurface.EndMove();
            _snapLinesSurface.EndMove();
        }

        public void PaintDecoration(SizeF a, MoveControlsOptions b) {
            _snapGridSurface.PaintDecoration(a, b);
            _snapLinesSurface.PaintDecoration(a, b);
        }

        internal bool IsSnappingToLine { get; private set; }

        /// <summary>
        /// The snap-line result is tried first. If it leaves the offset unchanged, the grid result
        /// is returned as it is.
        /// </summary>
        public SizeF MoveControls(SizeF a, MoveControlsOptions b) {
            SizeF by = _snapLinesSurface.MoveControls(a, b);
            // Reset on every call, so the flag only describes the latest move.
            IsSnappingToLine = false;
            if (by.Equals(a)) {
                return _snapGridSurface.MoveControls(a, b);
            }
            SizeF diffBySnappingLines = Diff(a, by);
            // Length of the snap-line adjustment.
            double snappingSquareEuclidianDistance = Math.Sqrt(diffBySnappingLines.Height * diffBySnappingLines.Height + diffBySnappingLines.Width * diffBySnappingLines.Width);
            SizeF sizeBySnappingGrid = _snapGridSurface.MoveControls(a, b);

            // When the grid makes no change, as with NoSnap or a HitNull hit point, the snap-line
            // result is used.
            if (sizeBySnappingGrid.Equals(a)) {
                IsSnappingToLine = true;
                return by;
            }

            SizeF diffBySnappingGrid = Diff(a, sizeBySnappingGrid);
            double gridSquareEuclidianDistance = Math.Sqrt(diffBySnappingGrid.Height * diffBySnappingGrid.Height + diffBySnappingGrid.Width * diffBySnappingGrid.Width);

            // The smaller adjustment wins, and ties go to the grid. For example, with a=(100,0),
            // lines giving (110,0) adjust by 10 and the grid giving (180,0) adjusts by 80, so the
            // line result is returned.
            if (snappingSquareEuclidianDistance < gridSquareEuclidianDistance) {
                IsSnappingToLine = true;
                return by;
            }
            return sizeBySnappingGrid;
        }

        public SizeF MoveByStep(SizeF a, MoveControlsOptions b, SnapLineType c) {
            // Stepping through the composite always yields no movement.
            return SizeF.Empty;
        }
    }

    internal sealed class SnapLinePainter : IDecorationItem {
        private readonly Point _start;
        private readonly Point _end;
        private readonly SnapLineType _type;
        private readonly System.Drawing.Color _bgColor;

        public SnapLinePainter(SnapLineType a, Point b, Point c, System.Drawing.Color d) {
            _type = a;
            _start = b;
            _end = c;
            _bgColor = d;
        }

        /// <summary>
        /// A new pen is created for each paint and disposed straight after drawing.
        /// </summary>
        public void PaintImpl(Graphics a) {
            using (Pen pen = CreateSnapLinePen(_type, _bgColor)) {
                a.DrawLine(pen, _start, _end);
            }
        }

        /// <summary>
        /// Builds the line's bounding rectangle with its top-left corner first, whichever way the
        /// line runs. For example, start (50,10) and end (20,10) give X 20, width 30, height 0,
        /// which inflates to (19,9,32,2).
        /// </summary>
        public void UpdateScreenArea(IInvalidAreaContainer a) {
            Point point = _start;
            int width = _start.X - _end.X;
            if (width > 0) {
                point.X -= width;
            }
            int height = _start.Y - _end.Y;
            if (height > 0) {
                point.Y -= height;
            }
            Rectangle lineBand = new Rectangle(point, new Size(Math.Abs(width), Math.Abs(height)));
            // Grows the band by one pixel on each side so a horizontal or vertical line, whose
            // band would otherwise have zero height or width, still covers some area.
            lineBand.Inflate(1, 1);
            a.AddRectangle(lineBand);
        }

        private static Pen CreateSnapLinePen(SnapLineType a, System.Drawing.Color b) {
            // Control snap lines get a 2-pixel pen in the decoration colour. Other lines get a
            // default-width pen whose colour is derived from the background.
            return a == SnapLineType.Control ? new Pen(DecorationStyle.DecorationColor, 2) : new Pen(DecorationStyle.GetBoundsSnapLineColor(b));
        }

        public override string ToString() {
            return string.Format("[start:{0} end:{1}]", _start, _end);
        }
    }

}
