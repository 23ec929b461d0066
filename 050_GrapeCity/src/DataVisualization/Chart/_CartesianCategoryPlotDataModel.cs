/*
 * Builds the data model for a Cartesian plot whose x axis is a category dimension. _initialize
 * drives it: _createGroups builds groups that all share one x dimension and also sets
 * _categoryDimension, which _initialize and _createPoints read, so it must run first. Each group
 * gets series, split by the first non-mirror detail field when one exists, and then points built
 * from the leaf category nodes. Points are attached to the series with the same group and detail
 * value, null points are filtered out, and each group's filtered series are collected into
 * ___seriesList.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System;
    using System.Collections.Generic;
    public class _CartesianCategoryPlotDataModel : _CartesianPlotDataModel, ICartesianCategoryPlotDataModel
    {
        /// <summary>
        /// Category encoding given to the constructor; _createGroups builds the shared x dimension
        /// from it, and every group receives it.
        /// </summary>
        protected readonly ICartesianCategoryEncodingDefinition _categoryEncodingDefinition;
        /// <summary>
        /// Stays null until _createGroups assigns it with an "as" cast. _initialize and
        /// _createPoints call methods on it, so the x dimension built from the category encoding
        /// must implement ICategoryDimension.
        /// </summary>
        protected ICategoryDimension _categoryDimension;
        /// <summary>
        /// Starts empty and is replaced in _initialize by the category dimension's top-level value
        /// groups.
        /// </summary>
        protected List<IDimensionValueGroup> _categoryModels;
        public _CartesianCategoryPlotDataModel(IDataSlices dataSlices, ICartesianPlotDefinition definition, ICartesianCategoryEncodingDefinition categoryEncodingDefinition) : base(dataSlices, definition)
        {
            this._categoryEncodingDefinition = categoryEncodingDefinition;
            this._categoryDimension = null;
            this._categoryModels = new List<IDimensionValueGroup>();
        }

        /// <summary>
        /// Returns the field itself, so before _initialize callers see the empty list from the
        /// constructor.
        /// </summary>
        public List<IDimensionValueGroup> categoryModels { get { return this._categoryModels; } }

        /// <summary>
        /// Returns the first detail definition in the Mirror group, or null when there is none; any
        /// further Mirror definitions are ignored.
        /// </summary>
        protected ISingleDataFieldDetailEncodingDefinition _findMirrorDetailEncodingDefinition()
        {
            var result = this._cartesianPlotDefinition()._detailDefinitions().FindAll(d => d._group == GrapeCity.DataVisualization.Options.Group.Mirror);
            return result.Count > 0 ? result[0] : null;
        }

        private List<ICartesianGroupDataModel> _createGroups(IDataSlices dataSlices, ICartesianPlotDefinition definition)
        {
            // This call has a side effect: it stores the x dimension as _categoryDimension for
            // later steps.
            var xDimension = this._createXDimension(this._categoryEncodingDefinition, dataSlices);
            this._categoryDimension = xDimension as ICategoryDimension;
            var yEncodingDefinitions = definition._valueDefinitions();
            var mirrorEncodingDefinition = this._findMirrorDetailEncodingDefinition();
            // A Mirror detail splits every value encoding into a left/right pair of groups;
            // without one, each value encoding gets a single group.
            if (mirrorEncodingDefinition != null)
            {
                return this._createGroupsWithMirror(dataSlices, mirrorEncodingDefinition, yEncodingDefinitions, this._categoryEncodingDefinition, xDimension);
            }

            return this._createGroupsWithoutMirror(dataSlices, yEncodingDefinitions, this._categoryEncodingDefinition, xDimension);
        }

        /// <summary>
        /// Produces one group per value encoding, all sharing xDimension. The y dimension is built
        /// from the model's own _dataSlices while the group receives the dataSlices argument; from
        /// _initialize both are the same object.
        /// </summary>
        private List<ICartesianGroupDataModel> _createGroupsWithoutMirror(IDataSlices dataSlices, IValueEncodingDefinition[] yEncodingDefinitions, ICartesianCategoryEncodingDefinition categoryEncodingDefinition, IDimension xDimension)
        {
            var groups = new List<ICartesianGroupDataModel>();
            for (var i = 0; i < yEncodingDefinitions.Length; i++)
            {
                var yEncodingDefinition = yEncodingDefinitions[i];
                var yDimension = this._createYDimension(yEncodingDefinition, this._dataSlices);
                groups.Add(this._createGroup(xDimension, yDimension, categoryEncodingDefinition, yEncodingDefinition, dataSlices));
            }

            return groups;
        }

        /// <summary>
        /// For value encodings A and B with mirror keys K1 and K2, this yields [A-left, A-right,
        /// B-left, B-right]. The left side uses the first grouping of the mirror field and the
        /// right side uses the second. Keys beyond the second are ignored.
        /// </summary>
        private List<ICartesianGroupDataModel> _createGroupsWithMirror(IDataSlices dataSlices, ISingleDataFieldDetailEncodingDefinition mirrorEncodingDefinition, IValueEncodingDefinition[] yEncodingDefinitions, ICartesianCategoryEncodingDefinition categoryEncodingDefinition, IDimension xDimension)
        {
            var details = this._getDetailValues(dataSlices, mirrorEncodingDefinition);
            var groups = new List<ICartesianGroupDataModel>();
            // When the mirror field has fewer than two groupings, the missing side gets a detail
            // value with a null key.
            var leftDetailValue = new _DetailValue(mirrorEncodingDefinition, details.Count > 0 ? details[0].key : null);
            var rightDetailValue = new _DetailValue(mirrorEncodingDefinition, details.Count > 1 ? details[1].key : null);
            for (var i = 0; i < yEncodingDefinitions.Length; i++)
            {
                var yEncodingDefinition = yEncodingDefinitions[i];
                // A side with no grouping still gets a group, built over the empty slice _slice(0,
                // 0), so groups always come in pairs.
                var leftGroup = this._createMirrorGroup(details.Count > 0 ? details[0]._dataSlices : dataSlices._dataSource._slice(0, 0), leftDetailValue, categoryEncodingDefinition, yEncodingDefinition, xDimension, false);
                var rightGroup = this._createMirrorGroup(details.Count > 1 ? details[1]._dataSlices : dataSlices._dataSource._slice(0, 0), rightDetailValue, categoryEncodingDefinition, yEncodingDefinition, xDimension, true);
                // The two sides link to each other, so either group of a pair can reach its
                // partner.
                leftGroup._mirrorGroup = rightGroup;
                rightGroup._mirrorGroup = leftGroup;
                groups.Add(leftGroup);
                groups.Add(rightGroup);
            }

            return groups;
        }

        /// <summary>
        /// Each side builds its y dimension from its own slices rather than from the whole data
        /// set. The mirrored flag is false for the left side and true for the right.
        /// </summary>
        private ICartesianMirrorGroupDataModel _createMirrorGroup(IDataSlices dataSlices, IDetailValue detailValue, ICartesianCategoryEncodingDefinition categoryEncodingDefinition, IValueEncodingDefinition yEncodingDefinition, IDimension xDimension, bool mirrored)
        {
            var yDimension = this._createYDimension(yEncodingDefinition, dataSlices);
            return new _CartesianMirrorGroupDataModel(this, xDimension, yDimension, categoryEncodingDefinition, yEncodingDefinition, dataSlices, detailValue, mirrored);
        }

        public override void _initialize()
        {
            var groups = this._createGroups(this._dataSlices, this._cartesianPlotDefinition());
            // Series must exist on each group before points are created and matched to them below.
            this._createGroupSeriesList(groups);
            this._categoryModels = this._categoryDimension._dimensionValueGroups();
            // ___groups is assigned before _createPoints runs.
            this.___groups = groups;
            this.___points = this._createPoints(groups);
            this.___seriesList = new List<ICartesianSeriesDataModel>();
            foreach (var group in groups)
            {
                // The full point list is passed in, but only points whose group matches the
                // series' group are attached.
                this._addDataPointsToSeriesList(this.___points, group._seriesList());
                this._excludeNullsFilterSeriesList(group._seriesList());
                // Only series that survive the null-exclusion filter reach the model-wide series
                // list.
                this.___seriesList.AddRange(group._filteredSeriesList());
            }
        }

        /// <summary>
        /// Builds a category tree from the hierarchical grouping definitions of the category
        /// encoding. It needs at least one grouping definition, because the first one is indexed
        /// directly to choose the sort field. The slices are sorted by that first field before the
        /// query is grouped.
        /// </summary>
        protected List<IDimensionValueGroup> _createCategoryModels()
        {
            var categoryEncodingDefinition = this._cartesianPlotDefinition()._getEncodingsDefinition()._getCategoryEncodingDefinition() as ICartesianCategoryEncodingDefinition;
            var groupingDefinitions = new List<IDataFieldGroupingDefinition>(categoryEncodingDefinition._hierarchicalGroupingDefinitions);
            var firstCategoryFieldDefinition = groupingDefinitions[0];
            var sorter = new _DataSlicesSorter(categoryEncodingDefinition._dataSliceSortDefinition, firstCategoryFieldDefinition._dataFieldDefinition);
            var sorted = sorter._sort(this._dataSlices);
            var query = _BuildInQueryBuilderCollection._defaultBuildInQueryBuilders()._dataSlicesQuery(sorted, null, null);
            var groupByOptions = new List<GrapeCity.DataVisualization.Options.QueryGroupByOption>();
            // After this reversal, the group-by options are added in the reverse of the
            // hierarchical definition order.
            groupingDefinitions.Reverse();
            foreach (var groupingDefinition in groupingDefinitions)
            {
                // Every level uses the category encoding's shared sort definition together with
                // that level's own filter.
                groupByOptions.Add(new GrapeCity.DataVisualization.Options.QueryGroupByOption(new _GroupingDefinition(groupingDefinition._dataFieldDefinition, ((ICategoryEncodingDefinition)categoryEncodingDefinition)._sortDefinition, groupingDefinition._filter)));
            }

            var hierarchicalQueryResult = query.groupBy(groupByOptions).query();
            var categories = new List<IDimensionValueGroup>();
            // The node returned by the callback becomes the parent argument for the groupings
            // beneath it. Top-level nodes go into categories, and nested nodes are appended to
            // their parent's children.
            _TreeNodeUtility._traverseGrouping<IDimensionValueGroup, IQueryGrouping>(hierarchicalQueryResult.groups, null, 0, (parent, grouping, depth) =>
            {
                var category = new _DimensionValueGroup(grouping.key, grouping._dataSlices, parent);
                if (parent == null)
                {
                    categories.Add(category);
                    return category;
                }

                parent.children.Add(category);
                return category;
            });
            return categories;
        }

        /// <summary>
        /// With no non-mirror detail, each group gets at most one series over its own slices, and a
        /// null series is skipped. Otherwise only the first non-mirror detail is used, grouped over
        /// the whole model's slices. For example, two groups and detail keys X, Y and Z give six
        /// series, three per group.
        /// </summary>
        protected void _createGroupSeriesList(List<ICartesianGroupDataModel> groups)
        {
            var detailDefinitions = this._cartesianPlotDefinition()._detailDefinitions().FindAll(d => d._group != GrapeCity.DataVisualization.Options.Group.Mirror);
            if (detailDefinitions.Count <= 0)
            {
                foreach (var group in groups)
                {
                    var series = this._createSeries(group, null, group._dataSlices);
                    if (series != null)
                    {
                        group._seriesList().Add(series);
                    }
                }

                return;
            }

            var detailEncodingDefinition = detailDefinitions[0];
            var query = _BuildInQueryBuilderCollection._defaultBuildInQueryBuilders()._dataSlicesQuery(this._dataSlices, null, null);
            var groupByOptions = new List<GrapeCity.DataVisualization.Options.QueryGroupByOption>();
            groupByOptions.Add(new GrapeCity.DataVisualization.Options.QueryGroupByOption(new _GroupingDefinition(detailEncodingDefinition._dataFieldDefinition, detailEncodingDefinition._sortDefinition, null)));
            var hierarchicalQueryResult = query.groupBy(groupByOptions).query();
            // Every grouping visited in the traversal produces one series in every group, so all
            // groups end up with the same set of detail keys.
            _TreeNodeUtility._traverseDFS<IQueryGrouping>(hierarchicalQueryResult.groups, (grouping, depth) =>
            {
                foreach (var group in groups)
                {
                    var series = this._createSeries(group, new _DetailValue(detailEncodingDefinition, grouping.key), grouping._dataSlices);
                    group._seriesList().Add(series);
                }
            }, 0);
        }

        /// <summary>
        /// Compares every point with every series. A point joins each series in its own group whose
        /// detail value matches, and _setSeries is called for each match.
        /// </summary>
        private void _addDataPointsToSeriesList(List<ICartesianPointDataModel> points, List<ICartesianSeriesDataModel> seriesList)
        {
            foreach (var point in points)
            {
                foreach (var series in seriesList)
                {
                    if (point._group() != series._group())
                    {
                        continue;
                    }

                    bool matches;
                    // Two detail values are compared with the comparer; a point and a series with
                    // no detail value on either side also match. A point with a detail value never
                    // matches a series that lacks one, and the reverse also holds.
                    if (point._detailValue() != null && series._detailValue() != null)
                    {
                        matches = _DetailValueEqualityComparer._detailValueEqualityComparer._equalsWith(point._detailValue(), series._detailValue());
                    }
                    else
                    {
                        matches = point._detailValue() == null && series._detailValue() == null;
                    }

                    if (matches)
                    {
                        series.points().Add(point);
                        point._setSeries(series);
                    }
                }
            }
        }

        /// <summary>
        /// Creates points only for leaf nodes of the category tree, for each group whose y value
        /// definition has a dimension value builder; other groups get no points. Unlike series
        /// creation, every non-mirror detail definition is grouped here, not only the first.
        /// </summary>
        protected List<ICartesianPointDataModel> _createPoints(List<ICartesianGroupDataModel> groups)
        {
            var detailDefinitions = this._cartesianPlotDefinition()._detailDefinitions().FindAll(d => d._group != GrapeCity.DataVisualization.Options.Group.Mirror);
            var dimensionValueTreeNodes = new List<IDimensionValueGroup>();
            _TreeNodeUtility._traverseDFS<IDimensionValueGroup>(this._categoryDimension._dimensionValueGroups(), (node, depth) =>
            {
                // In a two-level tree such as Year to Quarter, only the Quarter nodes produce
                // points.
                if (node.children.Count == 0)
                {
                    dimensionValueTreeNodes.Add(node);
                }
            }, 0);
            var points = new List<ICartesianPointDataModel>();
            foreach (var group in groups)
            {
                var yDimension = group._y();
                var isMirrorGroup = group is ICartesianMirrorGroupDataModel;
                var yValueDefinition = group._yValueDefinition();
                var yDimensionValueBuilder = _BuildInDimensionValueBuilderCollection._buildInDimensionValueBuilders()._dimensionValueBuilder(yValueDefinition, null, null);
                if (yDimensionValueBuilder == null)
                {
                    continue;
                }

                foreach (var dimensionValueTreeNode in dimensionValueTreeNodes)
                {
                    // For a mirror group, the leaf's slices are intersected with the group's
                    // slices, so each side only plots rows that belong to its own mirror key.
                    var dataSlices = isMirrorGroup ? _DataSlicesUtility._intersection(dimensionValueTreeNode._dataSlices, group._dataSlices) : dimensionValueTreeNode._dataSlices;
                    // The x value is the leaf's first dimension value, or null when the leaf has
                    // none.
                    var xValue = dimensionValueTreeNode._dimensionValues().Count > 0 ? dimensionValueTreeNode._dimensionValues()[0] : null;
                    var nodePoints = new List<ICartesianPointDataModel>();
                    if (detailDefinitions.Count > 0)
                    {
                        var query = _BuildInQueryBuilderCollection._defaultBuildInQueryBuilders()._dataSlicesQuery(dataSlices, null, null);
                        foreach (var detailEncodingDefinition in detailDefinitions)
                        {
                            var groupByOptions = new List<GrapeCity.DataVisualization.Options.QueryGroupByOption>();
                            groupByOptions.Add(new GrapeCity.DataVisualization.Options.QueryGroupByOption(new _GroupingDefinition(detailEncodingDefinition._dataFieldDefinition, detailEncodingDefinition._sortDefinition, null)));
                            // Each grouping of the detail field within this leaf produces at most
                            // one point, carrying that grouping's key as its detail value.
                            _TreeNodeUtility._traverseDFS<IQueryGrouping>(query.groupBy(groupByOptions).query().groups, (grouping, depth) =>
                            {
                                var builtValues = yDimensionValueBuilder._buildDimensionValues(grouping._dataSlices, yValueDefinition);
                                List<IDimensionValue> yDimensionValues;
                                // For an ordinal y dimension, each built value is replaced by the
                                // dimension's existing value with an equal raw value. Built values
                                // with no match are dropped, so built raw values ["b", "z"]
                                // against dimension values ["a", "b"] give only the dimension's
                                // "b".
                                if (yDimension is IOrdinalDimension)
                                {
                                    yDimensionValues = new List<IDimensionValue>();
                                    for (var i = 0; i < builtValues.Count; i++)
                                    {
                                        foreach (var dimensionValue in yDimension._dimensionValues())
                                        {
                                            if (_DataValueTypeEqualityComparer._dataValueTypeEqualityComparer._equalsWith(dimensionValue.rawValue, builtValues[i].rawValue))
                                            {
                                                yDimensionValues.Add(dimensionValue);
                                                break;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    yDimensionValues = builtValues;
                                }

                                var point = this._createPoint(group, grouping._dataSlices, xValue, yDimensionValues, new _DetailValue(detailEncodingDefinition, grouping.key));
                                if (point != null)
                                {
                                    nodePoints.Add(point);
                                }
                            }, 0);
                        }
                    }
                    else
                    {
                        // Same mapping as the detail branch, but one point per leaf per group,
                        // with a null detail value.
                        var builtValues = yDimensionValueBuilder._buildDimensionValues(dataSlices, yValueDefinition);
                        List<IDimensionValue> yDimensionValues;
                        if (yDimension is IOrdinalDimension)
                        {
                            yDimensionValues = new List<IDimensionValue>();
                            for (var i = 0; i < builtValues.Count; i++)
                            {
                                foreach (var dimensionValue in yDimension._dimensionValues())
                                {
                                    if (_DataValueTypeEqualityComparer._dataValueTypeEqualityComparer._equalsWith(dimensionValue.rawValue, builtValues[i].rawValue))
                                    {
                                        yDimensionValues.Add(dimensionValue);
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            yDimensionValues = builtValues;
                        }

                        var point = this._createPoint(group, dataSlices, xValue, yDimensionValues, null);
                        if (point != null)
                        {
                            nodePoints.Add(point);
                        }
                    }

                    // Each point is recorded both in the model-wide list and in its group's own
                    // list.
                    points.AddRange(nodePoints);
                    group._points().AddRange(nodePoints);
                }
            }

            return points;
        }

        /// <summary>
        /// Adds one null y value, or two when the value encoding is a range encoding, and registers
        /// them on the y dimension. It then creates a point over an empty slice. The point is
        /// returned to the caller and is not added to any point or series list here.
        /// </summary>
        public ICartesianPointDataModel _addNullDataPoint(ICartesianGroupDataModel group, IDimensionValue xValue, IDimension yDimension, IDetailValue detailValue)
        {
            var values = new List<IDimensionValue>();
            values.Add(new _DimensionValue(null));
            var valueDefinition = group._yValueDefinition();
            if (valueDefinition != null)
            {
                var rangeValueDefinition = valueDefinition as IRangeValueEncodingDefinition;
                if (rangeValueDefinition != null)
                {
                    values.Add(new _DimensionValue(null));
                }
            }

            var isModifiable = yDimension is IValueModifiableDimension;
            foreach (var value in values)
            {
                // The check runs inside the loop but fails on its first pass, so a dimension that
                // cannot be modified throws before any value is added to it.
                if (!isModifiable)
                {
                    throw new RuntimeError(ErrorCode.MethodNotImplemented);
                }

                ((IValueModifiableDimension)yDimension)._addValue(value);
            }

            // The null point is backed by no data rows, only the empty slice _slice(0, 0).
            var dataSlices = this._dataSlices._dataSource._slice(0, 0);
            return this._createPoint(group, dataSlices, xValue, values, detailValue);
        }

        /// <summary>
        /// Groups the slices one level deep by the detail field with its sort definition. The
        /// caller reads the key and _dataSlices of the returned top-level groupings.
        /// </summary>
        private List<IQueryGrouping> _getDetailValues(IDataSlices dataSlices, ISingleDataFieldDetailEncodingDefinition detailEncodingDefinition)
        {
            var query = _BuildInQueryBuilderCollection._defaultBuildInQueryBuilders()._dataSlicesQuery(dataSlices, null, null);
            var groupByOptions = new List<GrapeCity.DataVisualization.Options.QueryGroupByOption>();
            groupByOptions.Add(new GrapeCity.DataVisualization.Options.QueryGroupByOption(new _GroupingDefinition(detailEncodingDefinition._dataFieldDefinition, detailEncodingDefinition._sortDefinition, null)));
            var queryResult = query.groupBy(groupByOptions).query();
            return queryResult.groups;
        }
    }
}
