/*
 * Holds the rows of a table header or footer as a read-only list, copied into an array when it is
 * constructed. It also carries the RepeatOnNewPage flag and, for footers only, PrintAtBottom.
 * TableGroupComponent uses it both for real rows and for an empty set that keeps these flags when
 * a group has no rows.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  internal sealed class TableHeaderFooterRows : ITableHeaderFooterRows, IItemCollection<ITableRow>, IReadOnlyList<ITableRow>, IEnumerable<ITableRow>, IEnumerable, IReadOnlyCollection<ITableRow>
  {
    private readonly IList<ITableRow> items;
    private bool repeatOnNewPage;
    private bool printAtBottom;

    internal TableHeaderFooterRows(HeaderFooter headerFooter, IEnumerable<ITableRow> rows)
    {
      this.RepeatOnNewPage = headerFooter.RepeatOnNewPage;
      // Only a Footer can print at the bottom; headers always get false.
      this.PrintAtBottom = headerFooter is Footer && ((Footer) headerFooter).PrintAtBottom;
      // ToArray enumerates the row sequence once, so Count, the indexer and enumeration all read
      // this fixed snapshot.
      this.items = (IList<ITableRow>) Enumerable.ToArray<ITableRow>(rows);
    }

    public bool RepeatOnNewPage
    {
      get
      {
        return this.repeatOnNewPage;
      }
      private set
      {
        this.repeatOnNewPage = value;
      }
    }

    public int Count
    {
      get
      {
        return this.items.Count;
      }
    }

    public ITableRow this[int index]
    {
      get
      {
        return this.items[index];
      }
    }

    public IEnumerator<ITableRow> GetEnumerator()
    {
      return this.items.GetEnumerator();
    }

    System.Collections.IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    public bool PrintAtBottom
    {
      get
      {
        return this.printAtBottom;
      }
      private set
      {
        this.printAtBottom = value;
      }
    }
  }
}
