/*
 * Serves as the shared base for one plot inside a chart's plot list layout. It keeps the plot's
 * definition and data model, builds its conditional formatting rules once in the constructor, and
 * holds a list of overlay views that is created on first use or rebuilt on request. During
 * _layoutData, each point view's layout list lays out its data first, then the coordinate system
 * hooks run, and after attachment the formatting rules are applied to the point views and the
 * overlays take the data. Drawing runs the base draw and then flushes the displayable pipeline.
 * The same object is also exposed as the plot model through its properties and queryInterface.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using System;
	using System.Collections.Generic;
	using GrapeCity.DataVisualization.TypeScript;
	using GrapeCity.DataVisualization.Drawing;
	using GrapeCity.DataVisualization.Options;
	

	/// <summary>
	/// Subclasses supply the point views and the drawing; this class sequences layout, formatting,
	/// overlays and querying around them.
	/// </summary>
	public abstract class _BasePlotView<TOwnerView, TDefinition, TPlotDataModel, TPointView> : _BaseView<TOwnerView>, IPlotView, IView, IQueryInterface, IIdentityView, IViewModel, IModel, IPlotModel, IDisplayable where TOwnerView : IPlotListLayoutView where TDefinition : IPlotDefinition where TPlotDataModel : IPlotDataModel where TPointView : IPointView
	{
		/// <summary>
		/// Holds Rect.ReadOnlyRect until _layoutContent stores the rectangle given during layout.
		/// </summary>
		private IRectangle _rect;
		/// <summary>
		/// Stays null until _getOverlayViews or _generateOverlays assigns it.
		/// </summary>
		private List<IOverlayView> _overlays;
		/// <summary>
		/// Filled once in the constructor and applied in list order by
		/// _applyConditionFormattingRules.
		/// </summary>
		private readonly List<IConditionalFormattingRule> _conditionalFormattingRules;
		protected DisplayablePipeLine _displayablePipeLine;
		protected readonly TDefinition _definition;
		protected readonly TPlotDataModel _dataModel;


		public abstract List<IPointView> _getPointViews();
		public abstract bool _hasSelectedPointView();

		
		
		
		
		
		public _BasePlotView(TOwnerView layoutView, TDefinition definition, TPlotDataModel plotData) : base(layoutView)
		{
			this._definition = definition;
			this._dataModel = plotData;
			// The definition must already be assigned here, because building the rules reads the
			// plugins and plugin collection from this._definition.
			this._conditionalFormattingRules = this._createConditionFormattingRules(definition._plotConfigOption.rules);

			this._colorIterator = definition.colorIterator();

			this._rect = Rect.ReadOnlyRect;
			this._displayablePipeLine = new DisplayablePipeLine(this);
		}

		protected string _createIdentityContent()
		{
			// The plot's position among the layout's plot views is joined to its data model type
			// and hashed. Two plots of the same type therefore get different content as long as
			// their positions differ.
			var index = this._getLayoutView()._findAllPlotViews().indexOf(this);
			var content = this._getDefinition()._getDataModelType() + index.toString();
			return _Util.HashCode("plot" + content);
		}

		protected virtual void _applyConditionFormattingRule(IConditionalFormattingRule rule)
		{
			// Only rules of type "DataPoint" are passed to every point view; here any other type
			// is ignored unless a subclass overrides this.
			if (rule._option.type == "DataPoint")
			{
				this._traversePointView(new ITraverseViewCallBack<IPointView, ITraverseContext>((a, b) => a._applyConditionFormattingRule(rule)), null);
			}
		}

		protected virtual void _afterApplyConditionFormattingRules()
		{
			// Runs once for each point view after all rules have been applied, not once per rule.
			this._traversePointView(new ITraverseViewCallBack<IPointView, ITraverseContext>((a, b) => a._afterApplyConditionFormattingRules()), null);
		}

		public IRectangle _rectangle()
		{
			return this._rect;
		}

		protected void _updateRectangle(IRectangle value)
		{
			this._rect = value;
		}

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
			return this._getLayoutView()._coordinateSystemView(_definition.coordinateSystemDefinition)._getPlotListView();
		}

		public List<IPointView> _filterPointViews()
		{
			// Returns the point views whose _isFiltered is false, keeping their original order.
			return this._getPointViews().filter(a => !a._isFiltered());
		}

		public virtual List<IAdornerSelectingView> _getAdornerSelectingViews()
		{
			var views = new List<IAdornerSelectingView>();
			foreach (var view in this._filterPointViews())
			{
				// A point must be both selected and visible to get a selection adorner.
				if (view._isSelected() && view._isVisible())
				{
					views.push(view);
				}
			}

			return views;
		}

		public IDataLabelOption _dataPointDataLabelOption()
		{
			var definition = this._definition;
			// Returns the option of the first data label definition scoped to "DataPoint", or null
			// if there is none.
			foreach (var label in definition._dataLabelDefinitions())
			{
				if (label._getDataLabelOption().scope == "DataPoint")
				{
					return label._getDataLabelOption();
				}
			}

			return null;
		}

		public virtual IPlotConfigTooltipOption _dataPointTooltipOption()
		{
			// Returns the first tooltip entry in the plot config with scope "DataPoint", or null.
			foreach (var tooltip in this.option.config.tooltip)
			{
				if (tooltip.scope == "DataPoint")
				{
					return tooltip;
				}
			}

			return null;
		}

		public IDataLabelDefinition _textDefinition()
		{
			var definition = this._definition;
			foreach (var label in definition._dataLabelDefinitions())
			{
				if (label._getDataLabelOption().scope == "DataPoint")
				{
					return label;
				}
			}

			return null;
		}

		protected override string _getClassName()
		{
			return "gcdv-plot";
		}

		protected virtual void _attachCoordinateSystem(List<IAxisOption> axisOptions)
		{
		}

		public virtual void _layoutData()
		{
			// Point views that have a layout list lay out their data before the coordinate system
			// is attached; views without one are skipped.
			this._traversePointView(new ITraverseViewCallBack<IPointView, ITraverseContext>((a, b) => {
				if (a._pointLayoutListView() != null)
				{
					a._pointLayoutListView()._layoutData();
				}
			}), null);

			// The before and after hooks surround attachment, so formatting and overlay data run
			// only after the axes are attached.
			this._beforeAttachCoordinateSystem();
			this._attachCoordinateSystem(this._definition._axisOptions);
			this._afterAttachCoordinateSystem();
		}

		protected virtual void _beforeAttachCoordinateSystem()
		{
		}

		protected virtual void _afterAttachCoordinateSystem()
		{
			// Formatting rules are applied before overlays read the data.
			this._applyConditionFormattingRules();

			foreach (var overlay in this._getOverlayViews())
			{
				overlay.useData();
			}
		}

		public void _generateOverlays()
		{
			// Replaces any existing overlay list. It must be assigned before
			// _prepareDataLabelOverlay, which appends data label overlays to this list.
			this._overlays = this._createOverlayViews();

			this._prepareDataLabelOverlay();

			foreach (var overlay in this._getOverlayViews())
			{
				overlay._buildOverlayItemViews();
			}
		}

		protected virtual void _prepareDataLabelOverlay()
		{
			IOverlayView overlay = null;
			var definition = this._definition;

			foreach (var label in definition._dataLabelDefinitions())
			{
				// Labels whose overlay comes back null are skipped.
				overlay = label._buildOverlayView(this);
				if (overlay == null)
					continue;

				this._overlays.push(overlay);
			}
		}

		public virtual IDataLabelsRender _getDataLabelsRender()
		{
			// Uses the overlapping-labels setting from the "DataPoint" scoped data label option.
			return new _DataLabelsRender(this._dataPointDataLabelOption().overlappingLabels);
		}

		protected virtual void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
		{
			this._updateRectangle(rectangle);
		}

		protected override void _drawView(IRender render, IRenderContext context)
		{
			base._drawView(render, context);

			// The pipeline is flushed after the base draw has run.
			this._displayablePipeLine._flush(render, context);
		}

		public abstract void _draw(IRender render, IRenderContext context);

		public virtual List<IPointView> _query(string condition)
		{
			List<IPointView> views = new List<IPointView>();
			// Builds a rule from the condition text and the plugin collection, then returns every
			// point view it evaluates true for, in traversal order; the result is an empty list
			// when none match.
			var pointRule = new _VectorConditionalRule(condition, this._definition._pluginCollection);
			this._traversePointView(new ITraverseViewCallBack<IPointView, ITraverseContext>((a, b) => {
				if (pointRule.evaluate(a))
				{
					views.push(a);
				}
			}), null);

			return views;
		}

		protected virtual List<IOverlayView> _createOverlayViews()
		{
			var views = new List<IOverlayView>();
			foreach (var overlayDefinition in this._definition._overlayDefinitions())
			{
				var view = this._createOverlayView(overlayDefinition);
				if (view != null)
				{
					views.push(view);
				}
			}

			return views;
		}

		protected IOverlayView _createOverlayView(IOverlayDefinition overlayDefinition)
		{
			// A null definition, or a definition that builds no view, gives null, which
			// _createOverlayViews then drops.
			if (overlayDefinition != null)
			{
				var view = overlayDefinition._buildOverlayView(this);
				if (view != null)
				{
					return view;
				}
			}

			return null;
		}

		protected virtual List<IConditionalFormattingRule> _createConditionFormattingRules(List<IRuleOption> ruleOptions)
		{
			var rules = new List<IConditionalFormattingRule>();
			foreach (var item in ruleOptions)
			{
				if (item == null)
					continue;

				// The built-in builders are tried first. If none returns a rule, "Group" items
				// become series rules and "DataPoint" items become point rules; items of any other
				// type are dropped, as are null items.
				var rule = _BuildInConditionalFormattingRuleBuilderCollection._defaultBuildInConditionalFormattingRuleBuilders()._conditionalFormattingRule(item, this._definition._plotConfigOption.plugins, this._definition._pluginCollection);
				if (rule != null)
				{
					rules.push(rule);
				}
				else if (item.type == "Group")
				{
					rules.push(new _SeriesConditionalFormattingRule(item, this._definition._plotConfigOption.plugins, this._definition._pluginCollection));
				}
				else if (item.type == "DataPoint")
				{
					rules.push(new _PointConditionalFormattingRule(item, this._definition._plotConfigOption.plugins, this._definition._pluginCollection));
				}
			}

			return rules;
		}

		public GrapeCity.DataVisualization.Options.ElementType type => GrapeCity.DataVisualization.Options.ElementType.Plot;

		public IViewModel parent => this._getLayoutView();

		/// <summary>
		/// Point views that are not IPointModel are left out of the result.
		/// </summary>
		public List<IPointModel> points => this._getPointViews().map(a => a as IPointModel).filter(a => a != null);

		public List<object> items => this._dataModel._dataSlices._items;

		public GrapeCity.DataVisualization.Options.IPlotOption option => this._definition._plotOption;

		public List<IOverlayModel> overlays => this._getOverlayViews().map(a => a as IOverlayModel).filter(a => a != null);

		public string name => this._definition._getType();

		public IColorIterator _colorIterator { get; private set; }

		public IPlotDefinition _getDefinition()
		{
			return this._definition as IPlotDefinition;
		}

		public IPlotListLayoutView _getLayoutView() { return this._ownerView as IPlotListLayoutView; }

		public List<IOverlayView> _getOverlayViews()
		{
			// The first call builds overlays from the definition only; data label overlays are
			// added only by _generateOverlays.
			if (this._overlays == null)
			{
				this._overlays = this._createOverlayViews();
			}

			return this._overlays;
		}

		public virtual void _traversePointView<TContext>(ITraverseViewCallBack<IPointView, TContext> callback, TContext context)
		{
			// Visits point views in the order _getPointViews returns them and passes the same
			// context to each call.
			foreach (var view in this._getPointViews())
			{
				callback(view, context);
			}
		}

		public void _applyConditionFormattingRules()
		{
			foreach (var rule in this._conditionalFormattingRules)
			{
				this._applyConditionFormattingRule(rule);
			}

			this._afterApplyConditionFormattingRules();
		}

		public ICoordinateSystemView _coordinateSystemView()
		{
			return this._plotListView()._getCoordinateSystemView();
		}

		public override IQueryInterface queryInterface(string name)
		{
			// "IDisplayablePipeLine" resolves to the pipeline, and "IPlotView" or "IPlotModel"
			// resolve to this view; other names go to the base.
			if (name == ("IDisplayablePipeLine"))
			{
				return this._displayablePipeLine as IQueryInterface;
			}

			if (name == "IPlotView" || name == "IPlotModel")
			{
				return this;
			}

			return base.queryInterface(name);
		}


		private string _id_;
		public string _id()
		{
			// The id is computed once from the layout's id and the identity content, then cached,
			// so a later change in plot order does not alter it.
			if (this._id_ == null)
			{
				var layoutView = this._getLayoutView();
				this._id_ = layoutView._id() + this._createIdentityContent();
			}

			return this._id_;
		}

		public bool _contains(IPoint point)
		{
			// Returns false for every point.
			return false;
		}

		public bool _cutOff()
		{
			return false;
		}
	}
}
