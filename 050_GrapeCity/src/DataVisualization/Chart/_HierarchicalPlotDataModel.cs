/*
 * Builds a tree of hierarchical points from data slices and exposes it as a flat point list. The
 * constructor creates a root point for all the slices, then adds one level of child points for
 * each data field in the detail definition, grouping the slices by those fields in order. Each
 * point gets a label and a dimension value built from its own slices, restricted to the value
 * field. When the detail definition has no sort of its own, a depth-first pass orders every node's
 * children by value, larger first.
 */
using System;
using System.Collections.Generic;


using System.Linq;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _HierarchicalPlotDataModel : _PlotDataModel, IHierarchicalPlotDataModel {
        /// <summary>
        /// Set once in the constructor and stays null when no tree could be built.
        /// </summary>
        private readonly IRootHierarchicalPointDataModel _rootHierarchicalPointDataModel;

        /// <summary>
        /// Flattens the tree in pre-order, so the root comes first and is followed by each child's
        /// whole subtree; a null root gives an empty list.
        /// </summary>
        public override List<IPointDataModel> _points()
        {
            return _points(_root());
        }

        public IRootHierarchicalPointDataModel _root() {
            return _rootHierarchicalPointDataModel;
        }

        public _HierarchicalPlotDataModel(IDataSlices dataSlices, IPlotDefinition definition)
        : base(dataSlices, definition) {
            _rootHierarchicalPointDataModel = _createPoints(dataSlices);
            IHierarchicalDetailEncodingDefinition encodingDefinition = _hierarchicalPlotDefinition()._detailDefinition();

            // The default ordering applies only when neither sort definition is set, so explicit
            // sorting from the query is left as it is. Null values count as 0: children valued 3,
            // null and 7 end up as 7, 3, null.
            if (_rootHierarchicalPointDataModel != null && encodingDefinition != null && encodingDefinition._sortDefinition == null && encodingDefinition._dataSliceSortDefinition == null) {
                _TreeNodeUtility._traverseDFS(
                    new List<IBaseHierarchicalPointDataModel>() { _rootHierarchicalPointDataModel },
                    new _TreeNodeTraverseCallback<IBaseHierarchicalPointDataModel>((node, index) =>
                        ArrayExtension.sort(node.children, (first, second) => (second._value() ?? 0d) - (first._value() ?? 0d))),
                    0
                );
            }
        }

        public IHierarchicalPlotDefinition _hierarchicalPlotDefinition()
        {
            return _definition() as IHierarchicalPlotDefinition;
        }

        /// <summary>
        /// Recursive pre-order walk: it adds the node, then appends each child's subtree in the
        /// children's current order.
        /// </summary>
        List<IPointDataModel> _points(IBaseHierarchicalPointDataModel node)
        {
            var result = new List<IPointDataModel>();
            if (node != null)
            {
                result.Add(node);
                foreach (var childNode in node.children)
                {
                    result.AddRange(_points(childNode));
                }
                return result;
            }
            return new List<IPointDataModel>();
        }

        protected IRootHierarchicalPointDataModel _createPoints(IDataSlices dataSlices) {
            IHierarchicalPlotDefinition definition = _hierarchicalPlotDefinition();
            IAggregateValueEncodingDefinition valueDefinition = definition._valueDefinition();
            IDimensionValueBuilder dimensionValueBuilder;
            List<IDataFieldDefinition> dataFieldDefinitions;
            List<QueryGroupByOption> queryGroupByOptions;
            IQuery resultQuery;
            _RootHierarchicalPointDataModel rootPoint;
            IHierarchicalDetailEncodingDefinition encodingDefinition;

            // A missing value definition, no slices or no dimension value builder all yield a null
            // root, which leaves the plot with no points.
            if (valueDefinition == null) {
                return null;
            }

            if (dataSlices._length == 0d) {
                return null;
            }

            dimensionValueBuilder = _BuildInDimensionValueBuilderCollection._buildInDimensionValueBuilders()._dimensionValueBuilder(valueDefinition, null, null);
            if (dimensionValueBuilder == null) {
                return null;
            }

            // The root has an empty label, no parent, and a dimension value with no key and no
            // field.
            rootPoint = new _RootHierarchicalPointDataModel(this, "", null, valueDefinition, dataSlices, new _HierarchicalDimensionValue(null, null), _findDimensionValue(dataSlices, valueDefinition, dimensionValueBuilder));
            encodingDefinition = definition._detailDefinition();
            // Without a detail definition or any data fields, the tree is just the root.
            if (encodingDefinition == null) {
                return rootPoint;
            }
            if (encodingDefinition._dataFieldDefinitions.Count <= 0) {
                return rootPoint;
            }

            // The slices are sorted by the first data field before querying, so group order can
            // follow the slice sort definition.
            var dataSlicesSorter = new _DataSlicesSorter(encodingDefinition._dataSliceSortDefinition, encodingDefinition._dataFieldDefinitions[0]);
            dataSlices = dataSlicesSorter._sort(dataSlices);
            dataFieldDefinitions = encodingDefinition._dataFieldDefinitions;
            resultQuery = _BuildInQueryBuilderCollection._defaultBuildInQueryBuilders()._dataSlicesQuery(dataSlices, null, null);
            queryGroupByOptions = new List<QueryGroupByOption>();

            foreach (var dataFieldDefinition in dataFieldDefinitions)
            {
                // One group-by per data field, in list order, each carrying the detail sort
                // definition; tree level n therefore corresponds to dataFieldDefinitions[n].
                queryGroupByOptions.Add(new QueryGroupByOption(new _GroupingDefinition(dataFieldDefinition, encodingDefinition._sortDefinition, null)));
            }

            _TreeNodeUtility._traverseGrouping<IBaseHierarchicalPointDataModel, IQueryGrouping>(
                resultQuery.groupBy(queryGroupByOptions).query().groups,
                rootPoint,
                0,
                new _TreeNodeGroupingTraverseCallback<IBaseHierarchicalPointDataModel, IQueryGrouping>((node, grouping, nodeIndex) => {
                    // Groupings with a null key are dropped at every index except 0.
                    if (nodeIndex != 0 && grouping.key == null) {
                        return null;
                    }
                    if (node == null) {
                        return null;
                    }

                    _HierarchicalDimensionValue dimensionValue = new _HierarchicalDimensionValue(grouping.key, dataFieldDefinitions[nodeIndex]);
                    string label = _getPointLabel(definition, dimensionValue);
                    IDimensionValue findDimensionValue = _findDimensionValue(grouping._dataSlices, valueDefinition, dimensionValueBuilder);
                    _HierarchicalPointDataModel childPoint = new _HierarchicalPointDataModel(label, node, valueDefinition, grouping._dataSlices, dimensionValue, findDimensionValue);

                    // Child points are attached to the parent here. Any reordering happens later
                    // in the constructor.
                    node.children.Add(childPoint);

                    return childPoint;
                }));

            return rootPoint;
        }

        /// <summary>
        /// Formats the raw key with the data field's format through the string formatting built
        /// from the plugin collection. It falls back to the raw value's string form, or "null" when
        /// the value is null.
        /// </summary>
        string _getPointLabel(IHierarchicalPlotDefinition definition, IDimensionValue dimensionValue)
        {
            string result = null;
            DataValueType rawValue = dimensionValue.rawValue;

            if (dimensionValue is IHierarchicalDimensionValue) {
                IHierarchicalDimensionValue hierarchicalDimensionValue = dimensionValue as IHierarchicalDimensionValue;
                IStringFormatting stringFormating = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, definition._pluginCollection);

                if (hierarchicalDimensionValue != null && stringFormating != null) {
                    result = stringFormating.format(hierarchicalDimensionValue.dataFieldDefinition._format, rawValue, null);
                } else {
                    result = rawValue == null ? "null" : rawValue.toString();
                }
            } else {
                result = rawValue == null ? "null" : rawValue.toString();
            }

            return result;
        }

        /// <summary>
        /// Keeps only the slice data under the value field's name and builds dimension values from
        /// it. A single result is returned; zero or several give null.
        /// </summary>
        IDimensionValue _findDimensionValue(IDataSlices dataSlices, IAggregateValueEncodingDefinition valueFieldDefinition, IDimensionValueBuilder dimensionValueBuilder) {
            _DataSlicesKeysFilter onlyValueFieldDefinitionDataFilter = new _DataSlicesKeysFilter(
                new be(),
                new List<string> { valueFieldDefinition._getDataFieldDefinition()._dataField._name });

            var dimensionValues = dimensionValueBuilder._buildDimensionValues(onlyValueFieldDefinitionDataFilter._filter(dataSlices), valueFieldDefinition);

            if (dimensionValues.Count != 1) {
                return null;
            }

            return dimensionValues[0];
        }
    }
}
