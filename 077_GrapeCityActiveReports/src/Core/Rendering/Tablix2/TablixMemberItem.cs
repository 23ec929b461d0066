/*
 * Exposes one tablix hierarchy member to the renderer, pairing its report definition with a data
 * member that evaluates expressions in the current data scope. The constructor resolves, once, the
 * data element name, the page-break, keep and repeat settings, and an optional header item.
 * Building the child members is deferred until Children is first read. Hidden combines the
 * member's visibility expression, the toggle states held by the rendering context and the hidden
 * state of its children. It is recomputed on every read and may walk the child subtree.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Data;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Tools;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.SectionReportModel;
using Border = GrapeCity.ActiveReports.Rendering.Components.Border;
using Corners = GrapeCity.ActiveReports.SectionReportModel.Corners;
using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;
using GroupInfo = GrapeCity.ActiveReports.Extensibility.Rendering.Components.GroupInfo;
using KeepWithGroup = GrapeCity.ActiveReports.Extensibility.Rendering.Components.KeepWithGroup;
using ReportItemCollection = GrapeCity.ActiveReports.Extensibility.Rendering.Components.ReportItemCollection;

namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
    internal sealed partial class TablixMemberItem : ITablixMember, IToggleReceiver, ISectionRegion, IDocumentMapItem
    {
        public struct Flags
        {
            public bool IsColumn;
            public bool IsStatic;
            public bool IsTotal;
            public bool IsCollection;
        }
        private static Func<IItemCollection<T>> CreateLazyCollection<T>(Func<IEnumerable<T>> fn)
        {
            // Builds the collection on the first call only and caches it. The factory is released
            // afterwards so the closure stops holding it.
            IItemCollection<T> result = null;
            return () =>
            {
                if (result == null)
                {
                    result = fn().ToLazyItemCollection();
                    fn = null;
                }
                return result;
            };
        }

        /// <summary>
        /// Children calls this cached factory, so child members are built on first access and then
        /// shared.
        /// </summary>
        private readonly Func<IItemCollection<ITablixMember>> createChildren;

        /// <summary>
        /// spanCount and headerSize only feed the header item; with a spanCount of 0 no header is
        /// created.
        /// </summary>
        public TablixMemberItem(IReportRenderingContext renderingContext, GrapeCity.ActiveReports.PageReportModel.TablixMember memberDef, TablixDataMember dataMember, Flags flags, int spanCount, Length headerSize, Func<IEnumerable<ITablixMember>> createMembers, bool noRecChild = false)
        {
            Context = renderingContext;
            Definition = memberDef;

            var grouping = memberDef.Grouping;
            var reportGroupName = memberDef.DataElementName;

            var hasReportGroupName = !string.IsNullOrEmpty(reportGroupName);

            // A non-empty member DataElementName wins here; otherwise the grouping name is used,
            // then the header item's DataElementName.
            string name = hasReportGroupName ? reportGroupName : GetDataElementName(memberDef);

            if (!hasReportGroupName && flags.IsCollection)
            {
                // For example, a collection over grouping "Region" with no member name becomes
                // "Region_Collection", and a null base name gives just "_Collection".
                // PrintFooterAtBottom is set only in this branch.
                name += "_Collection";

                PrintFooterAtBottom = grouping.PrintFooterAtBottom;
            }
            else if (!flags.IsCollection && grouping is not null)
            {
                // For non-collection grouped members the grouping overrides even the member's own
                // name, and its DataElementName takes precedence over its Name.
                if (!string.IsNullOrEmpty(grouping.Name))
                {
                    name = grouping.Name;
                }
                if (!string.IsNullOrEmpty(grouping.DataElementName))
                {
                    name = grouping.DataElementName;
                }
            }

            DataElementName = name;
            DataElementOutput = GetDataElementOutput(Definition);
            FixedData = memberDef.FixedData;
            // Repeat and keep-with-group apply only to static members; dynamic members get false
            // and None.
            RepeatOnNewPage = flags.IsStatic && memberDef.RepeatOnNewPage;
            KeepTogether = memberDef.KeepTogether;

            // The enum cast maps by underlying numeric value between the model and rendering
            // KeepWithGroup types.
            KeepWithGroup = flags.IsStatic ? (KeepWithGroup)memberDef.KeepWithGroup : KeepWithGroup.None;

            HideIfNoRows = memberDef.HideIfNoRows;
            IsColumn = flags.IsColumn;
            IsCollection = flags.IsCollection;

            if (grouping is not null)
            {
                var pageBreak = grouping.PageBreak;
                // Disabled is evaluated in this member's scope with a default of false. When it is
                // true, PageBreak is None and EndSection is PageBreak. Members without a grouping
                // keep the defaults for both.
                var hasDisabled = dataMember.Evaluate(pageBreak.Disabled, false);
                PageBreak = (GrapeCity.ActiveReports.Extensibility.Rendering.Components.PageBreakLocation)(hasDisabled ? BreakLocation.None : pageBreak.BreakLocation);
                EndSection = hasDisabled ? EndSection.PageBreak : NewPageExtension.ToEndSection(pageBreak.NewPage);
            }
            IsStatic = flags.IsStatic;
            IsTotal = flags.IsTotal;
            RenderMembers = true;
            if (grouping is not null)
            {
                // Grouped members render their members only when the grouping output is Output;
                // members without a grouping always do.
                RenderMembers = grouping.DataElementOutput == GrapeCity.ActiveReports.PageReportModel.DataElementOutput.Output;
            }
            // A header item needs a non-collection member whose header has a nonzero size and at
            // least one spanned band.
            if (!flags.IsCollection && memberDef.TablixHeader is not null && memberDef.TablixHeader.Size != Length.Zero && spanCount > 0)
            {
                TablixHeader = new TablixHeaderItem(renderingContext, memberDef.TablixHeader, dataMember.Header, spanCount, headerSize);
            }
            createChildren = CreateLazyCollection(createMembers);
            DataMember = dataMember;

            // The empty-toggle registration below runs only when noRecChild is true.
            if (!noRecChild) return;
            var toggleItem = Definition.Visibility?.ToggleItem;
            if (toggleItem is not null)
            {
                var key = ToggleStateChecker.GetToggleItemKey(DataMember, Context, Definition, toggleItem);
                if (!key.Equals(ReportItemKey.Null))
                {
                    Context.Interactivity.ToggleStates.SetEmptyToggle(key);
                }
            }
        }

        public IReportRenderingContext Context { get; private set; } = default!;

        public TablixDataMember DataMember { get; private set; } = default!;

        public GrapeCity.ActiveReports.PageReportModel.TablixMember Definition { get; private set; } = default!;

        public IItemCollection<ITablixMember> Children => createChildren();

        public string DataElementName { get; private set; }

        public bool FixedData { get; private set; }

        public bool HideIfNoRows { get; private set; }

        public bool IsColumn { get; private set; }

        public bool RenderMembers { get; private set; }

        public DataElementOutput DataElementOutput { get; private set; }

        public bool IsCollection { get; private set; }

        public bool IsStatic { get; private set; }

        public bool IsTotal { get; private set; }

        public bool KeepTogether { get; private set; }

        public bool RepeatOnNewPage { get; private set; }

        public bool NewSection => Definition.Grouping is not null && Definition.Grouping.NewSection;

        public KeepWithGroup KeepWithGroup { get; private set; }

        public ITablixHeader TablixHeader { get; private set; }

        public int MemberCellIndex => DataMember.Index;

        public GrapeCity.ActiveReports.Extensibility.Rendering.Components.PageBreakLocation PageBreak { get; private set; }

        /// <summary>
        /// Get-only, so it is assigned in the constructor and stays at its default for members
        /// without a grouping.
        /// </summary>
        public EndSection EndSection { get; }

        public bool PrintFooterAtBottom { get; private set; }
        public bool IsExtraTotal => Definition.IsExtraTotal;
        public bool IsZeroSpan => Definition.IsZeroSpan;

        /// <summary>
        /// Return Label of member
        /// </summary>
        public string Label
        {
            get
            {
                // Collections, and members without a grouping label, get an empty string.
                // Otherwise the label is evaluated in the data member's scope, defaulting to
                // empty.
                return IsCollection || Definition.Grouping == null || Definition.Grouping.Label == null
                    ? string.Empty
                    : DataMember.Evaluate(Definition.Grouping.Label, string.Empty);
            }
        }

        public bool IsAlwaysVisible => false;

        private static DataElementOutput GetDataElementOutput(GrapeCity.ActiveReports.PageReportModel.TablixMember a)
        {
            // Auto resolves to Output when the member has a header or a grouping, and to
            // ContentsOnly otherwise. Other values are converted using the member's report item.
            if (a.DataElementOutput == GrapeCity.ActiveReports.PageReportModel.DataElementOutput.Auto)
            {
                return a.TablixHeader != null || a.Grouping != null ? DataElementOutput.Output : DataElementOutput.ContentsOnly;
            }
            return RenderTools.ConvertRdlDataElementOutput(a.DataElementOutput, RecursiveHierarchyHelper.GetReportItem(a));
        }
        /// <summary>
        /// Serves as the fallback name: the grouping name first, then the header's report item
        /// DataElementName, otherwise null.
        /// </summary>
        internal static string GetDataElementName(GrapeCity.ActiveReports.PageReportModel.TablixMember a)
        {
            if (a.Grouping != null)
            {
                return a.Grouping.Name;
            }
            else if (a.TablixHeader != null && a.TablixHeader.CellContents != null && a.TablixHeader.CellContents.ReportItem != null)
            {
                return a.TablixHeader.CellContents.ReportItem.DataElementName;
            }
            return null;
        }
#region members that do not apply to member
        public string ToggleItem => string.Empty;
#endregion
        #region member that apply to toggle and section region

        public bool Hidden
        {
            get
            {
                if (IsHiddenByVisibility())
                {
                    return true;
                }

                // Unless hidden by visibility, a member is hidden only if it has at least one
                // child and every child is hidden, so a leaf stays visible. The loop stops at the
                // first visible child.
                var hasChildren = false;
                var allChildrenHidden = true;
                foreach (var child in Children)
                {
                    hasChildren = true;
                    if (!child.Hidden)
                    {
                        allChildrenHidden = false;
                        break;
                    }
                }
                return hasChildren && allChildrenHidden;
            }
        }
        
           #region private methods for visibility
        private bool IsHiddenByVisibility()
        {
            var visibility = Definition.Visibility;
            // With no visibility element, or with a collection data member, the expression is
            // ignored.
            if (visibility is null || DataMember.IsCollection)
            {
                return false;
            }

            var hidden = DataMember.Evaluate<bool>(visibility.Hidden);

            var isSelfToggled = RecursiveHierarchyHelper.IsRecursiveHierarchy(Definition) && RecursiveHierarchyHelper.IsSelfToggled(Definition);
            //Group is hidden but is item visible
            if (hidden && isSelfToggled && MemberOrdering.awwg(DataMember) == 0)
            {
                //not to hide the very first instance of the item
                return false;
            }

            // With a toggle item, a changed toggle state flips the expression. For example, Hidden
            // true plus a changed state shows the member.
            if (!string.IsNullOrEmpty(visibility.ToggleItem))
            {
                if (!isSelfToggled)
                {
                    return !IsToggled(DataMember, Definition, visibility.ToggleItem) ? hidden : !hidden;
                }
                // A self-toggled member is hidden when any ancestor's toggle state disagrees with
                // the expression.
                return !AreAncestorTogglesConsistent(DataMember, visibility.ToggleItem, hidden);
            }
            return hidden;
        }

        private bool IsToggled(IDataScopeInternal scope, object key, string toggleItem)
        {
            // The member definition is the ToggleMap key. A negative scope id means no state is
            // looked up, so the member counts as not toggled.
            int index = GetToggleScopeId(Context, scope, key);
           return index >= 0 && Context.Interactivity.ToggleStates.IsToggleStateChanged(new ReportItemKey(index, toggleItem, Context.ReportInternalName));
        }

        private static int GetToggleScopeId(IReportRenderingContext context, IDataScopeInternal scope, object key)
        {
            // ToggleMap gives the number of scope levels to climb; an unmapped key yields -1.
            if (!context.ToggleMap.TryGetValue(key, out var previousScopes)) return -1;
            // The postfix decrement means a count of 2 climbs two parents and a count of 0 returns
            // the current scope's id. A collection data member reached while climbing is skipped
            // by one extra step that uses no count. Climbing past the root yields -1.
            while (scope != null && previousScopes-- > 0)
            {
                scope = scope.Parents.FirstOrDefault() as IDataScopeInternal;
                if (scope is TablixDataMember member)
                {
                    if (member.IsCollection)
                    {
                        scope = scope.Parents.FirstOrDefault() as IDataScopeInternal;
                    }
                }
            }
            return scope?.Id ?? -1;
        }

        private bool AreAncestorTogglesConsistent(IDataScopeInternal scope, string toggleItem, bool hidden)
        {
            var ancestors = avoq(Context, scope, toggleItem);
            // With no ancestor map this returns !hidden, so the caller's result is just the
            // evaluated expression.
            if (ancestors == null) return !hidden;

            // The map links a scope id to the next id up the chain. The walk starts from this
            // scope's entry, and a missing entry gives null, which ends the loop at once.
            var optScope = ancestors.ContainsKey(scope.Id) ? (int?) ancestors[scope.Id] : null;
            // The walk also stops at ids of zero or below. Every ancestor visited must have a
            // toggle-changed state equal to hidden.
            while (optScope > 0)
            {
                var reportItemKey = new ReportItemKey(optScope.Value, toggleItem, Context.ReportInternalName);
                if (Context.Interactivity.ToggleStates.IsToggleStateChanged(reportItemKey) != hidden)
                {
                    return false;
                }
                optScope = ancestors.ContainsKey(optScope.Value) ? (int?)ancestors[optScope.Value] : null;
            }
            return true;
        }
        #endregion
        #endregion
    }
}
