/*
 * Builds an ordinal, category-like dimension for a chart axis from an encoding definition and a
 * set of data slices. A cartesian category encoding takes its own path: the sorted slices are
 * grouped by each hierarchy field, the result is rebuilt as a tree of value groups, and every leaf
 * becomes an ordinal value that carries its full key path. For any other encoding, `build` first
 * decides whether the axis is ordinal, using the axis scale type or the field's data type and
 * aggregate. It then groups the slices by that single field into a flat list of values numbered
 * from 1. Small collector classes hold the lists that are filled while the trees are traversed.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
  public class _OrdinalDimensionBuilder : IDimensionBuilder, IQueryInterface
  {
    /// <inheritdoc/>
    public IDimension build(IValueEncodingDefinition valueDefinition, List<ISingleDataFieldDetailEncodingDefinition> detailDefinitions, IAxisOption axisOption, IDataSlices dataSlices) {
      // Stays null when the definition is not judged ordinal, so callers get null for non-ordinal
      // axes.
      IOrdinalDimension dimension = null;
      if (valueDefinition == null) {
        return null;
      }
      // Category encodings skip the ordinal test entirely and always produce a category dimension.
      if (valueDefinition is ICartesianCategoryEncodingDefinition) {
        ICartesianCategoryEncodingDefinition categoryDefinition = valueDefinition as ICartesianCategoryEncodingDefinition;
        List<IDimensionValueGroup> categoryModels = this._createCategoryModels(categoryDefinition, dataSlices);
        List<IOrdinalDimensionValue> ordinalValues = this._createOrdinalDimensionValues(categoryModels);
        // The dimension receives both the group tree and its leaf values, the leaves in
        // depth-first order.
        return new _CategoryDataFieldDimension(categoryDefinition._dataFieldDefinitions.toArray(), categoryModels, ordinalValues.toArray());
      }
      // Only the first detail definition takes part in the decision; an empty list counts as no
      // detail.
      ISingleDataFieldDetailEncodingDefinition detailDefinition = detailDefinitions.Count > 0 ? detailDefinitions.get(0) : null;
      if (_isOrdinalDimension(valueDefinition, detailDefinition, axisOption)) {
        dimension = this._createOrdinalDimension(valueDefinition, dataSlices);
      }
      return dimension;
    }

    public static bool _isOrdinalDimension(IValueEncodingDefinition valueDefinition, ISingleDataFieldDetailEncodingDefinition detailDefinition, IAxisOption axisOption) {
      // An explicit Ordinal scale wins, and any other explicit scale type forces false, so the
      // data-type checks below run only when the scale type is unset.
      if (axisOption != null && axisOption.scale.type == ValueScaleType.Ordinal) {
        return true;
      }
      if (axisOption != null && axisOption.scale.type.HasValue) {
        return false;
      }
      if (valueDefinition == null) {
        return false;
      }
      // With no detail, or with a cluster-group detail, a string or boolean field aggregated as
      // List makes the axis ordinal, for either the xy or the aggregate encoding shape.
      if (detailDefinition == null || detailDefinition is IClusterGroupDetailEncodingDefintion) {
        IXyValueEncodingDefinition xyFieldDefinition = valueDefinition as IXyValueEncodingDefinition;
        if (xyFieldDefinition != null && xyFieldDefinition._getDataFieldDefinition() != null) {
          DataType xyDataType = xyFieldDefinition._getDataFieldDefinition()._dataField._type();
          if ((xyDataType == DataType.String || xyDataType == DataType.Boolean) && xyFieldDefinition._getAggregate() == Aggregate.List) {
            return true;
          }
        }
        IAggregateValueEncodingDefinition aggregateFieldDefinition = valueDefinition as IAggregateValueEncodingDefinition;
        if (aggregateFieldDefinition != null && aggregateFieldDefinition._getDataFieldDefinition() != null) {
          DataType aggregateDataType = aggregateFieldDefinition._getDataFieldDefinition()._dataField._type();
          if ((aggregateDataType == DataType.String || aggregateDataType == DataType.Boolean) && aggregateFieldDefinition._getAggregate() == Aggregate.List) {
            return true;
          }
        }
      }
      // Fallback for x-field encodings: the axis is ordinal when the x field is string or boolean,
      // whatever the aggregate and detail.
      IXFieldEncodingDefinition xfieldDefinition = valueDefinition as IXFieldEncodingDefinition;
      if (xfieldDefinition == null || xfieldDefinition._getXDataFieldDefinition() == null) {
        return false;
      }
      DataType xDataType = xfieldDefinition._getXDataFieldDefinition()._dataField._type();
      return xDataType == DataType.String || xDataType == DataType.Boolean;
    }

    protected List<IDimensionValueGroup> _createCategoryModels(ICartesianCategoryEncodingDefinition categoryEncodingDefinition, IDataSlices dataSlices) {
      GroupTreeBuilder treeBuilder = new GroupTreeBuilder();
      var dataFieldHierarchyDefinitions = categoryEncodingDefinition._hierarchicalGroupingDefinitions.slice();
      // Slices are sorted by the first hierarchy level's field, so the hierarchy needs at least
      // one level.
      var dataSlicesSorter = new _DataSlicesSorter(categoryEncodingDefinition._dataSliceSortDefinition, dataFieldHierarchyDefinitions.get(0)._dataFieldDefinition);
      IQuery query = _BuildInQueryBuilderCollection._defaultBuildInQueryBuilders()._dataSlicesQuery(dataSlicesSorter._sort(dataSlices), null, null);
      var groupByOptions = new List<QueryGroupByOption>();
      // Group-by options are added in reverse hierarchy order, each with the category-wide sort
      // definition and that level's own filter.
      var dataFields = dataFieldHierarchyDefinitions.reverse();
      foreach (var dataField in dataFields) {
        groupByOptions.push(new QueryGroupByOption(new _GroupingDefinition(dataField._dataFieldDefinition, ((ICategoryEncodingDefinition)categoryEncodingDefinition)._sortDefinition, dataField._filter)));
      }
      List<IQueryGrouping> groups = query.groupBy(groupByOptions).query().groups;
      treeBuilder.Groups = new List<IDimensionValueGroup>();
      // AddGroupNode takes a parent group and returns the new node, so the traversal starts with a
      // null parent at level 0 and rebuilds the query's grouping tree under treeBuilder.Groups.
      _TreeNodeUtility._traverseGrouping<IDimensionValueGroup, IQueryGrouping>(groups, null, 0, new _TreeNodeGroupingTraverseCallback<IDimensionValueGroup, IQueryGrouping>(treeBuilder.AddGroupNode));
      return treeBuilder.Groups;
    }

    private IOrdinalDimension _createOrdinalDimension(IValueEncodingDefinition valueDefinition, IDataSlices dataSlices) {
      IDataFieldDefinition dataFieldDefinition = null;
      bool ignoreEmptyData = false;
      ISortDefinition sortDefinition = null;
      // The checks run in a fixed order (xy, then aggregate, then x-field), and the first matching
      // interface supplies the exclude-nulls flag, the sort and the field.
      if (valueDefinition is IXyValueEncodingDefinition) {
        var xyFieldDefinition = valueDefinition as IXyValueEncodingDefinition;
        ignoreEmptyData = xyFieldDefinition._excludeNulls;
        sortDefinition = xyFieldDefinition._sortDefinition;
        dataFieldDefinition = xyFieldDefinition._getDataFieldDefinition();
      }
      else if (valueDefinition is IAggregateValueEncodingDefinition) {
        var aggregateFieldDefinition = valueDefinition as IAggregateValueEncodingDefinition;
        ignoreEmptyData = aggregateFieldDefinition._excludeNulls;
        sortDefinition = aggregateFieldDefinition._sortDefinition;
        dataFieldDefinition = aggregateFieldDefinition._getDataFieldDefinition();
      }
      else if (valueDefinition is IXFieldEncodingDefinition) {
        var xFieldDefinition = valueDefinition as IXFieldEncodingDefinition;
        ignoreEmptyData = xFieldDefinition._excludeNulls;
        sortDefinition = xFieldDefinition._sortDefinition;
        dataFieldDefinition = xFieldDefinition._getXDataFieldDefinition();
      }
      // Without a field, only range encodings are accepted: the dimension is keyed on the
      // lower-bound field and holds no values, and anything else raises AssertError.
      if (dataFieldDefinition == null) {
        List<IDimensionValue> values = new List<IDimensionValue>();
        IDataFieldDefinition lowerFieldDefinition = null;
        IRangeValueEncodingDefinition rangeDefinition = valueDefinition as IRangeValueEncodingDefinition;
        if (rangeDefinition != null) {
          lowerFieldDefinition = rangeDefinition._lowerFieldDefinition;
        }
        if (lowerFieldDefinition == null) {
          throw new AssertError(ErrorCode.UnexpectedNullValue);
        }
        return new _OrdinalDataFieldDimension(lowerFieldDefinition, values.toArray());
      }
      ValueCollector valueCollector = new ValueCollector();
      IQuery query = _BuildInQueryBuilderCollection._defaultBuildInQueryBuilders()._dataSlicesQuery(dataSlices, null, null);
      var groupByOptions = new List<QueryGroupByOption>();
      // A single-level grouping by the field with its sort definition and no filter, so the groups
      // come out as a flat, sorted list of distinct keys.
      groupByOptions.push(new QueryGroupByOption(new _GroupingDefinition(dataFieldDefinition, sortDefinition, null)));
      List<IQueryGrouping> groups = query.groupBy(groupByOptions).query().groups;
      // These must be set before the traversal, because VisitGrouping reads the flag and appends
      // to both lists.
      valueCollector.ExcludeNulls = ignoreEmptyData;
      valueCollector.DimensionValues = new List<IDimensionValue>();
      valueCollector.ValueGroups = new List<IDimensionValueGroup>();
      _TreeNodeUtility._traverseDFS<IQueryGrouping>(groups, new _TreeNodeTraverseCallback<IQueryGrouping>(valueCollector.VisitGrouping), 0);
      _OrdinalDataFieldDimension dimension = new _OrdinalDataFieldDimension(dataFieldDefinition, valueCollector.DimensionValues.toArray());
      // Each collected group has no parent; they are added to the dimension's group list in visit
      // order.
      foreach (IDimensionValueGroup dimensionValueGroup in valueCollector.ValueGroups) {
        dimension._dimensionValueGroups1().push(dimensionValueGroup);
      }
      return dimension;
    }

    private List<IOrdinalDimensionValue> _createOrdinalDimensionValues(List<IDimensionValueGroup> dimensionValueGroups) {
      OrdinalValueCollector ordinalValueCollector = new OrdinalValueCollector();
      ordinalValueCollector.Builder = this;
      ordinalValueCollector.OrdinalValues = new List<IOrdinalDimensionValue>();
      _TreeNodeUtility._traverseDFS<IDimensionValueGroup>(dimensionValueGroups, new _TreeNodeTraverseCallback<IDimensionValueGroup>(ordinalValueCollector.VisitGroup), 0);
      return ordinalValueCollector.OrdinalValues;
    }

    /// <summary>
    /// Builds the key path root-first by recursing to the parent before appending its own key; a
    /// leaf B under root A yields [A-key, B-key], each holding that level's slices.
    /// </summary>
    public static List<IDimensionValueGroupKey> _buildDimensionValueGroupKeyList(IDimensionValueGroup dimensionValueGroup) {
      List<IDimensionValueGroupKey> list = new List<IDimensionValueGroupKey>();
      if (dimensionValueGroup.parent != null) {
        // The parent's path is pushed as an array, so its elements are appended in order ahead of
        // this group's key.
        list.push(_buildDimensionValueGroupKeyList(dimensionValueGroup.parent).toArray());
      }
      list.push(new _DimensionValueGroupKey(dimensionValueGroup.key, dimensionValueGroup._dataSlices));
      return list;
    }

    /// <summary>
    /// Same root-first order as the key list, but with raw keys only: a leaf B under A gives [A,
    /// B].
    /// </summary>
    private List<DataValueType> _buildHierarchicalKeys(IDimensionValueGroup dimensionValueGroup) {
      List<DataValueType> list = new List<DataValueType>();
      if (dimensionValueGroup.parent != null) {
        list = this._buildHierarchicalKeys(dimensionValueGroup.parent);
      }
      DataValueType dataValueType = dimensionValueGroup.key;
      list.push(dataValueType);
      return list;
    }

    /// <inheritdoc/>
    public IQueryInterface queryInterface(string name) {
      // Only the IDimensionBuilder name is answered; any other name, IQueryInterface included,
      // returns null.
      if (name == "IDimensionBuilder") {
        return this;
      }
      return null;
    }

    /// <summary>
    /// Mirrors the query's grouping tree as dimension value groups and keeps the root nodes in
    /// Groups, which must be assigned before use.
    /// </summary>
    private sealed class GroupTreeBuilder
    {
      public List<IDimensionValueGroup> Groups;

      internal IDimensionValueGroup AddGroupNode(IDimensionValueGroup parent, IQueryGrouping grouping, int level) {
        // Each node keeps the grouping's key and slices and links back to its parent for later
        // key-path building.
        _DimensionValueGroup dimensionValueGroup = new _DimensionValueGroup(grouping.key, grouping._dataSlices, parent);
        if (parent == null)
        {
          // Roots are collected here, and nested nodes are attached only to their parent's
          // children.
          this.Groups.push(dimensionValueGroup);
        }
        else
        {
          parent.children.push(dimensionValueGroup);
        }
        return dimensionValueGroup;
      }
    }

    private sealed class ValueCollector
    {
      public bool ExcludeNulls;

      public List<IDimensionValue> DimensionValues;

      public List<IDimensionValueGroup> ValueGroups;

      internal void VisitGrouping(IQueryGrouping grouping, int level)
      {
        // Null keys are dropped entirely when ExcludeNulls is set, so they neither take a number
        // nor form a group.
        if (this.ExcludeNulls && grouping.key == null)
        {
          return;
        }
        _DimensionValue dimensionValue = new _DimensionValue(grouping.key);
        DimensionValues.push(dimensionValue);
        // The number is the 1-based position after the push; with keys null, X and Y and nulls
        // excluded, X gets 1 and Y gets 2.
        dimensionValue._updatevalue(DimensionValues.Count);
        // Every kept value gets its own parentless group that holds exactly that one value.
        _DimensionValueGroup dimensionValueGroup = new _DimensionValueGroup(grouping.key, grouping._dataSlices, null);
        dimensionValueGroup._dimensionValues().push(dimensionValue);
        this.ValueGroups.push(dimensionValueGroup);
      }
    }

    /// <summary>
    /// Turns the leaves of a value-group tree into ordinal values, using Builder for the
    /// hierarchical key lists.
    /// </summary>
    private sealed class OrdinalValueCollector
    {
      public _OrdinalDimensionBuilder Builder;

      public List<IOrdinalDimensionValue> OrdinalValues;

      internal void VisitGroup(IDimensionValueGroup dimensionValueGroup, int level)
      {
        // Only leaves become ordinal values; inner groups are skipped and get no value of their
        // own.
        if (dimensionValueGroup.children.Count != 0)
        {
          return;
        }
        // The value keeps the leaf's key together with the key path from root to leaf.
        _OrdinalDimensionValue ordinalDimensionValue = new _OrdinalDimensionValue(dimensionValueGroup.key, _OrdinalDimensionBuilder._buildDimensionValueGroupKeyList(dimensionValueGroup));
        List<DataValueType> hierarchicalKeys = this.Builder._buildHierarchicalKeys(dimensionValueGroup);
        ordinalDimensionValue._hierarchicalKeys.push(hierarchicalKeys.toArray());
        dimensionValueGroup._dimensionValues().push(ordinalDimensionValue);
        this.OrdinalValues.push(ordinalDimensionValue);
        // Values are numbered 1-based across all leaves in traversal order; leaves A/x, A/y and
        // B/z become 1, 2 and 3, so numbering does not restart under each parent.
        ordinalDimensionValue._updatevalue(this.OrdinalValues.Count);
      }
    }
  }
}
