/*
 * Builds the trendline overlays of a Cartesian plot. For each group view of the owner plot, the
 * group's data is cut into slices by the option's detail level. Each slice must pass filters in a
 * fixed order: the plot must not be a text plot, the detail key and value field must match, and
 * the slice must have points. A slice that passes gets an item view whose trendline kind is chosen
 * from the option's type string. Built items go into the shared `_itemViews()` list with a label
 * made from a template, take palette styling only under the rules of
 * `_shouldApplyColorFromPalette`, and are initialized by `useData`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
	public class _CartesianTrendlineOverlayView : _CartesianOverlayView<ICartesianPlotView, ITrendlineDefinition>, ITrendlineCartesianOverlayView, ICartesianOverlayView, IOverlayView, IView, IQueryInterface, IIdentityView, IViewModel, IModel, IEnumerableOverlayModel, IOverlayModel, IOverlayRangeBuilder
	{
		public _CartesianTrendlineOverlayView(ICartesianPlotView ownerView, ITrendlineDefinition definition) : base(ownerView, definition)
		{
		}

		public ITrendlineDefinition _trendlineOverlayDefinition()
		{
			return _definition;
		}

		/// <summary>
		/// True only when the option's detail level is `DetailLevel.Group`.
		/// </summary>
		private bool _isGroupDetailLevel()
		{
			return _definition._option.detailLevel == GrapeCity.DataVisualization.Options.DetailLevel.Group;
		}

		protected override IStyle _createDefaultStyle()
		{
			return _StyleUtility._buildStrokeStyle(default(double?), default, 1, default, default(bool?));
		}

		/// <summary>
		/// An explicit stroke in `option.style` always wins and returns false. Below group detail
		/// level the answer is always true. At group level it is true only when a label template is
		/// set; for example Group level with no stroke and a null label gives false.
		/// </summary>
		protected virtual bool _shouldApplyColorFromPalette()
		{
			var option = _definition._option;
			if (option.style != null && option.style.stroke != null)
			{
				return false;
			}

			if (!_isGroupDetailLevel())
			{
				return true;
			}

			return option.label != null;
		}

		/// <summary>
		/// When the palette does not apply, no item's `_initializeStyle` is called from here.
		/// </summary>
		public override void _initializeStyle()
		{
			if (this._shouldApplyColorFromPalette())
			{
				foreach (var item in this._itemViews())
				{
					item._initializeStyle();
				}
			}
		}

		/// <summary>
		/// Returns null when no label template is set. Otherwise it parses the template with the
		/// default engine and evaluates it against a proxy that exposes the slice's detail key, its
		/// value field and the owner's string formatting. Plugins come from the plot config option
		/// and from the owner definition's plugin collection.
		/// </summary>
		protected virtual string _generateLabel(_CartesianOverlayDataSlice slice)
		{
			string labelTemplate = _definition._option.label;
			if (labelTemplate == null)
			{
				return labelTemplate;
			}

			_TemplateSyntaxEngine engine = _TemplateSyntaxEngine._defaultSyntaxEngine();
			ITemplateSyntaxExpression node = engine.parse(labelTemplate);
			_CartesianTrendlineLabelTextProxy proxy = new _CartesianTrendlineLabelTextProxy(this, slice._detailKey(), slice._valueField(), _ownerView._stringFormatting());
			List<IConfigPluginOption> plugins = _definition._plotConfigOption.plugins;
			string text = engine.evaluate(node, proxy, plugins, _ownerView._getDefinition()._pluginCollection);
			List<string> lines = _toLines(text);
			if (lines == null)
			{
				return labelTemplate;
			}

			// The lines are joined with no separator, so line breaks are dropped: an evaluated
			// text of "a\nb" becomes "ab".
			return lines.join("");
		}

		/// <summary>
		/// A null input gives an empty list, not null. Otherwise the text is split on "\n", and
		/// each line is replaced by the concatenated `value` of the string objects that
		/// `StringObject._parse` returns for it.
		/// </summary>
		protected List<string> _toLines(string str)
		{
			if (str == null)
			{
				return new List<string>();
			}

			List<string> lines = str.split("\n");
			for (int i = 0; i < lines.Count; i++)
			{
				List<IStringObject> strings = StringObject._parse(lines.get(i));
				string newLine = "";
				foreach (var item in strings)
				{
					newLine += item.value;
				}
				lines.set(i, newLine);
			}

			return lines;
		}

		/// <summary>
		/// With no `field` option every slice passes. With a field list, a slice passes only if it
		/// has a value field and that field appears in the list; a slice without a value field is
		/// rejected.
		/// </summary>
		protected virtual bool _valueFieldFilter(_CartesianOverlayDataSlice slice, IValueEncodingDefinition valueDefinition)
		{
			var option = _definition._option;
			if (option.field == null)
			{
				return true;
			}

			var field = slice._valueField();
			if (field == null)
			{
				return false;
			}

			return option.field.indexOf(field) >= 0;
		}

		/// <summary>
		/// A slice with no series view always passes. Otherwise the built-in overlay detail key
		/// policy, selected by the plot's plugins, decides whether `option.detailKey` contains the
		/// series data model's detail value.
		/// </summary>
		protected bool _sliceDetailKeyFilter(_CartesianOverlayDataSlice slice)
		{
			if (slice._seriesView() == null)
			{
				return true;
			}

			var option = _definition._option;
			var plotDefinition = _ownerView._getDefinition();
			return _BuildInOverlayDetailKeyPolicyBuilderCollection._buildInOverlayDetailKeys()
				._overlayDetailKey(plotDefinition._plotConfigOption.plugins, plotDefinition._pluginCollection)
				._containsDetailKey(option.detailKey, slice._seriesView()._getCartesianSeriesDataModel()._detailValue());
		}

		/// <summary>
		/// Each filter returns silently on rejection, so a rejected slice adds no item view. Text
		/// plot owners never get trendline items.
		/// </summary>
		protected virtual void _createOverlayItemView(_CartesianOverlayDataSlice slice, ICartesianOverlayGroupView overlayGroupView)
		{
			if (_ownerView is ITextCartesianPlotView)
			{
				return;
			}
			if (!_sliceDetailKeyFilter(slice))
			{
				return;
			}

			var yDefinition = overlayGroupView._getCartesianGroupView()._getCartesianGroupDataModel()._yValueDefinition();
			if (!_valueFieldFilter(slice, yDefinition))
			{
				return;
			}
			// Slices with zero point views are skipped before any trendline is made.
			if (slice._pointViews().Count <= 0)
			{
				return;
			}

			var itemView = this._createTrendlineItemView(this, overlayGroupView, slice, _trendlineOverlayDefinition()._option);
			// An unrecognized type string yields null from the factory, and nothing is added.
			if (itemView == default)
			{
				return;
			}

			// The label is set before the item joins the shared list.
			itemView._setLabel(_generateLabel(slice));
			_itemViews().push(itemView);
		}

		/// <summary>
		/// Linear, Logarithmic, Exponential, Polynomial, Power and Fourier types build a functional
		/// item view and pass the option's `forecast`. The moving annual total and the simple,
		/// cumulative, weighted and exponential moving average types build a discrete point item
		/// view with no forecast. Each cast expects the option to implement the interface that
		/// matches its type string; a mismatch throws `InvalidCastException`.
		/// </summary>
		private ITrendlineCartesianOverlayItemView _createTrendlineItemView(ITrendlineCartesianOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, _CartesianOverlayDataSlice slice, GrapeCity.DataVisualization.Options.ITrendlineOverlayOption option)
		{
			switch (option.type)
			{
				case "LinearTrendline":
					return new _CartesianFunctionalTrendlineOverlayItemView(overlayView, overlayGroupView, slice, this._createTrendline((ILinearTrendlineOverlayOption)option), ((ILinearTrendlineOverlayOption)option).forecast);
				case "MovingAnnualTotalTrendline":
					return new _CartesianDiscretePointTrendlineOverlayItemView(overlayView, overlayGroupView, slice, this._createTrendline((IMovingAnnualTotalTrendlineOverlayOption)option));
				case "LogarithmicTrendline":
					return new _CartesianFunctionalTrendlineOverlayItemView(overlayView, overlayGroupView, slice, this._createTrendline((ILogarithmicTrendlineOverlayOption)option), ((ILogarithmicTrendlineOverlayOption)option).forecast);
				case "MovingAverageTrendline":
					return new _CartesianDiscretePointTrendlineOverlayItemView(overlayView, overlayGroupView, slice, this._createTrendline((ISimpleMovingAverageTrendlineOverlayOption)option));
				case "ExponentialTrendline":
					return new _CartesianFunctionalTrendlineOverlayItemView(overlayView, overlayGroupView, slice, this._createTrendline((IExponentialTrendlineOverlayOption)option), ((IExponentialTrendlineOverlayOption)option).forecast);
				case "CumulativeMovingAverageTrendline":
					return new _CartesianDiscretePointTrendlineOverlayItemView(overlayView, overlayGroupView, slice, this._createTrendline((ICumulativeMovingAverageTrendlineOverlayOption)option));
				case "PolynomialTrendline":
					return new _CartesianFunctionalTrendlineOverlayItemView(overlayView, overlayGroupView, slice, this._createTrendline((IPolynomialTrendlineOverlayOption)option), ((IPolynomialTrendlineOverlayOption)option).forecast);
				case "WeightedMovingAverageTrendline":
					return new _CartesianDiscretePointTrendlineOverlayItemView(overlayView, overlayGroupView, slice, this._createTrendline((IWeightedMovingAverageTrendlineOverlayOption)option));
				case "ExponentialMovingAverageTrendline":
					return new _CartesianDiscretePointTrendlineOverlayItemView(overlayView, overlayGroupView, slice, this._createTrendline((IExponentialMovingAverageTrendlineOverlayOption)option));
				case "PowerTrendline":
					return new _CartesianFunctionalTrendlineOverlayItemView(overlayView, overlayGroupView, slice, this._createTrendline((IPowerTrendlineOverlayOption)option), ((IPowerTrendlineOverlayOption)option).forecast);
				case "FourierTrendline":
					return new _CartesianFunctionalTrendlineOverlayItemView(overlayView, overlayGroupView, slice, this._createTrendline((IFourierTrendlineOverlayOption)option), ((IFourierTrendlineOverlayOption)option).forecast);
				default:
					return default;
			}
		}

		/// <summary>
		/// Overloads are chosen by the option interface type, and the moving-window kinds pass
		/// `option.period`.
		/// </summary>
		private MovingAnnualTotalTrendline _createTrendline(GrapeCity.DataVisualization.Options.IMovingAnnualTotalTrendlineOverlayOption option)
		{
			return new MovingAnnualTotalTrendline(option.period);
		}

		private CumulativeMovingAverageTrendline _createTrendline(GrapeCity.DataVisualization.Options.ICumulativeMovingAverageTrendlineOverlayOption option)
		{
			return new CumulativeMovingAverageTrendline(option.period);
		}

		private SimpleMovingAverageTrendline _createTrendline(GrapeCity.DataVisualization.Options.ISimpleMovingAverageTrendlineOverlayOption option)
		{
			return new SimpleMovingAverageTrendline(option.period);
		}

		private WeightedMovingAverageTrendline _createTrendline(GrapeCity.DataVisualization.Options.IWeightedMovingAverageTrendlineOverlayOption option)
		{
			return new WeightedMovingAverageTrendline(option.period);
		}

		/// <summary>
		/// The exponential moving average takes nothing from the option.
		/// </summary>
		private ExponentialMovingAverageTrendline _createTrendline(GrapeCity.DataVisualization.Options.IExponentialMovingAverageTrendlineOverlayOption option)
		{
			return new ExponentialMovingAverageTrendline();
		}

		private _PowerTrendline _createTrendline(GrapeCity.DataVisualization.Options.IPowerTrendlineOverlayOption option)
		{
			return new _PowerTrendline();
		}

		private _ExponentialTrendline _createTrendline(GrapeCity.DataVisualization.Options.IExponentialTrendlineOverlayOption option)
		{
			return new _ExponentialTrendline(option.intercept);
		}

		private _LinearTrendline _createTrendline(GrapeCity.DataVisualization.Options.ILinearTrendlineOverlayOption option)
		{
			return new _LinearTrendline(option.intercept);
		}

		/// <summary>
		/// Only `option.order` is passed; the second argument is left at its default.
		/// </summary>
		private _FourierTrendline _createTrendline(GrapeCity.DataVisualization.Options.IFourierTrendlineOverlayOption option)
		{
			return new _FourierTrendline(option.order, default);
		}

		/// <summary>
		/// Polynomial is the only kind that takes both `order` and `intercept`.
		/// </summary>
		private _PolynomialTrendline _createTrendline(GrapeCity.DataVisualization.Options.IPolynomialTrendlineOverlayOption option)
		{
			return new _PolynomialTrendline(option.order, option.intercept);
		}

		private _LogarithmicTrendline _createTrendline(GrapeCity.DataVisualization.Options.ILogarithmicTrendlineOverlayOption option)
		{
			return new _LogarithmicTrendline();
		}

		protected virtual List<_CartesianOverlayDataSlice> _getDataSlices(ICartesianOverlayGroupView overlayGroupView)
		{
			// Slicing follows the trendline option's detail level, so the detail level decides how
			// many slices, and so how many items, each group produces.
			return new _CartesianOverlayDataSlicer()._slice(overlayGroupView._getCartesianGroupView(), _trendlineOverlayDefinition()._option.detailLevel, true);
		}

		public override void _buildOverlayItemViews()
		{
			// The base build runs first; then every slice of every group view is offered to
			// `_createOverlayItemView`.
			base._buildOverlayItemViews();
			foreach (var overlayGroupView in this._getGroupViews())
			{
				foreach (var slice in _getDataSlices(overlayGroupView))
				{
					_createOverlayItemView(slice, overlayGroupView);
				}
			}
		}

		public override void useData()
		{
			// Initializes each item view built so far, in list order.
			this._initializeItemViews();
		}

		private void _initializeItemViews()
		{
			foreach (var itemView in _itemViews())
			{
				itemView.initialize();
			}
		}

		public List<IOverlayItemModel> overlayItems
		{
			get
			{
				// Maps each item view, in build order, to its overlay item model.
				return _itemViews().slice().map(a => a._toOverlayItemModel());
			}
		}

		public IOverlayRangePolicy buildRangePolicy()
		{
			// Each call returns a new range policy bound to this overlay view.
			return new _CartesianTrendlineOverlayRangePolicy(this);
		}

		public override IQueryInterface queryInterface(string name)
		{
			switch (name)
			{
				// Answering with `this` lets callers reach `overlayItems`; every other name goes
				// to the base implementation.
				case "IEnumerableOverlayModel":
					return this;
				default:
					return base.queryInterface(name);
			}
		}
	}
}
