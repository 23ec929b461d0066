/*
 * Models one row or column header member of a rendered matrix, joining its layout definition to
 * the data member that supplies its values. The constructor receives the parent and a callback
 * that builds the children, so the member tree is assembled top-down and the total flag flows from
 * subtotal ancestors to their descendants. Size, span, visibility, page break and data-output
 * values are worked out from the definition, matrix and data member on every read. When the header
 * item has a toggle item, construction also registers a toggle map entry linking it to header
 * items higher in the tree.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Matrix;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix;
using GrapeCity.ActiveReports.Rendering.Data;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using Matrix = GrapeCity.ActiveReports.Rendering.Components.Matrix.Matrix;
using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;
using CustomPropertyCollection = GrapeCity.ActiveReports.Extensibility.Rendering.CustomPropertyCollection;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
    internal sealed class MatrixMember2 : GroupBase, IMatrixMember, IGroup, IDocumentMapItem, ISectionRegion, IToggleReceiver {
        private Grouping GroupingDefinition {
            get {
                return Definition.Grouping;
            }
        }

        private MatrixMember definition;
        private Matrix matrix;
        private TablixDataMember dataMember;
        private IMatrixMember parent;
        private IItemCollection<IMatrixMember> children;
        private IItemCollection<IMatrixMember> allChildren;
        private bool isTotal;
        public MatrixMember Definition {
            get {
                return definition;
            }
            private set {
                definition = value;
            }
        }

        public bool NewSection {
            get {
                return GroupingDefinition != null && GroupingDefinition.NewSection;
            }
        }

        public int GroupingIndex {
            get {
                return Definition.GroupingIndex;
            }
        }

        public Matrix Matrix {
            get {
                return matrix;
            }
            private set {
                matrix = value;
            }
        }

        public TablixDataMember DataMember {
            get {
                return dataMember;
            }
            private set {
                dataMember = value;
            }
        }

        public int StaticIndex {
            get {
                return Definition.StaticIndex;
            }
        }

        /// <summary>
        /// True when the member has no children; such members are the ones listed as the matrix's
        /// row or column leaves.
        /// </summary>
        public bool IsLeaf {
            get {
                return Children.Count == 0;
            }
        }

        /// <summary>
        /// A column member takes its width from the matrix cell widths at its body index and uses
        /// its own size as height; Height below applies the reverse rule for row members.
        /// </summary>
        public Length Width {
            get {
                if (!Definition.IsRowMember) {
                    return Matrix.CellWidths[Definition.BodyIndex];
                }
                return Definition.Size;
            }
        }

        public Length Height {
            get {
                if (!Definition.IsRowMember) {
                    return Definition.Size;
                }
                return Matrix.CellHeights[Definition.BodyIndex];
            }
        }

        public IMatrixMember Parent {
            get {
                return parent;
            }
            private set {
                parent = value;
            }
        }

        public IItemCollection<IMatrixMember> Children {
            get {
                return children;
            }
            private set {
                children = value;
            }
        }

        public IItemCollection<IMatrixMember> AllChildren {
            get {
                return allChildren;
            }
            private set {
                allChildren = value;
            }
        }

        public int DataMemberId {
            get {
                return DataMember.Data.Id;
            }
        }

        /// <summary>
        /// A negative StaticIndex marks a dynamic, grouped member; zero or above marks a static
        /// one.
        /// </summary>
        public bool IsStatic {
            get {
                return StaticIndex >= 0;
            }
        }

        public bool IsTotal {
            get {
                return isTotal;
            }
            private set {
                isTotal = value;
            }
        }

        public Subtotal SubtotalDefinition {
            get {
                return Definition.Subtotal;
            }
        }

        /// <summary>
        /// Returns the same data Id as DataMemberId.
        /// </summary>
        public int MemberCellIndex {
            get {
                return DataMember.Data.Id;
            }
        }

        /// <summary>
        /// Column members span rows and row members span columns, so in each case the span along
        /// the other axis is 1.
        /// </summary>
        public int RowSpan {
            get {
                if (!Definition.IsColumnMember) {
                    return 1;
                }
                return GetHeaderSpan();
            }
        }

        public int ColumnSpan {
            get {
                if (!Definition.IsColumnMember) {
                    return GetHeaderSpan();
                }
                return 1;
            }
        }

        /// <summary>
        /// Grouping levels left from this member's level, minus those taken by the visible chain
        /// below it. With 3 row groupings, a childless member at GroupingIndex 1 spans 3 - 1 - 0 =
        /// 2 columns, stretching to the last level. A chain at levels 0, 1 and 2 gives the leaf 3 -
        /// 2 - 0 = 1, the middle member 3 - 1 - 1 = 1, and the top member 3 - 0 - 2 = 1.
        /// </summary>
        private int GetHeaderSpan() {
            int remaining = (Definition.IsColumnMember ? Matrix.ColumnGroupings.Count : Matrix.RowGroupings.Count) - GroupingIndex;
            int nested = GetNestedSpan();
            return remaining - nested;
        }

        /// <summary>
        /// Follows only the first child kept by VisibilityFilter(false), adding its span
        /// recursively. An extra-total child adds nothing for itself, but its own descendants still
        /// count.
        /// </summary>
        private int GetNestedSpan() {
            MatrixMember2 child = Children.VisibilityFilter(false).OfType<MatrixMember2>().FirstOrDefault();
            if (child == null) {
                return 0;
            }
            return (child.Definition.IsExtraTotal ? 0 : Definition.IsColumnMember ? child.RowSpan : child.ColumnSpan) + child.GetNestedSpan();
        }

        /// <summary>
        /// Header report items are created again through the rendering context on every read; only
        /// the first one is returned, and null when the member has no header.
        /// </summary>
        public IReportItem ReportItem {
            get {
                ReportComponentContainer header = Definition.Header;
                if (header == null) {
                    return null;
                }
                return Matrix.RenderingContext.CreateReportItems(header.ReportItems, DataMember).FirstOrDefault();
            }
        }

        public override CustomPropertyCollection CustomProperties {
            get {
                return new CustomPropertyCollection();
            }
        }

        /// <summary>
        /// A member is never hidden when it has no visibility definition or its data member is a
        /// collection. Otherwise the Hidden expression is evaluated, and when a toggle item is set
        /// and its toggle state has changed, the result is inverted.
        /// </summary>
        public override bool Hidden {
            get {
                Visibility visibility = Definition.Visibility;
                if (visibility == null || DataMember.IsCollection) {
                    return false;
                }
                bool hidden = EvalServiceExtension.Evaluate<bool>((IExpressionEvaluatorService)DataMember, visibility.Hidden);
                if (!string.IsNullOrEmpty(visibility.ToggleItem)) {
                    if (!IsToggleStateChanged(DataMember, Definition, visibility.ToggleItem)) {
                        return hidden;
                    }
                    return !hidden;
                }
                return hidden;
            }
        }

        /// <summary>
        /// The toggle map gives a depth for this definition; no entry means no change. The scope is
        /// walked up that many parents, and a collection data member reached on the way is skipped
        /// by one more step. For example, depth 2 with no collections climbs exactly two levels.
        /// The toggle state is then looked up for the item in the scope reached.
        /// </summary>
        private bool IsToggleStateChanged(IDataScopeInternal scope, object toggleKey, string toggleItem) {
            IReportRenderingContext context = Matrix.RenderingContext;
            int depth;
            if (!context.ToggleMap.TryGetValue(toggleKey, out depth)) {
                return false;
            }
            while (scope != null && depth-- > 0) {
                scope = scope.Parents.FirstOrDefault() as IDataScopeInternal;
                TablixDataMember member = scope as TablixDataMember;
                if (member != null && member.IsCollection) {
                    scope = scope.Parents.FirstOrDefault() as IDataScopeInternal;
                }
            }
            return scope != null && context.Interactivity.ToggleStates.IsToggleStateChanged(new ReportItemKey(scope.Id, toggleItem, context.ReportInternalName));
        }

        public string ToggleItem {
            get {
                if (IsStatic) {
                    return null;
                }
                return Definition.Visibility == null ? null : Definition.Visibility.ToggleItem;
            }
        }

        /// <summary>
        /// The member's own grouping break wins when it is non-zero. Otherwise the first child with
        /// a non-zero break supplies it, and because that child applies the same rule, a break
        /// anywhere down that path rises to this member.
        /// </summary>
        public override PageBreakLocation PageBreak {
            get {
                if (GroupingDefinition != null && GroupingDefinition.PageBreak.BreakLocation != 0) {
                    return GroupingDefinition.PageBreak.BreakLocation;
                }
                IMatrixMember breakingChild = Children.FirstOrDefault(child => child.PageBreak != 0);
                if (breakingChild != null) {
                    return breakingChild.PageBreak;
                }
                return PageBreakLocation.None;
            }
        }

        /// <summary>
        /// Dynamic grouped members use the subtotal name for totals, and otherwise the grouping's
        /// DataElementName, falling back to the grouping Name when that is empty. Static or
        /// ungrouped members use the header item's name, or an empty string when there is no
        /// header.
        /// </summary>
        public override string DataElementName {
            get {
                if (!IsStatic && GroupingDefinition != null) {
                    if (IsTotal && SubtotalDefinition != null) {
                        return SubtotalDefinition.DataElementName;
                    }
                    if (string.IsNullOrEmpty(GroupingDefinition.DataElementName)) {
                        return GroupingDefinition.Name;
                    }
                    return GroupingDefinition.DataElementName;
                }
                IReportItem reportItem = ReportItem;
                return (reportItem == null) ? string.Empty : reportItem.Name;
            }
        }

        /// <summary>
        /// For dynamic grouped totals, a subtotal set to Output gives Output and any other setting
        /// gives NoOutput, while a total with no subtotal definition gives ContentsOnly. Static or
        /// ungrouped totals copy their parent's output.
        /// </summary>
        public override DataElementOutput DataElementOutput {
            get {
                if (!IsStatic && GroupingDefinition != null) {
                    if (IsTotal) {
                        if (SubtotalDefinition != null) {
                            if (SubtotalDefinition.DataElementOutput != PageReportModel.DataElementOutput.Output)
                                return DataElementOutput.NoOutput;
                            return DataElementOutput.Output;
                        }
                        return DataElementOutput.ContentsOnly;
                    }
                    return RenderTools.ConvertRdlDataElementOutput(GroupingDefinition.DataElementOutput, Matrix.MatrixDefinition);
                }
                if (IsTotal && Parent != null) {
                    return Parent.DataElementOutput;
                }
                return DataElementOutput.Output;
            }
        }

        public override string Label {
            get {
                if (!IsStatic && GroupingDefinition != null) {
                    // Unlike LabelValue, which returns the raw evaluated object, this forces a
                    // string result and falls back to an empty string.
                    return EvalServiceExtension.Evaluate<string>((IExpressionEvaluatorService)DataMember, GroupingDefinition.Label, string.Empty);
                }
                return string.Empty;
            }
        }

        public override object LabelValue {
            get {
                if (!IsStatic && GroupingDefinition != null) {
                    return DataMember.Evaluate(GroupingDefinition.Label);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Matrix, definition and data member are required; parent is null for a top-level member.
        /// </summary>
        public MatrixMember2(Matrix matrix, MatrixMember definition, TablixDataMember dataMember, IMatrixMember parent, Func<MatrixMember2, IEnumerable<IMatrixMember>> makeChildren)
            : base(definition.GroupName) {
            if (matrix == null)
                throw new ArgumentNullException("matrix");
            if (definition == null)
                throw new ArgumentNullException("definition");
            if (dataMember == null)
                throw new ArgumentNullException("dataMember");
            Matrix = matrix;
            Definition = definition;
            DataMember = dataMember;
            Parent = parent;
            // Must be set before makeChildren runs, because children built in that call read this
            // member's IsTotal as their Parent.IsTotal. That is how everything beneath a subtotal
            // is marked as a total.
            IsTotal = definition.IsSubtotal || (Parent != null && Parent.IsTotal);
            // The callback gets this instance so it can pass it as the children's parent;
            // AllChildren then points at the same collection.
            Children = makeChildren(this).ToItemCollection();
            AllChildren = Children;
            // Registers this header item's toggle key with the keys of ancestor members' parents'
            // header items, for each ancestor whose own header item has a toggle item. The walk
            // stops at the first parent that is not a MatrixMember2.
            if (ReportItem != null && !string.IsNullOrEmpty(ReportItem.ToggleItem)) {
                ReportItemKey key = new ReportItemKey(((IDataScopeInternal)ReportItem).Scope.Id, ReportItem.Name, Matrix.RenderingContext.ReportInternalName);
                List<ReportItemKey> parentKeys = new List<ReportItemKey>();
                for (IMatrixMember member = Parent; (member is MatrixMember2); member = member.Parent) {
                    IMatrixMember memberParent = member.Parent;
                    if (((MatrixMember2)member).ReportItem != null && !string.IsNullOrEmpty(((MatrixMember2)member).ReportItem.ToggleItem) && memberParent is MatrixMember2 && ((MatrixMember2)memberParent).ReportItem != null) {
                        int scopeId = ((IDataScopeInternal)((MatrixMember2)memberParent).ReportItem).Scope.Id;
                        parentKeys.Add(new ReportItemKey(scopeId, ((MatrixMember2)memberParent).ReportItem.Name, Matrix.RenderingContext.ReportInternalName));
                    }
                }
                Matrix.RenderingContext.Interactivity.ToggleStates.CreateToggleMap(key, parentKeys);
            }
        }
    }
}
