/*
 * Opens a stream over a resource embedded in this assembly, named relative to a fixed prefix; a
 * missing resource raises ArgumentOutOfRangeException instead of returning null.
 */
using System;
using System.IO;
using System.Reflection;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal class EmbeddedResourceLoader
    {
        static readonly Assembly Assembly = typeof(EmbeddedResourceLoader).Assembly;
        private static string Prefix = "GrapeCity.ActiveReports.Rdl";

        public static Stream GetStream(string resourceRelativeName)
        {
            return Assembly.GetManifestResourceStream(Prefix + "." + resourceRelativeName) ??
                   throw new ArgumentOutOfRangeException("resourceRelativeName", "Embedded resource not found: " + Prefix + "." + resourceRelativeName);
        }
    }
}
