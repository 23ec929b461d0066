/*
 * Draws one wall of a chart's plot area: the plane spanned by two primary axes. Draw puts the
 * viewport on that plane. It renders a clone of the backdrop as a flat rectangle, or as a box when
 * the wall has width and the projection is not Identical. It then draws wall ranges beneath the
 * gridlines, the interlaced strips and gridlines for both axes and any secondary axes, and finally
 * the wall ranges marked to sit on top. WallRange2 describes one shaded band between two axis
 * values. Its Prepare method must run before drawing, because it sets the owning axis that
 * DrawWallRanges matches against.
 */
using System;
using System.Linq;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using Vector3d = GrapeCity.ActiveReports.Chart.Internal.Vector3d;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class ChartWall : AxisBase2
    {
        private Axis2 axis1;
        public BackdropElement Backdrop
        {
            get
            {
                return backdrop;
            }
            set
            {
                backdrop = value;
            }
        }
        private BackdropElement backdrop;

        public ShadowBorder Border
        {
            get
            {
                return border;
            }
            set
            {
                border = value;
            }
        }
        private ShadowBorder border;

        public Axis2 Axis1
        {
            get
            {
                return axis1;
            }

            set
            {
                // The two main axes must not be null and must be primary. A non-primary axis
                // throws ArgumentException.
                if (!value.IsPrimary)
                    throw new ArgumentException("Wall.Axis should be primary axis");
                axis1 = value;
            }
        }

        private Axis2 axis2;
        public Axis2 Axis2
        {
            get
            {
                return axis2;
            }

            set
            {
                if (!value.IsPrimary)
                    throw new ArgumentException("Wall.Axis should be primary axis");
                axis2 = value;
            }
        }

        private Axis2 secAxis1;
        public Axis2 SecAxis1
        {
            get {
                return secAxis1;
            }

            set
            {
                // Unlike the main axes, the secondary axes may be null, which means "none". A
                // non-null value must still be primary.
                if (value != null && !value.IsPrimary)
                    throw new ArgumentException("Wall.Axis should be primary axis");
                secAxis1 = value;
            }
        }

        private Axis2 secAxis2;
        public Axis2 SecAxis2
        {
            get
            {
                return secAxis2;
            }

            set
            {
                if (value != null && !value.IsPrimary)
                    throw new ArgumentException("Wall.Axis should be primary axis");
                secAxis2 = value;
            }
        }

        /// <summary>
        /// This is the wall's thickness along its normal. A value of 0 or less keeps the wall flat.
        /// </summary>
        private float width;
        public float Width
        {
            get
            {
                return width;
            }

            set
            {
                width = value;
            }
        }

        public Vector3d Offset
        {
            get
            {
                return offset;
            }
            set
            {
                offset = value;
            }
        }
        private Vector3d offset = Vector3d.Zero;

        private WallRangeCollection wallRanges;
        public WallRangeCollection WallRanges
        {
            get
            {
                return wallRanges;
            }
            set
            {
                wallRanges = value;
            }
        }

        public ChartWall(Axis2 first, Axis2 second)
        {
            Axis1 = first;
            Axis2 = second;
        }

        /// <summary>
        /// A wall has no layout to prepare.
        /// </summary>
        public override void Prepare(IRenderContext2 context)
        {
        }

        public bool IsPlaneOrientedToFace(Viewport3D viewport)
        {
            // Asks the viewport whether the plane through the origin spanned by the two axis
            // vectors faces the observer.
            return viewport.IsPlaneOrientedToObserver(Vector3d.Zero, Axis1.AxisWorldVector, Axis2.AxisWorldVector);
        }

        public override void Draw(Viewport3D viewport, IChartMeasureContext measureContext)
        {
            if (!Visible)
                return;

            // The normal is the cross product of the axis vectors. It is negated in a left-handed
            // viewport so that it points the same way in either handedness.
            Vector3d normale = (Axis1.AxisWorldVector ^ Axis2.AxisWorldVector);
            if (viewport.IsLeftHanded)
                normale = -normale;

            // When the normal has no Z component and the projection is Identical, the wall is seen
            // edge-on. In that case neither a flat backdrop nor gridlines are drawn, but a box can
            // still be drawn when Width is positive.
            bool drawGrid = normale.Z != 0 || viewport.Projection != ProjectionType.Identical;
            if (Backdrop != null)
                Backdrop.GraphicsBackdrop.IsFitRequested = true;

            viewport.SetPlane(offset, Axis1.AxisWorldVector, Axis2.AxisWorldVector);
            if (Backdrop != null)
            {
                var recInPlane = new RectangleF(0, 0, Axis1.WorldWidth, Axis2.WorldWidth);
                // The backdrop is cloned before it is fitted so the wall's rectangle is not
                // written into the shared backdrop.
                BackdropFill fill = (BackdropFill)Backdrop.GraphicsBackdrop.Clone();
                fill.FitToRectangle(recInPlane);

                Pen2 line = (Pen2)Border.Line.Clone();
                line.IsCentered = false;
                Drawable borderLineRectangle = null;

                if (Width > 0 && viewport.Projection != ProjectionType.Identical)
                {
                    var box = new Box3D(line, fill, recInPlane);
                    float depth = Width;
                    var normalVectorIsOrientedToZ = ((Axis1.AxisWorldVector ^ Axis2.AxisWorldVector) * Vector3d.UnitZ) != 0;
                    // A wall facing along Z in an orthogonal projection has its depth reduced. For
                    // example, with DX=3 and DY=4 the depth is divided by 1+5=6.
                    if (viewport.Projection == ProjectionType.Orthogonal && normalVectorIsOrientedToZ)
                        depth /= 1 + (float)Math.Sqrt(viewport.DX * viewport.DX + viewport.DY * viewport.DY);
                    box.Depth = depth;
                    borderLineRectangle = box;
                }
                else if (drawGrid)
                {
                    borderLineRectangle = new RectangleShape(line, fill, recInPlane);
                }
                borderLineRectangle?.Render(viewport);
            }

            if (drawGrid)
            {
                // When the wall is thick and turned away from the observer, gridlines move back by
                // Width along the normal, onto the box's far face.
                if (this.IsPlaneOrientedToFace(viewport) || Width <= 0)
                    viewport.SetPlane(offset, Axis1.AxisWorldVector, Axis2.AxisWorldVector);
                else
                    viewport.SetPlane(offset - normale * Width, Axis1.AxisWorldVector, Axis2.AxisWorldVector);
                DrawWallRanges(viewport, false);

                if (Axis1 != null && Axis2 != null)
                {
                    // The strips of all axes are drawn in one pass and the gridlines in a second
                    // pass, so no strip covers a gridline.
                    foreach (var drawOption in new[] { DrawGridlineOption.Strips, DrawGridlineOption.Grid })
                    {
                        DrawGridlines(viewport, Axis1, Axis2.WorldX2, DrawGridlineOption.Axis1 | drawOption);
                        DrawGridlines(viewport, Axis2, Axis1.WorldX2, DrawGridlineOption.None | drawOption);
                        if (SecAxis1 != null)
                            DrawGridlines(viewport, SecAxis1, Axis2.WorldX2, DrawGridlineOption.Axis1 | drawOption);
                        if (SecAxis2 != null)
                            DrawGridlines(viewport, SecAxis2, Axis1.WorldX2, DrawGridlineOption.None | drawOption);
                    }
                }

                DrawWallRanges(viewport, true);
            }
        }

        private void DrawWallRanges(Viewport3D viewport, bool onTop)
        {
            // A range is drawn only if its owning axis, as set by WallRange2.Prepare, is one of
            // this wall's main axes and its on-top flag matches this pass.
            if (WallRanges == null || WallRanges.Count == 0)
                return;
            foreach (WallRange2 range in WallRanges)
            {
                if ((range.owningAxis == Axis1 || range.owningAxis == Axis2) && onTop == range.DrawOnTopOfGridLines)
                {
                    Axis2 crossAxis = range.owningAxis == Axis1 ? Axis2 : Axis1;
                    var axesToDrawRanges = new AxisCollection2();
                    // Adjacent axes are kept only if their root placement axis is the cross axis.
                    // A range with no adjacent axes spans the whole cross axis.
                    if (range.AdjacentAxes.Count > 0)
                    {
                        foreach (Axis2 axis in range.AdjacentAxes)
                        {
                            var placement = axis;
                            while (placement.PlacementAxis != null)
                                placement = placement.PlacementAxis;
                            if (placement == crossAxis)
                                axesToDrawRanges.Add(axis);
                        }
                    }
                    else
                    {
                        axesToDrawRanges.Add(crossAxis);
                    }

                    var start = range.PrimaryAxis.ToWorldFromValue(range.StartValue);
                    var end = range.PrimaryAxis.ToWorldFromValue(range.EndValue);
                    // Taking the minimum and the absolute length handles reversed values. For
                    // example, world positions 10 and 4 give a start of 4 and a length of 6. A NaN
                    // position skips the range.
                    var wStart = Math.Min(start, end);
                    var wLen = Math.Abs(end - start);
                    if (float.IsNaN(wStart) || float.IsNaN(wLen))
                        continue;

                    foreach (Axis2 axis in axesToDrawRanges)
                    {
                        RectangleF bounds;
                        // A range owned by Axis1 runs along x and spans the adjacent axis in y. A
                        // range owned by Axis2 is the transpose.
                        if (range.owningAxis == Axis1)
                            bounds = new RectangleF(wStart, axis.WorldX1, wLen, axis.WorldWidth);
                        else
                            bounds = new RectangleF(axis.WorldX1, wStart, axis.WorldWidth, wLen);
                        // No render or measure context is passed, so drawing a range records no
                        // clickable area.
                        range.SetBoundRect(null, bounds);
                        range.Draw(viewport, null);
                    }
                }
            }
        }

        /// <summary>
        /// These are flags. Strips and Grid choose what to draw. Axis1 means tick positions run
        /// along x, which gives vertical lines; without it they run along y, which gives horizontal
        /// lines.
        /// </summary>
        private enum DrawGridlineOption
        {
            None = 0,
            Strips = 1,
            Grid = 2,
            All = Strips | Grid,
            Axis1 = 4
        }

        private void DrawGridlines(Viewport3D viewport, Axis2 axis, float length, DrawGridlineOption options)
        {
            // Child axes are drawn first, with the same length and options.
            if (axis.Children != null)
            {
                foreach (Axis2 child in axis.Children)
                    this.DrawGridlines(viewport, child, length, options);
            }
            // Major ticks draw the strips. Minor and then major ticks draw the gridlines, so major
            // gridlines are painted over minor ones.
            this.DrawTickLines(viewport, axis.MajorTick, axis, length, options & ~DrawGridlineOption.Grid);
            this.DrawTickLines(viewport, axis.MinorTick, axis, length, options & ~DrawGridlineOption.Strips);
            this.DrawTickLines(viewport, axis.MajorTick, axis, length, options & ~DrawGridlineOption.Strips);
        }

        private void DrawTickLines(Viewport3D viewport, AxisTickSettings tick, Axis2 axis, float length, DrawGridlineOption options)
        {
            // A step of zero or less returns early, because the tick loop below would never
            // advance.
            if (tick.Step <= 0)
                return;

            bool drawGrid = tick.ShowGridlines && !GeometryHelper.LineIsNullOrInvisible(tick.Line) && (options & DrawGridlineOption.Grid) != 0;
            bool drawStrips = axis.Interlaced && (options & DrawGridlineOption.Strips) != 0;
            Polygon3D gridline = null;
            RectangleShape strip = null;

            if (drawGrid)
            {
                gridline = new Polygon3D(tick.Line, PointF.Empty, PointF.Empty);
                drawGrid = gridline != null && gridline.LineStyle != null;
            }
            if (drawStrips)
            {
                Color backGroundColor = Backdrop.GraphicsBackdrop.Color;
                Color stripColor;
                // The strip colour is 80% of the backdrop's RGB, opaque, or DarkGray when the
                // backdrop colour is empty or transparent. For example, (200,100,50) becomes
                // (160,80,40). This step reads Backdrop, so strips need a backdrop.
                if (backGroundColor == Color.Empty || backGroundColor == Color.Transparent)
                    stripColor = Color.DarkGray;
                else
                    stripColor = Color.FromArgb(
                        (int)(0.8 * backGroundColor.R),
                        (int)(0.8 * backGroundColor.G),
                        (int)(0.8 * backGroundColor.B));

                BackdropFill stripBackDrop = new BackdropFill(stripColor);
                strip = new RectangleShape(null, stripBackDrop, RectangleF.Empty);
            }
            if (drawGrid || drawStrips)
            {
                double value;
                int tickIndex;
                // GetFirstTick supplies the first tick value and its index.
                axis.GetFirstTick(tick, out value, out tickIndex);

                bool oddGridline = false;
                float last = float.NegativeInfinity;
                var isMajorTick = tick == axis.MajorTick;
                // Ticks are visited from the first tick up to and including axis.Max. Each world
                // position is rounded to a whole unit.
                while (value <= axis.Max)
                {
                    float pos = (float)Math.Round(axis.ToWorldFromValue(value));
                    // Strips fill every other interval. The first tick draws nothing, the second
                    // fills the area from tick 1 to tick 2, the fourth fills from tick 3 to tick
                    // 4, and so on.
                    if (drawStrips && oddGridline)
                    {
                        if ((options & DrawGridlineOption.Axis1) != 0)
                            strip.Bounds = new RectangleF(last, 0, pos - last, length);
                        else
                            strip.Bounds = new RectangleF(0, last, length, pos - last);
                        strip.Render(viewport);
                    }
                    if (drawGrid)
                    {
                        if ((options & DrawGridlineOption.Axis1) != 0)
                            gridline.Points = new[] { new PointF(pos, 0), new PointF(pos, length) };
                        else
                            gridline.Points = new[] { new PointF(0, pos), new PointF(length, pos) };
                        viewport.Draw(gridline);
                    }
                    last = pos;
                    oddGridline = !oddGridline;

                    // Major ticks go through NextTickValue with the tick index; minor ticks use a
                    // plain rounded step.
                    value = isMajorTick ? axis.NextTickValue(value, tickIndex, tick.Step) : axis.AddRounded(value, tick.Step);
                    ++tickIndex;
                }
            }
        }
    }

    internal class WallRange2 : LayoutElement2
    {
        private Axis2 primaryAxis;
        public Axis2 PrimaryAxis
        {
            get {
                return primaryAxis;
            }

            set {
                primaryAxis = value;
            }
        }

        private bool drawOnTopOfGridLines;
        public bool DrawOnTopOfGridLines {
            get {
                return drawOnTopOfGridLines;
            }

            set {
                drawOnTopOfGridLines = value;
            }
        }

        private double startValue;
        public double StartValue
        {
            get {
                return startValue;
            }

            set {
                startValue = value;
            }
        }

        private double endValue;
        public double EndValue
        {
            get {
                return endValue;
            }

            set {
                endValue = value;
            }
        }

        AxisCollection2 adjacentAxes = new AxisCollection2();
        public AxisCollection2 AdjacentAxes
        {
            get
            {
                return adjacentAxes;
            }

            set
            {
                adjacentAxes = value;
            }
        }

        /// <summary>
        /// This is the root of the primary axis's placement chain. ChartWall compares it with its
        /// own axes.
        /// </summary>
        internal Axis2 owningAxis;

        public override void Prepare(IRenderContext2 context)
        {
            base.Prepare(context);
            owningAxis = null;
            // Follows PlacementAxis links to the last axis. The owning axis stays null when there
            // is no primary axis, and then no wall draws the range.
            if (primaryAxis != null)
            {
                var axis = primaryAxis;
                while (axis.PlacementAxis != null)
                    axis = axis.PlacementAxis;
                owningAxis = axis;
            }

            // Marks the range's backdrop as needing to be fitted, just as ChartWall.Draw does for
            // the wall backdrop.
            if (Backdrop != null)
                Backdrop.GraphicsBackdrop.IsFitRequested = true;
        }
    }
}
