using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
    /// <summary>
    /// The tables a query reads: its base table, then each table on either side of its joins, each
    /// once. Written from its callers (the view models call it as QueryTableExtractor.Tables(query)
    /// and as query.Tables()).
    /// </summary>
    internal static class QueryTableExtractor
    {
        public static List<TableReference> Tables(this SelectQuery query)
        {
            if (query == null)
                throw new ArgumentNullException(nameof(query));
            return new QueryElement[] { query.From.BaseTable }
                .Concat(query.From.Joins.SelectMany(j => new[] { j.Left, j.Right }))
                .OfType<TableReference>()
                .Distinct()
                .ToList();
        }
    }
}
