/*
 * Renders a preview bitmap of a chart styled by the Chart node of a style tree. The constructor
 * sets up a default font factory, text metrics that follow the configured line breaking, and a
 * service container with an expression evaluator for an empty page report; Setup stores the chart
 * settings and may replace those services from the caller's provider. Render collects a palette
 * from the node's color children, builds a preview chart model sized 4in by 4in, and draws it
 * inset by DefaultMargin into a PreviewSize bitmap.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.RenderingTree;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ChartRenderer2 : SetupRendererBase<ChartRenderSetup>
    {
        private const string BaseType = "Chart";

        /// <summary>
        /// Logical size given to the preview chart model; the pixel size of the image comes from
        /// PreviewSize.
        /// </summary>
        private static readonly DesignSize DefaultSize = new DesignSize("4in", "4in");

        private ITextMetricsProvider _metricsProvider;
        private Drawing.Core.IFontsFactory _fontsFactory;
        private IServiceProvider _serviceProvider;

        private ChartSettings _chartModel;

        public ChartRenderer2(StyleValueSet style) : base(style)
        {
            _fontsFactory = FontsFactoryProvider.Instance;
            
            var configurationManager = GlobalServices.Instance.EnsureConfigurationManager();
            _metricsProvider = new TextMetricsProvider(
                _fontsFactory,
                new TextMetricsProvider.TextSettings()
                {
                    LineBreaking = configurationManager.GetLineBreaking()
                });

            // Default services let expressions in the preview chart be evaluated even when Setup
            // supplies no provider.
            _serviceProvider = CreateServiceProvider();
        }

        public override void Setup(ChartRenderSetup props)
        {
            _chartModel = props.Model;

            // A supplied provider always replaces the default container, but the font factory and
            // metrics provider change only if that provider offers them.
            if (props.ServiceProvider != null)
            {
                _serviceProvider = props.ServiceProvider;

                if (_serviceProvider.GetService(typeof(Drawing.Core.IFontsFactory)) is Drawing.Core.IFontsFactory fontsFactory)
                {
                    _fontsFactory = fontsFactory;
                }

                if (_serviceProvider.GetService(typeof(ITextMetricsProvider)) is ITextMetricsProvider metricsProvider)
                {
                    _metricsProvider = metricsProvider;
                }
            }
        }

        public override Bitmap Render(StyleTree configuration)
        {
            IStyleNode node;
            // No tree or no Chart node returns null instead of a bitmap.
            if (configuration == null || !configuration.TryFindNode(BaseType, out node))
            {
                return null;
            }

            string[] palette = GetPalette(node);

            // Until Setup runs, _chartModel is null and is passed on as such.
            var chartModel = ReportItemBuilder.BuildPreviewChart(_chartModel, node.Value, palette, DefaultSize);

            IChart chart = new ChartComponent(chartModel, _serviceProvider);
            int width = PreviewSize.Width;
            int height = PreviewSize.Height;

            Bitmap bitmap = new Bitmap(width, height);

            using (var graphics = Graphics.FromImage(bitmap))
            {
                // Inset by DefaultMargin on every side; for example, at a DPI scale of 1 a 290×290
                // preview with an 8-pixel margin gives bounds at 8,8 of size 274×274.
                Rectangle bounds = new Rectangle(DefaultMargin, DefaultMargin, width - DefaultMargin * 2, height - DefaultMargin * 2);
                // Item1 of the returned tuple is the chart image; it is drawn at the bounds origin
                // and disposed here, while the outer bitmap goes to the caller.
                Bitmap chartBitmap = ChartBodyGlyph.RenderChartToBitmap(chart, bounds, _metricsProvider, _fontsFactory, ScaleFactor).Item1;

                graphics.DrawImage(chartBitmap, bounds.Location);
                graphics.Flush();
                chartBitmap.Dispose();
            }

            return bitmap;
        }

        private static string[] GetPalette(IStyleNode node)
        {
            // The default palette is taken from the first color child only.
            var defaultPalette = (node?.Children.FirstOrDefault(child => child is IColorNode) as IColorNode)?.DefaultPalette;
            
            // Color children are sorted by their Color key and mapped to their evaluated colors,
            // so palette order follows the keys, not tree order.
            var colors = node?.Children
                .Where(child => child is IColorNode)
                .OrderBy(child => (child as IColorNode).Color)
                .Select(child => child.GetEvaluatedValue().Color)
                .ToArray();

            if (colors.Length == 0)
            {
                return defaultPalette;
            }

            return colors;
        }

        /// <summary>
        /// Builds a container holding an evaluation context for a new empty page report and an
        /// expression evaluator made from it; these are the defaults handed to ChartComponent.
        /// </summary>
        private static IServiceProvider CreateServiceProvider()
        {
            var serviceContainer = new ServiceContainer();
            var evaluationContext = ExpressionContextBuilder.Build(new PageReportModel.Report(), null, new DefaultResourceLocator(), new ReportInformationService(null), null);

            var expressionEvaluatorService = ReportEval.MakeEvaluator(evaluationContext);

            serviceContainer.AddService(typeof(IEvaluationContext), evaluationContext);
            serviceContainer.AddService(typeof(IExpressionEvaluatorService), expressionEvaluatorService);

            return serviceContainer;
        }
    }
}
