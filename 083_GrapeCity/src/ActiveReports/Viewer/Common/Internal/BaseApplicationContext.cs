using System;
using System.Threading;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	using DocumentFormat = GrapeCity.Viewer.Common.DocumentFormat;

	/// <summary>
	/// The services a viewer needs, for one viewer model (written from its callers: WindowsApplicationContext
	/// and the view models). Reports are created on the captured UI context with the model as their consumer;
	/// a document's renderer comes from the factory its DocumentRendererAttribute names.
	/// </summary>
	public abstract class BaseApplicationContext : IApplicationContext
	{
		private readonly ViewerModel _model;

		protected BaseApplicationContext(ViewerModel model, IServiceContainer container)
		{
			_model = model ?? throw new ArgumentNullException(nameof(model));
			ServiceContainer = container ?? throw new ArgumentNullException(nameof(container));
			// A context made without CreateViewerContext (the print helpers' own) takes the making thread's.
			CaptureUiContext();
		}

		public IServiceContainer ServiceContainer { get; }

		public SynchronizationContext Context { get; private set; }

		/// <summary>
		/// Takes the calling thread's context; a thread without one gets a plain context (callbacks then run
		/// on pool threads).
		/// </summary>
		public void CaptureUiContext()
		{
			Context = UiContextCapture.Capture() ?? new SynchronizationContext();
		}

		public ReportModelBase CreateReport(DocumentFormat format)
		{
			switch (format)
			{
				case DocumentFormat.Rdlx:
				case DocumentFormat.RdlxSnapshot:
					return new RdlReport(Context, _model);
				case DocumentFormat.Rdf:
					return new RdfDocumentReport(Context, _model);
				case DocumentFormat.Rpx:
					return new RpxReport(Context, _model);
				default:
					throw new ArgumentOutOfRangeException(nameof(format));
			}
		}

		public IDocumentRenderer CreateRenderer(DocumentModel document) => GetFactory(document).Create(this, document);

		public IDocumentRenderer CreateRenderer(DocumentModel document, DeviceKind device) => GetFactory(document).Create(this, document, device);

		private static IDocumentRendererFactory GetFactory(DocumentModel document)
		{
			var attribute = document == null ? null
				: (DocumentRendererAttribute)Attribute.GetCustomAttribute(document.GetType(), typeof(DocumentRendererAttribute), true);
			return attribute?.RendererType == null
				? new NullRenderer.Factory()
				: (IDocumentRendererFactory)Activator.CreateInstance(attribute.RendererType, true);
		}
	}
}
