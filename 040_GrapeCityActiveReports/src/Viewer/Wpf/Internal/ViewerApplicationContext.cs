/*
 * Supplies a ViewerModel with its services, report loaders and page renderers. CreateViewerContext
 * fills a service container and builds the context around it. CreateReport picks a report class by
 * document format. CreateRenderer finds a renderer factory through an attribute on the document's
 * type and wraps the factory's renderer in a DpiPageRenderer. Reports and renderers share the
 * lazily captured Context, so the thread that first reads it fixes which synchronization context
 * they all use.
 */
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using System;
using System.Linq;
using System.Threading;
using System.IO;

namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
    using DocumentFormat = GrapeCity.Viewer.Common.DocumentFormat;

    internal sealed class ViewerApplicationContext : IApplicationContext
    {
        private readonly ViewerModel _model;
        private SynchronizationContext _context;

        /// <summary>
        /// The model itself is registered as the IErrorHandler, so errors raised through the
        /// container reach the model alongside the copy, search and print services.
        /// </summary>
        public static ViewerApplicationContext CreateViewerContext(ViewerModel model)
        {
            var container = new ServiceContainer();
            container.AddService<ICopySelectionService>(new SelectionClipboardCopier());
            container.AddService<ISearchService>(new DocumentSearchService());
            container.AddService<IPrintService>(new PrintService());
            container.AddService<IErrorHandler>(model);
            return new ViewerApplicationContext(model, container);
        }
        
        public ViewerApplicationContext(ViewerModel model, IServiceContainer container)
        {
            _model = model;
            ServiceContainer = container;
        }

        /// <summary>
        /// Rdlx and RdlxSnapshot both load as RdlReport. Any other format throws instead of
        /// returning null.
        /// </summary>
        public ReportModelBase CreateReport(DocumentFormat format)
        {
            ReportModelBase result;
            switch (format)
            {
                case DocumentFormat.Rdf:
                    result = new RdfDocumentReport(Context, _model);
                    break;
                case DocumentFormat.Rpx:
                    result = new RpxReport(Context, _model);
                    break;
                case DocumentFormat.Rdlx:
                case DocumentFormat.RdlxSnapshot:
                    result = new RdlReport(Context, _model);
                    break;
                default:
                    throw new NotSupportedException("Loader for this format is not supported");
            }
            return result;
        }

        public IDocumentRenderer CreateRenderer(DocumentModel document)
        {
            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }

            // The lookup includes inherited attributes, so a document subclass uses its base
            // class's renderer unless it declares its own. If several are found, the first one is
            // used.
            var rendererAttribute = document.GetType()
                .GetCustomAttributes(typeof(DocumentRendererAttribute), true)
                .OfType<DocumentRendererAttribute>()
                .FirstOrDefault();

            IDocumentRenderer result = null;
            if (rendererAttribute != null)
            {
                // A new factory is created on every call, which needs a parameterless constructor.
                // A factory that returns null ends in the same NotSupportedException as a missing
                // attribute.
                result = ((IDocumentRendererFactory)Activator.CreateInstance(rendererAttribute.RendererType)).Create(this, document); 
            }
            if (result == null)
            {
                throw new NotSupportedException("Renderer for this format is not supported");
            }
            // The lambdas read CurrentPane and Report each time the wrapper calls them, so the
            // wrapper follows later pane switches and load-state changes.
            result = new DpiPageRenderer(result, () => _model.CurrentPane.ViewType, () => _model.Report.LoadState);
            return result;
        }

        /// <summary>
        /// This overload works like the one above but passes the target device to the factory.
        /// </summary>
        public IDocumentRenderer CreateRenderer(DocumentModel document, DeviceKind device)
        {
            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }

            var rendererAttribute = document.GetType()
                .GetCustomAttributes(typeof(DocumentRendererAttribute), true)
                .OfType<DocumentRendererAttribute>()
                .FirstOrDefault();

            IDocumentRenderer result = null;
            if (rendererAttribute != null)
            {
                result = ((IDocumentRendererFactory)Activator.CreateInstance(rendererAttribute.RendererType)).Create(this, document, device);
            }
            if (result == null)
            {
                throw new NotSupportedException("Renderer for this format is not supported");
            }
            result = new DpiPageRenderer(result, () => _model.CurrentPane.ViewType, () => _model.Report.LoadState);
            return result;
        }

        public IServiceContainer ServiceContainer { get; }

        /// <summary>
        /// On first read this caches SynchronizationContext.Current. Off a UI thread it falls back
        /// to a plain SynchronizationContext, which posts work to the thread pool. Later reads from
        /// any thread return that cached instance.
        /// </summary>
        public SynchronizationContext Context => _context ?? (_context = SynchronizationContext.Current ?? new SynchronizationContext());
    }
}
