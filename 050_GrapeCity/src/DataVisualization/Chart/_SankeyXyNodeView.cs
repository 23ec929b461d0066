/*
 * A sankey plot node drawn as a rectangle: layout stores the rectangle, and drawing, hit testing,
 * the shape and adorner corners all read it. The node keeps lists of incoming and outgoing flows,
 * whose weights feed its weight. Those lists also shape the default tooltip, which has one row per
 * flow. Tooltip HTML is made by evaluating a template against a proxy for the node. Drawing does
 * nothing and hit tests fall to the base until _layout or _updateRectangle has set the rectangle.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SankeyXyNodeView : _SankeyNodeView, ISankeyXyNodeView
    {
        /// <summary>
        /// The flow lists start empty and have private setters, so other code fills them by adding
        /// to these same list instances.
        /// </summary>
        public _SankeyXyNodeView(ISankeyXyPlotView ownerView, DataValueType value, ISankeyNodeStyleBuilder nodeStyleBuilder = null) : base(ownerView, value, nodeStyleBuilder)
        {
            _incomes = new List<ISankeyXyFlowView>();
            _outcomes = new List<ISankeyXyFlowView>();
        }

        /// <summary>
        /// Null until layout sets it.
        /// </summary>
        private IRectangle _rectangle;

        protected override void _drawView(IRender render, IRenderContext context)
        {
            if (_rectangle == null)
            {
                return;
            }

            // The transform opened here is restored after drawing, so the style applied for this
            // node is scoped to it.
            render.beginTransform();
            var style = _calculateStyle(_nodeStyleBuilder, this, context);
            _StyleUtility._applyStyle(render, style);

            var nodeOption = _sankeyPlotView()._sankeyPlotDefinition()._getSankeyPlotConfigOption().node;

            var borderRadius = nodeOption?.borderRadius;
            var path = _PathUtility._buildRectangleWithBorderRadius(_rectangle.left, _rectangle.top, _rectangle.width, _rectangle.height, borderRadius);
            // If no path is built from the border radius, a plain rectangle is drawn instead.
            if (path != null)
            {
                render.drawPath(path, PathFillType.Nonzero, LineCap.Butt, LineJoin.Miter, null, null);
            }
            else
            {
                render.drawRect(_rectangle.left, _rectangle.top, _rectangle.width, _rectangle.height, null, null);
            }

            render.restoreTransform();
        }

        protected override IShape _shape()
        {
            var rec = _rectangle;
            return new _RectangleShape(rec.center.x, rec.center.y, rec.width, rec.height, 0);
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // Only a node on the z level being tested can be hit.
            if (_zLevel != currentZLevel)
            {
                return null;
            }

            var rec = _rectangle;
            if (rec != null && rec.contains(point))
            {
                var result = new HitTestResult(point, this, this, ElementType.Node, null);
                // With no prediction any hit is returned; if the prediction rejects a hit, null
                // comes back and the base test is not tried.
                if (prediction == null)
                {
                    return result;
                }

                return prediction.predicate(result) ? result : null;
            }

            // A point outside the rectangle, or a missing rectangle, falls through to the base hit
            // test.
            return base._hitTest(point, currentZLevel, prediction);
        }

        private double CalculateIncome()
        {
            var total = 0.0;
            foreach (var flow in _incomes)
            {
                var weight = flow._weight;
                // Flows with no weight or a NaN weight add nothing, so a node with no flows totals
                // 0.
                if (weight.HasValue && !Functions.isNaN(weight))
                {
                    total += weight.Value;
                }
            }

            return total;
        }

        private double CalculateOutcome()
        {
            var total = 0.0;
            foreach (var flow in _outcomes)
            {
                var weight = flow._weight;
                if (weight.HasValue && !Functions.isNaN(weight))
                {
                    total += weight.Value;
                }
            }

            return total;
        }

        protected override List<IPoint> _createAdornerLocations()
        {
            // Corners in the order top-left, top-right, bottom-left, bottom-right; the list is
            // empty when there is no rectangle.
            var locations = new List<IPoint>();
            var rec = _rectangle;
            if (rec != null)
            {
                locations.push(new Point(rec.left, rec.top));
                locations.push(new Point(rec.right, rec.top));
                locations.push(new Point(rec.left, rec.bottom));
                locations.push(new Point(rec.right, rec.bottom));
            }

            return locations;
        }

        protected override string _createTooltipHtmlContent(IPlotConfigTooltipOption tooltipOption)
        {
            var content = GetTooltipTextTemplate(tooltipOption);

            // A null tooltip option, and so a null template, means no tooltip content.
            if(content == null)
            {
                return null;
            }

            var syntaxEngine = _TemplateSyntaxEngine._defaultSyntaxEngine();
            var template = syntaxEngine.parse(content);
            // Placeholders in the template are resolved against this node through the proxy, with
            // the plot's plugins available to the engine.
            var proxy = new _SankeyXyNodeTooltipTextProxy(this, null);
            var sankeyPlot = _sankeyPlotView();
            var plugins = sankeyPlot._getDefinition()._plotConfigOption.plugins;
            var pluginCollection = sankeyPlot._getDefinition()._pluginCollection;
            var text = syntaxEngine.evaluate(template, proxy, plugins, pluginCollection);

            return _toHtml(text);
        }

        private string GetTooltipTextTemplate(IPlotConfigTooltipOption option)
        {
            if (option == null)
            {
                return null;
            }

            // With no template set, a default is built from the current flow lists; a set template
            // is used unchanged.
            if (option.template == null)
            {
                return DefaultTooltipTextTemplate(_incomes, _outcomes);
            }

            return option.template;
        }

        private string DefaultTooltipTextTemplate(List<ISankeyXyFlowView> incomes, List<ISankeyXyFlowView> outcomes)
        {
            // For two incomes and one outcome, the rows are "{name}: {value}", "Income:", "
            // {income[0].name}: {income[0].value}", " {income[1].name}: {income[1].value}",
            // "Outcome:" and " {outcome[0].name}: {outcome[0].value}", joined with newlines.
            var rows = new List<string>();
            rows.push("{name}: {value}");

            rows.push("Income:");
            for (var i = 0; i < incomes.Count; i ++)
            {
                var expName = "{income[" + i + "].name}";
                var expVal = "{income[" + i + "].value}";
                rows.push(" " + expName + ": " + expVal);
            }

            rows.push("Outcome:");
            for (var i = 0; i < outcomes.Count; i ++)
            {
                var expName = "{outcome[" + i + "].name}";
                var expVal = "{outcome[" + i + "].value}";
                rows.push(" " + expName + ": " + expVal);
            }

            return rows.join("\n");
        }

        public void _layout(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // Only the rectangle is stored; render and context are not used.
            _updateRectangle(rectangle);
        }

        public List<ISankeyXyFlowView> _incomes { get; private set; }
        public List<ISankeyXyFlowView> _outcomes { get; private set; }

        public ISankeyXyPlotView _sankeyPlotView()
        {
            return _ownerView as ISankeyXyPlotView;
        }

        public IRectangle _getRectangle()
        {
            return _rectangle;
        }

        public void _updateRectangle(IRectangle rectangle)
        {
            _rectangle = rectangle;

            // Tells the base view that the shape has changed after the new rectangle is stored.
            _afterShapeChanged();
        }

        public override double _weight()
        {
            // Combines the total incoming and total outgoing flow weight.
            return TypeScript.Math.b(CalculateIncome(), CalculateOutcome());
        }

        public override int _getIndex()
        {
            // The node's position in the owning plot's node list.
            return _sankeyPlotView()._nodeViews.indexOf(this);
        }

        public override IQueryInterface queryInterface(string name)
        {
            // Answers for its own interface name and passes every other name to the base.
            if (name == "ISankeyXyNodeView")
            {
                return this;
            }

            return base.queryInterface(name);
        }
    }
}
