/*
 * Finds an embedded assembly resource by name, first exactly, then ignoring case.
 */
namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
  using System.IO;
  using System.Linq;
  using System.Reflection;

  internal static class ResourceExtensions
  {
    public static Stream GetManifestResourceStreamIgnoreCase(this Assembly assembly, string name)
    {
      var stream = assembly.GetManifestResourceStream(name);
      if (stream != null)
        return stream;
      // Scans every resource name with an invariant-culture, case-insensitive comparison and takes
      // the first match; returns null if none matches.
      var names = assembly.GetManifestResourceNames()
        .FirstOrDefault(e => e.Equals(name, System.StringComparison.InvariantCultureIgnoreCase));
      if (names != null)
        return assembly.GetManifestResourceStream(names);

      return null;
    }
  }
}
