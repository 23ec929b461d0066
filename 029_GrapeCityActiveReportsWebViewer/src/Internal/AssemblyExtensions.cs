/*
 * Opens an embedded resource by its exact name first. Only when that returns null does it scan the
 * resource names for one equal ignoring case, returning null if none matches.
 */
using System.IO;
using System.Linq;
using System.Reflection;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    internal static class AssemblyExtensions
    {
        public static Stream GetManifestResourceStreamIgnoreCase(this Assembly assembly, string name)
        {
            var stream = assembly.GetManifestResourceStream(name);
            if (stream != null)
            {
                return stream;
            }
            var anyName = assembly.GetManifestResourceNames().FirstOrDefault(e => e.Equals(name, System.StringComparison.InvariantCultureIgnoreCase));
            return anyName != null ? assembly.GetManifestResourceStream(anyName) : null;
        }
    }
}
