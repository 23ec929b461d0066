/*
 * Renders a page-report text box as a runtime item. It evaluates the value through its program in
 * its data scope, turns that value into display text, and answers toggle, interactive-sort and
 * action clicks. The constructor records an initial toggle state for toggle items. Clicks on the
 * ".toggle" and ".sorting" image-map ids then change the shared toggle or sort state in the
 * rendering context and reset the document map context. Sort target resolution maps the user
 * sort's target name to a data scope id, and returns -1 when no sort applies. A nested proxy acts
 * as the data scope when an expression asks for Me or Value.
 */
using System;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Data;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Components.Interfaces;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Rendering.Components
{
    /// <summary>
    /// Most values come from the compiled program or from the report item definition; this class
    /// adds formatting, auto numbering and the click handling.
    /// </summary>
    internal sealed class TextBox :
        ReportItem<PageReportModel.TextBox, TextBoxProgram>,
        Core.Rendering.Internal.IReportItemIdentity,
        ITextBox,
        IDocumentMapItem,
        IToggleController,
        ISortingControllerInternal,
        ISortingController,
        ICustomCssStyles
    {
        public TextBox(TextBoxProgram program, IDataScopeInternal dataScope)
            : base(program, dataScope)
        {
            // Only toggle items record an initial state, and it is kept under this item's key in
            // the shared toggle-state store.
            if (program.IsToggleItem)
                Program.RenderingContext.Interactivity.ToggleStates.SetInitialState(ReportItemKey);
        }

        string ITextBox.Key => ReportItemKey.ToString();

        public DataElementStyle DataElementStyle
        {
            get
            {
                // Auto defers to the parent report's style and falls back to AttributeNormal when
                // there is no parent report; any value not listed here ends as ElementNormal.
                switch (((PageReportModel.TextItem)ReportItemDefinition).DataElementStyle)
                {
                    case PageReportModel.DataElementStyle.Auto:
                        return ParentReport?.DataElementStyle ?? DataElementStyle.AttributeNormal;
                    case PageReportModel.DataElementStyle.AttributeNormal:
                        return DataElementStyle.AttributeNormal;
                    case PageReportModel.DataElementStyle.ElementNormal:
                        return DataElementStyle.ElementNormal;
                }
                return DataElementStyle.ElementNormal;
            }
        }

        public override DataElementOutput DataElementOutput
            => RenderTools.ConvertRdlDataElementOutput(ReportItemDefinition.DataElementOutput, ReportItemDefinition);

        public object Value => Program.Value(this);

        /// <summary>
        /// Gives the expression text only when the program is flagged to always evaluate; otherwise
        /// null.
        /// </summary>
        public string ValueExpression => Program.AlwaysEvaluate ? Program.ValueExpression.ToString() : null;

        public IItemCollection<TabStop> TabStops => ItemCollectionExtensions.Empty<TabStop>();

        /// <summary>
        /// Growth is ruled out on a fixed page and when shrink-to-fit is on, even if the definition
        /// allows growth.
        /// </summary>
        public bool CanGrow => !Program.IsHostedInFixedPage && ReportItemDefinition.CanGrow && !Style.ShrinkToFit;

        public bool CanShrink => ReportItemDefinition.CanShrink;

        public string ContentValue
        {
            get
            {
                // With auto numbering, the table-of-contents path and the formatted value are
                // joined by a tab: path P and value "Intro" give "P\tIntro". A null path becomes
                // empty, which leaves a leading tab.
                return WithAutoNumbering ? string.Join("\t", ((ITocEntry)this).Path ?? string.Empty, FormatValue()) : FormatValue();
            }
        }

        /// <summary>
        /// The order of checks matters. Null and DBNull become empty, an evaluation error becomes
        /// the localized error message (or empty without a text service), and strings pass
        /// unchanged. Only other values are formatted, either with the extended style's format and
        /// culture or through the parent report's formatting service.
        /// </summary>
        private string FormatValue()
        {
            var value = Value;
            if (value == null || value is DBNull)
                return string.Empty;
            if (value is VariantError error)
            {
                var textService = (ILocalizedTextService)GetService(typeof(ILocalizedTextService));
                return textService?.GetLocalizedText("ExpressionEvaluationErrorMessage") ?? "";
            }
            var s = value as string;
            if (s != null)
                return s;
            var style = Style;
            var fmtStyle = style as IStyleExtended;
            if (fmtStyle != null)
            {
                return fmtStyle.NeedsFormatting
                    ? DefaultFormatProvider.ApplyFormat(value, fmtStyle.Format, fmtStyle.Culture)
                    : value.ToString();
            }
            // Reached only when the style lacks the extended interface.
            var formatter = (IFormattingService)ParentReport.GetService(typeof(IFormattingService));
            return formatter.Format(value, style);
        }

        /// <summary>
        /// Auto-numbered boxes add a document map title flag to the program's own characteristics.
        /// </summary>
        public Characteristics Characteristics
            => Program.Characteristics | (WithAutoNumbering ? Characteristics.HasDocumentMapTitle : 0);

        /// <summary>
        /// Auto numbering applies only to boxes that have no label and no document map path. The
        /// box must also have a non-zero heading level, and the parent report's numbering style for
        /// that level must not be None.
        /// </summary>
        private bool WithAutoNumbering
            => string.IsNullOrEmpty(Label)
            && (Program.Characteristics & Characteristics.HasDocumentMapPath) == 0
            && Style.HeadingLevel != 0
            && ReportExtensions2.GetLevelNumberingStyle(ParentReport, Style.HeadingLevel) != NumberingStyle.None;

        /// <summary>
        /// Dispatches on the image-map id, compared case-insensitively. Toggle and sort change
        /// shared state and request a relayout. An action click returns the item's action unless
        /// the services report more than one theme, in which case nothing changes; unknown ids also
        /// change nothing.
        /// </summary>
        public override ChangeResult OnClick(
            IReportItem reportItem, int xPosition, int yPosition, string imageMapId, MouseButton button)
        {
            if (imageMapId == null)
                throw new ArgumentNullException(nameof(imageMapId));
            if (string.Equals(imageMapId, ".toggle", StringComparison.InvariantCultureIgnoreCase))
            {
                Toggle();
                return new ChangeResult(ChangeType.Relayout);
            }
            if (string.Equals(imageMapId, ".sorting", StringComparison.InvariantCultureIgnoreCase))
            {
                DoSort();
                return new ChangeResult(ChangeType.Relayout);
            }
            if (string.Equals(imageMapId, ".action", StringComparison.InvariantCultureIgnoreCase))
            {
                if (Program?.Services?.ThemeCount > 1)
                    return ChangeResult.None;
                return new ChangeResult(Action, ChangeType.Action);
            }
            return ChangeResult.None;
        }

        #region IToggleController

        /// <summary>
        /// A toggle item counts as a toggle only while the shared store records toggled content for
        /// its key.
        /// </summary>
        public bool IsToggle
            => Program.IsToggleItem && RenderingContext.Interactivity.ToggleStates.HasToggledContent(ReportItemKey);

        public bool IsExpanded
        {
            get
            {
                // The initial state is expanded when the program's value is "expanded" or "true",
                // ignoring case; any other value, including null, means collapsed.
                var initialState = string.Equals(Program.InitialToggleState(DataScope), "expanded", StringComparison.OrdinalIgnoreCase)
                                  || string.Equals(Program.InitialToggleState(DataScope), "true", StringComparison.OrdinalIgnoreCase);
                // A recorded change inverts the initial state. For example, an initial "true" with
                // a recorded change gives false.
                return RenderingContext.Interactivity.ToggleStates.IsToggleStateChanged(ReportItemKey) == false
                    ? initialState
                    : !initialState;
            }
        }

        public void Toggle()
        {
            RenderingContext.Interactivity.ToggleStates.Toggle(ReportItemKey);
            // The document map context is reset after each toggle, as it is after sorting.
            RenderingContext.DocumentMapContext.Reset();
        }

        public bool InitialState => IsExpanded;

        /// <summary>
        /// Gives null rather than a key when the box is not currently a toggle.
        /// </summary>
        string IToggleController.ActionKey => IsToggle ? new ActionKey(ReportItemKey, ActionKind.Toggle, null).ToString() : (string)null;

        #endregion // IToggleController

        #region ISortingController

        /// <summary>
        /// The sort key pairs the resolved target scope id with this item's name and report name;
        /// there is no key when no target resolves.
        /// </summary>
        string ISortingController.ActionKey
        {
            get
            {
                var topic = ResolveSortTarget();
                return topic >= 0 ? new ActionKey(new ReportItemKey(
                    topic, ReportItemDefinition.Name, RenderingContext.ReportInternalName),
                    ActionKind.Sort, null).ToString() : (string)null;
            }
        }

        public bool CanSort => ResolveSortTarget() >= 0;

        public SortState SortTargetState
        {
            get
            {
                var topic = ResolveSortTarget();
                // Without a resolvable target the state is None.
                return topic >= 0 ? RenderingContext.Interactivity.SortStates.GetSortState(topic, ReportItemDefinition.UserSort.SortExpression) : SortState.None;
            }
        }

        public void DoSort()
        {
            var topic = ResolveSortTarget();
            // Callers are expected to check CanSort first; an unresolved target throws.
            if (topic < 0)
                throw new InvalidOperationException();
            RenderingContext.Interactivity.SortStates.ToggleSort(
                ReportItemDefinition.UserSort.SortExpression, ReportItemDefinition.UserSort.SortExpressionScope, topic);
            RenderingContext.DocumentMapContext.Reset();
}

        /// <summary>
        /// Returns -1 when there is no user sort or its expression is empty, and this box's own
        /// scope id when no target name is given. Otherwise it tries the peer regions of the
        /// current scope first. It then walks up through the first parent of each scope, matching
        /// either the scope's own name or one of its regions' names, case-insensitively.
        /// </summary>
        private int ResolveSortTarget()
        {
            var sort = ReportItemDefinition.UserSort;
            if (sort == null || sort.SortExpression.IsNullOrEmpty())
                return -1;
            var scope = DataScope;
            if (string.IsNullOrEmpty(sort.SortTarget))
                return scope.Id;
            var resolution = ResolvePeerScope(scope as DataScopeBase, sort.SortTarget);
            if (resolution >= 0)
                return resolution;
            while (scope != null)
            {
                if (string.Equals(scope.Name, sort.SortTarget, StringComparison.InvariantCultureIgnoreCase))
                    return scope.Id;
                var frame = scope.Scope.Regions.FirstOrDefault(r => string.Equals(r.Name, sort.SortTarget, StringComparison.InvariantCultureIgnoreCase));
                if (frame != null)
                    return frame.Scope.Id;
                // Only the first parent is followed, and the walk ends once it is not an internal
                // data scope.
                scope = scope.Parents.FirstOrDefault() as IDataScopeInternal;
            }
            return -1;
        }

        /// <summary>
        /// Searches the scope's content regions for one with the given name, descending one level
        /// into data set regions. The index found in the definition picks the matching frame in the
        /// scope's instance data. Names are compared ordinally here, unlike in the parent walk. An
        /// empty instance scope at either level yields -1. Example: a data set at index 1 whose
        /// content has the target at index 0 yields Scope.Regions[1].Scope.Regions[0].Scope.Id.
        /// </summary>
        private static int ResolvePeerScope(DataScopeBase scope, string name)
        {
            if (scope == null)
                return -1;
            for (int i = 0; i < scope.DataContent.Regions.Length; ++i)
            {
                var r = scope.DataContent.Regions[i];
                if (r is DataSet)
                {
                    var n = Array.FindIndex(r.Content.Regions, x => x.Name == name);
                    if (n >= 0)
                    {
                        if (scope.Scope.IsEmpty)
                            return -1;
                        var frame = scope.Scope.Regions[i];
                        return frame.Scope.IsEmpty ? -1 : frame.Scope.Regions[n].Scope.Id;
                    }
                }
                else if (r.Name == name)
                {
                    return scope.Scope.IsEmpty ? -1 : scope.Scope.Regions[i].Scope.Id;
                }
            }
            return -1;
        }

        #endregion  // ISortingController

        public string CustomCSSClasses
            => Program.CustomCSSClasses(DataScope);

        /// <summary>
        /// Me and Value are answered through a new proxy, so the value expression sees that proxy
        /// as its scope; other names go to the base lookup.
        /// </summary>
        protected override bool OnGetValue(string name, out object value)
        {
            if (string.Equals(name, "Me", StringComparison.OrdinalIgnoreCase))
            {
                value = new TextBoxProxy(this);
                return true;
            }
            if (string.Equals(name, "Value", StringComparison.OrdinalIgnoreCase))
            {
                value = Program.Value(new TextBoxProxy(this));
                return true;
            }
            return base.OnGetValue(name, out value);
        }

        /// <summary>
        /// A data scope that forwards everything to the text box except Me, Value and Evaluate,
        /// which it answers against itself.
        /// </summary>
        private class TextBoxProxy : IDataScopeInternal
        {
            private TextBox _tb;

            public TextBoxProxy(TextBox tb) => _tb = tb;

            #region IDynamicObject

            /// <summary>
            /// Set on the first Value lookup and never cleared. A second Value request through the
            /// same proxy, such as the value expression referring to itself, gets null instead of
            /// recursing.
            /// </summary>
            private bool _getValue = false;

            public object GetValue(string name)
            {
                if (string.Equals(name, "Me", StringComparison.OrdinalIgnoreCase))
                {
                    return this;
                }
                else if (string.Equals(name, "Value", StringComparison.OrdinalIgnoreCase))
                {
                    if (_getValue)
                        return null;
                    _getValue = true;
                    return _tb.Program.Value(this);
                }
                return ((IDynamicObject)_tb).GetValue(name);
            }

            public object Invoke(string name, object[] args)
            {
                return ((IDynamicObject)_tb).Invoke(name, args);
            }

            #endregion

            #region IDataScope

            public string Name => _tb.Name;

            public IDataScope[] Parents => ((IDataScope)_tb).Parents;

            public int Id => ((IDataScope)_tb).Id;

            #endregion

            #region IExpressionEvaluatorService and expression context

            public object Evaluate(ExpressionInfo expression)
            {
                // Compiles the expression and runs it in a context built on this proxy, so Me and
                // Value lookups inside it come back here.
                return Eval.Compile( expression ).Invoke( Eval.CreateContext(this) ).ToObject();
            }

            public bool IsValid(ExpressionInfo expression)
            {
                return ((IExpressionEvaluatorService)_tb).IsValid(expression);
            }

            #endregion

            #region IDataScopeInternal

            public DataTree<object>.Scope Scope => ((IDataScopeInternal)_tb).Scope;

            public GrapeCity.Enterprise.Data.DataEngine.Definitions.Content DataContent => ((IDataScopeInternal)_tb).DataContent;

            public object GetFieldValue(int index) => ((IDataScopeInternal)_tb).GetFieldValue(index);

            public IEvaluationContext EvaluationContext => ((IDataScopeInternal)_tb).EvaluationContext;

            public IDataScopeInternal GetRegion(string name) => ((IDataScopeInternal)_tb).GetRegion(name);

            public CultureInfo Culture => ((IExpressionContext)_tb).Culture;
            #endregion
        }
    }
}
