/*
 * Wraps an existing text box so a renderer can treat it as a separate item whose value and style
 * may differ. Most members forward to the wrapped box. Value and ContentValue re-evaluate the
 * box's value expression through the supplied evaluator. Style changes go into a decorator that is
 * created on first use over the wrapped style. Toggle and sorting members forward when the wrapped
 * box implements the matching interface, and otherwise fall back to false, None or an empty key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Rendering.Components
{
    internal sealed class TextboxProxy : IDocumentMapItem, Core.Rendering.Internal.IReportItemRender, Core.Rendering.Internal.IReportItemIdentity,
        ITextBox, IToggleController, ISortingControllerInternal, ISortingController
    {
        private readonly ITextBox _textBox;
        private readonly Core.Rendering.IExpressionEvaluatorService _expressionEvaluator;
        /// <summary>
        /// Parsed from ValueExpression the first time it is needed, then reused on later reads.
        /// </summary>
        private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _valueExpression;
        /// <summary>
        /// Null until a style change is made; while null, Style returns the wrapped box's style.
        /// </summary>
        private Core.Rendering.Internal.StyleDecorator _style;

        public TextboxProxy(ITextBox textBox, Core.Rendering.IExpressionEvaluatorService expressionEvaluator)
        {
            if (textBox == null) throw new ArgumentNullException(nameof(textBox));
            if (expressionEvaluator == null) throw new ArgumentNullException(nameof(expressionEvaluator));
            _textBox = textBox;
            _expressionEvaluator = expressionEvaluator;
            // Data scope and program are copied only when the wrapped box exposes them; otherwise
            // both stay null.
            if (textBox is Core.Rendering.Internal.IReportItemRender p)
            {
                DataScope = p.DataScope;
                Program = p.Program;
            }
        }

        public ITextBox Prototype => _textBox;

        public object GetService(Type serviceType) => _textBox.GetService(serviceType);

        /// <summary>
        /// The proxy contributes no render components of its own.
        /// </summary>
        public IEnumerable<IRenderComponent> RenderComponents => Enumerable.Empty<IRenderComponent>();

        public string Key => _textBox.Key;

        public string Name => _textBox.Name;

        public string DataElementName => _textBox.DataElementName;

        public DataElementOutput DataElementOutput => _textBox.DataElementOutput;

        public PageReportModel.Length Top => _textBox.Top;

        public PageReportModel.Length Left => _textBox.Left;

        public PageReportModel.Length Width => _textBox.Width;

        public PageReportModel.Length Height => _textBox.Height;

        public string Bookmark => _textBox.Bookmark;

        public string ToolTip => _textBox.ToolTip;

        public string Label => _textBox.Label;

        public int ZIndex => _textBox.ZIndex;

        public IStyle Style { get { var s = _style; return s ?? _textBox.Style; } }

        public bool Hidden => _textBox.Hidden;

        public IAction Action => _textBox.Action;

        public string ToggleItem => _textBox.ToggleItem;

        public void Initialize(IDataScope dataContext, IPropertyBag properties) => _textBox.Initialize(dataContext, properties);

        public ChangeResult OnClick(IReportItem reportItem, int xPosition, int yPosition, string imageMapId, MouseButton button)
               => _textBox.OnClick(reportItem, xPosition, yPosition, imageMapId, button);

        public bool IsDynamicallyHidden => _textBox.IsDynamicallyHidden;

        public string StyleName => _textBox.StyleName;

        public PageReportModel.TargetDeviceKind TargetDevice => _textBox.TargetDevice;

        public bool KeepTogether => _textBox.KeepTogether;

        public DataElementStyle DataElementStyle => _textBox.DataElementStyle;

        public object Value
        {
            get
            {
                // Parsing happens only for a non-empty ValueExpression, which the text box class
                // above supplies only when its program always evaluates.
                if (_valueExpression == null && !string.IsNullOrEmpty(ValueExpression))
                {
                    _valueExpression = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(ValueExpression);
                }
                if (_valueExpression != null)
                {
                    try
                    {
                        return _expressionEvaluator.Evaluate(_valueExpression);
                    }
                    catch (Exception)
                    {
                        // if anything goes wrong with expression, no sense to try again, just substitute with actual value
                    }
                }
                // Falls back to the wrapped box's own value when there is no expression or
                // evaluation throws.
                return _textBox.Value;
            }
        }

        public bool CanGrow => _textBox.CanGrow;

        public bool CanShrink => _textBox.CanShrink;

        public string ContentValue
        {
            get
            {
                if (_valueExpression == null && !string.IsNullOrEmpty(ValueExpression))
                {
                    _valueExpression = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(ValueExpression);
                }
                if (_valueExpression != null)
                {
                    try
                    {
                        var value = _expressionEvaluator.Evaluate(_valueExpression);
                        // The evaluated value goes through this class's formatting rather than the
                        // wrapped box's, so no auto-numbering path is prefixed here.
                        return FormatValue(value);
                    }
                    catch (Exception)
                    {
                        // if anything goes wrong with expression, no sense to try again, just substitute with actual value
                    }
                }
                return _textBox.ContentValue;
            }
        }

        /// <summary>
        /// Strings are checked before null here. Formatting uses the formatting service with this
        /// proxy's Style, which includes any decorator changes; without the service, the value's
        /// ToString is used.
        /// </summary>
        private string FormatValue(object value)
        {
            if (value is string st)
                return st;
            if (value == null || value is System.DBNull)
                return "";
            if (value is GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantError variantError)
            {
                var textService = (ILocalizedTextService)GetService(typeof(ILocalizedTextService));
                return textService?.GetLocalizedText("ExpressionEvaluationErrorMessage") ?? "";
            }
            var formatter = GetService(typeof(GrapeCity.ActiveReports.Rendering.Components.Interfaces.IFormattingService)) as GrapeCity.ActiveReports.Rendering.Components.Interfaces.IFormattingService;
            if (formatter != null)
                return formatter.Format(value, Style);
            return value.ToString();
        }

        public Characteristics Characteristics => _textBox.Characteristics;

        public string ValueExpression => _textBox.ValueExpression;

        public IItemCollection<TabStop> TabStops => _textBox.TabStops;

        internal void DisableBackgroundImage()
        {
            // Both style setters create the decorator over the current style on first use, so
            // later changes add to the same decorator.
            if (_style == null)
                _style = new Core.Rendering.Internal.StyleDecorator(Style);
            _style.SuppressBackgroundImage();
        }

        internal void SetFontSizePoints(float emSize)
        {
            if (_style == null)
                _style = new Core.Rendering.Internal.StyleDecorator( Style);
            _style.SetFontSize(emSize);
        }

        /// <summary>
        /// Toggle and sort members forward only when the wrapped box implements the interface.
        /// Otherwise they report no toggle, collapsed, no sort and an empty action key, and Toggle
        /// or DoSort do nothing.
        /// </summary>
        bool IToggleController.IsToggle => (_textBox as IToggleController)?.IsToggle ?? false;

        bool IToggleController.IsExpanded => (_textBox as IToggleController)?.IsExpanded ?? false;

        void IToggleController.Toggle() => (_textBox as IToggleController)?.Toggle();

        /// <summary>
        /// Reports the wrapped box's initial state.
        /// </summary>
        bool IToggleController.InitialState => (_textBox as IToggleController)?.InitialState ?? false;

        string IToggleController.ActionKey => _textBox is IToggleController toggle ? toggle.ActionKey : string.Empty;

        string ISortingController.ActionKey => _textBox is ISortingController sorting ? sorting.ActionKey : string.Empty;

        bool ISortingController.CanSort => (_textBox as ISortingController)?.CanSort ?? false;

        SortState ISortingController.SortTargetState => (_textBox as ISortingController)?.SortTargetState ?? SortState.None;

        void ISortingControllerInternal.DoSort() => (_textBox as ISortingControllerInternal)?.DoSort();

        public IDataScopeInternal DataScope { get; private set; }

        public IReportItemProgram<GrapeCity.ActiveReports.PageReportModel.ReportItem> Program { get; private set; }

        public PageReportModel.ReportItem ReportItemDefinition => Program.Definition;

        /// <summary>
        /// The key is rebuilt on each read, using -1 as the scope id when there is no data scope.
        /// </summary>
        public ReportItemKey ReportItemKey => new ReportItemKey(DataScope?.Id ?? -1, ReportItemDefinition.Name, Program.RenderingContext.ReportInternalName);

        public bool RequiresRenderingServices => Program.RequiresRenderingServices;
    }
}
