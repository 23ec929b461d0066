/*
 * Draws a chart preview bitmap from the wizard's chart model and the "Chart" node of a style tree.
 * The constructor prepares a design-time font factory, a text metrics provider using the
 * configured line breaking, and a service container holding an expression context and evaluator
 * built from an empty report. Setup then takes the model from the options. When the options carry
 * a service provider, Setup uses it instead of the container and takes fonts and metrics from it
 * wherever it offers them. Render builds a 4in by 4in preview chart and draws it, inset by a
 * margin, onto a white bitmap of PreviewSize.
 */
using System;
using System.Linq;
using System.ComponentModel.Design;
using System.Drawing;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing;
using Bitmap = System.Drawing.Bitmap;
using Color = System.Drawing.Color;
using Rectangle = System.Drawing.Rectangle;
using StyleValues = GrapeCity.ActiveReports.Design.Win.Internal.StyleValueSet;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors
{
	internal class ChartPreviewRenderer : ConfigurablePreviewRenderer<WizardPreviewOptions>
	{
		private const string BaseType = "Chart";
		/// <summary>
		/// The chart is built at this design size and then drawn into the margin-inset preview
		/// rectangle.
		/// </summary>
		private static readonly DesignSize DefaultSize = new DesignSize("4in", "4in");
		private ITextMetricsProvider _metricsProvider;
		private IFontsFactory _fontsFactory;
		private IServiceProvider _serviceProvider;
		private ChartWizardModel _chartModel;

		public ChartPreviewRenderer(StyleValues defaultStyle) : base(defaultStyle)
		{
			_fontsFactory = DesignTimeFontFactory.Instance;
			var config = GlobalServices.Instance.EnsureConfigurationManager();
			_metricsProvider = new TextMetricsProvider(_fontsFactory, new TextMetricsProvider.TextSettings
			{
				LineBreaking = config.GetLineBreaking()
			});
			_serviceProvider = CreateServiceProvider();
		}

		public override void Setup(WizardPreviewOptions options)
		{
			// _chartModel stays null until Setup runs, and it is null when the options' model is
			// not a ChartWizardModel.
			_chartModel = options.Model as ChartWizardModel;
			if (options.ServiceProvider != null)
			{
				_serviceProvider = options.ServiceProvider;
				if (_serviceProvider.GetService(typeof(IFontsFactory)) is IFontsFactory fontFactory)
				{
					_fontsFactory = fontFactory;
				}
				if (_serviceProvider.GetService(typeof(ITextMetricsProvider)) is ITextMetricsProvider metricProvider)
				{
					_metricsProvider = metricProvider;
				}
			}
		}

		public override Bitmap Render(StyleTree styleTree)
		{
			IStyleNode chartNode = null;
			// A null tree or a missing "Chart" node leaves chartNode null, so the style and
			// palette passed to BuildPreviewChart are null.
			styleTree?.TryFindNode(BaseType, out chartNode);
			var style = chartNode?.Value;
			var palette = GetPalette(chartNode);
			var chart = new ChartComponent(DataBindingProcessor.BuildPreviewChart(_chartModel, style, palette, DefaultSize), _serviceProvider);

			var width = PreviewSize.Width;
			var height = PreviewSize.Height;
			var svgWidth = width;
			var svgHeight = height;
			var bitmap = new Bitmap(width, height);
			using (var graphics = Graphics.FromImage(bitmap))
			{
				graphics.Clear(Color.White);

				// The margin is taken off each side. For example, where Scaling.Scale leaves
				// values unchanged, a 290 by 290 preview with an 8-pixel margin gives the
				// rectangle (8, 8, 274, 274).
				var rect = new Rectangle(DefaultMargin, DefaultMargin, svgWidth - DefaultMargin * 2, svgHeight - DefaultMargin * 2);

				// The chart is rendered into a separate bitmap, copied at the rectangle's location
				// and then disposed. The white background matches the cleared preview.
				var (chartImage, _) = ChartBodyGlyph.RenderChartToBitmap(chart, rect, _metricsProvider, _fontsFactory, ScaleFactor, Color.White);
				graphics.DrawImage(chartImage, rect.Location);
				graphics.Flush();
				chartImage.Dispose();
			}

			return bitmap;
		}

		/// <summary>
		/// Colour children are ordered by their Color value and mapped to their evaluated colours.
		/// A null chart node yields null.
		/// </summary>
		private static string[] GetPalette(IStyleNode chartNode)
		{
			var colorNode = chartNode?.Children.FirstOrDefault(i => i is IColorNode) as IColorNode;
			var defaultPalette = colorNode?.DefaultPalette;
			var palette = chartNode?.Children
				.Where(n => n is IColorNode)
				.OrderBy(n => (n as IColorNode).Color)
				.Select(n => n.GetEvaluatedValue().Color)
				.ToArray();

			return palette?.Length == 0 ? defaultPalette : palette;
		}

		/// <summary>
		/// The default evaluation context is built over a new, empty Report, so chart expressions
		/// can be evaluated without the user's report.
		/// </summary>
		private static IServiceProvider CreateServiceProvider()
		{
			var container = new ServiceContainer();
			var context = GrapeCity.ActiveReports.Rendering.RenderingTree.ExpressionContextBuilder.Build(new PageReportModel.Report(), null, new DefaultResourceLocator(), new GrapeCity.ActiveReports.Core.Rendering.ReportInformationService(null), null);
			var evaluatorService = GrapeCity.ActiveReports.Core.Rendering.ReportEval.MakeEvaluator(context);
			container.AddService(typeof(GrapeCity.ActiveReports.Core.Rendering.IEvaluationContext), context);
			container.AddService(typeof(GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService), evaluatorService);
			return container;
		}
	}
}
