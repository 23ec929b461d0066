using System;
using System.IO;
using System.Reflection;

namespace GrapeCity.ActiveReports.Serializer
{
    // Shared policy for resolving designer assemblies from the VSIX
    // installation directory instead of relying on Visual Studio extension default deployment.
    internal static class VsixDependencyFilter
    {
        public const string InstallDirKey = "SOLDENIX.ActiveReports.VsixInstallDir";
        const string ArPrefix = "SOLDENIX.ActiveReports";

        // Whether the assembly must be loaded from the installation directory rather than from VS.
        public static bool ShouldLoadFromVsix(string simpleName)
        {
            if (string.IsNullOrEmpty(simpleName))
                return false;

            // Of the ActiveReports assemblies, only these components are loaded from the VSIX installation directory.
            bool arComponent = simpleName.Contains(".DataProviders.") ||
                               simpleName.EndsWith(".ExpressionInfo") || simpleName.EndsWith(".DataEngine") ||
                               simpleName.EndsWith(".Design.AI") || simpleName.EndsWith(".Design.AI.Reporting");
            if (simpleName.StartsWith(ArPrefix) && !arComponent)
                return false;

            // VS shell and the legacy ActiveReports assembly should not be replaced from VSIX.
            if (simpleName.Equals("GrapeCity.ActiveReports") || simpleName.StartsWith("Microsoft.VisualStudio"))
                return false;

            // Database engines and libraries loaded by data providers to connect to databases.
            return arComponent || (simpleName.StartsWith("MySqlConnector")
                                  || simpleName.StartsWith("Npgsql")
                                  || simpleName.StartsWith("DocumentFormat.OpenXml")
                                  || simpleName == "System.Numerics"
                                  || simpleName == "System.IO.Compression"
                                  || simpleName == "System.Buffers"
                                  || simpleName == "System.Memory"
                                  || simpleName == "System.Threading.Tasks.Extensions"
                                  || simpleName == "System.Runtime.CompilerServices.Unsafe"
                                  || simpleName == "Microsoft.Bcl.AsyncInterfaces"
                                  || simpleName.StartsWith("Microsoft.Extensions.DependencyInjection")
                                  || simpleName == "Microsoft.Extensions.Logging.Abstractions"
                                  || simpleName == "System.Diagnostics.DiagnosticSource"
                                  || simpleName == "System.Threading.Channels"
                                  || simpleName == "System.Text.Json")
                                  || simpleName == "System.Text.Encodings.Web";
        }

        // Resolves the request, first from the assemblies already loaded then from the installation directory.
        public static Assembly Resolve(AssemblyName requested, string installDir, Action<string> logError = null, Action<string> logWarning = null)
            => ShouldLoadFromVsix(requested.Name) ? FindLoaded(requested) ?? TryLoad(installDir, requested, logError, logWarning) : null;

        // Loads an assembly by its simple name from the installation folder.
        public static Assembly TryLoad(string installDir, string simpleName, Action<string> logError = null)
            => TryLoad(installDir, new AssemblyName(simpleName), logError);

        // Loads an assembly from the installation folder (or its culture subfolder), ignores files older than the requested version.
        public static Assembly TryLoad(string installDir, AssemblyName requested, Action<string> logError = null, Action<string> logWarning = null)
        {
            // With no known folder there is nothing to probe, and nothing is logged.
            if (string.IsNullOrEmpty(installDir))
                return null;

            try
            {
                // Satellite requests are looked up in a subfolder named after the culture. For
                // example, "X.resources" with culture "ja" maps to installDir\ja\X.resources.dll.
                string cultureDir = string.IsNullOrEmpty(requested.CultureName)
                    ? installDir : Path.Combine(installDir, requested.CultureName);
                string path = Path.Combine(cultureDir, requested.Name + ".dll");
                if (!File.Exists(path))
                    return null;

                // The file must not be older than the requested version.
                if (requested.Version != null)
                {
                    // The version is read from file metadata without loading the file. Only a
                    // lower version is refused: a 4.0.1 file satisfies a 4.0.0 request, while a
                    // 3.9 file is skipped with a warning.
                    var candidate = AssemblyName.GetAssemblyName(path).Version;
                    if (candidate < requested.Version)
                    {
                        Report(logWarning, $"Not loading '{path}' (version {candidate}): '{requested.FullName}' is requested.");
                        return null;
                    }
                }

                return Assembly.LoadFrom(path);
            }
            catch (Exception e)
            {
                // I/O, metadata and load failures are all reported as errors and yield null, never
                // an exception.
                Report(logError, $"Cannot load '{requested.Name}' from '{installDir}': {e}");
                return null;
            }
        }

        /// <summary>
        /// Name and culture match case-insensitively. The loaded version must not be below the
        /// requested one. The public key token is compared only when the request carries a
        /// non-empty token. Dynamic assemblies are ignored.
        /// </summary>
        public static Assembly FindLoaded(AssemblyName requested)
        {
            var requestedPublicKeyToken = requested.GetPublicKeyToken();
            // This cheap FullName prefix test runs before GetName. The comma stops "Npgsql" from
            // matching "Npgsql.Something".
            string simpleNameWithComma = requested.Name + ",";
            foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (loaded.IsDynamic || !loaded.FullName.StartsWith(simpleNameWithComma, StringComparison.OrdinalIgnoreCase))
                    continue;

                AssemblyName loadedAssemblyName = loaded.GetName();
                if (!string.Equals(loadedAssemblyName.Name, requested.Name, StringComparison.OrdinalIgnoreCase))
                    continue;

                // A null culture counts as neutral on both sides.
                if (!string.Equals(loadedAssemblyName.CultureName ?? "", requested.CultureName ?? "", StringComparison.OrdinalIgnoreCase))
                    continue;

                if (requested.Version != null && loadedAssemblyName.Version < requested.Version)
                    continue;

                if (requestedPublicKeyToken != null && requestedPublicKeyToken.Length > 0 && !TokensEqual(requestedPublicKeyToken, loadedAssemblyName.GetPublicKeyToken()))
                    continue;

                return loaded;
            }

            return null;
        }

        private static bool TokensEqual(byte[] expected, byte[] actual)
        {
            if (actual == null || actual.Length != expected.Length)
                return false;
            for (int i = 0; i < expected.Length; i++)
            {
                if (expected[i] != actual[i])
                    return false;
            }
            return true;
        }

        private static void Report(Action<string> logError, string message)
        {
            // Logger exceptions are swallowed so logging can never make a resolve fail.
            try { logError?.Invoke(message); } catch { }
        }
    }
}
