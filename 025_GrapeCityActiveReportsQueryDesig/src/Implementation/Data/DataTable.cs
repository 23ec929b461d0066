/*
 * Builds a table from column and row sequences and treats null for either as empty. Rows are
 * copied into a list before wrapping, while columns are wrapped as given.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.QueryDesigner.Joins;
namespace GrapeCity.ActiveReports.QueryDesigner.Implementation.Data;

public sealed class DataTable
{
    public DataTable(IEnumerable<DataColumn> columns, IEnumerable<DataRow> rows)
    {
        Columns = ItemCollections.ToItemCollection(columns ?? Enumerable.Empty<DataColumn>());
        Rows = ItemCollections.ToItemCollection((rows ?? Enumerable.Empty<DataRow>()).ToList());
    }

    public IItemCollection<DataColumn> Columns { get; private set; }

    public IItemCollection<DataRow> Rows { get; private set; }
}
