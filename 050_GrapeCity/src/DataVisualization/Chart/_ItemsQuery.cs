/*
 * Runs one query over a _DataSlices view. The accumulated order-by options reorder a copy of the
 * view in turn, the group-by options turn it into a tree of groupings, and each aggregate option
 * is computed per grouping node and stored as a property on that node's item. Without groupings
 * but with aggregates, a single grouping over all remaining items carries the totals. The result
 * also lists the group field names and the generated aggregate property names, and every option
 * list is emptied at the end, so each set of options serves one query() call.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ItemsQuery : Query
    {
        private _DataSlices dataSlices;
        public _ItemsQuery(_DataSlices dataSlices)
        {
            this.dataSlices = dataSlices;
        }

        public override QueryResult query()
        {
            var result = new QueryResult();
            // Copies the index list so the steps below work on their own view rather than on the
            // one passed to the constructor.
            var slices = new _DataSlices(this.dataSlices._dataSource, this.dataSlices._indexes.slice());
            foreach (var filterOption in this._filterOptions)
            {
                slices = this._filter(filterOption, slices);
            }
            foreach (var orderByOption in this._orderByOptions)
            {
                slices = this._orderBy(orderByOption, slices);
            }
            var groupings = this._groupBy(this._groupByOptions.slice(), slices);
            foreach (var groupByOption in this._groupByOptions)
            {
                result.info.groupFields.push(groupByOption.groupingDefinition._groupingFieldDefinition._dataField._name);
            }
            for (int i = 0; i < this._aggregateOptions.Count; i++)
            {
                // Aggregate properties are named by field name plus position: two aggregates over
                // Sales become Sales0 and Sales1, which keeps names distinct even for repeated
                // fields.
                var fieldName = this._aggregateOptions.get(i).dataFieldDefinition._dataField._name + i;
                result.info.aggregateFields.push(fieldName);
            }

            if (groupings.Count > 0)
            {
                // traverse visits every node depth first, parents before children, so aggregates
                // are set on nested groups as well as top-level ones, each computed over that
                // node's own slices.
                traverse(groupings, 0, (x, level) => {
                    for (int i = 0; i < this._aggregateOptions.Count; i++)
                    {
                        var aggregateOption = this._aggregateOptions.get(i);
                        var fieldName = aggregateOption.dataFieldDefinition._dataField._name + i;
                        _NativeExtension.setPropertyValue(x.item, result.info.aggregateFields.get(i), this._aggregate(aggregateOption, x._dataSlices as _DataSlices));
                    }
                });
                foreach (var grouping in groupings)
                {
                    result.groups.push(grouping);
                }
            }
            else if (this._aggregateOptions.Count > 0)
            {
                var totalGrouping = new _ItemsQueryGrouping(null, slices, null, null);
                for (int i = 0; i < this._aggregateOptions.Count; i++)
                {
                    var aggregateOption = this._aggregateOptions.get(i);
                    _NativeExtension.setPropertyValue(totalGrouping.item, result.info.aggregateFields.get(i), this._aggregate(aggregateOption, slices));
                }
                result.groups.push(totalGrouping);
            }
            // Because the options are cleared here, a second query() without new options returns a
            // result with no groups.
            this._groupByOptions = new List<QueryGroupByOption>();
            this._orderByOptions = new List<QueryOrderByOption>();
            this._filterOptions = new List<QueryFilterOption>();
            this._aggregateOptions = new List<QueryAggregateOption>();
            return result;
        }

        private void traverse(List<IQueryGrouping> children, double level, QueryGroupingNodeTraverseCallback callback)
        {
            if (children == null)
            {
                return;
            }
            foreach (var child in children)
            {
                callback(child, level);
                this.traverse(child.children, level + 1, callback);
            }
        }

        private _DataSlices _filter(QueryFilterOption option, _DataSlices dataSlices)
        {
            return dataSlices;
        }
        private _DataSlices _orderBy(QueryOrderByOption option, _DataSlices dataSlices)
        {
            var sorter = new _ItemsDataSlicesSorter(option.sortDefinion, option.dataFieldDefinition);
            return sorter._sort(dataSlices);
        }
        /// <summary>
        /// With no group-by options there are no groupings, which sends query() down the
        /// total-grouping path or leaves the result without groups.
        /// </summary>
        private List<IQueryGrouping> _groupBy(List<QueryGroupByOption> options, _DataSlices dataSlices, IQueryGrouping parent = null)
        {
            if (options.Count > 0)
            {
                return _ItemsQueryGroupingsBuilder._defaultGroupingsBuilder._buildGroupings(dataSlices, options, parent);
            }
            return new List<IQueryGrouping>();
        }

        private DataValueType _aggregate(QueryAggregateOption option, _DataSlices dataSlices)
        {
            return _ItemsDataSlicesAggregate._defaultAggregate._aggregate(dataSlices, option.dataFieldDefinition._dataField, option.aggregate);
        }
    }
}
