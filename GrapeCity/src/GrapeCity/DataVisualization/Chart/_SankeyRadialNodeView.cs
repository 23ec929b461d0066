/*
 * Represents one node of a radial Sankey plot as a donut segment, an annular sector on the plot's
 * circle. The segment is centred on the polar location's angle, spans the angular width and
 * reaches inward from the outer radius by the stored thickness. Drawing, hit testing, the shape,
 * the layout box and the adorner points each rebuild that segment from the owning plot's
 * coordinate system view. Each setter stores its value and then calls _afterShapeChanged. The
 * node's weight and its default tooltip come from the incoming and outgoing flow lists.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
    public class _SankeyRadialNodeView : _SankeyNodeView, ISankeyRadialNodeView, ISankeyNodeView, IView, IQueryInterface, IHoverView, IAdornerSelectingView, ISelectingView, ISupportConditionalFormattingRuleView {
        /// <summary>
        /// Centre of the node in polar coordinates. While it is null, _drawView draws nothing.
        /// </summary>
        private IPolarCoordinateValue _location;
        /// <summary>
        /// Angular width of the segment, which spans the location's angle plus or minus half this
        /// value.
        /// </summary>
        private double _widthInRadian;
        /// <summary>
        /// Radial thickness of the segment: the inner edge sits at the outer radius minus this
        /// value. It is read and written through _getHeightInRadius and _setHeightInRadius, and it
        /// starts at 0, which makes the inner and outer radii equal.
        /// </summary>
        private double _innerRadius;

        /// <summary>
        /// The flow lists start empty and are only reassigned here, because their setters are
        /// private.
        /// </summary>
        public _SankeyRadialNodeView(ISankeyRadialPlotView ownerView, DataValueType value, ISankeyNodeStyleBuilder nodeStyleBuilder = null) : base(ownerView, value, nodeStyleBuilder) {
            this._incomes = new List<ISankeyRadialFlowView>();
            this._outcomes = new List<ISankeyRadialFlowView>();
            this._innerRadius = 0;
        }

        protected override void _drawView(IRender render, IRenderContext context) {
            if (this._location == null) {
                return;
            }

            var ownerView = this._sankeyPlotView()._sankeyCoordinateSystemView();
            var center = ownerView._getCenter();
            if (center == null) {
                return;
            }

            render.beginTransform();
            var style = _calculateStyle(this._nodeStyleBuilder, this, context);
            _StyleUtility._applyStyle(render, style);

            // The stored angle passes through the coordinate system's adjustment before the start
            // angle is taken from it, matching _shape and the hit test.
            var r = ownerView._adjustPolarCoordinateRadian(this._location);
            var outerRadius = ownerView._getRadius();
            var innerRadius = outerRadius - this._innerRadius;
            // For example, an adjusted angle of 1.0 and a width of 0.4 give a start of 0.8 and a
            // sweep of 0.4, so the segment covers 0.8 to 1.2.
            var start = r._radian - this._widthInRadian / 2;
            var sweep = this._widthInRadian;
            var config = this._sankeyPlotView()._sankeyPlotDefinition()._getSankeyPlotConfigOption().node;

            var borderRadius = config != null ? config.borderRadius : null;
            // Builds a rounded-corner outline from the node option's borderRadius. When no path
            // comes back, a plain donut segment with the same geometry is drawn instead.
            var path = _PathUtility._buildDonutSegmentWithBorderRadius(center.x, center.y, outerRadius, innerRadius, start, sweep, borderRadius);
            if (path == null) {
                render.drawDonut(center.x, center.y, outerRadius, innerRadius, start, sweep, null, null);
            } else {
                render.drawPath(path, PathFillType.Nonzero, LineCap.Butt, LineJoin.Miter, null, null);
            }
            // Paired with the beginTransform call made before the style was applied.
            render.restoreTransform();
        }

        public List<ISankeyRadialFlowView> _incomes { get; private set; }
        public List<ISankeyRadialFlowView> _outcomes { get; private set; }

        public IPolarCoordinateValue _getLocation() {
            return this._location;
        }

        public void _setLocation(IPolarCoordinateValue value) {
            this._location = value;
            this._afterShapeChanged();
        }

        public double _getWidthInRadian() {
            return this._widthInRadian;
        }

        public void _setWidthInRadian(double value) {
            this._widthInRadian = value;
            this._afterShapeChanged();
        }

        public double _getHeightInRadius() {
            return this._innerRadius;
        }

        public void _setHeightInRadius(double value) {
            this._innerRadius = value;
            this._afterShapeChanged();
        }

        public ISankeyRadialPlotView _sankeyPlotView() {
            return this._ownerView as ISankeyRadialPlotView;
        }

        /// <summary>
        /// Returns the axis-aligned box of the segment's four corner points, taken from the
        /// unadjusted location angle, as a rectangle given by its centre and size.
        /// </summary>
        public _RectangleShape _getLayoutShape() {
            var polarCoordinateValue1 = new _PolarCoordinateValue(this._sankeyPlotView()._sankeyCoordinateSystemView()._getRadius(), this._location._radian - this._widthInRadian / 2);
            var polarCoordinateValue2 = new _PolarCoordinateValue(this._sankeyPlotView()._sankeyCoordinateSystemView()._getRadius(), this._location._radian + this._widthInRadian / 2);
            var polarCoordinateValue3 = new _PolarCoordinateValue(this._sankeyPlotView()._sankeyCoordinateSystemView()._getRadius() - this._innerRadius, this._location._radian - this._widthInRadian / 2);
            var polarCoordinateValue4 = new _PolarCoordinateValue(this._sankeyPlotView()._sankeyCoordinateSystemView()._getRadius() - this._innerRadius, this._location._radian + this._widthInRadian / 2);
            var values = new List<IPoint>();
            values.Add(this._sankeyPlotView()._sankeyCoordinateSystemView()._toPoint(polarCoordinateValue1));
            values.Add(this._sankeyPlotView()._sankeyCoordinateSystemView()._toPoint(polarCoordinateValue2));
            values.Add(this._sankeyPlotView()._sankeyCoordinateSystemView()._toPoint(polarCoordinateValue3));
            values.Add(this._sankeyPlotView()._sankeyCoordinateSystemView()._toPoint(polarCoordinateValue4));

            double? left = null;
            double? right = null;
            double? bottom = null;
            double? top = null;
            // The bounds start as null so that the first point sets all four. Later points only
            // widen them, so top ends as the smallest y and bottom as the largest.
            foreach (var point in values) {
                if (left == null || point.x < left) {
                    left = point.x;
                }
                if (right == null || point.x > right) {
                    right = point.x;
                }
                if (top == null || point.y < top) {
                    top = point.y;
                }
                if (bottom == null || point.y > bottom) {
                    bottom = point.y;
                }
            }

            // For example, corner x values 10, 30, 12 and 28 with y values 5, 5, 20 and 20 give a
            // centre of (20, 12.5), a width of 20 and a height of 15.
            return new _RectangleShape((left.Value + right.Value) / 2, (top.Value + bottom.Value) / 2, right.Value - left.Value, bottom.Value - top.Value, 0);
        }

        /// <summary>
        /// Total flow through the node: the incoming weights plus the outgoing weights.
        /// </summary>
        public override double _weight() {
            return this._getIncome() + this._getOutcome();
        }

        public override int _getIndex() {
            return ArrayExtension.indexOf<ISankeyRadialNodeView>(this._sankeyPlotView()._nodeViews, this);
        }

        public override IQueryInterface queryInterface(string name) {
            if (name == "ISankeyRadialNodeView") {
                return this;
            }

            return base.queryInterface(name);
        }

        protected override IShape _shape() {
            var sankeyCoordinateSystemView = this._sankeyPlotView()._sankeyCoordinateSystemView();
            var center = sankeyCoordinateSystemView._getCenter();
            var outerRadius = sankeyCoordinateSystemView._getRadius();
            var innerRadius = outerRadius - this._innerRadius;
            var startAngle = sankeyCoordinateSystemView._adjustPolarCoordinateRadian(this._location)._radian - this._widthInRadian / 2;
            var sweepAngle = this._widthInRadian;

            return new _DonutShape(center, outerRadius, innerRadius, startAngle, sweepAngle);
        }

        /// <summary>
        /// A hit only counts when the node is on the current z-level. If the point hits but the
        /// prediction rejects the result, the method returns null rather than asking the base
        /// class.
        /// </summary>
        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction) {
            if (this._zLevel != currentZLevel) {
                return null;
            }

            if (this._hitTestCheckPoint(this, point)) {
                var result = new HitTestResult(point, this, this, ElementType.Node, null);
                if (prediction == null || prediction.predicate(result)) {
                    return result;
                }
                return null;
            }

            return base._hitTest(point, currentZLevel, prediction);
        }

        /// <summary>
        /// Applies the same segment geometry as _shape. The radial test compares squared distances,
        /// which avoids a square root. Both radius bounds are inclusive.
        /// </summary>
        private bool _hitTestCheckPoint(ISankeyRadialNodeView element, IPoint point) {
            var sankeyCoordinateSystemView = this._sankeyPlotView()._sankeyCoordinateSystemView();
            var center = sankeyCoordinateSystemView._getCenter();
            var outerRadius = sankeyCoordinateSystemView._getRadius();
            var innerRadius = outerRadius - element._getHeightInRadius();
            var startAngle = sankeyCoordinateSystemView._adjustPolarCoordinateRadian(element._getLocation())._radian - element._getWidthInRadian() / 2;
            var sweepAngle = element._getWidthInRadian();

            var x = point.x - center.x;
            var y = point.y - center.y;
            var x2y2 = x * x + y * y;
            var innerRadius2 = innerRadius * innerRadius;
            var outerRadius2 = outerRadius * outerRadius;
            if (x2y2 > outerRadius2 || innerRadius2 > x2y2) return false;

            // Multiplying by 90/π turns the sweep into half its size in degrees. Adding that half
            // to the start angle gives the segment's middle. The point is inside when its angular
            // distance from the middle, wrapped by _normalizeAngle, is at most that half. For
            // example, a start of 0 and a sweep of π/2 give a half of 45 and a middle of 45, so a
            // point at 80° differs by -35 and counts as a hit.
            var sweepAngleInDegree = sweepAngle * 90 / Math.PI;
            var elementMiddleAngle = this._normalizeAngle(startAngle * 180 / Math.PI + sweepAngleInDegree);
            var pointAngle = Math.atan2(y, x) * 180 / Math.PI;

            return Math.abs(this._normalizeAngle(elementMiddleAngle - pointAngle)) <= sweepAngleInDegree;
        }

        /// <summary>
        /// Despite the parameter name, this works in degrees and wraps the value into the range
        /// -180 to 180. For example, 350 becomes (530 % 360) - 180 = -10. C#'s % keeps the sign of
        /// the dividend, so -350 gives -170 - 180 = -350, which is below -180 and becomes 10.
        /// </summary>
        private double _normalizeAngle(double radian) {
            var angle = (radian + 180) % 360 - 180;
            if (angle < -180) {
                angle = angle + 360;
            }
            return angle;
        }

        /// <summary>
        /// Skips flows whose weight is missing or NaN, so one bad flow does not turn the total into
        /// NaN. An empty list gives 0.
        /// </summary>
        private double _getIncome() {
            double incomeField = 0;
            foreach (var income in this._incomes) {
                if (!income._weight.HasValue || Functions.isNaN(income._weight)) {
                    continue;
                }
                incomeField += income._weight.Value;
            }
            return incomeField;
        }

        /// <summary>
        /// Works the same way as _getIncome, but over the outgoing flows.
        /// </summary>
        private double _getOutcome() {
            double outcomeField = 0;
            foreach (var outcome in this._outcomes) {
                if (!outcome._weight.HasValue || Functions.isNaN(outcome._weight)) {
                    continue;
                }
                outcomeField += outcome._weight.Value;
            }
            return outcomeField;
        }

        /// <summary>
        /// Returns the corners in this order: outer at start, outer at end, inner at start, inner
        /// at end. Like the layout box, they use the unadjusted location angle.
        /// </summary>
        protected override List<IPoint> _createAdornerLocations() {
            var sankeyCoordinateSystemView = this._sankeyPlotView()._sankeyCoordinateSystemView();
            var polarCoordinateValue1 = new _PolarCoordinateValue(sankeyCoordinateSystemView._getRadius(), this._location._radian - this._widthInRadian / 2);
            var polarCoordinateValue2 = new _PolarCoordinateValue(sankeyCoordinateSystemView._getRadius(), this._location._radian + this._widthInRadian / 2);
            var polarCoordinateValue3 = new _PolarCoordinateValue(sankeyCoordinateSystemView._getRadius() - this._innerRadius, this._location._radian - this._widthInRadian / 2);
            var polarCoordinateValue4 = new _PolarCoordinateValue(sankeyCoordinateSystemView._getRadius() - this._innerRadius, this._location._radian + this._widthInRadian / 2);
            var values = new List<IPoint>();
            values.Add(sankeyCoordinateSystemView._toPoint(polarCoordinateValue1));
            values.Add(sankeyCoordinateSystemView._toPoint(polarCoordinateValue2));
            values.Add(sankeyCoordinateSystemView._toPoint(polarCoordinateValue3));
            values.Add(sankeyCoordinateSystemView._toPoint(polarCoordinateValue4));
            return values;
        }

        /// <summary>
        /// A null template means no tooltip. Otherwise the template is parsed and then evaluated
        /// against a text proxy for this node, together with the plot's plugin options and plugin
        /// collection, and the result is converted to HTML.
        /// </summary>
        protected override string _createTooltipHtmlContent(IPlotConfigTooltipOption tooltipOption) {
            var template = this._getTemplate(tooltipOption);
            if (template == null) {
                return null;
            }

            var templateSyntaxEngine = _TemplateSyntaxEngine._defaultSyntaxEngine();
            var templateSyntaxExpr = templateSyntaxEngine.parse(template);

            var proxy = new _SankeyRadialNodeTooltipTextProxy(this, null);
            var sankeyPlotView = this._sankeyPlotView();
            var plugins = sankeyPlotView._getDefinition()._plotConfigOption.plugins;
            var pluginCollection = sankeyPlotView._getDefinition()._pluginCollection;
            var transformValue = templateSyntaxEngine.evaluate(templateSyntaxExpr, proxy, plugins, pluginCollection);
            return this._toHtml(transformValue);
        }

        /// <summary>
        /// No tooltip option gives null. An explicit template wins over the generated one.
        /// </summary>
        private string _getTemplate(IPlotConfigTooltipOption tooltipOption) {
            if (tooltipOption != null) {
                if (tooltipOption.template != null) {
                    return tooltipOption.template;
                } else {
                    return this._generateTemplate(this._incomes, this._outcomes);
                }
            }
            return null;
        }

        /// <summary>
        /// Builds one line per flow, indexed by its position in the list. For one income and no
        /// outcomes the result is "{name}: {value}", "Income:", " {income[0].name}:
        /// {income[0].value}", "Outcome:" joined by newlines. Both headers appear even when their
        /// list is empty.
        /// </summary>
        private string _generateTemplate(List<ISankeyRadialFlowView> incomes, List<ISankeyRadialFlowView> outcomes) {
            var result = new List<string>();
            result.Add("{name}: {value}");
            result.Add("Income:");
            for (var i = 0; i < incomes.Count; i++) {
                // Doubled braces in the interpolated string produce literal braces, so the
                // placeholder reaches the template engine intact.
                var name = $"{{income[{i}].name}}";
                var value = $"{{income[{i}].value}}";
                result.Add($" {name}: {value}");
            }
            result.Add("Outcome:");
            for (var i = 0; i < outcomes.Count; i++) {
                var name = $"{{outcome[{i}].name}}";
                var value = $"{{outcome[{i}].value}}";
                result.Add($" {name}: {value}");
            }

            return string.Join("\n", result);
        }
    }
}
