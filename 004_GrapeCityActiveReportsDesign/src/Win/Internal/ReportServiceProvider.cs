/*
 * Serves rendering services to the designer through a fixed map from service type to factory.
 * Types not in the map return null and are not forwarded to the base provider. The base provider
 * is only consulted inside factories, for the resource locator, the report and page information.
 * The text layout service is created once and shared by two keys. An expression evaluator is built
 * fresh on each request from ExpressionServiceBuilder output plus page information.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.ActiveReports.ReportsCore.Tools;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using ImageLocatorService = GrapeCity.ActiveReports.Rendering.Image.ImageLocatorService;
	internal sealed class ReportServiceProvider : IServiceProvider
	{

		private delegate object ServiceFactory();
		private readonly IServiceProvider _baseProvider;
		private readonly Dictionary<Type, ServiceFactory> _services = new Dictionary<Type, ServiceFactory>();
		private ITextLayoutService _textLayoutService;

		public ReportServiceProvider(IServiceProvider baseProvider)
		{
			// A null base provider is swapped for a null-object, so the factories can query it
			// without checks.
			_baseProvider = baseProvider ?? NullServiceProvider.Instance;

			_services.Add(typeof(IGraphicsRenderer), () => GrapeCity.ActiveReports.Rendering.GraphicalRenderer.Instance);
			_services.Add(typeof(ITextRenderer), () => GrapeCity.ActiveReports.Rendering.TextRenderer.Instance);
			// A new image locator is built on each request, using the base provider's
			// ResourceLocator or a DefaultResourceLocator.
			_services.Add(typeof(IImageLocatorService), () =>
				new ImageLocatorService(_baseProvider.GetService<GrapeCity.ActiveReports.ResourceLocator>() ?? new DefaultResourceLocator(), ImageConverterService.InstanceExport, null));
			_services.Add(typeof(IConfigurationManager), () => GlobalServices.Instance.EnsureConfigurationManager(null));
			// The same factory is registered under two keys, so requests for either type return
			// the one cached TextLayoutService.
			_services.Add(typeof(ITextLayoutService), GetTextLayoutService);
			_services.Add(typeof(IFormattingService), GetTextLayoutService);
			_services.Add(typeof(IExpressionEvaluatorService), GetExpressionEvaluator);
		}

		public object GetService(Type serviceType)
		{
			if (serviceType == null)
				throw new ArgumentNullException(nameof(serviceType));

			if (_services.TryGetValue(serviceType, out ServiceFactory createService))
			{
				return createService();
			}

			return null;
		}

		private object GetTextLayoutService()
		{
			// The culture is fixed at first creation: the report's Culture, or else the current
			// culture.
			if (null == _textLayoutService)
			{
				var report = _baseProvider.GetService(typeof(IReport)) as IReport;
				var defaultCulture = CultureInfo.CurrentCulture;
				var culture = report?.Culture ?? defaultCulture;

				_textLayoutService =
					new TextLayoutService(culture);
			}

			return _textLayoutService;
		}

		/// <summary>
		/// The Lazy only wraps parameters that were already fetched, and it yields null when the
		/// report supplied none.
		/// </summary>
		private IExpressionEvaluatorService GetExpressionEvaluator()
		{
			var report = _baseProvider.GetService(typeof(IReport)) as IReport;
			var expressionServices = GetExpressionServices(report);

			var reportInfo = expressionServices.GetService<IReportInformationService>();
			var pageInfo = expressionServices.GetService<IPageInformationService>();
			var parameters = expressionServices.GetService<Parameters>();

			return ReportEval.MakeEvaluator(ReportEval.MakeContext(reportInfo, pageInfo, null,
				new Lazy<Parameters>(() => parameters)));
		}

		private IServiceProvider GetExpressionServices(IReport report)
		{
			var reportServices = new ExpressionServiceBuilder();
			var services = reportServices.GetExpressionServices(report);

			// Page information from the base provider is preferred; otherwise a placeholder based
			// on the report's start page is used.
			var pageInfo = _baseProvider.GetService(typeof(IPageInformationService)) as IPageInformationService ??
				new PageInformationService(report);
			services.AddService(typeof(IPageInformationService), pageInfo);


			return services;
		}

		/// <summary>
		/// Design-time page information that reports the start page as both page number and page
		/// count. For example, StartPageNumber 5 reads as page 5 of 5, and a null report gives 1 of
		/// 1. Section and cumulative variants delegate to these, while items-on-page is always
		/// Invalid.
		/// </summary>
		internal sealed class PageInformationService : IPageInformationService
		{
			private readonly int _startPageNumber;

			public PageInformationService(IReport report)
			{
				_startPageNumber = report?.StartPageNumber ?? 1;
			}

			public PageInfoResult GetPageNumber()
			{
				return new PageInfoResult(_startPageNumber, PageInfoStatus.Valid, true);
			}
			public PageInfoResult GetPageCount()
			{
				return new PageInfoResult(_startPageNumber, PageInfoStatus.Valid, true);
			}
			public PageInfoResult GetReportItemsOnCurrentPage(string reportItemName)
			{
				return PageInfoResult.Invalid;
			}
			public PageInfoResult GetPageNumberInSection() { return GetPageNumber(); }
			public PageInfoResult GetPageCountInSection() { return GetPageCount(); }
			public PageInfoResult GetCumulativePageNumber() { return GetPageNumber(); }
			public PageInfoResult GetCumulativePageCount() { return GetPageCount(); }
		}

		/// <summary>
		/// A singleton provider that returns null for every type.
		/// </summary>
		private sealed class NullServiceProvider : IServiceProvider
		{
			private NullServiceProvider() { }
			public object GetService(Type serviceType)
			{
				return null;
			}

			public static readonly IServiceProvider Instance = new NullServiceProvider();
		}
	}

}
