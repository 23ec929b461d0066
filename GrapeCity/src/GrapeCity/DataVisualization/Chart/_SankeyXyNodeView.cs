/*
 * A Sankey node in an XY plot, drawn as a rectangle. The rectangle is supplied from outside
 * through _layout or _updateRectangle, which also signals a shape change. Drawing, hit testing,
 * the adorner corners and the shape all read that stored rectangle. The incoming and outgoing flow
 * lists start empty. Their weights give the node its weight, and they also shape the default
 * tooltip, which a template engine evaluates against a proxy over this node.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using DataValueType = GrapeCity.DataVisualization.Options.DataValueType;
using ISankeyNodeOption = GrapeCity.DataVisualization.Options.ISankeyNodeOption;
using IBorderRadiusOption = GrapeCity.DataVisualization.Options.IBorderRadiusOption;

using PathFillType = GrapeCity.DataVisualization.Options.PathFillType;
using LineCap = GrapeCity.DataVisualization.Options.LineCap;
using LineJoin = GrapeCity.DataVisualization.Options.LineJoin;
using ElementType = GrapeCity.DataVisualization.Options.ElementType;
using IPlotConfigTooltipOption = GrapeCity.DataVisualization.Options.IPlotConfigTooltipOption;
using IConfigPluginOption = GrapeCity.DataVisualization.Options.IConfigPluginOption;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SankeyXyNodeView : _SankeyNodeView, ISankeyXyNodeView
    {
        /// <summary>
        /// Both flow lists start empty and no rectangle is set, so _drawView draws nothing until a
        /// rectangle is laid out.
        /// </summary>
        public _SankeyXyNodeView(ISankeyXyPlotView ownerView, DataValueType value, ISankeyNodeStyleBuilder nodeStyleBuilder = null)
            : base(ownerView, value, nodeStyleBuilder)
        {
            _incomes = new List<ISankeyXyFlowView>();
            _outcomes = new List<ISankeyXyFlowView>();
        }
        protected override void _drawView(IRender render, IRenderContext context)
        {
            // Returning before beginTransform keeps every beginTransform paired with the
            // restoreTransform below.
            if (_rectangle == null)
            {
                return;
            }

            render.beginTransform();
            var style = _calculateStyle(_nodeStyleBuilder, this, context);
            _StyleUtility._applyStyle(render, style);

            var sankeyNodeOption = _sankeyPlotView()._sankeyPlotDefinition()._getSankeyPlotConfigOption().node;
            IPath path = null;

            // A missing node option yields a null radius option, which the path builder still
            // receives.
            IBorderRadiusOption borderRadiusOption = sankeyNodeOption != null ? sankeyNodeOption.borderRadius : null;
            path = _PathUtility._buildRectangleWithBorderRadius(_rectangle.left, _rectangle.top, _rectangle.width, _rectangle.height, borderRadiusOption);

            // If no rounded path could be built, the node falls back to a plain rectangle with the
            // same bounds.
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
            var rect = _rectangle;
            // The shape is placed by its center rather than its top-left corner. For example, left
            // 10, top 20, width 30 and height 40 give a center of (25, 40).
            return new _RectangleShape(rect.center.x, rect.center.y, rect.width, rect.height, 0);
        }
        /// <summary>
        /// Only views on the current z level answer. A point inside the rectangle yields this node
        /// unless the prediction rejects it, and a rejection returns null without asking the base.
        /// Points outside the rectangle go to the base hit test.
        /// </summary>
        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            if (_zLevel == currentZLevel)
            {
                var rect = _rectangle;
                if (rect != null && rect.contains(point))
                {
                    HitTestResult result = new HitTestResult(point, this, this, ElementType.Node, null);
                    if (prediction == null || prediction.predicate(result))
                    {
                        return result;
                    }
                    else
                    {
                        return null;
                    }
                }
                return base._hitTest(point, currentZLevel, prediction);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Null and NaN weights are skipped. For example, weights 3, null, NaN and 2 sum to 5, and
        /// an empty list sums to 0.
        /// </summary>
        private double _totalIncome()
        {
            double sum = 0;
            foreach (var income in _incomes)
            {
                var weight = income._weight;
                if (weight.HasValue && !Functions.isNaN(weight))
                {
                    sum += weight.Value;
                }
            }

            return sum;
        }

        private double _totalOutcome()
        {
            double sum = 0;
            foreach (var outcome in _outcomes)
            {
                var weight = outcome._weight;
                if (weight.HasValue && !Functions.isNaN(weight))
                {
                    sum += weight.Value;
                }
            }

            return sum;
        }

        /// <summary>
        /// Without a rectangle the list comes back empty.
        /// </summary>
        protected override List<IPoint> _createAdornerLocations()
        {
            List<IPoint> locations = new List<IPoint>();

            var rect = _rectangle;
            if (rect != null)
            {
                //top-left
                locations.push(new Point(rect.left, rect.top));

                //top-right
                locations.push(new Point(rect.right, rect.top));

                //bottom-left
                locations.push(new Point(rect.left, rect.bottom));

                //bottom-right
                locations.push(new Point(rect.right, rect.bottom));
            }

            return locations;
        }

        private IRectangle _rectangle;

        /// <summary>
        /// A null template, which comes from a null tooltip option, produces no tooltip content at
        /// all.
        /// </summary>
        protected override string _createTooltipHtmlContent(IPlotConfigTooltipOption tooltipOption)
        {
            string template = _getTooltipTemplate(tooltipOption);

            if (template == null)
            {
                return null;
            }

            //do template evaluation at charting
            _TemplateSyntaxEngine templateSyntaxEngine = _TemplateSyntaxEngine._defaultSyntaxEngine();
            var syntaxExpr = templateSyntaxEngine.parse(template);
            // The proxy supplies the node's values to the template placeholders during evaluation.
            var tooltipProxy = new _SankeyXyNodeTooltipTextProxy(this, null);
            var plotView = _sankeyPlotView();

            // Plugin options and the plugin collection come from the owning plot definition, so
            // templates can reach plot-level plugins.
            string textContent = templateSyntaxEngine.evaluate(syntaxExpr, tooltipProxy, plotView._getDefinition()._plotConfigOption.plugins, plotView._getDefinition()._pluginCollection);
            return this._toHtml(textContent);
        }

        private string _getTooltipTemplate(IPlotConfigTooltipOption tooltipOption)
        {
            if (tooltipOption == null)
            {
                return null;
            }
            // An explicit template takes precedence, and the default is built from the flows only
            // when none is given.
            if (tooltipOption.template == null)
            {
                return this.getDefaultTemplate(_incomes, _outcomes);
            }
            return tooltipOption.template;
        }

        /// <summary>
        /// The placeholders index the flows by their position in the lists. For one income and two
        /// outcomes, the lines are "{name}: {value}", "Income:", " {income[0].name}:
        /// {income[0].value}", "Outcome:", then one line each for outcome[0] and outcome[1], all
        /// joined by newlines.
        /// </summary>
        private string getDefaultTemplate(List<ISankeyXyFlowView> incomes, List<ISankeyXyFlowView> outcomes)
        {
            var sourceBinding = new List<string>();
            sourceBinding.push("{name}: {value}");
            sourceBinding.push("Income:");
            for (var i = 0; i < incomes.Count; i++)
            {
                var seriesName = "{income[" + i + "].name}";
                var seriesValue = "{income[" + i + "].value}";
                sourceBinding.push(" " + seriesName + ": " + seriesValue);
            }
            sourceBinding.push("Outcome:");
            for (var i = 0; i < outcomes.Count; i++)
            {
                var seriesName = "{outcome[" + i + "].name}";
                var seriesValue = "{outcome[" + i + "].value}";
                sourceBinding.push(" " + seriesName + ": " + seriesValue);
            }
            return sourceBinding.join("\n");
        }

        /// <summary>
        /// The render and context are ignored, and layout only stores the given rectangle.
        /// </summary>
        public void _layout(IRender render, IRectangle rectangle, IRenderContext context)
        {
            _updateRectangle(rectangle);
        }

        public List<ISankeyXyFlowView> _incomes { get; private set; }

        public List<ISankeyXyFlowView> _outcomes { get; private set; }

        public ISankeyXyPlotView _sankeyPlotView()
        {
            return this._ownerView as ISankeyXyPlotView;
        }

        public IRectangle _getRectangle()
        {
            return _rectangle;
        }

        /// <summary>
        /// Every rectangle change goes through this method so that _afterShapeChanged runs after
        /// the new bounds are stored.
        /// </summary>
        public void _updateRectangle(IRectangle rectangle)
        {
            this._rectangle = rectangle;
            this._afterShapeChanged();
        }

        /// <summary>
        /// The larger side wins. Incomes 3 and 2 (total 5) against outcomes of 4 give a weight of
        /// 5, and a node with no incomes takes its outgoing total.
        /// </summary>
        public override double _weight()
        {
            return Math.Max(this._totalIncome(), this._totalOutcome());
        }

        public override int _getIndex()
        {
            // The index is this node's position in the owning plot's node view list.
            return _sankeyPlotView()._nodeViews.indexOf((ISankeyXyNodeView)this);
        }

        /// <summary>
        /// A request for ISankeyXyNodeView returns this node, and any other name is passed to the
        /// base.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            if (name == "ISankeyXyNodeView")
            {
                return this;
            }
            return base.queryInterface(name);
        }
    }
}
