/*
 * Creates a separate AppDomain lazily on first use and routes every IAssemblyLoader call into it:
 * load by name, load raw bytes, list assemblies, and create-and-unwrap an instance. The new domain
 * reuses the current domain's evidence and setup. When IsRunInVs is true, its application base is
 * switched to this assembly's folder instead. Dispose unloads the domain and clears the field, so
 * a later call builds a fresh one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Scripting
{
	[Serializable]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class AssemblyLoader : IAssemblyLoader, IDisposable
	{
		/// <summary>
		/// Null until the first loader call, and reset to null by Dispose.
		/// </summary>
		private AppDomain _customAppDomain;

		/// <summary>
		/// Every interface method reads the domain through this property, so the domain is created
		/// on first demand rather than in the constructor.
		/// </summary>
		private AppDomain CustomAppDomain => _customAppDomain ?? GetAppDomain();

		Assembly IAssemblyLoader.LoadFromAssemblyName(AssemblyName assemblyName)
		{
			return CustomAppDomain.Load(assemblyName);
		}

		Assembly IAssemblyLoader.LoadFromStream(Stream rawAssembly)
		{
			// The buffer is sized from Length, so the stream must support Length and should be
			// positioned at its start.
			var value = new byte[rawAssembly.Length];
			rawAssembly.Read(value, 0, value.Length);
			return CustomAppDomain.Load(value);
		}

		IEnumerable<Assembly> IAssemblyLoader.GetAssemblies()
		{
			return CustomAppDomain.GetAssemblies();
		}

		object IAssemblyLoader.CreateInstanceAndUnwrap(string assemblyName, string typeName, object[] args)
		{
			// The args are passed to the type's constructor inside the custom domain. For a type
			// that derives from MarshalByRefObject, the caller gets a remoting proxy rather than a
			// copy.
			return CustomAppDomain.CreateInstanceAndUnwrap(assemblyName, typeName, false, BindingFlags.Default, null, args, null, null);
		}

		private AppDomain GetAppDomain()
		{
			if (_customAppDomain == null)
			{
				var currentDomain = AppDomain.CurrentDomain;
				AppDomainSetup setupInformation = currentDomain.SetupInformation;
				Evidence evidence = currentDomain.Evidence;
				AppDomainSetup appDomainSetup = setupInformation;

				// Under IsRunInVs, a new setup is built whose ApplicationBase is this assembly's
				// folder. ApplicationName, ConfigurationFile and PrivateBinPath are copied from
				// the current setup.
				if (IsRunInVs())
				{
					// EscapedCodeBase is a file URI, so its path is unescaped (for example %20
					// back to a space) before the directory is taken.
					var uri = new Uri(Assembly.GetExecutingAssembly().EscapedCodeBase);
					var codeBase = System.IO.Path.GetDirectoryName(Uri.UnescapeDataString(uri.AbsolutePath));

					appDomainSetup = new AppDomainSetup
					{
						ApplicationBase = codeBase,
						ApplicationName = setupInformation.ApplicationName,
						ConfigurationFile = setupInformation.ConfigurationFile,
						PrivateBinPath = setupInformation.PrivateBinPath,
					};
				}

				// The hex tick count keeps each domain's friendly name distinct; for example, 255
				// ticks gives the suffix ff.
				_customAppDomain = AppDomain.CreateDomain(
					$"Restricted Domain: {DateTime.Now.Ticks:x}",
					evidence,
					appDomainSetup,
					new PermissionSet(PermissionState.Unrestricted),
					Array.Empty<StrongName>());
				_customAppDomain.UnhandledException += (_, _) => { };
			}

			return _customAppDomain;
		}

		private static bool IsRunInVs()
		{
			try
			{
				// Demand throws without full trust, and the empty catch then makes the method
				// return false, so the checks below run only in fully trusted code.
				new PermissionSet(PermissionState.Unrestricted).Demand();
				// full trust available for VS process so we will assume it is running in  VS
				if (AppDomain.CurrentDomain.DomainManager is {} manager)
				{
					if (string.Equals(manager.GetType().Name, "VsAppDomainManager", StringComparison.InvariantCultureIgnoreCase))
					{
						return true;
					}
				}

				// If the domain manager test fails, the method falls back to a base-directory test
				// and then to the process name.
				if (AppDomain.CurrentDomain.BaseDirectory.Contains(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData).ToLower()
					+ "\\microsoft\\visualstudio\\"))
				{
					return true;
				}

				//Check if the current process is "devenv"
				return Process.GetCurrentProcess().ProcessName == "devenv";
			}
			catch
			{
			}

			return false;
		}

		public void Dispose()
		{
			// Any failure from Unload is swallowed, so Dispose does not throw from it, and the
			// field is cleared either way.
			if (_customAppDomain != null)
			{
				try
				{
					AppDomain.Unload(_customAppDomain);
				}
				catch
				{
					// ignored
				}

				_customAppDomain = null;
			}
		}
	}
}
