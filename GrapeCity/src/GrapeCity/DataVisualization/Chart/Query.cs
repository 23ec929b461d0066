/*
 * An abstract base for a chainable query builder. groupBy, orderBy, filter and aggregate each push
 * options into one of four lists that the constructor creates, then return the same instance, so
 * calls can be chained in any order. A subclass implements query() to read those protected lists
 * and build a QueryResult.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class Query : IQuery
    {
        public Query()
        {
            _groupByOptions = new List<QueryGroupByOption>();
            _orderByOptions = new List<QueryOrderByOption>();
            _filterOptions = new List<QueryFilterOption>();
            _aggregateOptions = new List<QueryAggregateOption>();
        }

        /// <summary>
        /// The list is pushed onto, not replaced, so repeated groupBy calls add to earlier options.
        /// The other three builders work the same way.
        /// </summary>
        public IQuery groupBy(List<QueryGroupByOption> queryOptions)
        {
            this._groupByOptions.push(queryOptions.toArray());
            return this;
        }

        public IQuery orderBy(List<QueryOrderByOption> queryOptions)
        {
            this._orderByOptions.push(queryOptions.toArray());
            return this;
        }

        public IQuery filter(List<QueryFilterOption> queryOptions)
        {
            this._filterOptions.push(queryOptions.toArray());
            return this;
        }

        public IQuery aggregate(List<QueryAggregateOption> queryOptions)
        {
            this._aggregateOptions.push(queryOptions.toArray());
            return this;
        }

        /// <summary>
        /// Subclasses turn the collected group, order, filter and aggregate options into a result.
        /// </summary>
        public abstract QueryResult query();

        /// <summary>
        /// Set in the constructor and protected, so a subclass's query() reads them directly.
        /// </summary>
        protected List<QueryGroupByOption> _groupByOptions;
        protected List<QueryOrderByOption> _orderByOptions;
        protected List<QueryFilterOption> _filterOptions;
        protected List<QueryAggregateOption> _aggregateOptions;
    }
}
