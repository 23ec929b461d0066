/*
 * Holds a query outcome: a list of groupings and an info object naming the group fields and
 * aggregate fields. Both constructors start every list empty and create the info object, so a
 * fresh result has no null members until a setter assigns one.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class QueryResult
    {
        public QueryResult()
        {
            groups = new List<IQueryGrouping>();
            info = new QueryResultInfo();
        }

        private QueryResultInfo _info;
        /// <summary>
        /// Replacing info or groups through a setter drops the constructor's empty defaults.
        /// </summary>
        public QueryResultInfo info { get => _info; set => _info = value; }
        private List<IQueryGrouping> _groups;
        public List<IQueryGrouping> groups { get => _groups; set => _groups = value; }
    }

    public class QueryResultInfo
    {
        public QueryResultInfo()
        {
            groupFields = new List<string>();
            aggregateFields = new List<string>();
        }

        private List<string> _groupFields;
        public List<string> groupFields { get => _groupFields; set => _groupFields = value; }
        private List<string> _aggregateFields;
        public List<string> aggregateFields { get => _aggregateFields; set => _aggregateFields = value; }
    }
}
