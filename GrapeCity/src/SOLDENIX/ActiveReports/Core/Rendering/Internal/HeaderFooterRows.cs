/*
 * Holds the rows of one table header or footer along with its repeat-on-new-page and
 * print-at-bottom flags, and exposes them as a fixed read-only list. The flags are read from the
 * model definition when the object is built.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  internal sealed class HeaderFooterRows : ITableHeaderFooterRows, IItemCollection<ITableRow>, IReadOnlyList<ITableRow>, IReadOnlyCollection<ITableRow>, IEnumerable<ITableRow>, IEnumerable
  {
    private readonly IList<ITableRow> rows;
    private bool repeatOnNewPage;
    private bool printAtBottom;

    internal HeaderFooterRows(HeaderFooter headerFooter, IEnumerable<ITableRow> rows)
    {
      this.RepeatOnNewPage = headerFooter.RepeatOnNewPage;
      // Only a Footer can carry PrintAtBottom; for any other HeaderFooter the flag stays false.
      this.PrintAtBottom = headerFooter is Footer footer && footer.PrintAtBottom;
      // The rows are copied into an array, so Count and the indexer do not change afterwards. An
      // empty sequence gives a valid collection with no rows.
      this.rows = (IList<ITableRow>) rows.ToArray<ITableRow>();
    }

    public bool RepeatOnNewPage
    {
      get => this.repeatOnNewPage;
      private set => this.repeatOnNewPage = value;
    }

    public int Count => this.rows.Count;

    public ITableRow this[int index] => this.rows[index];

    public IEnumerator<ITableRow> GetEnumerator() => this.rows.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => (IEnumerator) this.GetEnumerator();

    public bool PrintAtBottom
    {
      get => this.printAtBottom;
      private set => this.printAtBottom = value;
    }
  }
}
