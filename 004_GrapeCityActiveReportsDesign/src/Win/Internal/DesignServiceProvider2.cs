/*
 * Supplies rendering, text layout, configuration and expression evaluation services to the
 * designer from a table of factory delegates keyed by service type. Each request runs the matching
 * factory, so some entries return shared instances and others build a new object on every call.
 * The base provider is only consulted for the report, a resource locator and page information. It
 * is never used as a fallback for unknown types. The text layout service is created once and
 * reused for both ITextLayoutService and IFormattingService.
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
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class DesignServiceProvider2 : IServiceProvider
	{
		private delegate object ServiceFactoryDelegate();

		/// <summary>
		/// Lookup is by exact Type key, so asking for a base or derived interface of a registered
		/// type finds nothing.
		/// </summary>
		private readonly Dictionary<Type, ServiceFactoryDelegate> _services;
		private readonly IServiceProvider _baseProvider;
		/// <summary>
		/// Cached on the first text layout or formatting request. Its culture is fixed at that
		/// point, so later culture changes are not picked up.
		/// </summary>
		private TextLayoutService _textLayoutService;

		public DesignServiceProvider2(IServiceProvider baseProvider)
		{
			_services = new Dictionary<Type, ServiceFactoryDelegate>();
			// Substituting the empty provider keeps every later _baseProvider.GetService call free
			// of null checks.
			_baseProvider = baseProvider ?? NullServiceProvider.Instance;
			_services.Add(typeof(IGraphicsRenderer), () => GraphicalRenderer.Instance);
			_services.Add(typeof(ITextRenderer), () => TextRenderer.Instance);
			_services.Add(typeof(IImageLocatorService), () => new ImageLocatorService(
				ServiceProviderExtension.GetService<ResourceLocator>(_baseProvider) ?? new DefaultResourceLocator(),
				ImageConverterService.InstanceExport,
				(GrapeCity.ActiveReports.PageReportModel.Report)null));
			_services.Add(typeof(IConfigurationManager), () => GlobalServicesExtensions.EnsureConfigurationManager(GlobalServices.Instance, null));
			_services.Add(typeof(ITextLayoutService), GetTextLayoutService);
			_services.Add(typeof(IFormattingService), GetTextLayoutService);
			_services.Add(typeof(IExpressionEvaluatorService), GetExpressionEvaluator);
		}

		public object GetService(Type serviceType)
		{
			if (serviceType == null)
				throw new ArgumentNullException(nameof(serviceType));

			ServiceFactoryDelegate factory;
			// A type with no registered factory returns null, even if the base provider could
			// supply it.
			if (_services.TryGetValue(serviceType, out factory))
				return factory();
			return null;
		}

		private object GetTextLayoutService()
		{
			if (_textLayoutService is null)
			{
				var report = _baseProvider.GetService(typeof(IReport)) as IReport;
				var currentCulture = CultureInfo.CurrentCulture;
				// The report culture wins when there is a report and it has one; otherwise the
				// thread's current culture is used.
				var culture = report == null ? currentCulture : report.Culture ?? currentCulture;
				_textLayoutService = new TextLayoutService(culture);
			}
			return _textLayoutService;
		}

		private IExpressionEvaluatorService GetExpressionEvaluator()
		{
			// A new evaluator is built on each request, reading the report and its expression
			// services at that moment.
			var report = _baseProvider.GetService(typeof(IReport)) as IReport;
			var services = GetExpressionServices(report);
			var reportInformation = ServiceProviderExtension.GetService<IReportInformationService>(services);
			var pageInformation = ServiceProviderExtension.GetService<IPageInformationService>(services);
			var parameters = ServiceProviderExtension.GetService<Parameters>(services);
			return ReportEval.MakeEvaluator((IExpressionContext)ReportEval.MakeContext(
				reportInformation,
				pageInformation,
				(IReadOnlyDictionary<string, object>)null,
				new Lazy<Parameters>(() => parameters)));
		}

		private IServiceProvider GetExpressionServices(IReport report)
		{
			var builder = new ExpressionServicesBuilder();
			IServiceContainer services = builder.GetExpressionServices(report);
			// A page information service from the base provider replaces the one in the built
			// container; without one, a default built from the report is registered.
			var pageInformation = _baseProvider.GetService(typeof(IPageInformationService)) as IPageInformationService
				?? new DefaultPageInformationService(report);
			services.AddService(typeof(IPageInformationService), pageInformation);
			return services;
		}

		/// <summary>
		/// Answers page queries with fixed values when no real paging exists. Number and count both
		/// equal the start page, so StartPageNumber 5 reads as page 5 of 5. Section and cumulative
		/// queries return the same values.
		/// </summary>
		internal sealed class DefaultPageInformationService : IPageInformationService
		{
			private readonly int _startPageNumber;

			public DefaultPageInformationService(IReport report)
			{
				// A null report falls back to page 1.
				_startPageNumber = report != null ? report.StartPageNumber : 1;
			}

			public PageInfoResult GetPageNumber()
			{
				return new PageInfoResult(_startPageNumber, PageInfoStatus.Valid, true);
			}

			public PageInfoResult GetPageCount()
			{
				return new PageInfoResult(_startPageNumber, PageInfoStatus.Valid, true);
			}

			public PageInfoResult GetReportItemsOnCurrentPage(string name)
			{
				return PageInfoResult.Invalid;
			}

			public PageInfoResult GetPageNumberInSection()
			{
				return GetPageNumber();
			}

			public PageInfoResult GetPageCountInSection()
			{
				return GetPageCount();
			}

			public PageInfoResult GetCumulativePageNumber()
			{
				return GetPageNumber();
			}

			public PageInfoResult GetCumulativePageCount()
			{
				return GetPageCount();
			}
		}

		/// <summary>
		/// Singleton provider that returns null for every request.
		/// </summary>
		private sealed class NullServiceProvider : IServiceProvider
		{
			public static readonly NullServiceProvider Instance = new NullServiceProvider();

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
