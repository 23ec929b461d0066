using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using CustomPropertyCollection = GrapeCity.ActiveReports.Extensibility.Rendering.CustomPropertyCollection;
using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;
using Grouping = GrapeCity.ActiveReports.PageReportModel.Grouping;
using Matrix = GrapeCity.ActiveReports.Rendering.Components.Matrix.Matrix;
using MatrixMatrixDefinition = GrapeCity.ActiveReports.PageReportModel.Matrix;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Header of one row or column member in a matrix. It owns its child members and sizes, spans,
    /// visibility, page breaks and data export settings from its definition and its data scope.
    /// </summary>
    internal sealed class MatrixMember : GroupItemBase, IMatrixMember, IGroup, IDocumentMapItem, ISectionRegion, IToggleReceiver
    {
        private MatrixNode _definition;
        private Matrix _matrix;
        private TablixMemberScope _dataMember;
        private IMatrixMember _parent;
        private IItemCollection<IMatrixMember> _children;
        private IItemCollection<IMatrixMember> _allChildren;
        private bool _isTotal;

        public MatrixMember(Matrix matrix, MatrixNode definition, TablixMemberScope dataMember, IMatrixMember parent, Func<MatrixMember, IEnumerable<IMatrixMember>> createChildren) :
            base(definition.GroupName)
        {
            // The parent can be null for a top-level member, so only these three arguments are
            // checked.
            if (matrix == null) throw new ArgumentNullException(nameof(matrix));
            if (definition == null) throw new ArgumentNullException(nameof(definition));
            if (dataMember == null) throw new ArgumentNullException(nameof(dataMember));

            Matrix = matrix;
            Definition = definition;
            DataMember = dataMember;
            Parent = parent;

            // static subtotals are considered totals
            IsTotal = definition.IsSubtotal || (Parent != null && Parent.IsTotal);
            // The children are built after IsTotal is set, so a child created here already sees
            // this member as a total and becomes a total itself.
            Children = createChildren(this).ToItemCollection();
            // Both collections start as the same instance, so AllChildren matches Children right
            // after construction.
            AllChildren = Children;

            // for drill-down
            if (ReportItem != null && !string.IsNullOrEmpty(ReportItem.ToggleItem))
            {
                // The key is made from the header's scope id, the item name and the report name,
                // so each instance of a repeated header gets its own toggle entry.
                var key = new ReportItemKey(((IDataScopeInternal)ReportItem).Scope.Id, ReportItem.Name, Matrix.RenderingContext.ReportInternalName);
                var parents = new List<ReportItemKey>();
                // This walks up through the MatrixMember ancestors and stops at the first parent
                // that is not a MatrixMember, or at null.
                for (var toggleParent = Parent; toggleParent is MatrixMember parentMember; toggleParent = toggleParent.Parent)
                {
                    var grandParent = toggleParent.Parent;
                    // An ancestor that has its own toggle item adds its parent's header key,
                    // provided that parent is also a MatrixMember. Ancestors without a toggle add
                    // nothing.
                    if (!string.IsNullOrEmpty(parentMember.ReportItem?.ToggleItem) && grandParent is MatrixMember grandParentMember && grandParentMember.ReportItem != null)
                    {
                        var id = ((IDataScopeInternal)grandParentMember.ReportItem).Scope.Id;
                        parents.Add(new ReportItemKey(id, grandParentMember.ReportItem.Name, Matrix.RenderingContext.ReportInternalName));
                    }
                }
                Matrix.RenderingContext.Interactivity.ToggleStates.CreateToggleMap(key, parents);
            }
        }

        /// <summary>
        /// Observable model corresponding to this member.
        /// </summary>
        public MatrixNode Definition
        {
            get { return _definition; }
            private set { _definition = value; }
        }

        /// <summary>
        /// Indicates if this member starts a new report section.
        /// </summary>
        public bool NewSection
        {
            // This is false when the member has no grouping, as with static members.
            get { return GroupingDefinition is { NewSection: true }; }
        }

        /// <summary>
        /// Index of the grouping in <see cref="MatrixMatrixDefinition.ColumnGroupings" />
        /// or <see cref="MatrixMatrixDefinition.RowGroupings" />
        /// ​​(one of these corresponds to the type of this object).
        /// </summary>
        public int GroupingIndex
        {
            get { return Definition.GroupingIndex; }
        }

        /// <summary>
        /// Object model of this matrix.
        /// </summary>
        public Matrix Matrix
        {
            get { return _matrix; }
            private set { _matrix = value; }
        }

        /// <summary>
        /// Data scope of this member.
        /// </summary>
        public TablixMemberScope DataMember
        {
            get { return _dataMember; }
            private set { _dataMember = value; }
        }

        /// <summary>
        /// Static index of this member; negative for dynamic members.
        /// </summary>
        public int StaticIndex
        {
            get { return Definition.StaticIndex; }
        }

        /// <summary>
        /// Indicates if this member is the leaf.
        /// </summary>
        /// <seealso cref="Children" />
        public bool IsLeaf
        {
            // Children holds both visible and hidden members, so a member whose children are all
            // hidden is still not a leaf.
            get { return Children.Count == 0; }
        }

        /// <summary>
        /// Width of this member.
        /// </summary>
        public Length Width
        {
            // A column member takes its width from the body column at BodyIndex, while a row
            // member uses its own header size. Height below is the mirror of this.
            get { return !Definition.IsRowMember ? Matrix.CellWidths[Definition.BodyIndex] : Definition.Size; }
        }

        /// <summary>
        /// Height of this member.
        /// </summary>
        public Length Height
        {
            get { return !Definition.IsRowMember ? Definition.Size : Matrix.CellHeights[Definition.BodyIndex]; }
        }

        /// <summary>
        /// The parent IMatrixMember.
        /// </summary>
        public IMatrixMember Parent
        {
            get { return _parent; }
            private set { _parent = value; }
        }

        /// <summary>
        /// Gets the children of the current member, including visible and invisible members.
        /// </summary>
        public IItemCollection<IMatrixMember> Children
        {
            get { return _children; }
            private set { _children = value; }
        }

        /// <summary>
        /// Gets all the children of the current member based on the initial AST without processing the grouping expression.
        /// </summary>
        public IItemCollection<IMatrixMember> AllChildren
        {
            get { return _allChildren; }
            private set { _allChildren = value; }
        }

        /// <summary>
        /// Id of the data member associated with this member.
        /// </summary>
        /// <remarks>
        /// This is the Id of the scope of the data member associated with this member.
        /// For a member with a <see cref="Grouping"/> it is the Id of the scope of the
        /// group instance the member instance corresponds to.
        /// For a static subtotal member, it is the Id of the scope of the grouping it refers to.
        /// <seealso cref="IDataScope.Id"/>
        /// </remarks>
        public int DataMemberId
        {
            get { return DataMember.Data.Id; }
        }

        /// <summary>
        /// Indicates if this member is static.
        /// </summary>
        public bool IsStatic
        {
            get { return StaticIndex >= 0; }
        }

        /// <summary>
        /// Indicates if this member represents a subtotal.
        /// </summary>
        public bool IsTotal
        {
            get { return _isTotal; }
            private set { _isTotal = value; }
        }

        /// <summary>
        /// Subtotal corresponding to this member.
        /// <value><c>null</c> if this member is not a subtotal or if the subtotal is attached
        /// to its parent.</value>
        /// </summary>
        public Subtotal SubtotalDefinition
        {
            get { return Definition.Subtotal; }
        }

        /// <summary>
        /// Gets the uniq id of the related memberCell for this member.
        /// </summary>
        public int MemberCellIndex
        {
            // This is the same value as DataMemberId.
            get { return DataMember.Data.Id; }
        }

        /// <summary>
        /// Row span of this member's cell in the matrix.
        /// </summary>
        /// <returns>Row span of this member's cell in the matrix.</returns>
        public int RowSpan
        {
            // A row member always spans one row, and a column member spans rows. ColumnSpan is the
            // mirror of this.
            get { return !Definition.IsColumnMember ? 1 : CalculateSpanSize(); }
        }

        /// <summary>
        /// Column span of this member's cell in the matrix.
        /// </summary>
        public int ColumnSpan
        {
            get { return !Definition.IsColumnMember ? CalculateSpanSize() : 1; }
        }

        /// <summary>
        /// The member spans every grouping level below its own, minus the levels taken up by
        /// visible total children. For example, with 3 groupings, GroupingIndex 1 and a total child
        /// that spans 1, the result is 3 - 1 - 1 = 1.
        /// </summary>
        private int CalculateSpanSize()
        {
            var depth = (Definition.IsColumnMember ? Matrix.ColumnGroupings.Count : Matrix.RowGroupings.Count) - GroupingIndex;
            var totalSpan = CalculateTotalSpanSize();
            return depth - totalSpan;
        }

        /// <summary>
        /// Only the first visible child is followed, and the method recurses down its
        /// first-visible-child chain. It returns 0 when no child is visible.
        /// </summary>
        private int CalculateTotalSpanSize()
        {
            // RDL 1.0 spec: "If a total is invisible, the parent total row (or column) is expanded so that all the children totals remain visible."
            var firstChild = Children.VisibilityFilter(false).OfType<MatrixMember>().FirstOrDefault();
            if (firstChild == null)
                return 0;

            // An extra total child adds no span of its own, but its descendants are still added
            // through the recursion.
            var offset = firstChild.Definition.IsExtraTotal ? 0 :
                Definition.IsColumnMember ? firstChild.RowSpan :
                firstChild.ColumnSpan;
            return offset + firstChild.CalculateTotalSpanSize(); // total row's span may also need to be expanded
        }

        /// <summary>
        /// Header of this member as a report item.
        /// </summary>
        public IReportItem ReportItem
        {
            get
            {
                var header = Definition.Header;
                // A new report item is created on each call, so repeated reads do not return the
                // same instance. It returns null when there is no header.
                return header != null ? Matrix.RenderingContext.CreateReportItems(header.ReportItems, DataMember).FirstOrDefault() : null;
            }
        }

        /// <summary>
        /// Returns custom properties of the current document element.
        /// </summary>
        public override CustomPropertyCollection CustomProperties
        {
            // Each read returns a new, empty collection.
            get { return new CustomPropertyCollection(); }
        }

        /// <summary>
        /// Gets a value indicating whether the current document element is hidden.
        /// </summary>
        public override bool Hidden
        {
            get
            {
                var visibility = Definition.Visibility;
                //Matrix group should not gather expression from MatrixRow
                if (visibility == null || DataMember.IsCollection)
                    return false;
                // When a toggle item has been clicked, it flips the evaluated Hidden value instead
                // of replacing it.
                var hidden = DataMember.Evaluate<bool>(visibility.Hidden);
                return string.IsNullOrEmpty(visibility.ToggleItem)
                    ? hidden
                    : (IsToggleStateChanged(DataMember, Definition, visibility.ToggleItem) ? !hidden : hidden);
            }
        }

        /// <summary>
        /// This walks up the number of scope steps recorded in ToggleMap to reach the scope that
        /// holds the toggle item, then asks whether that scope's toggle was clicked. It returns
        /// false when the definition is not mapped or the walk runs out of parents.
        /// </summary>
        private bool IsToggleStateChanged(IDataScopeInternal scope, object definition, string toggleItem)
        {
            var context = Matrix.RenderingContext;
            if (!context.ToggleMap.TryGetValue(definition, out var steps))
                return false;

            while (scope != null && steps-- > 0)
            {
                // Collection scopes are skipped as they are met, so they do not count as a step.
                scope = scope.Parents.FirstOrDefault() as IDataScopeInternal;
                if (scope is TablixMemberScope memberScope && memberScope.IsCollection)
                    scope = scope.Parents.FirstOrDefault() as IDataScopeInternal;
            }

            // The key must be built the same way as the keys made in the constructor, from scope
            // id, item name and report name.
            return scope != null && context.Interactivity.ToggleStates.IsToggleStateChanged(new ReportItemKey(scope.Id, toggleItem, context.ReportInternalName));
        }

        /// <summary>
        /// Toggle item of the current report item.
        /// </summary>
        public string ToggleItem => IsStatic ? null : Definition.Visibility?.ToggleItem;

        /// <summary>
        /// Gets the page break location of the current document element.
        /// </summary>
        /// <returns>PageBreakLocation enumeration value representing the page break location of the element.</returns>
        public override PageBreakLocation PageBreak
        {
            get
            {
                var grouping = GroupingDefinition;
                // A break on this member's own grouping takes precedence. Otherwise the first
                // child that has a break passes its break up, recursively.
                if (grouping is { PageBreak.BreakLocation: not GrapeCity.ActiveReports.PageReportModel.BreakLocation.None })
                    return (PageBreakLocation) grouping.PageBreak.BreakLocation;

                var child = Children.FirstOrDefault(x => x.PageBreak != PageBreakLocation.None);
                return child != null ? child.PageBreak : PageBreakLocation.None;
            }
        }

        private Grouping GroupingDefinition => Definition.Grouping;

        /// <summary>
        /// Gets the data element name of the document element. Used when data element name is specified in the report definition.
        /// </summary>
        /// <returns>The data element name of the document element if specified otherwise returns the element name.</returns>
        public override string DataElementName
        {
            get
            {
                // Static members, and members without a grouping, fall back to the header item's
                // name, or to an empty string.
                if (!IsStatic && GroupingDefinition is { } group)
                {
                    //RDL2016 support define DataElementName by subtotal
                    if (IsTotal && SubtotalDefinition is { } subtotal)
                        return subtotal.DataElementName;

                    // When the grouping has no DataElementName, the grouping's own name is used.
                    return string.IsNullOrEmpty(group.DataElementName) ? group.Name : group.DataElementName;
                }
                return ReportItem?.Name ?? string.Empty;
            }
        }

        /// <summary>
        /// Gets the data element output of this member instance. Used when data element output is specified in the report definition.
        /// </summary>
        public override DataElementOutput DataElementOutput
        {
            get
            {
                if (!IsStatic && GroupingDefinition is { } group)
                {
                    // RDL 2016 support DataElementOutput by subtotal
                    if (IsTotal)
                    {
                        if (SubtotalDefinition is { } subtotal)
                        {
                            // Every subtotal setting other than Output is collapsed to NoOutput.
                            return subtotal.DataElementOutput != GrapeCity.ActiveReports.PageReportModel.DataElementOutput.Output ? DataElementOutput.NoOutput : DataElementOutput.Output;
                        }
                        else
                        {
                            return DataElementOutput.ContentsOnly;
                        }
                    }
                    return RenderTools.ConvertRdlDataElementOutput(group.DataElementOutput, Matrix.MatrixDefinition);
                }
                // A static total inherits the output setting of its parent. Any other static
                // member always gets Output.
                return IsTotal && Parent != null ? Parent.DataElementOutput : DataElementOutput.Output;
            }
        }

        /// <summary>
        /// Gets the label value of the group instance represented by this member instance.
        /// </summary>
        /// <seealso cref="Grouping.Label" />
        public override string Label =>
            !IsStatic && GroupingDefinition is { } group
                ? DataMember.Evaluate(group.Label, string.Empty)
                : string.Empty;

        /// <summary>
        /// Gets the label value of the group instance represented by this member instance.
        /// </summary>
        /// <seealso cref="Grouping.Label" />
        public override object LabelValue =>
            !IsStatic && GroupingDefinition is { } group ? DataMember.Evaluate(group.Label)
                : string.Empty;
    }

    /// <summary>
    /// Extension for IReportItem.
    /// </summary>
    internal static class OverflowItemExtensions
    {
        /// <summary>
        /// Trying to extract IOverflowItem from custom or original report item.
        /// </summary>
        /// <param name="reportItem">Additional parameter <see cref="IReportItem"/></param>
        /// <returns>Return <see cref="IOverflowItem"/></returns>
        public static IOverflowItem AsOverflowItem(this IReportItem reportItem)
        {
            // A custom report item adapter is unwrapped so that the item it wraps is the one
            // tested for IOverflowItem.
            return reportItem is ICustomReportItemAdapter cri ? cri.OriginalReportItem as IOverflowItem : reportItem as IOverflowItem;
        }
    }
}
