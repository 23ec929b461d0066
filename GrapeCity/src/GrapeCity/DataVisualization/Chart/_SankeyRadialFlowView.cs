/*
 * Builds and draws one flow of a radial Sankey chart as a closed band between a source node and a
 * target node. A layouter supplies the start and end polar coordinates and the band's angular
 * width. _layout fills these in, or the properties compute them on first read, and they are cached
 * in private fields. Drawing, the layout-shape bounds and the adorner locations all offset the
 * start and end angles by half the curve width on each side and convert those polar values to
 * points through the plot's coordinate system. BuildFlowPath then joins those points with two arcs
 * and two cubic curves.
 */
using System.Collections.Generic;

using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
    public class _SankeyRadialFlowView : _SankeyFlowView, ISankeyRadialFlowView {
        public _SankeyRadialFlowView(ISankeyRadialPlotView plotView, ISankeyFlowDataModel data, ISankeyRadialNodeView source, ISankeyRadialNodeView target, IPointStyleBuilder pointStyleBuilder) : base(plotView, data, pointStyleBuilder) {
            this._source = source;
            this._target = target;
            // The layouter gets the same source and target nodes that are stored here, so cached
            // coordinates always come from these two nodes.
            this.layouter = new _SankeyRadialFlowViewLayouter(source, target);
        }

        /// <summary>
        /// Returns four points: start edge at its lower then upper angle, then end edge at its
        /// lower then upper angle. For example, a start radian of 1.0 with a curve width of 0.2
        /// gives angles 0.9 and 1.1.
        /// </summary>
        protected override List<IPoint> _createAdornerLocations() {
            IPolarCoordinateValue startLocation1 = new _PolarCoordinateValue (this._start._radius, this._start._radian - this._curveWidthInRadian / 2);
            IPolarCoordinateValue startLocation2 = new _PolarCoordinateValue(this._start._radius, this._start._radian + this._curveWidthInRadian / 2);
            IPolarCoordinateValue endLocation1 = new _PolarCoordinateValue (this.EndCoordinate._radius, this.EndCoordinate._radian - this._curveWidthInRadian / 2);
            IPolarCoordinateValue endLocation2 = new _PolarCoordinateValue (this.EndCoordinate._radius, this.EndCoordinate._radian + this._curveWidthInRadian / 2);

            var plotView = this._sankeyPlotView();
            var coordSystem = plotView._sankeyCoordinateSystemView();
            var p1 = coordSystem._toPoint(startLocation1); 
            var p2 = coordSystem._toPoint(startLocation2); 
            var p3 = coordSystem._toPoint(endLocation1); 
            var p4 = coordSystem._toPoint(endLocation2); 

            var list = new List<IPoint>();
            list.push(p1);
            list.push(p2);
            list.push(p3);
            list.push(p4);
            return list;
        }

        public override void _layout(IRender render, IRectangle rectangle, IRenderContext context) {
            // These calls overwrite whatever the lazy properties cached earlier, so each layout
            // pass picks up current node positions; _afterShapeChanged runs last so it sees the
            // new values.
            this.startCoordinateValue = this.layouter._getStartCoordinateValue(this);
            this.endCoordinateValue = this.layouter._getEndCoordinateValue(this);
            this.curveWidthInRadian = this.layouter._getCurveWidthInRadian(this);
            this._afterShapeChanged();
        }

        protected override void _drawView(IRender render, IRenderContext context) {
            // Drawing is skipped until the coordinate system has a center and both nodes have a
            // location, because the polar-to-point conversion and the layouter depend on them.
            if (this._sankeyPlotView()._sankeyCoordinateSystemView()._getCenter() == null) {
                return; 
            }

            if (this._source._getLocation() == null) {
                return; 
            } 
            
            if (this._target._getLocation() == null) {
                return; 
            } 

            // Each beginTransform is paired with the restoreTransform below, so the style applied
            // here does not leak into later drawing.
            render.beginTransform();
            var style = this._calculateStyle(context);
            _StyleUtility._applyStyle(render, style);

            var plotView = this._sankeyPlotView();
            var startLocation1 = new _PolarCoordinateValue (this._start._radius, this._start._radian - this._curveWidthInRadian / 2);
            var startLocation2 = new _PolarCoordinateValue(this._start._radius, this._start._radian + this._curveWidthInRadian / 2);
            var endLocation1 = new _PolarCoordinateValue (this.EndCoordinate._radius, this.EndCoordinate._radian - this._curveWidthInRadian / 2);
            var endLocation2 = new _PolarCoordinateValue (this.EndCoordinate._radius, this.EndCoordinate._radian + this._curveWidthInRadian / 2);

            // The built path is kept in _flowPath; _getLayoutShape builds its own copy and does
            // not touch this field.
            this._flowPath = this.BuildFlowPath(plotView, startLocation1, startLocation2, endLocation1, endLocation2);
            var isReverseFlow = this.IsReverseFlow(startLocation1, startLocation2, endLocation1, endLocation2);

            // When the flow starts and ends at the same corners, the band overlaps itself, and
            // even-odd fill is chosen instead of nonzero.
            render.drawPath(this._flowPath, isReverseFlow ? PathFillType.Evenodd : PathFillType.Nonzero, LineCap.Butt, LineJoin.Miter, null, null);

            render.restoreTransform();
        }
        #region private methods
        /// <summary>
        /// Returns the result of clone() with its radius reduced by fraction b. For example, radius
        /// 100 and b 0.25 give 75, and b of 1 gives radius 0.
        /// </summary>
        private IPolarCoordinateValue ShrinkRadius(IPolarCoordinateValue a, double b) {
            var clone = a.clone(); 
            clone._radius = clone._radius - clone._radius * b; 
            return clone; 
        } 
        
        /// <summary>
        /// Wraps the angle into [0, 2π) by recursion, then folds values above π to 2π minus the
        /// angle, giving the shorter angular distance in [0, π]. For example, 5π/3 gives π/3, and
        /// −π/2 becomes 3π/2 and then π/2.
        /// </summary>
        private double NormalizeAngle(double a) {
            if (a >= _Utility._PI2) {
                return this.NormalizeAngle(a - _Utility._PI2); 
            } 
            
            if (a < 0) { 
                return this.NormalizeAngle(a + _Utility._PI2); 
            }

            if (a > Math.PI) {
                return _Utility._PI2 - a; 
            } 

            return a; 
        }

        /// <summary>
        /// True only when a matches c and b matches d under equalsWith.
        /// </summary>
        private bool IsReverseFlow(IPolarCoordinateValue a, IPolarCoordinateValue b, IPolarCoordinateValue c, IPolarCoordinateValue d) {
            if (!a.equalsWith(c)) {
                return false; 
            } 
            
            if (!b.equalsWith(d)) {
                return false; 
            } 
            
            return true; 
        }
        #endregion private methods

        #region properties
        public ISankeyRadialNodeView _source { 
            get {
                return this.source; 
            }
            private set {
                this.source = value; 
            }
        } 

        public ISankeyRadialNodeView _target { 
            get {
                return this.target; 
            }
            private set {
                this.target = value; 
            }
        } 

        public IPolarCoordinateValue _start {
            get {
                // Null means not yet computed; if the layouter itself returns null, it is asked
                // again on every read.
                if (this.startCoordinateValue == null) {
                    this.startCoordinateValue = this.layouter._getStartCoordinateValue(this);
                } 
                
                return this.startCoordinateValue;
            }
        } 

        public IPolarCoordinateValue EndCoordinate {
            get {
                if (this.endCoordinateValue == null) {
                    this.endCoordinateValue = this.layouter._getEndCoordinateValue(this);
                } 
                
                return this.endCoordinateValue; 
            }
        } 

        public double _curveWidthInRadian {
            get {
                // A nullable double is used so that a width of 0 can be cached and told apart from
                // "not computed".
                if (this.curveWidthInRadian == null) {
                    this.curveWidthInRadian = this.layouter._getCurveWidthInRadian(this);
                } 
                
                return this.curveWidthInRadian.Value; 
            }
        } 
        #endregion properties

        #region methods
        public ISankeyRadialPlotView _sankeyPlotView() {
            return this._ownerView as ISankeyRadialPlotView;
        } 

        /// <summary>
        /// Uses the same geometry as _drawView, but returns the bounding rectangle of the path as
        /// an unrotated shape centered on the path bounds.
        /// </summary>
        public _RectangleShape _getLayoutShape() {
            var plotView = this._sankeyPlotView();
            IPolarCoordinateValue startLocation1 = new _PolarCoordinateValue (this._start._radius, this._start._radian - this._curveWidthInRadian / 2);
            IPolarCoordinateValue startLocation2 = new _PolarCoordinateValue(this._start._radius, this._start._radian + this._curveWidthInRadian / 2);
            IPolarCoordinateValue endLocation1 = new _PolarCoordinateValue (this.EndCoordinate._radius, this.EndCoordinate._radian - this._curveWidthInRadian / 2);
            IPolarCoordinateValue endLocation2 = new _PolarCoordinateValue (this.EndCoordinate._radius, this.EndCoordinate._radian + this._curveWidthInRadian / 2);

            var path = this.BuildFlowPath(plotView, startLocation1, startLocation2, endLocation1, endLocation2);
            var rect = _PathBoundRectangleBuilder._defaultPathBoundRectangleBuilder._buildPathBoundRectangle(path);
            return new _RectangleShape(rect.center.x, rect.center.y, rect.width, rect.height, 0); 
        }

        public override ISankeyPlotView _getSankeyPlotView() {
            return this._sankeyPlotView(); 
        }

        public override ISankeyNodeView _getSourceNodeView() {
            return this._source; 
        }

        public override ISankeyNodeView _getTargetNodeView() {
            return this._target; 
        }

        public override int _getIndex() {
            // The index is this view's position in the plot's flow view list.
            return this._sankeyPlotView()._flowViews.indexOf(this); 
        }

        public override IShape _shape() {
            return null;
        }

        public override IQueryInterface queryInterface(string name) {
            // This view answers to its own interface name and passes every other name to the base
            // class.
            if (name == "ISankeyRadialFlowView") {
                return this; 
            } 
            
            return base.queryInterface(name); 
        }

        private IPath BuildFlowPath(ISankeyRadialPlotView plotView, IPolarCoordinateValue start1, IPolarCoordinateValue start2, IPolarCoordinateValue end1, IPolarCoordinateValue end2) {
            // The plot's sweep option is in degrees and is converted to radians, so it can be
            // compared with the angular spans below.
            double sweep = _Util.degree2Rad (plotView._sankeyPlotDefinition()._plotOption.config.sweep); 
            var coordSystem = plotView._sankeyCoordinateSystemView();
            var p1 = coordSystem._toPoint(start1);
            var p2 = coordSystem._toPoint(start2);
            var p3 = coordSystem._toPoint(end1);
            var p4 = coordSystem._toPoint(end2);
            // l1 is the absolute angular gap between end1 and start2, and l2 is the gap between
            // end2 and start1; these are the two long sides of the band.
            var l1 = end1._radian >= start2._radian ? end1._radian - start2._radian : start2._radian - end1._radian; 
            var l2 = end2._radian >= start1._radian ? end2._radian - start1._radian : start1._radian - end2._radian; 
            // Each gap is normalized to [0, π] and divided by the sweep to give the fraction by
            // which control points are pulled toward the center. For example, a sweep of 2π with
            // start2 at 0.5 and end1 at 2.5 gives l1 = 2.0 and r1 ≈ 0.318, so a radius of 100
            // becomes ≈ 68.2. A zero sweep gives 0, which avoids the division and leaves the
            // control points on their radii.
            var r1 = sweep == 0 ? 0 : this.NormalizeAngle (l1) / sweep; 
            var r2 = sweep == 0 ? 0 : this.NormalizeAngle (l2) / sweep; 
            // The ratios are cross-paired: start2 and end1 share r1, and start1 and end2 share r2.
            // Both control points of each side curve therefore shrink by that side's own span.
            var anotherStart1 = this.ShrinkRadius(start1, r2);
            var anotherStart2 = this.ShrinkRadius(start2, r1);
            var anotherEnd1 = this.ShrinkRadius(end1, r1);
            var anotherEnd2 = this.ShrinkRadius(end2, r2);
            var anotherP1 = coordSystem._toPoint(anotherStart1);
            var anotherP2 = coordSystem._toPoint(anotherStart2);
            var anotherP3 = coordSystem._toPoint(anotherEnd1);
            var anotherP4 = coordSystem._toPoint(anotherEnd2);
            var commandStampAlgorithm = _PathCommandBuilder._defaultPathCommandBuilder;
            var commandList = new List<IPathCommand>();
            // The outline moves to p1, arcs along the start radius to p2, curves through anotherP2
            // and anotherP3 to p3, arcs along the end radius to p4, curves back through anotherP4
            // and anotherP1 to p1, and then closes.
            commandList.push(commandStampAlgorithm._buildMoveToPathCommand(p1.x, p1.y, false, 0, 0));
            commandList.push(commandStampAlgorithm._buildSvgArcToPathCommand(start1._radius, start2._radius, 0, 0, 1, p2.x, p2.y, false, 0, 0));
            commandList.push(commandStampAlgorithm._buildCurveToPathCommand(anotherP2.x, anotherP2.y, anotherP3.x, anotherP3.y, p3.x, p3.y, false, 0, 0));
            commandList.push(commandStampAlgorithm._buildSvgArcToPathCommand(end1._radius, end2._radius, 0, 0, 1, p4.x, p4.y, false, 0, 0));
            commandList.push(commandStampAlgorithm._buildCurveToPathCommand(anotherP4.x, anotherP4.y, anotherP1.x, anotherP1.y, p1.x, p1.y, false, 0, 0));
            commandList.push(commandStampAlgorithm._buildClosePathCommand());
            return _PathBuilder._defaultPathBuilder._buildPath(commandList);
        }

        #endregion methods

        #region private fields
        private IPolarCoordinateValue startCoordinateValue;

        private IPolarCoordinateValue endCoordinateValue;

        /// <summary>
        /// Starts as null so _curveWidthInRadian knows to ask the layouter on first read.
        /// </summary>
        private double? curveWidthInRadian = null;

        /// <summary>
        /// Set once in the constructor; every cached coordinate and width comes from this object.
        /// </summary>
        private readonly ISankeyRadialFlowViewLayouter layouter; 

        #endregion private fields
        #region private fields
        /// <summary>
        /// Backing fields for _source and _target, which can only be set from within this class.
        /// </summary>
        private ISankeyRadialNodeView source; 
        
        private ISankeyRadialNodeView target; 
        #endregion private fields
    } 
}
