/*
 * Builds a 3-inch column chart with one plot named "plot1" and an X and a Y axis bound to it, then
 * renders it once on a background task onto an off-screen 300x300 bitmap whose graphics use twip
 * units. Nothing from the render is kept: the bitmap and graphics are disposed when the task ends,
 * and any exception inside the task is caught and ignored. The nested DesignSite gives the chart
 * component its services through GetService. Those are an evaluation context and an expression
 * evaluator built over two stub services, plus the text layout service that is also passed to the
 * renderer.
 */
using GraphicsUnitConverter = GrapeCity.ActiveReports.Design.Win.Internal.GraphicsDrawingExtensions;
using ChartRenderer = GrapeCity.ActiveReports.Rendering.Components.DV.ChartRenderer;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class ChartThumbnailGenerator
    {
        public static void Initialize()
        {
            // Initialize returns at once; the chart is built and drawn on a thread-pool thread.
            Task.Run(() =>
            {
                try
                {
                    var chart = new Chart();
                    chart.Name = "Chart";
                    chart.Width = "3in";
                    chart.Height = "3in";
                    chart.Plots.Add(new Plot() { Name = "plot1" });
                    // Both axes refer to the plot by the name string "plot1", so it must match the
                    // Name given to the plot above.
                    chart.PlotArea.Axes.Add(new Axis() { Type = AxisType.X, Plots = new Collection<string>() { "plot1" } });
                    chart.PlotArea.Axes.Add(new Axis() { Type = AxisType.Y, Plots = new Collection<string>() { "plot1" } });
                    // The first plot and the first X and Y axes found are the ones just added, so
                    // the column template is applied to exactly these three objects.
                    TemplateManager.ApplyTemplate(chart, chart.Plots.FirstOrDefault(), chart.PlotArea.Axes.FirstOrDefault(a => a.Type == AxisType.X), chart.PlotArea.Axes.FirstOrDefault(a => a.Type == AxisType.Y), DdrDesigner.Designers.DvChart.DvChartTemplateType.Column, null);

                    // Starts in pixels, matching the bitmap size, and is converted to twips below.
                    var rectangle = new Rectangle(0, 0, 300, 300);
                    using (var bitmap = new Bitmap(300, 300, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
                    {
                        using (var graphics = Graphics.FromImage(bitmap))
                        {
                            // We should use unit type = [Twip]
                            GraphicsUnitConverter.TwipsUnit(graphics);

                            var settings = GlobalServices.Instance.EnsureConfigurationManager();
                            var canvas = GraphicsCanvasFactory.Create(graphics, FontsFactoryProvider.Instance, new GraphicsCanvasFactory.CanvasSettings
                            {
                                LineBreaking = settings.GetLineBreaking(),
                                FontHinting = settings.IsTrueTypeFontHinting() ? GrapeCity.ActiveReports.Core.Document.Drawing.GcGdi.FontHinting.TrueType : GrapeCity.ActiveReports.Core.Document.Drawing.GcGdi.FontHinting.Default
                            });
                            // Twips per pixel is 1440 twips per inch divided by dots per inch; at
                            // 96 DPI the scale is 15, so the 300-pixel sides become 4500 twips.
                            float scaleX = 1440f / graphics.DpiX;
                            float scaleY = 1440f / graphics.DpiY;

                            // The rectangle must be in twips because the graphics were switched to
                            // twip units above; the int cast drops any fraction.
                            rectangle.Width = (int)(rectangle.Width * scaleX);
                            rectangle.Height = (int)(rectangle.Height * scaleY);

                            var tmp = new TextMetricsProvider(FontsFactoryProvider.Instance,
                                new TextMetricsProvider.TextSettings { LineBreaking = settings.GetLineBreaking() });

                            // Text layout follows the chart style's Language, read as a string.
                            var textLayoutService = new TextLayoutService((string)chart.Style.Language);
                            ChartRenderer.Render(new ChartComponent(chart, new DesignSite(textLayoutService)), tmp, canvas, null, new RectangleF(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height), textLayoutService);
                        }
                    }
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// Minimal ISite whose only working member is GetService; it answers for three service
        /// types.
        /// </summary>
        private class DesignSite : ISite
        {
            private readonly IEvaluationContext _evaluationContext;
            private readonly IExpressionEvaluatorService _expressionEvaluatorService;
            private readonly ITextLayoutService _textLayoutService;

            public DesignSite(ITextLayoutService textLayoutService)
            {
                // The evaluator is made from this context, so both share the stub report and page
                // services.
                _evaluationContext = ReportEval.MakeContext(new ReportInformationService2(), new PageInformationStub(), null, null);
                _expressionEvaluatorService = ReportEval.MakeEvaluator(_evaluationContext);
                _textLayoutService = textLayoutService;
            }

            public object GetService(Type service)
            {
                if (service == typeof(IEvaluationContext))
                    return _evaluationContext;
                if (service == typeof(IExpressionEvaluatorService))
                    return _expressionEvaluatorService;
                if (service == typeof(ITextLayoutService))
                    return _textLayoutService;

                // Any other requested service type gets null.
                return null;
            }

            #region ISite
            /// <summary>
            /// These auto-properties are never assigned, so Component, Container and Name stay null
            /// and DesignMode stays false.
            /// </summary>
            public IComponent Component { get; }
            public IContainer Container { get; }
            public bool DesignMode { get; }
            public string Name { get; set; }
            #endregion
        }

        /// <summary>
        /// Every property keeps its default: ExecutionTime is DateTime.MinValue unless set, and the
        /// strings are null.
        /// </summary>
        private class ReportInformationService2 : IReportInformationService
        {
            public DateTime ExecutionTime { get; set; }
            public string UserID { get; }
            public string Language { get; }
            public string ReportFolder { get; }
            public string ReportName { get; }
        }

        /// <summary>
        /// Each page query returns PageInfoResult.Invalid, whatever is asked.
        /// </summary>
        private class PageInformationStub : IPageInformationService
        {
            public PageInfoResult GetPageNumber() => PageInfoResult.Invalid;
            public PageInfoResult GetPageCount() => PageInfoResult.Invalid;
            public PageInfoResult GetReportItemsOnCurrentPage(string data) => PageInfoResult.Invalid;
            public PageInfoResult GetPageNumberInSection() => PageInfoResult.Invalid;
            public PageInfoResult GetPageCountInSection() => PageInfoResult.Invalid;
            public PageInfoResult GetCumulativePageNumber() => PageInfoResult.Invalid;
            public PageInfoResult GetCumulativePageCount() => PageInfoResult.Invalid;
        }
    }
}
