/*
 * Builds, caches and exposes the points of one series in a parallel plot. For each category value
 * of the plot, it narrows the series' data slices to that category and to the value definition's
 * exclude-nulls filter. It then aggregates the category's data field with the aggregate chosen by
 * the subclass and wraps the result in a point. Points are built lazily on the first call to
 * _getParallelPoints and reused by _points and _isNulls afterwards. The series style is looked up
 * once in the constructor. The gradient color scale starts out null and is only changed through
 * _setGradientColorScale.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    ///   A common series data model for parallel plots defining common behaviors.
    /// </summary>
    public abstract class _BaseParallelSeriesDataModel<TValueDefinition> : _SeriesDataModel, IParallelSeriesDataModel where TValueDefinition : IValueEncodingDefinition
    {
        /// <summary>
        /// The plot of the parallel series.
        /// </summary>
        private readonly IParallelPlotDataModel _plot;
        /// <summary>
        /// Null until the first call to _getParallelPoints; after that it holds the cached result
        /// and is never rebuilt.
        /// </summary>
        private IParallelPointDataModel[] _parallelPoints;
        /// <summary>
        /// The associated detail.
        /// </summary>
        private readonly IDetailValue _detail;
        /// <summary>
        /// The gradient color scale.
        /// </summary>
        private ILinearGradientColorScale _gradientColorScale;
        /// <summary>
        ///   The series style.
        /// </summary>
        private readonly ISeriesStyleOption _seriesStyle;

        /// <summary>
        /// Protected so that subclasses can read it when choosing the aggregate in
        /// _getValueAggregate.
        /// </summary>
        protected readonly TValueDefinition _valueDefinition;
        public _BaseParallelSeriesDataModel(IParallelPlotDataModel plot,
                                           IDataSlices dataSlices,
                                           TValueDefinition valueDefinition,
                                           IDetailValue detailValue) : base(plot, dataSlices)
        {
            _detail = detailValue;
            _plot = plot;
            _valueDefinition = valueDefinition;
            _gradientColorScale = null;
            // Must run after _valueDefinition is assigned, because _findSeriesStyle reads its
            // identifier.
            _seriesStyle = _findSeriesStyle(plot._definition()._plotConfigOption.seriesStyles, detailValue);
        }

        protected ISeriesStyleOption _findSeriesStyle(List<ISeriesStyleOption> seriesStyleOptions, IDetailValue detailValue)
        {
            foreach (ISeriesStyleOption option in seriesStyleOptions)
            {
                // A null detail value never matches, so such a series gets a null style. Otherwise
                // the first option whose key matches the detail key and whose valueField equals
                // the value definition's identifier is used.
                if (detailValue != null && _OptionUtility._isDataEqualsConfigData(detailValue._key(), option.key))
                {
                    if (_valueDefinition._getIdentifier() == option.valueField)
                        return _SeriesStyleOptionCloneMarker._seriesStyleOptionCloneMarker._cloneOf(option);
                }
            }
            return null;
        }

        protected abstract Aggregate _getValueAggregate();

        protected List<IParallelPointDataModel> _createPoints(IDataSlices dataSlices)
        {
            var points = new List<IParallelPointDataModel>();
            var categoryValues = _plot._getCategoryValues();
            var valueDefinition = (IValueEncodingDefinition)_valueDefinition;
            var aggregate = _getValueAggregate();
            foreach (var categoryValue in categoryValues)
            {
                var dataFieldDefinition = categoryValue._getDataFieldDefinition();
                // Built per category from the value definition's exclude-nulls filter and the
                // single field name of this category.
                var dataSlicesFilter = new _DataSlicesKeysFilter(valueDefinition._getExcludeNullsFilter(),
                                                                 new List<string> { dataFieldDefinition._dataField._name });
                // If the category carries its own slices, only slices shared with the series are
                // kept; otherwise the series slices are used unchanged.
                var mergedDataSlices = categoryValue._getDataSlices() != null ?
                                       _DataSlicesUtility._intersection(categoryValue._getDataSlices(), dataSlices) : dataSlices;
                IDataSlices selectedDataSlices = mergedDataSlices;
                selectedDataSlices = dataSlicesFilter._filter(selectedDataSlices);
                // Categories with no remaining slices get no point, so the result can be shorter
                // than the category list, and point indices need not match category indices.
                if (selectedDataSlices._length <= 0)
                    continue;
                // The aggregate comes from the subclass, for example List for value series, so the
                // same field can yield different point values per series type.
                var dataValue = _DataSlicesAggregate._defaultAggregate._aggregate(selectedDataSlices, dataFieldDefinition._dataField, aggregate);
                var pointDataModel = _createPoint(selectedDataSlices, categoryValue, new _DimensionValue(dataValue));
                if (pointDataModel == null)
                    continue;
                points.push(pointDataModel);
            }
            return points;
        }

        protected IParallelPointDataModel _createPoint(IDataSlices dataSlices, IParallelCategoryValueModel categoryValue, IDimensionValue yValue)
        {
            return new _ParallelPointDataModel(this, dataSlices, categoryValue, yValue);
        }

        public DataValueType key
        {
            get
            {
                // Series without a detail value report a null key.
                if (_detail != null)
                    return _detail._key();
                return null;
            }
        }

        public ElementType type
        {
            get { return ElementType.Series; }
        }

        public IParallelPlotDataModel _getParallelPlot()
        {
            return _plot;
        }

        public IParallelPointDataModel[] _getParallelPoints()
        {
            // Uses the base class's _dataSlices. Because the result is cached, category values
            // changed on the plot after this call are not reflected.
            if (_parallelPoints == null)
                _parallelPoints = _createPoints(_dataSlices).toArray();
            return _parallelPoints;
        }

        public bool _isNulls()
        {
            // Returns false at the first point that has a value. A series with no points at all
            // counts as all nulls.
            foreach (var point in _getParallelPoints())
            {
                if (point._getValue()._value().HasValue)
                    return false;
            }
            return true;
        }

        public IValueEncodingDefinition _getValueDefinition()
        {
            return _valueDefinition;
        }

        public IDetailValue _getDetailValue()
        {
            return _detail;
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

        public override List<IPointDataModel> _points()
        {
            var result = new List<IPointDataModel>();
            var points = _getParallelPoints();
            // Copies the cached array into a new list typed as the base point interface, so
            // callers can change the list without touching the cache.
            for (var i = 0; i < points.Length; i++)
            {
                var point = points[i];
                result.push(point);
            }
            return result;
        }

        public override IQueryInterface queryInterface(string name)
        {
            // Answers only for the parallel series interface name; every other name is passed to
            // the base class.
            if (name == "IParallelSeriesDataModel")
                return this;
            return base.queryInterface(name);
        }
    }
}
