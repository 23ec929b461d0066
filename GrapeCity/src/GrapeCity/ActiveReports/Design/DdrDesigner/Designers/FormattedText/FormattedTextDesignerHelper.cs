/*
 * Renders the formatted text item's HTML onto a designer surface. Render sets up a twip coordinate
 * space, fills the background and draws the design background image. It then evaluates the Html
 * custom property, lays it out through BuildContainingBlock and draws the resulting block through
 * a GDI+ render context. Layout failures are turned into a red error message block instead of
 * being thrown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.FormattedText;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using IServiceProvider = System.IServiceProvider;
using IWin32Window = System.Windows.Forms.IWin32Window;
using Style = GrapeCity.ActiveReports.PageReportModel.Style;
using GrapeCity.ActiveReports.Design.Resources;
using IFontsFactory = GrapeCity.ActiveReports.Drawing.Core.IFontsFactory;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FormattedText
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class FormattedTextDesignerHelper
	{
		private readonly CustomReportItem _formattedText;
		private readonly IServiceProvider _services;
		private readonly IExpressionEvaluatorService _expressionContext;

		public FormattedTextDesignerHelper(CustomReportItem formattedText, IServiceProvider services,
			IExpressionEvaluatorService expressionContext)
		{
			// Only the report item is checked. Services and the evaluator may be null: Render then
			// skips evaluation, and the block builder skips its service lookups.
			if (formattedText == null)
				throw new ArgumentNullException("reportItemDefinition", "FormattedTextDesignerHelper: reportItemDefinition is not specified");

			_formattedText = formattedText;
			_services = services;

			_expressionContext = expressionContext;
		}

		public void Render(Graphics graphics, IFontsFactory fontsFactory, ITextMetricsProvider metricsProvider, IRenderersFactory renderersFactory, SizeF size, Style style, DesignImage designImage, float scalingFactor)
		{
			if (graphics == null)
				throw new ArgumentNullException("graphics", "DesignerHelper: graphics is null");

			var state = graphics.Save();
			try
			{
				// One twentieth of a point is one twip, which matches sizes passed in twips; for
				// example, a 2-inch width arrives as 2880.
				graphics.PageScale = 0.05f;
				graphics.PageUnit = GraphicsUnit.Point;
				var bounds = new RectangleF(0, 0, size.Width, size.Height);
				
				var designStyle = new DesignStyle(style, _expressionContext);
				var c = designStyle.BackgroundColor.ToColor();
				// An empty color is treated as transparent, and any zero-alpha color skips the
				// fill.
				var backgroundColor = c.IsEmpty ? Color.Transparent : c;
				if (backgroundColor.A != 0)
				{
					using (var backgroundBrush = new SolidBrush(backgroundColor))
						graphics.FillRectangle(backgroundBrush, bounds);
				}
				// The design image is drawn with display units at scale 1, then the twip setup is
				// restored for the text.
				graphics.PageScale = 1;
				graphics.PageUnit = GraphicsUnit.Display;
				if (designImage != null)
				{
					designImage.Draw(graphics, metricsProvider, bounds, RectangleF.Empty, null);
				}
				graphics.PageScale = 0.05f;
				graphics.PageUnit = GraphicsUnit.Point;

				// The block is laid out at size divided by scalingFactor, and this transform
				// scales it back. For example, 2880 twips at factor 1.5 gives a 1920-wide layout
				// drawn 2880 wide.
				graphics.ScaleTransform(scalingFactor, scalingFactor);
				var html = _formattedText.CustomProperties["Html"]?.Value;
				// Blank HTML or the empty-string expression draws nothing beyond the background
				// and image.
				if (_formattedText != null && !string.IsNullOrWhiteSpace(html) && html != ExpressionInfo.EmptyString)
				{
					if (_expressionContext != null)
						html = Convert.ToString(_expressionContext.Evaluate(html),CultureInfo.CurrentCulture);
					var cb = FormattedTextDesignerHelper.BuildContainingBlock(_services, size, scalingFactor, html, fontsFactory);

					var config = GlobalServices.Instance.EnsureConfigurationManager();
					// Line breaking comes from the global configuration, the same setting
					// BuildContainingBlock uses for its metrics, so measurement and drawing break
					// lines alike.
					var configService = new { LineBreaking = SettingsExtensions.GetLineBreaking(config) };
					var renderingContext = new GraphicsRenderContext(TargetDevice.Instance, GraphicsCanvasFactory.Create(graphics, fontsFactory, new GraphicsCanvasFactory.CanvasSettings { LineBreaking = configService.LineBreaking }),
							metricsProvider, renderersFactory, null, null, true, true, true);

					cb?.Draw(renderingContext);
				}
			}
			finally
			{
				graphics.Restore(state);
			}
		}
		internal static IContainingBlock BuildContainingBlock(IServiceProvider services, SizeF graphicsBounds, float scalingFactor, string html, IFontsFactory fontsFactory)
		{
			// Escapes "<%" and "/%>" to entities so they are laid out as literal text instead of
			// being parsed as markup.
			html = html.Replace("<%", "&lt;%");
			html = html.Replace("/%>", "/%&gt;");
			var config = GlobalServices.Instance.EnsureConfigurationManager();
			var configService = new { LineBreaking = SettingsExtensions.GetLineBreaking(config) };
			var metricsProvider = new TextMetricsProvider(fontsFactory, new TextMetricsProvider.TextSettings { LineBreaking = configService.LineBreaking });
			// The layout size is divided by the scaling factor, matching the scale transform
			// applied in Render.
			return CreateInitialBlock(services, metricsProvider, new SizeF(graphicsBounds.Width / scalingFactor, graphicsBounds.Height / scalingFactor), html);
		}
		
		private static IContainingBlock CreateInitialBlock(IServiceProvider services, ITextMetricsProvider metricsProvider, SizeF size, string html)
		{
			var localSize = size;
			try
			{
				// Empty HTML yields null, which Render's null-conditional Draw call tolerates.
				if (string.IsNullOrEmpty(html))
					return null;
				var pageReport = services?.GetService(typeof(PageReport)) as PageReport;
				// An explicitly registered ResourceLocator takes precedence over the PageReport's
				// locator; both may be missing.
				var resourceLocator = services?.GetService(typeof(ResourceLocator)) as ResourceLocator ?? pageReport?.ResourceLocator;
				var locator = resourceLocator;
				var imageLocatorService = new GrapeCity.ActiveReports.Rendering.Image.ImageLocatorService(locator, ImageConverterService.InstanceExport, pageReport?.Report);
				var block = ContainingBlockFactory.Create(html, locator, metricsProvider, imageLocatorService, () => localSize);
				// A null block from the factory is shown as the body-not-found message.
				if (block == null)
				{
					return CreateErrorBlock(metricsProvider, localSize, "<html><body><span style='color:red'>" + CommonResources.HtmlBodyNodeNotFound + "</span></body></html>");
				}
				block.Measure(localSize);
				return block;
			}
			catch (FormattedTextException)
			{
				return CreateErrorBlock(metricsProvider, localSize, "<html><body><span style='color:red'>" + CommonResources.HtmlBodyNodeNotFound + "</span></body></html>");
			}
			catch (Exception e)
			{
				return CreateErrorBlock(metricsProvider, localSize, "<html><body><span style='color:red'>" + string.Format(CommonResources.InvalidHTML, e.Message) + "</span></body></html>");
			}
		}

		private static IContainingBlock CreateErrorBlock(ITextMetricsProvider metricsProvider, SizeF size, string errorMessage)
		{
			var localSize = size;
			// The error block is built without a resource locator or image service, since the
			// message holds only a styled span.
			var block = ContainingBlockFactory.Create(errorMessage, null, metricsProvider, null, () => localSize);
			block.Measure(localSize);
			return block;
		}

		/// <summary>
		/// Returns the same DeviceCapabilities(false, null) value for every feature the render
		/// context asks about.
		/// </summary>
		private sealed class TargetDevice : ITargetDevice
		{
			public static readonly ITargetDevice Instance = new TargetDevice();

			private TargetDevice()
			{
			}

			public DeviceCapabilities this[Features feature] => new DeviceCapabilities(false, null);
		}

	}
}
