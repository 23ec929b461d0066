/*
 * Lays out and draws clustered bars, where each data index gets one slot on the horizontal axis
 * and that slot is split among the visible series. DrawSeries first calls ComputeBarLayout, which
 * sets the shared fields firstIndex, VisibleBarCount, ClusterCount, barWidth, barOffset and
 * baseLine. Derived classes then supply each bar through GetBarShape, and ComputeBarBounds, which
 * is available to them, reads those same fields. The shapes are wrapped in PositionedMarker
 * objects and sorted with ProximityComparer so that the bars farthest from the transform origin
 * are drawn first. The anchor points are collected in a PointLayout that is added to the series
 * state. OnRenderFinished runs at the end of every DrawSeries call, including the early exit.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using System;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    /// <summary>
    /// Define base class for all 2D bar glyphs.
    /// </summary>
    internal abstract class ClusteredBarRenderer: SeriesRenderer, IScalable {
        /// <summary>
        /// First data index drawn, set by ComputeBarLayout.
        /// </summary>
        protected int firstIndex;
        /// <summary>
        /// Number of consecutive indices drawn, starting at firstIndex.
        /// </summary>
        protected int VisibleBarCount;
        /// <summary>
        /// Pixel gap before the first bar of a slot, which centres the cluster in its slot.
        /// </summary>
        protected float barOffset;
        /// <summary>
        /// Number of visible series, counted whether or not they hold data.
        /// </summary>
        protected int ClusterCount;
        protected float barWidth;
        /// <summary>
        /// Pixel position of the base value on the vertical axis; every bar spans from here to its
        /// value.
        /// </summary>
        protected float baseLine;
        /// <summary>
        /// Gap between clusters, as a percentage of one bar width.
        /// </summary>
        private float gapPercent = 100f;
        /// <summary>
        /// NaN means ClampToAxis chooses the base.
        /// </summary>
        public double BaseValue = double.NaN;

        /// <summary>
        /// Initializes an instance of the derived class.
        /// </summary>
        protected ClusteredBarRenderer(LabelLayer layer)
            : base(layer)
        {
        }

        /// <summary>
        /// Must output the shape and anchor point for one bar. A null shape is not drawn, but its
        /// point is still stored in the layout.
        /// </summary>
        protected abstract void GetBarShape(SeriesDescriptor series, int seriesNumber, int pointIndex, out ShapeBase2 shape, out PointF point, PointLayout map);

        /// <summary>
        /// Draws the glyph, implementation.
        /// </summary>
        /// <param name="r">Renderer used for mediation during drawing process.</param>
        /// <param name="state">State of the series in the process of its drawing.</param>
        public override void DrawSeries(GraphicsStateBase r, ref SeriesData state) {
            ComputeBarLayout(r);
            // Nothing is drawn when there are no visible indices, when the horizontal axis range
            // is empty or reversed, or when there are no series.
            if (VisibleBarCount <= 0 || Model.HorizontalAxis.ActualMaximum <= Model.HorizontalAxis.ActualMinimum || ClusterCount == 0) {
                OnRenderFinished();
                return;
            }

            ArrayList elements = new ArrayList();
            PointLayout map = new PointLayout(Model, state.offset, state.index, false);
            // The layout has one row per visible series and VisibleBarCount columns.
            map.AllocatePoints(ClusterCount, VisibleBarCount);
            // This counter advances only for series that reach the loop body. A series skipped as
            // empty gives up its slot to the next series, while ClusterCount still counts it.
            int valueAxisCounter = 0;
            
            foreach (SeriesDescriptor series in GetVisibleSeries()) {
                if (series.boro == null || series.boro.Count == 0) {
                    continue;
                }

                // The loop covers the series' own points within the visible range. For example,
                // with firstIndex 2, VisibleBarCount 5 and a four-point series, only indices 2 and
                // 3 are drawn; a negative bound runs no iterations.
                for (int visible = Math.Min(series.boro.Count - firstIndex, VisibleBarCount), i = 0; i < visible; i ++) {
                    int location = firstIndex + i;
                    // Hidden columns get neither a shape nor a layout point.
                    if (series.boro.IsColumnHidden(location)) {
                        continue;
                    }

                    ShapeBase2 r1;
                    PointF eltr1;
                    GetBarShape(series, valueAxisCounter, location, out r1, out eltr1, map);
                    map.SetPoint(valueAxisCounter, i, eltr1);
                    if (r1 != null)
                        elements.Add(new PositionedMarker(r1, series, location, eltr1));
                }
                valueAxisCounter ++;
            }

            // The X and Y measures are swapped when the category axis runs along Y.
            bool ortY = (Model.HorizontalAxis.Direction == AxisDirection.Y);
            // Sorting by descending distance paints the farthest bars first, so nearer bars
            // overlap them.
            elements.Sort(new PositionedMarker.ProximityComparer(r.GetTransformMatrix(), ortY));
            
            foreach (PositionedMarker element in elements) {
                // Each draw runs inside a mouse-handler scope that receives the series'
                // MouseHandler and the point's index.
                using (new ChartHelpers.MouseHandlerScope(element.DataPoint.MouseHandler, r, element.SeriesIndex)) {
                    r.DrawObject(element.Shape);
                }
            }
            map.SetItems(GetVisibleSeries());
            state.Items.Add(map);
            OnRenderFinished();
        }

        #region Implementables
        /// <summary>
        /// Lists glyph-specific legend markers.
        /// </summary>
        /// <param name="series">Series which legend markers to be listed of.</param>
        public override LegendMarker[] GetLegendItems(SeriesDescriptor series) {
            return BuildLegendItems(series, StdLegendMarkers.Bar);
        }

        /// <summary>
        /// Obtains index of the indicated value in the series data.
        /// </summary>
        /// <param name="which">Which value to get.</param>
        /// <returns>Index of the value, or -1.</returns>
        public override int GetSeriesIndex(SeriesIndexes which) {
            // Count maps to 1, Value and YValue map to 0, and anything else returns -1.
            switch (which) {
                case SeriesIndexes.Count:
                    return 1;
                case SeriesIndexes.Value:
                case SeriesIndexes.YValue:
                    return 0;
            }
            return -1;
        }
        #endregion //Implementables
        #region Utility methods
        protected virtual void ComputeBarLayout(GraphicsStateBase r) {
            // count ends up as the length of the longest visible series.
            int count = 0;
            ClusterCount = 0;
            foreach (SeriesDescriptor series in GetVisibleSeries()) {
                ClusterCount ++;
                count = Math.Max(count, series.boro.Count);
            }

            if (ClusterCount == 0) {
                return;
            }
            
            // h is half a bar width in index units: a slot one index wide holds GapPercent/100 +
            // ClusterCount bar widths. For example, with 100% gap and 3 series, h = 1 / (2 * 4) =
            // 0.125.
            double h = 1.0 / (2 * (GapPercent / 100 + ClusterCount));
            // Starts at the first index whose bar reaches the axis minimum, and never below 0.
            // With a minimum of 1.1 and h = 0.125, the result is ceil(0.975) = 1.
            firstIndex = (int)Math.Max(0, Math.Ceiling(Model.HorizontalAxis.ActualMinimum - h));
            // The index after the last bar within the maximum is capped at the longest series
            // length. With a maximum of 4.9 and h = 0.125, floor(5.025) = 5, so indices up to 4
            // are drawn.
            VisibleBarCount = Math.Min((int)Math.Floor(Model.HorizontalAxis.ActualMaximum + h), count) - firstIndex;
            if (VisibleBarCount <= 0) {
                return;
            }

            // Pixel width of one index unit, measured as twice the distance between index + 0.5
            // and index + 1.
            float full = 2 * (Model.HorizontalAxis.ValueToPosition(firstIndex + 1) - Model.HorizontalAxis.ValueToPosition(firstIndex + 0.5));
            // For example, a full slot of 80 px with 100% gap and 3 series gives bars 20 px wide.
            barWidth = full / (GapPercent / 100 + ClusterCount);
            // Continuing the example, (80 - 3 * 20) / 2 = 10 px of margin on each side of the
            // cluster.
            barOffset = (full - barWidth * ClusterCount) / 2;

            // The horizontal axis is passed as the value axis and the vertical axis as the
            // orthogonal one.
            baseLine = Model.VerticalAxis.ValueToPosition(ClampToAxis(BaseValue, Model.HorizontalAxis, Model.VerticalAxis));
        }

        /// <summary>
        /// Determines which value should be the base for the graph base.
        /// </summary>
        /// <param name="baseValue">Declared base value for the graph base.</param>
        /// <param name="valueAxis">Axis which is values axis.</param>
        /// <param name="orthoAxis">Axis which is orthogonal to the values axis.</param>
        public static double ClampToAxis(double baseValue, Axis2 valueAxis, Axis2 orthoAxis) {
            // A NaN base resolves to the value axis Offset when its aioc flag is set, otherwise to
            // the orthogonal axis's ActualMinimum. Any other base is returned unchanged.
            return double.IsNaN(baseValue) ? (valueAxis.aioc ? valueAxis.Offset : orthoAxis.ActualMinimum) : baseValue;
        }

        /// <summary>
        /// Hook called at every exit of DrawSeries; it does nothing here.
        /// </summary>
        protected virtual void OnRenderFinished() {
        }

        /// <summary>
        /// The vertical span runs from baseLine to the value's position and is ordered so that min
        /// is at most max. eltPoint is always placed at the value end: at Bottom when the value
        /// position is the larger one, and at Top when swapped.
        /// </summary>
        protected virtual bool ComputeBarBounds(SeriesDescriptor series, int valueAxisNumber, int valAxIndex, ref RectangleF bar, ref PointF eltPoint) {
            SeriesView view = series.boro;
            float min = baseLine;
            float max = Model.VerticalAxis.ValueToPosition(view[valAxIndex]);
            bool swapped = min > max;
            if (swapped)
            {
                float t = min;
                min = max;
                max = t;
            }
            float left, width;
            // The bar's X is left + barWidth * valueAxisNumber + barOffset. For example, left 100,
            // barWidth 20, series 2 and offset 10 give 150.
            Model.HorizontalAxis.GetOffsets(valAxIndex, out left, out width);
            bar = new RectangleF(left + barWidth * valueAxisNumber + barOffset, min, barWidth, max - min);
            float indent;
            // A bar that starts before the axis start is shifted right and narrowed, and its width
            // never goes below 0.
            indent = Model.HorizontalAxis.StartPosition - bar.Left;
            if (indent > 0)
            {
                bar.X += indent;
                bar.Width = Math.Max(0.0f, bar.Width - indent);
            }

            // A bar that extends past the axis end is narrowed from the right.
            indent = bar.Right - Model.HorizontalAxis.EndPosition;
            if (indent > 0)
            {
                bar.Width = Math.Max(0.0f, bar.Width - indent);
            }
            eltPoint = new PointF(bar.X + bar.Width / 2, swapped ? bar.Top : bar.Bottom);
            // The bar is set either way. The result is true only if its height and the unclipped
            // barWidth are both at least 4.
            return Math.Abs(bar.Height) >= 4 && barWidth >= 4;
        }
        #endregion //Utility methods

        /// <summary>
        /// Negative values are stored as 0.
        /// </summary>
        public float GapPercent {
            get {
                return gapPercent;
            }
            set {
                gapPercent = Math.Max(0f, value);
            }
        }
    }

    #region Auxiliary classes
    /// <summary>
    /// Describes bar in chart element.
    /// </summary>
    internal sealed class PositionedMarker {
        /// <summary>
        /// DataPoint holds the series, and SeriesIndex holds the data index passed as location.
        /// </summary>
        public readonly ShapeBase2 Shape;
        public readonly SeriesDescriptor DataPoint;
        public readonly int SeriesIndex;
        public readonly PointF Position;

        /// <summary>
        /// Initializes an instance of the structure.
        /// </summary>
        public PositionedMarker(ShapeBase2 shape, SeriesDescriptor series, int location, PointF point) {
            Shape = shape;
            DataPoint = series;
            SeriesIndex = location;
            Position = point;
        }

        /// <summary>
        /// Comparison class for sorting elements by their distance from a point.
        /// </summary>
        internal sealed class ProximityComparer : IComparer {
            /// <summary>
            /// When swap is set, the origin's bnnt and bnnu are exchanged, so positions are
            /// measured against the other component.
            /// </summary>
            public ProximityComparer(Vector3 origin, bool swap) {
                this.origin = origin;
                if (swap) {
                    float t = this.origin.bnnt;
                    this.origin.bnnt = this.origin.bnnu;
                    this.origin.bnnu = t;
                }
            }

            private readonly Vector3 origin;

            #region IComparer Members

            /// <summary>
            /// Identical references compare equal and null sorts first. Otherwise larger |X - bnnt|
            /// comes first, with ties broken by larger |Y - bnnu|. For example, with bnnt = 0, a
            /// marker at X = 50 precedes one at X = 10.
            /// </summary>
            public int Compare(object x, object y) {
                PositionedMarker lhs = x as PositionedMarker;
                PositionedMarker rhs = y as PositionedMarker;
                if (x == y) {
                    return 0;
                }
                else if (lhs == null) {
                    return -1;
                }
                else if (rhs == null) {
                    return 1;
                }
                int result = Math.Abs(rhs.Position.X - origin.bnnt).CompareTo(Math.Abs(lhs.Position.X - origin.bnnt));
                if (result == 0) {
                    result = Math.Abs(rhs.Position.Y - origin.bnnu).CompareTo(Math.Abs(lhs.Position.Y - origin.bnnu));
                }
                return result;
            }

            #endregion
        }
    }
    #endregion // Auxiliary classes
}
