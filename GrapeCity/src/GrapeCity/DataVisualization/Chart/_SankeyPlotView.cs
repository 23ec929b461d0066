/*
 * Acts as the base for a Sankey plot view that keeps node views, flow views and one list of visual
 * views, and routes drawing, hit testing, selection and conditional formatting across them.
 * Subclasses supply the Sankey definition and the traversal of nodes and flows, which the
 * formatting methods call back into. Rules built from options are applied to nodes or flows by
 * their type, and a separate after-apply pass visits every node and flow. _draw sorts the visual
 * views in place, and _hitTest relies on that order to try the topmost view first.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _SankeyPlotView<TOwnerView, TPlotDefinition, TNodeView, TFlowView>
        : _BasePlotView<TOwnerView, TPlotDefinition, ISankeyPlotDataModel, TFlowView>, ISankeyPlotView
        where TOwnerView : IPlotListLayoutView
        where TPlotDefinition : IPlotDefinition
        where TNodeView : ISankeyNodeView
        where TFlowView : ISankeyFlowView
    {
        protected readonly IPointStyleBuilder _sankeyFlowPointStyleBuilder;
        protected readonly ISankeyNodeStyleBuilder _sankeyNodeStyleBuilder;

        public List<TFlowView> _flowViews { get; private set; }

        public List<TNodeView> _nodeViews { get; private set; }

        /// <summary>
        /// Holds the views that _draw renders and _hitTest searches; it starts empty and _draw
        /// reorders it in place.
        /// </summary>
        public List<IView> _visualViews { get; private set; }

        public _SankeyPlotView(TOwnerView layoutView, TPlotDefinition definition, ISankeyPlotDataModel plotData)
            : base(layoutView, definition, plotData)
        {
            this._visualViews = new List<IView>();

            this._flowViews = new List<TFlowView>();

            this._nodeViews = new List<TNodeView>();

            // Both style builders are created here with fixed arguments rather than taken from the
            // definition.
            this._sankeyFlowPointStyleBuilder = new _SankeyFlowPointStyleBuilder(false, null);
            this._sankeyNodeStyleBuilder = new _SankeyNodeStyleBuilder(null);
        }

        public abstract ISankeyPlotDefinition _getSankeyPlotDefinition();

        public abstract void _traverseNodeViews<TContext>(ITraverseViewCallBack<ISankeyNodeView, TContext> callback, TContext context);

        public abstract void _traverseFlowViews<TContext>(ITraverseViewCallBack<ISankeyFlowView, TContext> callback, TContext context);

        protected override void _applyConditionFormattingRule(IConditionalFormattingRule rule)
        {
            // Only these three types are handled; a rule of any other type is ignored here. The
            // callbacks do not use their context, so null is passed.
            switch (rule._option.type)
            {
                case "Node":
                    this._traverseNodeViews<ITraverseContext>((view, context) =>
                    {
                        view._applyConditionFormattingRule(rule);
                    }, null);
                    break;
                case "Flow":
                // Flows act as this plot's data points, so "DataPoint" rules reach the same flow
                // views as "Flow" rules.
                case "DataPoint":
                    this._traverseFlowViews<ITraverseContext>((view, context) =>
                    {
                        view._applyConditionFormattingRule(rule);
                    }, null);
                    break;
            }
        }

        protected override void _afterApplyConditionFormattingRules()
        {
            // Every node and every flow gets the after-apply call, whatever rules touched it, with
            // nodes first.
            this._traverseNodeViews<ITraverseContext>((view, context) =>
            {
                view._afterApplyConditionFormattingRules();
            }, null);
            this._traverseFlowViews<ITraverseContext>((view, context) =>
            {
                view._afterApplyConditionFormattingRules();
            }, null);
        }

        protected override List<IConditionalFormattingRule> _createConditionFormattingRules(List<IRuleOption> ruleOptions)
        {
            List<IConditionalFormattingRule> rules = new List<IConditionalFormattingRule>();

            foreach (IRuleOption ruleOption in ruleOptions)
            {
                // Null entries in the option list are skipped rather than failing.
                if (ruleOption == null)
                {
                    continue;
                }

                // A built-in rule takes precedence; the type-based fallbacks below run only when
                // the built-in builders return null for this option.
                IConditionalFormattingRule buildInRule = _BuildInConditionalFormattingRuleBuilderCollection._defaultBuildInConditionalFormattingRuleBuilders()._conditionalFormattingRule(
                    ruleOption,
                    this._definition._plotConfigOption.plugins,
                    this._definition._pluginCollection);

                if (buildInRule != null)
                {
                    ArrayExtension.push<IConditionalFormattingRule>(rules, new IConditionalFormattingRule[] { buildInRule });
                }
                else if (ruleOption.type == "DataPoint" || ruleOption.type == "Flow")
                {
                    // Flow and DataPoint options share one rule typed on IPointView, matching
                    // _getPointViews, which exposes flows as point views.
                    ArrayExtension.push<IConditionalFormattingRule>(rules, new IConditionalFormattingRule[]
                    {
                        new _ConditionalFormattingRule<IPointView>(
                            ruleOption,
                            this._definition._plotConfigOption.plugins,
                            this._definition._pluginCollection)
                    });
                }
                else if (ruleOption.type == "Node")
                {
                    // Node options get a rule typed on ISankeyNodeView; an option of any other
                    // type with no built-in rule yields nothing and is dropped from the result.
                    ArrayExtension.push<IConditionalFormattingRule>(rules, new IConditionalFormattingRule[]
                    {
                        new _ConditionalFormattingRule<ISankeyNodeView>(
                            ruleOption,
                            this._definition._plotConfigOption.plugins,
                            this._definition._pluginCollection)
                    });
                }
            }

            return rules;
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // Views on another z-level never match, so no child view is tested at all.
            if (this._zLevel != currentZLevel)
            {
                return null;
            }

            // The search runs from the end: once _draw has sorted the list, the last entries were
            // rendered last, so the first hit is the topmost view. With three views at indexes 0
            // to 2, index 2 is tried first.
            for (int i = this._visualViews.Count - 1; i >= 0; i--)
            {
                HitTestResult result = ArrayExtension.@get<IView>(this._visualViews, i)._hitTest(point, currentZLevel, prediction);

                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        public override IPlotConfigTooltipOption _dataPointTooltipOption()
        {
            // Data point tooltips come from the flow tooltip option, since flows are the point
            // views.
            return this._getSankeyPlotDefinition()._getFlowTooltipOption();
        }

        public override List<IAdornerSelectingView> _getAdornerSelectingViews()
        {
            List<IAdornerSelectingView> views = new List<IAdornerSelectingView>();

            // Nodes are listed before flows, and a view qualifies only when it is both selected
            // and visible.
            foreach (TNodeView nodeView in this._nodeViews)
            {
                if (nodeView._isSelected() && nodeView._isVisible())
                {
                    // The cast requires each selected view to also implement
                    // IAdornerSelectingView; otherwise it throws InvalidCastException.
                    ArrayExtension.push<IAdornerSelectingView>(views, new IAdornerSelectingView[] { (IAdornerSelectingView)nodeView });
                }
            }

            foreach (TFlowView flowView in this._flowViews)
            {
                if (flowView._isSelected() && flowView._isVisible())
                {
                    ArrayExtension.push<IAdornerSelectingView>(views, new IAdornerSelectingView[] { (IAdornerSelectingView)flowView });
                }
            }

            return views;
        }

        protected override void _prepareDataLabelOverlay()
        {
            IPlotConfigTextOption textOption = this._getSankeyPlotDefinition()._getNodeTextOption();

            // Only Auto is rewritten; a null option or any explicit setting is left as it is.
            if (textOption == null || textOption.overlappingLabels != OverlappingLabels.Auto)
            {
                return;
            }

            // Auto is replaced by Show on the option object that the definition returned.
            textOption.overlappingLabels = OverlappingLabels.Show;
        }

        public override void _draw(IRender render, IRenderContext context)
        {
            // The sort runs on every draw, fetching the definition's comparer for each comparison,
            // and the resulting order also decides what _hitTest finds first.
            ArrayExtension.sort<IView>(this._visualViews, (a, b) =>
            {
                return this._getSankeyPlotDefinition()._visualViewOrderComparer._compare(a, b);
            });

            foreach (IView view in this._visualViews)
            {
                view._render(render, context);
            }
        }

        /// <summary>
        /// True when any node or flow is selected.
        /// </summary>
        public override bool _hasSelectedPointView()
        {
            bool has = false;

            // Unlike _getAdornerSelectingViews, visibility is not checked, so a hidden selected
            // node still counts.
            foreach (TNodeView nodeView in this._nodeViews)
            {
                if (nodeView._isSelected())
                {
                    has = true;

                    break;
                }
            }

            // Flows are this plot's point views, so a selected flow counts as well.
            foreach (TFlowView flowView in this._flowViews)
            {
                // The break only ends this loop; the flow loop still runs after a selected node
                // was found.
                if (flowView._isSelected())
                {
                    has = true;

                    break;
                }
            }

            return has;
        }

        public override List<IPointView> _getPointViews()
        {
            // Only flows are reported as point views; nodes are left out.
            return ArrayExtension.asArray<IPointView>(this._flowViews);
        }

        public List<ISankeyNodeModel> nodes
        {
            get
            {
                // A new list is built on each read, one model per node view in list order.
                return ArrayExtension.map<ISankeyNodeModel, TNodeView>(this._nodeViews, (nodeView) => nodeView._toSankeyNodeModel());
            }
        }

        public List<ISankeyFlowModel> flows
        {
            get
            {
                // A new list is built on each read, one model per flow view in list order.
                return ArrayExtension.map<ISankeyFlowModel, TFlowView>(this._flowViews, (flowView) => flowView._toSankeyFlowModel());
            }
        }
    }
}
