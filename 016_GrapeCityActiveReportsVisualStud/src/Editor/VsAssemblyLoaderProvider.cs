/*
 * Gives report scripting an assembly loader that loads and instantiates assemblies in a separate
 * AppDomain. Each loader creates its domain lazily, on the first member that needs it, and keeps
 * that domain until Dispose unloads it. Inside Visual Studio, the new domain uses this assembly's
 * folder as its application base; elsewhere it reuses the current domain's setup.
 * CreateInstanceAndUnwrap briefly hooks assembly resolution in the current domain so the loader's
 * own assembly can be found.
 */
using GrapeCity.ActiveReports.Core.Scripting;
using GrapeCity.ActiveReports.Internal;
using Microsoft.VisualStudio.Shell;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;

namespace GrapeCity.ActiveReports.VisualStudio.Editor
{
    internal sealed class VsAssemblyLoaderProvider : IAssemblyLoaderProvider
    {
        /// <summary>
        /// Each call returns a new loader, with its own future AppDomain, which the caller must
        /// dispose.
        /// </summary>
        public IAssemblyLoader GetAssemblyLoader()
        {
            return new VsAssemblyLoader();
        }
    }

    [Serializable]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class VsAssemblyLoader : IAssemblyLoader, IDisposable
    {
        /// <summary>
        /// Null until first use and again after Dispose.
        /// </summary>
        private AppDomain _customAppDomain;

        /// <summary>
        /// Creates the domain on first access through GetAppDomain, then returns the cached one.
        /// </summary>
        private AppDomain CustomAppDomain => _customAppDomain ?? GetAppDomain();

        Assembly IAssemblyLoader.LoadFromAssemblyName(AssemblyName assemblyName)
        {
            return this.CustomAppDomain.Load(assemblyName);
        }

        /// <summary>
        /// Needs a stream that reports Length. Reads in a loop because Read may return fewer bytes
        /// than asked. For a 10-byte stream returning 6 and then 4 bytes, the buffer fills in two
        /// passes; an early zero read ends the loop with the rest left as zeros.
        /// </summary>
        Assembly IAssemblyLoader.LoadFromStream(Stream rawAssembly)
        {
          var bytes = new byte[rawAssembly.Length];
          int offset = 0;
          while (offset < bytes.Length)
          {
            int read = rawAssembly.Read(bytes, offset, bytes.Length - offset);
            if (read == 0)
              break;
            offset += read;
          }
          return CustomAppDomain.Load(bytes);
        }

        IEnumerable<Assembly> IAssemblyLoader.GetAssemblies()
        {
            return this.CustomAppDomain.GetAssemblies();
        }

        /// <summary>
        /// The handler is attached only for the duration of the call and removed in finally, even
        /// when creation throws.
        /// </summary>
        object IAssemblyLoader.CreateInstanceAndUnwrap(string assemblyName, string typeName, object[] args)
        {
            AppDomain.CurrentDomain.AssemblyResolve += this.CustomAppDomain_AssemblyResolve;
            try
            {
                var obj = this.CustomAppDomain.CreateInstanceAndUnwrap(
                    assemblyName,
                    typeName,
                    false,
                    BindingFlags.Default,
                    null,
                    args,
                    null,
                    null);
                Type type = obj.GetType();
                return obj;
            }
            finally
            {
                AppDomain.CurrentDomain.AssemblyResolve -= this.CustomAppDomain_AssemblyResolve;
            }
        }

        /// <summary>
        /// Resolves only an exact full-name match for the assembly defining IAssemblyLoader; any
        /// other request gets null and falls through to normal resolution.
        /// </summary>
        private Assembly CustomAppDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            if (typeof(IAssemblyLoader).Assembly.FullName == args.Name)
            {
                return typeof(IAssemblyLoader).Assembly;
            }
            return null;
        }

        /// <summary>
        /// Copies the current domain's evidence and setup; inside Visual Studio it builds a new
        /// setup that keeps the application name, configuration file and private bin path but
        /// changes the application base.
        /// </summary>
        private AppDomain GetAppDomain()
        {
            if (this._customAppDomain == null)
            {
                var current = AppDomain.CurrentDomain;
                var info = current.SetupInformation;
                var evidence = current.Evidence;
                var setup = info;

                if (IsRunInVs())
                {
                    // The code base URI is unescaped and its path is reduced to a directory, so
                    // the new domain probes next to this assembly.
                    var codeBaseUri = new Uri(Assembly.GetExecutingAssembly().EscapedCodeBase);
                    var appBasePath = Path.GetDirectoryName(Uri.UnescapeDataString(codeBaseUri.AbsolutePath));

                    setup = new AppDomainSetup
                    {
                        ApplicationBase = appBasePath,
                        ApplicationName = info.ApplicationName,
                        ConfigurationFile = info.ConfigurationFile,
                        PrivateBinPath = info.PrivateBinPath
                    };
                }

                // The current tick count, in hex, makes each domain name distinct; the domain gets
                // an unrestricted permission set and no fully trusted strong names.
                _customAppDomain = AppDomain.CreateDomain(
                    string.Format("Restricted Domain: {0:x}", DateTime.Now.Ticks),
                    evidence,
                    setup,
                    new PermissionSet(PermissionState.Unrestricted),
                    Array.Empty<StrongName>()
                );
                this._customAppDomain.UnhandledException += (_, _) => { };
            }
            return this._customAppDomain;
        }

        /// <summary>
        /// Any exception, including a failed full-trust demand, makes the result false.
        /// </summary>
        private static bool IsRunInVs()
        {
            try
            {
                var perms = new PermissionSet(PermissionState.Unrestricted);
                perms.Demand();

                var domainManager = AppDomain.CurrentDomain.DomainManager;
                // The domain manager type name is compared without regard to case.
                if (domainManager != null &&
                    string.Equals(domainManager.GetType().Name, "VsAppDomainManager",
                        StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }

                // Both paths are lowercased, so a base directory under the local application data
                // folder's microsoft\visualstudio folder matches in any casing.
                if (AppDomain.CurrentDomain.BaseDirectory.ToLower()
                    .Contains(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData).ToLower() +
                              "\\microsoft\\visualstudio\\"))
                {
                    return true;
                }

                // This last check compares the process name exactly and is case-sensitive.
                return Process.GetCurrentProcess().ProcessName == "devenv";
            }
            catch
            {
            }

            return false;
        }
        /// <summary>
        /// Unload errors are ignored and the field is cleared, so later use of the loader creates a
        /// fresh domain.
        /// </summary>
        public void Dispose()
          {
              if (_customAppDomain != null)
              {
                  try
                  {
                      AppDomain.Unload(_customAppDomain);
                  }
                  catch { }
                  _customAppDomain = null;
              }
          }

    }
}
