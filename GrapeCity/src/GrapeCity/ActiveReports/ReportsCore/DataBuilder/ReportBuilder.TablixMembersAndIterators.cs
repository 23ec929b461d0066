/*
 * Turns tablix members and subreports from the page report model into data-engine definitions, and
 * enumerates tablix members and shape expressions. Member walks a member hierarchy recursively,
 * looking up each member's Context in a dictionary, and builds a Def.TablixMember with its
 * grouping, sorting, needed fields and nested regions. The CollectItems overloads gather report
 * items from corners and cells through GetScopeItems. The three enumerator classes each produce a
 * sequence lazily from an integer state field. GetEnumerator hands back the same instance when its
 * state is -2 on the creating thread, and otherwise a fresh copy starting at state 0, with the
 * public source fields copied into private ones.
 */
namespace GrapeCity.ActiveReports.ReportsCore.DataBuilder
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Linq;
  using GrapeCity.Enterprise.Data.DataEngine;
  using GrapeCity.Enterprise.Data.Expressions;
  using GrapeCity.ActiveReports;
  using GrapeCity.ActiveReports.PageReportModel;
  using Def = GrapeCity.Enterprise.Data.DataEngine.Definitions;

  using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
  using GrapeCity.Enterprise.Data.DataEngine.Expressions;
  using GrapeCity.ActiveReports.Rendering;
  using GrapeCity.ActiveReports.Core.Rendering.Internal;

  public static partial class ReportBuilder
  {
    #region tablix recursive functions

    private static partial class Tablix
    {
      /// <summary>
      /// Builds the definition for one member and, through the recursive call at the end, its
      /// children. ctxs must hold an entry for this member and every descendant, or the indexer
      /// throws KeyNotFoundException.
      /// </summary>
      private static Def.TablixMember Member(TablixMember member, IDictionary<TablixMember, Context> ctxs)
      {
        // Any link in this chain may be null, giving no header item and so no scope items.
        var items = member.TablixHeader?.CellContents?.ReportItem;

        var memberCtx = ctxs[member];
        var scopeItems = items == null ? Enumerable.Empty<ReportItem>() : GetScopeItems(memberCtx, items).ToArray();
        var needScope = scopeItems.Any() && member.Grouping != null;
        var isSimple = !member.TablixMembers.Any();

        var ctx = memberCtx;
        // A child context is made only for a grouped leaf member whose header has scope items, and
        // not for a recursive self-toggled hierarchy. For example, a grouped member with no
        // children whose header holds a TextBox gets a child context with that TextBox registered.
        if (needScope && isSimple)
        {
          var isRecursive = member.IsRecursiveHierarchy() && member.IsSelfToggled();
          if (!isRecursive)
          {
            ctx = memberCtx.MakeChildContext(string.Empty);
            ctx.RegisterTablixTextBoxes(scopeItems.OfType<TextBox>().ToArray());
          }
        }

        // Group sort fields are resolved against the member's own context, not the child context
        // made above.
        var groupFields = memberCtx.GetAllSortFields(member.Grouping);

        var sortFields = groupFields.Concat(GetSortFields(member.Sorting)).ToArray();

        // Collects the group expressions, visibility, fields referenced by the header items and
        // the sort fields into one array passed through Uniq.
        var fields = ReportBuilder.GroupFields(member.Grouping)
          .Concat(Fields(member.Visibility))
          .Concat(scopeItems.SelectMany(cs => ReportBuilder.MapOrDefault(cs, _ => ReportBuilder.Fields(_))))
          .Concat(sortFields)
          .Uniq()
          .ToArray();

        // Content.Empty is used only when there are no fields and no scope items. Nested regions
        // are built with ctx, so they see the child context when one was made.
        var contents = fields.Length != 0 || scopeItems.Any()
            ? new Def.Content(fields,
              Regions(ctx, scopeItems.Where(IsRegion), false, true).ToArray())
            : Def.Content.Empty;

        // Select is deferred, so child members are built only when this sequence is enumerated.
        return new Def.TablixMember(
          ReportBuilder.Group(member.Grouping), ReportBuilder.Sort(member.Sorting), contents,
          member.TablixMembers.Select(_ => Member(_, ctxs)));
      }

      private static IEnumerable<ReportItem> CollectItems(Context ctx, TablixCorner corner)
      {
        // With a null corner the ?. chain yields null and ?? turns it into an empty sequence.
        // Otherwise the corner's rows and their cells are flattened, and each cell's contents are
        // collected.
        return corner?.ConsOrNil()
                      .SelectMany(c => c.TablixCornerRows, (c, r) => new { c, r })
                      .SelectMany(cr => cr.r.TablixCornerCell, (cr, cell) => new { cr, cell })
                      .SelectMany(cc => CollectItems(ctx, cc.cell.CellContents), (cc, item) => item) ?? Enumerable.Empty<ReportItem>();
      }

      private static IEnumerable<ReportItem> CollectItems(Context ctx, TablixCell cell)
      {
        // A null cell or null contents at either level yields an empty sequence rather than
        // throwing.
        return cell == null ? Enumerable.Empty<ReportItem>() : CollectItems(ctx, cell.CellContents);
      }

      private static IEnumerable<ReportItem> CollectItems(Context ctx, CellContents cell)
      {
        return cell?.ReportItem == null ? Enumerable.Empty<ReportItem>() : GetScopeItems(ctx, cell.ReportItem);
      }

      private static ExpressionInfo[] GetSortFields(IEnumerable<SortBy> sorts)
      {
        // Null sorting gives an empty array, so the Concat in Member always has a sequence to
        // append.
        return sorts == null ? new ExpressionInfo[0] : sorts.Select(by => by.SortExpression).ToArray();
      }
    }

    #endregion

    private class Range<T>
    {
      public T Start { get; set; }

      public T End { get; set; }
    }

    #region subreport recursive functions

    /// <summary>
    /// Yields exactly one Def.Subreport region, built on the first MoveNext in a child context, and
    /// then ends.
    /// </summary>
    private sealed class SubreportRegionIterator : IEnumerable<Def.Region>, IEnumerable, IEnumerator<Def.Region>, IEnumerator, IDisposable
    {
      /// <summary>
      /// State values: 0 means the first MoveNext is pending, 1 means the region has been yielded,
      /// and -1 means finished. GetEnumerator reuses this instance only at -2.
      /// </summary>
      private int stateIndex;
      private Def.Region currentRegion;
      private int ownerThreadId;
      private Context parent;
      public Context sourceParent;
      private Subreport subreport;
      public Subreport sourceSubreport;
      private bool topLevel;
      public bool sourceTopLevel;

      [DebuggerHidden]
      public SubreportRegionIterator(int state)
      {
        stateIndex = state;
        ownerThreadId = Environment.CurrentManagedThreadId;
      }

      [DebuggerHidden]
      void IDisposable.Dispose()
      {
      }

      bool IEnumerator.MoveNext()
      {
        switch (stateIndex)
        {
          case 0:
            {
              stateIndex = -1;
              // The depth is one more than the parent's. More than 10 levels, for example a parent
              // at 10 giving 11, is reported as cyclic subreport references.
              var ctx = parent.MakeChildContext(subreport);
              ctx.SubreportsDeep = parent.SubreportsDeep + 1;
              if (ctx.SubreportsDeep > 10)
              {
                throw GrapeCity.ActiveReports.Rendering.DataBuilderException.CyclicSubreportReferences();
              }

              // A missing subreport service and an unresolved report both end in
              // SubreportNotFound.
              var sr = ctx.SubreportService?.ResolveSubreport(subreport, ctx.ResourceLocator);
              if (sr == null)
              {
                throw GrapeCity.ActiveReports.Rendering.DataBuilderException.SubreportNotFound(subreport.ReportName);
              }

              // The subreport gets its own Context with a resource locator forked by report name
              // and no current data set. It carries the depth over so deeper nesting keeps
              // counting.
              var sctx = new Context(sr, parent.ResourceLocator.Fork(subreport.ReportName), ctx.ReportStore, ctx.SubreportService)
              {
                CurrentDataSet = null,
                SubreportsDeep = ctx.SubreportsDeep,
              };
              var report = Build(sctx, sr, true);
              var args = new List<Def.Parameter>();
              args.AddRange(subreport.Parameters.Select(a => new Def.Parameter(a.Name, a.Value)));
              Def.Subreport dut = new Def.Subreport(subreport.Name, report, args, Fields(subreport));
              if (subreport.Parameters.Count > 0)
              {
                var ssOut = false;
                // Only parameters whose value refers to fields can need a data set.
                var query = subreport.Parameters
                      .Where(a => a.Value != null && a.Value.HasFieldRefs());
                foreach (var parameter in query)
                {
                  var aggregates = AggregateHelper.GetAggregates(parameter.Value, true);
                  foreach (var aggregate in aggregates)
                  {
                    // Each aggregate with a named, non-Nothing scope requests that data set. Any
                    // other aggregate sets ssOut.
                    if (!aggregate.IsNothingScope && !string.IsNullOrEmpty(aggregate.ScopeName))
                    {
                      ctx.RequestDataSet(dut, aggregate.ScopeName, subreport);
                    }
                    else
                    {
                      ssOut = true;
                    }
                  }
                }

                // Falls back to a request with a null scope name only for a top-level subreport
                // that had an unscoped aggregate, when the context has exactly one data set.
                if (topLevel && ssOut && ctx.DataSetsCount == 1)
                {
                  ctx.RequestDataSet(dut, null, subreport);
                }
              }

              // State 1 makes the next MoveNext set -1 and return false.
              currentRegion = dut;
              stateIndex = 1;
              return true;
            }
          case 1:
            {
              stateIndex = -1;
              break;
            }
        }

        return false;
      }

      Def.Region IEnumerator<Def.Region>.Current
      {
        [DebuggerHidden]
        get
        {
          return currentRegion;
        }
      }

      [DebuggerHidden]
      void IEnumerator.Reset()
      {
        throw new NotSupportedException();
      }

      object IEnumerator.Current
      {
        [DebuggerHidden]
        get
        {
          return currentRegion;
        }
      }

      [DebuggerHidden]
      IEnumerator<Def.Region> IEnumerable<Def.Region>.GetEnumerator()
      {
        SubreportRegionIterator iterator;
        // Reuse is limited to the creating thread and the not-yet-enumerated state. Any other call
        // gets an independent iterator.
        if (stateIndex == -2 && ownerThreadId == Environment.CurrentManagedThreadId)
        {
          stateIndex = 0;
          iterator = this;
        }
        else
        {
          iterator = new SubreportRegionIterator(0);
        }

        iterator.parent = sourceParent;
        iterator.subreport = sourceSubreport;
        iterator.topLevel = sourceTopLevel;
        return iterator;
      }

      [DebuggerHidden]
      IEnumerator IEnumerable.GetEnumerator()
      {
        return ((IEnumerable<Def.Region>)this).GetEnumerator();
      }
    }
    #endregion subreport recursive functions

    #region coordinates recursive functions

    /// <summary>
    /// Yields the member itself when it has no child members. Otherwise it yields, in order, what
    /// ReportBuilder.IndexMember produces for each child.
    /// </summary>
    private sealed class TablixMemberIndexEnumerator : IEnumerable<TablixMember>, IEnumerable, IEnumerator<TablixMember>, IEnumerator, IDisposable
    {
      /// <summary>
      /// State values: 0 is start, 1 is after yielding the member itself, 2 is after yielding an
      /// inner item, -3 is while the inner enumerator is live, and -1 is finished.
      /// </summary>
      private int stateIndex;
      private TablixMember current;
      private int ownerThreadId;
      private TablixMember member;
      public TablixMember sourceMember;
      private IEnumerator<TablixMember> innerEnumerator;

      [DebuggerHidden]
      public TablixMemberIndexEnumerator(int state)
      {
        stateIndex = state;
        ownerThreadId = Environment.CurrentManagedThreadId;
      }

      /// <summary>
      /// The inner enumerator is disposed only in the states where it is live.
      /// </summary>
      [DebuggerHidden]
      void IDisposable.Dispose()
      {
        int state = stateIndex;
        if (state == -3 || state == 2)
        {
          DisposeInnerEnumerator();
        }
      }

      bool IEnumerator.MoveNext()
      {
        var handled = false;
        try
        {
          if (stateIndex == 0 || stateIndex == 1)
          {
            var isFirst = stateIndex == 0;
            stateIndex = -1;
            // A leaf yields itself once. The next call enters with state 1, so isFirst is false,
            // and the empty child list ends the sequence.
            if (isFirst && !member.TablixMembers.Any())
            {
              current = member;
              stateIndex = 1;
              handled = true;
              return true;
            }

            // This is built once. Later calls resume through state 2 without rebuilding it.
            innerEnumerator = member.TablixMembers.SelectMany(a => ReportBuilder.IndexMember(a)).GetEnumerator();
            stateIndex = -3;
          }
          else if (stateIndex == 2)
          {
            stateIndex = -3;
          }
          else
          {
            handled = true;
            return false;
          }

          if (innerEnumerator.MoveNext())
          {
            current = innerEnumerator.Current;
            stateIndex = 2;
            handled = true;
            return true;
          }

          DisposeInnerEnumerator();
          innerEnumerator = null;
          handled = true;
          return false;
        }
        finally
        {
          // If an exception escapes before handled is set, the inner enumerator is disposed before
          // the exception propagates.
          if (!handled)
          {
            ((IDisposable)this).Dispose();
          }
        }
      }

      private void DisposeInnerEnumerator()
      {
        // Setting -1 here makes any further MoveNext return false.
        stateIndex = -1;
        if (innerEnumerator != null)
        {
          innerEnumerator.Dispose();
        }
      }

      TablixMember IEnumerator<TablixMember>.Current
      {
        [DebuggerHidden]
        get
        {
          return current;
        }
      }

      [DebuggerHidden]
      void IEnumerator.Reset()
      {
        throw new NotSupportedException();
      }

      object IEnumerator.Current
      {
        [DebuggerHidden]
        get
        {
          return current;
        }
      }

      [DebuggerHidden]
      IEnumerator<TablixMember> IEnumerable<TablixMember>.GetEnumerator()
      {
        TablixMemberIndexEnumerator iterator;
        if (stateIndex == -2 && ownerThreadId == Environment.CurrentManagedThreadId)
        {
          stateIndex = 0;
          iterator = this;
        }
        else
        {
          iterator = new TablixMemberIndexEnumerator(0);
        }

        iterator.member = sourceMember;
        return iterator;
      }

      [DebuggerHidden]
      IEnumerator IEnumerable.GetEnumerator()
      {
        return ((IEnumerable<TablixMember>)this).GetEnumerator();
      }
    }

    #endregion con

    #region expression recursive functions

    /// <summary>
    /// Yields, in order, the BottomLeft, BottomRight, TopLeft and TopRight rounding radii and then
    /// ShapeStyle, skipping each one that is not an expression.
    /// </summary>
    private sealed class ShapeExpressionIterator : IEnumerable<ExpressionInfo>, IEnumerable, IEnumerator<ExpressionInfo>, IEnumerator, IDisposable
    {
      private int stateIndex;
      private ExpressionInfo currentExpression;
      private int ownerThreadId;
      private ShapeBase shape;
      public ShapeBase sourceShape;
      private RoundingRadius roundingRadius;

      [DebuggerHidden]
      public ShapeExpressionIterator(int state)
      {
        stateIndex = state;
        ownerThreadId = Environment.CurrentManagedThreadId;
      }

      [DebuggerHidden]
      void IDisposable.Dispose()
      {
      }

      bool IEnumerator.MoveNext()
      {
        // State k means the k-th candidate was the last one yielded, so checks resume after it.
        // For example, if only TopLeft and ShapeStyle are expressions, the calls move from state 0
        // to 3, then to 5, and then return false.
        var state = stateIndex;
        if (state < 0 || state > 5)
        {
          return false;
        }

        // Set first so that every false return leaves the iterator finished.
        stateIndex = -1;

        if (state == 0)
        {
          // The radius is read once and cached for the later calls, which skip this block.
          roundingRadius = shape.RoundingRadius;
          if (roundingRadius.BottomLeft.IsExpression)
          {
            currentExpression = roundingRadius.BottomLeft;
            stateIndex = 1;
            return true;
          }
        }

        if (state <= 1 && roundingRadius.BottomRight.IsExpression)
        {
          currentExpression = roundingRadius.BottomRight;
          stateIndex = 2;
          return true;
        }

        if (state <= 2 && roundingRadius.TopLeft.IsExpression)
        {
          currentExpression = roundingRadius.TopLeft;
          stateIndex = 3;
          return true;
        }

        if (state <= 3 && roundingRadius.TopRight.IsExpression)
        {
          currentExpression = roundingRadius.TopRight;
          stateIndex = 4;
          return true;
        }

        // After ShapeStyle the state is 5. The next call passes the range check, matches no branch
        // and returns false.
        if (state <= 4 && shape.ShapeStyle.IsExpression)
        {
          currentExpression = shape.ShapeStyle;
          stateIndex = 5;
          return true;
        }

        return false;
      }

      ExpressionInfo IEnumerator<ExpressionInfo>.Current
      {
        [DebuggerHidden]
        get
        {
          return currentExpression;
        }
      }

      [DebuggerHidden]
      void IEnumerator.Reset()
      {
        throw new NotSupportedException();
      }

      object IEnumerator.Current
      {
        [DebuggerHidden]
        get
        {
          return currentExpression;
        }
      }

      [DebuggerHidden]
      IEnumerator<ExpressionInfo> IEnumerable<ExpressionInfo>.GetEnumerator()
      {
        ShapeExpressionIterator iterator;
        if (stateIndex == -2 && ownerThreadId == Environment.CurrentManagedThreadId)
        {
          stateIndex = 0;
          iterator = this;
        }
        else
        {
          iterator = new ShapeExpressionIterator(0);
        }

        // Only the shape is copied. The rounding radius is read from it on the first MoveNext.
        iterator.shape = sourceShape;
        return iterator;
      }

      [DebuggerHidden]
      IEnumerator IEnumerable.GetEnumerator()
      {
        return ((IEnumerable<ExpressionInfo>)this).GetEnumerator();
      }
    }

    #endregion expr
  }
}
