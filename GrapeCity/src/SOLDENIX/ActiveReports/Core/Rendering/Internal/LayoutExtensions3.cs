/*
 * Builds paginated layouts as nested `ILayoutGroup` delegates: each takes the space left and
 * returns a section result that is complete, split with a continuation tail, failed or a page
 * break. The outer level of a two-level group is the vertical axis and the inner level is the
 * horizontal one, so each axis is cut in turn. Canvas layout turns absolutely placed items into an
 * ordering graph, lays rows and then cells with one routine, and carries unplaced items into
 * continuations. Grid layout cuts stripes of cells across pages, can repeat header stripes and can
 * reorder stripes for right-to-left. Text layout measures, scales and splits text, and page
 * composition joins header, body and footer. Continuations are rebuilt from the leftovers, so
 * calling a group again with a new space value starts from the same inputs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Layout;
using BreakLocation = GrapeCity.ActiveReports.PageReportModel.BreakLocation;
using EnumerableExtensions = GrapeCity.Enterprise.Data.Expressions.Tools.EnumerableExtensions;
using ITextBox = GrapeCity.ActiveReports.Extensibility.Rendering.Components.ITextBox;
using ITextContentRange = GrapeCity.ActiveReports.Extensibility.Layout.ITextContentRange;
using ITextItem = GrapeCity.ActiveReports.Extensibility.Rendering.Components.ITextItem;
using LayoutException = GrapeCity.ActiveReports.Rendering.Layout.LayoutException;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  /// <summary>
  /// Holds static combinators plus nested engines for canvas graphs, stripe grids and text, all
  /// sharing the space-to-section-result convention.
  /// </summary>
  internal static class LayoutExtensions3
  {
    /// <summary>
    /// A ready-made page whose body is a complete zero-size placeholder; header and footer stay
    /// null and width and height stay zero.
    /// </summary>
    public static readonly PageResult<ILayoutItem> EmptyPage = new PageResult<ILayoutItem>
    {
      Body = SectionResults.Complete<ILayoutItem>(0, PlaceholderItem.Instance, EndSection.None)
    };

    /// <summary>
    /// Uses the single whitespace flag for both the horizontal and the vertical axis.
    /// </summary>
    public static ILayoutGroup<ILayoutGroup<ILayoutItem>> Canvas(this IEnumerable<ICanvasItem<ILayoutGroup<ILayoutGroup<ILayoutItem>>>> self, bool autoSize, object item, int w, int h, bool canShrink, bool canGrow, bool consumeWhiteSpace) => Canvas(self, autoSize, item, w, h, canShrink, canGrow, consumeWhiteSpace, consumeWhiteSpace);

    public static ILayoutGroup<ILayoutGroup<ILayoutItem>> Canvas(this IEnumerable<ICanvasItem<ILayoutGroup<ILayoutGroup<ILayoutItem>>>> self, bool autoSize, object item, int w, int h, bool canShrink, bool canGrow, bool consumeWhiteSpaceH, bool consumeWhiteSpaceV)
    {
      // A helper filler covering the full w by h rectangle keeps a canvas that cannot shrink from
      // ending before its declared size. The filler is Divisible, so it can be cut across pages,
      // and it is dropped from the output because helper cells are filtered out.
      if (!canShrink)
      {
        var fillerItem = Item<ILayoutGroup<ILayoutGroup<ILayoutItem>>>(new Rect<int>(0, 0, w, h), Divisible<ILayoutItem>(w, h, (_, __) => PlaceholderItem.Instance), true);
        self = self.Concat(Enumerable.Repeat(fillerItem, 1));
      }

      ILayoutGroup<ILayoutGroup<ILayoutItem>> r = self.Canvas(autoSize, item, w, h, consumeWhiteSpaceH, consumeWhiteSpaceV);

      // A canvas that cannot grow is cut to w by h; Clip adds a FullWrapper only where content was
      // actually cut.
      if (!canGrow)
        r = r.Clip(item, w, h);
      return r;
    }

    /// <summary>
    /// Works in two passes. The outer graph places items by Top/Height into row slices of the page
    /// height. Each row slice is transposed so Left/Width become the primary axis, and the same
    /// graph routine then places the cells horizontally.
    /// </summary>
    public static ILayoutGroup<ILayoutGroup<PositionedGroup>> Canvas(this IEnumerable<ICanvasItem<ILayoutGroup<ILayoutGroup<ILayoutItem>>>> self, bool autoSize, object item, int w, int h, bool consumeWhiteSpaceH, bool consumeWhiteSpaceV)
    {
      // A two-level empty layout with an empty placeholder inside; it is the body of both edge
      // helper items.
      var empty = LayoutCombinators.Empty<ILayoutGroup<ILayoutItem>>(LayoutCombinators.Empty<ILayoutItem>(PlaceholderItem.Instance));
      // A zero-height helper at position h; when appended it sits below every item, which keeps
      // the blank space between the last item and the bottom edge h.
      var bottomHelperItem = CreateItem(empty, h, 0, 0, 0, true);
      // The horizontal counterpart at position w. Its body is the inner layout obtained by calling
      // the empty group with zero space.
      var rightHelperItem = CreateItem(empty(0).Body, w, 0, 0, 0, true);

      // The bottom helper joins the graph only when vertical whitespace must not be consumed.
      var canvasGraph = CanvasGraphLayout.BuildGraph<ILayoutGroup<ILayoutItem>>(self.Select(ToItem).ConcatIf(bottomHelperItem, !consumeWhiteSpaceV));

      // Called once per vertical piece with the piece height and the row items placed in it. Their
      // Position now holds the offset computed on this page rather than the original Top.
      return CanvasGraphLayout.Canvas<ILayoutGroup<ILayoutItem>, ILayoutGroup<PositionedGroup>>(canvasGraph, autoSize, (height, rows) =>
      {
        // Transpose puts the computed vertical offset into Position2 and the original Left into
        // Position, so the horizontal pass reuses the vertical algorithm unchanged.
        var rowGraph = CanvasGraphLayout.BuildGraph<ILayoutItem>(rows.Select(Transpose).ConcatIf(rightHelperItem, !consumeWhiteSpaceH));

        // Helper cells are dropped and the rest are ordered by their vertical offset. Each
        // PositionedItem gets the computed horizontal offset first and the vertical offset second.
        return CanvasGraphLayout.Canvas<ILayoutItem, PositionedGroup>(rowGraph, autoSize, (width, cells) =>
          new PositionedGroup(item, width, height, (Arrangement2)240, cells
            .Where(c => !c.IsHelper)
            .OrderBy(c => c.Position2)
            .Select(c => new PositionedItem(c.Position, c.Position2, c.Body))));
      });
    }

    /// <summary>
    /// Appends a single element only when the flag is set; otherwise returns the sequence itself.
    /// </summary>
    private static IEnumerable<T> ConcatIf<T>(this IEnumerable<T> self, T item, bool append) => append ? self.Concat(Enumerable.Repeat(item, 1)) : self;
    /// <summary>
    /// Swaps primary and secondary axes while keeping body and helper flag.
    /// </summary>
    private static CanvasGraphLayout.Item<ILayoutGroup<ILayoutItem>> Transpose(CanvasGraphLayout.Item<ILayoutGroup<ILayoutItem>> self) => CreateItem(self.Body, self.Position2, self.Size2, self.Position, self.Size, self.IsHelper);
    /// <summary>
    /// Maps bounds to the vertical axis first (Top, Height) and the horizontal axis second (Left,
    /// Width).
    /// </summary>
    private static CanvasGraphLayout.Item<ILayoutGroup<ILayoutGroup<ILayoutItem>>> ToItem(ICanvasItem<ILayoutGroup<ILayoutGroup<ILayoutItem>>> item) => CreateItem(item.Body, item.Bounds.Top, item.Bounds.Height, item.Bounds.Left, item.Bounds.Width, item.IsHelper);

    private static CanvasGraphLayout.Item<T> CreateItem<T>(T item, int position, int size, int position2, int size2, bool isHelper = false) => new CanvasGraphLayout.Item<T>(item, position, size, position2, size2, isHelper);

    /// <summary>
    /// Creates the public canvas item consumed by the Canvas overloads.
    /// </summary>
    public static ICanvasItem<T> Item<T>(Rect<int> bounds, T body, bool isHelper = false) => new CanvasItem<T>(bounds, body, isHelper);

    /// <summary>
    /// Chooses the simple path when no stripes precede the header block; otherwise header stripes
    /// must be repositioned among the other stripes.
    /// </summary>
    public static ILayoutGroup<TR> LayoutColumns<TI, TR>(LazyList<Stripe<TI>> rows, GridCellsOptions<TI> options, Func<int, IList<StripeLayoutResult<TI>>, TR> makeResult)
    {
      return options.ColumnsBeforeCount <= 0 ? table_simple(rows, options, makeResult) : layoutColumnsAfterLeftPart(rows, options, makeResult);
    }

    /// <summary>
    /// Lays out stripes where ColumnsBeforeCount stripes come ahead of the header block. The
    /// non-repeating layout is built first and reused as the fallback for the repeating one.
    /// </summary>
    private static ILayoutGroup<T1> layoutColumnsAfterLeftPart<T, T1>(LazyList<Stripe<T>> rows, GridCellsOptions<T> options, Func<int, IList<StripeLayoutResult<T>>, T1> makeResult)
    {
      var rtl = options.Rtl;
      var headerColumnCount = options.HeaderColumnCount;
      var columnsBeforeCount = options.ColumnsBeforeCount;
      // Stripes that are neither header nor before-stripes; with 10 stripes, 2 header and 3 before
      // this is 5.
      var columnsAfterCount = rows.Count() - headerColumnCount - columnsBeforeCount;
      // take moves a block of stripes. In right-to-left order the before-block is moved to the
      // end. Otherwise the leading header stripes are moved to sit just before the last
      // columnsAfterCount stripes.
      var layout = GridCells(rtl ? take(rows, columnsBeforeCount, columnsAfterCount, 0) : take(rows, headerColumnCount, 0, columnsAfterCount), options, makeResult);

      if (!options.RepeatHeader)
        return layout;

      // In right-to-left order the last headerColumnCount stripes are rotated to the front,
      // because gridCells always repeats the leading stripes.
      var columns = rtl ? take(rows, rows.Count() - headerColumnCount, 0, 0) : rows;
      // Counts the data stripes that must still come before the header; each page subtracts the
      // data stripes it placed.
      var headerShift = rtl ? columnsAfterCount : columnsBeforeCount;

      return gridCells(columns, options, (row, part, skipHeader, isSplit) =>
      {
        // Number of data stripes on this page: the header is excluded when it was placed, and a
        // trailing split stripe is not counted.
        var left = part.Count - (skipHeader ? 0 : headerColumnCount) - (isSplit ? 1 : 0);

        if (!skipHeader)
        {
          // When the header's target position falls on this page, the header block is moved from
          // the front to sit before the last left-headerShift stripes. With header h, data c1 to
          // c4, left 4 and headerShift 2, the part becomes c1, c2, h, c3, c4.
          if (headerShift >= 0 && left - headerShift >= 0)
            part = Take(part, headerColumnCount, 0, left - headerShift);
          else if (rtl)
            part = Take(part, headerColumnCount, 0, 0);
        }

        // After the first page this goes negative, so later pages leave the header in front or,
        // for right-to-left, move it to the end.
        headerShift -= left;

        return makeResult(row, part);
      }, layout, options.PageSize, false, true);
    }

    /// <summary>
    /// Lays out stripes whose header stripes need no repositioning except in right-to-left order.
    /// There the header, held at the end of the input, is rotated to the front for repetition and
    /// moved back to the end of every page that shows it.
    /// </summary>
    private static ILayoutGroup<T1> table_simple<T0, T1>(LazyList<Stripe<T0>> rows, GridCellsOptions<T0> options, Func<int, IList<StripeLayoutResult<T0>>, T1> makeResult)
    {
      var layout = GridCells(rows, options, makeResult);

      if (!options.RepeatHeader)
        return layout;

      var rtl = options.Rtl;
      var headerColumnCount = options.HeaderColumnCount;

      return gridCells(rtl ? take(rows, rows.Count() - headerColumnCount, 0, 0) : rows, (options), (row, part, skipHeader, isSplit) =>
      {
        return rtl ? makeResult(row, skipHeader ? part : Take(part, headerColumnCount, 0, 0)) : makeResult(row, part);
      }, layout, options.PageSize, false, true);
    }

    /// <summary>
    /// List-returning wrapper around take for already-laid-out result parts.
    /// </summary>
    private static IList<T> Take<T>(IEnumerable<T> self, int count, int skipFirst = 0, int skipLast = 0)
    {
      return take(self.ToLazyList(), count, skipFirst, skipLast).ToList();
    }

    /// <summary>
    /// Moves count items that start at skipFirst so they sit just before the last skipLast items,
    /// keeping everything else in order. With a to f, count 2, skipFirst 1 and skipLast 1,
    /// skipMiddle is 2 and the result is a, d, e, b, c, f.
    /// </summary>
    private static LazyList<T> take<T>(LazyList<T> self, int count, int skipFirst = 0, int skipLast = 0)
    {
      var skipMiddle = self.Count() - skipFirst - skipLast - count;
      return self.Take(skipFirst)
        | self.Skip(skipFirst + count).Take(skipMiddle)
        | self.Skip(skipFirst).Take(count)
        | self.Skip(skipFirst + count + skipMiddle);
    }

    /// <summary>
    /// Plain grid layout without header repetition. Stripes left over after one page become a
    /// recursive GridCells continuation over the rest list.
    /// </summary>
    public static ILayoutGroup<TR> GridCells<TI, TR>(LazyList<Stripe<TI>> self, GridCellsOptions<TI> options, Func<int, IList<StripeLayoutResult<TI>>, TR> makeResult)
    {
      return StripeGridLayout.Layout<TI, TR>(self, options, (h, isSplit, pageBreakAfter, results, rest) =>
      {
        var result = makeResult(h, results);

        // A stripe that ends with a page break returns a page-break-after section, and no
        // continuation is built here from rest.
        if (pageBreakAfter)
          return SectionResults.PageBreakAfter(h, result, EndSection.PageBreak);

        var tail = rest != null ? GridCells(rest, options, makeResult) : null;

        return SectionResults.SplitOrComplete(h, result, tail, EndSection.None);
      });
    }

    /// <summary>
    /// Grid layout that repeats the leading HeaderColumnCount stripes on every page. skipHeader
    /// lays out only the data stripes. firstPass marks the first attempt on the current space.
    /// fallback is the non-repeating layout, used when the header cannot be shown together with
    /// data.
    /// </summary>
    private static ILayoutGroup<TR> gridCells<TI, TR>(LazyList<Stripe<TI>> columns, GridCellsOptions<TI> options, Func<int, IList<StripeLayoutResult<TI>>, bool, bool, TR> makeResult, ILayoutGroup<TR> fallback, int pageSize, bool skipHeader = false, bool firstPass = true)
    {
      return new ILayoutGroup<TR>(space =>
      {
        var headerColumnCount = options.HeaderColumnCount;

        // With skipHeader the header stripes are removed before layout, so the results hold data
        // stripes only.
        return StripeGridLayout.Layout<TI, TR>(skipHeader ? columns.Skip(headerColumnCount) : columns, options, (h, isSplit, pageBreakAfter, results, rest) =>
        {
          if (!skipHeader)
          {
            var columnsTaken = results.Count;
            // Too few stripes fit: fewer than the header count were taken, or exactly the header
            // count with the last one split. The non-short-circuit operators evaluate both sides.
            var not_enough = columnsTaken < headerColumnCount || columnsTaken == headerColumnCount & isSplit;
            // Only header stripes fit, entirely, leaving no room for data on this page.
            var fits_exactly = columnsTaken == headerColumnCount && !isSplit;

            if (firstPass && (not_enough | fits_exactly))
            {
              // A known page size larger than the space given means the page is already partly
              // used. A page break is emitted and the same stripes are retried with pageSize 0, so
              // the next attempt falls back instead of breaking again.
              if (pageSize > 0 && pageSize > space)
              {
                return SectionResults.PageBreak(gridCells(columns, options, makeResult, fallback, 0, false, true), EndSection.PageBreak);
              }
              else
              {
                // On a full page, or when the page size is unknown, the non-repeating layout is
                // used for this space.
                return fallback(space);
              }
            }

            if (!firstPass && fits_exactly)
            {
              // On a continuation page where only the header fits, the page is laid out again
              // without the header so data stripes still move forward.
              return gridCells(columns, options, makeResult, fallback, 0, true, false)(space);
            }
          }

          var result = makeResult(h, results, skipHeader, isSplit);
          // The header stripes are joined in front of the remaining stripes, so every continuation
          // page starts with the header again.
          var tail = rest != null ? gridCells(columns.Take(headerColumnCount) | rest, options, makeResult, fallback, 0, false, false) : null;

          return SectionResults.SplitOrComplete(h, result, tail, EndSection.None);
        })(space);
      });
    }

    /// <summary>
    /// Wraps a result factory so that identical adjacent text boxes within one stripe are merged
    /// into one taller cell before the factory sees them. With an empty name set the factory is
    /// called unchanged.
    /// </summary>
    public static Func<int, IList<StripeLayoutResult<TI>>, TR> CollapseRepeatingCells<TI, TR>(
      Func<int, IList<StripeLayoutResult<TI>>, TR> makeResult, Dictionary<string, bool> autoMergeItemNames)
    {
      return (maxWidth, rows) =>
      {
        if (autoMergeItemNames.Count == 0)
          return makeResult(maxWidth, rows);

        var rr = new StripeLayoutResult<TI>[rows.Count];
        // Stripes are handled in order, and each one is compared with the previous
        // already-collapsed stripe, so merge decisions can depend on merges made before.
        for (var j = 0; j < rows.Count; j++)
          rr[j] = CollapseTextBoxesCellInRow(rows[j], autoMergeItemNames, j > 0 ? rr[j - 1] : null);

        return makeResult(maxWidth, rr);
      };
    }

    /// <summary>
    /// Merges each run found by GetMergedCellsIndexes into its first cell, giving that cell the
    /// whole row span. The absorbed rows become holes, so the array keeps one entry per row.
    /// </summary>
    private static StripeLayoutResult<T> CollapseTextBoxesCellInRow<T>(StripeLayoutResult<T> now, Dictionary<string, bool> autoMergeItemNames, StripeLayoutResult<T> prev)
    {
      var toMerge = GetMergedCellsIndexes(now, autoMergeItemNames, prev);
      if (toMerge.Count == 0)
        return now;

      var cells = now.Cells.ToArray();
      foreach (var merge in toMerge)
      {
        var start = merge.Key;
        var count = merge.Value;
        var value = cells[start];
        // The number of rows after the first cell that the merged cell absorbs.
        var rowSpan = count - 1;
        var arrangement = value.Arrangement;
        var previous = value.ArrangementPrev;
        for (var i = 1; i <= rowSpan; i++)
        {
          var end2 = cells[start + i];
          // When an absorbed cell's previous arrangement is First, the merged cell's previous
          // arrangement loses its Last part: Last becomes None and Both becomes First.
          if (end2.ArrangementPrev == Arrangement.First)
          {
            switch (previous)
            {
              case Arrangement.Last:
                previous = Arrangement.None;
                break;
              case Arrangement.Both:
                previous = Arrangement.First;
                break;
            }
          }
          cells[start + i] = StripeLayoutResult<T>.Hole;
        }
        // The arrangement is taken from the first cell, while the previous arrangement may have
        // been reduced by the loop above.
        cells[start] = StripeLayoutResult<T>.Cell.New(value.Body, count, value.ColSpan, value.Item, arrangement, previous);
      }
      return new StripeLayoutResult<T>(cells, now.Size);
    }

    /// <summary>
    /// Returns a map from the row where a run starts to that run's total row span. Runs include
    /// only cells that CanMergeTextBoxes accepts against the run's first cell.
    /// </summary>
    private static IDictionary<int, int> GetMergedCellsIndexes<T>(
      StripeLayoutResult<T> now, Dictionary<string, bool> autoMergeItemNames, StripeLayoutResult<T> prev)
    {
      var toMerge = new Dictionary<int, int>();
      var start = -1;
      var startCell = default(StripeLayoutResult<T>.Cell?);
      for (var j = 0; j < now.Cells.Length; j++)
      {
        var nowCell = now.Cells[j];
        // The cell at the same row in the previous stripe, or null for the first stripe.
        var prevCell = prev?.Cells[j];

        if (CanMergeTextBoxes(startCell, nowCell, autoMergeItemNames, prevCell))
        {
          if (toMerge.ContainsKey(start))
            toMerge[start] += nowCell.RowSpan;
          else
            toMerge[start] = nowCell.RowSpan + startCell.Value.RowSpan;
        }
        else
        {
          // A cell that cannot merge starts a new candidate run.
          start = j;
          startCell = nowCell;
        }
        // Skips the rows the current cell spans, so the scan moves from one cell start to the
        // next.
        j += nowCell.RowSpan - 1;
      }
      return toMerge;
    }

    /// <summary>
    /// Two cells merge only if both items are text boxes, the new cell's body is a
    /// TextContentRange3, both names (upper-cased) are keys in the set, the content values are
    /// equal and the names match ignoring case. Holes and zero-span start cells never begin a
    /// merge.
    /// </summary>
    private static bool CanMergeTextBoxes<T>(StripeLayoutResult<T>.Cell? startCell, StripeLayoutResult<T>.Cell nowCell, Dictionary<string, bool> autoMergeItemNames, StripeLayoutResult<T>.Cell? prevCell)
    {
      if (startCell == null || startCell.Value.ColSpan <= 0)
        return false;

      var firstTextBox = startCell.Value.Item as ITextBox;
      var secondTextBox = nowCell.Item as ITextBox;
      if (firstTextBox == null || secondTextBox == null || !(nowCell.Body is TextContentRange3 canvas))
        return false;

      var canvasName = canvas.Name.ToUpperInvariant();
      if (autoMergeItemNames.ContainsKey(canvasName) && autoMergeItemNames.ContainsKey(firstTextBox.Name.ToUpperInvariant()) &&
            string.Equals(firstTextBox.ContentValue, secondTextBox.ContentValue) &&
            string.Equals(firstTextBox.Name, secondTextBox.Name, StringComparison.InvariantCultureIgnoreCase))
      {
        // A true value in the set also requires the cell at this row in the previous stripe to be
        // a hole, so the merge follows a span or merge already present there. With no previous
        // stripe the merge is allowed.
        if (autoMergeItemNames[canvasName] && prevCell != null)
          return prevCell.Value.IsHole();
        return true;
      }
      return false;
    }

    /// <summary>
    /// Stacks two-level groups vertically. Cells that finish before their neighbours are padded by
    /// a filler that completes at once with zero size and holds a placeholder built from the
    /// finished piece's height.
    /// </summary>
    public static ILayoutGroup<ILayoutGroup<DirectionalComposite>> VerticalStack(this LazyList<ILayoutGroup<ILayoutGroup<ILayoutItem>>> self, object item)
    {
      return self.Stack(
        size => new ILayoutGroup<ILayoutItem>(_ => SectionResults.Complete<PlaceholderItem>(0, PlaceholderItem.New(0, size), EndSection.None)),
        (w, h, c) => new DirectionalComposite(Direction.Vertical, item, w, h, c.AsEnumerable()));
    }

    /// <summary>
    /// The vertical stack hands each piece height and its rows to Chop, which cuts the row bodies
    /// horizontally; tails that are missing are replaced by the filler.
    /// </summary>
    private static ILayoutGroup<ILayoutGroup<T>> Stack<T>(this LazyList<ILayoutGroup<ILayoutGroup<ILayoutItem>>> self, Func<int, ILayoutGroup<ILayoutItem>> horzFiller, Func<int, int, LazyList<ILayoutItem>, T> combine)
    {
      return LayoutCombinators.Stack<ILayoutGroup<ILayoutItem>, ILayoutGroup<T>>(self, (height, rows) =>
        LayoutCombinators.Chop<ILayoutItem, T>(
          rows.Select(r => r.Body),
          tails => tails.Select(x => x.Tail ?? horzFiller(x.Body.Height)),
          (width, cells) => combine(width, height, cells.Select(x => x.Body))));
    }

    /// <summary>
    /// Places two-level groups side by side and merges each piece into a horizontal
    /// DirectionalComposite that carries the given item.
    /// </summary>
    public static ILayoutGroup<ILayoutGroup<DirectionalComposite>> HorizontalStack<TI>(this LazyList<ILayoutGroup<ILayoutGroup<TI>>> self, object item) where TI : ILayoutItem
    {
      return HorizontalStack<TI, DirectionalComposite>(self, (w, h, c) => new DirectionalComposite(Direction.Horizontal, item, w, h, c.AsEnumerable().Cast<ILayoutItem>()));
    }

    public static ILayoutGroup<ILayoutGroup<TR>> HorizontalStack<TI, TR>(LazyList<ILayoutGroup<ILayoutGroup<TI>>> self, Func<int, int, LazyList<TI>, TR> combine) where TI : ILayoutItem
    {
      // Chop cuts the columns along the outer axis; within each piece Stack joins the inner
      // bodies, and combine gets the width, the piece height and the cells.
      return LayoutCombinators.Chop<ILayoutGroup<TI>, ILayoutGroup<TR>>(self, (height, columns) =>
        LayoutCombinators.Stack<TI, TR>(
          columns.Select(c => c.Body),
          (width, cells) => combine(width, height, cells.Select(x => x.Body))));
    }

    /// <summary>
    /// A fixed-size SizedItem with no arrangement flags.
    /// </summary>
    public static ILayoutGroup<ILayoutGroup<ILayoutItem>> Fixed(object item, int w, int h)
    {
      return Fixed(w, h, (w0, h0) => new SizedItem(item, w0, h0, Arrangement2.None));
    }

    public static ILayoutGroup<ILayoutGroup<T>> Fixed<T>(int width, int height, Func<int, int, T> result)
    {
      // Both levels are Fixed, and the result factory always receives the declared width and
      // height rather than the space offered.
      return LayoutCombinators.Fixed<ILayoutGroup<T>>(height, _ => LayoutCombinators.Fixed<T>(width, __ => result(width, height)));
    }

    public static ILayoutGroup<ILayoutGroup<T>> Divisible<T>(int width, int height, Func<int, int, T> result)
    {
      // Both levels are Divisible, and the factory receives the portion given on each axis, so
      // content can be cut across pages.
      return LayoutCombinators.Divisible<ILayoutGroup<T>>(height, h => LayoutCombinators.Divisible<T>(width, w => result(w, h)));
    }

    public static ILayoutGroup<ILayoutGroup<TR>> Convert2<TI, TR>(this ILayoutGroup<ILayoutGroup<TI>> self, Func<TI, TR> convert)
    {
      // Maps every leaf item while keeping the two-level structure and its splitting intact.
      return LayoutCombinators.Convert<ILayoutGroup<TR>, ILayoutGroup<TI>>(self, row => LayoutCombinators.Convert<TR, TI>(row, convert));
    }

    public static ILayoutGroup<ILayoutGroup<ILayoutItem>> Clip(this ILayoutGroup<ILayoutGroup<ILayoutItem>> self, object item, int width, int height)
    {
      return LayoutCombinators.Clip<ILayoutGroup<ILayoutItem>, ILayoutGroup<ILayoutItem>>(height, self, (h, hClip, row) =>
        LayoutCombinators.Clip<ILayoutItem, ILayoutItem>(width, row, (w, wClip, ss) =>
        {
          // Content that was not cut on either axis is passed through without a wrapper.
          if (!(hClip | wClip))
            return ss;

          return new FullWrapper(item, w, h, ss);
        }));
    }

    public static ILayoutGroup<ILayoutGroup<ILayoutItem>> KeepTogether<TI>(this ILayoutGroup<ILayoutGroup<TI>> self, Size<int> pageSize) where TI : ILayoutItem
    {
      // Applies keep-together on the vertical axis with the page height and on the horizontal axis
      // with the page width.
      return LayoutCombinators.KeepTogether<ILayoutGroup<TI>, ILayoutGroup<ILayoutItem>>(self, pageSize.Height, x => LayoutCombinators.KeepTogether<TI, ILayoutItem>(x.Body, pageSize.Width, xv => xv.Body));
    }

    public static ILayoutGroup<ILayoutGroup<ILayoutItem>> PageBreak<TI>(
      this ILayoutGroup<ILayoutGroup<TI>> layout,
      BreakLocation breakPage,
      EndSection es = EndSection.PageBreak) where TI : class, ILayoutItem
    {
      // The upcast lets the break combinators below work on the common ILayoutItem type.
      ILayoutGroup<ILayoutGroup<ILayoutItem>> l = layout;

      // StartAndEnd adds both breaks. The break-before wrapper is applied first and the
      // break-after wrapper is placed around it.
      if (breakPage == BreakLocation.Start || breakPage == BreakLocation.StartAndEnd)
        l = LayoutCombinators.PageBreakBefore<ILayoutGroup<ILayoutItem>>(l, es);

      if (breakPage == BreakLocation.End || breakPage == BreakLocation.StartAndEnd)
        l = LayoutCombinators.PageBreakAfter<ILayoutGroup<ILayoutItem>>(l, es);

      return l;
    }

    //если все пустые - вернем пустой
    public static bool IsEmpty<TSection>(this PageResult<TSection> result)
    {
      // Width and Height are ignored; only the three section results are checked, and the
      // non-short-circuit & evaluates all of them.
      return result.Body == null & result.Footer == null & result.Header == null;
    }

    /// <summary>
    /// Builds a page from optional header and footer and a required body. Group arranges the three
    /// on the vertical axis, and PageSections then lays out the inner levels together and passes
    /// width and height to makeResult.
    /// </summary>
    public static ILayoutGroup<ILayoutGroup<TP>> Page<TSection, TP>(ILayoutGroup<ILayoutGroup<TSection>> header, ILayoutGroup<ILayoutGroup<TSection>> body, ILayoutGroup<ILayoutGroup<TSection>> footer, Func<PageResult<TSection>, TP> makeResult)
    {
      if (body == null)
      {
        throw new ArgumentNullException(nameof(body));
      }

      // Header and footer results may be null, so their inner groups are reached with
      // null-conditional access.
      return LayoutCombinators.Group<ILayoutGroup<TSection>, ILayoutGroup<TSection>, ILayoutGroup<TSection>, ILayoutGroup<TP>>(header, body, footer, (height, res) =>
        PageSections(res.Header?.Body, res.Body?.Body, res.Footer?.Body, (width, headerResult, bodyResult, footerResult) =>
          makeResult(new PageResult<TSection>
          {
            Header = headerResult,
            Body = bodyResult,
            Footer = footerResult,
            Width = width,
            Height = height
          })));
    }

    /// <summary>
    /// Lays out the three inner groups with the same space. The value named maxHeight here is the
    /// inner-axis space, and the size reached is passed on as the page width. Only the body carries
    /// over: each continuation lays out the original header and footer again with the body's tail.
    /// </summary>
    private static ILayoutGroup<T1> PageSections<T0, T1>(ILayoutGroup<T0> header, ILayoutGroup<T0> body,
      ILayoutGroup<T0> footer, Func<int, IBlockLayoutResult<T0>, IBlockLayoutResult<T0>, IBlockLayoutResult<T0>, T1> makeResult)
    {
      return new ILayoutGroup<T1>(maxHeight =>
      {
        // No space means failure, so callers do not loop on zero-size pieces.
        if (maxHeight <= 0)
          return SectionResults.Fail<T1>();

        var headerLayout = header != null ? header(maxHeight) : null;

        if (headerLayout != null && headerLayout.IsFailed)
          return SectionResults.Fail<T1>();

        var bodyLayout = body(maxHeight);

        if (bodyLayout.IsFailed)
          return SectionResults.Fail<T1>();

        var footerLayout = footer != null ? footer(maxHeight) : null;

        if (footerLayout != null && footerLayout.IsFailed)
          return SectionResults.Fail<T1>();

        // The piece size is the largest of the sections present; with body 40, header 60 and no
        // footer it is 60.
        var acthHeight = Math.Max(Math.Max(
          bodyLayout.Size, headerLayout != null ? headerLayout.Size : 0),
                         footerLayout != null ? footerLayout.Size : 0);

        var result = makeResult(acthHeight, headerLayout, bodyLayout, footerLayout);

        // An unfinished body produces a split whose continuation repeats header and footer around
        // the body's tail.
        if (!bodyLayout.IsCompleted)
          return SectionResults.Split(acthHeight, result, PageSections(header, bodyLayout.Tail, footer, makeResult), EndSection.None);

        return SectionResults.Complete(acthHeight, result, EndSection.None);
      });
    }

    /// <summary>
    /// With arrangeItems every leaf is marked Arrangement2.All. Otherwise the outer and inner
    /// arrangements the combinators report for each piece are combined through CombineArrangements.
    /// </summary>
    public static ILayoutGroup<ILayoutGroup<ILayoutItem>> Arrange<TI>(this ILayoutGroup<ILayoutGroup<TI>> self, bool arrangeItems = false) where TI : ILayoutItem
    {
      if (arrangeItems)
        return Convert2<TI, ArrangedWrapper>(self, p => new ArrangedWrapper(Arrangement2.All, p));

      return LayoutCombinators.Arrange<ILayoutGroup<TI>, ILayoutGroup<ArrangedWrapper>>(self, (act, zh) =>
        LayoutCombinators.Arrange<TI, ArrangedWrapper>(zh, (aip, p) => new ArrangedWrapper(ArrangementUtils.CombineArrangements(act, aip), p), true), true);
    }

    /// <summary>
    /// Wraps each leaf so that it carries the given item while keeping the child's size and
    /// arrangement.
    /// </summary>
    public static ILayoutGroup<ILayoutGroup<ILayoutItem>> Fit(this ILayoutGroup<ILayoutGroup<ILayoutItem>> self, object item)
    {
      return Convert2<ILayoutItem, WrappedCanvasContent>(self, p => new WrappedCanvasContent(item, p));
    }

    /// <summary>
    /// Text layout entry point; w is the box width and maxHeight the declared box height.
    /// </summary>
    public static ILayoutGroup<ILayoutGroup<ILayoutItem>> TextBox(LayoutContext2 ctx, ITextItem cntn, int w, int maxHeight)
    {
      return TextLayout2.Txt(ctx, cntn, w, maxHeight);
    }

    /// <summary>
    /// Value holder for a canvas entry; helper entries take part in layout but are removed from the
    /// output.
    /// </summary>
    public struct CanvasItem<T> : ICanvasItem<T>
    {
      public Rect<int> Bounds { get; private set; }
      public T Body { get; private set; }
      public bool IsHelper { get; private set; }

      public CanvasItem(Rect<int> bounds, T body, bool isHelper)
      {
        Bounds = bounds;
        Body = body;
        IsHelper = isHelper;
      }
    }

    /// <summary>
    /// Covariant, so canvas items of a more derived body type can be passed where a base body type
    /// is expected.
    /// </summary>
    public interface ICanvasItem<out T>
    {
      Rect<int> Bounds { get; }
      T Body { get; }
      bool IsHelper { get; }
    }

    /// <summary>
    /// Lays out items by a directed graph. Each edge leads from an item to later items that must
    /// start below its bottom, so the distances between them are kept when items above grow or are
    /// split.
    /// </summary>
    private static class CanvasGraphLayout
    {
      private static Item<T1> WithBody<T0, T1>(Item<T0> self, T1 item) => new Item<T1>(item, self.Position, self.Size, self.Position2, self.Size2, self.IsHelper);
      private static Item<T0> WithPosition<T0>(Item<T0> self, int position) => new Item<T0>(self.Body, position, self.Size, self.Position2, self.Size2, self.IsHelper);

      /// <summary>
      /// Nodes are sorted by Position and indexed in that order. For each non-helper node, the
      /// first later node lying entirely below it becomes its first edge. Further nodes are linked
      /// until one lies below a node that is already linked. With A(0..10), C(12..32) and
      /// B(15..20), A links to C with distance 2 and to B with distance 5.
      /// </summary>
      public static IList<Node<ILayoutGroup<T>>> BuildGraph<T>(IEnumerable<Item<ILayoutGroup<T>>> input)
      {
        var nodes = input.OrderBy(e => e.Position).Select((e, i) => new Node<ILayoutGroup<T>>(i, e)).ToArray();

        for (var i = 0; i < nodes.Length; i++)
        {
          var e = nodes[i];
          var item = e.CanvasItem;

          if (item.IsHelper)
            continue; // no outs for helper items

          var maxTail = nodes.Length; // up to

          for (var j = i + 1; j < nodes.Length; j++)
          {
            var tail = nodes[j].CanvasItem;

            if (isBelow(tail, item))
            {
              maxTail = j;
              // A node's Distance starts as its Position and keeps the smallest gap to the bottom
              // of any predecessor.
              nodes[j].Distance = Math.Min(nodes[j].Distance, getVertDistBetween(tail, item));
              e.Outgoings.Add(nodes[j]);
              break;
            }
          }

          for (var j = maxTail + 1; j < nodes.Length; j++)
          {
            var outgoingCandidate = nodes[j].CanvasItem;

            // A candidate lying below an already-linked successor is reached through that
            // successor, so the scan stops there.
            if (e.Outgoings.Any(tail2 => isBelow(outgoingCandidate, tail2.CanvasItem)))
              break; // since up to

            nodes[j].Distance = Math.Min(nodes[j].Distance, getVertDistBetween(outgoingCandidate, item));
            e.Outgoings.Add(nodes[j]);
          }
        }

        return nodes;
      }

      private static bool isBelow<T0>(Item<ILayoutGroup<T0>> a, Item<ILayoutGroup<T0>> b)
      {
        // True when a starts at or after b's end; touching items count as below.
        return getVertDistBetween(a, b) >= 0;
      }

      /// <summary>
      /// A negative value means the two items overlap on the primary axis.
      /// </summary>
      private static int getVertDistBetween<T0>(Item<ILayoutGroup<T0>> a, Item<ILayoutGroup<T0>> b) => a.Position - b.End;

      /// <summary>
      /// Keeps track of the lowest-index node that depends on an unfinished item. Current's first
      /// successor replaces previous only when its index is lower. Canvas stops at that node and
      /// defers it and everything after it.
      /// </summary>
      private static Node<T> NextIfCurrent<T>(Node<T> current, Node<T> previous)
      {
        var next = current.Outgoings.FirstOrDefault();
        return next != null && (previous == null || next.Idx < previous.Idx) ? next : previous;
      }

      /// <summary>
      /// The copy shares the Outgoings list, so edges stay valid in continuation graphs.
      /// </summary>
      private static Node<T> Mutate<T>(Node<T> current, T item, int newDistance) => new Node<T>(current.Idx, WithBody(current.CanvasItem, item), newDistance, current.Outgoings);

      /// <summary>
      ///     Lays out the given graph to fit into the specified height.
      ///     Leftover items are used for the next call to <paramref name="makeResult" />, to be specified
      ///     in the resulting <see cref="ILayoutGroup{T}"/> for <typeparamref name="TResult"/>.
      /// </summary>
      /// <param name="canvasGraph">A graph of items which should be laid out. Order of items must be preserved.</param>
      /// <param name="autoSize">
      ///     <see langword="false"/> if the canvas drawing should always occupy
      ///     the entire allocated rectangle, <see langword="true"/> if the bounds of the individual items
      ///     should be respected when laying out the continuation of the canvas drawing
      /// </param>
      /// <param name="makeResult">Makes a result out of the peice of canvas.</param>
      /// <typeparam name="T">The type of nested canvas.</typeparam>
      /// <typeparam name="TResult">The type of the resulting canvas.</typeparam>
      /// <returns>A funtion, describing the full resulting canvas.</returns>
      public static ILayoutGroup<TResult> Canvas<T, TResult>(IList<Node<ILayoutGroup<T>>> canvasGraph, bool autoSize, ResultMaker<T, TResult> makeResult)
      {
        // Walks the nodes in order and places each at its predecessors' largest bottom plus its
        // gap. Failed and split items are carried over, and nodes from the first one depending on
        // them are deferred to the continuation.
        return new ILayoutGroup<TResult>(maxHeight =>
        {
          if (maxHeight <= 0)
            return SectionResults.Fail<TResult>();

          // Pieces placed on this page, with Position set to the offset computed here.
          var processedCanvasItems = new List<Item<T>>();
          // Nodes carried to the next page: failed items with their overflow distance, or split
          // tails with distance zero.
          var prefix = new List<Node<ILayoutGroup<T>>>();
          // The deferred nodes, taken from the stop node onward.
          IList<Node<ILayoutGroup<T>>> t = null;
          // The furthest extent used so far on this page.
          var ml = 0;
          var mrr = LayoutCombinators.MakeEndSectionCombiner();
          var endSection = EndSection.None;
          Node<ILayoutGroup<T>> previous = null;
          // The largest completed bottom of each node's predecessors on this page.
          var targets = new Dictionary<Node<ILayoutGroup<T>>, int>();

          for (var i = 0; i < canvasGraph.Count; i++)
          {
            var current = canvasGraph[i];

            // Reaching the stop node means it depends on something unfinished, so it and all later
            // nodes move to the continuation.
            if (current == previous)
            {
              t = canvasGraph.Skip(i).ToList();
              break;
            }

            // With a predecessor bottom of 30 and a distance of 5 the item starts at 35. Given
            // maxHeight 100, its body is offered 65.
            var distFromPrevBottom = (targets.TryGetValue(current, out var t2) ? t2 : 0) + current.Distance;
            var nc = distFromPrevBottom > maxHeight ? SectionResults.Fail<T>() : current.CanvasItem.Body(maxHeight - distFromPrevBottom);

            if (nc.IsFailed)
            {
              // Even a failed item occupies the page down to where it would start, capped at the
              // page size.
              ml = Math.Max(ml, Math.Min(maxHeight, distFromPrevBottom));

              // The part of the start offset that overflows this page becomes the item's gap on
              // the next page; a start at 120 on a 100 page leaves 20.
              var distanceAndOverflow = Math.Max(0, distFromPrevBottom - maxHeight);
              // An item that could start on this page, or the first item at offset zero, is
              // wrapped in EndlessLoopPreventer before being carried when its declared size fits
              // within maxHeight. Other items are carried with their body unchanged.
              var body = (distFromPrevBottom <= maxHeight || i == 0 && distFromPrevBottom == 0) && current.CanvasItem.Size <= maxHeight
                ? LayoutCombinators.EndlessLoopPreventer<T>(current.CanvasItem.Body)
                : current.CanvasItem.Body;

              prefix.Add(Mutate(current, body, distanceAndOverflow));
              previous = NextIfCurrent(current, previous);

              continue;
            }

            endSection = mrr(nc.EndSection);
            var curBottom = distFromPrevBottom + nc.Size;
            ml = Math.Max(ml, curBottom);

            // Page-break results are not placed; their content is not emitted on this page.
            if (!nc.IsFailed && !nc.IsPageBreak)
              processedCanvasItems.Add(WithPosition(WithBody(current.CanvasItem, nc.Body), distFromPrevBottom));

            if (nc.IsCompleted)
            {
              // A completed item that asks for a page break after it moves the stop marker, so
              // items depending on it start on the next page.
              if (nc.IsPageBreakAfter)
                previous = NextIfCurrent(current, previous);

              // cache out arrows to item bottom
              foreach (var outgoing in current.Outgoings)
                targets[outgoing] = targets.TryGetValue(outgoing, out var maxTop) ? Math.Max(maxTop, curBottom) : curBottom;
            }
            else
            {
              // A split item resumes at the top of the next page with its tail and zero distance.
              prefix.Add(Mutate(current, nc.Tail, 0));
              previous = NextIfCurrent(current, previous);
            }
          }

          // Nothing was carried or deferred, so this piece is the last one.
          var forLastPage = prefix.Count == 0 && t == null;
          // Intermediate pieces fill the whole space unless autoSize asks for the extent actually
          // used.
          ml = forLastPage || autoSize ? ml : maxHeight;

          var result = makeResult(ml, processedCanvasItems);

          if (forLastPage)
            return SectionResults.Complete(ml, result, endSection);

          // The continuation graph lists carried nodes first and deferred nodes after them.
          // targets is rebuilt on the next call, so positions restart from the new page top.
          return SectionResults.Split(ml, result, Canvas(prefix.Concat(t ?? Enumerable.Empty<Node<ILayoutGroup<T>>>()).ToList(), autoSize, makeResult), endSection);
        });
      }

      /// <summary>
      /// A placed or pending entry: Position and Size lie on the axis being laid out, Position2 and
      /// Size2 on the other axis.
      /// </summary>
      public readonly struct Item<T>
      {
        public readonly T Body;
        public readonly int Position;
        public readonly int Size;
        public readonly int Position2;
        public readonly int Size2;
        public readonly bool IsHelper;

        public Item(T body, int position, int size, int position2, int size2, bool isHelper = false)
        {
          Body = body;
          Position = position;
          Size = size;
          Position2 = position2;
          Size2 = size2;
          IsHelper = isHelper;
        }

        public int End => Position + Size;
      }

      /// <summary>
      /// A graph node. Idx is its sorted order, which NextIfCurrent uses to find the earliest
      /// dependent node.
      /// </summary>
      public sealed class Node<T>
      {
        public readonly int Idx;
        public readonly Item<T> CanvasItem;
        public readonly List<Node<T>> Outgoings;
        public int Distance; // item.Position - prev.Bottom

        /// <summary>
        /// With no predecessor the gap is measured from the top of the canvas, so the distance
        /// starts at the item's position.
        /// </summary>
        public Node(int idx, Item<T> item) : this(idx, item, item.Position, new List<Node<T>>())
        {
        }

        public Node(int idx, Item<T> item, int distance, List<Node<T>> outgoings)
        {
          if (outgoings == null)
            throw new ArgumentNullException(nameof(outgoings));

          Idx = idx;
          CanvasItem = item;
          Distance = distance;
          Outgoings = outgoings;
        }
      }

      /// <summary>
      /// Builds the result for one piece from its size and the items placed in it.
      /// </summary>
      public delegate TResult ResultMaker<T, out TResult>(int h, IEnumerable<Item<T>> canvasElements);
    }

    /// <summary>
    /// Factory for options. The short overload turns off right-to-left ordering, repeated headers,
    /// page size, header stripes and before-stripes.
    /// </summary>
    public readonly struct GridCellsOptions
    {
      public static GridCellsOptions<T> New<T>(
        LayoutContext2 context, Func<object, ILayoutGroup<T>> filler, bool rtl, int pageSize, bool repeatHeader, int headerColumnCount, int columnsBeforeCount)
      {
        return new GridCellsOptions<T>(context, filler, rtl, pageSize, repeatHeader, headerColumnCount, columnsBeforeCount);
      }
      public static GridCellsOptions<T> New<T>(LayoutContext2 context, Func<object, ILayoutGroup<T>> filler)
      {
        return new GridCellsOptions<T>(context, filler, false, 0, false, 0, 0);
      }
    }

    /// <summary>
    /// Options for grid layout: Filler makes the continuation layout for a spanning cell that has
    /// finished. HeaderColumnCount is the number of leading stripes treated as header. PageSize is
    /// the full page size used to tell a partly used page from a fresh one.
    /// </summary>
    public readonly struct GridCellsOptions<T>
    {
      public readonly Func<object, ILayoutGroup<T>> Filler;
      public readonly bool Rtl;
      public readonly int PageSize;
      public readonly bool RepeatHeader;
      public readonly int HeaderColumnCount;
      public readonly int ColumnsBeforeCount;
      public readonly LayoutContext2 Context;

      public GridCellsOptions(LayoutContext2 context, Func<object, ILayoutGroup<T>> filler, bool rtl, int pageSize, bool repeatHeader,
        int headerColumnCount, int columnsBeforeCount)
      {
        Context = context;
        Filler = filler;
        Rtl = rtl;
        PageSize = pageSize;
        RepeatHeader = repeatHeader;
        HeaderColumnCount = headerColumnCount;
        ColumnsBeforeCount = columnsBeforeCount;
      }
    }

    /// <summary>
    /// One grid stripe: cells along the stripe, each covering RowSpan rows and ColSpan stripes. A
    /// cell with a null layout stands for a span continuing from an earlier stripe. MinSize is the
    /// smallest extent the stripe takes, and the break flags can be set after construction.
    /// </summary>
    public class Stripe<T> : IEnumerable<Cell<T>>
    {
      public readonly int MinSize;
      public readonly IList<Cell<T>> Cells;
      public bool PageBreakBefore;
      public bool PageBreakAfter;

      public Stripe(IEnumerable<Cell<T>> cells, int minSize)
      {
        MinSize = minSize;
        Cells = cells.ToList();
      }

      public IEnumerator<Cell<T>> GetEnumerator() => Cells.GetEnumerator();
      IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// The laid-out cells of one stripe, with one entry per row; rows covered by a multi-row cell
    /// hold holes.
    /// </summary>
    public sealed class StripeLayoutResult<TI>
    {
      /// <summary>
      /// A shared hole with zero row span, used to fill rows inside a span.
      /// </summary>
      public static readonly StripeLayoutResult<TI>.Cell Hole = StripeLayoutResult<TI>.Cell.Hole(0, null);

      public readonly Cell[] Cells;
      public readonly int Size;

      public StripeLayoutResult(Cell[] cells, int size)
      {
        Cells = cells;
        Size = size;
      }

      public readonly struct Cell
      {
        public readonly TI Body;
        public readonly object Item;
        public readonly int ColSpan;
        public readonly int RowSpan;
        public readonly Arrangement Arrangement;
        public readonly Arrangement ArrangementPrev;

        /// <summary>
        /// Height is the row span and width the column span; both must be at least 1.
        /// </summary>
        public static Cell New(TI result, int height, int width, object item, Arrangement arrangement, Arrangement prev)
        {
          if (width < 1 || height < 1)
          {
            throw new ArgumentException();
          }
          return new Cell(result, height, width, item, arrangement, prev);
        }

        /// <summary>
        /// A hole is marked by a column span of -1 and keeps the row span and item given.
        /// </summary>
        public static Cell Hole(int height, object item)
        {
          return new Cell(default, height, -1, item, Arrangement.None, Arrangement.None);
        }

        private Cell(TI body, int height, int width, object item, Arrangement arrangement, Arrangement prev)
        {
          Body = body;
          ColSpan = width;
          RowSpan = height;
          Item = item;
          Arrangement = arrangement;
          ArrangementPrev = prev;
        }

        /// <summary>
        /// True for holes and for any cell with a zero span.
        /// </summary>
        public bool IsEmpty() => ColSpan < 1 || RowSpan < 1;

        /// <summary>
        /// True only for holes; cells with a zero span are empty but not holes.
        /// </summary>
        public bool IsHole() => ColSpan < 0;
      }
    }

    /// <summary>
    /// Input cell of a stripe. Repeatable cells are laid out again in full on the next stripe
    /// instead of continuing, once their result has no tail.
    /// </summary>
    public readonly struct Cell<T>
    {
      public readonly ILayoutGroup<T> Layout;

      /// <summary>
      /// You can put some object here p.e. item where this cell is defined.
      /// Then it will be provided to <see cref="GridCellsOptions{T}.Filler"/>
      /// </summary>
      public readonly object Item;

      public readonly int RowSpan;

      /// <summary>
      /// Please note that for empty cells (<see cref="Layout"/>) is null ColSpan is ignored.
      /// </summary>
      public readonly int ColSpan;
      public readonly Arrangement Arrangement;
      public readonly Arrangement ArrangementPrev;
      public readonly bool Repeatable;

      public Cell(ILayoutGroup<T> layout, object item, int rowSpan, int colSpan,
        Arrangement arrangement = Arrangement.Both, Arrangement prev = Arrangement.None, bool repeatable = false)
      {
        Layout = layout;
        Item = item;
        RowSpan = rowSpan;
        ColSpan = colSpan;
        Arrangement = arrangement;
        ArrangementPrev = prev;
        Repeatable = repeatable;
      }

      /// <summary>
      /// Counts as empty only when both spans are zero.
      /// </summary>
      public bool IsEmpty => RowSpan == 0 && ColSpan == 0;

      /// <summary>
      /// Keeps every property but the layout; used to replace a layout with its page-break tail.
      /// </summary>
      public Cell<T> UpdateLayout(ILayoutGroup<T> layout)
      {
        return new Cell<T>(layout, Item, RowSpan, ColSpan, Arrangement, ArrangementPrev, Repeatable);
      }
    }

    /// <summary>
    /// Fills one page with as many stripes as fit. Cells spanning several stripes and stripes that
    /// split are turned into synthetic stripes at the front of the rest.
    /// </summary>
    private static class StripeGridLayout
    {
      public static ILayoutGroup<TR> Layout<TI, TR>(LazyList<Stripe<TI>> stripes, GridCellsOptions<TI> options,
        LayoutResultMaker<TI, TR> makeLayoutResult)
      {
        // An empty stripe list is rejected when the layout is built, before any space is given.
        if (LazyListExtensions.IsEmpty(stripes))
          throw new ArgumentNullException(nameof(stripes));

        return new ILayoutGroup<TR>(space =>
        {
          if (space <= 0)
            return SectionResults.Fail<TR>();

          var left_space = space;
          var taken = new List<StripeColumn<TI>>();
          var raw = stripes;
          var pageBreakAfter = false;

          // Takes stripes one at a time, each given the space left, until space or stripes run
          // out.
          while (raw != null && left_space > 0)
          {
            // The stripe index is the number already taken, and the last taken column supplies the
            // spans carried into this stripe.
            var partial = takeColumn(left_space, raw.Head, taken.Count, taken.LastOrDefault(), out var failed, out var columnPageBreakAfter, out var endSectionPrev);
            pageBreakAfter |= columnPageBreakAfter;

            if (partial.IsFailed)
            {
              // Cells that asked for a page break are replaced by their tails so the next attempt
              // starts past the break.
              raw = fix(left_space, raw, partial);

              // A failure after at least one stripe, or one that is not a page break, ends this
              // page with the stripes taken so far.
              if (!failed || taken.Count != 0)
                break;

              // HACK: CELL fail "page break" requisted, on top row and zero columns, so force empty page with page-break.
              return SectionResults.PageBreak(Layout(raw, options, makeLayoutResult), endSectionPrev);
            }

            left_space -= partial.Size;
            taken.Add(partial);

            // A stripe flagged for a page break after it ends the page once placed.
            if (raw.Head.PageBreakAfter)
            {
              raw = raw.Tail;
              break;
            }

            raw = raw.Tail;

            // A split stripe ends the page. A following stripe flagged for a break before also
            // ends it, but only after more than the header stripes were taken, so header stripes
            // alone never trigger the break.
            if (partial.IsSplit || (raw != null && raw.Head.PageBreakBefore && taken.Count > options.HeaderColumnCount))
              break;
          }

          if (taken.Count == 0)
          {
            return SectionResults.Fail<TR>();
          }

          var col = taken.Last();
          // Cells that span beyond the last taken stripe may need more than the sizes they have
          // received; the largest shortfall is added to that stripe.
          var maxOver = col.IncompletedSpans.Select(p => p.Over).DefaultIfEmpty().Max();
          col = AddSize(col, maxOver);

          // A split last stripe puts a synthetic stripe of continuation cells in front of the
          // remaining stripes.
          if (col.IsSplit)
          {
            col = CorrectArrangement(col, true);
            fixSplitCells(taken, col);

            taken[taken.Count - 1] = col;

            raw = grid_cells_new_stripeFill(col, options.Filler) | raw;
          }
          else if (col.IncompletedSpans.Any())
          {
            col = CorrectArrangement(col, false);
            fixSplitCells(taken, col);

            taken[taken.Count - 1] = col;

            var stripe = grid_cells_complete_page(raw.Head, col, options.Filler);
            stripe.PageBreakAfter = raw.Head.PageBreakAfter;
            raw = stripe | raw.Tail;
          }

          var layoutSize = taken.Sum(p => p.Size);
          // Each column builds its result knowing the column count, so column spans are cut at the
          // page edge.
          var rr = taken.Select(p => p.CreateResult(taken.Count)).ToList();

          return makeLayoutResult(layoutSize, col.IsSplit, pageBreakAfter, rr, raw);
        });
      }

      /// <summary>
      /// Keeps the cells before the first failed one and lays out the rest again with the given
      /// space. Cells that answer with a page break get their layout replaced by the break tail,
      /// and every other cell stays as it was.
      /// </summary>
      private static LazyList<Stripe<T>> fix<T>(int space, LazyList<Stripe<T>> stripes, StripeColumn<T> partial)
      {
        var laidOut = stripes.Head.Cells.Take(partial.FirstFailedCellIndex);
        var retried = from cell in stripes.Head.Cells.Skip(partial.FirstFailedCellIndex)
                      let slice = cell.Layout != null ? cell.Layout(space) : SectionResults.Fail<T>()
                      select slice.IsPageBreak ? cell.UpdateLayout(slice.Tail) : cell;

        return new Stripe<T>(laidOut.Concat(retried), stripes.Head.MinSize) | stripes.Tail;
      }

      /// <summary>
      /// A zero shortfall leaves the column as it is; otherwise the column and each of its cells
      /// grow by the same amount.
      /// </summary>
      private static StripeColumn<T> AddSize<T>(StripeColumn<T> col, int over)
      {
        if (over == 0)
          return col;

        var cells = col.Cells.Select(c => c.AccumulateSize(over));
        return col.UpdateSizeAndCells(col.Size + over, cells);
      }

      /// <summary>
      /// A non-repeating cell that continues onto the next page keeps only the First part of its
      /// arrangement. A cell starting at 3 and ending at 5 in column 4 gives 1, which counts as
      /// continuing.
      /// </summary>
      private static StripeColumn<T> CorrectArrangement<T>(StripeColumn<T> lastColumn, bool splitLastColumn)
      {
        var cells = from lastCell in lastColumn.Cells
                    let nextColSpan = lastCell.EndColumn - lastColumn.Index + (splitLastColumn ? 1 : 0)
                    let isCellSplit = nextColSpan > 0 && !lastCell.Repeat
                    select isCellSplit ? lastCell.UpdateArrangement(lastCell.Arrangement & Arrangement.First) : lastCell;

        return lastColumn.UpdateCells(cells);
      }

      /// <summary>
      /// For every non-repeating split cell in the last column, the column where it started masks
      /// each of its split cells to the First arrangement.
      /// </summary>
      private static void fixSplitCells<T>(List<StripeColumn<T>> taken, StripeColumn<T> col)
      {
        foreach (var cell in col.Cells)
        {
          if (cell.Repeat)
            continue;

          if (!cell.Result.IsSplit)
            continue;

          var startColumn = taken[cell.StartColumn];
          var cells = startColumn.Cells.Select(c => c.Result.IsSplit ? c.UpdateArrangement(c.Arrangement & Arrangement.First) : c);
          taken[cell.StartColumn] = startColumn.UpdateCells(cells);
        }
      }

      /// <summary>
      /// Each cell continues with the stripes it still has to cover, counting the split one. The
      /// new stripe keeps the remaining minimum size, so a MinSize of 100 with 60 placed gives 40.
      /// </summary>
      private static Stripe<T> grid_cells_new_stripeFill<T>(StripeColumn<T> last_column, Func<object, ILayoutGroup<T>> fill)
      {
        var layoutItems = from lastCell in last_column.Cells
                          let nextColSpan = lastCell.EndColumn - last_column.Index + 1
                          select create_gap_aware_result_column(lastCell, nextColSpan, fill);

        return new Stripe<T>(layoutItems, last_column.MinSize - last_column.Size);
      }

      /// <summary>
      /// Start rows come from running sums of row spans: spans 2, 1, 3 build the list 6, 3, 2, 0,
      /// the tail drops the total and reversing gives 0, 2, 3.
      /// </summary>
      private static Stripe<T> grid_cells_complete_page<T>(Stripe<T> layout, StripeColumn<T> last_column, Func<object, ILayoutGroup<T>> fill)
      {
        var position = layout.Cells.Aggregate(LazyListExtensions.Cons(0), (ac, c) => c.RowSpan + ac.Head | ac).Tail.Reverse();

        var lastcells = last_column.Cells.ToDictionary(c => c.StartRow);

        var cells = EnumerableExtensions.ZipEx(layout.Cells, position.ToList(), (item, row) =>
        {
          // A cell carried from the last column that starts at this row and still has stripes left
          // replaces the original cell with a continuation covering those stripes.
          var last_col = lastcells.TryGetValue(row, out var it) ? it.EndColumn - last_column.Index : 0;
          return last_col > 0 ? create_gap_aware_result_column(it, last_col, fill) : item;
        });

        return new Stripe<T>(cells, layout.MinSize);
      }

      /// <summary>
      /// A repeatable cell is laid out again in full with the Both arrangement. Any other cell
      /// continues with its tail, or with the Filler layout for its item once finished, and takes
      /// the Last arrangement.
      /// </summary>
      private static Cell<T> create_gap_aware_result_column<T>(ColumnCell<T> last_col, int after_end, Func<object, ILayoutGroup<T>> fill)
      {
        var repeat = last_col.Repeat;
        var l = repeat ? last_col.Layout : (last_col.Result.Tail ?? fill(last_col.Item));
        var arrangement = repeat ? Arrangement.Both : Arrangement.Last;
        return new Cell<T>(l, last_col.Item, last_col.RowSpan, after_end, arrangement, last_col.ArrangementPrev, repeat);
      }

      /// <summary>
      /// Lays out one stripe in the given space. Only single-stripe cells and carried spans ending
      /// here set the column size; wider cells show their extra need through Over. The failed flag
      /// marks a page-break failure rather than a lack of space.
      /// </summary>
      private static StripeColumn<T> takeColumn<T>(int space, Stripe<T> self, int index, StripeColumn<T> prev, out bool failed, out bool pageBreakAfter, out EndSection endSection)
      {
        // Spans still open after the previous column, keyed by start row; empty for the first
        // stripe.
        var lastCompletedCells = prev.IfNotNull(p => p.IncompletedSpans).ToDictionary(c => c.StartRow);

        var column = new List<ColumnCell<T>>();
        var rowIndex = 0;
        var next = index;
        int max_size = 0;
        var min_size = self.MinSize;
        var splitted = false;
        failed = false;
        pageBreakAfter = false;
        endSection = EndSection.None;

        for (int i = 0; i < self.Cells.Count; i++)
        {
          var c = self.Cells[i];

          if (c.Layout == null)
          {
            // A null layout means this row is covered by a span from an earlier stripe, found
            // through its start row.
            var curr_col = lastCompletedCells[rowIndex];

            // A span ending at this stripe adds its remaining need and split state to this column.
            if (curr_col.EndColumn == next)
            {
              splitted |= curr_col.Result.IsSplit;
              max_size = Math.Max(max_size, curr_col.Over);
            }

            column.Add(curr_col);
          }
          else
          {
            var result = c.Layout(space);

            if (result.IsFailed || result.IsPageBreak)
            {
              // A page-break answer sets failed; a plain lack of space leaves it false.
              failed = result.IsPageBreak;
              endSection = result.EndSection;
              return StripeColumn<T>.Failed(i);
            }

            if (result.IsPageBreakAfter)
              pageBreakAfter |= result.IsPageBreakAfter;

            if (c.ColSpan == 1)
            {
              splitted |= result.IsSplit;
              max_size = Math.Max(max_size, result.Size);
            }

            column.Add(new ColumnCell<T>(next, rowIndex, c, result, result.Size));
          }

          rowIndex += c.RowSpan;
        }

        // An unsplit column grows to its minimum size when space allows. A column still below that
        // minimum is marked split: with MinSize 50, space 30 and content 20 the size is 30 and the
        // column splits.
        if (!splitted)
        {
          var forced_size = Math.Min(space, min_size);
          max_size = Math.Max(max_size, forced_size);
          splitted = max_size < min_size;
        }

        // Every cell accumulates the final column size, which Over uses to measure its remaining
        // need.
        var cells = column.Select(e => e.AccumulateSize(max_size));
        return new StripeColumn<T>(next, max_size, min_size, splitted, cells);
      }

      /// <summary>
      /// One laid-out stripe on a page, or a failure marker holding the index of the first cell
      /// that failed.
      /// </summary>
      internal class StripeColumn<T>
      {
        public readonly int Index;
        public readonly int Size;
        public readonly int MinSize;
        public readonly bool IsSplit;

        public static StripeColumn<T> Failed(int index)
        {
          return new StripeColumn<T>(index);
        }

        /// <summary>
        /// Failure markers keep this empty list and Index 0.
        /// </summary>
        public readonly IEnumerable<ColumnCell<T>> Cells = new List<ColumnCell<T>>();
        public readonly int FirstFailedCellIndex = -1;

        private StripeColumn(int failedIndex)
        {
          FirstFailedCellIndex = failedIndex;
        }

        public StripeColumn(int idx, int size, int minSize, bool isSplit, IEnumerable<ColumnCell<T>> cells)
        {
          Index = idx;
          Size = size;
          MinSize = minSize;
          IsSplit = isSplit;
          Cells = cells;
        }

        public StripeColumn<T> UpdateCells(IEnumerable<ColumnCell<T>> cells)
        {
          return new StripeColumn<T>(Index, Size, MinSize, IsSplit, cells);
        }

        public StripeColumn<T> UpdateSizeAndCells(int size, IEnumerable<ColumnCell<T>> cells)
        {
          return new StripeColumn<T>(Index, size, MinSize, IsSplit, cells);
        }

        /// <summary>
        /// Cells that still extend into later stripes.
        /// </summary>
        public IEnumerable<ColumnCell<T>> IncompletedSpans => Cells.Where(e => Index < e.EndColumn);

        public bool IsFailed => FirstFailedCellIndex > -1;

        public StripeLayoutResult<T> CreateResult(int columnCount)
        {
          // Column spans are cut at the page edge: index 2, span 3 and 4 columns give 2. Cells
          // that started in an earlier column become holes, and each multi-row cell is followed by
          // shared holes so there is one entry per row.
          var rows = from c in Cells
                     let colspan = Math.Min(Index + c.ColSpan, columnCount) - Index
                     let first = c.StartColumn < Index
                       ? StripeLayoutResult<T>.Cell.Hole(c.RowSpan, c.Item)
                       : StripeLayoutResult<T>.Cell.New(c.Result.Body, c.RowSpan, colspan, c.Item, c.Arrangement, c.ArrangementPrev)
                     from single in new[] { first }.Concat(EnumerableExtensions.Repeat(StripeLayoutResult<T>.Hole, c.RowSpan - 1))
                     select single;

          return new StripeLayoutResult<T>(rows.ToArray(), Size);
        }
      }

      /// <summary>
      /// A cell placed in a column. size is the content size of the cell and accumulatedSize the
      /// sum of column sizes it has received, which gives Over.
      /// </summary>
      internal class ColumnCell<T>
      {
        public readonly int StartColumn;
        public readonly int StartRow;
        public readonly IBlockLayoutResult<T> Result;
        private readonly Cell<T> cell;
        private readonly int size;
        private readonly int accumulatedSize;
        public readonly Arrangement Arrangement;

        public ColumnCell(int column, int row, Cell<T> cell, IBlockLayoutResult<T> result, int size) : this(column, row, cell, result, size, 0,
          cell.Arrangement)
        {
        }

        private ColumnCell(int column, int row, Cell<T> cell, IBlockLayoutResult<T> result, int size, int accumulatedSize, Arrangement arrangement)
        {
          StartColumn = column;
          StartRow = row;
          this.cell = cell;
          Result = result;
          this.size = size;
          this.accumulatedSize = accumulatedSize;
          Arrangement = arrangement;
        }

        /// <summary>
        /// Inclusive last stripe: starting at 2 with span 3 it ends at 4.
        /// </summary>
        public int EndColumn => StartColumn + ColSpan - 1;
        public int ColSpan => cell.ColSpan;
        public int RowSpan => cell.RowSpan;
        public object Item => cell.Item;
        public ILayoutGroup<T> Layout => cell.Layout;
        public Arrangement ArrangementPrev => cell.ArrangementPrev;
        /// <summary>
        /// A repeatable cell repeats only after its content finished, that is when it has no tail.
        /// </summary>
        public bool Repeat => Result.Tail == null && cell.Repeatable;

        public ColumnCell<T> AccumulateSize(int columnSize)
        {
          return new ColumnCell<T>(StartColumn, StartRow, cell, Result, size, accumulatedSize + columnSize, Arrangement);
        }

        public ColumnCell<T> UpdateArrangement(Arrangement arrangement)
        {
          return new ColumnCell<T>(StartColumn, StartRow, cell, Result, size, accumulatedSize, arrangement);
        }

        /// <summary>
        /// A cell spanning two stripes with content 50 that received 20 and 20 has an Over of 10.
        /// </summary>
        public int Over => Math.Max(size - accumulatedSize, 0);
      }
    }

    /// <summary>
    /// Adds an item to a single child while passing the child's size and arrangement through
    /// unchanged.
    /// </summary>
    private class WrappedCanvasContent : ILayoutContainer2, ILayoutItem
    {
      private readonly ILayoutItem content;
      private readonly object item;

      public WrappedCanvasContent(object item, ILayoutItem child)
      {
        content = child;
        this.item = item;
      }

      public object Item => item;
      public int Width => content.Width;
      public int Height => content.Height;
      public Size<int> Size => content.Size;
      public Arrangement2 Arrangement => content.Arrangement;
      public IEnumerable<ILayoutItem> Content => new[] { content };
    }

    private static class TextLayout2
    {
      /// <summary>
      /// Builds the content range with the minimum condense rate changed from a percentage to a
      /// fraction.
      /// </summary>
      public static ILayoutGroup<ILayoutGroup<ILayoutItem>> Txt(LayoutContext2 ctx, ITextItem cntn, int w, int maxHeight)
      {
        var c = new SingleLineContentRange(cntn, w, maxHeight, false, cntn.Style.MinCondenseRate / 100f);

        var paddingLeft = LayoutExtensions.ToLayoutUnits(cntn.Style.PaddingLeft);

        var layout = LayoutText<ILayoutGroup<TextContentRange3>>(ctx, c, w, maxHeight, (ver_arr, visible_height, cntn2) =>
          LayoutCombinators.Static<TextContentRange3>(w, null, 0, (hor_arr, width, c2) =>
          {
            var arr = ArrangementUtils.CombineArrangements(ver_arr, hor_arr);
            // A non-zero inner offset is shifted back by the left padding before it is applied to
            // the content.
            var cc = TextContentRangeExtensions.Offset(cntn2, c2 == 0 ? c2 : (c2 - paddingLeft));

            return TextContentRange3.New(width, visible_height, arr, cc);
          }), true);

        return layout;
      }

      /// <summary>
      /// Lays out text in the space top against the declared height maxHeight. Text that does not
      /// fit is split at the last fitted character and the rest continues with the remaining
      /// declared height. firstPass, together with completion, sets the arrangement of each piece.
      /// </summary>
      private static ILayoutGroup<T0> LayoutText<T0>(LayoutContext2 ctx, ITextContentRange cntn, int w, int maxHeight,
        Func<Arrangement, int, ITextContentRange, T0> makeResult,
        bool firstPass = true)
      {
        return new ILayoutGroup<T0>(top =>
        {
          if (top <= 0)
            return SectionResults.Fail<T0>();

          var canShrink = TextContentRangeExtensions.CanShrink(cntn);
          var canGrow = TextContentRangeExtensions.CanGrow(cntn);

          // A box that cannot grow and has no declared height completes at zero size.
          if (!canGrow && maxHeight <= 0)
            return SectionResults.Complete(0, makeResult(ArrangementUtils.CreateArrangement(firstPass, true), 0, cntn), EndSection.None);

          // A void workspace completes at its own height with emptied content.
          if (TextContentRangeExtensions.IsWorkspaceVoid(cntn))
            return SectionResults.Complete(cntn.Height, makeResult(ArrangementUtils.CreateArrangement(firstPass, true), cntn.Height, TextContentRangeExtensions.ToEmpty(cntn)), EndSection.None);

          var text = cntn.Text;
          var empty = string.IsNullOrEmpty(text);
          var shrinkToFit = TextContentRangeExtensions.ShrinkToFit(cntn);

          // A box of fixed size that fits, with no shrink-to-fit and no horizontal scale,
          // completes at its declared height without measuring; empty text is made single-line.
          if (!canGrow && !canShrink && top >= maxHeight && !shrinkToFit && cntn.ScaleX == 1f)
          {
            if (empty)
              cntn = ContentRangeExtensions.AsSingleLine(cntn);

            return SectionResults.Complete(maxHeight, makeResult(ArrangementUtils.CreateArrangement(firstPass, true), maxHeight, cntn), EndSection.None);
          }

          var allowWrap = TextContentRangeExtensions.CanWrap(cntn);
          var metrics = default(TextMeasureResult);

          if (!empty && shrinkToFit)
          {
            // Wrapping text lets the measurer choose the line count. Otherwise lines are counted
            // without trailing newlines, so "a\nb\n" gives 2.
            var lineCount = allowWrap ? 0 : text.TrimEnd('\r', '\n').Count(c => c == '\n') + 1;
            var forcedShrink = ShrinkToFitMeasurer.FitTextToBox(ctx, w, maxHeight, lineCount, cntn, text);
            cntn = forcedShrink.ContentRange;
            metrics = forcedShrink.TextMetrics;
          }

          // The shrink-to-fit measure is used only if it fitted and is no taller than the space
          // given.
          var measured = shrinkToFit && metrics.Fitted && !(metrics.Height > top);

          var isVertical = TextContentRangeExtensions.IsVertical(cntn);
          var isTextABoxWithTabs = !empty && Enumerable.Contains(text, '\t');
          var isTextASingleLineText = empty || !Enumerable.Contains(text, '\n');
          var textBox = cntn.Owner as ITextBox;

          // Fast path for unrotated single-line text without tabs, shrink or scale: a rough
          // one-line measure is used, and a fit makes the content single-line.
          if (!shrinkToFit && !canShrink && !isVertical && !isTextABoxWithTabs && isTextASingleLineText && cntn.ScaleX == 1f) // optimization for simple case
          {
            if (textBox == null || textBox.Style.Angle == 0f)
            {
              metrics = TextContentRangeExtensions.OneLineRoughMeasure(cntn, text, w, canGrow ? top : Math.Min(top, maxHeight), ctx.DeviceCaps, ctx.TextMetricsProvider);

              if (metrics.Fitted)
              {
                measured = true;
                cntn = ContentRangeExtensions.AsSingleLine(cntn);
              }
            }
          }

          var scale = GetScaleX(ctx, cntn, w, maxHeight, text);
          var requiredWidth = 0;
          var charsExceedProtectedHeight = false;
          var wfx = float.MaxValue;
          var xfw = float.MaxValue;

          if (!measured)
          {
            // The width limit is the box width only for wrapping or vertical text. The height
            // limit is unbounded without a section size, otherwise the space given, further capped
            // by maxHeight when the box cannot grow.
            wfx = allowWrap | isVertical ? w : float.MaxValue;
            xfw = !ctx.SectionSize.HasValue ? float.MaxValue : canGrow ? top : Math.Min(top, maxHeight);

            metrics = TextContentRangeExtensions.Measure(ContentRangeExtensions.Scale(cntn, scale), text, wfx, xfw, maxHeight, ctx.DeviceCaps, ctx.TextMetricsProvider, false);

            // Growing vertical text inside a section is measured again without a height limit. The
            // result, capped at the section height, becomes the budget for the continuation, and
            // the flag records whether the text reaches that height.
            if (canGrow && !empty && isVertical && ctx.SectionSize.HasValue)
            {
              var withoutFlow = TextContentRangeExtensions.Measure(cntn, text, w, float.MaxValue, maxHeight, ctx.DeviceCaps, ctx.TextMetricsProvider, false);
              var corr = ctx.SectionSize.Value.Height;
              requiredWidth = Math.Min(corr, withoutFlow.Height);
              charsExceedProtectedHeight = withoutFlow.Height >= corr;
            }
          }

          var linesHeight = metrics.Height;
          var requiredHeight = maxHeight;
          var chopping = metrics.Fitted;

          // The measured lines fitted and stay within the declared height.
          var pfm = chopping && linesHeight <= requiredHeight;
          var outer = linesHeight;

          // Fitted text taller than the space inside a cell moves whole to the next page rather
          // than splitting.
          if (chopping && !empty && linesHeight > top && CellPlacementExtensions.InsideCell(ctx))
          {
            return SectionResults.PageBreak(LayoutText(ctx, cntn, w, maxHeight, makeResult, firstPass), EndSection.PageBreak);
          }

          // Wrapping text that filled a single line is made single-line.
          if (metrics.LinesFilled == 1 && chopping && !isVertical &&
              allowWrap && !isTextABoxWithTabs && !cntn.IsSingleLine)
          {
            cntn = ContentRangeExtensions.AsSingleLine(cntn);
          }

          cntn = ContentRangeExtensions.Scale(cntn, scale);

          // Completes when the text fitted and may shrink, fitted within the declared space,
          // cannot grow and has room for its declared height, is vertical and did not fit, or had
          // room but fitted no characters.
          if (chopping & canShrink || (chopping && top >= requiredHeight || (!canGrow && requiredHeight <= top || (isVertical && !chopping || top >= requiredHeight && metrics.CharactersFitted == 0))))
          {
            // A box that does not keep its measured height takes its declared height instead.
            if (pfm && !canShrink || (!pfm && !canGrow))
              outer = requiredHeight;

            return SectionResults.Complete(outer, makeResult(ArrangementUtils.CreateArrangement(firstPass, true), outer, cntn), EndSection.None);
          }

          var split = TextContentRangeExtensions.Split(cntn, metrics.CharactersFitted);

          // A split that moves no characters would repeat forever. When the height limit equals
          // the full page height the text can never fit, so an exception is thrown; otherwise the
          // layout fails.
          if (split.Length == 2 && split[1].Text == text && !string.IsNullOrEmpty(text))
          {
            if (xfw == ctx.FullPageSize?.Height) // check for infinite pagination
              throw LayoutException.InfinitePages();

            return SectionResults.Fail<T0>();
          }

          // Unfitted text with nothing placed on this page moves whole to the next page.
          if (!chopping && string.IsNullOrEmpty(split[0].Text))
          {
            return SectionResults.PageBreak(LayoutText(ctx, cntn, w, maxHeight, makeResult, firstPass), EndSection.PageBreak);
          }

          // A split piece fills all the space given. The tail gets what is left of the declared
          // height, so maxHeight 200 and top 120 leave 80. Vertical growth uses its own budget, or
          // no tail when it did not reach the section height.
          outer = top;
          var tail = requiredWidth == 0
            ? LayoutText(ctx, split[1], w, requiredHeight - outer, makeResult, false)
            : charsExceedProtectedHeight
              ? LayoutText(ctx, split[1], w, requiredWidth, makeResult, false)
              : null;

          return SectionResults.SplitOrComplete(outer, makeResult(ArrangementUtils.CreateArrangement(firstPass, tail == null), outer, split[0]), tail, EndSection.None);
        });
      }

      /// <summary>
      /// Returns the horizontal scale for the content: 1 when no scale is set, the scale already
      /// set on a TextContentRange2, and otherwise the factor that squeezes the unwrapped text into
      /// the inner width, kept no lower than the set rate.
      /// </summary>
      private static float GetScaleX(LayoutContext2 ctx, ITextContentRange cntn, int w, int h, string text)
      {
        var limit = 1.0f;

        var rate = cntn.ScaleX;
        if (rate != 1f && cntn is TextContentRange2)
          return cntn.ScaleX;

        if (rate != 1f)
        {
          var flg = cntn.Owner as ITextItem;
          if (flg == null)
            throw new InvalidOperationException("Invalid ITextItem for IContentRange");

          var borders = StyleExtensions.HorzMarginsAndBorders(flg.Style);
          // The usable width excludes horizontal margins and borders.
          var fw = (int)(w - borders);

          var before = TextContentRangeExtensions.Measure(cntn, text, float.MaxValue, float.MaxValue, h, ctx.DeviceCaps, ctx.TextMetricsProvider, true);
          if (before.Width > fw)
          {
            // An inner width of 80 and text width 100 give 0.8; with a rate of 0.9 the result is
            // 0.9 instead, and text that already fits keeps 1.
            var scale = (float)fw / before.Width;
            limit = scale < rate ? rate : scale;
          }
        }
        return limit;
      }
    }

    /// <summary>
    /// Builds a grid page result from its size, split flag, break flag and stripe results; rest
    /// holds the stripes still to lay out, or null.
    /// </summary>
    public delegate IBlockLayoutResult<TR> LayoutResultMaker<TI, out TR>(int h, bool isSplit, bool pageBreakAfter, IList<StripeLayoutResult<TI>> results, LazyList<Stripe<TI>> rest);

    /// <summary>
    /// The sections of one page with its size; any section may be null.
    /// </summary>
    public struct PageResult<TSection>
    {
      public int Width;
      public int Height;
      public IBlockLayoutResult<TSection> Header;
      public IBlockLayoutResult<TSection> Body;
      public IBlockLayoutResult<TSection> Footer;
    }
  }
}
