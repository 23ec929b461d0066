/*
 * Presents a chart definition as an IChart report item and also serves as an IEvaluationContext.
 * Name, size, palette, keep-together and overflow values read through to the wrapped chart. Label,
 * bookmark, tooltip and custom palette colours are evaluated through the expression evaluator
 * service. GetService and the EvaluationContext property go to the injected service provider.
 * Culture, Fork, GetValue and Invoke forward to the stored evaluation context field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.RenderComponent;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using Chart = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;
using EndSections = GrapeCity.ActiveReports.Layout.EndSection;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal class ChartComponent : IChart, IEvaluationContext
    {
        private readonly Chart _chart;
        private readonly IServiceProvider _services;
        private IExpressionEvaluatorService _expressionEvaluatorService;
        /// <summary>
        /// The IEvaluationContext members at the end of the class forward to this field rather than
        /// to the EvaluationContext property.
        /// </summary>
        private IEvaluationContext _evaluationContext;

        public IExpressionEvaluatorService ExpressionEvaluatorService => this._expressionEvaluatorService;

        public object GetService(Type serviceType)
        {
            return _services.GetService(serviceType);
        }

        public IEvaluationContext EvaluationContext
        {
            // The service is looked up from the provider on each read, so the result follows
            // whatever the provider returns at that moment.
            get
            {
                return this._services.GetService(typeof(IEvaluationContext)) as IEvaluationContext;
            }
        }

        public IEnumerable<IRenderComponent> RenderComponents { get; }
        public string Label => this._expressionEvaluatorService.Evaluate<string>(this._chart.Label);
        /// <summary>
        /// Does nothing, so no data scope or property bag is kept.
        /// </summary>
        public void Initialize(IDataScope dataContext, IPropertyBag properties)
        {
        }

        /// <summary>
        /// Clicks are ignored; every call reports ChangeResult.None.
        /// </summary>
        public ChangeResult OnClick(IReportItem reportItem, int xPosition, int yPosition, string imageMapId, MouseButton button)
        {
            return ChangeResult.None;
        }


        #region IReportItedalteVik

        public string Name => this._chart.Name;
        public string DataElementName => this._chart.DataElementName;
        public DataElementOutput DataElementOutput { get; }
        public Length Top { get; }
        public Length Left { get; }
        public Length Width => this._chart.Width;
        public Length Height => this._chart.Height;
        public string Bookmark => this._expressionEvaluatorService.Evaluate<string>(this._chart.Bookmark);
        public string ToolTip => this._expressionEvaluatorService.Evaluate<string>(this._chart.ToolTip);
        public int ZIndex { get; }
        public IStyle Style { get; }
        /// <summary>
        /// Fixed to false, so the chart is never treated as hidden here.
        /// </summary>
        public bool Hidden => false;
        public IAction Action { get; }
        public string ToggleItem { get; }
        public bool IsDynamicallyHidden { get; }
        public string StyleName { get; }
        public TargetDeviceKind TargetDevice { get; }

        #endregion

        #region IDataRegion

        public bool KeepTogether => _chart.KeepTogether;
        public string OverflowName => _chart.OverflowName;
        public bool NewSection { get; }
        public bool PageBreakAtStart { get; }
        public bool PageBreakAtEnd { get; }
        public EndSections EndSection { get; }
        public string DataSetName { get; }

        #endregion

        #region IDataRegion

        public string NoRowsMessage { get; }
        /// <summary>
        /// Fixed to false, so the no-rows state never applies here.
        /// </summary>
        public bool NoRows => false;
        public ITextBox NoRowsTextBox { get; }

        #endregion

        #region IChart

        public IHeaderFooter Footer { get; }
        public IHeaderFooter Header { get; }
        public ChartPalette Palette => _chart.Palette;

        public string[] CustomPalette
        {
            get
            {
                // The default palette colour stands in for any entry that cannot be evaluated.
                var color = ColorExpressionDesigner.DefaultPaletteColor;
                // With no chart, no custom palette or no evaluator, the result is a single-entry
                // array holding the default colour rather than an empty array.
                if (_chart?.CustomPalette == null || _expressionEvaluatorService == null)
                {
                    return new[] { color };
                }

                // Each entry is evaluated, and a VariantError or null becomes the default colour,
                // so the output keeps one colour per input entry in order. For example, three
                // entries whose second fails give first, default, third.
                return _chart.CustomPalette.Select(p =>
                {
                    var cl = _expressionEvaluatorService.Evaluate(p);
                    if (!(cl is VariantError) && cl != null)
                    {
                        return cl.ToString();
                    }

                    return color;
                }).ToArray();
            }
        }

        public IPlotArea PlotArea { get; }
        public IItemCollection<IPlot> Plots { get; }
        IDictionary<string, IAction> IChart.Actions { get; }

        #endregion

        #region IExpressionContext

        public System.Globalization.CultureInfo Culture => _evaluationContext.Culture;

        public IEvaluationContext Fork(RenderingContext renderingContext)
        {
            return _evaluationContext.Fork(renderingContext);
        }

        public object GetValue(string name)
        {
            return _evaluationContext.GetValue(name);
        }

        public object Invoke(string name, object[] args)
        {
            return this._evaluationContext.Invoke(name, args);
        }

        #endregion
    }
}
