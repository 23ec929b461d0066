/*
 * The abstract base for a chart plot view. It ties a plot definition and its data model to the
 * point views and overlay views that subclasses supply. `_layoutData` lays out each point's layout
 * list, then runs the coordinate-system hooks. The last of those hooks applies the conditional
 * formatting rules built in the constructor and then calls `useData` on every overlay. Drawing
 * runs the base view draw and then flushes the displayable pipeline. The plot's id is derived once
 * from the layout view's id and the plot's position among its sibling plots.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;
using System.Linq;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// `_getLayoutView` casts `_ownerView` to `IPlotListLayoutView`, which the `TOwnerView`
    /// constraint guarantees. Subclasses supply the point views, the selection test and the
    /// drawing.
    /// </summary>
    public abstract class _BasePlotView<TOwnerView, TDefinition, TPlotDataModel, TPointView> : _BaseView<TOwnerView>, IPlotView, IDisplayable
        where TOwnerView : IPlotListLayoutView
        where TDefinition : IPlotDefinition
        where TPlotDataModel : IPlotDataModel
        where TPointView : IPointView
    {
        /// <summary>
        /// Holds `Rect.ReadOnlyRect` from construction until `_layoutContent` stores the rectangle
        /// it is given.
        /// </summary>
        IRectangle _currentRectangle = null;
        /// <summary>
        /// Stays null until `_getOverlayViews` creates it lazily or `_generateOverlays` replaces
        /// it.
        /// </summary>
        private List<IOverlayView> _overlayViews;

        /// <summary>
        /// Handed out by `queryInterface` under "IDisplayablePipeLine" and flushed at the end of
        /// `_drawView`.
        /// </summary>
        protected DisplayablePipeLine _displayablePipeLine;

        protected readonly TDefinition _definition;
        protected readonly TPlotDataModel _dataModel;

        /// <summary>
        /// Filled on the first `_id` call and reused afterwards.
        /// </summary>
        private string _identity;

        public abstract List<IPointView> _getPointViews();
        public abstract bool _hasSelectedPointView();

        public abstract void _draw(IRender render, IRenderContext context);

        /// <summary>
        /// Built once in the constructor and reapplied in the same order on every
        /// `_applyConditionFormattingRules` call.
        /// </summary>
        private readonly List<IConditionalFormattingRule> conditionFormattingRules_ = null;

        private IColorIterator _colorIterator1;

        /// <summary>
        /// `_definition` must be assigned before `_createConditionFormattingRules` runs, because
        /// that virtual method reads the definition's plugins. Overrides of it run before a derived
        /// constructor body, so they can rely only on the fields set here.
        /// </summary>
        public _BasePlotView(TOwnerView layoutView, TDefinition definition, TPlotDataModel plotData) : base(layoutView)
        {
            this._definition = definition;
            this._dataModel = plotData;

            this.conditionFormattingRules_ = _createConditionFormattingRules(definition._plotConfigOption.rules);
            this._colorIterator = definition.colorIterator();

            _currentRectangle = Rect.ReadOnlyRect;
            this._displayablePipeLine = new DisplayablePipeLine(this);
        }
        /// <summary>
        /// Hashes "plot" + data model type + index among the layout view's plot views. For example,
        /// type "Bar" at index 1 hashes the string "plotBar1", so two plots of the same type differ
        /// by index.
        /// </summary>
        protected string _createIdentityContent()
        {
            string plotIndex = this._getLayoutView()._findAllPlotViews().indexOf(this).ToString();
            var plotTypeId = this._getDefinition()._getDataModelType() + plotIndex;
            return _Util.HashCode("plot" + plotTypeId);
        }

        /// <summary>
        /// By default only rules of type "DataPoint" have an effect, and they are passed to every
        /// point view. Other rule types do nothing here unless a subclass overrides this method.
        /// </summary>
        protected virtual void _applyConditionFormattingRule(IConditionalFormattingRule rule)
        {
            if (rule._option.type == "DataPoint")
            {
                this._traversePointView<ITraverseContext>(( IPointView p, ITraverseContext c) => {
                    p._applyConditionFormattingRule(rule);
                }, null);
            }
        }

        /// <summary>
        /// Runs once after all rules, letting each point view finish whatever the individual rules
        /// set up.
        /// </summary>
        protected virtual void _afterApplyConditionFormattingRules()
        {
            this._traversePointView<ITraverseContext>((IPointView p, ITraverseContext c) => { p._afterApplyConditionFormattingRules(); }, null);
        }


        public IRectangle _rectangle()
        {
            return _currentRectangle;
        }

        protected void _updateRectangle(IRectangle value)
        {
            this._currentRectangle = value;
        }

        /// <summary>
        /// With the default `_layoutContent`, layout only records the rectangle that `_rectangle()`
        /// later returns.
        /// </summary>
        public virtual void _layout(IRender render, IRectangle rectangle, IRenderContext context)
        {
            this._layoutContent(render, rectangle, context);
        }

        public IPlotAreaView _plotAreaView()
        {
            return this._getLayoutView()._getPlotAreaView();
        }

        public IPlotListView _plotListView()
        {
            return this._getLayoutView()._coordinateSystemView(this._definition.coordinateSystemDefinition)._getPlotListView();
        }

        /// <summary>
        /// Keeps the point views whose `_isFiltered()` is false, in their original order.
        /// </summary>
        public List<IPointView> _filterPointViews() {
            return _getPointViews().filter((p) => {
                return (!p._isFiltered());
            });
        }

        /// <summary>
        /// Only unfiltered points that are both selected and visible are returned; the result is
        /// empty when none qualify.
        /// </summary>
        public virtual List<IAdornerSelectingView> _getAdornerSelectingViews()
        {
            List<IAdornerSelectingView> result = new List<IAdornerSelectingView>();
            foreach (var p in this._filterPointViews())
            {
                if (p._isSelected() && p._isVisible())
                {
                    result.push(p);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the option of the first data label definition scoped "DataPoint", or null when
        /// there is none.
        /// </summary>
        public IDataLabelOption _dataPointDataLabelOption()
        {
            foreach (var dataLabelDefinition in (this._definition as IPlotDefinition)._dataLabelDefinitions())
            {
                if (dataLabelDefinition._getDataLabelOption().scope == "DataPoint")
                {
                    return dataLabelDefinition._getDataLabelOption();
                }
            }
            return null;
        }

        /// <summary>
        /// Searches the plot option's tooltip list, not the definition, and returns the first entry
        /// scoped "DataPoint" or null.
        /// </summary>
        public virtual IPlotConfigTooltipOption _dataPointTooltipOption()
        {
            var option = this.option.config.tooltip.FirstOrDefault((o) => o.scope == "DataPoint");
            if (option != null)
            {
                return option;
            }

            return null;
        }

        /// <summary>
        /// Same search as `_dataPointDataLabelOption`, but it returns the definition itself, which
        /// can build an overlay.
        /// </summary>
        public IDataLabelDefinition _textDefinition()
        {
            foreach (var dataLabelDefinition in (this._definition as IPlotDefinition)._dataLabelDefinitions())
            {
                if (dataLabelDefinition._getDataLabelOption().scope == "DataPoint")
                {
                    return dataLabelDefinition;
                }
            }
            return null;
        }

        protected override string _getClassName()
        {
            return "gcdv-plot";
        }

        /// <summary>
        /// No-op hook; subclasses override it to bind the plot to its axes.
        /// </summary>
        protected virtual void _attachCoordinateSystem(List<IAxisOption> axisOptions)
        {

        }

        /// <summary>
        /// Point layout lists are laid out first, so that formatting rules and overlay `useData`
        /// calls in the after-hook work on laid-out points.
        /// </summary>
        public virtual void _layoutData()
        {
            this._traversePointView<ITraverseContext>((IPointView p, ITraverseContext c) => {
                if (p._pointLayoutListView() != null)
                {
                    p._pointLayoutListView()._layoutData();
                }
            }, null);
            this._beforeAttachCoordinateSystem();
            this._attachCoordinateSystem(this._definition._axisOptions);
            this._afterAttachCoordinateSystem();
        }

        protected virtual void _beforeAttachCoordinateSystem()
        {
        }

        /// <summary>
        /// Conditional formatting runs before the overlays consume data, so the overlays see the
        /// formatted point views.
        /// </summary>
        protected virtual void _afterAttachCoordinateSystem()
        {
            this._applyConditionFormattingRules();

            foreach (var overlay in this._getOverlayViews())
            {
                overlay.useData();
            }
        }

        /// <summary>
        /// Replaces any lazily created list, appends the data label overlays and then has each
        /// overlay build its items. Calling it again rebuilds everything from scratch.
        /// </summary>
        public void _generateOverlays()
        {
            this._overlayViews = this._createOverlayViews();
            this._prepareDataLabelOverlay();

            foreach (var overlayView in this._getOverlayViews())
            {
                overlayView._buildOverlayItemViews();
            }
        }

        /// <summary>
        /// Appends to `_overlayViews` directly, so it needs the list that `_generateOverlays`
        /// assigns just before it. A null result from a definition adds nothing.
        /// </summary>
        protected virtual void _prepareDataLabelOverlay()
        {
            foreach (var dataLabelDefinition in this._definition._dataLabelDefinitions())
            {
                var overlay = dataLabelDefinition._buildOverlayView(this);
                if (overlay != null)
                {
                    this._overlayViews.push(overlay);
                }
            }
        }

        public virtual IDataLabelsRender _getDataLabelsRender()
        {
            // The overlapping-labels setting comes from the data label option scoped "DataPoint".
            return new _DataLabelsRender(_dataPointDataLabelOption().overlappingLabels);
        }

        protected virtual void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            this._updateRectangle(rectangle);
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            base._drawView(render, context);
            // The pipeline is flushed after the base view has drawn, so the displayables it queued
            // are rendered last.
            this._displayablePipeLine._flush(render, context);
        }

        /// <summary>
        /// The condition string is compiled once with the definition's plugins and then evaluated
        /// against each traversed point view. Matches keep traversal order, and the list is empty
        /// when nothing matches.
        /// </summary>
        public virtual List<IPointView> _query(string condition)
        {
            List<IPointView> result = new List<IPointView>();
            _VectorConditionalRule vectorConditionalRule = new _VectorConditionalRule(condition, this._definition._pluginCollection);
            this._traversePointView<ITraverseContext>((IPointView p, ITraverseContext c) => {
                if (vectorConditionalRule.evaluate(p))
                {
                    result.push(p);
                }
            }, null);
            return result;
        }

        /// <summary>
        /// Overlay definitions whose view comes back null are skipped, so the result can be shorter
        /// than the definition list.
        /// </summary>
        protected virtual List<IOverlayView> _createOverlayViews()
        {
            List<IOverlayView> overlayViews = new List<IOverlayView>();
            foreach (var overlayDefinition in this._definition._overlayDefinitions())
            {
                var overlayView = _createOverlayView(overlayDefinition);
                if (overlayView != null)
                {
                    overlayViews.push(overlayView);
                }
            }

            return overlayViews;
        }

        /// <summary>
        /// Returns null both for a null definition and for a definition that builds no view.
        /// </summary>
        protected IOverlayView _createOverlayView(IOverlayDefinition overlayDefinition)
        {
            IOverlayView overlayView = null;
            if (overlayDefinition != null)
            {
                overlayView = overlayDefinition._buildOverlayView(this);
                if (overlayView != null)
                {
                    return overlayView;
                }
            }
            return null;
        }

        /// <summary>
        /// The built-in rule builders are tried first. Only when they return null does the option's
        /// type pick a fallback: "DataPoint" gives a point rule and "Group" gives a series rule.
        /// Any other unmatched type and any null option are dropped.
        /// </summary>
        protected virtual List<IConditionalFormattingRule> _createConditionFormattingRules(List<IRuleOption> ruleOptions)
        {
            List<IConditionalFormattingRule> result = new List<IConditionalFormattingRule>();

            foreach (var ruleOption in ruleOptions)
            {
                if (ruleOption == null)
                {
                    continue;
                }

                IConditionalFormattingRule conditionalFormattingRule =
                    _BuildInConditionalFormattingRuleBuilderCollection._defaultBuildInConditionalFormattingRuleBuilders()
                        ._conditionalFormattingRule(ruleOption, this._definition._plotConfigOption.plugins, this._definition._pluginCollection);

                if (conditionalFormattingRule != null)
                {
                    result.push(conditionalFormattingRule);
                }
                else if (ruleOption.type == "DataPoint")
                {
                    result.push(new _PointConditionalFormattingRule(ruleOption, this._definition._plotConfigOption.plugins, this._definition._pluginCollection));
                }
                else if (ruleOption.type == "Group")
                {
                    result.push(new _SeriesConditionalFormattingRule(ruleOption, this._definition._plotConfigOption.plugins,  this._definition._pluginCollection));
                }
            }

            return result;
        }

        public GrapeCity.DataVisualization.Options.ElementType ElementKind
        {
            get
            {
                return ElementType.Plot;
            }
        }

        public IViewModel parent
        {
            get
            {
                return this._getLayoutView();
            }
        }

        public List<IPointModel> points
        {
            get
            {
                // Point views that are not `IPointModel` are filtered out rather than returned as
                // null.
                return this._getPointViews().map(p => p as IPointModel).filter(p => p != null);
            }
        }

        public List<object> items
        {
            get
            {
                // These are the raw data slice items of the data model, not the point views.
                return this._dataModel._dataSlices._items;
            }
        }

        public IPlotOption option
        {
            get
            {
                return this._definition._plotOption;
            }
        }
        public List<IOverlayModel> overlays
        {
            get
            {
                // Reading this property can trigger lazy overlay creation through
                // `_getOverlayViews`.
                return this._getOverlayViews().map(p => p as IOverlayModel).filter(p => p != null);
            }
        }

        public string name
        {
            get
            {
                return this._definition._getType();
            }
        }

        /// <summary>
        /// The setter is private and is used only in the constructor, so the iterator comes from
        /// the definition for the plot's whole life.
        /// </summary>
        public IColorIterator _colorIterator
        {
            get
            {
                return _colorIterator1;
            }
            private set
            {
                this._colorIterator1 = value;
            }
        }

        public IPlotDefinition _getDefinition()
        {
            return this._definition as IPlotDefinition;
        }

        public IPlotListLayoutView _getLayoutView()
        {
            return this._ownerView as IPlotListLayoutView;
        }

        /// <summary>
        /// The lazy path builds only the definition overlays; data label overlays are added only by
        /// `_generateOverlays`.
        /// </summary>
        public List<IOverlayView> _getOverlayViews()
        {
            if (this._overlayViews == null) {
                this._overlayViews = this._createOverlayViews();
            }

            return this._overlayViews;
        }

        /// <summary>
        /// Visits `_getPointViews()` in order and passes the same context to every call; the
        /// callers in this class pass null.
        /// </summary>
        public virtual void _traversePointView<TContext>(ITraverseViewCallBack<IPointView, TContext> callback, TContext context)
        {
            foreach (var item in this._getPointViews())
            {
                callback.Invoke(item, context);
            }
        }

        /**
         * @internal
         */
        public void _applyConditionFormattingRules()
        {
            // The after-hook runs even when the rule list is empty.
            foreach (var conditionFormattingRule in this.conditionFormattingRules_)
            {
                this._applyConditionFormattingRule(conditionFormattingRule);
            }

            this._afterApplyConditionFormattingRules();
        }


        /// <summary>
        /// Resolved through the plot list view, which `_plotListView` finds via the definition's
        /// coordinate system definition.
        /// </summary>
        public ICoordinateSystemView _coordinateSystemView()
        {
            return this._plotListView()._getCoordinateSystemView();
        }

        public override IQueryInterface queryInterface(string name)
        {

            // "IDisplayablePipeLine" hands out the _displayablePipeLine field.
            if ((name == "IDisplayablePipeLine"))
            {
                return this._displayablePipeLine;
            }
            else if (name == "IPlotView" || name == "IPlotModel")
            {
                return this as IQueryInterface;
            }
            return base.queryInterface(name);
        }

        public string _id()
        {
            // Computed once, so a later change in the plot's index or the layout view's id does
            // not change the cached id.
            if (this._identity == null)
            {
                this._identity = this._getLayoutView()._id() + this._createIdentityContent();
            }

            return this._identity;
        }

        /// <summary>
        /// Always false; this base never reports a hit for a point.
        /// </summary>
        public bool _contains(IPoint point)
        {
            return false;
        }

        /// <summary>
        /// Always false at this level.
        /// </summary>
        public bool _cutOff()
        {
            return false;
        }

    }
}
