/*
 * Builds a chart dimension whose values are discrete, numbered positions instead of a continuous
 * scale. build has two paths. A category encoding becomes a tree of value groups from a grouped
 * query over sorted data slices, and each leaf gets a numbered value. Any other encoding is first
 * checked by _isOrdinalDimension, using the axis scale type or the field's data type. If it
 * passes, _ordinalDataFieldDimension groups by a single field and numbers each group key. On both
 * paths numbers start at 1 and follow traversal order.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	/// <si>
	///   <para>
	///     A class to build ordinal dimension.
	///   </para>
	/// </si>
	public class _OrdinalDimensionBuilder : IDimensionBuilder, IQueryInterface
	{
        /// <sic>
        /// Build dimension by giving value definition, detail definitions, axis option and data slices.
        /// </sic>
        /// <si>en
        /// Build dimension by giving value definition, detail definitions, axis option and data slices.
        /// </si>
        public IDimension build(IValueEncodingDefinition valueDefinition, List<ISingleDataFieldDetailEncodingDefinition> detailDefinitions, IAxisOption axisOption, IDataSlices dataSlices)
        {
            // Stays null unless the ordinal path runs, so null comes back for a null value
            // definition or a non-ordinal encoding.
            IOrdinalDimension ordinalDimension = null;
            ISingleDataFieldDetailEncodingDefinition detailDefinition = null;

            if (valueDefinition == null)
            {
                return ordinalDimension;
            }

            // Category encodings take precedence: detailDefinitions and axisOption are not
            // consulted on this path.
            if (valueDefinition is ICartesianCategoryEncodingDefinition)
            {
                ICartesianCategoryEncodingDefinition categoryEncodingDefinition = valueDefinition as ICartesianCategoryEncodingDefinition;
                var dimensionValueGroups = this._createCategoryModels(categoryEncodingDefinition, dataSlices);

                var dimensionValues = this._ordinalDimensionValues(dimensionValueGroups);

                var result = new _CategoryDataFieldDimension(categoryEncodingDefinition._dataFieldDefinitions.toArray(), dimensionValueGroups, dimensionValues.toArray());

                return result;
            }

            // Only the first detail definition matters; an empty list leaves detailDefinition
            // null, which the check below treats like a cluster-group detail.
            if (detailDefinitions.Count > 0)
            {
                detailDefinition = detailDefinitions.get(0);
            }

            if (_OrdinalDimensionBuilder._isOrdinalDimension(valueDefinition, detailDefinition, axisOption))
            {
                ordinalDimension = this._ordinalDataFieldDimension(valueDefinition, dataSlices);
            }

            return ordinalDimension;
        }

        public static bool _isOrdinalDimension(IValueEncodingDefinition valueDefinition, ISingleDataFieldDetailEncodingDefinition detailDefinition, IAxisOption axisOption)
        {
            IXFieldEncodingDefinition xFieldEncodingDefinition = null;
            IXyValueEncodingDefinition xYFieldEncodingDefinition = null;
            IAggregateValueEncodingDefinition aggregateEncodingDefinition = null;

            // An explicit axis scale type decides on its own: Ordinal gives true, any other set
            // type gives false. Inference from the encoding runs only when axisOption is null or
            // its scale type is unset.
            ValueScaleType? valueScaleType = axisOption == null ? null : axisOption.scale.type;

            if (valueScaleType == ValueScaleType.Ordinal)
            {
                return true;
            }
            else if (valueScaleType != null)
            {
                return false;
            }

            if (valueDefinition == null)
            {
                return false;
            }

            // Field-type inference for Xy and aggregate encodings applies only when there is no
            // detail definition or it is a cluster-group detail.
            if (detailDefinition == null || detailDefinition is IClusterGroupDetailEncodingDefintion)
            {
                if (valueDefinition is IXyValueEncodingDefinition)
                {
                    xYFieldEncodingDefinition = valueDefinition as IXyValueEncodingDefinition;
                }

                if (xYFieldEncodingDefinition != null && xYFieldEncodingDefinition._getDataFieldDefinition() != null)
                {
                    // An Xy encoding over a String or Boolean field counts as ordinal only when
                    // its aggregate equals default(Aggregate).
                    if ((xYFieldEncodingDefinition._getDataFieldDefinition()._dataField._type() == DataType.String || xYFieldEncodingDefinition._getDataFieldDefinition()._dataField._type() == DataType.Boolean)
                        && xYFieldEncodingDefinition._getAggregate() == default(Aggregate))
                    {
                        return true;
                    }
                }

                if (valueDefinition is IAggregateValueEncodingDefinition)
                {
                    aggregateEncodingDefinition = valueDefinition as IAggregateValueEncodingDefinition;
                }

                if (aggregateEncodingDefinition != null && aggregateEncodingDefinition._getDataFieldDefinition() != null)
                {
                    if (aggregateEncodingDefinition._getDataFieldDefinition()._dataField._type() == DataType.String || aggregateEncodingDefinition._getDataFieldDefinition()._dataField._type() == DataType.Boolean)
                    {
                        Aggregate? aggregate = aggregateEncodingDefinition._getAggregate();

                        // An aggregate encoding over a String or Boolean field counts as ordinal
                        // only with the List aggregate; any other aggregate falls through to the
                        // X-field check.
                        if (aggregate == Aggregate.List)
                        {
                            return true;
                        }
                    }
                }
            }

            // Reached regardless of the detail definition: an X-field encoding is ordinal when its
            // X field is String or Boolean.
            if (valueDefinition is IXFieldEncodingDefinition)
            {
                xFieldEncodingDefinition = valueDefinition as IXFieldEncodingDefinition;
            }

            if (xFieldEncodingDefinition == null)
            {
                return false;
            }

            if (xFieldEncodingDefinition._getXDataFieldDefinition() == null)
            {
                return false;
            }

            if (xFieldEncodingDefinition._getXDataFieldDefinition()._dataField._type() == DataType.String || xFieldEncodingDefinition._getXDataFieldDefinition()._dataField._type() == DataType.Boolean)
            {
                return true;
            }

            return false;
        }

		/// <summary>
		/// Returns only the root groups; deeper levels hang off each root's children.
		/// </summary>
		protected List<IDimensionValueGroup> _createCategoryModels(ICartesianCategoryEncodingDefinition categoryEncodingDefinition, IDataSlices dataSlices)
		{
			List<IDimensionValueGroup> result = new List<IDimensionValueGroup>();

			var groupingDefinitions = categoryEncodingDefinition._hierarchicalGroupingDefinitions.slice();

			// Slices are sorted by the category's slice sort definition against the first grouping
			// field, so at least one grouping definition is required.
			var sortedDataSlices = new _DataSlicesSorter(categoryEncodingDefinition._dataSliceSortDefinition, groupingDefinitions.get(0)._dataFieldDefinition)._sort(dataSlices);

			var query = _BuildInQueryBuilderCollection._defaultBuildInQueryBuilders()._dataSlicesQuery(sortedDataSlices, null, null);

			var groupByOptions = new List<QueryGroupByOption>();

			// Group-by options are added in the reverse order of the hierarchical grouping
			// definitions.
			foreach (var x in groupingDefinitions.reverse())
			{
				// Every level shares the category's sort definition but keeps its own filter.
				groupByOptions.push(new QueryGroupByOption(new _GroupingDefinition(x._dataFieldDefinition, ((ICategoryEncodingDefinition)categoryEncodingDefinition)._sortDefinition, x._filter)));
			}

			var queryGropings = query.groupBy(groupByOptions).query().groups;

			// The callback gets the model built for the enclosing group (null at the top) and the
			// query group. It returns the new model so it serves as d for that group's children.
			// Top-level models go into result, and the rest are appended to their parent's
			// children.
			_TreeNodeUtility._traverseGrouping<IDimensionValueGroup, IQueryGrouping>(queryGropings, null, 0, (d, p, i) =>
			{
				var dimensionValueGroup = new _DimensionValueGroup(p.key, p._dataSlices, d);

				if (d == null)
				{
					result.push(dimensionValueGroup);
				}
				else
				{
					d.children.push(dimensionValueGroup);
				}

				return dimensionValueGroup;
			}
			);

			return result;
		}

		/// <summary>
		/// Field, null exclusion and sort come from the first matching interface, tested in the
		/// order Xy, aggregate, X-field.
		/// </summary>
		private IOrdinalDimension _ordinalDataFieldDimension(IValueEncodingDefinition valueDefinition, IDataSlices dataSlices)
		{
			IDataFieldDefinition dataFieldDefinition = null;
			bool excludeNull = false;
			ISortDefinition sortDefinition = null;

			IRangeValueEncodingDefinition rangeValueEncodingDefinition = null;

			if (valueDefinition is IXyValueEncodingDefinition)
			{
				var xYFieldValueEncoding = valueDefinition as IXyValueEncodingDefinition;
				excludeNull = xYFieldValueEncoding._excludeNulls;
				sortDefinition = xYFieldValueEncoding._sortDefinition;
				dataFieldDefinition = xYFieldValueEncoding._getDataFieldDefinition();
			}
			else if (valueDefinition is IAggregateValueEncodingDefinition)
			{
				var aggregateEncoding = valueDefinition as IAggregateValueEncodingDefinition;
				excludeNull = aggregateEncoding._excludeNulls;
				sortDefinition = aggregateEncoding._sortDefinition;
				dataFieldDefinition = aggregateEncoding._getDataFieldDefinition();
			}
			else if (valueDefinition is IXFieldEncodingDefinition)
			{
				var xFieldEncoding = valueDefinition as IXFieldEncodingDefinition;
				excludeNull = xFieldEncoding._excludeNulls;
				sortDefinition = xFieldEncoding._sortDefinition;
				dataFieldDefinition = xFieldEncoding._getXDataFieldDefinition();
			}

			// With no field found, the dimension falls back to a range encoding's lower field and
			// carries no values; an AssertError is thrown if there is no lower field either.
			if (dataFieldDefinition == null)
			{
				IDataFieldDefinition lowerFieldDefinition = null;

				var collection = new List<IDimensionValue>();

				if (valueDefinition is IRangeValueEncodingDefinition)
				{
					rangeValueEncodingDefinition = valueDefinition as IRangeValueEncodingDefinition;
				}

				if (rangeValueEncodingDefinition != null)
				{
					lowerFieldDefinition = rangeValueEncodingDefinition._lowerFieldDefinition;
				}

				if (lowerFieldDefinition == null)
				{
					throw new AssertError(ErrorCode.UnexpectedNullValue);
				}

				return new _OrdinalDataFieldDimension(lowerFieldDefinition, collection.toArray());
			}
			else
			{
				//get grouping definition
				var queryBuilder = _BuildInQueryBuilderCollection._defaultBuildInQueryBuilders()._dataSlicesQuery(dataSlices, null, null);

				var groupByOptions = new List<QueryGroupByOption>();

				// A single flat grouping on the field with no filter, ordered by the encoding's
				// sort definition.
				groupByOptions.push(new QueryGroupByOption(new _GroupingDefinition(dataFieldDefinition, sortDefinition, null)));

				var groupings = queryBuilder.groupBy(groupByOptions).query().groups;

				//don'need filter here
				var dimensionValues = new List<IDimensionValue>();
				var dimensionValueGroups = new List<IDimensionValueGroup>();

				_TreeNodeUtility._traverseDFS(groupings, (group, i) =>
				{
					// Skipped null keys use no number, because numbers come from the list count
					// after each push. Example: keys A, null, B with excludeNull set give A = 1, B
					// = 2.
					if (excludeNull == true && group.key == null)
					{
						return;
					}

					var dimensionValue = new _DimensionValue(group.key);
					dimensionValues.push(dimensionValue);

					dimensionValue._updatevalue(dimensionValues.Count);

					// Each group here has a null third argument and holds exactly the one value
					// made from its key.
					var dimensionValueGroup = new _DimensionValueGroup(group.key, group._dataSlices, null);
					dimensionValueGroup._dimensionValues().push(dimensionValue);
					dimensionValueGroups.push(dimensionValueGroup);
				});

				var result = new _OrdinalDataFieldDimension(dataFieldDefinition, dimensionValues.toArray());

				// The groups are attached to the dimension only after it is built with the value
				// array.
				foreach (var valueGroup in dimensionValueGroups)
				{
					result._dimensionValueGroups1().push(valueGroup);
				}

				return result;
			}
		}

		/// <summary>
		/// Only leaf groups get values, numbered in the order _traverseDFS reaches them. Example:
		/// 2020 with children Q1, Q2 and 2021 with child Q1 gives 1, 2, 3 if the traversal goes
		/// 2020's leaves first. Inner groups get no values.
		/// </summary>
		private List<IOrdinalDimensionValue> _ordinalDimensionValues(List<IDimensionValueGroup> dimensionValueGroups)
		{
			var result = new List<IOrdinalDimensionValue>();

			_TreeNodeUtility._traverseDFS(dimensionValueGroups, (d, i) =>
			{
				if (d.children.Count == 0)
				{
					// The value carries two root-to-leaf chains: key objects with their data
					// slices here, and bare keys in _hierarchicalKeys below.
					var dimensionValue = new _OrdinalDimensionValue(d.key, _buildDimensionValueGroupKeyList(d));

					var hierarchicalKeys = this._dimensionValueGroupKeys(d);

					dimensionValue._hierarchicalKeys.push(hierarchicalKeys.toArray());
					d._dimensionValues().push(dimensionValue);
					result.push(dimensionValue);

					dimensionValue._updatevalue(result.Count);
				}
			});

			return result;
		}

		/// <summary>
		/// Recurses up through parent before adding this group, so the list runs from the root
		/// down. Example: Q1 under 2020 gives [2020 key, Q1 key].
		/// </summary>
		public static List<IDimensionValueGroupKey> _buildDimensionValueGroupKeyList(IDimensionValueGroup dimensionValueGroup)
		{
			List<IDimensionValueGroupKey> result = new List<IDimensionValueGroupKey>();

			if (dimensionValueGroup.parent != null)
			{
				result.push(_buildDimensionValueGroupKeyList(dimensionValueGroup.parent).toArray());
			}

			result.push(new _DimensionValueGroupKey(dimensionValueGroup.key, dimensionValueGroup._dataSlices));

			return result;
		}

		/// <summary>
		/// Same root-first recursion as _buildDimensionValueGroupKeyList, but it collects only the
		/// raw key values, with no data slices.
		/// </summary>
		private List<DataValueType> _dimensionValueGroupKeys(IDimensionValueGroup dimensionValueGroup)
		{
			List<DataValueType> result = new List<DataValueType>();

			if (dimensionValueGroup.parent != null)
			{
				result.push(this._dimensionValueGroupKeys(dimensionValueGroup.parent).toArray());
			}

			var key = dimensionValueGroup.key;

			result.push(key);

			return result;
		}

		/// <summary>
		/// Only the exact name "IDimensionBuilder" returns this builder; any other name, including
		/// "IQueryInterface", returns null.
		/// </summary>
		public IQueryInterface queryInterface(string name)
		{
			if (name == "IDimensionBuilder")
			{
				return this;
			}

			return null;
		}
	}
}
