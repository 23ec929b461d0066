/*
 * Builds and feeds the reference-line overlay of a cartesian plot. While items are built, each
 * group view is cut into data slices, per group or per series. Each slice must pass plot-type,
 * detail-key, value-field and empty-point checks, and each slice that passes gets an item view
 * whose class depends on the axis mode and on which axis carries the value. useData then
 * initializes those item views and sets their value: either aggregated from the slice's x or y
 * values, or one configured value converted through the plot's dimensions. _initializeStyle and
 * useData act only on item views already added by _buildOverlayItemViews.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _ReferenceLineCartesianOverlayView
		: _CartesianOverlayView<ICartesianPlotView, IReferenceLineDefinition>
		, IReferenceLineCartesianOverlayView
		, IEnumerableOverlayModel
		, IOverlayRangeBuilder
	{
		public _ReferenceLineCartesianOverlayView(ICartesianPlotView ownerView, IReferenceLineDefinition definition)
			: base(ownerView, definition)
		{
		}

		public IReferenceLineDefinition _referenceLineOverlayDefinition()
		{
			return _definition;
		}

		/// <summary>
		/// Palette colour is skipped whenever an explicit stroke is set. Otherwise a non-group line
		/// always takes it, and a group line takes it only when legend text is configured.
		/// </summary>
		protected virtual bool _shouldApplyColorFromPalette()
		{
			var option = _referenceLineOverlayDefinition()._option as IReferenceLineOverlayOption;
			if (option.style != null && option.style.stroke != null)
				return false;
			if (!_isGroup())
				return true;
			return option.legendText != null;
		}

		public override void _initializeStyle()
		{
			if (_shouldApplyColorFromPalette())
			{
				foreach (var item in _itemViews())
				{
					item._initializeStyle();
				}
			}
		}

		/// <summary>
		/// A configured value always makes the line non-group, even when detailLevel asks for
		/// Group.
		/// </summary>
		protected bool _isGroup()
		{
			var option = _referenceLineOverlayDefinition()._option as IReferenceLineOverlayOption;
			return option.value == null && option.detailLevel == DetailLevel.Group;
		}

		/// <summary>
		/// Slices at group level in group mode and at series level otherwise; the slicer is also
		/// told whether the line has no configured value.
		/// </summary>
		protected virtual System.Collections.Generic.List<_CartesianOverlayDataSlice> _getDataSlices(ICartesianOverlayGroupView overlayGroupView)
		{
			DetailLevel detailLevel;
			if (_isGroup())
			{
				detailLevel = DetailLevel.Group;
			}
			else
			{
				detailLevel = DetailLevel.Series;
			}
			return new _CartesianOverlayDataSlicer()
				._slice(
					overlayGroupView._getCartesianGroupView(),
					detailLevel,
					(_referenceLineOverlayDefinition()._option as IReferenceLineOverlayOption).value == null
				);
		}

		/// <summary>
		/// Base building runs first; then every slice of every group view is offered to
		/// _createOverlayItemView, which may drop it.
		/// </summary>
		public override void _buildOverlayItemViews()
		{
			base._buildOverlayItemViews();
			foreach (var overlayGroupView in _getGroupViews())
			{
				foreach (var slice in _getDataSlices(overlayGroupView))
				{
					_createOverlayItemView(slice, overlayGroupView);
				}
			}
		}

		/// <summary>
		/// With a field list set, a slice is kept only if its value field appears in that list, and
		/// a slice with no value field is dropped; without a list every slice passes.
		/// </summary>
		protected virtual bool _valueFieldFilter(_CartesianOverlayDataSlice slice, IValueEncodingDefinition valueDefinition)
		{
			var option = _referenceLineOverlayDefinition()._option as IReferenceLineOverlayOption;
			if (option.field != null)
			{
				var valueField = slice._valueField();
				if (valueField == null)
					return false;
				return ArrayExtension.indexOf<string>(option.field, valueField) >= 0;
			}
			return true;
		}

		/// <summary>
		/// Slices without a series view always pass. Otherwise the series' detail value must be
		/// matched by option.detailKey under the policy built from the plot's plugins.
		/// </summary>
		protected virtual bool _sliceDetailKeyFilter(_CartesianOverlayDataSlice slice)
		{
			if (slice._seriesView() != null)
			{
				var option = _referenceLineOverlayDefinition()._option as IReferenceLineOverlayOption;
				var plotDefinition = _ownerView._getDefinition();
				return _BuildInOverlayDetailKeyPolicyBuilderCollection
					._buildInOverlayDetailKeys()
					._overlayDetailKey(plotDefinition._plotConfigOption.plugins, plotDefinition._pluginCollection)
					._containsDetailKey(
						option.detailKey,
						slice._seriesView()._getCartesianSeriesDataModel()._detailValue()
					);
			}
			return true;
		}

		/// <summary>
		/// Checks run cheapest first and each rejection silently skips the slice: text plots get no
		/// reference lines, and slices with no points get no item. The label is always set, even to
		/// null, while the legend text is set only when present; the label layout is injected
		/// before the item joins the list.
		/// </summary>
		protected void _createOverlayItemView(_CartesianOverlayDataSlice slice, ICartesianOverlayGroupView overlayGroupView)
		{
			if (_ownerView is ITextCartesianPlotView)
				return;
			if (!_sliceDetailKeyFilter(slice))
				return;
			IValueEncodingDefinition encodingDefinition = overlayGroupView._getCartesianGroupView()._getCartesianGroupDataModel()._yValueDefinition();
			if (!_valueFieldFilter(slice, encodingDefinition))
				return;
			if (slice._pointViews().Count <= 0)
				return;

			var overlayView = _createItemView((IReferenceLineCartesianOverlayView)this, overlayGroupView, slice);
			if (overlayView == null)
				return;
			overlayView._label(_labelText());
			var legendText = _legendText();
			if (legendText != null)
			{
				overlayView._setLegendText(legendText);
			}
			_injectLabelLayout(overlayView);
			ArrayExtension.push<ICartesianOverlayItemView>(_itemViews(), new ICartesianOverlayItemView[] { overlayView });
		}

		/// <summary>
		/// Cartesian mode always yields the xy item. Radial mode and every other mode both split on
		/// the value axis: a line item when it is the y axis, a circle item otherwise.
		/// </summary>
		private IReferenceLineCartesianOverlayItemView _createItemView(IReferenceLineCartesianOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, _CartesianOverlayDataSlice slice)
		{
			var axisMode = overlayView._getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode();
			if (axisMode == AxisMode.Cartesian)
			{
				return new _ReferenceLineXyCartesianOverlayItemView(overlayView, overlayGroupView, slice);
			}
			if (axisMode == AxisMode.Radial)
			{
				if (_referenceLineValueAxisIsYAxis())
				{
					return new _LineReferenceLineRadialCartesianOverlayItemView(overlayView, overlayGroupView, slice);
				}
				return new _CircleReferenceLineRadialCartesianOverlayItemView(overlayView, overlayGroupView, slice);
			}
			if (_referenceLineValueAxisIsYAxis())
			{
				return new _LineReferenceLinePolygonalCartesianOverlayItemView(overlayView, overlayGroupView, slice);
			}
			return new _CircleReferenceLinePolygonalCartesianOverlayItemView(overlayView, overlayGroupView, slice);
		}

		/// <summary>
		/// Swapped axes flip the answer. For example, axis X with swapAxes true gives true, and
		/// axis Y with swapAxes false gives true. Any axis other than X is handled like Y.
		/// </summary>
		private bool _referenceLineValueAxisIsYAxis()
		{
			var axis = _referenceLineOverlayDefinition()._option.axis;
			var swapAxes = _getDefinition()._plotConfigOption.swapAxes;
			if (axis == AxisType.X)
			{
				return swapAxes;
			}
			return !swapAxes;
		}

		private string _labelText()
		{
			var option = _referenceLineOverlayDefinition()._option as IReferenceLineOverlayOption;
			if (option.label != null)
			{
				return option.label.text;
			}
			return null;
		}

		private string _legendText()
		{
			return _referenceLineOverlayDefinition()._option.legendText;
		}

		/// <summary>
		/// Items are initialized before _updateYValue so that their data update lands on
		/// initialized views.
		/// </summary>
		public override void useData()
		{
			foreach (var item in _itemViews())
			{
				item.initialize();
			}
			_updateYValue();
		}

		private void _injectLabelLayout(IReferenceLineCartesianOverlayItemView itemView)
		{
			if (itemView == null)
				return;
			var plugins = _definition._plotConfigOption.plugins;
			var pluginCollection = _definition._pluginCollection;
			_BuildInReferenceLineLabelLayoutInjectorCollection.defaultBuildInReferenceLineLabelLayoutInjectors().injectReferenceLineLabelLayout(itemView, plugins, pluginCollection);
		}

		/// <summary>
		/// Without a configured value, each item aggregates its own slice: the xs or ys are chosen
		/// by option.axis, nulls are filtered out, and items whose list is null are skipped. A
		/// configured value is converted once and the same number is given to every item.
		/// </summary>
		private void _updateYValue()
		{
			var option = _referenceLineOverlayDefinition()._option as IReferenceLineOverlayOption;
			if (option.value == null)
			{
				foreach (var itemView in _itemViews())
				{
					var refLineItemView = itemView as IReferenceLineCartesianOverlayItemView;
					var data = refLineItemView._slice();
					System.Collections.Generic.List<double?> valueList = null;

					var xyPoints = _extractData(data);
					if (option.axis == AxisType.X)
						valueList = xyPoints.xs;
					else
						valueList = xyPoints.ys;
					if (valueList == null)
						continue;
					refLineItemView._updateData(_ReferenceLineAggregater.aggregate(ArrayExtension.filter<double?>(valueList, (element) =>
					{
						return element.HasValue;
					}), option));
				}
				return;
			}
			var yValue = _convertValueToOrdinalType(option.value, option.axis);
			foreach (var itemView in _itemViews())
			{
				(itemView as IReferenceLineCartesianOverlayItemView)._updateData(yValue);
			}
		}

		protected virtual IXyPoints _extractData(_CartesianOverlayDataSlice slice)
		{
			return _CartesianPointDataExtractor.extract(slice, true, false);
		}

		private double _convertValueToOrdinalType(object value, AxisType axis)
		{
			return invert(_ownerView, value, axis);
		}

		/// <summary>
		/// Each group's x or y dimension may replace matchValue, and later groups see the value
		/// that earlier groups already replaced. In ordinal dimensions, the first entry whose raw
		/// value matches supplies its _value(). Date entries are compared by time: a string option
		/// is parsed by the platform, anything else is cast to double. Other entries use the
		/// data-value equality comparer. For a date-typed field dimension, a string option becomes
		/// its parsed time.
		/// </summary>
		public double invert(ICartesianPlotView plotView, object optionValue, AxisType valueType)
		{
			var matchValue = optionValue;
			foreach (var groupDataModel in plotView._getCartesianPlotDataModel()._groups())
			{
				IDimension dimension = null;
				if (valueType == AxisType.X)
					dimension = groupDataModel._x();
				else if (valueType == AxisType.Y)
					dimension = groupDataModel._y();

				if (dimension is IOrdinalDimension)
				{
					var dimensionValues = (dimension as IOrdinalDimension)._dimensionValues();
					for (var i = 0; i < dimensionValues.Length; i++)
					{
						var dimensionValue = dimensionValues[i];
						var rawValue = dimensionValue.rawValue;
						if (rawValue != null && _DataValueTypeExtension._isDate(rawValue))
						{
							var date = (Date)rawValue;
							double? time = null;
							if (_AnyTypeExtension._isString(optionValue))
								time = _NativeExtension._parseDateByPlatform(_AnyTypeUtility._toStringOrNull(optionValue));
							else
								time = (double)matchValue;
							if (time.HasValue && date.valueOf() == time.Value)
							{
								matchValue = dimensionValue._value();
								break;
							}
						}
						else if (_DataValueTypeEqualityComparer._dataValueTypeEqualityComparer._equalsWith(dimensionValue.rawValue, _DataValueTypeExtension._toDataValueType(matchValue)))
						{
							matchValue = dimensionValue._value();
							break;
						}
					}
				}
				else if (dimension is IDataFieldDimension)
				{
					var fieldDefinition = (dimension as IDataFieldDimension)._getDataFieldDefinition();
					if (fieldDefinition != null
						&& fieldDefinition._dataField._type() == DataType.Date
						&& _AnyTypeExtension._isString(optionValue))
					{
						matchValue = _NativeExtension._parseDateByPlatform(_AnyTypeUtility._toStringOrNull(optionValue));
					}
				}
			}
			// A value already of JS type number goes through _toNumber; anything else, including
			// an unmatched string, goes through ToNumber.
			if (Functions.TypeOf(matchValue) == "number")
				return _AnyTypeExtension._toNumber(matchValue);
			return Functions.ToNumber(matchValue);
		}

		/// <summary>
		/// The item list is sliced before mapping, so the returned models form a separate list from
		/// the internal one.
		/// </summary>
		public System.Collections.Generic.List<IOverlayItemModel> overlayItems => ArrayExtension.map<IOverlayItemModel, ICartesianOverlayItemView>(
			ArrayExtension.slice<ICartesianOverlayItemView>(_itemViews()),
			(element) =>
			{
				return element._toOverlayItemModel();
			});

		public IOverlayRangePolicy buildRangePolicy()
		{
			return new _CartesianReferenceLineOverlayRangePolicy(this);
		}

		/// <summary>
		/// Only "IEnumerableOverlayModel" is answered here, with this view; every other name falls
		/// back to the base lookup.
		/// </summary>
		public override IQueryInterface queryInterface(string name)
		{
			switch (name)
			{
				case "IEnumerableOverlayModel":
					return this;
				default:
					return base.queryInterface(name);
			}
		}
	}
}
