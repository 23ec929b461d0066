/*
 * Probes the host process for the license code. It can tell whether the entry assembly is one of
 * four named tools signed with a given key token and built for this major version. It can start a
 * license-manager executable from the common application data folder. It can also read the machine
 * name without letting an exception escape.
 */
namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Reflection;

	internal class LicenseEnvironment
	{
		public static bool IsAppToolsLicensingMode
		{
			get
			{
				Assembly entryAssembly = Assembly.GetEntryAssembly();
				if (entryAssembly != null)
				{
					string publicKeyToken = AssemblyExtensions.GetPublicKeyToken(entryAssembly);
					AssemblyName assemblyName = entryAssembly.GetName();
					string name = assemblyName.Name;
					StringComparer ici = StringComparer.InvariantCultureIgnoreCase;
					// All three conditions must hold: the token matches, the major version equals
					// ProductInfo2.MajorVersion, and the name is one of the four listed. Names and
					// token are compared without regard to case.
					return ici.Equals("cc4967777c49a3ff", publicKeyToken)
						&& assemblyName.Version.Major == ProductInfo2.MajorVersion
						&& (ici.Equals(name, "ActiveReports.Viewer")
							|| ici.Equals(name, "ActiveReports.DesignerClassic")
							|| ici.Equals(name, "ActiveReports.WpfViewer")
							|| ici.Equals(name, "ActiveReports.Designer"));
				}

				return false;
			}
		}

		public static bool RunActivateTool()
		{
			string toolPath = Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
				"GrapeCity", "gclm", "gclm.exe");
			// A missing tool gives false; true only means the process was started, not that
			// activation succeeded.
			if (!File.Exists(toolPath))
			{
				return false;
			}

			Process.Start(toolPath);
			return true;
		}

		internal static string GetMachineName()
		{
			// A failure leaves an empty string, which ShouldShowDialog treats as unknown and does
			// not compare.
			string machineName = "";
			try
			{
				machineName = Environment.MachineName;
			}
			catch
			{
			}

			return machineName;
		}
	}
}
