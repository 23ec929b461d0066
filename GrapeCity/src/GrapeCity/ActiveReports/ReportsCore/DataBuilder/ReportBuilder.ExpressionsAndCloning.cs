/*
 * Gathers the expressions a report item carries, and clones tablix members, rows and columns to
 * make room for extra totals. Exprs on a report item joins style, action, tooltip, label,
 * bookmark, type-specific and visibility expressions. Exprs on a single expression keeps it only
 * when it refers to data, parameters or slicers, and unwraps delayed-content, theme and
 * part-property expressions into their children. GetReportItems resolves a report part through the
 * report store and keeps one forked context per part item. The tablix helpers copy a member
 * subtree while recording its first and last leaf, then insert copies of the matching body columns
 * or rows right after the original range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering;

using Action = GrapeCity.ActiveReports.PageReportModel.Action;
using Internal = GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.ReportsCore.DataBuilder
{
  public static partial class ReportBuilder
  {
    /// <summary>
    /// The order of the joined sequences depends on the item type. A Subreport yields its own
    /// expressions first, then the common ones, then visibility. A List yields the common ones,
    /// then its own, and no visibility at all. Every other item yields the common ones, then its
    /// own, then visibility.
    /// </summary>
    static IEnumerable<ExpressionInfo> Exprs(ReportItem a)
    {
      if (a == null)
        return Enumerable.Empty<ExpressionInfo>();
      var b = Exprs(a.Style).Concat(Exprs(a.Action)).Concat(new[] { a.ToolTip, a.Label, a.Bookmark });
      var c = ItemExprs(a);
      if (a is Subreport)
        return c.Concat(b).Concat(Exprs(a.Visibility));
      return a is List ? b.Concat(c) : b.Concat(c).Concat(Exprs(a.Visibility));
    }

    /// <summary>
    /// The item's runtime type picks the case, and the first matching case wins. Items of no listed
    /// type yield an empty sequence.
    /// </summary>
    static IEnumerable<ExpressionInfo> ItemExprs(ReportItem a)
    {
      switch (a)
      {
        case TextBox b:
          // MapOrDefault returns null when there is no ToggleImage or UserSort, and the params
          // Concat drops that null sequence. It also drops null expressions.
          return Concat(RomUtils.GetAllLocalizedValues(b, "Value", ExpressionInfo.FromString),
            Exprs(b.Value),
            b.ToggleImage.MapOrDefault(c => new[] { c.InitialState }),
            b.UserSort.MapOrDefault(c => new[] { c.SortExpression })
            );
        // Container is matched before ShapeBase, so a container yields the shape expressions and
        // also its PageName.
        case Container c:
          return Concat(Exprs((ShapeBase)c), new[] { c.PageName });
        case ShapeBase c:
          return Exprs(c);
        case PageReportModel.Chart c:
          return Exprs(c.ChartCustomPaletteColors);
        case TableOfContents c:
          return Exprs(c.Levels);
        case CheckBox c:
          return new[] { c.Text, c.Checked };
        case Image c:
          return Concat(RomUtils.GetAllLocalizedValues(c, "Value", ExpressionInfo.FromString),
            RomUtils.GetAllLocalizedValues(c, "MIMEType", ExpressionInfo.FromString),
            new ExpressionInfo[] { c.Value, c.MIMEType, c.VerticalAlignment, c.HorizontalAlignment });
        case Subreport c:
          return Concat(
                from a_p in c.Parameters from b in new[] { a_p.Value, a_p.Omit } select b,
                new[] { c.NoRows,
                        c.PageName });
        case PartItem c:
          return PartProperties(c.Properties);
        default: return Enumerable.Empty<ExpressionInfo>();
      }
    }

    public static IEnumerable<ExpressionInfo> Exprs(ExpressionInfo expr)
    {
      // An expression that refers to no data, parameters or slicers is dropped here, even when it
      // is a delayed-content, theme or part-property expression.
      if (!expr.HasDataTimeRefs() && !expr.HasParamsRefs() && !expr.HasSlicersRefs())
      {
        return Enumerable.Empty<ExpressionInfo>();
      }
      else if (expr.IsDelayedContentExpression() || expr.IsThemeExpression() || expr.IsPartPropertyExpression())
      {
        // These wrapper expressions are not kept themselves. Each child goes through this same
        // filter, so nested wrappers are flattened recursively.
        return expr.Children().SelectMany(Exprs);
      }
      else
      {
        IEnumerable<ExpressionInfo> data = new[] { expr };
        return data;
      }
    }

    static IEnumerable<ExpressionInfo> Exprs(IEnumerable<TableOfContentsLevel> a)
    {
      // The style expressions of all levels are gathered eagerly, in level order, into one list.
      var list = new List<ExpressionInfo>();
      foreach (var item in a)
        list.AddRange(Exprs(item.Style));

      return list;
    }

    static IEnumerable<ExpressionInfo> Exprs(ShapeBase a)
    {
      // This model's shapes (Shape, Container) hold no point or radius expressions; the path,
      // circle, line and rectangle shapes of another model version are not in it.
      switch (a)
      {
        default: return Enumerable.Empty<ExpressionInfo>();
      }
    }

    static IEnumerable<ExpressionInfo> Exprs(Visibility a)
    {
      if (a == null)
        return Enumerable.Empty<ExpressionInfo>();

      IEnumerable<ExpressionInfo> data = new[] { a.Hidden };
      return data;
    }

    static IEnumerable<ExpressionInfo> Exprs(Action a)
    {
      // A null action yields nothing. Otherwise Hyperlink and BookmarkLink come first, then the
      // drillthrough, slice and apply-parameters expressions, each of which returns empty when
      // absent.
      if (a == null)
        return Enumerable.Empty<ExpressionInfo>();
      return new[] { a.Hyperlink, a.BookmarkLink }.
        Concat(Exprs(a.Drillthrough)).
        Concat(Exprs(a.Slice)).
        Concat(Exprs(a.ApplyParameters));
    }

    static IEnumerable<ExpressionInfo> Exprs(ApplyParametersAction a)
    {
      if (a is null) return Enumerable.Empty<ExpressionInfo>();
      return a.Parameters.Count > 0 ? a.Parameters.Select(by => by.Value) : Enumerable.Empty<ExpressionInfo>();
    }

    static IEnumerable<ExpressionInfo> Exprs(SliceAction a)
    {
      if (a is null) return Enumerable.Empty<ExpressionInfo>();
      return a.Slicers.Count > 0 ? a.Slicers.Select(by => by.Value) : Enumerable.Empty<ExpressionInfo>();
    }

    static IEnumerable<ExpressionInfo> Exprs(Drillthrough a)
    {
      // A drillthrough with no report name contributes nothing, not even its parameter
      // expressions.
      if (a == null || a.ReportName.IsNullOrEmpty() )
        return Enumerable.Empty<ExpressionInfo>();
      // Each parameter adds Value and then Omit. The report name comes last.
      return a.Parameters.SelectMany(by => new[] { by.Value, by.Omit }, (cb, b) => b).
        Concat(new[] { a.ReportName });
    }

    static IEnumerable<ExpressionInfo> Exprs(Style a)
    {
      if (a == null)
        return Enumerable.Empty<ExpressionInfo>();
      // Only the style object itself is null-checked. Every listed property is taken as it stands,
      // in this fixed order, including each border side and the background image parts.
      return new[] {
        a.BackgroundColor,
        a.BackgroundGradientType,
        a.BackgroundGradientEndColor,
        a.FontStyle,
        a.FontFamily,
        a.FontSize,
        a.FontWeight,
        a.Format,
        a.TextDecoration,
        a.TextAlign,
        a.VerticalAlign,
        a.Color,
        a.PaddingLeft,
        a.PaddingRight,
        a.PaddingTop,
        a.PaddingBottom,
        a.LineHeight,
        a.Direction,
        a.WrapMode,
        a.WritingMode,
        a.UprightInVerticalText,
        a.Language,
        a.UnicodeBiDi,
        a.Calendar,
        a.NumeralLanguage,
        a.NumeralVariant,
        a.BorderStyle.Default,
        a.BorderStyle.Left,
        a.BorderStyle.Right,
        a.BorderStyle.Top,
        a.BorderStyle.Bottom,
        a.BorderColor.Default,
        a.BorderColor.Left,
        a.BorderColor.Right,
        a.BorderColor.Top,
        a.BorderColor.Bottom,
        a.BorderWidth.Default,
        a.BorderWidth.Left,
        a.BorderWidth.Right,
        a.BorderWidth.Top,
        a.BorderWidth.Bottom,
        a.BackgroundImage.Value,
        a.BackgroundImage.MIMEType,
        a.BackgroundImage.BackgroundRepeat,
        a.TextJustify,
        a.LineSpacing,
        a.CharacterSpacing,
        a.HeadingLevel,
        a.ShrinkToFit,
        a.MinCondenseRate,
        a.Angle,
        a.NumberingStyle,
        a.MaxLevel,
        a.LabelExpression,
        a.LeadingChar,
        a.TextIndent,
        a.BackgroundHatchType,
        a.ShadowOffset,
        a.StyleName,
      };
    }

    static TR MapOrDefault<TI, TR>(this TI a, Func<TI, TR> b) where TI : class
    {
      return a == null ? default(TR) : b(a);
    }

    static IEnumerable<T> Concat<T>(params IEnumerable<T>[] a) where T : class
    {
      // Null sequences are skipped, and so are null elements inside the others. For example,
      // (null, [x, null], [y]) yields x, y.
      return a.Where(by => by != null)
        .SelectMany(cb => cb, (cc, b) => new { a = cc, b })
        .Where(cd => cd.b != null)
        .Select(ce => ce.b);
    }

    /// <summary>The sequences of a sequence joined, as the params form joins them (the DV chart's field lists).</summary>
    static IEnumerable<T> Concat<T>(this IEnumerable<IEnumerable<T>> a) where T : class
    {
      return Concat(a.ToArray());
    }

    static IEnumerable<T> Empty<T>()
    {
      return Enumerable.Empty<T>();
    }

    /// <summary>Applies an initializer to an object and hands the object on (the fixed page's fallback grouping).</summary>
    static T With<T>(this T a, Action<T> b)
    {
      b(a);
      return a;
    }

    static IEnumerable<ReportItem> GetReportItems(Context a, PartItem b)
    {
      try
      {
        // Failures in the report store while resolving the library or the part item are caught
        // below. In that case the part contributes no items.
        var ld = a.ReportStore.GetReportPartsLibrary(a.ResourceLocator, b);
        ReportItem c = null;
        Context e = null;
        c = ld.GetReportPartItem(b);
        // The forked context is cached per part item in the shared PartItemContexts map. Later
        // calls for the same item reuse it instead of forking again.
        if (a.PartItemContexts.TryGetValue(c, out e) == false)
        {
          e = a.Fork(ld.ResourceLocator);
          a.PartItemContexts.Add(c, e);
        }
        return GetScopeItems(e, new[] { c });
      }
      catch (ReportStoreException)
      {
        return Enumerable.Empty<ReportItem>();
      }
    }

    #region Tablix

    /// <summary>
    /// The copy of a is placed under b; d is the depth below the starting member, and e marks the
    /// copy as an extra total. A member that gets no copy (grouped, no header, not an extra total)
    /// has its children attached straight to b. Each leaf visited is recorded in c: the first sets
    /// Start and later ones overwrite End. For example, leaves L1, L2, L3 give Start L1 and End L3;
    /// a single leaf leaves End unset.
    /// </summary>
    static void CloneSubTree(this TablixMember a, TablixMember b, Range<TablixMember> c, int d, bool e)
    {
      TablixMember by = null;
      if (a.TablixHeader != null)
      {
        by = new TablixMember { IsExtraTotal = e };
        // At the top level, or for a non-grouped member, the header is copied with its size. A
        // grouped header gets blank contents that keep only the style. Deeper grouped members keep
        // just the header size, as ExtraTotalSize.
        if (d == 0 || a.Grouping == null)
        {
          var cb = a.TablixHeader.CellContents;
          var cc = a.TablixHeader;
          by.TablixHeader = new TablixHeader { Size = cc.Size, CellContents = a.Grouping == null ? cb : CreateEmptyCellContents(cb) };
        }
        else
        {
          by.ExtraTotalSize = a.TablixHeader.Size;
        }
      }
      else if (a.Grouping == null)//simple case
      {
        by = new TablixMember { IsExtraTotal = e};
      }
      else if (e)
      {
        by = new TablixMember { IsExtraTotal = true, IsZeroSpan = true };
      }

      if (by != null)
        b.TablixMembers.Add(by);
      foreach (var cd in a.TablixMembers)
        CloneSubTree(cd, by ?? b, c, d + 1, cd.Grouping != null);

      if (!a.TablixMembers.Any())
      {
        if (c.Start == null)
          c.Start = a;
        else
          c.End = a;
      }
    }

    static CellContents CreateEmptyCellContents(CellContents a)
    {
      return new CellContents
      {
        ColSpan = a.ColSpan,
        RowSpan = a.RowSpan,
        ReportItem = new TextBox { Style = a.ReportItem.Style },
      };
    }
      

    static void CloneBodyForColumnTotal(this TablixBody a, Range<int> b, Report c)
    {
      foreach (var cd in a.TablixRows)
        CloneRowCells(cd, b, c);

      // After the cells are cloned, column copies go right after the range, keeping the same
      // order. For example, range 2..3 inserts copies of the widths of columns 2 and 3 at indexes
      // 4 and 5.
      var cb = b.End + 1;
      for (var cc = b.Start; cc <= b.End; cc++)
      {
        a.TablixColumns.Insert(cb, new TablixColumn { Width = a.TablixColumns[cc].Width });
        cb++;
      }
    }

    static void CloneRowCells(this TablixRow a, Range<int> b, Report c)
    {
      var cb = new List<TablixCell>();
      var cc = 0;
      var cd = 0;
      // cc is the column where the current cell starts, advanced by each ColSpan. Cells that start
      // inside the range are collected. cd ends as the index where the walk stopped, which is
      // where the copies go. For example, spans [1,2,1] with range 1..2 collect cell 1 and stop at
      // cell 2 (cc = 3), so the copy is inserted at index 2.
      for (var ce = 0; ce <= a.TablixCells.Count; ce++)
      {
        cd = ce;
        if (ce == a.TablixCells.Count || cc > b.End)
          break;
        var cf = a.TablixCells[ce];
        if (cc >= b.Start && cc <= b.End)
          cb.Add(cf);
        cc += cf.CellContents.ColSpan;
      }

      foreach (var ch in cb)
      {
        a.TablixCells.Insert(cd, new TablixCell { CellContents = MakeFakeCellContents(ch.CellContents, c) });
        cd++;
      }
    }

    static CellContents MakeFakeCellContents(CellContents a, Report b)
    {
      // The report item is cloned into report b and its label is cleared. If the clone is not a
      // ReportItem, an empty TextBox takes its place. Spans are kept either way.
      var by = GrapeCity.ActiveReports.Core.Rendering.Internal.ComponentCloner.Clone(a.ReportItem, b) as ReportItem;
      if (by != null)
      {
        by.Label = string.Empty;
      }
      else
      {
        by = new TextBox();
      }
      return new CellContents
      {
        ColSpan = a.ColSpan,
        RowSpan = a.RowSpan,
        ReportItem = by,
      };
    }

    static void CloneBodyForRowTotal(this TablixBody a, Range<int> b)
    {
      // Row copies are inserted after the range in the same order, with the same heights. Each new
      // cell is given the source cell's CellContents directly, not through MakeFakeCellContents as
      // in the column path.
      var cb = b.End + 1;
      for (var cc = b.Start; cc <= b.End; cc++)
      {
        var cd = a.TablixRows[cc];
        var ce = new TablixRow { Height = cd.Height };
        ce.TablixCells.AddRange(cd.TablixCells.Select(cf => new TablixCell { CellContents = cf.CellContents }));
        a.TablixRows.Insert(cb, ce);
        cb++;
      }
    }

    static IEnumerable<TablixMember> IndexMembers(this TablixHierarchy a)
    {
      // Leaves are yielded in depth-first order across all top-level members.
      return a.TablixMembers.SelectMany(by => by.IndexMember());
    }

    /// <summary>
    /// Depth first, leaves only, as the body has a row or column for each leaf member.
    /// </summary>
    static IEnumerable<TablixMember> IndexMember(this TablixMember a)
    {
      if (a.TablixMembers.Count == 0)
        yield return a;
      if (a.TablixMembers.Count > 0)
      {
        foreach (var by in a.TablixMembers.SelectMany(_a => _a.IndexMember()))
          yield return by;
      }
    }
    #endregion Tablix
  }
}
