/*
 * Turns a matrix's row and column groupings into two trees of MatrixMember headers and passes them
 * to a MatrixDefinition. GetMatrixDef first builds a private MatrixLevel tree for each axis: a
 * grouping with statics fans out into one level per static, otherwise it gives one dynamic level.
 * Each level nests the levels of the next grouping. The level trees are then mapped to members. A
 * dynamic level can gain a subtotal member beside its group member, or lose its group member when
 * it is constantly hidden. A per-axis leaf counter fills in BodyIndex while levels are built, so
 * construction order decides the numbering.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using GrapeCity.ActiveReports.PageReportModel;


namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  internal sealed class MatrixMember
  {
    delegate int MatrixLevelIndexer(MatrixLevel level);

    private bool 
      isColumnMember = false, 
      isExtraTotal = false;
    private int 
      staticIndex = -1, 
      groupingIndex = -1,
      bodyIndex = -1;
    private ReportComponentContainer header;
    private Grouping grouping;
    private SortByCollection
      sorting;
    private MatrixMember[] 
      children;
    private bool 
      isSubtotal = false;
    private Length 
      size;
    private Visibility
      visibility;

    /// <summary>
    /// Each call makes its own counter, so rows and columns are numbered separately. Leaves take 0,
    /// 1, 2 in the order their levels are constructed; non-leaves get -1, which the MatrixLevel
    /// constructor overwrites.
    /// </summary>
    static MatrixLevelIndexer GetIndexFactory()
    {
      var i = 0;
      return level =>
        level.IsLeaf ? i++ : -1;
    }

    public static MatrixDefinition GetMatrixDef(Matrix matrix, Report report)
    {
      // The ToArray calls force the lazy level sequences exactly once, so each leaf draws a single
      // index from the counter.
      var rows = EnumerableOfLevel(matrix.RowGroupings, 0,
          GetIndexFactory(),
          g => g.StaticRows).ToArray();

      var columns = EnumerableOfLevel(matrix.ColumnGroupings, 0,
        GetIndexFactory(),
        g => g.StaticColumns,
        isColumn: true).ToArray();

      var matrixDef = new MatrixDefinition(
        matrix, 
        AsEnumerable(rows),
        AsEnumerable(columns),
        report);

      return matrixDef;
    }

    private static IEnumerable<MatrixLevel> EnumerableOfLevel<T>(IList<T> groupings, int index, MatrixLevelIndexer indexFn, Func<T, StaticRowColumnCollection> getStatics, bool isColumn = false)
      where T : class
    {
      if (index >= groupings.Count)
        return Enumerable.Empty<MatrixLevel>();
      T g = groupings[index];
      var statics = getStatics(g);
      if (statics.Any())
      {
        // The Select is lazy and calls the recursion again for every static. Each static therefore
        // owns a separate copy of the deeper levels, and each copy's leaves get their own body
        // indexes. For example, two statics over one dynamic leaf grouping give leaves 0 and 1.
        return statics.Select((node, i) => new MatrixLevel(
          index, 
          i, 
          indexFn, 
          isColumn, 
          g as RowGrouping,
          g as ColumnGrouping, 
          node, 
          EnumerableOfLevel(groupings, index + 1, indexFn, getStatics, isColumn)));
      }
      var tuple = new MatrixLevel(index, -1, indexFn, isColumn, g as RowGrouping, g as ColumnGrouping, null, EnumerableOfLevel(groupings, index + 1, indexFn, getStatics, isColumn));
      return new[] { tuple };
    }

    private static IEnumerable<MatrixMember> AsEnumerable(IEnumerable<MatrixLevel> levels, bool onlyStatic = false)
    {
      return levels.SelectMany(level => EnumerableOfLevel(level, onlyStatic));
    }

    /// <summary>
    /// Subtotal subtrees are built with onlyStatic set. Nested dynamic levels are then skipped and
    /// their static descendants are lifted up, so a total repeats only the static structure beneath
    /// it.
    /// </summary>
    private static IEnumerable<MatrixMember> EnumerableOfLevel(MatrixLevel level, bool onlyStatic = false)
    {
      if (level == null)
        return Enumerable.Empty<MatrixMember>();
      if (level.IsStatic)
        return new[]
          {
            new MatrixMember(level.Static, level, AsEnumerable(level.ChildLevels, onlyStatic))
          };
      if (onlyStatic)
        return AsEnumerable(level.ChildLevels, true);

      MatrixMember extra = null;
      // A declared subtotal is not marked as extra and gets an empty Visibility, so it never
      // inherits the group's toggling.
      if (level.Dynamic.Subtotal != null)
      {
        extra = new MatrixMember(
          level.Dynamic.Subtotal, 
          level, 
          AsEnumerable(level.ChildLevels, true),
          new Visibility(),
          isExtra: false);
      }
      else
      {
        // There is no declared subtotal, but the group can be toggled or hidden by expression. A
        // synthesized Before total is added whose Hidden is the negation of the group's, using the
        // same toggle item.
        if (!string.IsNullOrEmpty(level.Visibility?.ToggleItem) || !(level.Visibility?.Hidden.IsConstant ?? true))
        {
          var subtotal = new Subtotal { Position = SubtotalPosition.Before, Parent = level.Dynamic.Parent };
          var visibility = level.Visibility != null ? new Visibility
          {
            Hidden = level.Visibility.Hidden.Not(),
            ToggleItem = level.Visibility.ToggleItem
          }
          : new Visibility();
          extra = new MatrixMember(subtotal, level, AsEnumerable(level.ChildLevels, true), visibility, isExtra: true);
        }
      }
      // Level.Hidden is true only for a constant, untoggled hidden expression. Such a group yields
      // just its extra total, if any, or no member at all.
      if (!level.Hidden)
      {
        var match = new MatrixMember(level.Dynamic, level, AsEnumerable(level.ChildLevels, false));
        // The extra member is placed before or after the group member according to its subtotal
        // position.
        return extra != null
          ? extra.Subtotal.Position == SubtotalPosition.Before
            ? new[] { extra, match }
            : new[] { match, extra }
          : new[] { match };
      }

      return extra != null ? new[] { extra } : Enumerable.Empty<MatrixMember>();
    }

    private MatrixMember(ReportComponentContainer header, MatrixLevel level, IEnumerable<MatrixMember> children, Visibility visibility = null, bool isExtra = false)
    {
      Header = header;
      StaticIndex = level.StaticIndex;
      GroupingIndex = level.GroupIndex;
      BodyIndex = level.BodyIndex;
      IsColumnMember = level.IsColumn;
      IsExtraTotal = isExtra;
      // Subtotal headers, like statics, get a null Grouping, so IsStatic also reports true for
      // subtotals.
      IsSubtotal = header is Subtotal;
      Grouping = level.IsStatic || IsSubtotal ? null : level.Dynamic.Grouping;
      Sorting = level.IsStatic || IsSubtotal ? null : level.Dynamic.Sorting;
      Size = level.Size;
      // An explicit visibility wins, then the dynamic level's own. Statics fall through to a fresh
      // Visibility, so this property is never null.
      Visibility = visibility ?? level.Visibility ?? new Visibility();
      Children = children?.ToArray() ?? Enumerable.Empty<MatrixMember>().ToArray();
    }

    public bool IsColumnMember { get => isColumnMember; private set => isColumnMember = value; }

    public bool IsRowMember => !IsColumnMember;

    public bool IsExtraTotal { get => isExtraTotal; private set => isExtraTotal = value; }

    public int StaticIndex { get => staticIndex; private set => staticIndex = value; }

    public int GroupingIndex { get => groupingIndex; private set => groupingIndex = value; }

    public int BodyIndex { get => bodyIndex; private set => bodyIndex = value; }

    public ReportComponentContainer Header { get => header; private set => header = value; }

    public Grouping Grouping { get => grouping; private set => grouping = value; }

    public SortByCollection Sorting { get => sorting; private set => sorting = value; }

    public MatrixMember[] Children { get => children; private set => children = value; }

    public bool IsStatic => Grouping == null;

    public bool IsLeaf => !Children.Any();

    public bool IsSubtotal { get => isSubtotal; private set => isSubtotal = value; }

    public Subtotal Subtotal => Header as Subtotal;

    public Length Size { get => size; private set => size = value; }

    public Visibility Visibility { get => visibility; private set => visibility = value; }

    public string GroupName => Grouping?.Name ?? string.Empty;

    private class MatrixLevel
    {
      /// <summary>
      /// Children are materialized before bodyIndex(this) is called. Descendant leaves are
      /// therefore numbered before their ancestors, in depth-first order.
      /// </summary>
      public MatrixLevel(int groupIndex, int staticIndex, MatrixLevelIndexer bodyIndex, bool isColumn, RowGrouping rowGrouping, ColumnGrouping columnGrouping, StaticRowColumn staticMember, IEnumerable<MatrixLevel> childLevels)
      {
        IsColumn = isColumn;
        GroupIndex = groupIndex;
        StaticIndex = staticIndex;
        RowGrouping = rowGrouping;
        ColumnGrouping = columnGrouping;
        Static = staticMember;
        ChildLevels = (childLevels ?? Enumerable.Empty<MatrixLevel>()).ToArray();
        BodyIndex = bodyIndex(this);
        if (!IsLeaf)
        {
          // A non-leaf level takes the body index of its first descendant leaf. This points it at
          // the first body cell it spans.
          var firstLeaf = EnumerableExtensions.Flatten(ChildLevels, l => l.ChildLevels).First(l => l.IsLeaf);
          BodyIndex = firstLeaf.BodyIndex;
        }
      }

      public int GroupIndex { get; private set; }

      public int StaticIndex { get; private set; }

      public int BodyIndex { get; private set; }

      private RowGrouping RowGrouping { get; set; }

      private ColumnGrouping ColumnGrouping { get; set; }

      public IEnumerable<MatrixLevel> ChildLevels { get; private set; }

      public bool IsColumn { get; private set; }

      public StaticRowColumn Static { get; private set; }

      public bool IsStatic => Static != null;

      public bool IsLeaf => !ChildLevels.Any();

      /// <summary>
      /// A level with no row grouping is treated as a column level; statics have no dynamic part.
      /// </summary>
      public DynamicColumnsRows Dynamic => IsStatic
        ? null
        : RowGrouping == null ? ColumnGrouping.DynamicColumns : RowGrouping.DynamicRows;

      /// <summary>
      /// Column groupings contribute their height and row groupings their width, that is, the
      /// header's extent across the axis.
      /// </summary>
      public Length Size => RowGrouping == null ? ColumnGrouping.Height : RowGrouping.Width;

      public Visibility Visibility => Dynamic?.Visibility;

      /// <summary>
      /// A hidden expression that is toggled or non-constant counts as not hidden here. Those cases
      /// are resolved through the Visibility carried on the members.
      /// </summary>
      public bool Hidden
      {
        get
        {
          if (Visibility == null)
            return false;
          if (string.IsNullOrEmpty(Visibility.ToggleItem) && Visibility.Hidden.IsConstant)
            return Convert.ToBoolean(Visibility.Hidden.EvalConst(false), CultureInfo.InvariantCulture);
          return false;
        }
      }
    }

    class MatrixMemberComparer : System.Collections.Generic.IEqualityComparer<MatrixMember>
    {
      /// <summary>
      /// Members match when group name and grouping index agree. Static and subtotal members have
      /// an empty group name, so they match any other such member at the same grouping index.
      /// </summary>
      public bool Equals(MatrixMember x, MatrixMember y) => x.GroupName == y.GroupName && x.GroupingIndex == y.GroupingIndex;

      /// <summary>
      /// Hashing only the name stays consistent with Equals, because equal members always share a
      /// name.
      /// </summary>
      public int GetHashCode(MatrixMember obj) => obj.GroupName?.GetHashCode() ?? 0;
    }

    public static readonly System.Collections.Generic.IEqualityComparer<MatrixMember> EqualityComparer = new MatrixMemberComparer();
  }
}
