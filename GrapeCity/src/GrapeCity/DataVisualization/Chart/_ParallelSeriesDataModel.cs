/*
 * Builds the series layer of a parallel plot: each series owns a set of data slices and produces
 * one point per category axis of its plot. Points are created lazily on first request and cached.
 * For each category, the series narrows its slices to that category's slices, drops rows whose
 * category field is null when the value encoding asks for it, and aggregates what remains.
 * Subclasses choose only the aggregate. A series style is matched once at construction from the
 * plot configuration, using the value identifier and the detail key.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseParallelSeriesDataModel<TValueDefinition> : _SeriesDataModel, IParallelSeriesDataModel where TValueDefinition : IValueEncodingDefinition
    {
        private readonly IParallelPlotDataModel _plot;
        /// <summary>
        /// Stays null until the first call to _getParallelPoints, which fills it and reuses it
        /// afterwards.
        /// </summary>
        private IParallelPointDataModel[] _parallelPoints;
        private readonly IDetailValue _detailValue;
        /// <summary>
        /// Starts as null; it is only set from outside through _setGradientColorScale.
        /// </summary>
        private ILinearGradientColorScale _gradientColorScale;

        private readonly ISeriesStyleOption _seriesStyle;
        protected readonly TValueDefinition _valueDefinition;

        /// <summary>
        /// Supplies the aggregate that _createPoints applies to each category's slices.
        /// </summary>
        protected abstract Aggregate _getValueAggregate();

        public _BaseParallelSeriesDataModel(
            IParallelPlotDataModel plot,
            IDataSlices dataSlices,
            TValueDefinition valueDefinition,
            IDetailValue detailValue) : base(plot, dataSlices)
        {
            _detailValue = detailValue;
            _plot = plot;
            _valueDefinition = valueDefinition;
            _gradientColorScale = null;
            // Must run after _valueDefinition is assigned, since _findSeriesStyle reads its
            // identifier.
            _seriesStyle = _findSeriesStyle(plot._definition()._plotConfigOption.seriesStyles, detailValue);
        }

        /// <summary>
        /// Returns a clone of the first style whose valueField equals the value identifier and
        /// whose key matches the detail key, so edits to the result do not touch the configured
        /// option. With a null detail value every style is skipped, and the result is null.
        /// </summary>
        protected ISeriesStyleOption _findSeriesStyle(List<ISeriesStyleOption> seriesStyleOptions, IDetailValue detailValue)
        {
            foreach (var seriesStyle in seriesStyleOptions)
            {
                if (detailValue == null)
                {
                    continue;
                }
                else if (_valueDefinition._getIdentifier() == seriesStyle.valueField && _OptionUtility._isDataEqualsConfigData(detailValue._key(), seriesStyle.key))
                {
                    var clonedSeriesStyle = _SeriesStyleOptionCloneMarker._seriesStyleOptionCloneMarker._cloneOf(seriesStyle);
                    return clonedSeriesStyle;
                }
            }
            return null;
        }

        /// <summary>
        /// Walks the plot's category values in order and yields at most one point per category. A
        /// category with no remaining slices after filtering produces no point, so the result can
        /// be shorter than the category count.
        /// </summary>
        protected List<IParallelPointDataModel> _createPoints(IDataSlices dataSlices)
        {
            List<IParallelPointDataModel> pointsDataModel = new List<IParallelPointDataModel>();
            IParallelCategoryValueModel[] allCategoryValues = this._plot._getCategoryValues();

            var valueEncodingDefinition = (IValueEncodingDefinition)_valueDefinition;
            var aggregate = _getValueAggregate();

            var categoryValueModelArray = allCategoryValues;
            for (int calcCategoryIndex = 0; calcCategoryIndex < categoryValueModelArray.Length; ++calcCategoryIndex)
            {
                var categoryValue = categoryValueModelArray[calcCategoryIndex];
                var categoryDataFieldDefinition = categoryValue._getDataFieldDefinition();
                var excludeNullsDataSlicesKeysFilter = new _DataSlicesKeysFilter(valueEncodingDefinition._getExcludeNullsFilter(), new List<string>()
                {
                    categoryDataFieldDefinition._dataField._name
                });

                IDataSlices valueDataSlices;
                // A category without its own slices uses the series slices unchanged; otherwise
                // only rows present in both are kept.
                if (categoryValue._getDataSlices() != null)
                {
                    valueDataSlices = _DataSlicesUtility._intersection(categoryValue._getDataSlices(), dataSlices);
                }
                else
                {
                    valueDataSlices = dataSlices;
                }
                // The null filter is keyed on the category field's name, so rows are dropped for
                // nulls in that field.
                valueDataSlices = excludeNullsDataSlicesKeysFilter._filter(valueDataSlices);

                if (valueDataSlices._length <= 0)
                {
                    continue;
                }

                // The aggregate runs over the category's own data field, not a separate value
                // field, and its result becomes the point's y value.
                var yValue = _DataSlicesAggregate._defaultAggregate._aggregate(valueDataSlices, categoryDataFieldDefinition._dataField, aggregate);
                var valuePointDataModel = _createPoint(valueDataSlices, categoryValue, new _DimensionValue(yValue));

                if (valuePointDataModel != null)
                {
                    pointsDataModel.push(valuePointDataModel);
                }
            }

            return pointsDataModel;
        }

        protected IParallelPointDataModel _createPoint(IDataSlices dataSlices, IParallelCategoryValueModel categoryValue, IDimensionValue yValue)
        {
            return new _ParallelPointDataModel(this, dataSlices, categoryValue, yValue);
        }

        public DataValueType key
        {
            get
            {
                return _detailValue == null ? null : _detailValue._key();
            }
        }

        public ElementType type
        {
            get
            {
                return ElementType.Series;
            }
        }

        public IParallelPlotDataModel _getParallelPlot()
        {
            return _plot;
        }

        /// <summary>
        /// Builds the points once from the series slices and returns the same cached array on later
        /// calls.
        /// </summary>
        public IParallelPointDataModel[] _getParallelPoints()
        {
            if (_parallelPoints == null)
            {
                _parallelPoints = _createPoints(_dataSlices).toArray();
            }

            return _parallelPoints;
        }

        /// <summary>
        /// Returns true when no point has a non-null value, including when there are no points at
        /// all. For example, values null, null, 5 give false on reaching the third point.
        /// </summary>
        public bool _isNulls()
        {
            var values = _getParallelPoints();
            for (var index = 0; index < values.Length; ++index)
            {
                var value = values[index]._getValue()._value();
                if (value == null) continue;
                return false;
            }

            return true;
        }

        public IValueEncodingDefinition _getValueDefinition()
        {
            return (IValueEncodingDefinition)_valueDefinition;
        }

        public IDetailValue _getDetailValue()
        {
            return _detailValue;
        }

        public ILinearGradientColorScale _getGradientColorScale()
        {
            return _gradientColorScale;
        }

        public void _setGradientColorScale(ILinearGradientColorScale value)
        {
            _gradientColorScale = value;
        }

        public ISeriesStyleOption _getSeriesStyle()
        {
            return _seriesStyle;
        }

        /// <summary>
        /// Copies the cached points into a fresh list on each call, so changes to the returned list
        /// do not affect the cache.
        /// </summary>
        public override List<IPointDataModel> _points()
        {
            var values = new List<IPointDataModel>();
            var points = _getParallelPoints();
            for (var index = 0; index < points.Length; ++index)
            {
                var point = points[index];
                values.push(point);
            }
            return values;
        }

        /// <summary>
        /// Answers the parallel series interface name with this instance and passes every other
        /// name to the base class.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            if (name == "IParallelSeriesDataModel")
            {
                return this;
            }
            return base.queryInterface(name);
        }
    }

    public class _ParallelCategorySeriesDataModel : _BaseParallelSeriesDataModel<IAggregateValueEncodingDefinition>
    {
        public _ParallelCategorySeriesDataModel(
            IParallelPlotDataModel plot,
            IDataSlices dataSlices,
            IAggregateValueEncodingDefinition valueDefinition,
            IDetailValue detailValue) :
            base(plot, dataSlices, valueDefinition, detailValue)
        {
        }

        /// <summary>
        /// Uses the value encoding's configured aggregate and falls back to List when none is set.
        /// </summary>
        protected override Aggregate _getValueAggregate()
        {
            var aggregate = _valueDefinition._getAggregate();
            if (aggregate == null)
            {
                return Aggregate.List;
            }
            return aggregate.Value;
        }
    }

    public class _ParallelValueSeriesDataModel : _BaseParallelSeriesDataModel<IParallelValueEncodingDefinition>
    {
        public _ParallelValueSeriesDataModel(
            IParallelPlotDataModel plot,
            IDataSlices dataSlices,
            IParallelValueEncodingDefinition valueDefinition,
            IDetailValue detailValue) :
            base(plot, dataSlices, valueDefinition, detailValue)
        {
        }

        /// <summary>
        /// Always uses List, whatever the value encoding holds.
        /// </summary>
        protected override Aggregate _getValueAggregate()
        {
            return Aggregate.List;
        }
    }
}
