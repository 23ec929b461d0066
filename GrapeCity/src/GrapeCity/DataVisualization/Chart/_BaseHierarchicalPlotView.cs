/*
 * Presents a hierarchical plot as a tree of point views built from the data model's root node. The
 * constructor creates the root view, then walks the tree once to cache a flat list of every point
 * view below the root. Traversal, selection checks and conditional formatting are all passed to
 * the root view, and string formatting is built on first use and kept.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseHierarchicalPlotView<TOwnerView, TPointView> : _BasePlotView<TOwnerView, IHierarchicalPlotDefinition, IHierarchicalPlotDataModel, TPointView>, IHierarchicalPlotView
        where TOwnerView : IPlotListLayoutView
        where TPointView : IHierarchicalPointView
    {
        /// <summary>
        /// Derived views implement this to build the root point view; it is called from the base
        /// constructor, so it runs before any derived constructor body.
        /// </summary>
        protected abstract TPointView _createRootPointView(IBaseHierarchicalPointDataModel dataModel);

        private IStringFormatting _stringFormating;

        protected TPointView _rootPointView;
        protected readonly List<IPointView> _pointViews;

        public _BaseHierarchicalPlotView(TOwnerView layoutView, IHierarchicalPlotDefinition definition, IHierarchicalPlotDataModel plotData) : base(layoutView, definition, plotData)
        {
            var rootDataModel = plotData._root();
            _stringFormating = null;
            // The root view must be set before the next line, because the point-view list is
            // gathered by traversing from it; with no root data the list stays empty.
            _rootPointView = rootDataModel != null ? _createRootPointView(rootDataModel) : default(TPointView);
            _pointViews = _initPointViews();
        }

        private List<IPointView> _initPointViews()
        {
            var result = new List<IPointView>();
            // The tree is flattened once here, and _getPointViews returns this same list
            // afterwards.
            this._traversePointView<ITraverseContext>((a, b) =>
            {
                result.push(a);
            }, null);
            return result;
        }
        protected override void _applyConditionFormattingRule(IConditionalFormattingRule rule)
        {
            // Only "DataPoint" rules reach the point tree, while every rule still goes to the
            // base.
            if (rule._option.type == "DataPoint" && _rootPointView != null)
            {
                _rootPointView._applyConditionFormattingRule(rule);
            }
            base._applyConditionFormattingRule(rule);
        }
        protected override void _afterApplyConditionFormattingRules()
        {
            if (_rootPointView != null)
            {
                _rootPointView._afterApplyConditionFormattingRules();
            }
            base._afterApplyConditionFormattingRules();
        }
        public IHierarchicalPlotDefinition _getHierarchicalPlotDefinition()
        {
            return _definition;
        }
        public IHierarchicalPlotDataModel _getHierarchicalPlotDataModel()
        {
            return _dataModel;
        }
        public IHierarchicalPointView _getRootPointView()
        {
            return _rootPointView;
        }
        public IStringFormatting _stringFormatting()
        {
            // Built on the first call from the definition's plugin collection, then reused by
            // later calls.
            if (this._stringFormating == null)
            {
                this._stringFormating = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, this._definition._pluginCollection);
            }
            return this._stringFormating;
        }

        public override List<IPointView> _getPointViews()
        {
            return this._pointViews;
        }
        public override void _traversePointView<TContext>(ITraverseViewCallBack<IPointView, TContext> callback, TContext context)
        {
            if (_rootPointView != null)
            {
                IHierarchicalPointView rootView = _rootPointView;
                rootView._traverseHierarchicalPointView((a, b) =>
                {
                    // The root itself is skipped, so callbacks and the cached list see only its
                    // descendants.
                    if (a != rootView)
                    {
                        callback(a, b);
                    }
                }, context);
            }
        }
        public override bool _hasSelectedPointView()
        {
            return _rootPointView != null ? _rootPointView._hasSelectedPointView() : false;
        }

        public IHierarchicalPointModel root { get { return _rootPointView != null ? _HierarchicalViewModelUtility._toHierarchicalPointModel(_rootPointView) : null; } }

        public override IQueryInterface queryInterface(string name)
        {
            // Answers the hierarchical model query with this view; any other name falls back to
            // the base.
            if (name == "IHierarchicalPlotModel") 
            {
                return this;
            }
            return base.queryInterface(name);
        }
    }
}
