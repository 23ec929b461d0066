/*
 * Wraps a tablix row or column member definition together with its evaluated data scope and
 * exposes it to the renderer as a tablix member, a toggle target, a section region and a document
 * map entry. The constructor resolves the per-instance settings up front: the output element name,
 * the data element output, paging and keep settings, the optional header, and optionally an empty
 * toggle state. Children, Label and Hidden are computed each time they are read. Children come
 * from a supplied enumeration that is turned into a collection only on first read. Hidden combines
 * the member's own Visibility, including toggle state held in the rendering context, with the
 * hidden state of its children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Tools;
using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;
using KeepWithGroup = GrapeCity.ActiveReports.Extensibility.Rendering.Components.KeepWithGroup;
using RdlDataElementOutput = GrapeCity.ActiveReports.PageReportModel.DataElementOutput;
using Visibility = GrapeCity.ActiveReports.PageReportModel.Visibility;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed partial class TablixMemberItem : ITablixMember, IToggleReceiver, ISectionRegion, IDocumentMapItem
    {
        /// <summary>
        /// Returns the children collection, building it from the constructor's enumeration on the
        /// first call and returning the same collection afterwards.
        /// </summary>
        private readonly Func<IItemCollection<ITablixMember>> childrenFactory;
        private IReportRenderingContext context;
        private TablixMemberScope dataMember;
        private TablixMember definition;
        private string dataElementName;
        private DataElementOutput dataElementOutput;
        private bool fixedData;
        private bool hideIfNoRows;
        private bool isColumn;
        private bool renderMembers;
        private bool isCollection;
        private bool isStatic;
        private bool isTotal;
        private bool keepTogether;
        private bool repeatOnNewPage;
        private KeepWithGroup keepWithGroup;
        private ITablixHeader tablixHeader;
        private PageBreakLocation pageBreak;
        private readonly EndSection endSection;
        private bool printFooterAtBottom;

        /// <summary>
        /// Wraps the source in a holder so the enumeration runs at most once, when the returned
        /// delegate is first invoked.
        /// </summary>
        private static Func<IItemCollection<T>> CreateLazyCollection<T>(Func<IEnumerable<T>> source) =>
            new LazyItemSource<T>{fn = source}.GetResult;

        /// <summary>
        /// Prefers the grouping name. A member without a grouping falls back to the DataElementName
        /// of the report item in its header cell, and yields null when any link in that chain is
        /// null.
        /// </summary>
        internal static string GetMemberName(TablixMember member) =>
            member.Grouping != null
                ? member.Grouping.Name
                : member.TablixHeader?.CellContents?.ReportItem?.DataElementName;

        public TablixMemberItem(IReportRenderingContext context, TablixMember definition, TablixMemberScope dataMember, Flags flags, int cellIndex, Func<IEnumerable<ITablixMember>> children, bool initToggleState = false)
        {
            Context = context;
            Definition = definition;
            var name = Definition.DataElementName;
            var hasName = !string.IsNullOrEmpty(name);
            // The member's own DataElementName is used if set; otherwise the grouping name or the
            // header item's name is used.
            var elementName = hasName ? name : GetMemberName(definition);
            // A collection member with no explicit name gets a suffix, so a grouping named
            // "Region" yields "Region_Collection". This branch also takes PrintFooterAtBottom from
            // the grouping.
            if (!hasName && flags.IsCollection)
            {
                elementName += "_Collection";
                PrintFooterAtBottom = Definition.Grouping.PrintFooterAtBottom;
            }
            else if (!flags.IsCollection && Definition.Grouping != null)
            {
                // For a non-collection grouped member, the grouping's Name and then its
                // DataElementName override the name chosen above, even an explicit member
                // DataElementName. A member named "A" whose grouping has DataElementName "B" ends
                // up as "B".
                if (!string.IsNullOrEmpty(Definition.Grouping.Name)) { elementName = Definition.Grouping.Name; }
                if (!string.IsNullOrEmpty(Definition.Grouping.DataElementName)) { elementName = Definition.Grouping.DataElementName; }
            }
            DataElementName = elementName;
            DataElementOutput = GetDataElementOutput(Definition);
            FixedData = definition.FixedData;
            // Repeat and keep-with-group settings apply only to static members; dynamic members
            // get false and None.
            RepeatOnNewPage = flags.IsStatic && definition.RepeatOnNewPage;
            KeepTogether = definition.KeepTogether;
            KeepWithGroup = flags.IsStatic ? (KeepWithGroup)definition.KeepWithGroup : KeepWithGroup.None;
            HideIfNoRows = definition.HideIfNoRows;
            IsColumn = flags.IsColumn;
            IsCollection = flags.IsCollection;
            if (definition.Grouping != null)
            {
                // Only grouped members set PageBreak and endSection; other members leave them at
                // their default values.
                var pageBreakDefinition = definition.Grouping.PageBreak;
                // The Disabled expression is evaluated in this member's scope with false as the
                // fallback. When it is true, PageBreak is None and the section ends with a plain
                // page break instead of the configured NewPage value.
                var disabled = dataMember.Evaluate(pageBreakDefinition.Disabled, false);
                PageBreak = (PageBreakLocation)(disabled ? BreakLocation.None : pageBreakDefinition.BreakLocation);
                endSection = disabled ? EndSection.PageBreak : NewPageExtension.ToEndSection(pageBreakDefinition.NewPage);
            }
            IsStatic = flags.IsStatic;
            IsTotal = flags.IsTotal;
            RenderMembers = true;
            if (Definition.Grouping != null)
            {
                // Ungrouped members always render their members; a grouped member does so only
                // when the grouping's DataElementOutput is exactly Output.
                RenderMembers = Definition.Grouping.DataElementOutput == RdlDataElementOutput.Output;
            }
            if (!flags.IsCollection && definition.TablixHeader != null)
            {
                // Collection members never get a header item. The header uses the member scope's
                // Header and the given cell index.
                TablixHeader = new TablixHeaderItem(context, definition.TablixHeader, dataMember.Header, cellIndex);
            }
            childrenFactory = CreateLazyCollection<ITablixMember>(children);
            DataMember = dataMember;
            var toggleItem = Definition.Visibility?.ToggleItem;
            // When requested, a member whose visibility names a toggle item registers an empty
            // toggle entry under the key resolved from its scope, unless that key is
            // ReportItemKey.Null.
            if (initToggleState && toggleItem != null)
            {
                var toggleKey = DataMember.GetToggleItemKey(Context, Definition, toggleItem);
                if (!toggleKey.Equals(ReportItemKey.Null))
                {
                    Context.Interactivity.ToggleStates.SetEmptyToggle(toggleKey);
                }
            }
        }
        public IReportRenderingContext Context
        {
            get => context;
            private set => context = value;
        }
        public TablixMemberScope DataMember
        {
            get => dataMember;
            private set => dataMember = value;
        }
        public TablixMember Definition
        {
            get => definition;
            private set => definition = value;
        }
        public string DataElementName
        {
            get => dataElementName;
            private set => dataElementName = value;
        }
        public DataElementOutput DataElementOutput
        {
            get => dataElementOutput;
            private set => dataElementOutput = value;
        }
        public bool FixedData
        {
            get => fixedData;
            private set => fixedData = value;
        }
        public bool HideIfNoRows
        {
            get => hideIfNoRows;
            private set => hideIfNoRows = value;
        }
        public bool IsColumn
        {
            get => isColumn;
            private set => isColumn = value;
        }
        public bool RenderMembers
        {
            get => renderMembers;
            private set => renderMembers = value;
        }
        public bool IsCollection
        {
            get => isCollection;
            private set => isCollection = value;
        }
        public bool IsStatic
        {
            get => isStatic;
            private set => isStatic = value;
        }
        public bool IsTotal
        {
            get => isTotal;
            private set => isTotal = value;
        }
        public bool KeepTogether
        {
            get => keepTogether;
            private set => keepTogether = value;
        }
        public bool RepeatOnNewPage
        {
            get => repeatOnNewPage;
            private set => repeatOnNewPage = value;
        }
        public KeepWithGroup KeepWithGroup
        {
            get => keepWithGroup;
            private set => keepWithGroup = value;
        }
        public ITablixHeader TablixHeader
        {
            get => tablixHeader;
            private set => tablixHeader = value;
        }
        /// <summary>
        /// This is the data scope's index, not the cellIndex passed to the constructor.
        /// </summary>
        public int MemberCellIndex => DataMember.Index;
        public PageBreakLocation PageBreak
        {
            get => pageBreak;
            private set => pageBreak = value;
        }
        public EndSection EndSection => endSection;
        public bool PrintFooterAtBottom
        {
            get => printFooterAtBottom;
            private set => printFooterAtBottom = value;
        }
        public IItemCollection<ITablixMember> Children => childrenFactory();
        public bool NewSection => Definition.Grouping != null && Definition.Grouping.NewSection;
        public bool IsExtraTotal => Definition.IsExtraTotal;
        public bool IsZeroSpan => Definition.IsZeroSpan;
        public string Label
        {
            get
            {
                // Collections, ungrouped members and groupings without a Label expression report
                // an empty string; otherwise the label is evaluated in this member's scope.
                if (IsCollection || Definition.Grouping == null || Definition.Grouping.Label == null)
                {
                    return string.Empty;
                }
                return DataMember.Evaluate(Definition.Grouping.Label, string.Empty);
            }
        }
        public bool IsAlwaysVisible => false;
        /// <summary>
        /// With Auto output, a member with neither a header nor a grouping outputs only its
        /// contents, and any other member outputs itself. Explicit values are converted with the
        /// member's report item taken into account.
        /// </summary>
        private static DataElementOutput GetDataElementOutput(TablixMember member) =>
            member.DataElementOutput == RdlDataElementOutput.Auto
                ? (member.TablixHeader == null && member.Grouping == null
                    ? DataElementOutput.ContentsOnly
                    : DataElementOutput.Output)
                : RenderTools.ConvertRdlDataElementOutput(member.DataElementOutput, member.GetReportItem());
        public string ToggleItem => string.Empty;
        public bool Hidden
        {
            get
            {
                if (IsHiddenByVisibility())
                {
                    return true;
                }
                // A member is hidden when its own visibility says so, or when it has at least one
                // child and every child is hidden. A member with no children relies on visibility
                // alone. The scan stops at the first visible child.
                var hasChildren = false;
                var allHidden = true;
                foreach (var child in Children)
                {
                    hasChildren = true;
                    if (!child.Hidden)
                    {
                        allHidden = false;
                        break;
                    }
                }
                return hasChildren && allHidden;
            }
        }
        private bool IsHiddenByVisibility()
        {
            var visibility = Definition.Visibility;
            // Members without Visibility, and members whose data scope is a collection, are never
            // hidden by visibility.
            if (visibility == null || DataMember.IsCollection)
            {
                return false;
            }
            var hidden = DataMember.Evaluate<bool>(visibility.Hidden);
            var isRecursiveToggle = Definition.IsRecursiveHierarchy() && Definition.IsSelfToggled();
            // In a self-toggled recursive hierarchy, a level 0 member stays visible even when
            // Hidden evaluates true, so the top level is always shown.
            if (hidden && isRecursiveToggle && DataMember.EvaluateLevel() == 0)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(visibility.ToggleItem))
            {
                if (!isRecursiveToggle)
                {
                    // For an ordinary toggle, a changed toggle state inverts the evaluated Hidden
                    // value in either direction.
                    return IsToggleStateChanged(DataMember, Definition, visibility.ToggleItem) ? !hidden : hidden;
                }
                return !IsVisibleInRecursiveHierarchy(DataMember, visibility.ToggleItem, hidden);
            }
            return hidden;
        }
        private bool IsToggleStateChanged(IDataScopeInternal scope, object toggleSource, string toggleItem)
        {
            // A negative scope id means the toggle source has no mapped level, or has no ancestor
            // at that depth. In that case the toggle state is treated as unchanged.
            var scopeId = GetToggleScopeId(Context, scope, toggleSource);
            return scopeId >= 0 && Context.Interactivity.ToggleStates.IsToggleStateChanged(new ReportItemKey(scopeId, toggleItem, Context.ReportInternalName));
        }
        private static int GetToggleScopeId(IReportRenderingContext context, IDataScopeInternal scope, object toggleSource)
        {
            int level;
            // ToggleMap gives how many data scope levels above the given scope the toggle item
            // lives; an unmapped source yields -1.
            if (!context.ToggleMap.TryGetValue(toggleSource, out level))
            {
                return -1;
            }
            // Moves up exactly `level` parents. With level 2, the loop moves up twice and breaks
            // on the third pass; with level 0, the scope itself is used. A collection scope
            // reached by a step is passed over in that same step. Running out of parents yields
            // -1.
            while (scope != null)
            {
                if (level-- <= 0)
                {
                    break;
                }
                scope = scope.Parents.FirstOrDefault() as IDataScopeInternal;
                if (scope is TablixMemberScope && ((TablixMemberScope)scope).IsCollection)
                {
                    scope = scope.Parents.FirstOrDefault() as IDataScopeInternal;
                }
            }
            return scope == null ? -1 : scope.Id;
        }
        private bool IsVisibleInRecursiveHierarchy(IDataScopeInternal scope, string toggleItem, bool hidden)
        {
            // When no parent map is available, visibility falls back to the plain evaluated Hidden
            // value.
            // The recursive parents come from the collection's level map (member id to parent
            // member id), the collection being the member scope's parent.
            var parentMap = scope.Parents.FirstOrDefault() is TablixMemberScope collection && collection.IsCollection ? collection.GetLevelMap() : null;
            if (parentMap == null)
            {
                return !hidden;
            }
            // The walk starts at this member's recursive parent. A scope missing from the map
            // starts at -1, so the loop is skipped and the member counts as visible.
            var scopeId = parentMap.ContainsKey(scope.Id) ? parentMap[scope.Id] : -1;
            // An id of 0 or below ends the walk, so an id of 0 is treated like having no parent.
            while (scopeId > 0)
            {
                var key = new ReportItemKey(scopeId, toggleItem, Context.ReportInternalName);
                // When Hidden is true, every ancestor's toggle state must be changed; when Hidden
                // is false, every ancestor's state must be unchanged. The first ancestor failing
                // this makes the member invisible. Example: Hidden true with ancestors 5, then 3,
                // then 0 requires the toggles at 5 and 3 to both be changed.
                if (!(Context.Interactivity.ToggleStates.IsToggleStateChanged(key) ? hidden : !hidden))
                {
                    return false;
                }
                scopeId = parentMap.ContainsKey(scopeId) ? parentMap[scopeId] : -1;
            }
            return true;
        }
        private sealed class LazyItemSource<T>
        {
            public IItemCollection<T> result;
            public Func<IEnumerable<T>> fn;
            /// <summary>
            /// Builds the collection on the first call and then drops fn, so the source delegate is
            /// no longer referenced here and the enumeration never runs twice.
            /// </summary>
            internal IItemCollection<T> GetResult()
            {
                if (result == null)
                {
                    result = fn().ToLazyItemCollection();
                    fn = null;
                }
                return result;
            }
        }
        /// <summary>
        /// Role flags supplied by the caller. IsStatic gates the repeat and keep-with-group
        /// settings. IsCollection suppresses the header and changes how the name and label are
        /// produced.
        /// </summary>
        public struct Flags
        {
            public bool IsColumn;
            public bool IsStatic;
            public bool IsTotal;
            public bool IsCollection;
        }
    }
}
