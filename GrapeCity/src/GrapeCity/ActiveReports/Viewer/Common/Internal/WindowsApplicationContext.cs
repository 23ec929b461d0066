/*
 * Builds a Windows viewer context from the model and a new ServiceContainer2 holding the
 * copy-selection, search, print, print-dialog-owner and error-handler services.
 */
namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
  using GrapeCity.Viewer.Common;
  using GrapeCity.Viewer.Common.Model;
  using GrapeCity.ActiveReports.Viewer.Common.Internal;

  public sealed class WindowsApplicationContext : BaseApplicationContext
  {
    public WindowsApplicationContext(ViewerModel model, IServiceContainer container)
      : base(model, container)
    {
    }
    public static WindowsApplicationContext CreateViewerContext(ViewerModel model)
    {
      var container = new ServiceContainer2();
      container.AddService<ICopySelectionService>(new CopySelectionService());
      container.AddService<ISearchService>(new DocumentSearchService());
      container.AddService<IPrintService>(new PrintService());
      container.AddService<IPrintDialogOwner>(new ViewerService());
      // The model instance itself is registered as the IErrorHandler.
      container.AddService<IErrorHandler>(model);
      var context = new WindowsApplicationContext(model, container);
      return context;
    }
  }
}
