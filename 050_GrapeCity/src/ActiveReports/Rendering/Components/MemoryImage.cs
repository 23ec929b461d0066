/*
 * Defines in-memory and definition-backed rendering items. MemoryReportItem is a plain set of
 * settable properties implementing IReportItem, with no child components and no click behaviour,
 * and MemoryImage extends it with image properties. Line, ListContent and List wrap a compiled
 * program and a data scope. List yields one ListContent per member of its ListDataScope, all
 * sharing one content program, and each ListContent reads grouping, paging and sizing from the
 * List definition. A constant Hidden is decided by List itself, while an expression Hidden is
 * evaluated per ListContent, and the list is hidden only when every content is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Drawing;

namespace GrapeCity.ActiveReports.Rendering.Components {
    /// <summary>
    /// Image item whose values are set directly by the caller instead of being evaluated from a
    /// definition; alignment starts as Left and Top.
    /// </summary>
    public sealed class MemoryImage : MemoryReportItem, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IImage {
        private object _value;

        public MemoryImage() {
            HorizontalAlignment = "Left";
            VerticalAlignment = "Top";
        }

        /// <summary>
        /// Exposes no services: every request yields null.
        /// </summary>
        public override object GetService(Type serviceType) {
            return null;
        }

        public object Value {
            get => _value;
            set => _value = value;
        }
        public GrapeCity.ActiveReports.PageReportModel.ImageSource Source { get; set; }
        public string MimeType { get; set; }
        public GrapeCity.ActiveReports.PageReportModel.ImageSizing Sizing { get; set; }
        public string HorizontalAlignment { get; set; }
        public string VerticalAlignment { get; set; }
        /// <summary>
        /// Growing and shrinking are tied together: both are true only when Sizing is AutoSize, and
        /// false for every other sizing mode.
        /// </summary>
        public bool CanGrow { get => Sizing == GrapeCity.ActiveReports.PageReportModel.ImageSizing.AutoSize; }
        public bool CanShrink { get => Sizing == GrapeCity.ActiveReports.PageReportModel.ImageSizing.AutoSize; }

    }

}

namespace GrapeCity.ActiveReports.Rendering.Components {
    /// <summary>
    /// Base for items held entirely in memory. Initialize sets DataScope and TargetDevice, and only
    /// subclasses can set KeepTogether. Every other property is a plain settable value with no
    /// expression evaluation.
    /// </summary>
    public abstract class MemoryReportItem :
        GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem,
        GrapeCity.ActiveReports.Extensibility.Rendering.Components.IToggleReceiver {

        public abstract object GetService(Type serviceType);

        protected GrapeCity.ActiveReports.Extensibility.Rendering.Components.IDataScope DataScope { get; private set; }

        /// <summary>
        /// Returns a new empty array on each read, so these items have no child components unless a
        /// subclass overrides this.
        /// </summary>
        public virtual IEnumerable<GrapeCity.ActiveReports.Extensibility.Rendering.Components.IRenderComponent> RenderComponents { get => new GrapeCity.ActiveReports.Extensibility.Rendering.Components.IRenderComponent[] { }; }

        /// <summary>
        /// Stores the data scope and reads TargetDevice from the property bag entry "Target". The
        /// cast unboxes that entry, so it must hold a TargetDeviceKind. A null entry throws
        /// NullReferenceException, and a value of another type throws InvalidCastException.
        /// </summary>
        public virtual void Initialize(
             GrapeCity.ActiveReports.Extensibility.Rendering.Components.IDataScope dataContext,
             GrapeCity.ActiveReports.Extensibility.Rendering.IPropertyBag properties) {

            DataScope = dataContext;
            TargetDevice = (GrapeCity.ActiveReports.PageReportModel.TargetDeviceKind)properties.GetValue("Target");
        }

        /// <summary>
        /// Clicks change nothing: the result is ChangeResult.None for every position, image map id
        /// and button.
        /// </summary>
        public virtual GrapeCity.ActiveReports.Extensibility.Rendering.Components.ChangeResult OnClick(
            GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem reportItem,
            int xPosition, int yPosition, string imageMapId,
            GrapeCity.ActiveReports.Extensibility.Rendering.Components.MouseButton button) {

            return GrapeCity.ActiveReports.Extensibility.Rendering.Components.ChangeResult.None;
        }

        public string Name { get; set; }
        public string DataElementName { get; set; }
        public GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput DataElementOutput { get; set; }

        public GrapeCity.ActiveReports.PageReportModel.Length Top { get; set; }
        public GrapeCity.ActiveReports.PageReportModel.Length Left { get; set; }
        public GrapeCity.ActiveReports.PageReportModel.Length Width { get; set; }
        public GrapeCity.ActiveReports.PageReportModel.Length Height { get; set; }

        public string Bookmark { get; set; }
        public string ToolTip { get; set; }
        public string Label { get; set; }
        public int ZIndex { get; set; }
        public virtual GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle Style { get; set; }

        public bool Hidden { get; set; }

        public GrapeCity.ActiveReports.Extensibility.Rendering.Components.IAction Action { get; set; }
        public string ToggleItem { get; set; }
        public bool IsDynamicallyHidden { get; set; }

        public string StyleName { get; set; }

        public GrapeCity.ActiveReports.PageReportModel.TargetDeviceKind TargetDevice { get; protected set; }

        public bool KeepTogether { get; protected set; }
    }
}

namespace GrapeCity.ActiveReports.Rendering.Components {
    internal sealed class Line : ReportItem,
        GrapeCity.ActiveReports.Extensibility.Rendering.Components.ILine,
        GrapeCity.ActiveReports.Extensibility.Rendering.Components.IAccessibleItem {
        public Line(IReportItemProgram<GrapeCity.ActiveReports.PageReportModel.ReportItem> program, IDataScopeInternal dataScope)
            : base(program, dataScope) { }

        #region IAccessibleItem Members

        /// <summary>
        /// Evaluates the AccessibleDescription expression of the Line definition in this item's
        /// scope; an expression that evaluates to null gives null rather than an empty string.
        /// </summary>
        public string AccessibleDescription {
            get {
                return ExpressionEvaluator.Evaluate(((GrapeCity.ActiveReports.PageReportModel.Line)ReportItemDefinition).AccessibleDescription)?.ToString();
            }
        }

        #endregion

    }
}

namespace GrapeCity.ActiveReports.Rendering.Components {
    using GrapeCity.ActiveReports.Core.Rendering.Internal;

    /// <summary>
    /// One repetition of a list body, bound to a single member scope produced by List.Contents; its
    /// definition is the List definition itself.
    /// </summary>
    internal sealed class ListContent : ReportItem,
        GrapeCity.ActiveReports.Extensibility.Rendering.Components.IListContent,
        GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItemContainer,
        GrapeCity.ActiveReports.Extensibility.Rendering.IGroup,
        GrapeCity.ActiveReports.Extensibility.Rendering.Components.ISectionRegion {

        private Length _width;
        private Length _height;

        internal ListContent(IReportItemProgram<GrapeCity.ActiveReports.PageReportModel.ReportItem> program, IDataScopeInternal dataScope)
            : base(program, dataScope) { }

        public override GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle Style {
            // Reading Style always throws InvalidOperationException, so callers must not read it
            // from a list content.
            get { throw new InvalidOperationException(string.Format("The '{0}' property of IListContent should not be used", "Style")); }
        }
        /// <summary>
        /// A missing Visibility or a constant Hidden gives false here, because List.Hidden handles
        /// the constant case for the whole list. Only an expression is evaluated, once per content
        /// scope, through Program.Hidden.
        /// </summary>
        public override bool Hidden {
            get {
                if (ReportItemDefinition.Visibility == null)
                    return false;
                else if (ReportItemDefinition.Visibility.Hidden.IsConstant)
                    return false;
                else
                    return Program.Hidden(DataScope);
            }
        }
        private GrapeCity.ActiveReports.PageReportModel.List Definition {
            get { return (GrapeCity.ActiveReports.PageReportModel.List)ReportItemDefinition; }
        }
        /// <summary>
        /// With grouping expressions, the group's DataElementName is used, falling back to the
        /// group Name. Without them, the list's DataElementName is used, falling back to "Item".
        /// Example: an ungrouped list with no DataElementName gives Item.
        /// </summary>
        public override string DataElementName {
            get {
                string result;
                if ((Definition.Grouping != null) && (Definition.Grouping.GroupExpressions.Count > 0)) {
                    result = Definition.Grouping.DataElementName;
                    if (string.IsNullOrEmpty(result))
                        result = Definition.Grouping.Name;
                }
                else {
                    result = Definition.DataElementName;
                    if (string.IsNullOrEmpty(result))
                        result = "Item";
                }
                return result;
            }
        }
        /// <summary>
        /// Picks the group's or the list's DataElementOutput with the same grouping test as
        /// DataElementName and converts it with RenderTools.
        /// </summary>
        public override GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput DataElementOutput {
            get {
                if ((Definition.Grouping != null) && (Definition.Grouping.GroupExpressions.Count > 0))
                    return RenderTools.ConvertRdlDataElementOutput(Definition.Grouping.DataElementOutput, Definition);
                else
                    return RenderTools.ConvertRdlDataElementOutput(Definition.DataElementOutput, Definition);
            }
        }
        /// <summary>
        /// True only when the list has a grouping with at least one group expression; a grouping
        /// with no expressions counts as ungrouped.
        /// </summary>
        private bool IsGrouping {
            get { return (Definition.Grouping != null) && (Definition.Grouping.GroupExpressions != null) && (Definition.Grouping.GroupExpressions.Count > 0); }
        }
        public override bool KeepTogether { get { return true; } }

        /// <summary>
        /// Children are the list body's report items, created again from the definition each time
        /// ReportItems is read.
        /// </summary>
        public override IEnumerable<GrapeCity.ActiveReports.Extensibility.Rendering.Components.IRenderComponent> RenderComponents { get { return ReportItems.Cast<GrapeCity.ActiveReports.Extensibility.Rendering.Components.IRenderComponent>(); } }

        public override GrapeCity.ActiveReports.Extensibility.Rendering.Components.IAction Action {
            get {
                // Creates the program's action for this content's scope, or returns
                // NullAction.Instance when the program defines none.
                return Program.Action?.Create(DataScope, null) ?? NullAction.Instance;
            }
        }

        public IEnumerable<GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem> ReportItems {
            get { return RenderingContext.CreateReportItems(Definition.ReportItems, DataScope); }
        }

        public GrapeCity.ActiveReports.Extensibility.Rendering.Components.PageBreakLocation PageBreak {
            get {
                // Ungrouped contents report PageBreakLocation.None; grouped ones take the group's
                // PageBreak.BreakLocation.
                return IsGrouping && Definition?.Grouping != null ? Definition.Grouping.PageBreak.BreakLocation : GrapeCity.ActiveReports.Extensibility.Rendering.Components.PageBreakLocation.None;
            }
        }

        public GrapeCity.ActiveReports.Layout.EndSection EndSection {
            get {
                // Without grouping, the section end defaults to EndSection.PageBreak; with
                // grouping it is converted from the group's PageBreak.NewPage setting.
                return IsGrouping && Definition?.Grouping != null ? GrapeCity.ActiveReports.Rendering.RenderingTree.Tools.NewPageExtension.ToEndSection(Definition.Grouping.PageBreak.NewPage) :
                    GrapeCity.ActiveReports.Layout.EndSection.PageBreak;
            }
        }

        #region IGroup Members

        string GrapeCity.ActiveReports.Extensibility.Rendering.IGroup.DataCollectionName {
            get {
                return "ListContent";
            }
        }
        public override string Label {
            // Evaluated against this content's scope, which is cast to
            // IExpressionEvaluatorService, so the scope must implement that interface; the result
            // is null when the list is ungrouped.
            get { return IsGrouping ? GrapeCity.ActiveReports.Core.Rendering.Expressions.EvalServiceExtension.Evaluate<string>((GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService)DataScope, Definition.Grouping.Label) : null; }
        }
        string GrapeCity.ActiveReports.Extensibility.Rendering.IGroup.Name {
            get { return IsGrouping ? Definition.Grouping.Name : string.Empty; }
        }
        object GrapeCity.ActiveReports.Extensibility.Rendering.IGroup.LabelValue {
            get { return Label; }
        }
        string GrapeCity.ActiveReports.Extensibility.Rendering.IGroup.Custom {
            // The grouping's Custom XML, or an empty string when there is no grouping.
            get { return Definition.Grouping?.Custom.InnerXML ?? string.Empty; }
        }
        GrapeCity.ActiveReports.Extensibility.Rendering.CustomPropertyCollection GrapeCity.ActiveReports.Extensibility.Rendering.IGroup.CustomProperties {
            get {
                return null;
            }
        }
        #endregion

        public bool ConsumeWhiteSpace {
            get { return Definition.ConsumeWhiteSpace; }
        }
        public bool NewSection {
            get { return Definition.Grouping?.NewSection ?? false; }
        }

        /// <summary>
        /// Computed on the first read while _width is undefined, then cached. When the list lays
        /// out more than one row or column and grows Left or Right, each content gets an equal
        /// share: a 6 in wide list with RowsOrColumnsCount 3 growing Right gives 2 in.
        /// </summary>
        public override Length Width {
            get {
                if (_width.IsUndefined) {
                    _width = Definition.RowsOrColumnsCount > 1 && 
                    (
                        Definition.GrowDirection == PageReportModel.GrowDirection.Right || 
                        Definition.GrowDirection == PageReportModel.GrowDirection.Left
                    )
                        ? Length.DivideBy(base.Width, Definition.RowsOrColumnsCount)
                        : base.Width;
                }

                return _width;
            }
        }
        /// <summary>
        /// Same rule on the vertical axis for Up and Down growth: a 9 in height with 3 rows growing
        /// Down gives 3 in each; other directions keep the full base height.
        /// </summary>
        public override Length Height {
            get {
                if (_height.IsUndefined) {
                    _height = Definition.RowsOrColumnsCount > 1 &&
                    (
                        Definition.GrowDirection == PageReportModel.GrowDirection.Up ||
                        Definition.GrowDirection == PageReportModel.GrowDirection.Down
                    )
                        ? Length.DivideBy(base.Height, Definition.RowsOrColumnsCount)
                        : base.Height;
                }

                return _height;
            }
        }
    }
}

namespace GrapeCity.ActiveReports.Rendering.Components {
    /// <summary>
    /// Data region for a list; its render components are the per-member ListContent items.
    /// </summary>
    internal sealed class List : DataRegion, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IListGrid {
        private readonly IReportItemProgram<GrapeCity.ActiveReports.PageReportModel.ReportItem> _contentProgram;

        /// <summary>
        /// The data scope must be a ListDataScope. The group content from its definition is set on
        /// the program before GetContentProgram is called, so the content program shared by all
        /// contents reflects that content.
        /// </summary>
        public List(GrapeCity.ActiveReports.Core.Rendering.Internal.ListProgram program, IDataScopeInternal dataScope)
            : base(program, dataScope) {
            program.SetListContent(((GrapeCity.ActiveReports.Core.Rendering.Internal.ListDataScope)dataScope).Definition.GroupContent);
            _contentProgram = program.GetContentProgram();
        }

        public GrapeCity.ActiveReports.PageReportModel.List Definition {
            get { return (GrapeCity.ActiveReports.PageReportModel.List)ReportItemDefinition; }
        }
        public bool CanGrowHorizontally { get { return true; } }

        public override GrapeCity.ActiveReports.Extensibility.Rendering.Components.IAction Action {
            get {
                return GrapeCity.ActiveReports.Core.Rendering.Internal.NullAction.Instance;
            }
        }

        public IEnumerable<GrapeCity.ActiveReports.Extensibility.Rendering.Components.IListContent> Contents {
            // Lazily maps each member scope to a new ListContent sharing _contentProgram, so each
            // enumeration creates new instances.
            get { return ((GrapeCity.ActiveReports.Core.Rendering.Internal.ListDataScope)DataScope).GetMembers().Select(scope => new ListContent(_contentProgram, scope)); }
        }

        public override IEnumerable<GrapeCity.ActiveReports.Extensibility.Rendering.Components.IRenderComponent> RenderComponents => Contents;

        /// <summary>
        /// When the Hidden expression is not constant, the list is hidden only if every content is
        /// hidden, so a list with no contents counts as hidden. Otherwise the base rule applies.
        /// Example: contents evaluating to false and true leave the list visible.
        /// </summary>
        public override bool Hidden {
            get {
                if (CheckIndividualListContentVisibility) {
                    foreach (var listContent in Contents) {
                        if (!listContent.Hidden) {
                            return false;
                        }
                    }

                    return true;
                }
                else {
                    return base.Hidden;
                }
            }
        }

        /// <summary>
        /// False when Visibility is missing (the null result does not equal false) or Hidden is a
        /// constant; true only for an expression.
        /// </summary>
        internal bool CheckIndividualListContentVisibility => Definition.Visibility?.Hidden.IsConstant == false;

        public bool ConsumeWhiteSpace {
            // Whitespace is consumed if either the parent report or the list definition asks for
            // it.
            get { return ParentReport.ConsumeContainerWhitespace || Definition.ConsumeWhiteSpace; }
        }

        public int RowsOrColumnsCount => Definition.RowsOrColumnsCount;
        public GrowDirection GrowDirection => Definition.GrowDirection;
    }
}
