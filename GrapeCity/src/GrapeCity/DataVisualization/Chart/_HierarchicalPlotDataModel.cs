/*
 * Builds a tree of hierarchical chart points from data slices and flattens it into the plot's
 * point list. _createPoints makes a root point that aggregates all slices. When detail fields are
 * set, it groups the slices by those fields, one level per field, and
 * PointBuildContext.CreateGroupPoint attaches one child point per group. If detail fields exist
 * but neither a field sort nor a slice sort is given, the constructor sorts every node's children
 * by descending value. _points then walks the tree root-first to produce the flat list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _HierarchicalPlotDataModel
      : _PlotDataModel
      , IHierarchicalPlotDataModel
    {
        /// <summary>
        /// Set once in the constructor; null when _createPoints finds nothing to build, and then
        /// _points yields an empty list.
        /// </summary>
        readonly IRootHierarchicalPointDataModel _root1;
        public override List<IPointDataModel> _points()
        {
            return this._points((IBaseHierarchicalPointDataModel)this._root());
        }
        public IRootHierarchicalPointDataModel _root()
        {
            return this._root1;
        }
        public _HierarchicalPlotDataModel(IDataSlices dataSlices, IPlotDefinition definition)
          : base(dataSlices, definition)
        {
            // The tree must be built before the sort below, which walks and reorders it in place.
            this._root1 = this._createPoints(dataSlices);
            IHierarchicalPlotDefinition hierarchicalPlotDefinition = this._hierarchicalPlotDefinition();
            IHierarchicalDetailEncodingDefinition detailDefinition = hierarchicalPlotDefinition._detailDefinition();
            // The default value sort applies only when a detail definition exists and neither sort
            // definition is set; an explicit sort leaves the order from the grouping query alone.
            if (this._root1 == null || detailDefinition == null || (detailDefinition._sortDefinition != null || detailDefinition._dataSliceSortDefinition != null))
                return;
            List<IBaseHierarchicalPointDataModel> nodes = new List<IBaseHierarchicalPointDataModel>();
            nodes.Add((IBaseHierarchicalPointDataModel)this._root1);
            // The delegate is created on first use and kept in a static field, so later models
            // reuse the same instance.
            _TreeNodeTraverseCallback<IBaseHierarchicalPointDataModel> sortCallback = HierarchicalCallbackCache.SortTraverseCallback
                ?? (HierarchicalCallbackCache.SortTraverseCallback = new _TreeNodeTraverseCallback<IBaseHierarchicalPointDataModel>(HierarchicalCallbackCache.Instance.SortChildren));
            _TreeNodeUtility._traverseDFS<IBaseHierarchicalPointDataModel>(nodes, sortCallback, 0);
        }
        public IHierarchicalPlotDefinition _hierarchicalPlotDefinition()
        {
            return this._definition() as IHierarchicalPlotDefinition;
        }
        /// <summary>
        /// Pre-order flattening: the node comes first, then each child's whole subtree in child
        /// order. For a root R with children A (child A1) and B, the result is R, A, A1, B. Null
        /// children are skipped.
        /// </summary>
        List<IPointDataModel> _points(IBaseHierarchicalPointDataModel point)
        {
            if (point == null)
                return new List<IPointDataModel>();
            List<IPointDataModel> pointList = new List<IPointDataModel>()
            {
                (IPointDataModel) point
            };
            foreach (IBaseHierarchicalPointDataModel child in point.children)
            {
                if (child != null)
                    ArrayExtension.push<IPointDataModel>(pointList, ArrayExtension.toArray<IPointDataModel>(this._points(child)));
            }
            return pointList;
        }
        protected IRootHierarchicalPointDataModel _createPoints(IDataSlices dataSlices)
        {
            // Collects the state that the grouping callback needs, because that callback runs
            // outside this method.
            _HierarchicalPlotDataModel.PointBuildContext context = new _HierarchicalPlotDataModel.PointBuildContext();
            context.Owner = this;
            context.PlotDefinition = this._hierarchicalPlotDefinition();
            context.ValueDefinition = context.PlotDefinition._valueDefinition();
            if (context.ValueDefinition == null)
                return null;
            // With no value definition, no slices or no dimension builder, there is no tree at
            // all, not even a root.
            if (dataSlices._length == 0.0)
                return null;
            context.DimensionBuilder = _BuildInDimensionValueBuilderCollection._buildInDimensionValueBuilders()._dimensionValueBuilder(context.ValueDefinition, null, null);
            if (context.DimensionBuilder == null)
                return null;
            // The root has an empty label and a dimension value with no key and no field, and it
            // aggregates every slice.
            _RootHierarchicalPointDataModel root = new _RootHierarchicalPointDataModel(this, "", null, context.ValueDefinition, dataSlices, new _HierarchicalDimensionValue(null, null), this._dimensionValue(dataSlices, context.ValueDefinition, context.DimensionBuilder));
            IHierarchicalDetailEncodingDefinition detailDefinition = context.PlotDefinition._detailDefinition();
            // Without detail fields the tree is the root alone.
            if (detailDefinition == null || detailDefinition._dataFieldDefinitions.Count <= 0)
                return root;
            // Slices are ordered by the slice sort definition with the first detail field before
            // grouping.
            dataSlices = new _DataSlicesSorter(detailDefinition._dataSliceSortDefinition, ArrayExtension.get<IDataFieldDefinition>(detailDefinition._dataFieldDefinitions, 0))._sort(dataSlices);
            context.DataFields = detailDefinition._dataFieldDefinitions;
            IQuery query = _BuildInQueryBuilderCollection._defaultBuildInQueryBuilders()._dataSlicesQuery(dataSlices, null, null);
            List<QueryGroupByOption> queryGroupByOptionList = new List<QueryGroupByOption>();
            // One group-by option per detail field, in definition order, so field i sets the
            // grouping at tree depth i.
            foreach (IDataFieldDefinition dataField in context.DataFields)
            {
                ArrayExtension.push<QueryGroupByOption>(queryGroupByOptionList, new QueryGroupByOption[]
                {
                    new QueryGroupByOption(new _GroupingDefinition(dataField, detailDefinition._sortDefinition, null))
                });
            }
            _TreeNodeUtility._traverseGrouping<IBaseHierarchicalPointDataModel, IQueryGrouping>(query.groupBy(queryGroupByOptionList).query().groups, root, 0, new _TreeNodeGroupingTraverseCallback<IBaseHierarchicalPointDataModel, IQueryGrouping>(context.CreateGroupPoint));
            return root;
        }
        /// <summary>
        /// Formats a group key with its field's format when a string formatter is available.
        /// Otherwise it falls back to the raw value's text, or the literal "null" when there is no
        /// raw value.
        /// </summary>
        string _dimensionLabel(IHierarchicalPlotDefinition plotDefinition, IDimensionValue dimensionValue)
        {
            DataValueType rawValue = dimensionValue.rawValue;
            if (dimensionValue is IHierarchicalDimensionValue)
            {
                IHierarchicalDimensionValue hierarchicalDimensionValue = dimensionValue as IHierarchicalDimensionValue;
                IStringFormatting stringFormatting = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, plotDefinition._pluginCollection);
                if (hierarchicalDimensionValue != null && stringFormatting != null)
                    return stringFormatting.format(hierarchicalDimensionValue.dataFieldDefinition._format, rawValue, null);
            }
            return rawValue == null ? "null" : rawValue.toString();
        }
        /// <summary>
        /// Restricts the slices to the value field's name and builds dimension values from them. A
        /// result is returned only when exactly one value comes out; zero or several give null.
        /// </summary>
        IDimensionValue _dimensionValue(IDataSlices dataSlices, IAggregateValueEncodingDefinition valueDefinition, IDimensionValueBuilder builder)
        {
            _DataSlicesKeysFilter keysFilter = new _DataSlicesKeysFilter(new DataItemFilter(), new List<string>()
            {
                valueDefinition._getDataFieldDefinition()._dataField._name
            });
            List<IDimensionValue> iDimensionValueList = builder._buildDimensionValues(keysFilter._filter(dataSlices), valueDefinition);
            if (iDimensionValueList.Count != 1)
                return null;
            return ArrayExtension.get<IDimensionValue>(iDimensionValueList, 0);
        }
        [Serializable]
        sealed class HierarchicalCallbackCache
        {
            public static readonly _HierarchicalPlotDataModel.HierarchicalCallbackCache Instance = new _HierarchicalPlotDataModel.HierarchicalCallbackCache();
            public static Func<IBaseHierarchicalPointDataModel, IBaseHierarchicalPointDataModel, double> CompareCallback;
            public static _TreeNodeTraverseCallback<IBaseHierarchicalPointDataModel> SortTraverseCallback;
            /// <summary>
            /// Reorders the node's own children list in place; the depth argument is not used.
            /// </summary>
            internal void SortChildren(IBaseHierarchicalPointDataModel node, int depth)
            {
                ArrayExtension.sort<IBaseHierarchicalPointDataModel>(node.children, CompareCallback
                    ?? (CompareCallback = new Func<IBaseHierarchicalPointDataModel, IBaseHierarchicalPointDataModel, double>(Instance.CompareValues)));
            }
            /// <summary>
            /// Returns b minus a with missing values taken as 0, which sorts in descending order.
            /// For a=3 and b=5 the result is 2, so b goes before a; for a=null and b=-1 it is -1,
            /// so a stays first.
            /// </summary>
            internal double CompareValues(IBaseHierarchicalPointDataModel a, IBaseHierarchicalPointDataModel b)
            {
                double? nullable1 = b._value();
                double? nullable2 = a._value();
                if (!nullable1.HasValue)
                    nullable1 = new double?(0.0);
                if (!nullable2.HasValue)
                    nullable2 = new double?(0.0);
                return nullable1.Value - nullable2.Value;
            }
        }
        sealed class PointBuildContext
        {
            public _HierarchicalPlotDataModel Owner;
            public IHierarchicalPlotDefinition PlotDefinition;
            public IAggregateValueEncodingDefinition ValueDefinition;
            public IDimensionValueBuilder DimensionBuilder;
            public List<IDataFieldDefinition> DataFields;
            /// <summary>
            /// a is the parent node, b is the query group and c is the depth, which is also the
            /// index into DataFields for the field that defines this level.
            /// </summary>
            internal IBaseHierarchicalPointDataModel CreateGroupPoint(IBaseHierarchicalPointDataModel a, IQueryGrouping b, int c)
            {
                // Groups with a null key are dropped below the top level; at depth 0 a null key
                // still makes a node.
                if (c != 0 && b.key == null)
                    return null;
                // A missing parent returns null so nothing is attached.
                if (a == null)
                    return null;
                _HierarchicalDimensionValue hierarchicalDimensionValue = new _HierarchicalDimensionValue(b.key, ArrayExtension.get<IDataFieldDefinition>(this.DataFields, c));
                string p1 = this.Owner._dimensionLabel(this.PlotDefinition, (IDimensionValue)hierarchicalDimensionValue);
                // The node's value is aggregated only over this group's slices, through the same
                // single-value rule as the root.
                IDimensionValue dimensionValue = this.Owner._dimensionValue(b._dataSlices, this.ValueDefinition, this.DimensionBuilder);
                _HierarchicalPointDataModel hierarchicalPointDataModel = new _HierarchicalPointDataModel(p1, a, this.ValueDefinition, b._dataSlices, hierarchicalDimensionValue, dimensionValue);
                // The node is added to its parent's children here; the return value is handed back
                // to the grouping traversal.
                ArrayExtension.push<IBaseHierarchicalPointDataModel>(a.children, new IBaseHierarchicalPointDataModel[] { hierarchicalPointDataModel });
                return (IBaseHierarchicalPointDataModel)hierarchicalPointDataModel;
            }
        }
    }
}
