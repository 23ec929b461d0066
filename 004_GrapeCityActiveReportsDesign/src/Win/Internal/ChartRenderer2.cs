/*
 * Builds a white-background bitmap preview of a chart from wizard settings. The constructor
 * prepares default fonts, text metrics and a service container for evaluating expressions. Setup
 * stores the chart model and may replace those services with ones from the caller's provider.
 * Render reads the chart's style node, derives a palette, builds a 4in-square preview chart from
 * the model stored by the last Setup call, and draws it inside the preview's margins.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using GrapeCity.ActiveReports.Rendering.RenderingTree;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI;
    using System;
    using System.Drawing;
    using System.Linq;
    using GrapeCity.ActiveReports.Core.Rendering;

    internal class ChartRenderer2 : RendererBase<ChartSetupOptions>
    {
        private const string BaseType = "Chart";

        private GrapeCity.ActiveReports.Drawing.ITextMetricsProvider _metricsProvider;

        private GrapeCity.ActiveReports.Drawing.Core.IFontsFactory _fontsFactory;

        private System.IServiceProvider _serviceProvider;

        private ChartDataRegion _chartModel;

        /// <summary>
        /// Design size given to the preview-chart builder; the chart is then drawn into the pixel
        /// area computed in Render.
        /// </summary>
        private static readonly GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize DefaultSize = new("4in", "4in");

        public ChartRenderer2(StyleCollection defaultStyle)
            : base(defaultStyle)
        {
            _fontsFactory = FontsFactoryProvider.Instance;
            // The text metrics break lines according to the global configuration.
            var config = GrapeCity.ActiveReports.Design.Tools.GlobalServicesExtensions.EnsureConfigurationManager(GlobalServices.Instance, null);
            _metricsProvider = new GrapeCity.ActiveReports.Drawing.Core.TextMetricsProvider(_fontsFactory, new GrapeCity.ActiveReports.Drawing.Core.TextMetricsProvider.TextSettings
            {
                LineBreaking = GrapeCity.ActiveReports.Configuration.SettingsExtensions.GetLineBreaking(config)
            });
            // These are fallback services, used when Setup receives no service provider.
            _serviceProvider = CreateServiceProvider();
        }

        public override void Setup(ChartSetupOptions options)
        {
            // The model is cast through object, so anything that is not a ChartDataRegion leaves
            // the field null.
            _chartModel = (object)options.Model as ChartDataRegion;
            // The caller's provider replaces the current one. Fonts and metrics are swapped only
            // when that provider supplies them; otherwise the earlier instances stay.
            if (options.ServiceProvider != null)
            {
                _serviceProvider = options.ServiceProvider;
                if (_serviceProvider.GetService(typeof(GrapeCity.ActiveReports.Drawing.Core.IFontsFactory)) is GrapeCity.ActiveReports.Drawing.Core.IFontsFactory fontsFactory)
                {
                    _fontsFactory = fontsFactory;
                }
                if (_serviceProvider.GetService(typeof(GrapeCity.ActiveReports.Drawing.ITextMetricsProvider)) is GrapeCity.ActiveReports.Drawing.ITextMetricsProvider textMetricsProvider)
                {
                    _metricsProvider = textMetricsProvider;
                }
            }
        }

        public override Bitmap Render(StyleTree? styleTree)
        {
            StyleNode? node = null;
            // The tree and the "Chart" node may both be missing; node then stays null, so the
            // palette and style value passed on are null too.
            styleTree?.TryFindNode(BaseType, out node);
            var palette = GetPalette(node);
            IChart preview = new ChartComponent(WizardReportBinder.BuildPreviewChart(_chartModel, node?.Value, palette, DefaultSize), _serviceProvider);
            var width = PreviewSize.Width;
            var height = PreviewSize.Height;
            var res = new Bitmap(width, height);
            using (var graphics = Graphics.FromImage(res))
            {
                graphics.Clear(Color.White);
                // The area is inset by DefaultMargin on every side: a 200x150 preview with a
                // margin of 10 gives a 180x130 area starting at (10,10).
                var renderingArea = new Rectangle(
                    DefaultMargin,
                    DefaultMargin,
                    width - DefaultMargin * 2,
                    height - DefaultMargin * 2);
                // The chart is rendered to its own bitmap, copied at the area's origin and then
                // disposed; only res is returned to the caller.
                var (bitmap, _) = ChartBodyGlyph.RenderChartToBitmap(
                    preview,
                    renderingArea,
                    _metricsProvider,
                    _fontsFactory,
                    ScaleFactor,
                    Color.White);
                graphics.DrawImage(bitmap, renderingArea.Location);
                graphics.Flush();
                bitmap.Dispose();
            }

            return res;
        }

        /// <summary>
        /// Returns the evaluated colors of the node's ChartStyleNode children, sorted by each
        /// child's Color property. With no such colors it returns the first child's DefaultPalette,
        /// which is null when there is no node.
        /// </summary>
        private static string[]? GetPalette(StyleNode? chartNode)
        {
            var basePalette = (chartNode?.Children.FirstOrDefault(i => i is ChartStyleNode) as ChartStyleNode)?.DefaultPalette;
            var values = chartNode?
                .Children
                .Where(n => n is ChartStyleNode)
                .OrderBy(n => (n as ChartStyleNode)!.Color)
                .Select(n => n.GetEvaluatedValue().Color)
                .ToArray();
            if (values == null || values.Length == 0)
            {
                return basePalette;
            }
            return values;
        }

        /// <summary>
        /// Registers an evaluation context built over a new empty report, together with its
        /// evaluator, so chart expressions can be evaluated without a real report.
        /// </summary>
        private static System.IServiceProvider CreateServiceProvider()
        {
            var container = new System.ComponentModel.Design.ServiceContainer();
            var evalContext = GrapeCity.ActiveReports.Rendering.RenderingTree.ExpressionContextBuilder.Build(
                new GrapeCity.ActiveReports.PageReportModel.Report(),
                null,
                new GrapeCity.ActiveReports.DefaultResourceLocator(),
                new GrapeCity.ActiveReports.Core.Rendering.ReportInformationService(null),
                null);

            var expressionEvaluatorService = GrapeCity.ActiveReports.Core.Rendering.ReportEval.MakeEvaluator(evalContext);

            container.AddService(typeof(IEvaluationContext), evalContext);
            container.AddService(typeof(IExpressionEvaluatorService), expressionEvaluatorService);
            return container;
        }
    }
}
