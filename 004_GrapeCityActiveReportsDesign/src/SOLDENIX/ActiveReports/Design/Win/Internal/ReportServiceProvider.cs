/*
 * Supplies rendering, layout, formatting, configuration and expression services to designer code.
 * A table built in the constructor maps each service type to a factory. GetService runs the
 * matching factory on every call, so sharing depends on the factory: renderers are singletons, the
 * text layout service is cached, and image locators and expression evaluators are built anew.
 * Factories query the wrapped provider for the report, resource locator and page information.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.ActiveReports.ReportsCore.Tools;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed partial class ReportServiceProvider : IServiceProvider
	{
		public ReportServiceProvider(IServiceProvider serviceProvider)
		{
			// A null provider is replaced by the empty one, so the factories can query
			// _baseProvider without null checks.
			_baseProvider = serviceProvider ?? NullServiceProvider.Instance;
			_services = new Dictionary<Type, ServiceFactory>();

			_services.Add(typeof(IGraphicsRenderer), () => GraphicalRenderer.Instance);
			_services.Add(typeof(ITextRenderer), () => TextRenderer.Instance);
			// A new locator is built on each request; DefaultResourceLocator is used when the
			// wrapped provider has no ResourceLocator.
			_services.Add(typeof(IImageLocatorService), () => new ImageLocatorService(
				_baseProvider.GetService<ResourceLocator>() ?? new DefaultResourceLocator(), ImageConverterService.Instance, (Report)null));
			_services.Add(typeof(IConfigurationManager), () => GlobalServices.Instance.EnsureConfigurationManager(null));
			// Both keys use the same getter, so layout and formatting requests receive one cached
			// instance.
			_services.Add(typeof(ITextLayoutService), GetTextLayoutService);
			_services.Add(typeof(IFormattingService), GetTextLayoutService);
			_services.Add(typeof(IExpressionEvaluatorService), GetExpressionEvaluator);
		}

		public object GetService(Type serviceType)
		{
			if (serviceType == null)
				throw new ArgumentNullException(nameof(serviceType));

			// Types absent from the table yield null; the wrapped provider is not asked directly.
			if (_services.TryGetValue(serviceType, out var getter))
				return getter();
			return null;
		}

		object GetTextLayoutService()
		{
			// The service is created once. Its culture is read at that first request, from the
			// report or, with no IReport, from the current culture, so later culture changes are
			// not picked up.
			if (_textLayoutService == null)
			{
				var report = _baseProvider.GetService(typeof(IReport)) as IReport;
				var culture = report?.Culture ?? System.Globalization.CultureInfo.CurrentCulture;

				_textLayoutService = new TextLayoutService(culture);
			}

			return _textLayoutService;
		}

		IExpressionEvaluatorService GetExpressionEvaluator()
		{
			// A new evaluator is built on each call; the report lookup may give null and is passed
			// on as it is.
			var report = _baseProvider.GetService(typeof(IReport)) as IReport;
			var expressionServices = GetExpressionServices(report);
			var infoService = expressionServices.GetService<IReportInformationService>();
			var pageService = expressionServices.GetService<IPageInformationService>();
			var parameters = expressionServices.GetService<Parameters>();

			// The parameters are fetched before the Lazy is built, so the Lazy only hands back
			// that value.
			var expressionContext = ReportEval.MakeContext(infoService, pageService, null, new Lazy<Parameters>(() => parameters));
			var expressionEval = ReportEval.MakeEvaluator(expressionContext);

			return expressionEval;
		}

		IServiceProvider GetExpressionServices(IReport report)
		{
			var serviceManager = new ExpressionServiceFactory();
			var services = serviceManager.GetExpressionServices(report);

			// A page information service from the wrapped provider takes precedence; otherwise one
			// based on the report's start page is registered.
			var pageInfoService = (_baseProvider.GetService(typeof(IPageInformationService)) as IPageInformationService) ??
			                      new DefaultPageInformationService(report);
			services.AddService(typeof(IPageInformationService), pageInfoService);
			return services;
		}

		object GetImageService()
		{
			return new ImageLocatorService(
				_baseProvider.GetService<ResourceLocator>() ?? new DefaultResourceLocator(), ImageConverterService.Instance, (Report)null);
		}


		internal sealed partial class DefaultPageInformationService : IPageInformationService
		{
			public DefaultPageInformationService(IReport report)
			{
				// Falls back to page 1 when there is no report.
				_startPageNumber = report?.StartPageNumber ?? 1;
			}

			/// <summary>
			/// Page number and count both return the start page number, with a status saying the
			/// value is known only after layout; the section and cumulative variants delegate to
			/// them.
			/// </summary>
			public PageInfoResult GetPageNumber() => new PageInfoResult(_startPageNumber, PageInfoStatus.ValueAvailableAfterLayoutComplete, true);

			public PageInfoResult GetPageCount() => new PageInfoResult(_startPageNumber, PageInfoStatus.ValueAvailableAfterLayoutComplete, true);

			public PageInfoResult GetReportItemsOnCurrentPage(string name) => PageInfoResult.Invalid;

			public PageInfoResult GetPageNumberInSection() => GetPageNumber();

			public PageInfoResult GetPageCountInSection() => GetPageCount();

			public PageInfoResult GetCumulativePageNumber() => GetPageNumber();

			public PageInfoResult GetCumulativePageCount() => GetPageCount();
		}

		private sealed partial class NullServiceProvider : IServiceProvider
		{
			/// <summary>
			/// The static constructor creates the one instance, and the private constructor blocks
			/// any other.
			/// </summary>
			static NullServiceProvider()
			{
				Instance = new NullServiceProvider();
			}

			private NullServiceProvider()
			{
			}

			public object GetService(Type serviceType)
			{
				return null;
			}
		}

	}
}
