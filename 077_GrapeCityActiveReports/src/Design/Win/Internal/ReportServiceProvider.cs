/*
 * Serves rendering services from a fixed table of factories keyed by type, and consults the
 * wrapped provider only inside those factories. Graphics and text renderers are shared instances.
 * The text layout service is built once with the report culture and cached, while the image
 * locator and expression evaluator are made anew on each request. The evaluator draws report info
 * and parameters from ExpressionServiceFactory, and page numbers from the wrapped provider or a
 * fallback PageInfoService.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Text;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class ReportServiceProvider : IServiceProvider
	{
		private readonly IServiceProvider _baseProvider;
		/// <summary>
		/// Each factory runs on every lookup, so any caching has to happen inside the factory.
		/// </summary>
		private readonly Dictionary<Type, ServiceFactory> _services = new Dictionary<Type, ServiceFactory>();
		/// <summary>
		/// Set on the first text layout or formatting request; the culture in place at that moment
		/// sticks for the provider's lifetime.
		/// </summary>
		private ITextLayoutService _textLayoutService;

		public ReportServiceProvider(IServiceProvider baseProvider)
		{
			// Substituting an empty provider lets the factories call it without null checks.
			_baseProvider = baseProvider ?? NullServiceProvider.Instance;
			_services.Add(typeof(IGraphicsRenderer), () => GraphicalRenderer.Instance);
			_services.Add(typeof(ITextRenderer), () => TextRenderer.Instance);
			// Falls back to a default resource locator when the wrapped provider has none.
			_services.Add(typeof(IImageLocatorService), () => new ImageLocatorService(_baseProvider.GetService<ResourceLocator>() 
                ?? new DefaultResourceLocator(), ImageConverterService.InstanceExport, null));
			_services.Add(typeof(IConfigurationManager), () => GlobalServices.Instance.EnsureConfigurationManager());
			_services.Add(typeof(ITextLayoutService), GetTextLayoutService);
			// Both keys return the same cached object.
			_services.Add(typeof(IFormattingService), GetTextLayoutService);
			_services.Add(typeof(IExpressionEvaluatorService), GetExpressionEvaluator);
		}

		public object GetService(Type serviceType)
		{
			if (serviceType == null)
				throw new ArgumentNullException(nameof(serviceType));
			if (_services.TryGetValue(serviceType, out var factory))
				return factory();
			// Types outside the table yield null; the wrapped provider is not asked directly.
			return null;
		}

		private object GetTextLayoutService()
		{
			if (_textLayoutService == null)
			{
				var report = _baseProvider.GetService(typeof(IReport)) as IReport;
				var currentCulture = CultureInfo.CurrentCulture;
				// Without a report, or when the report has no culture, the current thread culture
				// is used.
				var culture = report?.Culture ?? currentCulture;
				_textLayoutService = new TextLayoutService(culture);
			}
			return _textLayoutService;
		}

		private IExpressionEvaluatorService GetExpressionEvaluator()
		{

			var report = _baseProvider.GetService(typeof(IReport)) as IReport;
			var sp = GetExpressionServices(report);
			var rinfo = sp.GetService<IReportInformationService>();
			var portions = sp.GetService<IPageInformationService>();
			var parameters = sp.GetService<Parameters>();
			// A fresh evaluator is built on each request from whatever services the report exposes
			// at that moment.
			return ReportEval.MakeEvaluator(ReportEval.MakeContext(rinfo, portions, null, new Lazy<Parameters>(() => parameters)));
		}

		private IServiceProvider GetExpressionServices(IReport report)
		{
			var utils = new ExpressionServiceFactory();
			var result = utils.GetExpressionServices(report);
			// A page information service from the wrapped provider takes priority; otherwise
			// PageInfoService supplies fixed values.
			var pageInfo = _baseProvider.GetService(typeof(IPageInformationService)) as IPageInformationService
						   ?? new PageInfoService(report);
			result.AddService(typeof(IPageInformationService), pageInfo);
			return result;
		}

		/// <summary>
		/// Reports the start page number (1 with no report) as both page number and page count,
		/// always valid. Per-page item lookups are invalid, and section and cumulative values reuse
		/// the same numbers.
		/// </summary>
		internal sealed class PageInfoService : IPageInformationService
		{
			private readonly int _startPageNumber;

			public PageInfoService(IReport report)
			{
				_startPageNumber = report?.StartPageNumber ?? 1;
			}

			public PageInfoResult GetPageNumber() => new(_startPageNumber, PageInfoStatus.Valid, true);

			public PageInfoResult GetPageCount() => new(_startPageNumber, PageInfoStatus.Valid, true);

			public PageInfoResult GetReportItemsOnCurrentPage(string name) => PageInfoResult.Invalid;

			public PageInfoResult GetPageNumberInSection() => GetPageNumber();

			public PageInfoResult GetPageCountInSection() => GetPageCount();

			public PageInfoResult GetCumulativePageNumber() => GetPageNumber();

			public PageInfoResult GetCumulativePageCount() => GetPageCount();
		}

		private sealed class NullServiceProvider : IServiceProvider
		{
			public static readonly IServiceProvider Instance = new NullServiceProvider();

			private NullServiceProvider() { }

			public object GetService(Type serviceType) => default;
		}

		/// <summary>
		/// Parameterless factory type; the method groups registered in the constructor convert to
		/// it.
		/// </summary>
		private delegate object ServiceFactory();
	}
}
