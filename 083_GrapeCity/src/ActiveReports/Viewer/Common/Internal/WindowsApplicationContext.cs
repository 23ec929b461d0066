using System.Collections.Concurrent;
using System.ComponentModel;
using GrapeCity.ActiveReports.Export;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Implementation;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// The class contains services that a viewer requires to work.
	/// </summary>
	/// <remarks>This class is not intended for use by user code.</remarks>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class WindowsApplicationContext : BaseApplicationContext
	{
		public WindowsApplicationContext(ViewerModel model, IServiceContainer container) : base(model, container) {}

		/// <summary>
		/// Initializes an application context object instance for viewers.
		/// </summary>
		/// <param name="model">The viewer model.</param>
		/// <returns>Newly created instance of <see cref="WindowsApplicationContext"/> class.</returns>
		public static WindowsApplicationContext CreateViewerContext(ViewerModel model)
		{
			// Each context gets its own registry and new service instances. Nothing is shared
			// between contexts.
			var serviceContainer = new ServiceContainer2();
			serviceContainer.AddService<ICopySelectionService>(new CopySelectionService());
			serviceContainer.AddService<ISearchService>(new DocumentSearchService());
			serviceContainer.AddService<IPrintService>(new PrintService());
			serviceContainer.AddService<IPrintDialogOwner>(new ViewerService());
			// The model itself serves as the error handler, so errors reported through the
			// container reach the model.
			serviceContainer.AddService<IErrorHandler>(model);
			var appContext = new WindowsApplicationContext(model, serviceContainer);
			// Runs before the context is returned, so the capture happens on the thread that calls
			// CreateViewerContext.
			appContext.CaptureUiContext();
			return appContext;
		}
	}
}
