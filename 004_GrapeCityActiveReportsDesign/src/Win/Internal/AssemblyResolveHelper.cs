/*
 * Runs a delegate while an AssemblyResolve handler is attached to the current domain, so load
 * requests for the listed designer, viewer, report and chart assemblies are answered with the
 * copies already loaded in this process. The handler is removed in a finally block, so it is
 * active only for that one call. A request matches when its simple name and its fourth
 * comma-separated part, the PublicKeyToken segment, both match. The Version and Culture parts are
 * ignored, so a request for another version still resolves.
 */
using System;
using System.Linq;
using System.Reflection;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Safe invoke.
    /// </summary>
    internal static class AssemblyResolveHelper
    {
        private class AssemblyDescriptor
        {
            public AssemblyDescriptor(Assembly assembly)
            {
                // This needs a full display name with at least four comma-separated parts. Token
                // keeps the leading space and the "PublicKeyToken=" text, e.g. "
                // PublicKeyToken=abc"; requested names are split the same way, so the strings
                // still compare equal.
                var split = assembly.FullName.Split(',');
                Name = split[0];
                Token = split[3];
                Assembly = assembly;
            }

            public string Name { get; }
            public Assembly Assembly { get; }
            public string Token { get; }
        }

        private static AssemblyDescriptor[] ArAssemblies = new[]
        {
            new AssemblyDescriptor(typeof(Designer).Assembly),
            new AssemblyDescriptor(typeof(Viewer.Win.Viewer).Assembly),
            new AssemblyDescriptor(typeof(SectionReport).Assembly),
            new AssemblyDescriptor(typeof(GrapeCity.ActiveReports.Core.Document.Page).Assembly),
            new AssemblyDescriptor(typeof(Chart.SharpGraphCore).Assembly),
            new AssemblyDescriptor(typeof(Chart.Win.HitTest).Assembly),
        };

        public static void SafeInvoke(Action action)
        {
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
            try
            {
                action();
            }
            finally
            {
                AppDomain.CurrentDomain.AssemblyResolve -= OnAssemblyResolve;
            }
        }

        public static T SafeInvoke<T>(Func<T> action)
        {
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
            try
            {
                return action();
            }
            finally
            {
                AppDomain.CurrentDomain.AssemblyResolve -= OnAssemblyResolve;
            }
        }

        private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            string[] segments = args.Name.Split(',');
            // A partial name, such as a bare simple name, has fewer than four parts; returning
            // null leaves it to other handlers or to default probing.
            if (segments.Length < 4)
                return null;
            string assemblyName = segments[0];
            string assemblyToken = segments[3];
            return ArAssemblies.FirstOrDefault(desc => assemblyName == desc.Name && assemblyToken == desc.Token)
                ?.Assembly;
        }
    }
}
