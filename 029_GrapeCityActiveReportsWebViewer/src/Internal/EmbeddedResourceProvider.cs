/*
 * Serves files from an assembly's embedded resources, turning a file name into a manifest resource
 * name by adding an optional dotted prefix.
 */
using System;
using System.IO;
using System.Reflection;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    internal sealed class EmbeddedResourceProvider : IFileStore
    {
        private readonly Assembly assembly;
        private readonly string prefix;

        public EmbeddedResourceProvider(Assembly assembly, string prefix)
        {
            this.assembly = assembly;
            this.prefix = prefix;
        }

        private string GetResourceName(string fileName)
        {
            // For example, prefix "Reports" and file "Sales.rdlx" give "Reports.Sales.rdlx"; an
            // empty or null prefix uses the file name alone.
            return string.IsNullOrEmpty(prefix)
              ? "" + fileName
              : prefix + "." + fileName;
        }

        public Stream GetFileData(string fileName)
        {
            return AssemblyExtensions.GetManifestResourceStreamIgnoreCase(assembly, GetResourceName(fileName));
        }

        public bool FileExists(string fileName)
        {
            // Each manifest resource name is compared with exact, case-sensitive string equality.
            return Array.Exists(assembly.GetManifestResourceNames(), name => name == GetResourceName(fileName));
        }
    }
}
