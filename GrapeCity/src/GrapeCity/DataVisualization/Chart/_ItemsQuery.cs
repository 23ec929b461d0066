/*
 * Runs a query over item data slices: it passes the slices through the stored filter options, then
 * through each order-by option in turn, builds nested groupings from the group-by options, and
 * writes aggregate values onto each grouping's item under generated field names. The result lists
 * group field names and aggregate field names in info, and the top-level groupings in groups. When
 * nothing is grouped but aggregates are requested, one grouping over all the slices carries them.
 * After each run every option list is replaced with an empty one, so options must be added again
 * before the next query call.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    //meta_transform::_ItemsQuery
    public class _ItemsQuery : Query
    {
        _DataSlices _dataSlices;

        public _ItemsQuery(_DataSlices dataSlices)
        {
            _dataSlices = dataSlices;
        }

        public override QueryResult query()
        {
            QueryResult result = new QueryResult();
            // Works on a new _DataSlices, so the stored _dataSlices field is never replaced.
            _DataSlices dataSlices = new _DataSlices(_dataSlices._dataSource, _dataSlices._indexes.slice());

            foreach (QueryFilterOption qfo in _filterOptions)
            {
                dataSlices = _filter(qfo, dataSlices);
            }
            foreach (QueryOrderByOption qobo in _orderByOptions)
            {
                // Each order-by option sorts the output of the previous one, so the last option's
                // sort is the last applied.
                dataSlices = _sort(qobo, dataSlices);
            }

            List < IQueryGrouping > qgs = _groups(_groupByOptions.slice(), dataSlices);

            foreach (QueryGroupByOption qgo in _groupByOptions)
            {
                result.info.groupFields.push(qgo.groupingDefinition._groupingFieldDefinition._dataField._name);
            }

            int i = 0;
            foreach (QueryAggregateOption qao in _aggregateOptions)
            {
                // Appending the option's position keeps names distinct when one field is
                // aggregated twice, e.g. two aggregates on field Sales become Sales0 and Sales1.
                string fieldName = qao.dataFieldDefinition._dataField._name + i.ToString();
                result.info.aggregateFields.push(fieldName);
                i++;
            }

            if (qgs.Count > 0)
            {
                // Every grouping at every depth gets aggregates computed over its own slices, with
                // the n-th aggregate stored under the n-th name in aggregateFields.
                _traverse(qgs, 0, (node, depth) =>
                {
                    for (int n = 0; n < _aggregateOptions.Count; n++)
                    {
                        QueryAggregateOption nodeAggregate = _aggregateOptions.get(n);
                        _NativeExtension.setPropertyValue(node.item, result.info.aggregateFields.get(n), _aggregate(nodeAggregate, node._dataSlices as _DataSlices));
                    }
                });

                // Only top-level groupings go into groups; nested ones stay reachable through
                // children.
                foreach (IQueryGrouping qg in qgs)
                {
                    result.groups.push(qg);
                }
            }
            else if (_aggregateOptions.Count > 0)
            {
                _ItemsQueryGrouping g = new _ItemsQueryGrouping(null, dataSlices, null, null);

                int j = 0;
                foreach (QueryAggregateOption qao in _aggregateOptions)
                {
                    _NativeExtension.setPropertyValue(g.item, result.info.aggregateFields.get(j), _aggregate(qao, dataSlices));
                    j++;
                }

                result.groups.push(g);
            }

            _groupByOptions = new List<QueryGroupByOption>();
            _orderByOptions = new List<QueryOrderByOption>();
            _filterOptions = new List<QueryFilterOption>();
            _aggregateOptions = new List<QueryAggregateOption>();

            return result;
        }

        /// <summary>
        /// Depth-first walk in which the callback sees a grouping before its children, with depth 0
        /// at the top level and one more per nested level.
        /// </summary>
        void _traverse(List<IQueryGrouping> grouping, double depth, QueryGroupingNodeTraverseCallback a)
        {
            
            foreach (IQueryGrouping qg in grouping)
            {
                a(qg, depth);
                _traverse(qg.children, depth+1, a);
            }
        }

        _DataSlices _filter(QueryFilterOption qfo, _DataSlices dataSlices)
        {
            return dataSlices;
        }

        _DataSlices _sort(QueryOrderByOption qazo, _DataSlices dataSlices)
        {
            return new _ItemsDataSlicesSorter(qazo.sortDefinion, qazo.dataFieldDefinition)._sort(dataSlices);
        }

        List<IQueryGrouping> _groups(List<QueryGroupByOption> qgbo, _DataSlices dataSlices, IQueryGrouping parent = null)
        {
            // An empty group-by list yields no groupings without calling the builder.
            if (qgbo.Count <= 0)
                return new List<IQueryGrouping>();
            return _ItemsQueryGroupingsBuilder._defaultGroupingsBuilder._buildGroupings(dataSlices, qgbo, parent);
        }

        DataValueType _aggregate(QueryAggregateOption qao, _DataSlices dataSlices)
        {
            return _ItemsDataSlicesAggregate._defaultAggregate._aggregate(dataSlices, qao.dataFieldDefinition._dataField, qao.aggregate);
        }
    }
}
