/*
 * Renders stacked area, column and styled bar series. ValueSeriesRenderer.DrawSeriesCore reads
 * each visible series into a [series, point] grid and applies a logarithm when the vertical scale
 * has a base. For stacked renderers it then rescales each point so its sums fit the axis range,
 * and hands the grid to the subclass DrawSeries. The area renderer turns the grid into
 * per-category level positions and draws front and back faces plus 3D segments sorted by camera
 * distance. The column renderer stacks positive and negative values separately, builds one shape
 * per nonzero value and draws all shapes after sorting them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    #region StackedArea
    /// <summary>
    /// Draws area series as stacked bands with depth and passes false as the stacked flag; the
    /// sealed subclass passes true.
    /// </summary>
    internal class StackedAreaRenderer2 : AreaRenderer
    {
        public StackedAreaRenderer2(LabelLayer layer)
            : base(layer, false)
        {
        }

        protected StackedAreaRenderer2(LabelLayer layer, bool stacked)
            : base(layer, stacked)
        {
        }

        /// <summary>
        /// values is indexed [series, point]. Its point dimension bounds the inner loop, so
        /// categories past it keep every level except the baseline at 0. One StackSegment is built
        /// for each pair of adjacent categories, and the back bands, segments and front bands are
        /// then drawn in an order chosen from which faces are visible.
        /// </summary>
        protected override void DrawSeries(GraphicsStateBase state, double[,] values, ref PointLayout layout)
        {
            NumericAxis xAxis = Model.HorizontalAxis as NumericAxis;
            LogarithmicScale yAxis = Model.VerticalAxis as LogarithmicScale;
            int start, count;
            // GetPadding yields the first category index and the number of categories.
            // positions[i] is the midpoint of the offsets of category start + i, so offsets 40 and
            // 60 give 50.
            xAxis.GetPadding(out start, out count);
            float[] positions = new float[count];

            for (int i = 0; i < count; i++)
            {
                float left, right;
                xAxis.GetOffsets(i + start, out left, out right);
                positions[i] = (left + right) / 2f;
            }

            // The depth of the extrusion is the first series' OutlineStyle gap, capped at
            // Model.Scale * Model.StartX.
            float depth = Math.Min((Model.Series[0].Style as OutlineStyle).Gap, Model.Scale * Model.StartX);
            ArrayList segments = new ArrayList();
            int stackCount = values.GetLength(0);
            // stacks[i] holds the level positions for category i. Entry 0 is the baseline and
            // entry j + 1 is the top of series j, so each column has stackCount + 1 entries.
            float[][] stacks = new float[count][];

            for (int i = 0; i < count; i++)
                stacks[i] = new float[stackCount + 1];

            for (int i = 0; i < count; i++)
            {
                stacks[i][0] = yAxis.ValueToPosition(0d);

                for (int j = 0; j < stackCount && i < values.GetLength(1); j++)
                {
                    // Each level adds the axis position of this series' value to the level below
                    // it, and the layout point for series j sits on that top. For example, a
                    // baseline of 0 with positions 20 and 30 gives levels 0, 20 and 50.
                    stacks[i][j + 1] = stacks[i][j] + yAxis.ValueToPosition(values[j, i]);
                    layout.SetPoint(j, i, new PointF(positions[i], stacks[i][j + 1]));
                }

                // A segment spans categories i - 1 and i, so count categories give count - 1
                // segments. The segment ending at category 1 is flagged first; otherwise the one
                // ending at the last category is flagged last. These flags decide which segment
                // draws the end caps.
                if (i != 0)
                {
                    StackSegment segment = new StackSegment(positions[i - 1], positions[i], stacks[i - 1], stacks[i], depth);

                    if (i == 1)
                        segment.IsFirst = true;
                    else if (i == count - 1)
                        segment.IsLast = true;

                    segments.Add(segment);
                }
            }

            Vector3 origin = state.FirstVector;
            // The origin moves forward by half the depth. Front faces are drawn at this origin and
            // back faces at depth behind it.
            origin.Z += depth / 2f;
            state.SetVectors(origin, xAxis.Orientation, yAxis.Orientation);
            // StackSegmentComparer puts segments farthest from the camera along X first, so nearer
            // segments paint over farther ones.
            segments.Sort(new StackSegment.StackSegmentComparer(state));
            Vector3 second = state.SecondVector;
            Vector3 third = state.ThirdVector;
            Vector3 cross = state.CrossVector;
            bool frontVisible = state.CheckInsideVisible(origin, second, third);
            bool backVisible = state.CheckInsideVisible(origin + cross * -depth, second, third);
            // Pass numbers place each face in the two-pass loop. Within a pass, the back bands
            // draw before the segments and the front bands after them, so a face assigned to pass
            // 0 lies under every segment. For example, front and back both visible give backPass 0
            // and frontPass 1: back bands draw first, then segments, then front bands on top.
            int frontPass = frontVisible ? 1 : 0;
            int backPass = !backVisible ? 1 : 0;
            SegmentData data = new SegmentData(positions, stacks);

            for (int pass = 0; pass < 2; pass++)
            {
                if (pass == backPass)
                {
                    state.SetVectors(origin + cross * -depth, second, third);
                    DrawBands(state, Model, data);
                }

                if (pass == 1)
                {
                    state.SetVectors(origin, second, third);

                    foreach (StackSegment segment in segments)
                        segment.Render(state, Model);
                }

                if (pass == frontPass)
                {
                    state.SetVectors(origin, second, third);
                    DrawBands(state, Model, data);
                }
            }

            // Restores the axis orientations used for sorting, since the drawing steps leave the
            // state at the origin with the second and third vectors.
            state.SetVectors(origin, xAxis.Orientation, yAxis.Orientation);
        }

        /// <summary>
        /// Fills one closed polygon per band between consecutive levels. Mouse handlers come from
        /// the visible-series list and styles from layer.Series, both indexed by band.
        /// </summary>
        private void DrawBands(GraphicsStateBase state, LabelLayer layer, SegmentData data)
        {
            float[] positions = data.Positions;
            float[][] stacks = data.Stacks;
            int positionCount = data.PointCount;
            int bandCount = data.SeriesCount;
            List<SeriesDescriptor> series = new List<SeriesDescriptor>();

            foreach (SeriesDescriptor descriptor in GetVisibleSeries())
                series.Add(descriptor);

            // The polygon is reused for every band, and each band overwrites all 2 * positionCount
            // slots. With 3 positions, slots 0 to 2 hold the lower level from left to right and
            // slots 3 to 5 hold the upper level from right to left, closing the ring.
            PointF[] polygon = new PointF[2 * positionCount];

            for (int band = 0; band < bandCount; band++)
            {
                // A band with a mouse handler calls EndDrawing before its drawing and
                // DrawMouseHandler after it.
                if (series[band].MouseHandler != null)
                    state.EndDrawing();

                for (int i = 0; i < positionCount; i++)
                {
                    polygon[i].X = positions[i];
                    polygon[i].Y = stacks[i][band];
                    polygon[2 * positionCount - 1 - i].X = positions[i];
                    polygon[2 * positionCount - 1 - i].Y = stacks[i][band + 1];
                }

                OutlineStyle style = layer.Series[band].Style as OutlineStyle;

                // A series whose style is not an OutlineStyle is neither filled nor stroked, but
                // its handler is still drawn.
                if (style != null)
                {
                    state.DrawBackdropOutline(style.Fill.Backdrop, polygon);
                    state.DrawLine(style.Stroke, polygon, true);
                }

                if (series[band].MouseHandler != null)
                    state.DrawMouseHandler(series[band].MouseHandler);
            }
        }

        /// <summary>
        /// One flat rectangular facet in 3D, spanned from origin by xDirection * width and
        /// yDirection * height. It is used to sort and paint the sloped band surfaces.
        /// </summary>
        private sealed class SegmentEdge
        {
            private Vector3 origin;
            private Vector3 xDirection;
            private Vector3 yDirection;
            private Vector3 normal;
            private float width;
            private float height;
            private OutlineStyle style;
            private Vector3[] corners;
            private Vector3 center;

            public Vector3[] Corners
            {
                get { return corners; }
            }

            public Vector3 Center
            {
                get { return center; }
            }

            public SegmentEdge(Vector3 origin, Vector3 xDirection, Vector3 yDirection, float width, float height, OutlineStyle style)
            {
                this.origin = origin;
                this.xDirection = xDirection;
                this.yDirection = yDirection;
                // normal is the ^ product of the two directions; SideOf uses it to tell on which
                // side of the facet's plane a point lies.
                normal = xDirection ^ yDirection;
                this.width = width;
                this.height = height;
                this.style = style;
                corners = new Vector3[4];
                // Corner 0 is the origin, corner 1 is the opposite corner, and corners 2 and 3 are
                // the far ends of the width and height edges. center is the midpoint of the 0 to 1
                // diagonal.
                corners[0] = this.origin;
                corners[1] = this.origin + xDirection * width + yDirection * height;
                corners[2] = this.origin + xDirection * width;
                corners[3] = this.origin + yDirection * height;
                center = (corners[0] + corners[1]) * 0.5f;
            }

            public int SideOf(Vector3 point)
            {
                // Returns the sign of normal * (point - origin): +1 or -1 for the two sides, and 0
                // for points on the plane, such as the facet's own corners.
                return Math.Sign(normal * (-origin + point));
            }

            /// <summary>
            /// Draws the facet in its own 2D frame. The rectangle (0,0) to (width,height) is mapped
            /// into 3D by setting the state vectors to origin, xDirection and yDirection inside a
            /// RenderScope.
            /// </summary>
            public void PaintBackdrop(GraphicsStateBase state)
            {
                PointF[] points = {
                    new PointF(0f, 0f),
                    new PointF(width, 0f),
                    new PointF(width, height),
                    new PointF(0f, height)
                };

                using (new GraphicsStateBase.RenderScope(state))
                {
                    state.SetVectors(origin, xDirection, yDirection);
                    state.DrawBackdropOutline(style.Fill.Backdrop, points);
                }
            }

            /// <summary>
            /// Orders facets back to front, using which side of each facet the camera and the other
            /// facet lie on.
            /// </summary>
            internal sealed class SegmentEdgeComparer : IComparer
            {
                private Vector3 camera;

                public SegmentEdgeComparer(GraphicsStateBase state)
                {
                    // GetTransformMatrix yields a Vector3 here, which serves as the camera point
                    // for SideOf.
                    camera = state.GetTransformMatrix();
                }

                public int Compare(object x, object y)
                {
                    if (x == y)
                        return 0;

                    SegmentEdge first = (SegmentEdge)x;
                    SegmentEdge second = (SegmentEdge)y;
                    int firstSide = first.SideOf(camera);
                    int secondSide = second.SideOf(camera);
                    Vector3[] secondCorners = second.Corners;
                    Vector3[] firstCorners = first.Corners;
                    bool same = true;

                    for (int i = 0; i < firstCorners.Length & same; i++)
                        same = firstCorners[i] == secondCorners[i];

                    // Two facets with identical corners but the camera on different sides are
                    // ordered so that the one with the camera on its positive or zero side comes
                    // first.
                    if (same && firstSide != secondSide)
                        return firstSide >= 0 ? -1 : 1;

                    int firstOther = 0, secondOther = 0;

                    // firstOther is the side of the first facet's plane that holds the first
                    // off-plane corner of the second facet, and secondOther is the converse. Each
                    // stays 0 if every corner lies on the plane.
                    for (int i = 0; i < secondCorners.Length; i++)
                    {
                        firstOther = first.SideOf(secondCorners[i]);

                        if (firstOther != 0)
                            break;
                    }

                    for (int i = 0; i < secondCorners.Length; i++)
                    {
                        secondOther = second.SideOf(firstCorners[i]);

                        if (secondOther != 0)
                            break;
                    }

                    // An order of -1 means the other facet lies on the camera's side of this one,
                    // so this facet is behind and is painted first. When the orders disagree the
                    // answer is clear; for example, firstOrder -1 and secondOrder 1 return -1.
                    // When they agree, the facets are ordered by the Y of their centres.
                    int firstOrder = firstSide == firstOther ? -1 : 1;
                    int secondOrder = secondSide == secondOther ? -1 : 1;

                    if (firstOrder + secondOrder == 0)
                        return firstOrder;

                    return Math.Sign(first.Center.Y - second.Center.Y);
                }
            }
        }

        /// <summary>
        /// One slice of the stacked area between two adjacent categories. lower holds copies of the
        /// left column's levels and upper holds the right column's levels.
        /// </summary>
        private sealed class StackSegment
        {
            private float left;
            private float right;
            private int count;
            private float[] lower;
            private float[] upper;
            private float depth;
            private PointF center;
            private bool isFirst;
            private bool isLast;

            public PointF Center
            {
                get { return center; }
            }

            public bool IsFirst
            {
                set { isFirst = value; }
            }

            public bool IsLast
            {
                set { isLast = value; }
            }

            public StackSegment(float left, float right, float[] lower, float[] upper, float depth)
            {
                this.left = left;
                this.right = right;
                count = lower.Length;
                this.lower = new float[count];
                this.upper = new float[count];
                // The columns are copied into the segment's own arrays, so later writes to the
                // stacks arrays do not change this segment.
                lower.CopyTo(this.lower, 0);
                upper.CopyTo(this.upper, 0);
                this.depth = depth;
                // Center X is midway between the columns, and Y is midway between the left
                // column's top and bottom levels. StackSegmentComparer uses only X.
                center = new PointF((this.left + this.right) / 2f, (this.lower[count - 1] + this.lower[0]) / 2f);
            }

            /// <summary>
            /// Band i runs from level i to level i + 1, so count levels give count - 1 bands. Each
            /// band gets two sloped facets; the facets are sorted, and end caps and facets are then
            /// drawn in two passes.
            /// </summary>
            public void Render(GraphicsStateBase state, LabelLayer layer)
            {
                Vector3 origin = state.FirstVector;
                Vector3 xDirection = state.SecondVector;
                Vector3 yDirection = state.ThirdVector;
                Vector3 zDirection = state.CrossVector;
                ArrayList edges = new ArrayList();

                for (int i = 0; i < count - 1; i++)
                {
                    OutlineStyle style = layer.Series[i].Style as OutlineStyle;

                    // create front edge of shape
                    Vector3 start = xDirection * left + yDirection * lower[i] + zDirection * origin.Z;
                    // The first facet follows level i from (left, lower[i]) to (right, upper[i]).
                    // Its direction is normalized, its length becomes the facet width, and it
                    // extends -depth along zDirection.
                    Vector3 direction = xDirection * (right - left) + yDirection * (upper[i] - lower[i]);
                    float length = direction.Length;
                    direction /= length;
                    edges.Add(new SegmentEdge(start, direction, zDirection, length, -depth, style));

                    // create back edge of shape
                    start = xDirection * left + yDirection * lower[i + 1] + zDirection * origin.Z;
                    direction = xDirection * (right - left) + yDirection * (upper[i + 1] - lower[i + 1]);
                    length = direction.Length;
                    direction /= length;
                    // The second facet follows level i + 1 and uses -zDirection with positive
                    // depth. It covers the same Z span as the first facet but with the opposite
                    // orientation.
                    edges.Add(new SegmentEdge(start, direction, -zDirection, length, depth, style));
                }

                // sort band facets in Z order
                edges.Sort(new SegmentEdge.SegmentEdgeComparer(state));

                using (new GraphicsStateBase.RenderScope(state))
                {
                    // leftPass and rightPass work like the pass numbers in DrawSeries. The facets
                    // are painted at the end of pass 0, so a cap drawn in pass 0 lies under them
                    // and a cap drawn in pass 1 lies over them.
                    int leftPass = state.CheckInsideVisible(origin + xDirection * left, zDirection, yDirection) ? 1 : 0;
                    int rightPass = state.CheckInsideVisible(origin + xDirection * right, -zDirection, yDirection) ? 1 : 0;
                    bool upward = state.CheckInsideVisible(origin + xDirection * left + yDirection * lower[0], xDirection, -zDirection);
                    // upward sets the order in which caps are visited: with count 4, bands 0, 1, 2
                    // when true and 2, 1, 0 when false.
                    int first = upward ? 0 : count - 2;
                    int end = upward ? count - 1 : -1;
                    int step = upward ? 1 : -1;

                    for (int pass = 0; pass < 2; pass++)
                    {
                        int i = first;

                        while (i != end)
                        {
                            OutlineStyle style = (OutlineStyle)layer.Series[i].Style;

                            // render the inside edge
                            if (isFirst && pass == leftPass)
                            {
                                // Only the first segment draws this left cap: a depth-by-band
                                // rectangle at x = left, set back by depth, built from the left
                                // column's levels.
                                PointF[] points = {
                                    new PointF(0f, lower[i]),
                                    new PointF(depth, lower[i]),
                                    new PointF(depth, lower[i + 1]),
                                    new PointF(0f, lower[i + 1])
                                };
                                state.SetVectors(origin + xDirection * left + zDirection * -depth, zDirection, yDirection);
                                state.DrawBackdropOutline(style.Fill.Backdrop, points);
                                state.DrawRoundedLine(style.Stroke, points, true, false);
                            }

                            // render the outside edge
                            if (isLast && pass == rightPass)
                            {
                                // Only the last segment draws this right cap, at x = right, facing
                                // -zDirection and built from the right column's levels.
                                PointF[] points = {
                                    new PointF(0f, upper[i]),
                                    new PointF(depth, upper[i]),
                                    new PointF(depth, upper[i + 1]),
                                    new PointF(0f, upper[i + 1])
                                };
                                state.SetVectors(origin + xDirection * right, -zDirection, yDirection);
                                state.DrawBackdropOutline(style.Fill.Backdrop, points);
                                state.DrawRoundedLine(style.Stroke, points, true, false);
                            }

                            i += step;
                        }

                        if (pass == 0)
                        {
                            // render band facets
                            state.SetVectors(origin, xDirection, yDirection);

                            foreach (SegmentEdge edge in edges)
                                edge.PaintBackdrop(state);
                        }
                    }
                }
            }

            /// <summary>
            /// Orders segments by the distance from the camera's X to each centre's X, farthest
            /// first. When the state is reversed, the camera's X and Y are swapped before use.
            /// </summary>
            internal sealed class StackSegmentComparer : IComparer
            {
                private readonly Vector3 camera;

                public StackSegmentComparer(GraphicsStateBase state)
                {
                    camera = state.GetTransformMatrix();

                    if (state.IsReversed)
                    {
                        float x = camera.X;
                        camera.X = camera.Y;
                        camera.Y = x;
                    }
                }

                public int Compare(object x, object y)
                {
                    if (x == y)
                        return 0;

                    StackSegment first = (StackSegment)x;
                    StackSegment second = (StackSegment)y;
                    double distance = Math.Abs(camera.X - first.Center.X);
                    // The result is positive when the second segment is farther. For example,
                    // camera X 100 with centres 80 and 20 gives distances 20 and 80, so the
                    // segment centred at 20 sorts first.
                    return Math.Sign(Math.Abs(camera.X - second.Center.X) - distance);
                }
            }
        }

        /// <summary>
        /// Carries the category positions and level columns from DrawSeries to DrawBands.
        /// </summary>
        private sealed class SegmentData
        {
            private float[] positions;
            private float[][] stacks;

            public SegmentData(float[] positions, float[][] stacks)
            {
                this.positions = positions;
                this.stacks = stacks;
            }

            public int PointCount
            {
                get
                {
                    if (positions == null)
                        return 0;

                    return positions.Length;
                }
            }

            public int SeriesCount
            {
                get
                {
                    if (stacks.Length == 0)
                        return 0;

                    // The column length minus the baseline entry, so 4 entries mean 3 bands; no
                    // columns give 0.
                    return stacks[0].Length - 1;
                }
            }

            public float[] Positions
            {
                get { return positions; }
            }

            public float[][] Stacks
            {
                get { return stacks; }
            }
        }
    }
    #endregion

    #region StackedAreaCompressed
    /// <summary>
    /// Stacked variant of the area renderer; it differs only by passing true as the stacked flag.
    /// </summary>
    internal sealed class StackedAreaRendererSealed : StackedAreaRenderer2
    {
        public StackedAreaRendererSealed(LabelLayer layer)
            : base(layer, true)
        {
        }
    }

    /// <summary>
    /// Draws each nonzero value as a bar shape, with positives stacked up from zero and negatives
    /// down from zero. It also draws lines joining each series' bar ends across categories.
    /// </summary>
    internal class ColumnRenderer : ValueSeriesRenderer, IScalable
    {
        private float barWidthPercent = 100f;

        public ColumnRenderer(LabelLayer layer)
            : base(layer, false)
        {
        }

        protected ColumnRenderer(LabelLayer layer, bool stacked)
            : base(layer, stacked)
        {
        }

        protected sealed override void DrawSeries(GraphicsStateBase state, double[,] values, ref PointLayout layout)
        {
            NumericAxis xAxis = Model.HorizontalAxis as NumericAxis;
            LogarithmicScale yAxis = Model.VerticalAxis as LogarithmicScale;
            int start, count;
            xAxis.GetPadding(out start, out count);
            // Each category slot holds one bar plus a gap of BarWidthPercent of the bar's width.
            // With length 600, 6 categories and 100 percent, barWidth is 600 / (6 * 2) = 50 and
            // the gap is 50.
            float barWidth = xAxis.Length / (count * (BarWidthPercent / 100f + 1f));
            float gap = BarWidthPercent / 100f * barWidth;
            RectangleF bar = new RectangleF(0f, 0f, barWidth, 0f);
            bar.X = xAxis.ValueToPosition(xAxis.ActualMinimum + 0.5) - barWidth / 2f;
            IEnumerable series = GetVisibleSeries();
            List<List<PointF>> outlines = new List<List<PointF>>();
            ArrayList markers = new ArrayList(pointCount * Model.Series.Count);

            // pointCount and firstIndex come from the base class. The rows of values follow the
            // visible series order, which matches seriesIndex here.
            for (int point = 0; point < pointCount; point++)
            {
                double positiveSum = 0d;
                double negativeSum = 0d;
                bar.Y = yAxis.ValueToPosition(positiveSum);
                int seriesIndex = 0;

                // outlines gets one list per visible series during the first category; each
                // category then appends two points to it.
                foreach (SeriesDescriptor descriptor in series)
                {
                    if (outlines.Count < seriesIndex + 1)
                        outlines.Add(new List<PointF>());

                    double value = values[seriesIndex, point];

                    // Positive and zero values extend the positive running sum and negative values
                    // extend the negative one, so bars of opposite sign stack away from zero
                    // independently. A value of 0 gets height 0.
                    if (value >= 0d)
                    {
                        bar.Y = yAxis.ValueToPosition(positiveSum);
                        positiveSum += value;
                        bar.Height = yAxis.ValueToPosition(positiveSum) - bar.Y;
                    }
                    else if (value < 0d)
                    {
                        bar.Y = yAxis.ValueToPosition(negativeSum);
                        negativeSum += value;
                        bar.Height = yAxis.ValueToPosition(negativeSum) - bar.Y;
                    }

                    int dataIndex = firstIndex + point;
                    float left, right;
                    xAxis.GetOffsets(dataIndex, out left, out right);
                    // X comes from this category's own offsets, so the bar is centred on its
                    // category whatever X was set before.
                    bar.X = (left + right) / 2f - barWidth / 2f;
                    PointF center = new PointF();

                    if (value != 0d)
                    {
                        // The layout point for a nonzero value is at the category centre and at
                        // bar.Bottom, taken before a negative height is flipped. Zero values leave
                        // their layout point unset.
                        layout.SetPoint(seriesIndex, point, new PointF((left + right) / 2f, bar.Bottom));

                        // A negative height is flipped so the rectangle has Y at its smaller edge
                        // and a positive height. CreateShape adds a fill only for positive
                        // heights.
                        if (bar.Height < 0f)
                        {
                            bar.Y = bar.Bottom;
                            bar.Height = -bar.Height;
                        }

                        LineStyle2 style = descriptor.Options[dataIndex].Style as LineStyle2;
                        center = new PointF((bar.Left + bar.Right) / 2f, (bar.Top + bar.Bottom) / 2f);
                        ShapeBase2 shape = CreateShape(state, bar, style);

                        if (shape != null)
                            markers.Add(new PositionedMarker(shape, descriptor, dataIndex, center));
                    }

                    // Two outline points per category mark the bar's left and right x. Their y is
                    // the bar's Y plus its height for positive values, or its Y for all others.
                    float offset = value > 0d ? bar.Height : 0f;
                    outlines[seriesIndex].Add(new PointF(bar.Location.X, bar.Location.Y + offset));
                    outlines[seriesIndex].Add(new PointF(bar.Location.X + bar.Width, bar.Location.Y + offset));

                    // The connector joins this category's left point, index 2 * point, to the
                    // previous category's right point, index 2 * point - 1; for point 1 these are
                    // indices 2 and 1. It uses the model's BaseLine style and this bar's centre,
                    // which stays at (0,0) for a zero value.
                    if (point > 0)
                    {
                        // line connecting bars
                        LineShape line = new LineShape(Model.BaseLine, new PointF[] {
                            outlines[seriesIndex][2 * point],
                            outlines[seriesIndex][2 * point - 1]
                        });
                        markers.Add(new PositionedMarker(line, descriptor, point, center));
                    }

                    seriesIndex++;
                }

                bar.Offset(gap + barWidth, 0f);
            }

            bool vertical = !(xAxis.Direction == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.AxisDirection.X);
            // All bars and connectors are drawn only after sorting with ProximityComparer, given
            // the transform and whether the horizontal axis runs along something other than X.
            // Each one is drawn inside a MouseHandlerScope for its data point.
            markers.Sort(new PositionedMarker.ProximityComparer(state.GetTransformMatrix(), vertical));

            foreach (PositionedMarker marker in markers)
            {
                using (new ChartHelpers.MouseHandlerScope(marker.DataPoint.MouseHandler, state, marker.SeriesIndex))
                {
                    state.DrawObject(marker.Shape);
                }
            }
        }

        /// <summary>
        /// Returns a RectanglePath, or null when there is no style or when neither an outline nor a
        /// fill applies. The outline is kept only for bars at least 4 wide. The fill is used only
        /// for positive heights, as a cloned backdrop that is Y-inverted and fitted to the bounds.
        /// </summary>
        protected virtual ShapeBase2 CreateShape(GraphicsStateBase state, RectangleF bounds, LineStyle2 style)
        {
            if (style == null)
                return null;

            GrapeCity.ActiveReports.Chart.Graphics.Backdrop backdrop = null;
            GrapeCity.ActiveReports.Chart.Graphics.Line line = null;

            if (bounds.Width >= 4f && style.Outline != null)
                line = style.Outline;

            if (style.Fill != null && bounds.Height > 0f)
            {
                backdrop = style.Fill.Backdrop.Clone() as GrapeCity.ActiveReports.Chart.Graphics.Backdrop;
                backdrop.InvertedY = true;
                backdrop.FitToRectangle(bounds);
            }

            if (backdrop == null && line == null)
                return null;

            return new RectanglePath(line, backdrop, bounds.X, bounds.Y, bounds.Width, bounds.Height);
        }

        public override LegendMarker[] GetLegendItems(SeriesDescriptor descriptor)
        {
            return BuildLegendItems(descriptor, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers.Bar);
        }

        /// <summary>
        /// The gap between bars, as a percentage of the bar width. A negative value is stored as 0;
        /// for example, -20 becomes 0, which makes bars as wide as their slots.
        /// </summary>
        public float BarWidthPercent
        {
            get { return barWidthPercent; }
            set { barWidthPercent = Math.Max(0f, value); }
        }
    }

    /// <summary>
    /// Passes true as the stacked flag to ColumnRenderer.
    /// </summary>
    internal sealed class ClusteredColumnRenderer : ColumnRenderer
    {
        public ClusteredColumnRenderer(LabelLayer layer)
            : base(layer, true)
        {
        }
    }
    #endregion

    #region StackedBar
    /// <summary>
    /// Column renderer whose bar shapes come from a BarElementStyle: spikes for the bar, pyramid
    /// and custom shapes, and cones for any other shape value.
    /// </summary>
    internal class StyledBarRenderer : ColumnRenderer
    {
        public StyledBarRenderer(LabelLayer layer)
            : base(layer, false)
        {
        }

        protected StyledBarRenderer(LabelLayer layer, bool stacked)
            : base(layer, stacked)
        {
        }

        /// <summary>
        /// Uses the same fill rule as the base, but the outline also needs a height of at least 4
        /// in magnitude. A style that is not a BarElementStyle yields neither outline nor fill and
        /// returns null, so barStyle is non-null by the time the shape is chosen.
        /// </summary>
        protected override ShapeBase2 CreateShape(GraphicsStateBase state, RectangleF bounds, LineStyle2 style)
        {
            BarElementStyle barStyle = style as BarElementStyle;
            GrapeCity.ActiveReports.Chart.Graphics.Line line = null;

            if (Math.Abs(bounds.Height) >= 4f && bounds.Width >= 4f && barStyle != null && barStyle.Outline != null)
                line = barStyle.Outline;

            GrapeCity.ActiveReports.Chart.Graphics.Backdrop backdrop = null;

            if (barStyle != null && barStyle.Fill != null && bounds.Height > 0f)
            {
                backdrop = barStyle.Fill.Backdrop.Clone() as GrapeCity.ActiveReports.Chart.Graphics.Backdrop;
                backdrop.InvertedY = true;
                backdrop.FitToRectangle(bounds);
            }

            if (backdrop == null && line == null)
                return null;

            ShapeBase2 shape;

            if (barStyle.Shape == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BarStyle.Bar
                || barStyle.Shape == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BarStyle.Pyramid
                || barStyle.Shape == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BarStyle.Custom)
            {
                // Bar and pyramid use 4 sides at 45 degrees, while custom takes the side count
                // from Depth and the angle from Tilt. The angle is converted to radians, so 45
                // becomes about 0.785.
                int sides;
                float angle;

                if (barStyle.Shape == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BarStyle.Custom)
                {
                    sides = barStyle.Depth;
                    angle = barStyle.Tilt;
                }
                else
                {
                    sides = 4;
                    angle = 45f;
                }

                SpikeMarker spike = new SpikeMarker(line, backdrop, bounds);
                spike.SpikeLength = GetTopScale(barStyle);
                spike.Scale = barStyle.Radius / 100f;
                spike.SideCount = sides;
                spike.StartAngle = (float)Math.PI * angle / 180f;
                shape = spike;
            }
            else
            {
                // Any other shape value becomes a ConeShape that uses the same top-scale and
                // radius-scale rules.
                shape = new ConeShape(line, backdrop, bounds) {
                    TopScale = GetTopScale(barStyle),
                    RadiusScale = barStyle.Radius / 100f
                };
            }

            return shape;
        }

        /// <summary>
        /// Returns the top scale as a fraction: 0 for pyramids, the Opacity percent for cone and
        /// custom (40 gives 0.4), and 1 for every other shape.
        /// </summary>
        private float GetTopScale(BarElementStyle style)
        {
            int percent;

            switch (style.Shape)
            {
                case GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BarStyle.Pyramid:
                    percent = 0;
                    break;
                case GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BarStyle.Cone:
                case GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BarStyle.Custom:
                    percent = style.Opacity;
                    break;
                default:
                    percent = 100;
                    break;
            }

            return percent / 100f;
        }
    }

    internal sealed class StyledBarRendererSealed : StyledBarRenderer
    {
        public StyledBarRendererSealed(LabelLayer layer)
            : base(layer, true)
        {
        }
    }
    #endregion

    #region BandedChart:MathematicalChart
    /// <summary>
    /// Base for value-series renderers. It prepares the [series, point] value grid, rescales it for
    /// stacked charts and passes it to DrawSeries.
    /// </summary>
    internal abstract class ValueSeriesRenderer : BoundedLegendRenderer
    {
        private readonly bool isStacked;

        protected abstract void DrawSeries(GraphicsStateBase state, double[,] values, ref PointLayout layout);

        protected ValueSeriesRenderer(LabelLayer layer, bool stacked)
            : base(layer)
        {
            isStacked = stacked;
        }

        public bool IsStacked
        {
            get { return isStacked; }
        }

        protected override void DrawSeriesCore(GraphicsStateBase state, ref SeriesData data)
        {
            LogarithmicScale scale = Model.VerticalAxis as LogarithmicScale;

            // A vertical range whose maximum is not above its minimum raises
            // InvalidOperationException before any points are built.
            if (scale.ActualMaximum <= scale.ActualMinimum)
                throw new InvalidOperationException(ResourceStringTable.GetResourceString(7602));

            PointLayout layout = new PointLayout(Model, data.offset, data.index, false);
            double[,] values = new double[seriesCount, pointCount];
            layout.AllocatePoints(seriesCount, pointCount);
            int seriesIndex = 0;

            foreach (SeriesDescriptor descriptor in GetVisibleSeries())
            {
                // A series shorter than the window fills only its available points; the remaining
                // points and any empty entries become 0. If firstIndex is past the end of the
                // series, available is not positive and the whole row is 0.
                int available = Math.Min(descriptor.Values.Count - firstIndex, pointCount);
                int i = 0;

                for (; i < available; i++)
                {
                    int dataIndex = firstIndex + i;
                    double value = descriptor.Values.IsEmpty(dataIndex) ? 0d : descriptor.Values[dataIndex];

                    // With a log base, positive values become their logarithm and all others
                    // become 0; base 10 turns 1000 into 3 and -5 into 0.
                    if (scale.HasBase)
                        value = value > 0d ? Math.Log(value, scale.Base) : 0d;

                    values[seriesIndex, i] = value;
                }

                while (i < pointCount)
                    values[seriesIndex, i++] = 0d;

                seriesIndex++;
            }

            // For stacked charts, each point's values are scaled by a single factor so that its
            // positive and negative sums stay within the axis range.
            if (IsStacked)
            {
                double minimum = 0d;
                double maximum = 0d;

                for (int i = 0; i < pointCount; i++)
                {
                    double negative, positive;
                    // The lowest negative sum and highest positive sum across all points decide
                    // which axis ends count toward limit.
                    GetPositiveNegativeSums(Model, firstIndex + i, out negative, out positive);
                    minimum = Math.Min(minimum, negative);
                    maximum = Math.Max(maximum, positive);
                }

                double limit = 0d;

                // The limit is the largest axis extent that the stacked sums reach. A negative
                // ActualMinimum counts by its magnitude.
                if (minimum < 0d && scale.ActualMinimum < 0d)
                    limit = Math.Max(limit, -scale.ActualMinimum);

                if (maximum > 0d && scale.ActualMaximum > 0d)
                    limit = Math.Max(limit, scale.ActualMaximum);

                // Points are scaled only while limit is positive.
                for (int i = 0; i < pointCount && limit > 0d; i++)
                {
                    double negativeSum = 0d;
                    double positiveSum = 0d;

                    // Get sum of all + and - values of current data index
                    for (int s = seriesCount; --s >= 0; )
                    {
                        if (values[s, i] > 0d)
                            positiveSum += values[s, i];
                        else
                            negativeSum += values[s, i];
                    }

                    if (negativeSum != 0d || positiveSum != 0d)
                    {
                        // factor starts at the sentinel 100 and falls to the tighter of
                        // ActualMinimum / negativeSum and ActualMaximum / positiveSum. If neither
                        // ratio applies it becomes 0, which zeroes the point, and it is then
                        // capped by limit over the point's total span.
                        double factor = 100d;

                        if (negativeSum < 0d && scale.ActualMinimum < 0d)
                            factor = Math.Min(factor, scale.ActualMinimum / negativeSum);

                        if (positiveSum > 0d && scale.ActualMaximum > 0d)
                            factor = Math.Min(factor, scale.ActualMaximum / positiveSum);

                        if (factor == 100d)
                            factor = 0d;

                        // Example: ActualMinimum -50, ActualMaximum 100 and sums -10 and 40 give
                        // 5, then 2.5. Then limit 100 over a span of 50 gives 2, so the values
                        // double to -20 and 80.
                        factor = Math.Min(factor, limit / (positiveSum - negativeSum));

                        for (int s = seriesCount; --s >= 0; )
                            values[s, i] *= factor;
                    }
                }
            }

            // DrawSeries fills the layout points; the layout then receives the visible series and
            // is added to the data's items.
            DrawSeries(state, values, ref layout);
            layout.SetItems(GetVisibleSeries());
            data.Items.Add(layout);
        }

        /// <summary>
        /// Sums one data index's visible values by sign, applying the same log transform and
        /// skipping series that are too short or empty at that index. Zero values go to the
        /// negative sum, where they add nothing.
        /// </summary>
        public static void GetPositiveNegativeSums(LabelLayer layer, int index, out double negative, out double positive)
        {
            LogarithmicScale scale = layer.VerticalAxis as LogarithmicScale;
            negative = positive = 0d;

            foreach (SeriesDescriptor descriptor in layer.SeriesIndexMap.GetVisibleSeries())
            {
                if (descriptor.Values.Count <= index)
                    continue;

                if (descriptor.Values.IsEmpty(index))
                    continue;

                double value = descriptor.Values[index];

                if (scale.HasBase)
                    value = value > 0d ? Math.Log(value, scale.Base) : 0d;

                if (value > 0d)
                    positive = positive + value;
                else
                    negative = negative + value;
            }
        }
    }
    #endregion
}
