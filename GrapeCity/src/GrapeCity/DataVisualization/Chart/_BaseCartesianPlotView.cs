/*
 * Base view for a Cartesian plot. At construction it builds a point-view layouter from the
 * built-in layout builders plus the plot's plugins, and one group view per data group. Group-type
 * conditional formatting rules go to every group view, and all other rules go to the base class.
 * The x and y offsets and the minimum point distance are read lazily and kept in fields. The y
 * origin is picked by checking the x axis origin option against the y scale's value range.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public abstract partial class _BaseCartesianPlotView<TOwnerView, TGroupView, TSeriesView, TPointView> :
		_BasePlotView<TOwnerView, ICartesianPlotDefinition, ICartesianPlotDataModel, TPointView>,
		ICartesianPlotView
		where TOwnerView : IPlotListLayoutView
		where TGroupView : ICartesianGroupView
		where TSeriesView : ICartesianSeriesView
		where TPointView : ICartesianPointView
	{
		private IAxisView horizontalAxis;
		private IAxisView verticalAxis;
		private List<ICartesianPointView> cachedPointViews;
		private double? cachedMinDistance;
		/// <summary>
		/// Separate flag because the computed distance may itself be null; without it a null result
		/// would be recalculated on every call.
		/// </summary>
		private bool minDistanceCached;
		private IStringFormatting cachedStringFormatting;
		private IQueryInterface pointViewLayouter;
		private double? cachedBaseLine;
		private double? xOffset;
		private double? yOffset;
		/// <summary>
		/// Same order as the data model's groups, minus any groups the factory returned null for.
		/// </summary>
		protected readonly List<TGroupView> _groupViews;
		private List<IView> visualViewList;
		private IPoint center;

		protected abstract TGroupView _createCartesianGroupView(ICartesianGroupDataModel data);

		public IQueryInterface _pointViewLayouter
		{
			get { return this.pointViewLayouter; }
			private set { this.pointViewLayouter = value; }
		}

		public _BaseCartesianPlotView(TOwnerView layoutView, ICartesianPlotDefinition definition, ICartesianPlotDataModel plotData)
			: base(layoutView, definition, plotData)
		{
			this.minDistanceCached = false;
			this.cachedStringFormatting = null;
			this.cachedPointViews = null;
			this._visualViews = new List<IView>();
			this.cachedMinDistance = null;
			this.cachedBaseLine = null;
			this.xOffset = null;
			this.yOffset = null;
			// Combines the default built-in layout builders with the plugins from the plot config
			// option and the definition's plugin collection.
			this._pointViewLayouter = _BuildInPointViewLayoutBuilderCollection._defaultBuildInPointViewLayoutBuilders()._viewLayout(this, _getDefinition()._plotConfigOption.plugins, _getDefinition()._pluginCollection);
			this._groupViews = this.CreateGroupViews(plotData);
		}

		protected ClippingMode _getClippingMode()
		{
			return _definition._plotConfigOption.clippingMode;
		}
		
		protected override void _applyConditionFormattingRule(IConditionalFormattingRule rule)
		{
			// Only rules whose option type is exactly "Group" reach the group views.
			if (rule._option.type == "Group")
			{
				this._traverseCartesianGroupView<ITraverseContext>((group, context) =>
				{
					group._apply(rule);
				}, null);
			}
			else
				base._applyConditionFormattingRule(rule);
		}
		protected override void _afterApplyConditionFormattingRules()
		{
			this._traverseCartesianGroupView<ITraverseContext>((group, context) =>
			{
				group._internalAfterApplyConditionFormattingRules();
			}, null);
			// Group views finish their after-pass before the base class runs its own.
			base._afterApplyConditionFormattingRules();
		}

		private List<TGroupView> CreateGroupViews(ICartesianPlotDataModel data)
		{
			TGroupView groupView = default(TGroupView);
			var list = new List<TGroupView>();
			foreach (var g in data._groups())
			{
				groupView = this._createCartesianGroupView(g);
				if (groupView != null)
					list.push(groupView);
			}
			return list;
		}

		public ICartesianCoordinateSystemView _cartesianCoordinateSystemView()
		{
			return _getLayoutView()._coordinateSystemView(_definition.coordinateSystemDefinition) as ICartesianCoordinateSystemView;
		}

		public override IDataLabelsRender _getDataLabelsRender()
		{
			return new _CartesianDataLabelsRender(this);
		}

		public List<IView> _visualViews
		{
			get { return this.visualViewList; }
			private set { this.visualViewList = value; }
		}

		/// <summary>
		/// Clamped to [-1, 1], so 1.5 becomes 1 and -3 becomes -1. If there is no first offset
		/// entry, nothing is cached, the option is read again on the next call, and the result is
		/// null.
		/// </summary>
		public double? _getXOffset()
		{
			if (this.xOffset == null)
			{
				var offset = _definition._plotConfigOption.offset;
				if (offset.Count > 0 && offset[0] != null)
				{
					double v = offset[0].value;
					if (v > 1)
						v = 1;
					else if (v < -1)
						v = -1;
					this.xOffset = v;
				}
			}
			return xOffset;
		}

		/// <summary>
		/// Unlike the x offset, this value is not clamped, so 2.5 is returned as 2.5.
		/// </summary>
		public double? _getYOffset()
		{
			if (yOffset == null)
			{
				var offset = _definition._plotConfigOption.offset;
				if (offset.Count > 1 && offset[1] != null)
					yOffset = offset[1].value;
			}
			return yOffset;
		}

		/// <summary>
		/// Min and max padding share the same value, which is 0 unless a subclass overrides the
		/// padding.
		/// </summary>
		public double _xMinPadding()
		{
			return this._xPadding();
		}

		public double _xMaxPadding()
		{
			return this._xPadding();
		}

		protected virtual double _xPadding()
		{
			return 0;
		}

		public virtual bool _swapAxes()
		{
			return _definition._plotConfigOption.swapAxes;
		}

		/// <summary>
		/// Reversal comes from the y axis scale model, not from this plot's options.
		/// </summary>
		public bool _reversed()
		{
			return _yAxisView()._scaleModel._getReversed();
		}

		public double? _minDistanceInDimensionValues()
		{
			if (cachedMinDistance == null && !minDistanceCached)
			{
				this.cachedMinDistance = this._calculateMinDistanceInValues();
				minDistanceCached = true;
			}
			return this.cachedMinDistance;
		}

		/// <summary>
		/// Uses the x axis origin if it lies within the y value range. Otherwise an all-negative
		/// range gives its max, and an all-positive range gives its min. For example, a range of
		/// 5..20 with no origin gives 5, a range of -10..-2 gives -2, and a range of -3..8 gives 0.
		/// </summary>
		protected double _yOrigin()
		{
			var xAxis = this._xAxisView();
			var yAxis = this._yAxisView();
			var origin = xAxis._getDefinition()._option.origin;
			double value = 0;
			var scale = yAxis._scaleModel._scale;
			IDataDomain valueRange = scale?._valueRange();

			double? min = null, max = null;

			if (valueRange != null)
			{
				min = valueRange._min;
				max = valueRange._max;
			}

			// A missing bound counts as 0, so with no value range only an origin of 0 passes the
			// range check.
			double lowerBound = min.HasValue ? min.Value : 0;
			double upperBound = max.HasValue ? max.Value : 0;

			if (origin.HasValue && origin.Value >= lowerBound && origin.Value <= upperBound)
			{
				value = origin.Value;
			}
			else if (max.HasValue && max.Value < 0)
			{
				value = max.Value;
			}
			else if (min.HasValue && min.Value > 0)
			{
				value = min.Value;
			}
			return value;
		}
	}
}
