/*
 * Turns path expressions for a cartesian point into displayable value objects. Each resolver
 * removes the first segment from the caller's list and uses it to choose a label ("name"), the
 * point's data ("value") or, for y, the aggregate name. The result is wrapped in a _DataValueInfo
 * that uses the plot view's string formatting. Unknown segments and missing definitions or values
 * yield null, so callers must treat null as "no value". Because the key is taken off the list, the
 * remaining segments can be passed on, as the y range branch does, and getDataValueType supplies
 * the aggregated y value for ordinary points.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text.Json;
	using GrapeCity.DataVisualization;
	using GrapeCity.DataVisualization.Options;
	using GrapeCity.DataVisualization.TypeScript;

	using Array = GrapeCity.DataVisualization.TypeScript.Array;
	public abstract partial class _CartesianPointView : _BasePointView<ICartesianSeriesView>, ICartesianPointView, IPointView, IView, IQueryInterface, IHoverView, IAdornerSelectingView, ISelectingView, IIdentityView, ISupportConditionalFormattingRuleView, IBoundRectangle, IAnimationView, IViewModel, IModel, ICartesianPointModel, IPointModel, IWaterfallPointModel, IQueryShowTooltipModel, IShowTrackerViewModel, IShowViewModel, IQueryShowTrackerViewModel, IQueryShowViewModel<IShowTrackerViewModel>, IPointPathExpressionAdapter, ITemplateProxy, ITokenProxy, IIdentifierProxy, ITextFormatProxy
	{
		#region percentageValue

		/// <summary>
		/// "name" yields the fixed text PercentagePlot and "value" yields the point's percentage;
		/// any other segment leaves b unset and returns null.
		/// </summary>
		private IValue _getPercentageValueInfo(List<string> a)
		{
			IValue b = default;
			string c = default;
			switch (ArrayExtension.shift(a))
			{
				case "name":
					c = "PercentagePlot";
					b = new _DataValueInfo((DataValueType)c, _getCartesianPlotView()._stringFormatting());
					break;

				case "value":
					b = new _DataValueInfo((DataValueType)_getPercentageValue(), _getCartesianPlotView()._stringFormatting());
					break;
			}
			return b;
		}

		#endregion

		#region yValue

		/// <summary>
		/// "name" gives the y encoding's label, "value" gives the point's y data, and "aggregate"
		/// gives the name of the aggregate the y encoding uses.
		/// </summary>
		private IValue _getYValue(List<string> F)
		{
			string key = default;
			string label_1 = default;
			string aggregateString = default;
			_DateRangeValueInfo _dateRangeValueInfo = default;
			_NumberRangeValueInfo _numberRangeValueInfo = default;
			double? value_1 = default;
			DataValueType dataValueType = default;
			IAggregateValueEncodingDefinition aggregateValue = default;
			IXyValueEncodingDefinition xyValue = default;
			Aggregate? aggregate = default;
			IValueEncodingDefinition _yValueDefinition_1 = default;
			ICartesianPointDataModel cartesianPointDataModel = default;
			IRangeValuePointDataModel rangeValuePointDataModel = default;

			key = ArrayExtension.shift(F);
			// This is looked up once so that "name" and "aggregate" can share it; both return null
			// when the group has no y encoding.
			_yValueDefinition_1 = _getCartesianSeriesView()._getCartesianGroupView()._getCartesianGroupDataModel()._yValueDefinition();
			switch (key)
			{
				case "name":
					if (_yValueDefinition_1 == null)
						return null;
					label_1 = _yValueDefinition_1._getLabel();
					if (label_1 == null)
						return null;
					return new _DataValueInfo((DataValueType)label_1, _getCartesianPlotView()._stringFormatting());

				case "value":
					cartesianPointDataModel = _getCartesianPointDataModel();
					// Range points are handled before ordinary values. Both bounds must be dates
					// or both must be numbers; a date lower bound with a number upper bound, for
					// example, returns null.
					if (cartesianPointDataModel is IRangeValuePointDataModel)
					{
						rangeValuePointDataModel = cartesianPointDataModel as IRangeValuePointDataModel;
						if (_DataValueTypeExtension._isDate(rangeValuePointDataModel.lower) && _DataValueTypeExtension._isDate(rangeValuePointDataModel.upper))
						{
							_dateRangeValueInfo = new _DateRangeValueInfo((Date)rangeValuePointDataModel.lower, (Date)rangeValuePointDataModel.upper, _getCartesianPlotView()._stringFormatting());
							// With no segments left after the key, the whole range object is
							// returned; otherwise the remaining segments select a member of it
							// through _getValueByPath.
							if (F == null || F.Count <= 0)
								return _dateRangeValueInfo;
							return new _DataValueInfo((DataValueType)(Date)_getValueByPath(_dateRangeValueInfo, F), _getCartesianPlotView()._stringFormatting());
						}
						if (_DataValueTypeExtension._isNumber(rangeValuePointDataModel.lower) && _DataValueTypeExtension._isNumber(rangeValuePointDataModel.upper))
						{
							_numberRangeValueInfo = new _NumberRangeValueInfo((double?)rangeValuePointDataModel.lower, (double?)rangeValuePointDataModel.upper, _getCartesianPlotView()._stringFormatting());
							if (F == null || F.Count <= 0)
								return _numberRangeValueInfo;
							// For example, with bounds 3 and 7 and one remaining segment, whatever
							// _getValueByPath picks from the range is wrapped; a null pick returns
							// null rather than an empty value.
							value_1 = (double?)_getValueByPath(_numberRangeValueInfo, F);
							if (!value_1.HasValue)
								return null;
							return new _DataValueInfo((DataValueType)value_1, _getCartesianPlotView()._stringFormatting());
						}
						return null;
					}
					// Non-range points compute their value from the y encoding through
					// getDataValueType, which returns null for an encoding that is neither xy nor
					// aggregate.
					dataValueType = getDataValueType(_getCartesianSeriesView()._getCartesianGroupView()._getCartesianGroupDataModel()._yValueDefinition(), this);
					if (dataValueType != null)
						return new _DataValueInfo(dataValueType, _getCartesianPlotView()._stringFormatting());
					return null;

				case "aggregate":
					if (_yValueDefinition_1 == null)
						return null;
					// An aggregate encoding's aggregate is optional, so an unset one returns null;
					// the xy branch below passes its aggregate directly to the string conversion.
					aggregateValue = _yValueDefinition_1 as IAggregateValueEncodingDefinition;
					if (aggregateValue != null)
					{
						aggregate = aggregateValue._getAggregate();
						if (!aggregate.HasValue)
							return null;
						aggregateString = _CastExtension.toAggregateString(aggregate.Value);
						if (aggregateString == null)
							return null;
						return new _DataValueInfo((DataValueType)aggregateString, _getCartesianPlotView()._stringFormatting());
					}
					xyValue = _yValueDefinition_1 as IXyValueEncodingDefinition;
					if (xyValue == null)
						return null;
					aggregateString = _CastExtension.toAggregateString(xyValue._getAggregate());
					if (aggregateString == null)
						return null;
					return new _DataValueInfo((DataValueType)aggregateString, _getCartesianPlotView()._stringFormatting());
			}
			// Reached for any key other than the three handled above.
			return null;
		}

		#endregion

		#region xValue

		/// <summary>
		/// Works like the y resolver but without range or aggregate support: "value" uses the
		/// parameterless _getXValue() overload for the point's own x value.
		/// </summary>
		private IValue _getXValue(List<string> Seg)
		{
			IValue result = default;
			string label_1 = default;
			IValueEncodingDefinition xValueDefinition_1 = default;
			DataValueType xValue_1 = default;
			switch (ArrayExtension.shift(Seg))
			{
				case "name":
					xValueDefinition_1 = _getCartesianSeriesView()._getCartesianGroupView()._getCartesianGroupDataModel()._xValueDefinition();
					if (xValueDefinition_1 != null)
					{
						label_1 = xValueDefinition_1._getLabel();
						if (label_1 != null)
							result = new _DataValueInfo((DataValueType)label_1, _getCartesianPlotView()._stringFormatting());
					}
					break;

				case "value":
					xValue_1 = _getXValue();
					if (xValue_1 != null)
						result = new _DataValueInfo(xValue_1, _getCartesianPlotView()._stringFormatting());
					break;
			}
			return result;
		}

		#endregion

		#region xRange

		/// <summary>
		/// Resolves one field of a category x axis whose encoding lists several data fields; b is
		/// the field index.
		/// </summary>
		private IValue _getXRange(List<string> a, double? b)
		{
			IValue _valueInfo = default;
			IValueEncodingDefinition _valueDef = default;
			List<IDataFieldDefinition> _dataFieldDefinitions = default;
			string _label_1 = default;
			DataValueType dataValueType = default;
			string key = default;

			// The key is taken before the checks below, so the segment is consumed even when the
			// method returns null.
			key = ArrayExtension.shift(a);
			if (!(_getCartesianSeriesView()._getCartesianGroupView()._getCartesianGroupDataModel()._x() is ICategoryDimension))
				return null;
			// A missing index selects the first field.
			if (!b.HasValue)
				b = 0d;

			_valueDef = _getCartesianSeriesView()._getCartesianGroupView()._getCartesianGroupDataModel()._xValueDefinition();
			if (!(_valueDef is ICartesianCategoryEncodingDefinition))
				return null;
			_dataFieldDefinitions = (_valueDef as ICartesianCategoryEncodingDefinition)._dataFieldDefinitions;
			if (_dataFieldDefinitions == null)
				return null;
			// The index must lie in [0, count); with two fields, b = 2 or b = -1 returns null,
			// while b = 1 selects the second field.
			if (!(b >= 0d) || !(b < _dataFieldDefinitions.Count))
				return null;

			switch (key)
			{
				case "name":
					_label_1 = ArrayExtension.get(_dataFieldDefinitions, b)._label;
					if (_label_1 != null)
						_valueInfo = new _DataValueInfo((DataValueType)_label_1, _getCartesianPlotView()._stringFormatting());
					break;

				case "value":
					// The field's value for this point is read with the List aggregate, not with
					// an aggregate from the encoding.
					dataValueType = _getAggregateValue(ArrayExtension.get(_dataFieldDefinitions, b)._dataField, Aggregate.List, default(int?));
					if (dataValueType != null)
						_valueInfo = new _DataValueInfo(dataValueType, _getCartesianPlotView()._stringFormatting());
					break;
			}
			return _valueInfo;
		}

		#endregion

		#region detailValue

		/// <summary>
		/// "name" gives the label of the detail's data field definition and "value" gives the
		/// detail key; a point without a detail or detail definition returns null for every key.
		/// </summary>
		private IValue _getDetailValue(List<string> a)
		{
			IDetailValue detail = default;
			string label_1 = default;
			DataValueType detailKey = default;
			string key = default;

			key = ArrayExtension.shift(a);
			detail = _getDetail();
			if (detail == null || detail._definition() == null)
				return null;

			switch (key)
			{
				case "name":
					label_1 = detail._definition()._dataFieldDefinition._label;
					if (label_1 != null)
						return new _DataValueInfo((DataValueType)label_1, _getCartesianPlotView()._stringFormatting());
					break;

				case "value":
					detailKey = detail._key();
					if (detailKey != null)
						return new _DataValueInfo(detailKey, _getCartesianPlotView()._stringFormatting());
					break;
			}
			return null;
		}

		#endregion

		#region dataValueType

		/// <summary>
		/// The xy check comes first, so a definition implementing both interfaces uses the xy
		/// aggregate, wrapped into a nullable. The aggregate branch passes its possibly unset
		/// aggregate unchanged, and any other definition, including null, returns null.
		/// </summary>
		private DataValueType getDataValueType(IValueEncodingDefinition a, IPointView b)
		{
			DataValueType result = null;
			IXyValueEncodingDefinition xyValue = default;
			IAggregateValueEncodingDefinition aggregateValue = default;
			if (a is IXyValueEncodingDefinition)
			{
				xyValue = a as IXyValueEncodingDefinition;
				result = b._getAggregateValue(xyValue._getDataFieldDefinition()._dataField, new Aggregate?(xyValue._getAggregate()), default(int?));
			}
			else if (a is IAggregateValueEncodingDefinition)
			{
				aggregateValue = a as IAggregateValueEncodingDefinition;
				result = b._getAggregateValue(aggregateValue._getDataFieldDefinition()._dataField, aggregateValue._getAggregate(), default(int?));
			}
			return result;
		}

		#endregion
	}
}
