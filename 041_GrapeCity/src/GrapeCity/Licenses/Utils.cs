/*
 * Helpers for the providers: detect whether the entry assembly is one of the recognised viewer or
 * designer tools, start the activation tool when its executable exists, and read the machine name.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using GrapeCity.ActiveReports.Licensing.Tools;

namespace GrapeCity.Licenses
{
	internal class Utils
	{
		public static string SA3Path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GARRITO", "synenor-ui.exe");

		public static bool IsAppToolsLicensingMode
		{
			get
			{
				var entryAssembly = Assembly.GetEntryAssembly();
				if (entryAssembly != null)
				{
					var entryPublicKey = entryAssembly.GetPublicKeyToken();
					var assemblyName = entryAssembly.GetName();
					var nameComparer = StringComparer.InvariantCultureIgnoreCase;

					// All three conditions must hold: this exact public key token, the same major
					// version as this build, and one of four names, all compared
					// case-insensitively.
					return nameComparer.Equals("cc4967777c49a3ff", entryPublicKey)
						&& assemblyName.Version.Major == AssemblyInfo.MajorVersion
						&& (nameComparer.Equals(assemblyName.Name, "ActiveReports.Viewer")
							|| nameComparer.Equals(assemblyName.Name, "ActiveReports.DesignerClassic")
							|| nameComparer.Equals(assemblyName.Name, "ActiveReports.WpfViewer")
							|| nameComparer.Equals(assemblyName.Name, "ActiveReports.Designer"));
				}

				return false;
			}
		}

		public static bool RunActivateTool()
		{
			if (!File.Exists(SA3Path)) return false;
			Process.Start(SA3Path);
			return true;
		}

		internal static string GetMachineName()
		{
			// Stays empty if the name can't be read, and an empty name makes ShouldShowDialog skip
			// its machine-name check.
			var machineName = "";
			try
			{
				machineName = Environment.MachineName;
			}
			catch
			{
				// ignored
			}

			return machineName;
		}
	}
}
