/*
 * Builds a cartesian plot data model in which each point pairs one X value with Y values. It makes
 * one group per value definition, splits each group into series by the first non-mirror detail
 * field, and builds points from each series' data slices. _initialize fixes the call order: groups
 * first, then their series, then points, then null filtering. Each point is added to three lists:
 * the plot's list, its series' list and its group's list.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianXyPlotDataModel : _CartesianPlotDataModel
    {
        
        public _CartesianXyPlotDataModel(IDataSlices dataSlices, ICartesianPlotDefinition definition) : base(dataSlices, definition)
        {
        }
        
        /// <summary>
        /// Groups follow the order of the value definitions. Each group gets its own X dimension,
        /// built from the value's X field definition (null when the value isn't XY-style), and a Y
        /// dimension built from the value itself. Both dimensions are built over the whole plot's
        /// data slices.
        /// </summary>
        protected List<ICartesianGroupDataModel> _createGroups() {
            var groups = new List<ICartesianGroupDataModel>();
            var valueDefinitions = _cartesianPlotDefinition()._valueDefinitions();
            for (var index = 0; index < valueDefinitions.Length; index++) {
                var valueDefinition = valueDefinitions[index];
                var xFieldDefinition = _getXFieldDimensionDefinition(valueDefinition);
                var xDimension = _createXDimension(xFieldDefinition, this._dataSlices);
                var yDimension = _createYDimension(valueDefinition, this._dataSlices);
                groups.push(this._createGroup(xDimension, yDimension, xFieldDefinition, valueDefinition, this._dataSlices));
            }
            return groups;
        }
        
        /// <summary>
        /// Series must exist before _createPoints walks each group's filtered series list. Points
        /// are built before _excludeNullsFilterSeriesList runs. ___seriesList collects each group's
        /// filtered series, appended group by group; two groups with three series each would give
        /// six entries.
        /// </summary>
        public override void _initialize() {
            var groups = this._createGroups();
            this._createGroupSeriesList(groups);
            this.___groups = groups;
            this.___points = this._createPoints(groups);
            this.___seriesList = new List<ICartesianSeriesDataModel>();
            foreach (var group in groups) {
                this._excludeNullsFilterSeriesList(group._seriesList());
                this.___seriesList.push(group._filteredSeriesList().toArray());
            }
        }
        
        protected void _createGroupSeriesList(List<ICartesianGroupDataModel> groups) {
            var cartesianPlotDefinition = this._cartesianPlotDefinition();
            // Details in the Mirror group never split series.
            List<ISingleDataFieldDetailEncodingDefinition> detailDefinitions = cartesianPlotDefinition._detailDefinitions()
                .filter(a => a._group != Group.Mirror);

            // With no detail definitions, each group gets at most one series, built over the
            // group's own data slices. A null series is skipped.
            if (detailDefinitions == null || detailDefinitions.Count <= 0) {
                foreach (var group in groups) {
                    var series = this._createSeries(group, null, group._dataSlices);
                    if (series != null) {
                        group._seriesList().push(series);
                    }
                }
            }
            else {
                // Only the first remaining detail definition splits series; any further ones are
                // not used here.
                var firstDetailDefinition = detailDefinitions.get(0);
                var queryBuilder = _BuildInQueryBuilderCollection._defaultBuildInQueryBuilders()
                    ._dataSlicesQuery(this._dataSlices, null, null);
                // A single group-by on the detail field, sorted by its sort definition, gives one
                // grouping per distinct detail value.
                var queryGroupByCollection = new List<QueryGroupByOption>();
                queryGroupByCollection.push(new QueryGroupByOption(new _GroupingDefinition(
                    firstDetailDefinition._dataFieldDefinition,
                    firstDetailDefinition._sortDefinition,
                    null)
                ));
                var query = queryBuilder.groupBy(queryGroupByCollection).query();
                // Each grouping node visited depth-first adds one series to every group, carrying
                // that node's key as the detail value and its data slices. This branch pushes the
                // series without a null check.
                _TreeNodeUtility._traverseDFS<IQueryGrouping>(query.groups, (
                    (g, i) => {
                        foreach (var group in groups) {
                            var series = this._createSeries(group, new _DetailValue(firstDetailDefinition, g.key), g._dataSlices);
                            group._seriesList().push(series);
                        }
                    }
                ), 0);
            }
        }
        
        /// <summary>
        /// A group gets no points unless its Y definition has a dimension value builder and its X
        /// definition is an X field encoding with a builder too.
        /// </summary>
        protected List<ICartesianPointDataModel> _createPoints(List<ICartesianGroupDataModel> groups) {
            var points = new List<ICartesianPointDataModel>();
            foreach (var group in groups) {
                var xDimension = group.X();
                var yDimension = group.Y();
                var seriesList = group._filteredSeriesList();
                var valueDefinition = group._xValueDefinition();
                var yValueDefinition = group._yValueDefinition();
                var yDimensionValueBuilder = _BuildInDimensionValueBuilderCollection._buildInDimensionValueBuilders()
                    ._dimensionValueBuilder(yValueDefinition, null, null);
                if (yDimensionValueBuilder != null) {
                    if (valueDefinition is IXFieldEncodingDefinition) {
                        var xFieldDefinition = valueDefinition as IXFieldEncodingDefinition;
                        var xDimensionValueBuilder = _BuildInDimensionValueBuilderCollection
                            ._buildInDimensionValueBuilders()._dimensionValueBuilder(xFieldDefinition, null, null);
                        if (xDimensionValueBuilder != null) {
                            foreach (var series in seriesList) {
                                series._dataSlices.forEach( dataSlices => {
                                    var xs = xDimensionValueBuilder._buildDimensionValues(dataSlices, xFieldDefinition);
                                    // A data slice that yields zero X values, or more than one,
                                    // produces no point.
                                    if (xs.Count != 1) {
                                        return;
                                    }
                                    var x = xs.get(0);
                                    // For an ordinal X dimension, the built value is swapped for
                                    // the dimension's own value with an equal raw value, so the
                                    // point holds the dimension's instance. If nothing matches,
                                    // the built value is kept.
                                    if (xDimension is IOrdinalDimension) {
                                        var allXDimensions = xDimension._dimensionValues();
                                        for (var allXDimensionIndex = 0; allXDimensionIndex < allXDimensions.Length; allXDimensionIndex++) {
                                            var xDimensionValue = allXDimensions[allXDimensionIndex];
                                            if (_DataValueTypeEqualityComparer._dataValueTypeEqualityComparer
                                                ._equalsWith(xDimensionValue.rawValue, x.rawValue)) {
                                                x = xDimensionValue;
                                                break;
                                            }
                                        }
                                    }
                                    var ys = yDimensionValueBuilder._buildDimensionValues(dataSlices, yValueDefinition);
                                    var yDimensionValues = new List<IDimensionValue>();
                                    // For an ordinal Y dimension, each built value maps to the
                                    // first dimension value with an equal raw value. Unmatched
                                    // values are dropped, so two built values with only one match
                                    // give a single Y value.
                                    if (yDimension is IOrdinalDimension) {
                                        for (var dimensionValueIndex = 0; dimensionValueIndex < ys.Count; dimensionValueIndex++) {
                                            var allYDimensions = yDimension._dimensionValues();
                                            for (var allYDimensionIndex = 0; allYDimensionIndex < allYDimensions.Length; allYDimensionIndex++) {
                                                var yDimensionValue = allYDimensions[allYDimensionIndex];
                                                if (_DataValueTypeEqualityComparer._dataValueTypeEqualityComparer
                                                    ._equalsWith(yDimensionValue.rawValue,
                                                        ys.get(dimensionValueIndex).rawValue)) {
                                                    yDimensionValues.push(yDimensionValue);
                                                    break;
                                                }
                                            }
                                        }
                                    } else {
                                        // A non-ordinal Y dimension uses the built values
                                        // unchanged.
                                        yDimensionValues = ys;
                                    }
                                    // The point gets the series' detail value. A null point is
                                    // discarded; otherwise the point is linked to its series and
                                    // added to the plot, series and group lists.
                                    var point = this._createPoint(group, dataSlices, x, yDimensionValues, series._detailValue());
                                    if (point != null) {
                                        point._setSeries(series);
                                        points.push(point);
                                        series.points().push(point);
                                        group._points().push(point);
                                    }
                                });
                            }
                        }
                    }
                }
            }
            return points;
        }
        
        /// <summary>
        /// Returns null for value definitions that aren't XY-style, and that null is passed on to
        /// _createXDimension.
        /// </summary>
        protected IXFieldEncodingDefinition _getXFieldDimensionDefinition(IValueEncodingDefinition valueDefinition) {
            if (valueDefinition is IXyStyleValueEncodingDefinition) {
                return (valueDefinition as IXyStyleValueEncodingDefinition)._getXFieldEncodingDefinition();
            }
            return null;
        }

    }
}
