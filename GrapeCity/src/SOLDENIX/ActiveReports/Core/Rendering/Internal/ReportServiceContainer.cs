/*
 * Provides services for rendering one report by combining three sources. An inner container holds
 * local registrations, an optional parent provider answers anything missing locally, and the
 * rendered report is attached later through SetReport. Construction registers the container
 * itself, plus a layout engine factory when the parent has none. SetReport adds services derived
 * from the report only where none is registered yet. Lookups try the report types first, then
 * local services, then the parent.
 */
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Text;
using System;

#nullable enable
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	sealed class ReportServiceContainer : IServiceContainer
	{
		private readonly ServiceContainer _services;
		private RenderedReport? _report;
		private readonly IServiceProvider? _parent;

		internal ReportServiceContainer(IServiceProvider? parent)
		{
			_services = new ServiceContainer();
			_parent = parent;
			if (_services.GetService(typeof(IServiceContainer)) == null)
			{
				_services.AddService(typeof(IServiceContainer), _services);
			}

			if (_services.GetService(typeof(ILayoutEngineFactory)) == null)
			{
				// A local factory is created only when the parent supplies none. If the parent has
				// one, GetService reaches it through the parent fallback.
				object? layoutFactory = _parent?.GetService(typeof(ILayoutEngineFactory));
				if (layoutFactory == null)
				{
					layoutFactory = new LayoutEngineFactory();
					_services.AddService(typeof(ILayoutEngineFactory), layoutFactory);
				}
			}
		}

		/// <summary>
		/// Passing null detaches the report but keeps every service already added. Because each
		/// registration is skipped when a service exists, a second report reuses the first report's
		/// services.
		/// </summary>
		public void SetReport(RenderedReport? report)
		{
			_report = report;
			if (_report == null)
			{
				return;
			}

			if (_services.GetService(typeof(ITextLayoutService)) == null)
			{
				// The same instance, built with the report culture, serves as the text layout
				// service and, unless one is already registered, as the formatting service.
				TextLayoutService textLayoutService = new TextLayoutService(_report.Culture);
				_services.AddService(typeof(ITextLayoutService), textLayoutService);
				if (_services.GetService(typeof(IFormattingService)) == null)
				{
					_services.AddService(typeof(IFormattingService), textLayoutService);
				}
			}

			if (_services.GetService(typeof(ResourceLocator)) == null)
			{
				_services.AddService(typeof(ResourceLocator), _report.ResourceLocator);
			}

			if (_services.GetService(typeof(ITheme)) == null)
			{
				_services.AddService(typeof(ITheme), _report.ThemeService);
			}

			if (_services.GetService(typeof(IPageInformationService)) == null)
			{
				PageInfoService service = new PageInfoService((IReport)_report);
				_services.AddService(typeof(IPageInformationService), service);
			}

			if (_services.GetService(typeof(IImageLocatorService)) == null)
			{
				// The null-forgiving operator assumes the report supplies an image converter
				// service.
				IImageConverterService service = (IImageConverterService)_report.GetService(typeof(IImageConverterService))!;
				ImageLocatorService imageLocatorService = new ImageLocatorService(_report.ResourceLocator, service, _report.Definition);
				_services.AddService(typeof(IImageLocatorService), imageLocatorService);
			}
		}

		#region IServiceContainer Members

		public void AddService(Type serviceType, object serviceInstance)
		{
			_services.AddService(serviceType, serviceInstance);
		}

		public void RemoveService(Type serviceType)
		{
			_services.RemoveService(serviceType);
		}

		#endregion

		#region IServiceProvider Members

		/// <summary>
		/// RenderedReport and Report resolve only while a report is attached; Report maps to the
		/// report's Definition.
		/// </summary>
		public object? GetService(Type serviceType)
		{
			if (_report != null && typeof(RenderedReport) == serviceType)
			{
				return _report;
			}

			if (_report != null && typeof(Report) == serviceType)
			{
				return _report.Definition;
			}

			// Local registrations shadow the parent's, so the parent is asked only when no local
			// service matches.
			object? result = _services.GetService(serviceType);
			if (result != null)
			{
				return result;
			}

			return _parent?.GetService(serviceType);
		}

		#endregion
	}
}
#nullable disable
