using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Numerics;
using System.Reflection;
using System.Security;
using System.Security.Policy;

// ReSharper disable CheckNamespace

namespace GrapeCity.ActiveReports.Core.Scripting
{
    /// <summary>
    /// Implements assembly loading for reports.
    /// </summary>
    [Serializable, EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class AssemblyLoader : IAssemblyLoader, IDisposable
    {
        /// <summary>
        /// Instance of AppDomain which is used in property <see cref="CustomAppDomain"/> for report execution (creating dynamic assemblies),
        /// which prevents operations from the basic application domain.
        /// </summary>
        private AppDomain _customAppDomain;

        /// <summary>
        /// Gets AppDomain which is used in report execution (creating dynamic assemblies)
        /// </summary>
        private AppDomain CustomAppDomain
        {
            get
            {
                return this._customAppDomain ?? this.GetAppDomain();
            }
        }

        Assembly IAssemblyLoader.LoadFromAssemblyName(AssemblyName assemblyName)
        {

            return this.CustomAppDomain.Load(assemblyName);
        }

        Assembly IAssemblyLoader.LoadFromStream(Stream rawAssembly)
        {
            byte[] buffer = new byte[rawAssembly.Length];
            int offset = 0;
            int read;
            while (offset < buffer.Length && (read = rawAssembly.Read(buffer, offset, buffer.Length - offset)) > 0)
            {
                offset += read;
            }
            return this.CustomAppDomain.Load(buffer);
        }

        IEnumerable<Assembly> IAssemblyLoader.GetAssemblies()
        {
            return this.CustomAppDomain.GetAssemblies();
        }

        object IAssemblyLoader.CreateInstanceAndUnwrap(string assemblyName, string typeName, object[] args)
        {
            return this.CustomAppDomain.CreateInstanceAndUnwrap(assemblyName, typeName, false, BindingFlags.Default, null, args, null, null);
        }

        private AppDomain GetAppDomain()
        {
            if (this._customAppDomain == null)
            {
                var appDomain = AppDomain.CurrentDomain;
                var domainSetup = appDomain.SetupInformation;
                var evidence = appDomain.Evidence;

                var customDomainSetup = domainSetup;
                
                // If the report is executed in Visual Studio extension we need to change domain base dir so the CreateInstance works there:
                // we need to access executing assembly (which is from vsix) where the IAssemblyLoader lives and report plugin assemblies are
                if (IsRunInVs())
                {
                    var assemblyUri = new Uri(Assembly.GetExecutingAssembly().EscapedCodeBase);
                    var dirName = Path.GetDirectoryName(Uri.UnescapeDataString(assemblyUri.AbsolutePath));
                    customDomainSetup = new AppDomainSetup
                    {
                        ApplicationBase = dirName,
                        ApplicationName = domainSetup.ApplicationName,
                        ConfigurationFile = domainSetup.ConfigurationFile,
                        PrivateBinPath = domainSetup.PrivateBinPath
                    };
                }

                this._customAppDomain = AppDomain.CreateDomain(string.Format("Restricted Domain: {0:x}", DateTime.Now.Ticks),
                    evidence,
                    customDomainSetup,
                    new PermissionSet(System.Security.Permissions.PermissionState.Unrestricted),
                    new StrongName[] { });
                _customAppDomain.UnhandledException += (_, _) => { };
            }
            return this._customAppDomain;
        }

        private static bool IsRunInVs()
        {
            try
            {
                // see https://learn.microsoft.com/en-us/visualstudio/extensibility/internals/vs-appdomainmanager?view=vs-2022
                new System.Security.PermissionSet(System.Security.Permissions.PermissionState.Unrestricted).Demand();
                var manager = AppDomain.CurrentDomain.DomainManager;
                if (manager != null && string.Equals(manager.GetType().Name, "VsAppDomainManager", StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }

                // fallback, case when the plug-in runs inside the VS process
                if (AppDomain.CurrentDomain.BaseDirectory.Contains(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData).ToLower() + $"\\microsoft\\visualstudio\\"))
                {
                    return true;
                }

                // fall-back: check the process name
                return System.Diagnostics.Process.GetCurrentProcess().ProcessName == "devenv";
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Initializes a new <see cref="AssemblyLoader"/> instance
        /// </summary>
        public AssemblyLoader()
        {
        }

        /// <inheritdoc />
        public void Dispose()
        {
            if (_customAppDomain != null)
            {
                try
                {
                    // unload AppDomain that we have used for custom code compilation
                    AppDomain.Unload(_customAppDomain);
                }
                catch { }

                _customAppDomain = null;
            }
        }
    }
}
