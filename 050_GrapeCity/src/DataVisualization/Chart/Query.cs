/*
 * Holds the query options for chart data and leaves the query itself to subclasses. groupBy,
 * orderBy, filter and aggregate each hand their options to the matching protected list and return
 * the same instance, so calls can be chained before a subclass's query() reads the lists to build
 * a QueryResult.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using GrapeCity.DataVisualization;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;

    public abstract class Query : IQuery
    {
        /// <summary>
        /// Created empty in the constructor and never reassigned here, so subclasses can read them
        /// without null checks.
        /// </summary>
        protected List<QueryGroupByOption> _groupByOptions;
        protected List<QueryOrderByOption> _orderByOptions;
        protected List<QueryFilterOption> _filterOptions;
        protected List<QueryAggregateOption> _aggregateOptions; 

        public Query()
        {
            _groupByOptions = new List<QueryGroupByOption>();
            _orderByOptions = new List<QueryOrderByOption>();
            _filterOptions = new List<QueryFilterOption>();
            _aggregateOptions = new List<QueryAggregateOption>();
        }

        public IQuery groupBy(
            List<QueryGroupByOption> queryOptions)
        {
            // The list's contents go to push as an array, and nothing in this class clears the
            // lists, so options from earlier calls stay in place.
            _groupByOptions.push(queryOptions.toArray());
            return this;
        }

        public IQuery orderBy(
            List<QueryOrderByOption> queryOptions)
        {
            _orderByOptions.push(queryOptions.toArray());
            return this;
        }

        public IQuery filter(
            List<QueryFilterOption> queryOptions)
        {
            _filterOptions.push(queryOptions.toArray());
            return this;
        }

        public IQuery aggregate(
            List<QueryAggregateOption> queryOptions)
        {
            _aggregateOptions.push(queryOptions.toArray());
            return this;
        }

        /// <summary>
        /// Each subclass reads the four option lists to produce its grouped result.
        /// </summary>
        public abstract QueryResult query();
    }
}
