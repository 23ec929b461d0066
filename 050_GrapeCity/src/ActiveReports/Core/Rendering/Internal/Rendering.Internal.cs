/*
 * Builds the service lookup used while rendering a report by layering a local container over an
 * optional caller-supplied provider. The constructor registers the container itself and, when the
 * caller offers no layout engine factory, a default one. SetReport then adds theme, resource, text
 * layout, formatting, page information and image locator services for the given report. Each is
 * added only if the container has none yet, and the caller's instance is preferred over a newly
 * built default. GetService answers the report and its definition directly, then asks the local
 * container, then the caller's provider.
 */
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Tools.Interop;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Lookups;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC;
using GrapeCity.ActiveReports.Images;
using GrapeCity.ActiveReports.Native;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.CrossTab;
using GrapeCity.ActiveReports.Rendering.DataSources;
using GrapeCity.ActiveReports.Rendering.Expressions.Interfaces;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Paging;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.ActiveReports.Rendering.Util;
using GrapeCity.ActiveReports.Rendering.Writer;
using GrapeCity.ActiveReports.Rendering.Writer.Interfaces;
using GrapeCity.ActiveReports.TextBoxNumber;
using GrapeCity.Enterprise.Data.Tools;
using GrapeCity.Enterprise.Data.Tools.Extensions;
using SrTools = GrapeCity.ActiveReports.Core.Rendering.Tools;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using rm = GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering.DataSources.Interfaces;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Resources;
using GrapeCity.ActiveReports.Rendering.Resources;
using GrapeCity.ActiveReports.Layout.Render;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Rendering.Streaming;
using GrapeCity.ActiveReports.Rendering.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering.Security;
using GrapeCity.ActiveReports.Rendering.Paging.Exceptions;
using GrapeCity.ActiveReports.Diagnostics;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{

    /// <summary>
    /// Services added through AddService go into the local container; lookups reach the caller's
    /// provider only when the local container returns null.
    /// </summary>
    internal sealed class ReportServiceContainer : 
        IServiceContainer, 
        IServiceProvider
    {
        /// <summary>
        /// Local registrations, checked before the caller's provider in GetService.
        /// </summary>
        private readonly SrTools.ServiceContainer _services;
        /// <summary>
        /// Current report; while it is null, GetService gives no special answer for RenderedReport
        /// or PageReportModel.Report requests.
        /// </summary>
        private RenderedReport _report;
        // Optional service provider that is passed from calling code. This service provider
        // always has priority over default services.
        // If it does not have service it is required, default service must be added to this service container.
        private readonly IServiceProvider _serviceProvider;
        internal ReportServiceContainer(IServiceProvider serviceProvider)
        {
            _services = new SrTools.ServiceContainer();
            _serviceProvider = serviceProvider;
            if (_services.GetService(typeof (IServiceContainer)) == null)
            {
                // Registers the inner container under IServiceContainer, so a request for that
                // type returns the inner container rather than this wrapper.
                _services.AddService(typeof (IServiceContainer), _services);
            }
            if (_services.GetService(typeof(ILayoutEngineFactory)) == null)
            {
                object layoutEngineFactory = _serviceProvider?.GetService(typeof(ILayoutEngineFactory));
                // A factory found in the caller's provider is not copied here; GetService still
                // reaches it through the fallback to _serviceProvider.
                if (layoutEngineFactory == null)
                {
                    layoutEngineFactory = new GrapeCity.ActiveReports.Layout.LayoutEngineFactory();
                    _services.AddService(typeof(ILayoutEngineFactory), layoutEngineFactory);
                }
            }
        }

        /// <summary>
        /// Must run before report-dependent services are needed, since they are built from the
        /// report's culture, resource locator and definition. Passing null only clears the report
        /// and leaves registered services in place. Existing registrations are never replaced, so a
        /// second call with another report keeps the first report's services.
        /// </summary>
        public void SetReport(RenderedReport report)
        {
            _report = report;
            if (_report == null)
            {
                return;
            }

            if (_services.GetService(typeof(rm.Themes.ITheme)) == null)
            {
                _services.AddService(typeof(rm.Themes.ITheme), _report.ThemeService);
            }
            if (_services.GetService(typeof(ResourceLocator)) == null)
            {
                _services.AddService(typeof(ResourceLocator), _report.ResourceLocator);
            }
            // Stays null when a text layout service is already registered, and then the formatting
            // fallback below builds its own TextLayoutService.
            object textLayoutService = null;
            if (_services.GetService(typeof(ITextLayoutService)) == null)
            {
                textLayoutService = _serviceProvider?.GetService(typeof(ITextLayoutService)) ?? new TextLayoutService(_report.Culture);
                _services.AddService(typeof(ITextLayoutService), textLayoutService);
            }
            if (_services.GetService(typeof(GrapeCity.ActiveReports.Rendering.Components.Interfaces.IFormattingService)) == null)
            {
                // Falls back to the text layout service created just above, so one instance can
                // serve both interfaces.
                var formattingService = _serviceProvider?.GetService(typeof(GrapeCity.ActiveReports.Rendering.Components.Interfaces.IFormattingService))
                        ?? textLayoutService ?? new TextLayoutService(_report.Culture);
                _services.AddService(typeof(GrapeCity.ActiveReports.Rendering.Components.Interfaces.IFormattingService), formattingService);
            }
            if(_services.GetService(typeof(IPageInformationService)) == null)
            {
                var pageInfo = _serviceProvider?.GetService(typeof(IPageInformationService)) ?? new PageInformationService(_report);
                _services.AddService(typeof(IPageInformationService), pageInfo);
            }
            if (_services.GetService(typeof(IImageLocatorService)) == null)
            {
                IImageLocatorService createdLocator = null;
                // A locator built by the caller's factory wins over a ready-made locator in the
                // provider. If there is no factory or it returns null, the provider's locator is
                // used, then a default ImageLocatorService.
                IImageLocatorServiceFactory locatorFactory = (IImageLocatorServiceFactory)_serviceProvider?.GetService(typeof(IImageLocatorServiceFactory));
                if (locatorFactory != null)
                {
                    createdLocator = locatorFactory.CreateImageLocator(_report.ResourceLocator, (IImageConverterService)_report.GetService(typeof(IImageConverterService)), _report.Definition);
                }

                var imageLocator = createdLocator ?? _serviceProvider?.GetService(typeof(IImageLocatorService)) ??
                    new ImageLocatorService(_report.ResourceLocator, (IImageConverterService)_report.GetService(typeof(IImageConverterService)), _report.Definition);
                _services.AddService(typeof(IImageLocatorService), imageLocator);
            }
        }

        #region IServiceContainer impl.
        public void AddService(Type serviceType, object serviceInstance)
        {
            _services.AddService(serviceType, serviceInstance);
        }

        public void RemoveService(Type serviceType)
        {
            _services.RemoveService(serviceType);
        }

        public object GetService(Type serviceType)
        {
            // The report and its definition are answered before any registered service, so a
            // RenderedReport or PageReportModel.Report added through AddService is shadowed while
            // a report is set.
            if (_report != null && typeof(RenderedReport) == serviceType)
            {
                return _report;
            }
            if (_report != null && typeof(PageReportModel.Report) == serviceType)
            {
                return _report.Definition;
            }

            var service = _services.GetService(serviceType);
            if (service != null)
            {
                return service;
            }
            // Reached when the local container has no entry, including the layout engine factory
            // that the constructor left in the caller's provider.
            return _serviceProvider?.GetService(serviceType);
        }
        #endregion
    }

}
