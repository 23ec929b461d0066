using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Tools
{
  /// <summary>
  /// Represents a dependency injection container
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public interface IDIContainer
  {
    /// <summary>
    /// Retrieves a required service of the given type from the container.
    /// </summary>
    /// <typeparam name="T">The type of the service to retrieve.</typeparam>
    /// <returns>The requested service.</returns>
    T GetRequiredService<T>() where T : class;
  }
}
