/*
 * Models one node of a radial Sankey plot as an annular segment on the plot's circular coordinate
 * system. A node is described by three values: an angular location for its centre, an angular
 * width, and a radial thickness measured inward from the coordinate system's outer radius. Each of
 * the three setters stores its value and then calls _afterShapeChanged. Drawing, the hit shape,
 * hit testing, layout bounds and adorner points are all derived from these values plus the centre
 * and radius read from the owner plot's coordinate system view. The node's weight is the sum of
 * its incoming and outgoing flow weights, and its tooltip comes from either a configured template
 * or a generated one that lists every flow.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;



namespace GrapeCity.DataVisualization.Chart {
    public class _SankeyRadialNodeView : _SankeyNodeView, ISankeyRadialNodeView {
        /// <summary>
        /// Starts with empty flow lists and zero thickness, with no location. _getLayoutShape,
        /// _shape, _inDonut and _createAdornerLocations read the location's radian without a check,
        /// so _setLocation must run before any of them is called.
        /// </summary>
        public _SankeyRadialNodeView(ISankeyRadialPlotView ownerView,
            GrapeCity.DataVisualization.Options.DataValueType value, ISankeyNodeStyleBuilder nodeStyleBuilder = null): base(ownerView, value, nodeStyleBuilder) {
            _incomes = new List<ISankeyRadialFlowView>();
            _outcomes = new List<ISankeyRadialFlowView>();
            _heightInRadius = 0.0;
        }

        protected override void _drawView(IRender render, IRenderContext context) {
            var nodeView = _sankeyPlotView()._sankeyCoordinateSystemView();
            var center = nodeView._getCenter();

            // Until a location is set, or while the coordinate system has no centre, nothing is
            // drawn.
            if (null == _locationInRadian || null == center)
                return;

            var outerRadius = nodeView._getRadius();
            var innerRadius = outerRadius - _heightInRadius;
            // The start angle is half the width before the adjusted centre angle, which centres
            // the segment on the location. For example, a location of 1.0 rad and a width of 0.4
            // give a start of 0.8 and a sweep of 0.4.
            var startRadian = nodeView._adjustPolarCoordinateRadian(_locationInRadian)._radian - _widthInRadian / 2;
            var sweepRadian = _widthInRadian;

            render.beginTransform();
            var style = _calculateStyle(_nodeStyleBuilder, this, context);
            _StyleUtility._applyStyle(render, style);

            // Corner rounding comes from the plot config's node option and stays null when that
            // option is absent.
            GrapeCity.DataVisualization.Options.ISankeyNodeOption sankeyNodeOption = this._sankeyPlotView()._sankeyPlotDefinition()._getSankeyPlotConfigOption().node;
            GrapeCity.DataVisualization.Options.IBorderRadiusOption borderRadiusOption = null;
            if (sankeyNodeOption != null)
            {
                borderRadiusOption = sankeyNodeOption.borderRadius;
            }

            var segmentPath = _PathUtility._buildDonutSegmentWithBorderRadius(
             center.x,
             center.y,
                outerRadius,
                innerRadius,
                startRadian,
                sweepRadian,
                borderRadiusOption);
            // When the rounded-path builder returns null, the code falls back to a plain donut
            // segment with the same geometry.
            if (segmentPath != null)
            {
                // draw path.
                render.drawPath(segmentPath, GrapeCity.DataVisualization.Options.PathFillType.Nonzero, GrapeCity.DataVisualization.Options.LineCap.Butt, GrapeCity.DataVisualization.Options.LineJoin.Miter, null, null);
            }
            else
            {
                render.drawDonut(center.x, center.y, outerRadius, innerRadius, startRadian, sweepRadian,null,null);
            }

            render.restoreTransform();
        }

        public List<ISankeyRadialFlowView> _incomes {
            get;
            private set;
        }

        public List<ISankeyRadialFlowView> _outcomes {
            get;
            private set;
        }

        public IPolarCoordinateValue _getLocation() {
            return _locationInRadian;
        }

        public void _setLocation(IPolarCoordinateValue value) {
            _locationInRadian = value;
            this._afterShapeChanged();
        }

        public double _getWidthInRadian() {
            return _widthInRadian;
        }

        public void _setWidthInRadian(double value) {
            _widthInRadian = value;
            this._afterShapeChanged();
        }

        public double _getHeightInRadius() {
            return _heightInRadius;
        }

        public void _setHeightInRadius(double value) {
            _heightInRadius = value;
            this._afterShapeChanged();
        }

        public ISankeyRadialPlotView _sankeyPlotView() {
            return _ownerView as ISankeyRadialPlotView;
        }

        /// <summary>
        /// Builds an axis-aligned box from the segment's four corners only (outer and inner radius
        /// at each edge angle), not from points along the arcs. Unlike _drawView, it uses the
        /// location radian without _adjustPolarCoordinateRadian.
        /// </summary>
        public _RectangleShape _getLayoutShape() {
            var nodeView = _sankeyPlotView()._sankeyCoordinateSystemView();

            var radius = nodeView._getRadius();

            var a1Radian = _locationInRadian._radian - _widthInRadian / 2;
            var a1 = new _PolarCoordinateValue(radius, a1Radian);

            var a2Radian = _locationInRadian._radian + _widthInRadian / 2;
            var a2 = new _PolarCoordinateValue(radius, a2Radian);

            var a3Radian = _locationInRadian._radian - _widthInRadian / 2;
            var a3 = new _PolarCoordinateValue(radius - _heightInRadius, a3Radian);

            var a4Radian = _locationInRadian._radian + _widthInRadian / 2;
            var a4 = new _PolarCoordinateValue(radius - _heightInRadius, a4Radian);

            var points = new List<IPoint>();
            points.push(nodeView._toPoint(a1));
            points.push(nodeView._toPoint(a2));
            points.push(nodeView._toPoint(a3));
            points.push(nodeView._toPoint(a4));

            double? minX = null;
            double? maxX = null;
            double? minY = null;
            double? maxY = null;

            // Lifted comparisons against a null bound are false, so the HasValue checks are what
            // let the first point set every bound.
            foreach (var point in points) {
                if (point.x < minX || !minX.HasValue)
                    minX = point.x;
                if (point.x > maxX || !maxX.HasValue)
                    maxX = point.x;
                if (point.y < minY || !minY.HasValue)
                    minY = point.y;
                if (point.y > maxY || !maxY.HasValue)
                    maxY = point.y;
            }

            // The rectangle is given by its centre, then width and height, then 0.
            return new _RectangleShape(((double)minX + (double)maxX) / 2, ((double)minY + (double)maxY) / 2, (double)maxX - (double)minX, (double)maxY - (double)minY, 0);
        }

        /// <summary>
        /// Flows whose weight is null or NaN contribute nothing, so a node with no usable flows
        /// weighs 0.
        /// </summary>
        public override double _weight() {
            return _getTotalIncomeWeight() + _getTotalOutcomeWeight();
        }

        /// <summary>
        /// The index is this node's position in the owner plot's node list.
        /// </summary>
        public override int _getIndex() {
            return _sankeyPlotView()._nodeViews.indexOf(this);
        }

        public override IQueryInterface queryInterface(string name) {
            if (name == "ISankeyRadialNodeView")
                return this;

            return base.queryInterface(name);
        }

        /// <summary>
        /// Uses the same geometry as _drawView but returns it as a shape object instead of
        /// rendering it.
        /// </summary>
        protected override IShape _shape() {
            var nodeView = _sankeyPlotView()._sankeyCoordinateSystemView();
            var center = nodeView._getCenter();
            var outerRadius = nodeView._getRadius();
            var innerRadius = outerRadius - _heightInRadius;
            var startRadian = nodeView._adjustPolarCoordinateRadian(_locationInRadian)._radian - _widthInRadian / 2;
            var sweepRadian = _widthInRadian;

            return new _DonutShape(center, outerRadius, innerRadius, startRadian, sweepRadian);
        }

        /// <summary>
        /// Only nodes on the requested z level respond. A point outside the segment is passed to
        /// the base hit test, and a point inside produces a Node result unless the prediction
        /// rejects it.
        /// </summary>
        public override HitTestResult _hitTest(GrapeCity.DataVisualization.Chart.IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction) {
            if (_zLevel != currentZLevel)
                return null;

            if (!this._inDonut(this, point))
                return base._hitTest(point, currentZLevel, prediction);

            var result = new HitTestResult(point, this, this, GrapeCity.DataVisualization.Options.ElementType.Node, null);
            if (prediction == null || prediction.predicate(result))
                return result;

            return null;
        }

        /// <summary>
        /// First tests the radial band, then the angle. Both radius boundaries count as inside
        /// because only strictly smaller or larger distances are rejected.
        /// </summary>
        private bool _inDonut(ISankeyRadialNodeView a, IPoint b) {
            var nodeView = _sankeyPlotView()._sankeyCoordinateSystemView();
            var center = nodeView._getCenter();

            var radius = nodeView._getRadius();
            var innerRadius = radius - a._getHeightInRadius();

            var startRadian = nodeView._adjustPolarCoordinateRadian(a._getLocation())._radian - a._getWidthInRadian() / 2;

            var sweepRadian = a._getWidthInRadian();

            var dx = b.x - center.x;
            var dy = b.y - center.y;

            // Squared distances are compared with squared radii, which avoids taking a square
            // root.
            var dsq = dx * dx + dy * dy;

            var innerRsq = innerRadius * innerRadius;
            var outerRsq = radius * radius;

            if (dsq < innerRsq)
                return false;

            if (dsq > outerRsq)
                return false;

            // sweep*90/π is half the sweep in degrees, and the start plus that half gives the
            // segment's middle angle. Example: start 0.8 rad (45.84°) and sweep 0.4 rad give a
            // half-angle of 11.46° and a middle of 57.30°. A point at 50° differs by -7.30°, which
            // is within the half-angle, so it is inside.
            var arcAngle = sweepRadian * 90.0 / Math.PI;
            var rotateDegree = this._adjustAngle(startRadian * 180.0 / Math.PI + arcAngle);
            var pointDegree = Math.atan2(dy, dx) * 180.0 / Math.PI;

            // Wrapping the difference makes segments that straddle the ±180° seam of atan2 compare
            // correctly.
            if (Math.abs(this._adjustAngle(pointDegree - rotateDegree)) <= arcAngle) {
                return true;
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// Wraps any angle into [-180, 180). C# % keeps the dividend's sign, hence the second
        /// correction. Example: -400 gives (-220 % 360) - 180 = -400, which is below -180, so
        /// adding 360 gives -40. Another: 190 gives 10 - 180 = -170.
        /// </summary>
        private double _adjustAngle(double a) {
            double result = ((a + 180) % 360) - 180;
            if (result < -180)
                result += 360;

            return result;
        }



        /// <summary>
        /// Null or NaN weights are skipped, so the sum stays a number.
        /// </summary>
        private double _getTotalIncomeWeight() {
            double totalIncome = 0.0;
            foreach (var income in _incomes) {
                var incomeWeight = income._weight;
                if (incomeWeight == null || double.IsNaN((double)incomeWeight))
                    continue;

                totalIncome += (double)incomeWeight;
            }

            return totalIncome;
        }

        private double _getTotalOutcomeWeight() {
            double totalOutcome = 0.0;
            foreach (var outcome in _outcomes) {
                var outcomeWeight = outcome._weight;
                if (outcomeWeight == null || double.IsNaN((double)outcomeWeight))
                    continue;

                totalOutcome += (double)outcomeWeight;
            }

            return totalOutcome;
        }

        /// <summary>
        /// Returns the four corners in this order: outer at the start edge, outer at the end edge,
        /// inner at the start edge, inner at the end edge. Like _getLayoutShape, it uses the
        /// unadjusted location radian.
        /// </summary>
        protected override List<IPoint> _createAdornerLocations() {
            var nodeView = _sankeyPlotView()._sankeyCoordinateSystemView();
            var radius = nodeView._getRadius();

            var radialVal_1 = new _PolarCoordinateValue(radius, _locationInRadian._radian - _widthInRadian / 2);
            var radialVal_2 = new _PolarCoordinateValue(radius, _locationInRadian._radian + _widthInRadian / 2);
            var radialVal_3 = new _PolarCoordinateValue(radius - _heightInRadius, _locationInRadian._radian - _widthInRadian / 2);
            var radialVal_4 = new _PolarCoordinateValue(radius - _heightInRadius, _locationInRadian._radian + _widthInRadian / 2);

            var adornerPoints = new List<IPoint>();
            adornerPoints.push(nodeView._toPoint(radialVal_1));
            adornerPoints.push(nodeView._toPoint(radialVal_2));
            adornerPoints.push(nodeView._toPoint(radialVal_3));
            adornerPoints.push(nodeView._toPoint(radialVal_4));

            return adornerPoints;
        }

        /// <summary>
        /// A null template means no tooltip. Otherwise the template is parsed and evaluated against
        /// a proxy for this node, using the owner plot's plugin options and plugin collection.
        /// </summary>
        protected override string _createTooltipHtmlContent(GrapeCity.DataVisualization.Options.IPlotConfigTooltipOption tooltipOption) {
            var templ = _getTooltipTemplate(tooltipOption);
            if (templ == null)
                return null;

            var syntaxEngine = _TemplateSyntaxEngine._defaultSyntaxEngine();

            var templExpr = syntaxEngine.parse(templ);
            var proxy = new _SankeyRadialNodeTooltipTextProxy(this, null);
            var _sankeyRadialParent = this._sankeyPlotView();
            var plugins = _sankeyRadialParent._getDefinition()._plotConfigOption.plugins;
            var pluginCollection = _sankeyRadialParent._getDefinition()._pluginCollection;
            var html = syntaxEngine.evaluate(templExpr, proxy, plugins, pluginCollection);

            return _toHtml(html);
        }

        /// <summary>
        /// A null option yields null, and an explicit template takes precedence over the generated
        /// one.
        /// </summary>
        private string _getTooltipTemplate(GrapeCity.DataVisualization.Options.IPlotConfigTooltipOption tooltipOption) {
            if (null == tooltipOption)
                return null;

            if (null != tooltipOption.template)
                return tooltipOption.template;

            return _generateTemplate(this._incomes, this._outcomes);
        }
        /// <summary>
        /// Produces one line per flow, with the Income: and Outcome: headings present even when a
        /// list is empty. With one income and no outcomes the result is "{name}: {value}",
        /// "Income:", " {income[0].name}: {income[0].value}", "Outcome:", joined by newlines.
        /// </summary>
        private string _generateTemplate(List<ISankeyRadialFlowView> incomes, List<ISankeyRadialFlowView> outcomes) {
            var templ = new List<string>();
            templ.push("{name}: {value}");

            templ.push("Income:");
            var incomeIndex = 0;
            while (true) {
                if (incomeIndex >= incomes.Count) {
                    break;
                }

                // Each index is embedded in the placeholder so that the template engine can
                // resolve each flow's name and value separately.
                var incomePathVarName = "{income[" + incomeIndex.toString() + "].name}";
                var incomeValVarName = "{income[" + incomeIndex.toString() + "].value}";
                templ.push(" " + incomePathVarName + ": " + incomeValVarName);
                incomeIndex++;
            }

            templ.push("Outcome:");
            var outcomeIndex = 0;
            while (true) {
                if (outcomeIndex >= outcomes.Count) {
                    break;
                }

                var outcomePathVarName = "{outcome[" + outcomeIndex.toString() + "].name}";
                var outcomeValVarName = "{outcome[" + outcomeIndex.toString() + "].value}";
                templ.push(" " + outcomePathVarName + ": " + outcomeValVarName);
                outcomeIndex++;
            }

            return templ.join("\n");
        }

        /// <summary>
        /// These fields hold the centre angle, the angular width and the inward thickness. They are
        /// changed only through the setters so that _afterShapeChanged runs after each change.
        /// </summary>
        private IPolarCoordinateValue _locationInRadian;
        private double _widthInRadian;
        private double _heightInRadius;
    }
}
