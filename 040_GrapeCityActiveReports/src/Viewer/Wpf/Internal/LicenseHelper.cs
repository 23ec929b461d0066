/*
 * Static licensing helpers: one detects whether the running executable is one of the product's
 * signed tools, one launches an activation executable from the common application data folder, and
 * one reads the machine name without throwing.
 */
using System.IO;
using System.Reflection;

namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
	internal class LicenseHelper
	{
		public static string SA3Path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "GARRITO", "synenor-ui.exe");

		public static bool IsAppToolsLicensingMode
		{
			get
			{
				var entryAssembly = Assembly.GetEntryAssembly();
				if (entryAssembly != null)
				{
					var publicKeyToken = AssemblyExtensions.GetPublicKeyToken(entryAssembly);
					var assemblyName = entryAssembly.GetName();
					var entryAssemblyName = assemblyName.Name;
					var stringComparer = System.StringComparer.InvariantCultureIgnoreCase;
					// All three must hold: the entry assembly's public key token matches the
					// constant, its major version equals ProductInfo2.MajorVersion, and its simple
					// name is one of four listed names, all compared case-insensitively.
					return stringComparer.Equals("cc4967777c49a3ff", publicKeyToken) &&
						   assemblyName.Version.Major == ProductInfo2.MajorVersion &&
						   (stringComparer.Equals(entryAssemblyName, "ActiveReports.Viewer") ||
							stringComparer.Equals(entryAssemblyName, "ActiveReports.DesignerClassic") ||
							stringComparer.Equals(entryAssemblyName, "ActiveReports.WpfViewer") ||
							stringComparer.Equals(entryAssemblyName, "ActiveReports.Designer")
						   );
				}
				return false;
			}
		}

		public static bool RunActivateTool()
		{
			// Returns false without starting anything when the file is absent; otherwise it starts
			// the process and returns true without waiting for it.
			if (!File.Exists(SA3Path))
			{
				return false;
			}

			System.Diagnostics.Process.Start(SA3Path);
			return true;
		}

		internal static string GetMachineName()
		{
			// Any exception while reading Environment.MachineName yields an empty string, which
			// ShouldShowDialog treats as no name to compare.
			var name = "";
			try
			{
				name = System.Environment.MachineName;
			}
			catch
			{ }
			return name;
		}
	}
}
