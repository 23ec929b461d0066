/*
 * Collects an ordered record of what the run-time license scan found or rejected, for later
 * display. Each recording method appends one entry with a mode key, the assembly, a path and,
 * optionally, the license name, target and expected target. LicenseContext entries use the fixed
 * path "licenses.licx". GetTraceLines turns the entries into a mode key plus five strings, with
 * "[null]" in place of missing values.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace GARRITO
{
    //
    // Output trace information for a full runtime license scanning
    // for problem-solving.
    //
    // No perf-tracing features since it's mostly IO operation and can't
    // get constant data.
    //
    internal class SA3RuntimeTrace
    {
        /// <summary>
        /// Holds one recorded event; its fields are set only by the constructor.
        /// </summary>
        private class SA3RuntimeTraceLine
        {
            public string Mode;
            public Assembly Asm;
            public string Path;
            public string Key;
            public string Target;
            public Assembly ExpectedTarget;
            public SA3RuntimeTraceLine(string mode, Assembly asm, string path, string key = null, string target = null, Assembly expectedTarget = null)
            {
                this.Mode = mode;
                this.Asm = asm;
                this.Path = path;
                this.Key = key;
                this.Target = target;
                this.ExpectedTarget = expectedTarget;
            }
        }

        /// <summary>
        /// Entries in the order they were recorded; GetTraceLines reads them in this order.
        /// </summary>
        private List<SA3RuntimeTraceLine> traceLines = new List<SA3RuntimeTraceLine>();

        public void AppLicxFound(Assembly asm, string key)
        {
            traceLines.Add(new SA3RuntimeTraceLine("Trace_AppLicxFound", asm, "licenses.licx", key: key));
        }

        public void AppLicxInvalid(Assembly asm)
        {
            traceLines.Add(new SA3RuntimeTraceLine("Trace_AppLicxInvalid", asm, "licenses.licx"));
        }

        public void AppLicxNotFound(Assembly asm)
        {
            traceLines.Add(new SA3RuntimeTraceLine("Trace_AppLicxNotFound", asm, "licenses.licx"));
        }

        public void LibLicxFound(Assembly asm, string key)
        {
            traceLines.Add(new SA3RuntimeTraceLine("Trace_LibLicxFound", asm, "licenses.licx", key: key));
        }

        public void LibLicxPluginRequired(Assembly asm, string key)
        {
            traceLines.Add(new SA3RuntimeTraceLine("Trace_LibLicxPluginRequired", asm, "licenses.licx", key: key));
        }

        public void LibLicxInvalid(Assembly asm)
        {
            traceLines.Add(new SA3RuntimeTraceLine("Trace_LibLicxInvalid", asm, "licenses.licx"));
        }

        public void Sa3licxFound(Assembly asm, string path, string key, string target)
        {
            traceLines.Add(new SA3RuntimeTraceLine("Trace_Sa3licxFound", asm, path, key: key, target: target));
        }

        public void Sa3licxInvalid(Assembly asm, string path)
        {
            traceLines.Add(new SA3RuntimeTraceLine("Trace_Sa3licxInvalid", asm, path));
        }

        public void Sa3licxInvalidTarget(Assembly asm, string path, string key, string target, Assembly expectedTarget)
        {
            traceLines.Add(new SA3RuntimeTraceLine("Trace_Sa3licxInvalidTarget", asm, path, key: key, target: target, expectedTarget: expectedTarget));
        }

        public void Sa3licxNotFound(Assembly asm, string path)
        {
            traceLines.Add(new SA3RuntimeTraceLine("Trace_Sa3licxNotFound", asm, path));
        }

        /// <summary>
        /// Enumerates lazily, yielding the assembly name, path, key, target and expected target for
        /// each entry. The expected target is computed only when its entry is reached.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string[]>> GetTraceLines()
        {
            foreach (var item in traceLines)
            {
                var expectedTarget = GetExpectedTargetName(item.Asm, item.ExpectedTarget);
                yield return new KeyValuePair<string, string[]>(item.Mode,
                    new string[]
                    {
                        item.Asm?.GetName()?.Name ?? "[null]",
                        item.Path,
                        item.Key ?? "[null]",
                        item.Target ?? "[null]",
                        expectedTarget ?? "[null]",
                    });
            }
        }

        /// <summary>
        /// Uses the name of the first module, e.g. "MyApp.exe". No assembly, no modules or an
        /// exception gives an empty string.
        /// </summary>
        private static string GetAssemblyModuleName(Assembly asm)
        {
            try
            {
                return asm?.Modules.FirstOrDefault()?.Name ?? string.Empty;
            }
            catch
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Both null give an empty string. If only the second is given, the result is its module
        /// name plus ".dll". A first without a second, or the same assembly twice, gives the
        /// first's module name plus ".exe". Otherwise the two module names are joined with "." and
        /// ".dll" is appended.
        /// </summary>
        private static string GetExpectedTargetName(Assembly app, Assembly lib)
        {
            if (app == null)
            {
                if (lib == null) { return string.Empty; }
                return GetAssemblyModuleName(lib) + ".dll";
            }
            else if (lib == null || lib == app)
            {
                return GetAssemblyModuleName(app) + ".exe";
            }
            else
            {
                return GetAssemblyModuleName(app) + "." + GetAssemblyModuleName(lib) + ".dll";
            }
        }
    }
}
