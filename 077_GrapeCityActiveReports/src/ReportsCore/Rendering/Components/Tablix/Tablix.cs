/*
 * Builds the runtime layout model of a tablix data region from its report definition and its
 * grouped data. The constructor copies layout settings from the definition, then
 * InitializeInternal pairs definition members with data members to build row and column member
 * trees, wraps them in layout hierarchies, gathers leaf members to count rows and columns, caps
 * the frozen counts, and creates the body and corner. Child members are handed to each member as
 * delegates, and the LINQ pipelines that produce them are deferred. A small extension at the end
 * tests whether a definition member has no child members.
 */
using System;
using GrapeCity.ActiveReports.Core.Rendering.Tablix2;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Data;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using IReportItemProgram = GrapeCity.ActiveReports.Rendering.Components.IReportItemProgram<GrapeCity.ActiveReports.PageReportModel.ReportItem>;
using GrapeCity.ActiveReports.Core.Rendering.Internal;


// ReSharper disable PossibleMultipleEnumeration
namespace GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Tablix
{
	using DataRegion = GrapeCity.ActiveReports.Rendering.Components.DataRegion;
    internal sealed class Tablix : DataRegion, ITablix
    {
        #region Private Fields

        /// <summary>
        /// Leaf members of the row hierarchy, collected with leaves first; Rows is their count.
        /// </summary>
        internal IItemCollection<TablixMemberItem> RowLeafs { get; private set; }
        /// <summary>
        /// Leaf members of the column hierarchy in default order; Columns is their count.
        /// </summary>
        internal IItemCollection<TablixMemberItem> ColumnLeafs { get; private set; }

        #endregion

        #region Constructors

        public new PageReportModel.Tablix Definition => (PageReportModel.Tablix)base.ReportItemDefinition;

        public new TablixData Data => (TablixData)base.DataScope;

        /// <summary>
        /// All settings are copied before InitializeInternal runs, because it reads and may lower
        /// FrozenRows and FrozenColumns. HideStaticsIfNoRows and CanScroll are always false,
        /// whatever the definition holds.
        /// </summary>
        public Tablix(IReportItemProgram program, TablixData dataScope) : base(program, dataScope)
        {
            var definition = (PageReportModel.Tablix)program.Definition;
            FixedColumnHeaders = definition.FixedColumnHeaders;
            FixedRowHeaders = definition.FixedRowHeaders;
            RepeatColumnHeaders = definition.RepeatColumnHeaders;
            RepeatRowHeaders = definition.RepeatRowHeaders;
            GroupsBeforeRowHeaders = definition.GroupsBeforeRowHeaders;
            LayoutDirection = (TablixLayoutDirection)definition.LayoutDirection;
            OmitBorderOnPageBreak = definition.OmitBorderOnPageBreak;
            FrozenRows = definition.FrozenRows;
            FrozenColumns = definition.FrozenColumns;
            RepeatToFill = definition.RepeatToFill;
            TopMargin = definition.TopMargin;
            LeftMargin = definition.LeftMargin;
            RightMargin = definition.RightMargin;
            BottomMargin = definition.BottomMargin;
            HideStaticsIfNoRows = false;
            CanScroll = false;
            InitializeInternal(dataScope);
        }

        #endregion

        #region Internal Methods

        private void InitializeInternal(TablixData data)
        {
            // Each hierarchy gets its own layout context, which CreateMembers then uses for spans,
            // sizes and filter info.
            var rowsContext = TablixLayoutBuilder2.Create(Definition.TablixRowHierarchy, data);
            var rowMembers = CreateMembers(Definition.TablixRowHierarchy.TablixMembers, data.RowMembers, false, 0, rowsContext);
            var columnsContext = TablixLayoutBuilder2.Create(Definition.TablixColumnHierarchy, data);
            var columnMembers = CreateMembers(Definition.TablixColumnHierarchy.TablixMembers, data.ColumnMembers, true, 0, columnsContext);
            var rowLevels = rowsContext.GetVisibleLevelSizes();
            var columnLevels = columnsContext.GetVisibleLevelSizes();
            RowHierarchy = new LayoutHierarchy(rowMembers, rowLevels);
            ColumnHierarchy = new LayoutHierarchy(columnMembers, columnLevels);
            RowLeafs = CollectLeafs(RowHierarchy.MemberCollection.Cast<TablixMemberItem>(), true).ToLazyItemCollection();
            ColumnLeafs = CollectLeafs(ColumnHierarchy.MemberCollection.Cast<TablixMemberItem>()).ToLazyItemCollection();
            // Frozen counts are capped by the level counts of the opposite hierarchy: FrozenRows 5
            // with 3 visible column levels becomes 3.
            if (FrozenRows > columnLevels.Count()) FrozenRows = columnLevels.Count();
            if (FrozenColumns > rowLevels.Count()) FrozenColumns = rowLevels.Count();
            // The body is created only after both hierarchies and leaf collections exist, because
            // it receives the whole tablix.
            Body = new TablixBodyLayout(this);
            Corner = TablixCornerFactory.Create(RenderingContext, Definition.TablixCorner, data.Corner, rowsContext.LevelVisibilities, columnsContext.LevelVisibilities);
        }

        /// <summary>
        /// Returns true if any child is a non-collection member, or a collection that is itself
        /// non-empty by the same test. A member with no children, or whose only child is a
        /// collection with no children, returns false.
        /// </summary>
        private static bool NotEmpty(ITablixMember tablixMember)
        {
            return tablixMember.Children.Any(x => !x.IsCollection || NotEmpty(x));
        }

        /// <summary>
        /// Pairs definitions and data members by position, creates one member per pair, and drops a
        /// non-collection member only when its definition has filters and NotEmpty fails;
        /// collection members are always kept. The result is deferred, so each enumeration calls
        /// CreateMember again.
        /// </summary>
        private IEnumerable<ITablixMember> CreateMembers(IEnumerable<TablixMember> memberDefs, IEnumerable<TablixDataMember> dataMembers, bool isColumn, int startSpan, TablixLayoutContext context)
        {
            return memberDefs.ZipEx(dataMembers, (t, d) => new { def = t, data = d })
                .Select(m => new { m, member = CreateMember(m.def, m.data, isColumn, startSpan, context) })
                .Select(a => new { a, info = context.MembersInfo[a.m.def].HasFilters })
                .Where(a => a.a.member.IsCollection || !a.info || NotEmpty(a.a.member))
                .Select(a => a.a.member);
        }

        private ITablixMember CreateMember(TablixMember definition, TablixDataMember dataMember, bool isColumn, int startSpan, TablixLayoutContext context)
        {
            // A member is static when its definition has no grouping.
            var isStatic = definition.Grouping == null;
            var flags = new TablixMemberItem.Flags { IsColumn = isColumn, IsStatic = isStatic, IsCollection = dataMember.IsCollection };
            var childrenDefs = definition.TablixMembers;
            // The span starts at startSpan; size covers the levels from startSpan over spanCount.
            var spanCount = context.GetSpan(definition, startSpan, out var visibleSpan, out var hiddenSpan);
            var size = context.GetSize(startSpan, spanCount);
            // A collection becomes a wrapper with visible span 0 whose children are one member per
            // data instance, each sharing this definition, visibleSpan and size. Their own
            // children start spanCount levels further on.
            if (flags.IsCollection)
            {
                // Only IsColumn is set, so instance members are neither static nor collections.
                var childFlags = new TablixMemberItem.Flags { IsColumn = isColumn };
                Func<IEnumerable<ITablixMember>> getMembers = () =>
                    dataMember.Members.SelectWithNext((child, nextChild) => (ITablixMember)new TablixMemberItem(RenderingContext, definition, child, childFlags, visibleSpan, size, () => childrenDefs.Count > 0
                                ? CreateMembers(childrenDefs, child.Members, isColumn, startSpan + spanCount, context)
                                : Enumerable.Empty<ITablixMember>(),
                                RecursiveHierarchyHelper.IsRecursiveHierarchy(definition) && (nextChild == null || (MemberOrdering.GetLevel(nextChild) <= MemberOrdering.GetLevel(child)))))
                        .Where(tablixMember => tablixMember.IsCollection || !context.MembersInfo[definition].HasFilters || NotEmpty(tablixMember));
                return new TablixMemberItem(RenderingContext, definition, dataMember, flags, 0, size, getMembers, false);
            }
            else
            {
                return new TablixMemberItem(RenderingContext, definition, dataMember, flags, visibleSpan, size, () =>
                {
                    // When the member takes no levels here but still has a visible span, its only
                    // child is the same definition and data member rebuilt hiddenSpan levels
                    // further on.
                    if (spanCount == 0 && visibleSpan > 0)
                        return new SingleItemEnumerable<ITablixMember>(CreateMember(definition, dataMember, isColumn, startSpan + hiddenSpan, context));
                    else
                        return childrenDefs.Count > 0
                        ? CreateMembers(childrenDefs, dataMember.Members, isColumn, startSpan + spanCount, context)
                        : Enumerable.Empty<ITablixMember>();
                }, false);
            }
        }

        /// <summary>
        /// A leaf is a non-collection member with no children; collection members are descended
        /// through their Children.
        /// </summary>
        private static IEnumerable<TablixMemberItem> CollectLeafs(IEnumerable<TablixMemberItem> members, bool leavesFirst = false) =>
            members.CollectLeafNodes(x => !x.IsCollection && x.Children.Count == 0, x => x.Children.Cast<TablixMemberItem>(), leavesFirst);
        #endregion

        #region ITablix Implementation

        public IBandLayoutOptions BandLayoutOptions { get; private set; }
        public Extensibility.Rendering.Components.Tablix.TablixLayoutDirection LayoutDirection { get; private set; }
        /// <summary>
        /// Both counts enumerate the lazily built leaf collections.
        /// </summary>
        public int Columns => ColumnLeafs.Count;
        public int Rows => RowLeafs.Count;
        public ITablixCorner Corner { get; private set; }
        public ITablixHierarchy ColumnHierarchy { get; private set; }
        public ITablixHierarchy RowHierarchy { get; private set; }
        public ITablixBody Body { get; private set; }
        public PageReportModel.Length BottomMargin { get; private set; }
        public PageReportModel.Length LeftMargin { get; private set; }
        public PageReportModel.Length RightMargin { get; private set; }
        public PageReportModel.Length TopMargin { get; private set; }
        public bool FixedColumnHeaders { get; private set; }
        public bool FixedRowHeaders { get; private set; }
        public int GroupsBeforeRowHeaders { get; private set; }
        public bool CanScroll { get; private set; }
        public bool HideStaticsIfNoRows { get; private set; }
        public bool OmitBorderOnPageBreak { get; private set; }
        public bool RepeatColumnHeaders { get; private set; }
        public bool RepeatRowHeaders { get; private set; }
        public bool RepeatToFill { get; private set; }
        public int FrozenRows { get; private set; }
        public int FrozenColumns { get; private set; }
        #endregion
        #region Overrides

        /// <summary>
        /// Without a Visibility element the tablix is shown. When a ToggleItem is set and its
        /// toggle state has changed, the evaluated hidden value is inverted: an expression giving
        /// true (hidden) yields false once toggled.
        /// </summary>
        public override bool Hidden
        {
            get
            {
                var visibility = Definition.Visibility;
                if (visibility == null) return false;
                if (!string.IsNullOrEmpty(visibility.ToggleItem))
                {
                    if (!ToggleStateChecker.IsToggleStateChanged(DataScope, RenderingContext, Definition, visibility.ToggleItem))
                        return Program.Hidden(DataScope);
                    return !Program.Hidden(DataScope);
                }
                return Program.Hidden(DataScope);
            }
        }

        #endregion

    }
}

namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
    internal static class TablixMemberExtensions
    {
        /// <summary>
        /// Treats a null member list the same as an empty one.
        /// </summary>
        public static bool IsLeaf(this TablixMember member) => member.TablixMembers == null || member.TablixMembers.Count == 0;
    }
}
