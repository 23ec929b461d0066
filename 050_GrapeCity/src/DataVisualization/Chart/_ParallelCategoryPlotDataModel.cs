/*
 * Builds the categories and series of a parallel category plot from the data slices. Categories
 * come from sorting the slices, then grouping them by the category field, optionally dropping null
 * keys. Each top-level group is labelled through the built-in string formatter. Series are built
 * either from all slices at once or once per value of a single detail field. Each series is a
 * _ParallelCategorySeriesDataModel created with this model and its own subset of slices.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.Infrastructure;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ParallelCategoryPlotDataModel : _BaseParallelPlotDataModel<IAggregateValueEncodingDefinition>
    {
        private readonly IParallelCategoryEncodingDefinition _categoryEncodingDefinition;
        public _ParallelCategoryPlotDataModel(IDataSlices dataSlices, IParallelPlotDefinition definition, IAggregateValueEncodingDefinition valueDefinition, IParallelCategoryEncodingDefinition categoryEncodingDefinition) : base(dataSlices, definition, valueDefinition)
        {
            this._categoryEncodingDefinition = categoryEncodingDefinition;
        }

        protected override List<IParallelCategoryValueModel> _createCategoryValues(IAggregateValueEncodingDefinition valueDefinition)
        {
            // May be null, in which case labels fall back to the key's toString, and a null key
            // gets a null label.
            var stringFormatting = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, this._definition()._pluginCollection);
            var result = new List<IParallelCategoryValueModel>();
            var categoryEncodingDefinition = this._categoryEncodingDefinition;
            var dataFieldDefinition = categoryEncodingDefinition._getDataFieldDefinition();
            // Slices are put in the category's data-slice sort order before grouping; the grouping
            // itself also receives the category's _sortDefinition.
            var sorter = new _DataSlicesSorter(categoryEncodingDefinition._dataSliceSortDefinition,dataFieldDefinition);
            IFilter filter;
            //only exclude nulls from categories
            if (categoryEncodingDefinition._excludeNulls)
            {
                filter = _BuildInCategoryFilterBuilderCollection._defaultBuildInFilterBuilders()._filter(null, this._definition()._pluginCollection);
            }
            else
            {
                filter = null;
            }

            var query = _BuildInQueryBuilderCollection._defaultBuildInQueryBuilders()._dataSlicesQuery(sorter._sort(this._dataSlices), null, null);
            // A single group-by level on the category data field. The filter is passed only when
            // nulls are excluded.
            var groups = query.groupBy(new List<QueryGroupByOption>() {
                new QueryGroupByOption(new _GroupingDefinition(dataFieldDefinition, categoryEncodingDefinition._sortDefinition, filter))
            }).query().groups;

            // The callback receives the _DimensionValueGroup returned for the parent, or null at
            // the root. Whatever it returns becomes the parent of that group's children. Only root
            // groups become categories; nested groups are just attached under their parent.
            _TreeNodeUtility._traverseGrouping<IDimensionValueGroup, IQueryGrouping>(groups, null, 0, new _TreeNodeGroupingTraverseCallback<IDimensionValueGroup, IQueryGrouping>((parentGroup, group, groupIndex) =>
            {
                var dimensionValueGroup = new _DimensionValueGroup(group.key, group._dataSlices, parentGroup);

                if (parentGroup != null)
                {
                    parentGroup.children.push(dimensionValueGroup);
                    return dimensionValueGroup;
                }
                
                var value = group.key;
                string label;
                if (stringFormatting != null)
                {
                    // When a formatter exists it is used for every key, including null, with the
                    // category field's format.
                    label = stringFormatting.format(dataFieldDefinition._format, value, null);
                }
                else if (value != null)
                {
                    label = value.toString();
                }
                else
                {
                    label = null;
                }

                // The index is result.Count before the push, so categories are numbered 0, 1, 2 in
                // traversal order. The data field passed is the value encoding's field, not the
                // category field.
                result.push(new _ParallelCategoryValueModel(value, label, valueDefinition._getDataFieldDefinition(), group._dataSlices, result.Count));

                return dimensionValueGroup;
            }));
            return result;
        }

        /// <summary>
        /// A null detailDefinition yields at most one series over all slices; otherwise there is
        /// one series per detail group.
        /// </summary>
        protected override List<IParallelSeriesDataModel> _createSeriesList(IDataSlices dataSlices, IAggregateValueEncodingDefinition valueDefinition, ISingleDataFieldDetailEncodingDefinition detailDefinition)
        {
            if (detailDefinition == null)
            {
                var series = this._createSeries(dataSlices, valueDefinition, null);
                if (series == null)
                {
                    return new List<IParallelSeriesDataModel>();
                }
                return new List<IParallelSeriesDataModel>() { series };
            }

            var result = new List<IParallelSeriesDataModel>();
            var query = _BuildInQueryBuilderCollection._defaultBuildInQueryBuilders()._dataSlicesQuery(dataSlices, null, null);
            var queryGroupByOptions = new List<QueryGroupByOption>() {
                new QueryGroupByOption(new _GroupingDefinition(detailDefinition._dataFieldDefinition, detailDefinition._sortDefinition, null))
            };
            var groups = query.groupBy(queryGroupByOptions).query().groups;
            // Each detail group becomes a series over that group's slices, tagged with a
            // _DetailValue that pairs the detail definition with the group key.
            _TreeNodeUtility._traverseDFS(groups, new _TreeNodeTraverseCallback<IQueryGrouping>((group, index) =>
            {
                var series = this._createSeries(group._dataSlices, valueDefinition, new _DetailValue(detailDefinition, group.key));

                if (series == null)
                {
                    return;
                }

                // A series whose values are all null is dropped only when the detail encoding
                // excludes nulls; otherwise it is kept like any other.
                if(series._isNulls())
                {
                    //skip null series
                    if (detailDefinition._excludeNulls)
                    {
                        return;
                    }
                }

                result.push(series);
            })
            , 0);

            return result;
        }

        protected IParallelSeriesDataModel _createSeries(IDataSlices dataSlices, IAggregateValueEncodingDefinition valueDefinition, IDetailValue detailValue)
        {
            // Passes this model along with the slices, so the series is tied to this plot model.
            return new _ParallelCategorySeriesDataModel(this, dataSlices, valueDefinition, detailValue);
        }
    }
}
