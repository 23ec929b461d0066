/*
 * Base view for a Sankey plot that keeps three lists: node views, flow views, and a combined list
 * of visual views used for drawing and hit testing. Conditional formatting rules are built from
 * rule options and then sent, by rule type, to node or flow views through traversal methods that
 * subclasses implement. Flows act as this plot's point views, so point and tooltip queries resolve
 * to flows. Drawing sorts the visual list with the definition's order comparer and then renders
 * it, and hit testing walks that same list from its end. Selection queries, adorner lists and the
 * nodes and flows model properties read the node and flow lists directly.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
using System.Numerics;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// SankeyDiagramType PlotView class
    /// </summary>
    public abstract class _SankeyPlotView<TOwnerView, TPlotDefinition, TNodeView, TFlowView>
        : _BasePlotView<TOwnerView, TPlotDefinition, ISankeyPlotDataModel, TFlowView>,
        ISankeyPlotView
         where TOwnerView : IPlotListLayoutView
         where TPlotDefinition : IPlotDefinition
         where TNodeView : ISankeyNodeView
         where TFlowView : ISankeyFlowView
    {

        /// <summary>
        /// protected drawing property 
        /// </summary>
        public List<IView> _visualViews { get; private set; } = new List<IView>();

        /// <summary>
        /// protected drawing property 
        /// </summary>
        public List<TFlowView> _flowViews { get; private set; } = new List<TFlowView>();

        /// <summary>
        /// protected drawing property 
        /// </summary>
        public List<TNodeView> _nodeViews { get; private set; } = new List<TNodeView>();

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="layoutView"></param>
        /// <param name="definition"></param>
        /// <param name="plotData"></param>
        public _SankeyPlotView(TOwnerView layoutView, TPlotDefinition definition, ISankeyPlotDataModel plotData) : base(layoutView, definition, plotData)
        {
           
        }

        /// <summary>
        /// protected getter 
        /// </summary>
        /// <returns></returns>
        public abstract ISankeyPlotDefinition _getSankeyPlotDefinition();

        /// <summary>
        /// protected property
        /// </summary>
        protected readonly IPointStyleBuilder _sankeyFlowPointStyleBuilder = new _SankeyFlowPointStyleBuilder();

        /// <summary>
        /// protected property
        /// </summary>
        protected readonly ISankeyNodeStyleBuilder _sankeyNodeStyleBuilder = new _SankeyNodeStyleBuilder();

        /// <summary>
        /// protected
        /// </summary>
        /// <param name="rule"></param>
        protected override void _applyConditionFormattingRule(IConditionalFormattingRule rule)
        {
            // The rule type picks the target: "Node" goes to node views, while "Flow" and
            // "DataPoint" both go to flow views. A rule of any other type is ignored by this plot.
            switch (rule._option.type)
            {
                case "Node":
                    // The traversal context is null because the callback only needs the view
                    // argument.
                    _traverseNodeViews<ITraverseContext>((a, b) =>
                    {
                        a._applyConditionFormattingRule(rule);
                    }, null);
                    break;
                case "Flow":
                case "DataPoint":
                    _traverseFlowViews<ITraverseContext>((a, b) =>
                    {
                        a._applyConditionFormattingRule(rule);
                    }, null);
                    break;
            }
        }

        /// <summary>
        /// protected
        /// </summary>
        protected override void _afterApplyConditionFormattingRules()
        {
            // Every node view finishes before any flow view does, and this runs only after all
            // rules have been applied.
            _traverseNodeViews<ITraverseContext>((a, b) =>
            {
                a._afterApplyConditionFormattingRules();
            }, null);
            _traverseFlowViews<ITraverseContext>((a, b) =>
            {
                a._afterApplyConditionFormattingRules();
            }, null);
        }

        /// <summary>
        /// protected
        /// </summary>
        /// <param name="ruleOptions"></param>
        /// <returns></returns>
        protected override List<IConditionalFormattingRule> _createConditionFormattingRules(List<IRuleOption> ruleOptions)
        {
            var rules = new List<IConditionalFormattingRule>();

            // Null entries are skipped, so the returned list can be shorter than ruleOptions.
            foreach (var ruleOption in ruleOptions)
            {
                if (ruleOption == null)
                {
                    continue;
                }

                // Built-in builders are tried first. A type-based fallback is created only when
                // they return null. For example, a "Flow" option with no built-in match becomes a
                // rule over IPointView, because flows are the point views. An unmatched option of
                // any other type is dropped.
                var rule = _BuildInConditionalFormattingRuleBuilderCollection._defaultBuildInConditionalFormattingRuleBuilders()
                    ._conditionalFormattingRule(ruleOption, _definition._plotConfigOption.plugins, _definition._pluginCollection);
                if (rule != null)
                {
                    rules.push(rule);
                }
                else if (ruleOption.type == "DataPoint" || ruleOption.type == "Flow")
                {
                    rules.push(new _ConditionalFormattingRule<IPointView>(ruleOption, _definition._plotConfigOption.plugins, _definition._pluginCollection));
                }
                else if (ruleOption.type == "Node")
                {
                    rules.push(new _ConditionalFormattingRule<ISankeyNodeView>(ruleOption, _definition._plotConfigOption.plugins, _definition._pluginCollection));
                }
            }

            return rules;
        }

        /// <summary>
        /// public
        /// </summary>
        /// <param name="point"></param>
        /// <param name="currentZLevel"></param>
        /// <param name="prediction"></param>
        /// <returns></returns>
        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // A view on another z level returns null without testing any child view.
            if (_zLevel != currentZLevel)
            {
                return null;
            }
            HitTestResult result = null;
            // The loop runs from the end because _draw renders in list order, so later views sit
            // on top. The first hit found is therefore the topmost one under the point, based on
            // the order left by the latest _draw sort.
            for (var i = _visualViews.Count - 1; i >= 0; i--)
            {
                var view = _visualViews.get(i);
                result = view._hitTest(point, currentZLevel, prediction);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// public
        /// </summary>
        /// <returns></returns>
        public override IPlotConfigTooltipOption _dataPointTooltipOption()
        {
            // Data point tooltips use the flow tooltip option, because flows stand in for data
            // points in this plot.
            return _getSankeyPlotDefinition()._getFlowTooltipOption();
        }

        /// <summary>
        /// public
        /// </summary>
        /// <returns></returns>
        public override List<IAdornerSelectingView> _getAdornerSelectingViews()
        {
            var result = new List<IAdornerSelectingView>();
            // Node views are added before flow views. A view is included only if it is both
            // selected and visible.
            foreach (var nodeView in _nodeViews)
            {
                if (nodeView._isSelected() && nodeView._isVisible())
                {
                    result.push(nodeView);
                }
            }
            foreach (var flowView in _flowViews)
            {
                if (flowView._isSelected() && flowView._isVisible())
                {
                    result.push(flowView);
                }
            }
            return result;
        }

        /// <summary>
        /// protected
        /// </summary>
        protected override void _prepareDataLabelOverlay()
        {
            var textOption = _getSankeyPlotDefinition()._getNodeTextOption();

            // If there is no node text option, the overlap setting is left alone.
            if (textOption == null)
            {
                return;
            }

            // Auto is replaced with Show on the definition's own option object, so the change
            // persists and node labels are shown even when they overlap. Any explicit setting is
            // kept.
            if (textOption.overlappingLabels == OverlappingLabels.Auto)
            {
                textOption.overlappingLabels = OverlappingLabels.Show;
            }
        }

        /// <summary>
        /// public
        /// </summary>
        /// <param name="render"></param>
        /// <param name="context"></param>
        public override void _draw(IRender render, IRenderContext context)
        {
            // The list is sorted in place on every draw, which also fixes the order that _hitTest
            // walks.
            _visualViews.sort(compareVisualViews);
            foreach (var view in _visualViews)
            {
                view._render(render, context);
            }
        }

        public override bool _hasSelectedPointView()
        {
            // Node views and flow views are both checked, since flows act as this plot's point
            // views.
            foreach (var nodeView in _nodeViews)
            {
                // This returns on the first selected view found. Unlike _getAdornerSelectingViews,
                // it does not check visibility.
                if (nodeView._isSelected())
                {
                    return true;
                }
            }
            foreach (var flowView in _flowViews)
            {
                if (flowView._isSelected())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// public
        /// </summary>
        /// <returns></returns>
        public override List<IPointView> _getPointViews()
        {
            // Only flow views are returned, and node views never appear among the point views.
            return _flowViews.asArray<IPointView>();
        }

        /// <summary>
        /// public
        /// </summary>
        public abstract void _traverseNodeViews<TContext>(ITraverseViewCallBack<ISankeyNodeView, TContext> callback, TContext context);

        /// <summary>
        /// public
        /// </summary>
        public abstract void _traverseFlowViews<TContext>(ITraverseViewCallBack<ISankeyFlowView, TContext> callback, TContext context);

        /// <summary>
        /// public
        /// </summary>
        public List<ISankeyNodeModel> nodes
        {
            get
            {
                // Each read builds a new list of models, in the same order as _nodeViews.
                return _nodeViews.map(a => a._toSankeyNodeModel());
            }
        }

        /// <summary>
        /// public
        /// </summary>
        public List<ISankeyFlowModel> flows
        {
            get
            {
                // This builds a fresh model list in _flowViews order on every read.
                return _flowViews.map(a => a._toSankeyFlowModel());
            }
        }

        /// <summary>
        /// The sign of the result decides the order. Views the comparer ranks higher are rendered
        /// later, so they are drawn on top.
        /// </summary>
        private double compareVisualViews(IView a, IView b)
        {
            return _getSankeyPlotDefinition()._visualViewOrderComparer._compare(a, b);
        }
    }
}
