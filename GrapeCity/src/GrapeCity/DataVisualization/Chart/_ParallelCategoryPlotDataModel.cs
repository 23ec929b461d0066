/*
 * Builds the data model for a parallel category plot, where the category values and the series are
 * each created on first request and then cached. The plot's points are gathered from every cached
 * series. The base class decides how many series to build from the plot's detail definitions and
 * hands the actual creation to the subclass. The category subclass sorts and groups the data
 * slices by the category field, making one value model per top-level group with a formatted label
 * and its position. It also groups by the detail field to make one series per detail value.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseParallelPlotDataModel<TValueDefinition> : _PlotDataModel , IParallelPlotDataModel where TValueDefinition : IValueEncodingDefinition
    {
        /// <summary>
        /// Null until the matching getter first runs; both fields are only set there, so once built
        /// they stay fixed for the life of this instance.
        /// </summary>
        private IParallelCategoryValueModel[] _categoryValues;
        private IParallelSeriesDataModel[] _seriesList;
        protected readonly TValueDefinition _valueDefinition;

        protected abstract List<IParallelCategoryValueModel> _createCategoryValues(TValueDefinition valueDefinition);

        protected abstract List<IParallelSeriesDataModel> _createSeriesList(IDataSlices dataSlices, TValueDefinition valueDefinition, ISingleDataFieldDetailEncodingDefinition detailDefinition);

        public _BaseParallelPlotDataModel(IDataSlices dataSlices, IParallelPlotDefinition definition, TValueDefinition valueDefinition) : base(dataSlices, definition)
        {
            _valueDefinition = valueDefinition;
        }

        /// <summary>
        /// Walks the series in list order and takes each series' parallel points, skipping null
        /// entries. Calling it builds and caches the series list if that has not happened yet.
        /// </summary>
        public override List<IPointDataModel> _points()
        {
            var result = new List<IPointDataModel>();

            var seriesList = _getSeriesList();

            foreach (var series in seriesList)
            {
                foreach (var point in series._getParallelPoints())
                {
                    if (point != null)
                    {
                        result.push(point);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the category values once from the value definition, then returns the same cached
        /// array on every later call.
        /// </summary>
        public IParallelCategoryValueModel[] _getCategoryValues()
        {
            if (_categoryValues == null)
                _categoryValues = _createCategoryValues(_valueDefinition).toArray();
            return _categoryValues;
        }

        public IParallelSeriesDataModel[] _getSeriesList()
        {
            if (_seriesList == null)
            {
                List<IParallelSeriesDataModel> tmp;
                ISingleDataFieldDetailEncodingDefinition[] detailDefinitions;
                detailDefinitions = ((IParallelPlotDefinition)_definition())._getDetailDefinitions();
                // No detail definition gives one series over all slices, exactly one gives a
                // series per detail value, and two or more give an empty series list.
                if (detailDefinitions.Length == 0)
                {
                    tmp = _createSeriesList(_dataSlices, _valueDefinition, null);
                }
                else if (detailDefinitions.Length == 1)
                {
                    var detailDefinition = detailDefinitions[0];
                    // A null entry fails this type test, so it yields an empty series list rather
                    // than an undetailed series.
                    if (detailDefinition is ISingleDataFieldDetailEncodingDefinition)
                    {
                        var singleDetailFieldDef = detailDefinition as ISingleDataFieldDetailEncodingDefinition;
                        tmp = _createSeriesList(_dataSlices, _valueDefinition, singleDetailFieldDef);
                    }
                    else
                    {
                        tmp = new List<IParallelSeriesDataModel>();
                    }
                }
                else
                {
                    tmp = new List<IParallelSeriesDataModel>();
                }
                _seriesList = tmp.toArray();
            }

            return _seriesList;
        }

        public IParallelPlotDefinition _getParallelPlotDefinition()
        {
            return _definition() as IParallelPlotDefinition;
        }
    }

    public class _ParallelCategoryPlotDataModel : _BaseParallelPlotDataModel<IAggregateValueEncodingDefinition>
    {
        /// <summary>
        /// The category encoding whose data field, sort, filter and null handling shape the
        /// category axis.
        /// </summary>
        private readonly IParallelCategoryEncodingDefinition _categoryEncodingDefinition;

        public _ParallelCategoryPlotDataModel(IDataSlices dataSlices, IParallelPlotDefinition definition, IAggregateValueEncodingDefinition valueDefinition, IParallelCategoryEncodingDefinition categoryEncodingDefinition) : base(dataSlices, definition, valueDefinition)
        {
            _categoryEncodingDefinition = categoryEncodingDefinition;
        }

        /// <summary>
        /// Sorts the slices with the category slice-sort definition, groups them by the category
        /// field, and turns each top-level group into one category value. Deeper grouping levels
        /// are only linked as children of their parent group.
        /// </summary>
        protected override List<IParallelCategoryValueModel> _createCategoryValues(IAggregateValueEncodingDefinition valueDefinition)
        {
            var result = new List<IParallelCategoryValueModel>();
            var def = _categoryEncodingDefinition;

            var dataFieldDef = def._getDataFieldDefinition();
            var sorter = new _DataSlicesSorter(def._dataSliceSortDefinition, dataFieldDef);

            var excludeNulls = def._excludeNulls;

            // When nulls are excluded, a built-in category filter is passed into the grouping;
            // otherwise the grouping runs unfiltered.
            var filter = excludeNulls ? _BuildInCategoryFilterBuilderCollection._defaultBuildInFilterBuilders()._filter(null, _definition()._pluginCollection) : null;

            var query = _BuildInQueryBuilderCollection._defaultBuildInQueryBuilders()._dataSlicesQuery(sorter._sort(_dataSlices), null, null);

            var groupby = new List<QueryGroupByOption>();
            groupby.push(new QueryGroupByOption(new _GroupingDefinition(dataFieldDef, def._sortDefinition, filter)));
            var groups = query.groupBy(groupby).query().groups;
            var stringFormating = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, _definition()._pluginCollection);
            // The value returned for a node is passed back as the parent of that node's children,
            // and the traversal starts with a null parent at the top level.
            _TreeNodeUtility._traverseGrouping(groups, null, 0, delegate (IDimensionValueGroup parent, IQueryGrouping node, int level)
            {
                IDimensionValueGroup item = new _DimensionValueGroup(node.key, node._dataSlices, parent);
                // A nested node is attached to its parent and returned early, so it never adds a
                // category value.
                if (parent != null)
                {
                    parent.children.push(item);
                    return item;
                }

                DataValueType value = node.key;

                string label;
                // Without a string formatter, the key's own text is used, and a null key gives a
                // null label.
                if (stringFormating != null)
                    label = stringFormating.format(dataFieldDef._format, value, null);
                else
                    label = value != null ? value.toString() : null;

                // Reading result.Count before the push gives a zero-based index in group order, so
                // the third top-level group gets index 2. The field definition passed here comes
                // from the value definition, not the category definition.
                result.push(new _ParallelCategoryValueModel(value, label, valueDefinition._getDataFieldDefinition(), node._dataSlices, result.Count));

                return item;
            });

            return result;
        }

        /// <summary>
        /// With no detail definition, one series covers all the given slices. Otherwise the slices
        /// are grouped by the detail field using its sort and no filter, and each grouping node
        /// visited depth-first gets its own series carrying that node's key as its detail value.
        /// </summary>
        protected override List<IParallelSeriesDataModel> _createSeriesList(IDataSlices dataSlices, IAggregateValueEncodingDefinition valueDefinition, ISingleDataFieldDetailEncodingDefinition detailDefinition)
        {
            var result = new List<IParallelSeriesDataModel>();

            if (detailDefinition == null)
            {
                var series = _createSeries(dataSlices, valueDefinition, null);
                if (series != null)
                {
                    result.push(series);
                }
            }
            else
            {
                var query = _BuildInQueryBuilderCollection._defaultBuildInQueryBuilders()._dataSlicesQuery(dataSlices, null, null);
                List<QueryGroupByOption> groupby = new List<QueryGroupByOption>();
                groupby.push(new QueryGroupByOption(new _GroupingDefinition(detailDefinition._dataFieldDefinition, detailDefinition._sortDefinition, null)));
                _TreeNodeUtility._traverseDFS( query.groupBy(groupby).query().groups,
                    delegate (IQueryGrouping node, int level)
                    {
                        var series = _createSeries(node._dataSlices, valueDefinition, new _DetailValue(detailDefinition, node.key));
                        // A null series is skipped.
                        if (series == null)
                        {
                            return;
                        }
                        // A series reporting nulls is dropped only when the detail definition asks
                        // to exclude nulls; otherwise it is kept.
                        if (series._isNulls())
                        {
                            if (detailDefinition != null && detailDefinition._excludeNulls)
                            {
                                return;
                            }
                        }
                        result.push(series);
                    }
                );
            }
            return result;
        }

        /// <summary>
        /// Creates a new series on each call, passing this model as its owner.
        /// </summary>
        protected IParallelSeriesDataModel _createSeries(IDataSlices dataSlices, IAggregateValueEncodingDefinition valueDefinition, IDetailValue detailValue)
        {
            return new _ParallelCategorySeriesDataModel(this, dataSlices, valueDefinition, detailValue);
        }
    }
}
