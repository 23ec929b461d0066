/*
 * Presents a Chart definition as an IChart for the designer preview. Name, size, palette and
 * layout flags are read from the definition, while label, bookmark, tool tip and custom palette
 * entries are evaluated with an expression evaluator. Hidden and NoRows are fixed at false, and
 * initialization and clicks do nothing. Culture, Fork, GetValue and Invoke forward to a stored
 * evaluation context, while EvaluationContext and GetService ask the service provider on each
 * call.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    using IHeaderFooter = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV.IHeaderFooterOption;
    using Chart = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Design;
    using System.Globalization;
    using System.Linq;
    using GrapeCity.ActiveReports.Core.Rendering;
    using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
    using GrapeCity.ActiveReports.Design.Win.Internal;
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.ActiveReports.Extensibility.Rendering;
    using Extensibility.Rendering.Components;
    using GrapeCity.ActiveReports.Layout;

    class ChartComponent : IChart
    {
        private readonly Chart _chart;
        private readonly IServiceProvider _services;
        private IExpressionEvaluatorService _expressionEvaluatorService;
        private IEvaluationContext _evaluationContext;

        public IExpressionEvaluatorService ExpressionEvaluatorService => _expressionEvaluatorService;

        /// <summary>
        /// Forwards every lookup to the service provider held by the component.
        /// </summary>
        public object GetService(Type serviceType)
        {
            return _services.GetService(serviceType);
        }
        /// <summary>
        /// Resolves the context from the service provider on each read, separately from the
        /// _evaluationContext field that Culture, Fork, GetValue and Invoke use.
        /// </summary>
        public IEvaluationContext EvaluationContext => _services.GetService(typeof(IEvaluationContext)) as IEvaluationContext;
        public IEnumerable<IRenderComponent> RenderComponents { get; }
        public string Label => DesignerHelpers.Evaluate<string>(_expressionEvaluatorService, _chart.Label);

        /// <summary>
        /// Does nothing, because the component keeps no data scope or rendering context.
        /// </summary>
        public void Initialize(IDataScope dataScope, IPropertyBag renderingContext)
        {
        }

        public ChangeResult OnClick(IReportItem clickedItem, int x, int y, string id, MouseButton mouseButton)
        {
            // A click in the designer never changes the chart, so every click reports no change.
            return ChangeResult.None;
        }

        public string Name => _chart.Name;
        public string DataElementName => _chart.DataElementName;

        public Extensibility.Rendering.Components.DataElementOutput DataElementOutput { get; }

        public Length Top { get; }

        public Length Left { get; }

        public Length Width => _chart.Width;

        public Length Height => _chart.Height;

        public string Bookmark => DesignerHelpers.Evaluate<string>(_expressionEvaluatorService, _chart.Bookmark);

        public string ToolTip => DesignerHelpers.Evaluate<string>(_expressionEvaluatorService, _chart.ToolTip);

        public int ZIndex { get; }

        public IStyle Style { get; }

        public bool Hidden
        {
            get
            {
                return false;
            }
        }

        public IAction Action { get; }

        public string ToggleItem { get; }

        public bool IsDynamicallyHidden { get; }

        public string StyleName { get; }

        public TargetDeviceKind TargetDevice { get; }

        public bool KeepTogether => _chart.KeepTogether;

        public string OverflowName => _chart.OverflowName;

        public bool NewSection { get; }

        public bool PageBreakAtStart { get; }

        public bool PageBreakAtEnd { get; }

        public EndSection EndSection { get; }

        public string DataSetName { get; }

        public string NoRowsMessage { get; }

        public bool NoRows
        {
            get
            {
                return false;
            }
        }

        public ITextBox NoRowsTextBox { get; }

        public IHeaderFooter Footer { get; }

        public IHeaderFooter Header { get; }

        public ChartPalette Palette => _chart.Palette;

        /// <summary>
        /// Falls back to a one-entry palette of the default color when the chart, its custom
        /// palette or the evaluator is null. Otherwise each entry is evaluated in order, and a null
        /// result is replaced by the default color. For example, three entries whose second one
        /// evaluates to null give the first value, then the default, then the third value.
        /// </summary>
        public string[] CustomPalette =>
            _chart?.CustomPalette == null || _expressionEvaluatorService == null
                ? new string[] { ColorExpressionDesigner.DefaultPaletteColor }
                : _chart.CustomPalette
                    .Select(x => _expressionEvaluatorService.Evaluate(x)?.ToString() ?? ColorExpressionDesigner.DefaultPaletteColor)
                    .ToArray();

        public IPlotArea PlotArea { get; }

        public IItemCollection<IPlot> Plots { get; }

        /// <summary>
        /// Implemented explicitly, so the action map can be reached only through an IChart
        /// reference.
        /// </summary>
        IDictionary<string, IAction> IChart.Actions { get; }

        public CultureInfo Culture => _evaluationContext.Culture;

        /// <summary>
        /// Forks the stored context, not the one the service provider returns.
        /// </summary>
        public IEvaluationContext Fork(Core.Rendering.RenderingContext renderingContext)
        {
            return _evaluationContext.Fork(renderingContext);
        }

        public object GetValue(string nameExpression)
        {
            return _evaluationContext.GetValue(nameExpression);
        }

        public object Invoke(string nameExpression, object[] arguments)
        {
            return _evaluationContext.Invoke(nameExpression, arguments);
        }
    }
}
