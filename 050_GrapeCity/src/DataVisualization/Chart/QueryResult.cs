/*
 * Holds what a query returns: the groups it produced, plus an info object listing the group and
 * aggregate field names. Both classes create empty lists in their constructors, so a new result
 * never holds nulls, though the public setters accept any value.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class QueryResult
    {
        private QueryResultInfo _info;
        private List<IQueryGrouping> _groups;

        public QueryResultInfo info
        {
            get
            {
                return _info;
            }
            set
            {
                _info = value;
            }
        }
        public List<IQueryGrouping> groups
        {
            get
            {
                return _groups;
            }
            set
            {
                _groups = value;
            }
        }

        /// <summary>
        /// Starts with an empty group list and empty info, so a query that matches nothing can
        /// return this as it is.
        /// </summary>
        public QueryResult()
        {
            groups = new List<IQueryGrouping>();
            info = new QueryResultInfo();
        }
    }

    public class QueryResultInfo
    {
        private List<string> _groupFields;
        private List<string> _aggregateFields;

        public List<string>  groupFields
        {
            get
            {
                return _groupFields;
            }
            set
            {
                _groupFields = value;
            }
        }
        public List<string> aggregateFields
        {
            get
            {
                return _aggregateFields;
            }
            set
            {
                _aggregateFields = value;
            }
        }

        /// <summary>
        /// Empty field lists let callers add names straight away without null checks.
        /// </summary>
        public QueryResultInfo()
        {
            groupFields = new List<string>();
            aggregateFields = new List<string>();
        }
    }
}
