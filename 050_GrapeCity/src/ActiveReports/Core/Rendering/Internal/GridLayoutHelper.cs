/*
 * Works out the row and column layout of report grids built from nested span cells. Row heights,
 * per-row header/footer regions and per-column cell lists are each computed by recursive walks
 * over CellGroup, SizedLayoutCell and SpannedCellBase nodes, with HeaderGrid supplying its own
 * heights and columns. Row layouts are built as segment factories called with the available size:
 * GridRow2 combines per-cell factories, and CombineRow and ExpandCell build the continuation for
 * the next page. InCell wraps content as a sized cell and, through SplitMinSize, keeps a minimum
 * height that may be spread over several pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Layout.GridStructs;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  internal static class GridLayoutHelper
  {
    /// <summary>
    /// Collection section regions for header footer grids. Returns a dictionary structured in the following way: keys are row indexes, values are header or footer regions.
    /// </summary>
    /// <param name="r">Grid's root item.</param>
    public static IDictionary<int, ISectionRegion> CollectionRowSections(ISpanCell<SegmentFactory<ILayoutItem>> r)
    {
      var result = new Dictionary<int, ISectionRegion>();
      // Both passes visit the same rows with the same start indexes; the forward pass runs last,
      // so where a nested group starts on the same row as its parent, the nested region is the
      // entry left.
      CollectSections(r, result, 0, true);
      CollectSections(r, result, 0);
      return result;
    }

    /// <summary>
    /// Only CellGroup nodes are recorded or descended into. Each child starts at the parent's row
    /// plus the RowSpans of the children before it, whatever the group's direction.
    /// </summary>
    static void CollectSections(ISpanCell<SegmentFactory<ILayoutItem>> grid, IDictionary<int, ISectionRegion> sections, int row, bool reverseOrder = false)
    {
      if (grid is CellGroup<SegmentFactory<ILayoutItem>> repeat)
      {
        if (repeat.Item is ISectionRegion region && region.NewSection) // the first row
        {
          sections[row] = region;
        }

        // The reverse pass starts past the end and subtracts before recursing, so children get the
        // forward start rows: spans 2 and 3 at row 0 start at 0 and 2 in both passes.
        if (reverseOrder) row += repeat.Cells.Sum(c => c.RowSpan);
        foreach (var r in reverseOrder ? repeat.Cells.Reverse() : repeat.Cells)
        {
          if (reverseOrder) row -= r.RowSpan;
          CollectSections(r, sections, row, reverseOrder);
          if (!reverseOrder) row += r.RowSpan;
        }
      }
    }

    /// <summary>
    /// The result has one entry per row of the root's RowSpan, each the tallest height any cell
    /// needs on that row.
    /// </summary>
    public static int[] CollectRowHeights(ISpanCell<SegmentFactory<ILayoutItem>> r)
    {
      var res = new int[r.RowSpan];
      CollectGridHeight(r, res, 0);
      return res;
    }

    static void CollectGridHeight(ISpanCell<SegmentFactory<ILayoutItem>> r, int[] c, int startIndex)
    {
      switch (r)
      {
        case SizedLayoutCell<SegmentFactory<ILayoutItem>> cell when cell.RowSpan == 1:
          // A single-row cell only raises its row to at least its own size.
          c[startIndex] = Math.Max(c[startIndex], cell.Size);
          return;
        case SizedLayoutCell<SegmentFactory<ILayoutItem>> cell when cell.RowSpan > 1:
          // A spanning cell sees only what is already in the array, so rows [10,20] with a 2-row
          // cell of size 50 give a known 30 and a delta of 20, and the last row becomes 40.
          var knownSize = SumRange(c, startIndex, cell.RowSpan);
          var delta = cell.Size - knownSize;
          if (delta > 0)
          {
            var indexTo = startIndex + cell.RowSpan - 1;
            c[indexTo] += delta;
          }

          break;
        case CellGroup<SegmentFactory<ILayoutItem>> repeat:
          var currentIndex = startIndex;
          switch (repeat.Direction)
          {
            case GridDirection.Row:
              // All children of a row group share the same start row, and because spanning cells
              // read heights set earlier, the order of visiting changes the result.
              foreach (var x in repeat.Cells.Reverse())
              {
                CollectGridHeight(x, c, currentIndex);
                //do not need to modify the index
              }

              break;
            case GridDirection.Column:
              foreach (var x in repeat.Cells)
              {
                CollectGridHeight(x, c, currentIndex);
                currentIndex += x.RowSpan; //increase by rowSpan
              }

              break;
          }

          break;
        case SpannedCellBase<SegmentFactory<ILayoutItem>> custom:
          // Custom cells overwrite their rows with their own heights instead of taking a maximum.
          custom.GetHeights().CopyTo(c, startIndex);
          break;
      }
    }

    /// <summary>
    /// Adds spanCount entries from start; zero gives 0, and a range past the end throws
    /// IndexOutOfRangeException.
    /// </summary>
    public static int SumRange(int[] widths, int start, int spanCount)
    {
      var size = 0;
      for (var i = 0; i < spanCount; i++)
      {
        size += widths[start + i];
      }

      return size;
    }

    /// <summary>
    /// Builds one list per column of the grid's ColSpan, fills it from the grid tree, and pairs
    /// each list with its width as a stripe.
    /// </summary>
    public static LazyList<LayoutHelpers.Stripe<T>> FillColumnData<T>(ISpanCell<SegmentFactory<T>> data, int[] widths, bool rtl = false)
    {
      var columns = Enumerable.Range(0, data.ColSpan).Select(_ => new List<LayoutHelpers.Cell<T>>()).ToArray();

      FillColumns(columns, 0, 0, data, rtl);

      IEnumerable<int> sizes = widths;
      // In right-to-left mode the columns are filled mirrored, so the widths are reversed to stay
      // with their columns.
      if (rtl) sizes = Enumerable.Reverse(widths);

      return columns
        .ZipEx(sizes, (c, s) => new LayoutHelpers.Stripe<T>(c, s))
        .ToLazyList();
    }

    private static void FillColumns<T0>(List<LayoutHelpers.Cell<T0>>[] columns, int row, int column, ISpanCell<SegmentFactory<T0>> grid, bool rtl)
    {
      switch (grid)
      {
        case SizedLayoutCell<SegmentFactory<T0>> cell:
        {
          // A sized cell needs positive spans and must fit inside the column array, or
          // ArgumentOutOfRangeException is thrown.
          if (grid.ColSpan <= 0 || column + grid.ColSpan > columns.Length || grid.RowSpan <= 0)
          {
            throw new ArgumentOutOfRangeException(nameof(cell));
          }

          var cell1 = cell;
          // Mirroring gives Length - ColSpan - column: with 5 columns, a 2-wide cell at column 1
          // starts at 2 and covers columns 2 and 3.
          var pos1 = rtl ? columns.Length - (grid.ColSpan - 1) - column - 1 : column;

          columns[pos1].Add(new LayoutHelpers.Cell<T0>(cell1.Content, cell1.Item, grid.RowSpan, grid.ColSpan, Arrangement.Both, cell1.Arrangement, false));
          // The other spanned columns share one placeholder with null content and ColSpan 1, so
          // only the first column carries the content.
          var repeated = new LayoutHelpers.Cell<T0>(null, cell1.Item, grid.RowSpan, 1, Arrangement.Both, cell1.Arrangement, false);
          for (var i = 1; i < grid.ColSpan; i++)
          {
            columns[pos1 + i].Add(repeated);
          }

          break;
        }
        case CellGroup<SegmentFactory<T0>> repeat:
        {
          var repeat1 = repeat;
          foreach (var k in repeat1.Cells)
          {
            FillColumns(columns, row, column, k, rtl);
            // Column groups stack children downward and advance the row; other groups place them
            // side by side and advance the column.
            if (repeat1.Direction == GridDirection.Column)
              row += k.RowSpan;
            else
              column += k.ColSpan;
          }

          break;
        }
        case SpannedCellBase<SegmentFactory<T0>> custom:
          custom.FillColumns<T0>(columns, k => k, rtl);
          break;
      }
    }

    public static ISpanCell<T> MakeCol<T>(int size, LazyList<ILayoutSegment<ISpanCell<T>>> rr)
    {
      return MakeCol<T>(size, rr, (object)null);
    }

    public static ISpanCell<T> MakeCol<T>(int size, LazyList<ILayoutSegment<ISpanCell<T>>> rr, object item)
    {
      return MakeCol<T>(size, LazyListExtensions.Select<ILayoutSegment<ISpanCell<T>>, ISpanCell<T>>(rr, x => x.Body), item);
    }

    /// <summary>
    /// A null list gives null; otherwise the column's row span is the sum of its cells' spans and
    /// its column span the widest cell.
    /// </summary>
    public static ISpanCell<T> MakeCol<T>(int size, LazyList<ISpanCell<T>> rr, object item = null)
    {
      if (rr == null)
        return null;
      var rowspan = rr.Sum(x => x.RowSpan);
      var colspan = rr.Max(x => x.ColSpan);
      return new CellGroup<T>(rr, GridDirection.Column, size, rowspan, colspan, item);
    }

    /// <summary>
    /// Returns null for a null list. Chop receives two functions: one building the next-page
    /// factory for each cell from its last segment, and one building the row group from the
    /// segments laid out on this page.
    /// </summary>
    public static SegmentFactory<ISpanCell<T>> GridRow2<T>(LazyList<SegmentFactory<ISpanCell<T>>> items, Func<object, SegmentFactory<T>> filler, object item = null)
    {
      if (items == null)
        return null;
      return LayoutCombinators.Chop<ISpanCell<T>, CellGroup<T>>(items,
        rr => LazyListExtensions.Zip<ILayoutSegment<ISpanCell<T>>, SegmentFactory<ISpanCell<T>>, SegmentFactory<ISpanCell<T>>>(rr, items,
          (req, res) => CombineRow(req, res, filler)),
        (rowSpan, r) =>
        {
          // The row spans across the sum of its cells' column spans and is as tall as its tallest
          // cell. The first lambda parameter goes into the size position of the CellGroup
          // constructor, as in MakeCol's call.
          var colSpan = r.Sum(x => x.Body.ColSpan);
          var rowspan = r.Max(x => x.Body.RowSpan);
          var allCompleted = LazyListExtensions.All(r, x => x.IsCompleted);
          return new CellGroup<T>(LazyListExtensions.Select<ILayoutSegment<ISpanCell<T>>, ISpanCell<T>>(r, mm => UpdateArrangementRow(mm, rowspan, allCompleted)), GridDirection.Row, rowSpan, rowspan, colSpan, item);
        });
    }

    /// <summary>
    /// Chooses what a cell of a row continues with after a page, given its segment on the page
    /// (req) and its factory (res).
    /// </summary>
    static SegmentFactory<ISpanCell<T>> CombineRow<T>(ILayoutSegment<ISpanCell<T>> req, SegmentFactory<ISpanCell<T>> res, Func<object, SegmentFactory<T>> filler)
    {
      if (req.Body is SizedLayoutCell<T> cell)
      {
        // A split sized cell resumes with its remaining content, marked as the last part and not
        // repeatable.
        if (req.IsSplit)
        {
          return LayoutCombinators.Select<SizedLayoutCell<T>, ISpanCell<T>>(req.Tail,
            x => ((SizedLayoutCell<T>)x.Body).UpdateArrangementAndRepeatable(Arrangement.Last, false));
        }

        // A finished repeatable cell is laid out again from its own factory on the next page.
        if (cell.Repeatable)
        {
          return LayoutCombinators.Select<ISpanCell<T>, ISpanCell<T>>(res, x => x.Body);
        }

        // Any other finished cell is replaced with filler content for its item, keeping its spans.
        return LayoutCombinators.Select<SizedLayoutCell<T>, T>(filler(cell.Item),
          x => new SizedLayoutCell<T>(x.Body, x.Size, cell.RowSpan, cell.ColSpan, cell.Item, Arrangement.Last, false));
      }

      // A finished nested group is rebuilt as a new row of filler cells; a split one goes on with
      // its tail.
      if (!req.IsSplit)
      {
        return GridRow2(ExpandCell(req.Body, filler).ToLazyList(), filler, null);
      }

      return req.Tail;
    }

    /// <summary>
    /// Row groups expand every child, column groups only their last (bottom) cell, and sized cells
    /// become filler cells; other cell types yield nothing.
    /// </summary>
    static IEnumerable<SegmentFactory<ISpanCell<T>>> ExpandCell<T>(ISpanCell<T> cell, Func<object, SegmentFactory<T>> filler)
    {
      if (cell is CellGroup<T> group)
      {
        if (group.Direction == GridDirection.Row)
        {
          foreach (var x in Enumerable.SelectMany(group.Cells, c => ExpandCell(c, filler)))
            yield return x;
        }
        else if (group.Direction == GridDirection.Column)
        {
          foreach (var x in ExpandCell(LazyListExtensions.Last(group.Cells).Head, filler))
            yield return x;
        }
      }
      else if (cell is SizedLayoutCell<T> sized)
      {
        yield return LayoutCombinators.Select<SizedLayoutCell<T>, T>(filler(sized.Item),
          x => new SizedLayoutCell<T>(x.Body, x.Size, sized.RowSpan, sized.ColSpan, sized.Item, Arrangement.Last, false));
      }
    }

    /// <summary>
    /// Every cell is stretched to the row's height. If some cell of the row continues, a sized cell
    /// that is split, or is not repeatable, keeps only its First arrangement bit.
    /// </summary>
    static ISpanCell<T> UpdateArrangementRow<T>(ILayoutSegment<ISpanCell<T>> x, int rowspan, bool allCompleted)
    {
      var updElem = x.Body.UpdateRowSpan(rowspan);
      if (updElem is SizedLayoutCell<T> cell)
      {
        var needRepeat = !x.IsSplit && cell.Repeatable;
        if (!allCompleted && !needRepeat)
        {
          //Last cell have to be repeated
          return cell.UpdateArrangement(cell.Arrangement & Arrangement.First);
        }
        return cell;

      }
      // A finished nested group inside an unfinished row has its bottom-edge cells trimmed by
      // Transpose.
      if (!allCompleted && !x.IsSplit)
      {
        return Transpose(updElem);
      }
      return updElem;
    }

    /// <summary>
    /// Keeps only the First arrangement bit on sized cells along the bottom edge: all children of a
    /// row group, but only the last cell of a column group. Other cells are returned unchanged.
    /// </summary>
    private static ISpanCell<T> Transpose<T>(ISpanCell<T> x)
    {
      if (x is CellGroup<T> group)
      {
        if (group.Direction == GridDirection.Row)
        {
          var cells = LazyListExtensions.Select<ISpanCell<T>, ISpanCell<T>>(group.Cells, Transpose);
          return group.UpdateElements(cells);
        }

        if (group.Direction == GridDirection.Column)
        {
          var last = LazyListExtensions.Last(group.Cells).Head;
          // The cell list is rebuilt from all but the last cell, followed by the transposed last
          // cell.
          var cells = LazyListExtensions.Take(group.Cells, LazyListExtensions.Count(group.Cells) - 1) | LazyListExtensions.Cons(Transpose(last));
          return group.UpdateElements(cells);
        }
      }

      if (x is SizedLayoutCell<T> cell)
      {
        return cell.UpdateArrangement(cell.Arrangement & Arrangement.First);
      }

      return x;
    }

    /// <summary>
    /// Wraps each laid-out segment in a sized cell one row tall and hspan columns wide, with both
    /// arrangement ends.
    /// </summary>
    public static SegmentFactory<ISpanCell<T>> InCell<T>(object item, SegmentFactory<T> layout, int hspan,
      int minSize = 0, Func<object, SegmentFactory<T>> filler = null, bool repeatable = true, bool canShrink = false)
    {
      var result = LayoutCombinators.Select<SizedLayoutCell<T>, T>(layout, x => new SizedLayoutCell<T>(x.Body, x.Size, 1, hspan, item, Arrangement.Both, repeatable));
      // A zero minimum or a shrinkable cell needs no minimum height.
      if (minSize == 0 || canShrink)
        return result;
      return SplitMinSize(result, filler, minSize);
    }

    private static SegmentFactory<ISpanCell<T>> SplitMinSize<T>(SegmentFactory<SizedLayoutCell<T>> layout, Func<object, SegmentFactory<T>> filler, int minSize)
    {
      return size => GridCellMinSize(layout, filler, minSize, size);
    }

    /// <summary>
    /// Failed results, page breaks and content already at least minSize are returned as they are.
    /// </summary>
    private static ILayoutSegment<ISpanCell<T>> GridCellMinSize<T>(SegmentFactory<SizedLayoutCell<T>> layout, Func<object, SegmentFactory<T>> filler, int minSize, int size)
    {
      var cell = layout(size);
      if (cell.IsFailed)
        return cell;
      if (cell.IsPageBreak)
        return cell;
      var cell1 = cell.Body;
      if (cell1.Size >= minSize)
        return cell;
      // If the page is smaller than the minimum, the whole page is used and the rest is owed on
      // later pages: minSize 100 with 60 available emits 60, and the continuation needs 40.
      // Finished content goes on with filler, keeping a page break after it; unfinished content
      // goes on with its tail.
      if (size < minSize)
      {
        if (cell.IsCompleted)
          return SliceResults.Split<ISpanCell<T>>(size, cell1.UpdateSize(size), cell.IsPageBreakAfter
            ? LayoutCombinators.PageBreakAfter<ISpanCell<T>>(SplitMinSize(LayoutCombinators.Select<SizedLayoutCell<T>, T>(filler(cell1.Item), x => cell1.UpdateContentAndSize(x.Body, x.Size)), filler, minSize - size), EndSection.PageBreak)
            : SplitMinSize(LayoutCombinators.Select<SizedLayoutCell<T>, T>(filler(cell1.Item), x => cell1.UpdateContentAndSize(x.Body, x.Size)), filler, minSize - size), EndSection.None);
        return SliceResults.Split<ISpanCell<T>>(size, cell1.UpdateSize(size), SplitMinSize(cell.Tail, filler, minSize - size), EndSection.None);
      }

      // With enough room the cell is grown to exactly minSize, keeping the end section if finished
      // or splitting with its tail if not.
      if (cell.IsCompleted)
        return (cell.IsPageBreakAfter
          ? SliceResults.PageBreakAfter<SizedLayoutCell<T>>(minSize, cell1.UpdateSize(minSize), cell.EndSection)
          : SliceResults.Complete<SizedLayoutCell<T>>(minSize, cell1.UpdateSize(minSize), cell.EndSection));
      return SliceResults.Split<SizedLayoutCell<T>>(minSize, cell1.UpdateSize(minSize), cell.Tail, EndSection.None);
    }

    /// <summary>
    /// Reads headerRows[0], so at least one row is needed; the sum of its cells' RowSpans becomes
    /// the grid's column span.
    /// </summary>
    public static ISpanCell<SegmentFactory<T>> InHeader<T>(IList<LayoutHelpers.StripeLayoutResult<SegmentFactory<T>>> headerRows, int cornerColumnCount)
    {
      var totalSize = headerRows[0].Cells.Sum(a => a.RowSpan);
      return new HeaderGrid<T>(headerRows, cornerColumnCount, 0, headerRows.Count, totalSize);
    }

    /// <summary>
    /// Header stripes run across the columns, so in this grid a cell's RowSpan counts columns and
    /// its ColSpan counts rows.
    /// </summary>
    private class HeaderGrid<T0> : SpannedCellBase<SegmentFactory<T0>>
    {
      private readonly IList<LayoutHelpers.StripeLayoutResult<SegmentFactory<T0>>> internalGRID;
      private readonly int cornerColumnCount;

      public HeaderGrid(IList<LayoutHelpers.StripeLayoutResult<SegmentFactory<T0>>> headerRows, int cornerColumnCount, int size, int rowSpan, int colSpan) : base(size, rowSpan, colSpan)
      {
        internalGRID = headerRows;
        this.cornerColumnCount = cornerColumnCount;
      }

      public override ISpanCell<SegmentFactory<T0>> UpdateRowSpan(int rowSpan)
      {
        return new HeaderGrid<T0>(this.internalGRID, this.cornerColumnCount, Size, rowSpan, ColSpan);
      }

      public override int[] GetHeights()
      {
        // Each stripe supplies one height, its own Size.
        return this.internalGRID.Select(a => a.Size).ToArray();
      }

      /// <summary>
      /// Places every stripe cell into a column-by-stripe table, then copies each column's
      /// non-empty cells in stripe order.
      /// </summary>
      public override void FillColumns<TR>(List<LayoutHelpers.Cell<TR>>[] columns, Func<SegmentFactory<T0>, SegmentFactory<TR>> mk, bool rtl)
      {
        var totalColumns = this.internalGRID[0].Cells.Sum(a => a.RowSpan);
        var totalStripes = this.internalGRID.Count;

        var collectedCells = new LayoutHelpers.Cell<TR>[totalColumns][];

        for (var i = 0; i < totalColumns; i++)
        {
          collectedCells[i] = new LayoutHelpers.Cell<TR>[totalStripes];
        }

        for (var rowIndex = 0; rowIndex < this.internalGRID.Count; rowIndex++)
        {
          var stripe = this.internalGRID[rowIndex];

          var columnIndex = 0;

          foreach (var header in stripe.Cells)
          {
            // Holes get no cell but still move the column index on.
            if (!header.IsHole())
            {
              // Mirrored the same way as sized cells, using the cell's RowSpan as its width.
              var index = rtl ? totalColumns - (header.RowSpan - 1) - columnIndex - 1 : columnIndex;

              // The spans are swapped into Cell's row/column order. The final flag is set for
              // cells at or after the corner columns, judged on the unmirrored index.
              collectedCells[index][rowIndex] = new LayoutHelpers.Cell<TR>(mk(header.Body), header.Item, header.ColSpan, header.RowSpan, Arrangement.Both,
                header.Arrangement, columnIndex >= this.cornerColumnCount);

              for (var i = 1; i < header.RowSpan; i++)
              {
                // Other covered columns get placeholders with null content and width 1.
                collectedCells[index + i][rowIndex] = new LayoutHelpers.Cell<TR>(null, header.Item, header.ColSpan, 1, Arrangement.Both,
                  header.Arrangement, columnIndex >= this.cornerColumnCount);
              }
            }

            columnIndex += header.RowSpan;
          }
        }

        // Slots that no cell filled are left out of the column lists.
        for (var columnIndex = 0; columnIndex < totalColumns; columnIndex++)
        {
          for (var rowIndex = 0; rowIndex < totalStripes; rowIndex++)
          {
            var c = collectedCells[columnIndex][rowIndex];

            if (!c.IsEmpty)
              columns[columnIndex].Add(c);
          }
        }
      }

      public override string ToString()
      {
        // Lists the size and each stripe's text.
        return $"Header len={Size} ({string.Join(",", this.internalGRID.Select(a => a.ToString()).ToArray())})";
      }
    }
  }
}
