/*
 * Serves as the shared base for Cartesian plot views. The constructor builds a point-view layouter
 * from the plot's plugin options, then builds one group view per data group through the abstract
 * factory that subclasses supply. Conditional formatting rules of type "Group" go only to the
 * group views, and every group gets its finishing pass before the base class runs its own. Axis
 * offsets and the minimum point distance are worked out on first request and cached. The y origin
 * is fitted to the y scale's value domain.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public abstract partial class _BaseCartesianPlotView<TOwnerView, TGroupView, TSeriesView, TPointView> : _BasePlotView<TOwnerView, ICartesianPlotDefinition, ICartesianPlotDataModel, TPointView>, ICartesianPlotView 
		where TOwnerView : IPlotListLayoutView
		where TGroupView : ICartesianGroupView
		where TSeriesView: ICartesianSeriesView
		where TPointView : ICartesianPointView
	{
		private IAxisView _xAxis;
		private IAxisView _yAxis;
		private List<ICartesianPointView> _pointViews = null;
		/// <summary>
		/// Works with the flag below, so a calculated result of null is also cached and not
		/// computed again.
		/// </summary>
		private double? _calculatedMinDistance = null;
		private bool _calculatedMinDistanceFlag = false;
		private IStringFormatting _defaultFormatting = null;
		private IQueryInterface _pointViewLayouterField;
		private double? _cachedValue;
		private double? _xOffset;
		private double? _yOffset;
		protected readonly List<TGroupView> _groupViews;
		private IPoint _cachedPoint;

		public IQueryInterface _pointViewLayouter
		{
			get
			{
				return this._pointViewLayouterField;
			}
			private set
			{
				this._pointViewLayouterField = value;
			}
		}

		public _BaseCartesianPlotView(TOwnerView layoutView, ICartesianPlotDefinition definition, ICartesianPlotDataModel plotData)
			: base(layoutView, definition, plotData)
		{			
			_visualViews = new List<IView>();

			// Chosen by the built-in layout builders from the plot's configured plugins and plugin
			// collection.
			this._pointViewLayouter = _BuildInPointViewLayoutBuilderCollection._defaultBuildInPointViewLayoutBuilders()._viewLayout(this, _getDefinition()._plotConfigOption.plugins, _getDefinition()._pluginCollection);
			// This calls the abstract factory from the base constructor, so the body of the
			// subclass constructor has not yet run when _createCartesianGroupView executes.
			this._groupViews = this._createCartesianGroupViews(plotData);
		}

		protected ClippingMode _getClippingMode()
		{
			return this._definition._plotConfigOption.clippingMode;
		}

		protected abstract TGroupView _createCartesianGroupView(ICartesianGroupDataModel data);
		protected override void _applyConditionFormattingRule(IConditionalFormattingRule rule)
		{
			// Rules of type "Group" are handled only by the group views and never reach the base
			// implementation. All other rule types go to the base.
			if (rule._option.type == "Group")
			{
				//traverse groups
				this._traverseCartesianGroupView(new ITraverseViewCallBack<ICartesianGroupView, ITraverseContext>(
					//each group view.
					delegate (ICartesianGroupView visualView, ITraverseContext context) { visualView._applyConditionFormattingRule(rule); }), null);
				return;
			}
			base._applyConditionFormattingRule(rule);
		}

		protected override void _afterApplyConditionFormattingRules()
		{
			//traverse groups
			this._traverseCartesianGroupView(new ITraverseViewCallBack<ICartesianGroupView, ITraverseContext>(
			//each group view.
			delegate (ICartesianGroupView visualView, ITraverseContext context) { visualView._afterApplyConditionFormattingRules(); }), null);
			// The group views finish first, and only then does the base class run its own
			// finishing pass.
			base._afterApplyConditionFormattingRules();
		}

		List<TGroupView> _createCartesianGroupViews(ICartesianPlotDataModel plotData)
		{
			List<TGroupView> groupViews = new List<TGroupView>();
			foreach (ICartesianGroupDataModel data in plotData._groups())
			{
				TGroupView visualView = _createCartesianGroupView(data);
				// A null from the factory is skipped, so there can be fewer group views than data
				// groups.
				if (visualView != null)
					groupViews.push(visualView);
			}
			return groupViews;
		}

		public ICartesianCoordinateSystemView _cartesianCoordinateSystemView()
		{
			return _getLayoutView()._coordinateSystemView(this._definition.coordinateSystemDefinition) as ICartesianCoordinateSystemView;
		}

		public override IDataLabelsRender _getDataLabelsRender()
		{
			return new _CartesianDataLabelsRender(this);
		}

		public List<IView> _visualViews { get; private set; }

		public double? _getXOffset()
		{
			// The offset is cached only once one is found. When the option is absent, every call
			// reads the options again and returns null.
			if (this._xOffset.HasValue)
				return this._xOffset;
			List<IValueOption> offsetOption = this._definition._plotConfigOption.offset;
			if (offsetOption.Count > 0 && ArrayExtension.@get(offsetOption, 0) != null)
			{
				double offset = ArrayExtension.@get(offsetOption, 0).value;
				// The x offset is clamped to [-1, 1]. For example, 1.5 becomes 1 and -3 becomes
				// -1.
				if (offset > 1)
					offset = 1;
				else if (offset < -1)
					offset = -1;
				this._xOffset = offset;
			}
			return this._xOffset;
		}

		public double? _getYOffset()
		{
			if (this._yOffset.HasValue)
				return this._yOffset;
			List<IValueOption> offsetOption = this._definition._plotConfigOption.offset;
			if (offsetOption.Count > 1 && ArrayExtension.@get(offsetOption, 1) != null)
				this._yOffset = ArrayExtension.@get(offsetOption, 1).value;
			return this._yOffset;
		}

		public double _xMinPadding()
		{
			return _xPadding();
		}

		public double _xMaxPadding()
		{
			return _xPadding();
		}

		protected virtual double _xPadding()
		{
			return 0;
		}

		public virtual bool _swapAxes()
		{
			return this._definition._plotConfigOption.swapAxes;
		}

		public bool _reversed()
		{
			// Reversal is read from the y axis scale model.
			return this._yAxisView()._scaleModel._getReversed();
		}

		public double? _minDistanceInDimensionValues()
		{
			if (this._calculatedMinDistance.HasValue)
				return this._calculatedMinDistance;
			// The calculation has already run and gave null, so that null is returned without
			// running it again.
			if (this._calculatedMinDistanceFlag)
				return this._calculatedMinDistance;
			this._calculatedMinDistance = this._calculateMinDistanceInValues();
			this._calculatedMinDistanceFlag = true;
			return this._calculatedMinDistance;
		}

		protected double _yOrigin()
		{
			IAxisView xAxisView = this._xAxisView();
			IAxisView yAxisView = this._yAxisView();
			double? yOrigin = xAxisView._getDefinition()._option.origin;
			double zeroValue = 0;
			IAxisScale yAxisScale = yAxisView._scaleModel._scale;
			IDataDomain domain = yAxisScale != null ? yAxisScale._valueRange() : null;
			double? min = domain != null ? domain._min : null;
			double? max = domain != null ? domain._max : null;
			// A missing bound counts as 0. The x axis origin is used only if it lies within [min,
			// max]. Otherwise an all-negative domain uses max and an all-positive domain uses min.
			// For example, a domain of [5, 20] with no origin gives 5, a domain of [-10, -2] gives
			// -2, and an origin of 3 in [-10, 10] gives 3.
			if (yOrigin.HasValue
				&& yOrigin.Value >= (min.HasValue ? min.Value : 0)
				&& yOrigin.Value <= (max.HasValue ? max.Value : 0))
				zeroValue = yOrigin.Value;
			else if (max.HasValue && max.Value < 0)
				zeroValue = max.Value;
			else if (min.HasValue && min.Value > 0)
				zeroValue = min.Value;
			// When no case applies, the result is 0, for example for a domain that spans zero with
			// no origin set.
			return zeroValue;
		}
	}
}
