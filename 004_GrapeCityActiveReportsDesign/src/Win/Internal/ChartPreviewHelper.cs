/*
 * Builds a minimal column chart definition and renders it once, on a thread-pool task, to an
 * off-screen 300 by 300 bitmap, which is then disposed. The chart gets one plot named plot1, an X
 * axis and a Y axis bound to that plot, and the column template. Rendering uses GDI+ graphics set
 * to twips, canvas and text settings read from the configuration manager, and a DesignSite whose
 * evaluator runs on stub report and page information. Initialize returns at once, and any
 * exception inside the task is caught and dropped, so callers get no result or error back.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using AxisType = GrapeCity.DataVisualization.Options.AxisType;
using Plot = GrapeCity.ActiveReports.PageReportModel.DV.Plot;
using ChartRenderer = GrapeCity.ActiveReports.Rendering.Components.DV.ChartRenderer;
using FontHinting = GrapeCity.ActiveReports.Core.Document.Drawing.GcGdi.FontHinting;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class ChartPreviewHelper
    {
        /// <summary>
        /// The Task is neither returned nor awaited, so the caller continues while the chart is
        /// built and rendered in the background.
        /// </summary>
        public static void Initialize()
        {
            Task.Run(() =>
            {
                try
                {
                    var chart = new GrapeCity.ActiveReports.PageReportModel.DV.Chart
                    {
                        Name = "Chart",
                        Width = "3in",
                        Height = "3in"
                    };
                    chart.Plots.Add(new Plot()
                    {
                        Name = "plot1"
                    });
                    var axisX = chart.CreateAxis();
                    axisX.Type = AxisType.X;
                    // Axes refer to plots by name, so this entry must match the Name given to the
                    // plot above.
                    axisX.Plots = new Collection<string>() { "plot1" };
                    chart.PlotArea.Axes.Add(axisX);
                    var axisY = chart.CreateAxis();
                    axisY.Type = AxisType.Y;
                    axisY.Plots = new Collection<string>() { "plot1" };
                    chart.PlotArea.Axes.Add(axisY);

                    // The X and Y axes are found by Type among the two axes just added, so neither
                    // lookup comes back null here; the plot is the only one in Plots.
                    TemplateManager.ApplyTemplate(chart, chart.Plots.FirstOrDefault(), chart.PlotArea.Axes.FirstOrDefault(a => a.Type == AxisType.X),
                        chart.PlotArea.Axes.FirstOrDefault(a => a.Type == AxisType.Y), DvChartTemplateType.Column);

                    // bounds starts in pixels and is converted to twips below; the bitmap itself
                    // keeps its 300 by 300 pixel size.
                    var bounds = new System.Drawing.Rectangle(0, 0, 300, 300);
                    var bmp = new System.Drawing.Bitmap(300, 300, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    try
                    {
                        using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
                        {
                            g.TwipsUnit();
                            var configurationManager = GlobalServices.Instance.EnsureConfigurationManager();
                            var canvas = GraphicsCanvasFactory.Create(g, FontsFactoryProvider.Instance, new GraphicsCanvasFactory.CanvasSettings()
                            {
                                LineBreaking = configurationManager.GetLineBreaking(),
                                FontHinting = configurationManager.IsTrueTypeFontHinting() ?
                                    FontHinting.TrueType : FontHinting.Default,
                            });
                            // Twips per pixel: an inch is 1440 twips, so at 96 DPI mx is 15 and
                            // the 300-pixel width becomes 4500 twips.
                            var mx = 1440.0f / g.DpiX;
                            var my = 1440.0f / g.DpiY;
                            bounds.Width = (int)(bounds.Width * mx);
                            bounds.Height = (int)(bounds.Height * my);
                            var textMetricsProvider = new TextMetricsProvider(FontsFactoryProvider.Instance,
                                new TextMetricsProvider.TextSettings()
                                {
                                    LineBreaking = configurationManager.GetLineBreaking()
                                });
                            // The same text layout service instance is handed both to DesignSite
                            // and to Render.
                            var textLayoutService = new TextLayoutService(chart.Style.Language);
                            // ChartComponent receives a DesignSite whose GetService answers for
                            // the evaluation context, the expression evaluator and the text layout
                            // service.
                            ChartRenderer.Render(new ChartComponent(chart, new DesignSite(textLayoutService)),
                                textMetricsProvider, canvas, null,
                                new System.Drawing.RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height),
                                textLayoutService);
                        }
                    }
                    finally
                    {
                        bmp?.Dispose();
                    }
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// Minimal ISite whose GetService answers for exactly three service types and returns null
        /// for every other type. Component, Container and DesignMode are never assigned, so they
        /// stay null or false.
        /// </summary>
        private class DesignSite : System.ComponentModel.ISite
        {
            private readonly IEvaluationContext _evaluationContext;
            private readonly IExpressionEvaluatorService _expressionEvaluatorService;
            private readonly ITextLayoutService _textLayoutService;

            public DesignSite(ITextLayoutService textLayoutService)
            {
                // The context is built on the stubs below, so page queries yield Invalid and the
                // report information fields keep their default values.
                _evaluationContext = ReportEval.MakeContext(new ReportInformationService(), new PageInformationService());
                _expressionEvaluatorService = ReportEval.MakeEvaluator(_evaluationContext);
                _textLayoutService = textLayoutService;
            }

            public object GetService(Type serviceType)
            {
                if (serviceType == typeof(IEvaluationContext))
                {
                    return _evaluationContext;
                }

                if (serviceType == typeof(IExpressionEvaluatorService))
                {
                    return _expressionEvaluatorService;
                }

                if (serviceType == typeof(ITextLayoutService))
                {
                    return _textLayoutService;
                }

                return null;
            }

            public System.ComponentModel.IComponent Component { get; }
            public System.ComponentModel.IContainer Container { get; }
            public bool DesignMode { get; }
            public string Name { get; set; }
        }

        /// <summary>
        /// Stub whose strings are all null and whose ExecutionTime is the default DateTime unless
        /// assigned; nothing in this file assigns it.
        /// </summary>
        private class ReportInformationService : IReportInformationService
        {
            public DateTime ExecutionTime { get; set; }
            public string UserID { get; }
            public string Language { get; }
            public string ReportFolder { get; }
            public string ReportName { get; }
        }

        /// <summary>
        /// Every page query returns PageInfoResult.Invalid, so expressions that use page numbers or
        /// counts get no page data in this preview.
        /// </summary>
        private class PageInformationService : IPageInformationService
        {
            public PageInfoResult GetPageNumber()
            {
                return PageInfoResult.Invalid;
            }

            public PageInfoResult GetPageCount()
            {
                return PageInfoResult.Invalid;
            }

            public PageInfoResult GetReportItemsOnCurrentPage(string reportItemName)
            {
                return PageInfoResult.Invalid;
            }

            public PageInfoResult GetPageNumberInSection()
            {
                return PageInfoResult.Invalid;
            }

            public PageInfoResult GetPageCountInSection()
            {
                return PageInfoResult.Invalid;
            }

            public PageInfoResult GetCumulativePageNumber()
            {
                return PageInfoResult.Invalid;
            }

            public PageInfoResult GetCumulativePageCount()
            {
                return PageInfoResult.Invalid;
            }
        }
    }
}
