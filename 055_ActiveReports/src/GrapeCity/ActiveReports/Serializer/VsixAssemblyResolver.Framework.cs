/*
 * Installs an AssemblyResolve handler into an AppDomain that resolves assemblies through
 * VsixDependencyFilter from an installation directory. InstallIn stores the directory as domain
 * data, then runs InstallInCurrentDomain inside that domain, which reads the directory back and
 * hooks a new resolver. Resolution errors and warnings are deduplicated per resolver and
 * republished as whole string arrays in domain data. GetErrors and GetWarnings read those arrays
 * from any domain handle.
 */
using System;
using System.Reflection;

namespace GrapeCity.ActiveReports.Serializer
{
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
    internal sealed class VsixAssemblyResolver
    {
        public static void InstallIn(AppDomain domain, string installDir)
        {
            // SetData must come before DoCallBack because the callback reads the directory from
            // domain data. The callback is a static method, so it carries no instance state into
            // the other domain.
            domain.SetData(VsixDependencyFilter.InstallDirKey, installDir);
            domain.DoCallBack(InstallInCurrentDomain);
        }

        private static void InstallInCurrentDomain()
        {
            _installed = new VsixAssemblyResolver(AppDomain.CurrentDomain.GetData(VsixDependencyFilter.InstallDirKey) as string);
            AppDomain.CurrentDomain.AssemblyResolve += _installed.OnAssemblyResolve;
        }

        private const string ErrorsKey = "SOLDENIX.ActiveReports.VsixResolverErrors";
        private const string WarningsKey = "SOLDENIX.ActiveReports.VsixResolverWarnings";

        /// <summary>
        /// Keeps the hooked resolver for the life of its domain.
        /// </summary>
        private static VsixAssemblyResolver _installed;
        private readonly string _installDir;
        private readonly System.Collections.Generic.HashSet<string> _errors = new(StringComparer.Ordinal);
        private readonly System.Collections.Generic.HashSet<string> _warnings = new(StringComparer.Ordinal);
        private VsixAssemblyResolver(string installDir) => _installDir = installDir;

        public static string[] GetErrors(AppDomain domain) => domain.GetData(ErrorsKey) as string[] ?? Array.Empty<string>();
        public static string[] GetWarnings(AppDomain domain) => domain.GetData(WarningsKey) as string[] ?? Array.Empty<string>();

        /// <summary>
        /// Any exception is recorded as an error and null is returned, so the runtime treats the
        /// name as unresolved.
        /// </summary>
        private Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                return VsixDependencyFilter.Resolve(new AssemblyName(args.Name), _installDir, AddError, AddWarning);
            }
            catch (Exception e)
            {
                AddError($"Cannot resolve '{args.Name}': {e}");
                return null;
            }
        }

        private void AddError(string message) => Publish(_errors, ErrorsKey, message);
        private void AddWarning(string message) => Publish(_warnings, WarningsKey, message);

        /// <summary>
        /// Locks on the set because resolve events can arrive on several threads. A message already
        /// present returns early without republishing. Otherwise a fresh array copy is stored, so
        /// readers get a finished array and never the live set.
        /// </summary>
        private static void Publish(System.Collections.Generic.HashSet<string> messages, string key, string message)
        {
            lock (messages)
            {
                if (!messages.Add(message))
                    return;
                var snapshot = new string[messages.Count];
                messages.CopyTo(snapshot);
                AppDomain.CurrentDomain.SetData(key, snapshot);
            }
        }
    }
}
