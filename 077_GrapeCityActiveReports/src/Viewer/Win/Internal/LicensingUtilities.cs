/*
 * Static helpers for the license provider: a test whether the entry assembly is one of the listed
 * tool assemblies, a launcher for an activation program under the common application data folder,
 * and a machine-name reader that returns an empty string instead of throwing.
 */
using System;
using System.IO;
using System.Security.Permissions;
using GrapeCity.Common;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	using System.Reflection;
	using System;
	using System.Windows.Forms;
	using GrapeCity.ActiveReports.Licensing;

	/// <summary>
	/// Licensing helpers for the app-tools
	/// </summary>
	internal class LicensingUtilities
	{
		/// <summary>
		/// Returns True if current running library is AppTools assembly.
		/// </summary>
		public static bool IsAppToolsLicensingMode
		{
			get
			{
				var entryAssembly = Assembly.GetEntryAssembly();
				if ( entryAssembly != null )
				{
					var key = AssemblyTokenHelper.GetPublicKeyToken( entryAssembly );
					var aname = entryAssembly.GetName();
					var name = aname.Name;

					var ssic = StringComparer.InvariantCultureIgnoreCase;
					// All three must hold: the public key token equals the listed value, the major
					// version equals ProductIdentity.MajorVersion, and the simple name is one of
					// four listed names. Name and token are compared ignoring case.
					return ssic.Equals( "cc4967777c49a3ff", key )
						&& aname.Version.Major == ProductIdentity.MajorVersion
						&& ( ( ssic.Equals( name, "ActiveReports.Viewer" ) )
						|| ( ssic.Equals( name, "ActiveReports.DesignerClassic" ) )
						|| ( ssic.Equals( name, "ActiveReports.WpfViewer" ) )
						|| ( ssic.Equals( name, "ActiveReports.Designer" ) ) );
				}
				return false;
			}
		}

		/// <summary>
		/// Run small WinForm to activate app-tools
		/// </summary>
		public static bool RunActivateTool()
		{
			// The path is fixed below CommonApplicationData. When the file is absent the method
			// returns false instead of throwing.
			var path = Path.Combine(
				Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ),
				"GrapeCity",
				"gclm",
				"gclm.exe"
			);

			if ( File.Exists( path ) )
			{
				System.Diagnostics.Process.Start( path );
				return true;
			}

			// cannot find activate-tool
			return false;
		}

		/// <summary>
		/// Get machine name
		/// </summary>
		internal static string GetMachineName()
		{
			// Starting empty means a failure reading the machine name yields an empty string.
			// ShouldShowDialog treats that as unknown and skips its machine comparison.
			string computerName = "";
			try
			{
#pragma warning disable PC001
				computerName = Environment.MachineName;
#pragma warning restore PC001
			}
			catch
			{
			}
			return computerName;
		}

	}
}
