/*
 * Lists the distinct non-null tables that a select query reads from, with the FROM base table
 * first and then each table on the left or right side of its joins.
 */
using System;
using System.Collections.Generic;
using System.Linq;

#nullable disable
namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal static class QueryTableExtensions
    {
        public static List<TableReference> Tables(this SelectQuery query)
        {
            if (query == null)
                throw new ArgumentNullException(nameof(query));
            // OfType drops join sides that are not TableReference. For example, base A with joins
            // A–B and B–C yields [A, B, C].
            return new TableReference[] { query.From.BaseTable }.Union(query.From.Joins.SelectMany(j => (IEnumerable<IRelationInfo>) new IRelationInfo[2]
            {
        j.Left,
        j.Right
            }).OfType<TableReference>()).Where(t => t != null).Distinct().ToList();
        }
    }
}
