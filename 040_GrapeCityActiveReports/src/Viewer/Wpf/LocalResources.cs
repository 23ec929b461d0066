using GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Viewer.Wpf
{
  /// <summary>
  /// Resource class that can be an object data source. Provides easy access to
  /// embedded resources.
  /// </summary>
  public sealed class LocalResources
  {
    private static readonly WpfResources _resources;
    /// <summary>
    /// The resource manager is injected once when the type is first used, before any instance hands
    /// out the shared resources.
    /// </summary>
    static LocalResources()
    {
      _resources = new WpfResources();
      EmbeddedResourceManager.InjectTo(typeof(WpfResources));
    }
    /// <summary>
    /// Creates new local resources instance.
    /// </summary>
    public LocalResources()
    {
    }
    /// <summary>
    /// Returns <see cref="WpfResources"/> object.
    /// </summary>
    public WpfResources Resources
    {
      // Every instance returns the same shared resources object.
      get { return _resources; }
    }
  }

}
