using System;
using System.IO;
using System.Reflection;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class LicensingMode
	{
		/// <summary>
		/// True only when the entry assembly has the listed token and one of the listed names, and
		/// its major version equals this assembly's.
		/// </summary>
		public static bool IsAppToolsLicensingMode
		{
			get
			{
				Assembly entryAssembly = Assembly.GetEntryAssembly();
				if (entryAssembly != null)
				{
					string publicKeyToken = AssemblyHelper.GetPublicKeyToken(entryAssembly);
					AssemblyName name = entryAssembly.GetName();
					string name2 = name.Name;
					StringComparer invariantCultureIgnoreCase = StringComparer.InvariantCultureIgnoreCase;
					return invariantCultureIgnoreCase.Equals("cc4967777c49a3ff", publicKeyToken) && name.Version.Major == ProductConstants.MajorVersion && (invariantCultureIgnoreCase.Equals(name2, "ActiveReports.Viewer") || invariantCultureIgnoreCase.Equals(name2, "ActiveReports.DesignerClassic") || invariantCultureIgnoreCase.Equals(name2, "ActiveReports.WpfViewer") || invariantCultureIgnoreCase.Equals(name2, "ActiveReports.Designer"));
				}
				return false;
			}
		}

		public static bool RunActivateTool()
		{
			// Returns false without starting anything when the tool is not at that path. It does
			// not wait for the tool to exit.
			string text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GrapeCity", "gclm", "gclm.exe");
			if (!File.Exists(text))
			{
				return false;
			}
			System.Diagnostics.Process.Start(text);
			return true;
		}

		internal static string GetMachineName()
		{
			// Gives an empty string instead of an exception when the name cannot be read. Callers
			// treat empty as unknown.
			string result = "";
			try
			{
				result = Environment.MachineName;
			}
			catch
			{
			}
			return result;
		}
	}
}
