/*
 * Provides the shared view logic for hierarchical plots, whose points form a tree under one root
 * point view. The constructor builds that root from the data model's root, then walks the tree
 * once to collect a flat list of point views that leaves out the root itself. Conditional
 * formatting, selection checks and the `root` model are forwarded to the root point view, and each
 * of them does nothing or returns an empty result when there is no root. String formatting is
 * built on first use and then cached.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using JObject = GrapeCity.DataVisualization.TypeScript.IMap<object>;
using JArray = System.Collections.Generic.List<object>;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseHierarchicalPlotView<TOwnerView, TPointView> : _BasePlotView<TOwnerView, IHierarchicalPlotDefinition, IHierarchicalPlotDataModel,
        TPointView>, IHierarchicalPlotView
        where TOwnerView : IPlotListLayoutView
        where TPointView : IHierarchicalPointView
    {
        /// <summary>
        /// Stays null until the first call to _stringFormatting, which builds it once and reuses it
        /// afterwards.
        /// </summary>
        private IStringFormatting _localStringFormatting = null;

        protected abstract TPointView _createRootPointView(IBaseHierarchicalPointDataModel dataModel);
        protected TPointView _rootPointView;
        protected readonly List<IPointView> _pointViews;

        public _BaseHierarchicalPlotView(TOwnerView layoutView, IHierarchicalPlotDefinition definition, IHierarchicalPlotDataModel plotData) : base(layoutView, definition, plotData)
        {
            var rootDataModel = plotData._root();

            // A data model without a root leaves this as the default value, which is why later
            // members check it for null.
            this._rootPointView = (rootDataModel == null) ? default(TPointView) : this._createRootPointView(rootDataModel);
            // Must run after _rootPointView is assigned, because the traversal starts from it; the
            // list is built only once, here.
            this._pointViews = this._initPointViews();
        }

        private List<IPointView> _initPointViews()
        {
            var pointViews = new List<IPointView> { };
            // The context is null because the collecting callback ignores it.
            this._traversePointView<ITraverseContext>((p, ctx) => pointViews.push(p), null);
            return pointViews;
        }

        protected override void _applyConditionFormattingRule(IConditionalFormattingRule rule)
        {
            var options = rule._option;
            // Only rules of type "DataPoint" reach the root's tree, and they do so before the base
            // class applies the rule.
            if (options.type == "DataPoint" && _rootPointView != null)
            {
                this._rootPointView._applyConditionFormattingRule(rule);
            }
            base._applyConditionFormattingRule(rule);
        }

        protected override void _afterApplyConditionFormattingRules()
        {
            // Lets the point tree finish its formatting before the base class does.
            if (_rootPointView != null)
            {
                this._rootPointView._afterApplyConditionFormattingRules();
            }
            base._afterApplyConditionFormattingRules();
        }

        public IHierarchicalPlotDefinition _getHierarchicalPlotDefinition()
        {
            return this._definition;
        }

        public IHierarchicalPlotDataModel _getHierarchicalPlotDataModel()
        {
            return this._dataModel;
        }

        public IHierarchicalPointView _getRootPointView()
        {
            return this._rootPointView;
        }

        public IStringFormatting _stringFormatting()
        {
            if (this._localStringFormatting == null)
            {
                this._localStringFormatting = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, this._definition._pluginCollection);
            }
            return this._localStringFormatting;
        }

        public override List<IPointView> _getPointViews()
        {
            return this._pointViews;
        }

        public override void _traversePointView<TContext>(ITraverseViewCallBack<IPointView, TContext> callback, TContext context)
        {
            if (_rootPointView != null)
            {
                IHierarchicalPointView rootPointView = this._rootPointView;
                // Skips the root by reference, so for a root with two children the callback runs
                // twice, once for each child.
                ITraverseViewCallBack<IHierarchicalPointView, TContext> pointViewCallBack = (p, ctx) =>
                {
                    if (p != rootPointView)
                    {
                        callback(p, ctx);
                    }
                };
                rootPointView._traverseHierarchicalPointView(pointViewCallBack, context);

            }
        }

        public override bool _hasSelectedPointView()
        {
            // With no root there are no points, so nothing can be selected.
            if (_rootPointView != null)
            {
                return this._rootPointView._hasSelectedPointView();
            }
            return false;
        }

        public IHierarchicalPointModel root
        {
            get
            {
                if (_rootPointView != null)
                {
                    // A new point model is converted from the view tree on every read.
                    return _HierarchicalViewModelUtility._toHierarchicalPointModel(this._rootPointView);
                }
                return null;
            }
        }
        public override IQueryInterface queryInterface(string name)
        {
            // Must match the name exactly; any other name falls through to the base lookup.
            if (name == "IHierarchicalPlotModel")
            {
                return this;
            }
            return base.queryInterface(name);
        }
    }
}
