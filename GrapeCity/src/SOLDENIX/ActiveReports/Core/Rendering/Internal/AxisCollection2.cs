/*
 * Defines the chart's layout and series elements. Typed lists sit on CollectionBase, and a chain
 * of base classes (RenderElement, InteractiveElement2, LayoutElement) supplies the anti-alias
 * mode, the mouse handler, visibility and the bounding rectangle. Concrete elements are a backdrop
 * fill, a shadowed border, a category axis and the chart root. Series2 ties two axes, a depth Z
 * and a renderer together, and its Prepare rebuilds a MarkerMatrix, which measures label text per
 * point. Renderers store marker positions in that matrix, and DrawMarkers later reads them, so
 * Renderer must be set before Prepare, and Prepare must run before drawing.
 */
using GrapeCity.ActiveReports.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Typed list of Axis2 over CollectionBase. Every call goes through the inner List, so
    /// CollectionBase's validation and On* hooks run. Item casts back and throws on an index out of
    /// range.
    /// </summary>
    internal sealed class AxisCollection2 : global::System.Collections.CollectionBase
    {
        public int Add(Axis2 axis)
        {
            return List.Add(axis);
        }
        public void Remove(Axis2 axis)
        {
            List.Remove(axis);
        }
        public Axis2 Item(int index)
        {
            return(Axis2)List[index];
        }
        public int IndexOf(Axis2 axis)
        {
            return List.IndexOf(axis);
        }
    }

    /// <summary>
    /// Layout element that paints one BackdropFill over its bounding rectangle, with no outline.
    /// </summary>
    internal class BackdropElement : LayoutElement
    {
        private BackdropFill backdrop;
        public BackdropFill GraphicsBackdrop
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
        /// <summary>
        /// Private, so outside code must supply a fill argument, though that argument may still be
        /// null.
        /// </summary>
        private BackdropElement() {}
        public BackdropElement(BackdropFill b)
        {
            GraphicsBackdrop = b;
        }
        /// <summary>
        /// Nothing to measure; only SetBoundRect and Draw matter for this element.
        /// </summary>
        public override void Prepare(IRenderContext2 context)
        {
        }
        public override void Draw(Viewport3D viewport, IChartMeasureContext measureContext)
        {
            // Skips drawing when there is no fill, or when the fill is a picture style with no
            // picture to show.
            if(backdrop == null || (backdrop.Style == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle.Picture && backdrop.Picture == null))
                return;
            global::System.Drawing.RectangleF by = BoundRect;
            // The null pen gives a fill-only rectangle.
            viewport.Draw(new RectangleShape(null, backdrop, by.X, by.Y, by.Width, by.Height));
        }
        /// <summary>
        /// The fill is refitted to every new bounds; a null fill is skipped, as in Draw.
        /// </summary>
        public override void SetBoundRect(IRenderContext2 context, global::System.Drawing.RectangleF rect)
        {
            // The base call runs first so that BoundRect already holds the new rectangle when the
            // fill is fitted to it.
            base.SetBoundRect(context, rect);
            if (backdrop != null)
                backdrop.FitToRectangle(BoundRect);
        }
    }

    /// <summary>
    /// Layout element whose decoration takes up room at the edges of a rectangle; subclasses
    /// convert between the outer and inner rectangles. Prepare does nothing here.
    /// </summary>
    internal abstract class BoundRectAdjuster : LayoutElement
    {
        /// <summary>
        /// Edits rect in place. With shrink true it turns an outer rectangle into the inner area;
        /// with false it grows an inner rectangle back by the same amounts.
        /// </summary>
        public abstract void RecalcBoundRect(ref global::System.Drawing.RectangleF rect, bool shrink);

        public override void Prepare(IRenderContext2 context)
        {
        }
    }

    /// <summary>
    /// Rectangle outline plus a drop shadow drawn along the right and bottom edges, offset by the
    /// shadow weight.
    /// </summary>
    internal class ShadowBorder : BoundRectAdjuster
    {
        private int shadowWeight;
        private Pen2 line = new Pen2(global::System.Drawing.Color.Black,0f);
        private global::System.Drawing.Color shadowColor = global::System.Drawing.Color.Black;
        public ShadowBorder(Pen2 pen, int weight)
        {
            Line = pen;
            ShadowWeight = weight;
        }
        /// <summary>
        /// Uses weight as the pen width and sets the shadow weight to 0, so this form draws an
        /// outline with no shadow.
        /// </summary>
        public ShadowBorder(global::System.Drawing.Color color, int weight):
            this(new Pen2(color, weight), 0)
        {
        }
        /// <summary>
        /// Black zero-width pen and no shadow.
        /// </summary>
        public ShadowBorder():
            this(new Pen2(global::System.Drawing.Color.Black,0f),0)
        {
        }
        public Pen2 Line
        {
            get
            {
                return line;
            }
            set
            {
                line = value;
            }
        }
        public int ShadowWeight
        {
            get
            {
                return shadowWeight;
            }
            set
            {
                // Negative weights become 0, which turns off the shadow branches in
                // RecalcBoundRect and Draw.
                shadowWeight = global::System.Math.Max(0, value);
            }
        }
        public global::System.Drawing.Color ShadowColor
        {
            get
            {
                return shadowColor;
            }
            set
            {
                shadowColor = value;
            }
        }

        /// <summary>
        /// Example with shrink true, line weight 2, shadow 4 and rect (0,0,100,50): the offset
        /// gives (2,2), the line takes width 96 and height 46, and the shadow leaves 92 by 42. With
        /// shrink false every sign flips and the rectangle grows.
        /// </summary>
        public override void RecalcBoundRect(ref global::System.Drawing.RectangleF rect, bool shrink)
        {
            // +1 shrinks and −1 grows, so one body of code serves both directions.
            int nSign = shrink ? 1 : -1;
            if(!GeometryHelper.LineIsNullOrInvisible(Line))
            {
                rect.Offset(Line.Weight * nSign, Line.Weight * nSign);
                rect.Width -= 2 * Line.Weight * nSign;
                rect.Height -= 2 * Line.Weight * nSign;
            }
            // The shadow only takes space at the right and bottom, so it changes the size but
            // never the origin.
            if(shadowWeight > 0)
            {
                rect.Width -= shadowWeight * nSign;
                rect.Height -= shadowWeight * nSign;
            }
        }
        /// <summary>
        /// The outline is drawn first and the shadow afterwards, each only when it has something
        /// visible to show.
        /// </summary>
        public override void Draw(Viewport3D viewport, IChartMeasureContext measureContext)
        {
            if(!GeometryHelper.LineIsNullOrInvisible(Line))
            {
                global::System.Drawing.RectangleF by = BoundRect;
                // A stroke is centred on its path. Moving the rectangle in by half the weight and
                // shrinking it by one full weight keeps the whole stroke inside BoundRect.
                float fLineWeight = Line.Weight;
                by.Offset(fLineWeight/2f, fLineWeight/2f);
                by.Height -= fLineWeight;
                by.Width -= fLineWeight;
                // The transparent fill leaves only the outline visible. The shadow weight is taken
                // off the right and bottom to leave room for the shadow. Coordinates are truncated
                // to whole numbers.
                viewport.Draw(new RectangleShape(Line, new BackdropFill(global::System.Drawing.Color.Transparent),
                    (int)by.X, (int)by.Y, (int)by.Width - shadowWeight, (int)by.Height - shadowWeight));
            }
            // No shadow is drawn when its weight is 0 or its colour is Transparent.
            if(shadowWeight > 0 && shadowColor != global::System.Drawing.Color.Transparent)
            {
                var lAng = new Pen2(ShadowColor,ShadowWeight);
                // Example with ShadowWeight 4 and BoundRect (0,0,100,50): nHalf is 2, and by
                // becomes (4,4,94,44), so Right is 98 and Bottom is 48. The vertical segment runs
                // from (98,4) to (98,50), and the horizontal one runs from (98,48) to (4,48).
                int nHalf = ShadowWeight / 2;
                global::System.Drawing.RectangleF by = BoundRect;

                by.Offset(ShadowWeight, ShadowWeight);
                by.Height -= (2 * ShadowWeight - nHalf);
                by.Width -= (2 * ShadowWeight - nHalf);

                // Two two-point polygons act as thick line segments for the right and bottom
                // edges. The right segment runs past the bottom by weight minus half so that the
                // corner is covered.
                viewport.Draw((new Polygon3D[]
                    {
                        new Polygon3D(
                            lAng,
                            new global::System.Drawing.PointF(by.Right, by.Top),
                            new global::System.Drawing.PointF(by.Right, by.Bottom + (ShadowWeight>1 ? ShadowWeight-nHalf : 0))
                        ),
                        new Polygon3D(
                            lAng,
                            new global::System.Drawing.PointF(by.Right, by.Bottom),
                            new global::System.Drawing.PointF(by.Left, by.Bottom)
                        )
                    }
                    ));
            }
        }
    }

    /// <summary>
    /// Axis whose values are category indexes; each category owns one cell of the axis, centred on
    /// its value.
    /// </summary>
    internal sealed class CategoryAxis2 : Axis2
    {
        /// <summary>
        /// NaN means not yet computed. CellWidth fills it from worldScale on first read, and
        /// Prepare clears it.
        /// </summary>
        private float cellWidth = float.NaN;

        public CategoryAxis2(AxisBase2 tickFont, AxisDirection direct): base(tickFont, direct)
        {
        }

        /// <summary>
        /// An index beyond Max gives an empty label. Otherwise the provider's label for category
        /// (int)value is used, and when that is empty the label falls back to DEF_LABEL_FORMAT with
        /// a 1-based number (value 0 is formatted as 1), using invariant culture.
        /// </summary>
        protected override string FormatLabel(int index, double value)
        {
            string cat = string.Empty;
            if(index <= Max)
            {
                if (LabelProvider != null)
                    cat = LabelProvider.GetLabel((int)value, 0);
                if (cat.Length == 0)
                    cat = string.Format(global::System.Globalization.CultureInfo.InvariantCulture, DEF_LABEL_FORMAT, (int)value + 1);
            }
            return cat;
        }

        public override void Prepare(IRenderContext2 context)
        {
            base.Prepare(context);
            // Cleared after base.Prepare, so the next CellWidth read takes worldScale afresh.
            cellWidth = float.NaN;
        }
        /// <summary>
        /// Negative minimums clamp to 0, and count includes both ends. Example: Min −0.5 and Max
        /// 4.7 give min 0 and count (int)4.7 − 0 + 1 = 5.
        /// </summary>
        public override void GetPointsRange(out int min, out int count)
        {
            min = (int)global::System.Math.Max(Min, 0);
            count = (int)Max - min + 1;
        }
        public override float CellWidth
        {
            get
            {
                if (float.IsNaN(cellWidth))
                    cellWidth = (float)worldScale;
                return cellWidth;
            }
        }
        /// <summary>
        /// Example: range 0..4 with CellWidth 10 puts index 2 in [w−5, w+5], where w is
        /// ToWorldFromValue(2). Indexes outside the range give start = end = 0.
        /// </summary>
        public override void GetPointBounds(int index,out float start,out float end)
        {
            // indexed by category indexes
            int nCurMin;
            int nCurCount;
            GetPointsRange(out nCurMin, out nCurCount);

            if (nCurMin <= index && (index - nCurMin) < nCurCount)
            {
                start = ToWorldFromValue(index) - CellWidth / 2;
                end = start + CellWidth;
                return;
            }

            start = end = 0f;
        }
    }

    /// <summary>
    /// One plotted layer: an X and a Y axis, a depth Z, a renderer that draws it, and lazily built
    /// marker data and view collections.
    /// </summary>
    internal sealed class Series2 : RenderElement
    {
        private SeriesViewCollection seriesViews = null;
        private ChartArea2 plotArea = null;
        private Axis2 axisX;
        private Axis2 axisY;
        /// <summary>
        /// NaN marks the series for automatic placement by SeriesCollection3.AutoLayoutZ;
        /// ZOrderComparer orders series by this value.
        /// </summary>
        private float z = 0;
        private SeriesRenderer2 renderer = null;
        private bool visible = true;

        MarkerMatrix markerData = null;
        /// <summary>
        /// Recorded from the width and height arguments on each Draw that reaches the renderer.
        /// </summary>
        internal float drawWidth;
        internal float drawHeight;

        public Series2(Axis2 X, Axis2 Y, float Z)
        {
            axisX = X;
            axisY = Y;
            z = Z;
        }
        public ChartArea2 PlotArea
        {
            get
            {
                return plotArea;
            }
            set
            {
                plotArea = value;
            }
        }

        /// <summary>
        /// Built on first read. The MarkerMatrix constructor reads Renderer, so Renderer must
        /// already be set.
        /// </summary>
        public MarkerMatrix MarkerData
        {
            get
            {
                if (markerData == null)
                    markerData = new MarkerMatrix(this);
                return markerData;
            }
        }

        /// <summary>
        /// The setter calls AttachLayer on the new value, so it needs a non-null renderer.
        /// </summary>
        public SeriesRenderer2 Renderer
        {
            set
            {
                renderer = value;
                renderer.AttachLayer(this);
            }
            get
            {
                return renderer;
            }
        }
        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }
        public Axis2 AxisX
        {
            get { return axisX; }
        }
        public Axis2 AxisY
        {
            get { return axisY; }
        }
        public float Z
        {
            get { return z; }
            set { z = value; }
        }
        public SeriesViewCollection SeriesViews
        {
            get
            {
                if (seriesViews == null)
                    seriesViews = new SeriesViewCollection(this);
                return seriesViews;
            }
        }
        /// <summary>
        /// Discarding the matrix and reading MarkerData builds a new one sized to the current
        /// filtered views and point range. It is then prepared before the renderer prepares.
        /// </summary>
        public void Prepare(IRenderContext2 context)
        {
            markerData = null;
            MarkerData.Prepare(context);
            renderer.Prepare(context);
        }
        /// <summary>
        /// Does nothing for a hidden series or one without a renderer. Otherwise it sets the
        /// drawing plane, then draws inside a state scope that restores the viewport's state
        /// afterwards.
        /// </summary>
        public void Draw(Viewport3D viewport, float depth, float width, float height)
        {
            if(Renderer == null || !Visible)
                return;
            drawWidth = width;
            drawHeight = height;
            // The plane origin lies on Z at depth × height, and the plane is spanned by the two
            // axes' world vectors. Example: depth 0.5 and height 200 put the origin at z = 100.
            viewport.SetPlane(GrapeCity.ActiveReports.Chart.Internal.Vector3d.UnitZ * depth * height, AxisX.AxisWorldVector, AxisY.AxisWorldVector);

            using(new Viewport3D.StateScope(viewport))
            {
                // Set only inside the scope, so the setting ends when the scope is disposed. Any
                // exception from Renderer.Draw is caught here and does not leave Draw.
                viewport.PreserveColorOnTransform = true;
                try
                {
                    Renderer.Draw(viewport);
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// Returns the view's name for the point, or an empty string when the view has no point
        /// label provider.
        /// </summary>
        public string GetLabelText(SeriesView view, int pointIndex, string format)
        {
            string name = string.Empty;
            if (view.PointLabelProvider != null) 
                name = view.PointLabelProvider.GetPointName(pointIndex).ToString();
            return name;
        }

        /// <summary>
        /// IComparer for sorting series by Z, ascending or descending. A non-Series2 or null x
        /// sorts first, and a NaN difference counts as equal. Example: ascending, with Z 0.5
        /// against 0.25, gives +1.
        /// </summary>
        internal class ZOrderComparer : global::System.Collections.IComparer
        {
            private int sign = 1;

            public ZOrderComparer(bool ascending)
            {
                sign = ascending ? 1 : -1;
            }
            public int Compare(object x, object y)
            {
                var lft = x as Series2;
                var rgh = y as Series2;
                if(lft == null)
                    return -1;
                if(rgh == null)
                    return 1;
                var diff = lft.Z - rgh.Z;
                return float.IsNaN(diff) ? 0 : sign * global::System.Math.Sign(diff);
            }
        }
    }

    /// <summary>
    /// One marker slot. Position is supplied through PutPosition, while Text and BoundRect are the
    /// point's label and its measured size from Prepare.
    /// </summary>
    internal sealed class MarkerCell
    {
        public global::System.Drawing.PointF Position;
        public global::System.Drawing.SizeF BoundRect;
        public string Text;
    }

    /// <summary>
    /// Jagged table of marker cells, indexed first by the series view's place in the renderer's
    /// filtered list and then by the point offset from the range start.
    /// </summary>
    internal sealed class MarkerMatrix
    {
        private readonly Series2 series;

        private Series2 Series
        {
            get
            {
                return series;
            }
        }
        public MarkerMatrix(Series2 owner)
        {
            series = owner;
            // Allocation reads the renderer's filtered views, so the owner's Renderer must be set
            // before construction.
            Allocate();
        }
        /// <summary>
        /// min starts at 0 and limit becomes the largest point count among the filtered views; for
        /// example, views of 10 and 7 points give a limit of 10. On a ranged axis, ClipRange then
        /// narrows both ends against the X axis.
        /// </summary>
        private void GetRange(out int min, out int limit)
        {
            min = limit = 0;
            foreach(SeriesView lft in Series.Renderer.GetFilteredSeriesColl())
            {
                limit = global::System.Math.Max(limit, lft.Series.Count);
            }
            if(Series.Renderer.IsAxisRanged)
            {
                SeriesLayerBase.ClipRange(ref min, ref limit, Series.AxisX);
            }
        }
        /// <summary>
        /// The loop only counts the filtered views. Each row gets nLim slots, all null until the
        /// indexer creates them.
        /// </summary>
        private void Allocate()
        {
            int nLimSi = 0;
            foreach(object o in Series.Renderer.GetFilteredSeriesColl())
            {
                {
#pragma warning disable 219
                    SeriesView s = (SeriesView)o;
#pragma warning restore 219
                    ++nLimSi;
                }
            }
            int nMin;
            int nLim;
            GetRange(out nMin, out nLim);
            cells = new MarkerCell[nLimSi][];
            {
                for(int si = 0; si < nLimSi; ++si)
                    cells[si] = new MarkerCell[nLim];
            }
        }
        /// <summary>
        /// The indexer creates the cell if needed; a pointNo beyond the row length throws.
        /// </summary>
        public void PutPosition(int seriesNo, int pointNo, global::System.Drawing.PointF position)
        {
            this[seriesNo, pointNo].Position = position;
        }
        /// <summary>
        /// positions[i] goes to point i, counted from 0; an array longer than the row throws
        /// IndexOutOfRangeException.
        /// </summary>
        public void PutPosition(int seriesNo, global::System.Drawing.PointF[] positions)
        {
            {
                for(int i = 0; i < positions.Length; ++i)
                    this[seriesNo, i].Position = positions[i];
            }
        }
        /// <summary>
        /// Reads the array directly so that checking does not create a cell the way the indexer
        /// does.
        /// </summary>
        private bool IsEmpty(int seriesNo, int pointNo)
        {
            return cells[seriesNo][pointNo] == null;
        }
        private MarkerCell[][] cells;
        /// <summary>
        /// Reading a cell through this indexer creates it. After Prepare has touched every index
        /// below the limit, no cell in that range is empty.
        /// </summary>
        [global::System.Runtime.CompilerServices.IndexerName("Cell")]
        private MarkerCell this[int seriesNo, int pointNo]
        {
            get
            {
                if(cells[seriesNo][pointNo] == null)
                {
                    cells[seriesNo][pointNo] = new MarkerCell();
                }
                return cells[seriesNo][pointNo];
            }
        }

        /// <summary>
        /// Draws one view's markers from the positions stored for row seriesNo. It walks the view's
        /// point range, optionally keeps only the ends of each run, and sets clipping around the
        /// drawing.
        /// </summary>
        public void DrawMarkers(Viewport3D viewport, SeriesView view, int seriesNo, LabelOptions options)
        {
            // nMin offsets point lookups into the view, while pi stays relative to it, matching
            // the rows built in Prepare.
            int nMin = 0, nLim = view.Series.Count;
            if(options == null)
                options = new LabelOptions(series.AxisX.Line);

            if(Series.Renderer.IsAxisRanged)
            {
                SeriesLayerBase.ClipRange(ref nMin, ref nLim, Series.AxisX);
            }

            // When the renderer has a data-point-index series at a positive index, it maps
            // relative points to global indexes for the mouse scope.
            int nDataPointIndex = view.Owner.Renderer.SeriesIndex(SeriesIndexes.DataPointIndex);
            IChartValueSeries lPointIndexes = nDataPointIndex > 0 && view.SeriesSet.Count > nDataPointIndex ? view.SeriesSet[nDataPointIndex] : null;

            // Never reads past the row allocated for this series.
            nLim = global::System.Math.Min(cells[seriesNo].Length, nLim);
            // In range mode only the first and last marker of each unbroken run are drawn.
            // Example: if points 0–4 are all drawable, only 0 and 4 are drawn. A lone point, with
            // no drawable neighbour after it, is not drawn.
            var isRangeMode = view.Point.Default.ShowBeginEndMarkersOnly;
            bool isFirstItem = true;
            var oldClip = viewport.ClipRegion;
            var needClip = false;
            for(int pi = 0; pi < nLim; ++pi)
            {
                ChartMarker lMarker;
                MarkerCell rci;
                if(!GetMarkerInfo(pi, nMin, seriesNo, view, out lMarker, out rci))
                {
                    // A gap ends the current run, so the next drawable point starts a new one.
                    isFirstItem = true;
                    continue;
                }

                if (isRangeMode)
                {
                    ChartMarker nextPointMarker;
                    MarkerCell nextPointMarkerInfo;

                    if (isFirstItem)
                    {
                        if (pi >= (nLim - 1) || !GetMarkerInfo(pi + 1, nMin, seriesNo, view, out nextPointMarker, out nextPointMarkerInfo))
                            continue;
                    }
                    else if (pi < (nLim - 1) && GetMarkerInfo(pi + 1, nMin, seriesNo, view, out nextPointMarker, out nextPointMarkerInfo))
                    {
                        continue;
                    }
                }

                isFirstItem = false;

                // Asks the backdrop to refit itself when this marker draws.
                if (lMarker.Backdrop != null)
                    lMarker.Backdrop.IsFitRequested = true;

                if(rci.Text.Length >= 0 && lMarker.Label != null)
                {
                    // The label's output area is the plot's world extent. The label is rotated
                    // when the plot area swaps its axes, and it is bounded by the size measured in
                    // Prepare.
                    lMarker.Label.OutputAreaBounds = new global::System.Drawing.RectangleF(0, 0, Series.AxisX.WorldWidth, Series.AxisY.WorldWidth);
                    lMarker.Label.IsRotated = Series.PlotArea.SwappedAxes;

                    lMarker.Label.Font.ExternalBounds = rci.BoundRect;
                }

                int nGlobalPointIndex = nMin + pi;
                if(lPointIndexes != null)
                {
                    nGlobalPointIndex = (int)lPointIndexes[nGlobalPointIndex];
                }

                // Clipping is switched on once, at the first marker actually drawn, and restored
                // after the loop. If nothing is drawn, the clip region is left untouched.
                if (!needClip)
                {
                    viewport.ClipRegion = Series.PlotArea.BoundRectWithOffset;
                    needClip = true;
                }

                using (new ControlMouseScope(view, viewport, nGlobalPointIndex))
                    lMarker.Draw(viewport, rci.Position, rci.Text, options);
            }

            if(needClip)
            {
                viewport.ClipRegion = oldClip;
            }
        }

        /// <summary>
        /// Uses the point's own marker, or the view's marker otherwise. Returns false when there is
        /// no marker, the cell was never created, or the position is still PointF.Empty; a marker
        /// placed exactly at (0,0) is therefore treated as not placed.
        /// </summary>
        public bool GetMarkerInfo(int pointNo, int min, int seriesNo, SeriesView view, out ChartMarker marker, out MarkerCell cell)
        {
            marker = view.Point[min + pointNo].Marker;
            if(marker == null)
                marker = view.Marker;
            if(null == marker || IsEmpty(seriesNo, pointNo))
            {
                cell = null;
                return false;
            }
            cell = this[seriesNo, pointNo];
            if (cell.Position == global::System.Drawing.PointF.Empty)
                return false;
            return true;
        }
        /// <summary>
        /// Series numbers follow the filtered order, the same order Allocate and Prepare use for
        /// rows. One LabelOptions built from the X axis line is shared by all views.
        /// </summary>
        public void DrawMarkers(Viewport3D viewport)
        {
            int nSi = 0;
            var lc = Series.Renderer.GetFilteredSeriesColl();
            LabelOptions lAng = new LabelOptions(series.AxisX.Line);
            foreach(SeriesView lft in lc)
            {
                DrawMarkers(viewport, lft, nSi++, lAng);
            }
        }

        /// <summary>
        /// Fills the text and measured label size for every view and point in range. The point name
        /// comes from the view's provider, using the mapped global index. A size is measured only
        /// when a marker with a label and a non-empty name exists; every other case gets
        /// SizeF.Empty.
        /// </summary>
        public void Prepare(IRenderContext2 context)
        {
            int nMin, nLim;
            GetRange(out nMin, out nLim);
            int nLimSi = 0;
            foreach(SeriesView lft in Series.Renderer.GetFilteredSeriesColl())
            {
                int nDataPointIndex = lft.Owner.Renderer.SeriesIndex(SeriesIndexes.DataPointIndex);
                IChartValueSeries lPointIndexes = nDataPointIndex > 0 && lft.SeriesSet.Count > nDataPointIndex ? lft.SeriesSet[nDataPointIndex] : null;
                for(int pi = 0; pi < nLim; ++pi)
                {
                    ChartMarker lMarker = lft.Point[nMin + pi].Marker;
                    if(lMarker == null)
                        lMarker = lft.Marker;
                    MarkerCell rci = this[nLimSi, pi];
                    var name = string.Empty;
                    if (lft.PointLabelProvider != null)
                    {
                        int nGlobalPointIndex = nMin + pi;
                        if (lPointIndexes != null)
                        {
                            nGlobalPointIndex = (int)lPointIndexes[nGlobalPointIndex];
                        }
                        name = lft.PointLabelProvider.GetPointName(nGlobalPointIndex).ToString();
                    }
                    rci.Text = name;
                    if (lMarker == null || lMarker.Label == null || name.Length == 0)
                    {
                        rci.BoundRect = global::System.Drawing.SizeF.Empty;
                    }
                    else
                    {
                        TextLabelShape lCIRITextInfo = new TextLabelShape(lMarker.Label.Font,System.Drawing.PointF.Empty, name);
                        // Sets the font's bounds to the plot's world extent before measuring, so
                        // the size reflects that area.
                        lMarker.Label.Font.ExternalBounds = new global::System.Drawing.SizeF(Series.AxisX.WorldWidth, Series.AxisY.WorldWidth);
                        rci.BoundRect = context.MeasureText(lCIRITextInfo).Bounds.Size;
                    }

                }
                ++nLimSi;
            }
        }
    }

    /// <summary>
    /// Typed list of Series2 that belong to one chart area.
    /// </summary>
    internal class SeriesCollection3 : global::System.Collections.CollectionBase
    {
        private ChartArea2 owner;
        public SeriesCollection3(ChartArea2 area)
        {
            owner = area;
        }
        public int Add(Series2 series)
        {
            return List.Add(series);
        }
        public void Remove(Series2 series)
        {
            List.Remove(series);
        }
        public Series2 Item(int index)
        {
            return(Series2)List[index];
        }
        public int IndexOf(Series2 series)
        {
            return List.IndexOf(series);
        }
        /// <summary>
        /// Every inserted series gets this collection's owner as its PlotArea. Remove leaves
        /// PlotArea unchanged.
        /// </summary>
        protected override void OnInsertComplete(int index, object value)
        {
            Series2 lst = value as Series2;
            if(lst != null)
                lst.PlotArea = owner;
        }

        /// <summary>
        /// Spreads series whose Z is NaN evenly over (0,1] in collection order, and leaves explicit
        /// values alone. Example: three unset series get 1/3, 2/3 and 1.
        /// </summary>
        public void AutoLayoutZ()
        {
            var lgs = new global::System.Collections.ArrayList();
            foreach(Series2 lst in this)
            {
                if(float.IsNaN(lst.Z)) 
                    lgs.Add(lst); 
            }

            if(lgs.Count == 0)
                return;

            float fStep = 1.0f / lgs.Count;

            {
                for(int i = 0; i < lgs.Count; ++i)
                    ((Series2)lgs[i]).Z = fStep * (1+i);
            }
        }
    }

    /// <summary>
    /// Empty common base of the chart element types.
    /// </summary>
    internal abstract class ChartElementBase
    {
    }
    /// <summary>
    /// Adds an anti-aliasing mode to an element; nothing here reads it.
    /// </summary>
    internal abstract class RenderElement : ChartElementBase
    {
        protected GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode antiAliasMode;
        public GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode AAMode 
        {
            get
            {
                return antiAliasMode;
            }
            set
            {
                antiAliasMode = value;
            }
        }
    }

    /// <summary>
    /// Adds an optional mouse handler to an element.
    /// </summary>
    internal abstract class InteractiveElement2 : RenderElement
    {
        private IMouseHandler2 mouseHandler;
        public IMouseHandler2 ControlMouseHandler
        {
            get
            {
                return mouseHandler;
            }
            set
            {
                mouseHandler = value;
            }
        }
    }

    /// <summary>
    /// Element placed by layout. Prepare measures, SetBoundRect assigns the area, and Draw paints
    /// into BoundRect.
    /// </summary>
    internal abstract class LayoutElement : InteractiveElement2
    {
        public bool Visible = true;

        private global::System.Drawing.RectangleF boundRect = new global::System.Drawing.RectangleF(0, 0, 0, 0);

        public abstract void Prepare(IRenderContext2 context);
        public abstract void Draw(Viewport3D viewport, IChartMeasureContext measureContext);

        /// <summary>
        /// Virtual so that subclasses can adjust the rectangle before storing it or react after, as
        /// BackdropElement and ChartElement do.
        /// </summary>
        public virtual void SetBoundRect(IRenderContext2 context, global::System.Drawing.RectangleF rect)
        {
            boundRect = rect;
        }
        public global::System.Drawing.RectangleF BoundRect
        {
            get
            {
                return boundRect;
            }
        }
    }

    /// <summary>
    /// Axis base that starts with a new default TextFont.
    /// </summary>
    internal abstract class AxisBase2 : LayoutElement
    {
        private TextFont font = null;
        protected AxisBase2()
        {
            Font = new TextFont();
        }
        public TextFont Font
        {
            get
            {
                return font;
            }
            set
            {
                font = value;
            }
        }
    }

    /// <summary>
    /// Typed list of AxisBase2; unlike the sibling lists, it offers an indexer instead of an Item
    /// method.
    /// </summary>
    internal sealed class AxisBaseCollection : global::System.Collections.CollectionBase
    {
        public int Add(AxisBase2 axis)
        {
            return List.Add(axis);
        }

        public void Remove(AxisBase2 axis)
        {
            List.Remove(axis);
        }

        public AxisBase2 this[int index]
        {
            get
            {
                return (AxisBase2)List[index];
            }
        }

        public int IndexOf(AxisBase2 axis)
        {
            return List.IndexOf(axis);
        }

    }

    /// <summary>
    /// Root element that wraps the chart model and the service provider given to rendering.
    /// </summary>
    internal sealed class ChartElement : LayoutElement2
    {
        private readonly global::GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.IChart chart;
        private readonly global::System.IServiceProvider services;

        public ChartElement(global::GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.IChart lChart, global::System.IServiceProvider aServices)
        {
            // Both arguments are required, and a null one fails immediately with
            // ArgumentNullException.
            if (lChart == null)
                throw new System.ArgumentNullException("chart");

            if (aServices == null)
                throw new System.ArgumentNullException("services");

            chart = lChart;
            services = aServices;
        }

        internal global::GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.IChart Chart
        {
            get
            {
                return chart;
            }
        }

        public global::System.IServiceProvider ServiceProvider
        {
            get
            {
                return services;
            }
        }
      
        public override void SetBoundRect(IRenderContext2 context, System.Drawing.RectangleF rect)
        {
            // Leaves a 3.2% margin on each side. Example: 500×300 at the origin becomes 468×280.8
            // at (16, 9.6).
            var lRc = System.Drawing.RectangleF.Inflate(rect, -rect.Width * 0.032f, -rect.Height * 0.032f);
            base.SetBoundRect(context, lRc);
        }

        public GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ChartType Type { get { return chart.Type; } }
    }
    
    /// <summary>
    /// Bundle of visual settings for a data point. Clone is shallow, so the pen, backdrop, border
    /// and marker objects are shared with the copy.
    /// </summary>
    internal class DataPointStyle : global::System.ICloneable
    {
        private string text = string.Empty;
        private GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers style;
        private Pen2 line;
        private BackdropElement backdrop;
        private ShadowBorder border;
        private ChartMarker marker;

        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }
        public GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers Style
        {
            get
            {
                return style;
            }
            set
            {
                style = value;
            }
        }
        public Pen2 Line
        {
            get
            {
                return line;
            }
            set
            {
                line = value;
            }
        }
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
        public ChartMarker Marker
        {
            get
            {
                return marker;
            }
            set
            {
                marker = value;
            }
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    /// <summary>
    /// Typed list of DataPointStyle values.
    /// </summary>
    internal class DataPointStyleCollection : global::System.Collections.CollectionBase
    {
        public int Add(DataPointStyle style)
        {
            return List.Add(style);
        }

        public void Remove(DataPointStyle style)
        {
            List.Remove(style);
        }

        public DataPointStyle Item(int index)
        {
            return (DataPointStyle)List[index];
        }

        public int IndexOf(DataPointStyle style)
        {
            return List.IndexOf(style);
        }
    }

    /// <summary>
    /// Names every point with the same placeholder text, whatever the index.
    /// </summary>
    internal class EmptyPointLabelProvider : IChartPointNamer
    {
        public object GetPointName(int idx)
        {
            return "<empty>";
        }
    }

    /// <summary>
    /// Per-point or default override of a marker and series style. It also carries the
    /// begin/end-only marker flag, which IsBlank ignores.
    /// </summary>
    internal class SeriesStyleOverride
    {
        private ChartMarker marker = null;
        private SeriesStyle2 seriesStyle = null;
        private bool showBeginEndMarkersOnly = false;

        public SeriesStyleOverride() { }

        public SeriesStyleOverride(SeriesStyle2 style, ChartMarker chartMarker): this()
        {
            seriesStyle = style;
            marker = chartMarker;
        }

        public ChartMarker Marker
        {
            get
            {
                return marker;
            }
            set
            {
                marker = value;
            }
        }
        public SeriesStyle2 SeriesStyle
        {
            get
            {
                return seriesStyle;
            }
            set
            {
                seriesStyle = value;
            }
        }

        public bool IsBlank
        {
            get
            {
                return marker == null && seriesStyle == null;
            }
        }

        public bool ShowBeginEndMarkersOnly
        {
            get
            {
                return showBeginEndMarkersOnly;
            }
            set
            {
                showBeginEndMarkersOnly = value;
            }
        }
    }

    /// <summary>
    /// Resolves a point's style: the per-point override from the provider if it sets anything,
    /// otherwise the default.
    /// </summary>
    internal class SeriesStyleSet
    {
        private SeriesStyleOverride defaultStyle = null;
        private IChartPointStyleProvider perPointStyles = null;

        public SeriesStyleSet()
        {
            Default = null;
        }

        public SeriesStyleOverride Default
        {
            get { return defaultStyle; }
            // Null is replaced by an empty override, so Default and the DefaultMarker and
            // DefaultSeriesStyle accessors never meet a null.
            set { defaultStyle = (value == null) ? new SeriesStyleOverride():value; }
        }
        public ChartMarker DefaultMarker
        {
            get { return defaultStyle.Marker; }
            set { defaultStyle.Marker = value; }
        }
        public SeriesStyle2 DefaultSeriesStyle
        {
            get { return defaultStyle.SeriesStyle; }
            set { defaultStyle.SeriesStyle = value; }
        }

        /// <summary>
        /// Falls back to Default when there is no provider, the provider returns null, or the
        /// override is blank.
        /// </summary>
        public SeriesStyleOverride this[int i]
        {
            get
            {
                SeriesStyleOverride lCcs0 = GetOverride(i);

                if (lCcs0 != null)
                {
                    if (!lCcs0.IsBlank)
                        return lCcs0;
                }

                return Default;
            }
        }

        /// <summary>
        /// Counts only a series style; an override that sets just a marker returns false.
        /// </summary>
        public bool IsStyleSpecified(int pointIndex)
        {
            SeriesStyleOverride sc = GetOverride(pointIndex);
            return sc != null && sc.SeriesStyle != null;
        }

        public IChartPointStyleProvider PerPointStyleOverrides
        {
            set
            {
                perPointStyles = value;
            }
            get
            {
                return perPointStyles;
            }
        }

        public bool HasPerPointStyles
        {
            get
            {
                return null != perPointStyles;
            }
        }
        
        /// <summary>
        /// Null when no per-point provider is set.
        /// </summary>
        private SeriesStyleOverride GetOverride(int pointIndex)
        {
            if (null != perPointStyles)
                return perPointStyles.GetPointStyle(pointIndex);
            return null;
        }
    }

    internal sealed class DefaultSeriesStyleSet : SeriesStyleSet
    {
        public DefaultSeriesStyleSet() { }
    }

    /// <summary>
    /// A value paired with a flag that tells whether it was derived.
    /// </summary>
    internal struct DerivedValue
    {
        public bool IsDerived;
        public double Value;

        public DerivedValue(bool isDerived, double value)
        {
            IsDerived = isDerived;
            Value = value;
        }
    }
}
