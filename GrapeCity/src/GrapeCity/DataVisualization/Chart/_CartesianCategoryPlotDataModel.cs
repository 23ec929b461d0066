/*
 * Builds the data model for a cartesian plot whose x axis is a category dimension. It creates the
 * x dimension from the category encoding and splits the plot into groups: one group per value
 * definition, or a left/right pair per value definition when a detail encoding belongs to the
 * Mirror group. It then creates series for each group and points for each leaf category, and links
 * every point to its matching series. _initialize drives the sequence, and _normalGrouping must
 * run first because it sets _categoryDimension, which _initialize and _createPoints read
 * afterwards. Series are built before points so that _setDetailKeyForPoints can attach points to
 * existing series by group and detail value.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart {

    public class _CartesianCategoryPlotDataModel : _CartesianPlotDataModel, ICartesianCategoryPlotDataModel {
        /// <summary>
        /// Category encoding from the constructor; _normalGrouping builds the x dimension from it.
        /// </summary>
        protected readonly ICartesianCategoryEncodingDefinition _categoryEncodingDefinition;
        /// <summary>
        /// Stays null until _normalGrouping stores the x dimension here through an "as
        /// ICategoryDimension" cast, so any read before that step sees null.
        /// </summary>
        protected ICategoryDimension _categoryDimension;
        /// <summary>
        /// Starts as an empty list and is replaced in _initialize by the category dimension's value
        /// groups.
        /// </summary>
        protected List<IDimensionValueGroup> _categoryModels;
        public _CartesianCategoryPlotDataModel(IDataSlices dataSlices, ICartesianPlotDefinition definition, ICartesianCategoryEncodingDefinition categoryEncodingDefinition) : base(dataSlices, definition)  {
            this._categoryEncodingDefinition = categoryEncodingDefinition;
            this._categoryDimension = null;
            this._categoryModels = new List<IDimensionValueGroup>();
        }
        public List<IDimensionValueGroup> categoryModels {
            get {
                return this._categoryModels;
            }
        }
        /// <summary>
        /// Returns the first detail definition in the Mirror group, or null if there is none; any
        /// further Mirror definitions are ignored.
        /// </summary>
        protected ISingleDataFieldDetailEncodingDefinition _findMirrorDetailEncodingDefinition() {
            var detailEncodingDefinitions = this._cartesianPlotDefinition()._detailDefinitions().filter(d => d._group == Group.Mirror);
            switch (detailEncodingDefinitions.Count > 0) {
                case true:
                    return detailEncodingDefinitions.get(0);
                default:
                    return null;
            }
        }
        /// <summary>
        /// Builds the shared x dimension once and records it as the category dimension. It then
        /// chooses mirror grouping when a Mirror detail exists and plain value grouping otherwise.
        /// </summary>
        private List<ICartesianGroupDataModel> _normalGrouping(IDataSlices dataSlices, ICartesianPlotDefinition definition) {
            var xDimension = this._createXDimension(this._categoryEncodingDefinition, dataSlices);
            this._categoryDimension = xDimension as ICategoryDimension;
            var valueDefinitions = definition._valueDefinitions();
            var mirrorDetail = this._findMirrorDetailEncodingDefinition();
            switch (mirrorDetail != null) {
                case true:
                    return this._mirrorGrouping(dataSlices, mirrorDetail, valueDefinitions, this._categoryEncodingDefinition, xDimension);
                default:
                    return this._valueGrouping(dataSlices, valueDefinitions, this._categoryEncodingDefinition, xDimension);
            }
        }
        /// <summary>
        /// Produces one group per value definition, in order, each with its own y dimension; an
        /// empty definition array yields an empty list. Each y dimension is built from the model's
        /// _dataSlices field, while the group itself receives the dataSlices argument.
        /// </summary>
        private List<ICartesianGroupDataModel> _valueGrouping(IDataSlices dataSlices, IValueEncodingDefinition[] valueDefinitions, ICartesianCategoryEncodingDefinition categoryEncodingDefinition, IDimension xDimension) {
            var groups = new List<ICartesianGroupDataModel>();
            for (var index = 0; index < valueDefinitions.Length; index++) {
                var valueDefinition = valueDefinitions[index];
                var yDimension = this._createYDimension(valueDefinition, this._dataSlices);
                groups.push(this._createGroup(xDimension, yDimension, categoryEncodingDefinition, valueDefinition, dataSlices));
            }
            return groups;
        }
        /// <summary>
        /// Splits the data by the mirror detail field. The first key becomes the left side and the
        /// second key the right side; any further keys are dropped. Each value definition adds a
        /// left group and then a right group, so two value definitions give [L1, R1, L2, R2].
        /// </summary>
        private List<ICartesianGroupDataModel> _mirrorGrouping(IDataSlices dataSlices, ISingleDataFieldDetailEncodingDefinition detailDefinition, IValueEncodingDefinition[] valueDefinitions, ICartesianCategoryEncodingDefinition categoryEncodingDefinition, IDimension xDimension) {
            var queryGroupings = this._queryGroupings(dataSlices, detailDefinition);
            var groups = new List<ICartesianGroupDataModel>();
            // With no keys, both sides get a null key. With one key, only the right side does.
            var detailValueLeft = new _DetailValue(detailDefinition, queryGroupings.Count > 0 ? queryGroupings[0].key : null);
            var detailValueRight = new _DetailValue(detailDefinition, queryGroupings.Count > 1 ? queryGroupings[1].key : null);
            for (var i = 0; i < valueDefinitions.Length; i++) {
                var valueDefinition = valueDefinitions[i];
                // A side that has no key gets an empty slice (0, 0) of the data source instead of
                // grouped rows. The left side is created with inverted false and the right side
                // with inverted true.
                var mirrorGroupLeft = this._createSimpleMirrorGroupDataModel(queryGroupings.Count > 0 ? queryGroupings[0]._dataSlices : dataSlices._dataSource._slice(0, 0), detailValueLeft, categoryEncodingDefinition, valueDefinition, xDimension, false);
                var mirrorGroupRight = this._createSimpleMirrorGroupDataModel(queryGroupings.Count > 1 ? queryGroupings[1]._dataSlices : dataSlices._dataSource._slice(0, 0), detailValueRight, categoryEncodingDefinition, valueDefinition, xDimension, true);
                // The two sides reference each other, so each group of a pair can reach its
                // partner.
                mirrorGroupLeft._mirrorGroup = mirrorGroupRight;
                mirrorGroupRight._mirrorGroup = mirrorGroupLeft;
                groups.push(mirrorGroupLeft);
                groups.push(mirrorGroupRight);
            }
            return groups;
        }
        /// <summary>
        /// The y dimension is built from this side's own slices, so each side of a mirror pair gets
        /// a y dimension from its own data.
        /// </summary>
        private ICartesianMirrorGroupDataModel _createSimpleMirrorGroupDataModel(IDataSlices dataSlices, IDetailValue detailValue, ICartesianCategoryEncodingDefinition categoryEncodingDefinition, IValueEncodingDefinition valueDefinition, IDimension xDimension, bool inverted) {
            IDimension yDimension;
            yDimension = this._createYDimension(valueDefinition, dataSlices);
            return new _CartesianMirrorGroupDataModel(this, xDimension, yDimension, categoryEncodingDefinition, valueDefinition, dataSlices, detailValue, inverted);
        }
        /// <summary>
        /// Order matters: grouping sets the category dimension, series must exist before points are
        /// matched to them, and the null filter runs only after points are attached.
        /// </summary>
        public override void _initialize() {
            var groups = this._normalGrouping(this._dataSlices, this._cartesianPlotDefinition());
            this._createGroupSeriesList(groups);
            // Reads _categoryDimension, which _normalGrouping has just assigned.
            this._categoryModels = this._categoryDimension._dimensionValueGroups();
            this.___groups = groups;
            this.___points = this._createPoints(groups);
            this.___seriesList = new List<ICartesianSeriesDataModel>();
            // The filtered series of all groups are appended to ___seriesList in group order.
            foreach (var group in groups) {
                var seriesList = group._seriesList();
                // Receives every point each time; the group check inside the matcher keeps points
                // to their own group's series.
                this._setDetailKeyForPoints(this.___points, seriesList);
                this._excludeNullsFilterSeriesList(seriesList);
                this.___seriesList.push(group._filteredSeriesList().toArray());
            }
        }
        /// <summary>
        /// Builds a category tree straight from the data. The slices are first sorted using the
        /// first hierarchical grouping's field, then grouped by every hierarchical grouping
        /// definition, taken in reversed order, each with the category sort definition and its own
        /// filter.
        /// </summary>
        protected List<IDimensionValueGroup> _createCategoryModels() {
            var categoryEncodingDefinition = this._cartesianPlotDefinition()._getEncodingsDefinition()._getCategoryEncodingDefinition() as ICartesianCategoryEncodingDefinition;
            var groupingDefinitions = categoryEncodingDefinition._hierarchicalGroupingDefinitions.slice();
            var sorter = new _DataSlicesSorter(categoryEncodingDefinition._dataSliceSortDefinition, groupingDefinitions.get(0)._dataFieldDefinition);
            var sortedDataSlices = sorter._sort(this._dataSlices);
            var query = _BuildInQueryBuilderCollection._defaultBuildInQueryBuilders()._dataSlicesQuery(sortedDataSlices, null, null);
            var groupDefinitions = new List<QueryGroupByOption>();
            foreach (var groupingDefinition in groupingDefinitions.reverse()) {
                groupDefinitions.push(new QueryGroupByOption(new _GroupingDefinition(groupingDefinition._dataFieldDefinition, ((ICategoryEncodingDefinition) categoryEncodingDefinition)._sortDefinition, groupingDefinition._filter)));
            }
            var queryGroupings = query.groupBy(groupDefinitions).query().groups;
            var categoryModels = new List<IDimensionValueGroup>();
            // The callback receives the parent node, which is null at the top level, and returns
            // the new node. Top-level nodes go into the result and deeper nodes into their
            // parent's children.
            _TreeNodeUtility._traverseGrouping<IDimensionValueGroup, IQueryGrouping>(queryGroupings, null, 0, (parent, queryGrouping, index) => {
                IDimensionValueGroup dimensionValueGroup = new _DimensionValueGroup(queryGrouping.key, queryGrouping._dataSlices, parent);
                if (parent == null) {
                    categoryModels.push(dimensionValueGroup);
                }
                else {
                    parent.children.push(dimensionValueGroup);
                }
                return dimensionValueGroup;
            });
            return categoryModels;
        }
        /// <summary>
        /// A series receives a point when both share a group and either both detail values are null
        /// or both are non-null and equal under the detail comparer. A point with a detail value
        /// never joins a series without one, and the reverse also holds. If a point matches several
        /// series, it is added to each and its series ends as the last match.
        /// </summary>
        private void _setDetailKeyForPoints(List<ICartesianPointDataModel> points, List<ICartesianSeriesDataModel> seriesList) {
            foreach (var point in points) {
                foreach (var series in seriesList) {
                    if (point._detailValue() != null && series._detailValue() != null) {
                        switch ((point._group() == series._group() && (_DetailValueEqualityComparer._detailValueEqualityComparer._equalsWith(point._detailValue(), series._detailValue())))) {
                            case true:
                                series.points().push(point);
                                point._setSeries(series);
                                break;
                        }
                    }
                    else if (point._detailValue() == null && series._detailValue() == null && point._group() == series._group()) {
                        series.points().push(point);
                        point._setSeries(series);
                    }
                }
            }
        }
        /// <summary>
        /// Points are created only for leaf categories, those without children, collected in
        /// depth-first order. For each group, every leaf contributes one batch of points to both
        /// lists, so 2 groups with 3 leaves give 6 batches in group-major order.
        /// </summary>
        protected List<ICartesianPointDataModel> _createPoints(List<ICartesianGroupDataModel> groups) {
            // Mirror details are excluded because they already split the groups rather than the
            // points.
            var detailEncodingDefinitions = this._cartesianPlotDefinition()._detailDefinitions().filter(d => d._group != Group.Mirror);
            var categoryGroups = new List<IDimensionValueGroup>();
            _TreeNodeUtility._traverseDFS(this._categoryDimension._dimensionValueGroups(), (g1, i1) => {
                if (g1.children.Count == 0) {
                    categoryGroups.push(g1);
                }
            }, 0);
            var points = new List<ICartesianPointDataModel>();
            foreach (var group in groups) {
                var yDimension = group.Y();
                var isMirrorGroup = group is ICartesianMirrorGroupDataModel;
                var yValueDefinition = group._yValueDefinition();
                var yDimensionValueBuilder = _BuildInDimensionValueBuilderCollection._buildInDimensionValueBuilders()._dimensionValueBuilder(yValueDefinition, null, null);
                // A group whose y value definition has no dimension value builder gets no points
                // at all.
                if (yDimensionValueBuilder == null) {
                    continue;
                }
                foreach (var g in categoryGroups) {
                    // In a mirror group the leaf's rows are intersected with that side's rows, so
                    // each side counts only its own detail key.
                    var allDataSlices = isMirrorGroup ? _DataSlicesUtility._intersection(g._dataSlices, group._dataSlices) : g._dataSlices;
                    // The x value is the leaf's first dimension value, or null when the leaf has
                    // none.
                    var xValue = g._dimensionValues().Count > 0 ? g._dimensionValues().get(0) : null;
                    var categoryPoints = new List<ICartesianPointDataModel>();
                    // With non-mirror detail encodings, the category's rows are grouped by each
                    // detail field, giving one point per detail key per definition rather than a
                    // single point per category.
                    if (detailEncodingDefinitions != null && detailEncodingDefinitions.Count > 0) {
                        var query = _BuildInQueryBuilderCollection._defaultBuildInQueryBuilders()._dataSlicesQuery(allDataSlices, null, null);
                        foreach (var detailEncodingDefinition in detailEncodingDefinitions) {
                            var groupDefinitions = new List<QueryGroupByOption>();
                            groupDefinitions.push(new QueryGroupByOption(new _GroupingDefinition(detailEncodingDefinition._dataFieldDefinition, detailEncodingDefinition._sortDefinition, null)));
                            _TreeNodeUtility._traverseDFS(query.groupBy(groupDefinitions).query().groups, (g2, i2) => {
                                var detailDimensionValues = yDimensionValueBuilder._buildDimensionValues(g2._dataSlices, yValueDefinition);
                                var detailYValues = new List<IDimensionValue>();
                                // For an ordinal y dimension, the built values are replaced by the
                                // dimension's own value objects with an equal raw value, and a
                                // value with no equal entry is dropped. Other dimensions use the
                                // built values as they are.
                                if (yDimension is IOrdinalDimension) {
                                    foreach (var value in detailDimensionValues) {
                                        foreach (var dimensionValue in yDimension._dimensionValues()) {
                                            if (_DataValueTypeEqualityComparer._dataValueTypeEqualityComparer._equalsWith(dimensionValue.rawValue, value.rawValue)) {
                                                detailYValues.push(dimensionValue);
                                                break;
                                            }
                                        }
                                    }
                                }
                                else {
                                    detailYValues = detailDimensionValues;
                                }
                                // Each detail point carries its detail key, which
                                // _setDetailKeyForPoints later uses to find the matching series.
                                var detailPoint = this._createPoint(group, g2._dataSlices, xValue, detailYValues, new _DetailValue(detailEncodingDefinition, g2.key));
                                if (detailPoint != null) {
                                    categoryPoints.push(detailPoint);
                                }
                            }, 0);
                        }
                    }
                    else {
                        // Without detail encodings, the whole category makes a single point with
                        // no detail value.
                        var dimensionValues = yDimensionValueBuilder._buildDimensionValues(allDataSlices, yValueDefinition);
                        var maybeDimensionValues = new List<IDimensionValue>();
                        if (yDimension is IOrdinalDimension) {
                            foreach (var value in dimensionValues) {
                                foreach (var dimensionValue in yDimension._dimensionValues()) {
                                    if (_DataValueTypeEqualityComparer._dataValueTypeEqualityComparer._equalsWith(dimensionValue.rawValue, value.rawValue)) {
                                        maybeDimensionValues.push(dimensionValue);
                                        break;
                                    }
                                }
                            }
                        }
                        else {
                            maybeDimensionValues = dimensionValues;
                        }
                        // A null result from _createPoint is skipped, so a category can end with
                        // an empty batch.
                        var maybePoint = this._createPoint(group, allDataSlices, xValue, maybeDimensionValues, null);
                        if (maybePoint != null) {
                            categoryPoints.push(maybePoint);
                        }
                    }
                    points.push(categoryPoints.toArray());
                    group._points().push(categoryPoints.toArray());
                }
            }
            return points;
        }
        /// <summary>
        /// Adds a point whose y values are null: one null value, or two when the y value definition
        /// is a range definition.
        /// </summary>
        public ICartesianPointDataModel _addNullDataPoint(ICartesianGroupDataModel group, IDimensionValue xValue, IDimension yDimension, IDetailValue detailValue) {
            var dimensionValues = new List<IDimensionValue>();
            dimensionValues.push(new _DimensionValue(null));
            var yValueDefinition = group._yValueDefinition();
            if (yValueDefinition != null) {
                var rangeValueDefinition = yValueDefinition as IRangeValueEncodingDefinition;
                if (rangeValueDefinition != null) {
                    dimensionValues.push(new _DimensionValue(null));
                }
            }
            var isValueModifiableDimension = yDimension is IValueModifiableDimension;
            foreach (var value in dimensionValues) {
                // Each null value is registered in the y dimension first. A dimension that is not
                // IValueModifiableDimension throws RuntimeError(MethodNotImplemented), so no point
                // is created.
                switch (isValueModifiableDimension) {
                    case true:
                        ((IValueModifiableDimension) yDimension)._addValue(value);
                        break;
                    default:
                        throw new RuntimeError(ErrorCode.MethodNotImplemented);
                }
            }
            var index = 0;
            // The point is built on an empty slice (0, 0) of the data source, so it carries no
            // rows.
            return this._createPoint(group, this._dataSlices._dataSource._slice(index, index), xValue, dimensionValues, detailValue);
        }
        /// <summary>
        /// Without non-mirror detail definitions, each group gets one series over its own slices,
        /// and a null series is skipped. Otherwise only the first such definition is used, and
        /// every group gets one series per detail key.
        /// </summary>
        protected void _createGroupSeriesList(List<ICartesianGroupDataModel> groups) {
            var detailEncodingDefinitions = this._cartesianPlotDefinition()._detailDefinitions().filter(d => d._group != Group.Mirror);
            if (detailEncodingDefinitions == null || detailEncodingDefinitions.Count <= 0) {
                foreach (var group in groups) {
                    var series = this._createSeries(group, null, group._dataSlices);
                    if (series != null) {
                        group._seriesList().push(series);
                    }
                }
                return;
            }
            var detailDefinition = detailEncodingDefinitions.get(0);
            // Keys come from the whole model's data, not from each group, so every group receives
            // the same keys in the same order; 3 keys and 2 groups give each group 3 series.
            var query = _BuildInQueryBuilderCollection._defaultBuildInQueryBuilders()._dataSlicesQuery(this._dataSlices, null, null);
            var groupDefinitions = new List<QueryGroupByOption>();
            groupDefinitions.push(new QueryGroupByOption(new _GroupingDefinition(detailDefinition._dataFieldDefinition, detailDefinition._sortDefinition, null)));
            _TreeNodeUtility._traverseDFS(query.groupBy(groupDefinitions).query().groups, (queryGrouping, index) => {
                foreach (var group in groups) {
                    var series = this._createSeries(group, new _DetailValue(detailDefinition, queryGrouping.key), queryGrouping._dataSlices);
                    group._seriesList().push(series);
                }
            }, 0);
        }
        /// <summary>
        /// Groups the given slices at a single level by the detail field, using its sort
        /// definition, and returns the top-level groupings in that order; _mirrorGrouping reads
        /// their keys and slices.
        /// </summary>
        private List<IQueryGrouping> _queryGroupings(IDataSlices dataSlices, ISingleDataFieldDetailEncodingDefinition detailEncodingDefinition) {
            var query = _BuildInQueryBuilderCollection._defaultBuildInQueryBuilders()._dataSlicesQuery(dataSlices, null, null);
            var groupDefinitions = new List<QueryGroupByOption>();
            groupDefinitions.push(new QueryGroupByOption(new _GroupingDefinition(detailEncodingDefinition._dataFieldDefinition, detailEncodingDefinition._sortDefinition, null)));
            return query.groupBy(groupDefinitions).query().groups;
        }
    }
}
