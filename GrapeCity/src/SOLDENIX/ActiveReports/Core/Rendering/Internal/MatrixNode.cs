/*
 * Turns a matrix's row and column grouping lists into two trees of header nodes for MatrixLayout.
 * GetIds walks the groupings recursively into GroupLevel trees, branching once per static member
 * and numbering leaf levels through a counter closure. BuildNode then converts each level into
 * MatrixNode entries, adding subtotal nodes and dropping groups that are hidden by a constant.
 * Rows and columns each get their own counter, so both count body indices from zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Enterprise.Data.Expressions.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class MatrixNode
    {
        public static MatrixLayout GetMatrixDef(Matrix matrix, Report report)
        {
            // ToArray enumerates the lazy GetIds sequence once, so each counter runs once;
            // enumerating it again would continue numbering from where the counter stopped.
            var rows = GetIds<RowGrouping>(matrix.RowGroupings, 0, CreateIndexAssigner(), a => a.StaticRows).ToArray();
            var columns = GetIds<ColumnGrouping>(matrix.ColumnGroupings, 0, CreateIndexAssigner(), a => a.StaticColumns, true).ToArray();

            return new MatrixLayout(matrix, BuildNodes(rows), BuildNodes(columns), report);
        }

        public static readonly IEqualityComparer<MatrixNode> EqualityComparer = new NodeComparer();

        /// <summary>
        /// One position in a grouping tree: a single static member of a grouping, or the grouping's
        /// dynamic member, together with the levels of all later groupings beneath it.
        /// </summary>
        private class GroupLevel
        {
            public GroupLevel(int groupIndex, int staticIndex, IndexAssigner indexAssigner, bool isColumn, RowGrouping rowGrouping, ColumnGrouping columnGrouping, StaticRowColumn staticMember, IEnumerable<GroupLevel> childLevels)
            {
                IsColumn = isColumn;
                GroupIndex = groupIndex;
                StaticIndex = staticIndex;
                RowGroup = rowGrouping;
                ColumnGroup = columnGrouping;
                Static = staticMember;
                // Children are materialised before this level asks for its own index, so the
                // counter numbers leaves depth-first in grouping order.
                ChildLevels = (childLevels ?? Enumerable.Empty<GroupLevel>()).ToArray();
                BodyIndex = indexAssigner(this);
                // A non-leaf receives -1 from the assigner and then takes the BodyIndex of the
                // first leaf Flatten yields; for example, a static whose only child is a leaf
                // numbered 1 ends with 1.
                if (!IsLeaf)
                {
                    var leaf = ChildLevels.Flatten(a => a.ChildLevels).First(a => a.IsLeaf);
                    BodyIndex = leaf.BodyIndex;
                }
            }

            public int GroupIndex { get; private set; }

            public int StaticIndex { get; private set; }

            public int BodyIndex { get; private set; }

            private RowGrouping RowGroup { get; set; }

            private ColumnGrouping ColumnGroup { get; set; }

            public IEnumerable<GroupLevel> ChildLevels { get; private set; }

            public bool IsColumn { get; private set; }

            public StaticRowColumn Static { get; private set; }

            public bool IsStatic => Static != null;

            public bool IsLeaf => !ChildLevels.Any();

            /// <summary>
            /// Null for a static member; otherwise the dynamic part of whichever grouping type this
            /// level was built from.
            /// </summary>
            public DynamicColumnsRows Dynamic
            {
                get
                {
                    if (!IsStatic)
                    {
                        return RowGroup == null ? ColumnGroup.DynamicColumns : RowGroup.DynamicRows;
                    }

                    return null;
                }
            }

            /// <summary>
            /// Row headers are sized by the grouping's Width and column headers by its Height.
            /// </summary>
            public Length Size => RowGroup == null ? (Length)ColumnGroup.Height : RowGroup.Width;

            public Visibility Visibility => Dynamic?.Visibility;

            /// <summary>
            /// True only when hiding is fixed: there is no toggle item and the Hidden expression is
            /// a constant that evaluates to true. Toggled or non-constant visibility yields false
            /// here.
            /// </summary>
            public bool Hidden
            {
                get
                {
                    if (Visibility == null) return false;
                    if (string.IsNullOrEmpty(Visibility.ToggleItem) && Visibility.Hidden.IsConstant)
                        return Convert.ToBoolean(Visibility.Hidden.EvalConst(false), System.Globalization.CultureInfo.InvariantCulture);
                    return false;
                }
            }
        }

        /// <summary>
        /// Builds levels for groupings[index] and, recursively, for everything after it. A grouping
        /// with statics yields one level per static; one without yields a single dynamic level with
        /// StaticIndex -1. Example: [A with statics s0,s1; B with none] gives s0 over B and s1 over
        /// B, and the two B leaves get body indices 0 and 1.
        /// </summary>
        private static IEnumerable<GroupLevel> GetIds<T>(
            IList<T> groupings,
            int index,
            IndexAssigner indexFn,
            Func<T, StaticRowColumnCollection> getStatics,
            bool isColumn = false)
            where T : class
        {
            if (index >= groupings.Count)
            {
                return Enumerable.Empty<GroupLevel>();
            }

            var g = groupings[index];
            var statics = getStatics(g);
            if (statics.Any())
            {
                // The subtree call is inside the lambda, so each static builds its own GroupLevel
                // objects for the remaining groupings instead of sharing them.
                return statics.Select((a, b) => new GroupLevel(index, b, indexFn, isColumn, g as RowGrouping, g as ColumnGrouping, a, GetIds(groupings, index + 1, indexFn, getStatics, isColumn)));
            }

            var childs = GetIds(groupings, index + 1, indexFn, getStatics, isColumn);
            return new[] { new GroupLevel(index, -1, indexFn, isColumn, g as RowGrouping, g as ColumnGrouping, null, childs) };
        }

        /// <summary>
        /// With onlyStatic set, dynamic levels are skipped and only the static members beneath them
        /// are kept; subtotal nodes are built this way.
        /// </summary>
        private static IEnumerable<MatrixNode> BuildNodes(IEnumerable<GroupLevel> levels, bool onlyStatic = false)
        {
            return levels.SelectMany(a => BuildNode(a, onlyStatic));
        }

        private static IEnumerable<MatrixNode> BuildNode(GroupLevel level, bool onlyStatic = false)
        {
            if (level == null)
            {
                return Enumerable.Empty<MatrixNode>();
            }

            if (level.IsStatic)
            {
                return new MatrixNode[]
                {
                    new MatrixNode(level.Static, level, BuildNodes(level.ChildLevels, onlyStatic)),
                };
            }

            // Under a subtotal, a dynamic level adds no header of its own, and its static
            // descendants take its place.
            if (onlyStatic)
            {
                return BuildNodes(level.ChildLevels, true);
            }

            // A declared subtotal becomes its own node with only static children and a default
            // Visibility instead of the group's.
            var extraSubtotal = level.Dynamic.Subtotal != null ? new MatrixNode(level.Dynamic.Subtotal, level, BuildNodes(level.ChildLevels, true), new Visibility(), false) : null;
            // Without a declared subtotal, a group whose visibility uses a toggle item or a
            // non-constant Hidden expression gets a synthesized Before subtotal. It reuses the
            // toggle item, negates the group's Hidden expression and is flagged as an extra total.
            if (extraSubtotal == null && (!string.IsNullOrEmpty(level.Visibility?.ToggleItem) || !(level.Visibility?.Hidden.IsConstant ?? true)))
            {
                var subtotal = new Subtotal
                {
                    Position = SubtotalPosition.Before,
                    Parent = level.Dynamic.Parent
                };
                var visibility = level.Visibility == null
                    ? new Visibility()
                    : new Visibility { Hidden = level.Visibility.Hidden.Not(), ToggleItem = level.Visibility.ToggleItem };
                extraSubtotal = new MatrixNode(subtotal, level, BuildNodes(level.ChildLevels, true), visibility, true);
            }

            // A group hidden by a constant emits no header node, but its subtotal, if any, is
            // still returned.
            if (!level.Hidden)
            {
                var id = new MatrixNode(level.Dynamic, level, BuildNodes(level.ChildLevels));
                if (extraSubtotal != null)
                {
                    // Before places the total ahead of the group node; any other position places
                    // it after.
                    if (extraSubtotal.Subtotal.Position == SubtotalPosition.Before)
                    {
                        return new[] { extraSubtotal, id };
                    }

                    return new[] { id, extraSubtotal };
                }

                return new[] { id };
            }

            if (extraSubtotal != null)
            {
                return new[] { extraSubtotal };
            }

            return Enumerable.Empty<MatrixNode>();
        }

        /// <summary>
        /// Nodes are equal when both group name and grouping index match. Static and subtotal nodes
        /// have an empty GroupName, so at the same grouping index they compare equal to each other.
        /// The hash uses only the name, which keeps it consistent with Equals.
        /// </summary>
        private class NodeComparer : IEqualityComparer<MatrixNode>
        {
            public bool Equals(MatrixNode x, MatrixNode y)
            {
                return x.GroupName == y.GroupName && x.GroupingIndex == y.GroupingIndex;
            }

            public int GetHashCode(MatrixNode node)
            {
                if (node.GroupName != null)
                {
                    return node.GroupName.GetHashCode();
                }

                return 0;
            }
        }

        /// <summary>
        /// Each call returns a new closure with its own counter starting at zero: leaves get 0, 1,
        /// 2 in call order, and non-leaves get -1.
        /// </summary>
        private static IndexAssigner CreateIndexAssigner()
        {
            var index = 0;
            return a =>
            {
                if (a.IsLeaf)
                {
                    var result = index;
                    index = index + 1;
                    return result;
                }

                return -1;
            };
        }

        private MatrixNode(ReportComponentContainer header, GroupLevel level, IEnumerable<MatrixNode> children, Visibility visibility = null, bool isExtraTotal = false)
        {
            Header = header;
            StaticIndex = level.StaticIndex;
            GroupingIndex = level.GroupIndex;
            BodyIndex = level.BodyIndex;
            IsColumnMember = level.IsColumn;
            IsExtraTotal = isExtraTotal;
            IsSubtotal = header is Subtotal;
            // Static and subtotal headers carry no grouping or sorting, so IsStatic is also true
            // for subtotal nodes.
            Grouping = level.IsStatic || IsSubtotal ? null : level.Dynamic.Grouping;
            Sorting = level.IsStatic || IsSubtotal ? null : level.Dynamic.Sorting;
            Size = level.Size;
            // Visibility falls back from the argument to the level's own and then to a new
            // instance, so it is never null.
            Visibility = visibility ?? level.Visibility ?? new Visibility();

            Children = (children ?? Enumerable.Empty<MatrixNode>()).ToArray();
        }

        public string GroupName => Grouping?.Name ?? string.Empty;

        public bool IsColumnMember { get; private set; }

        public bool IsRowMember => !IsColumnMember;

        public bool IsExtraTotal { get; private set; }

        public int StaticIndex { get; private set; }

        public int GroupingIndex { get; private set; }

        public int BodyIndex { get; private set; }

        public ReportComponentContainer Header { get; private set; }

        public Grouping Grouping { get; private set; }

        public SortByCollection Sorting { get; private set; }

        public MatrixNode[] Children { get; private set; }

        public bool IsStatic => Grouping == null;

        public bool IsLeaf => !Children.Any();

        public bool IsSubtotal { get; private set; }

        public Subtotal Subtotal => Header as Subtotal;

        public Length Size { get; private set; }

        public Visibility Visibility { get; private set; }

        private delegate int IndexAssigner(GroupLevel level);
    }
}
