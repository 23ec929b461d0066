/*
 * Static helpers for the providers. They detect whether the entry assembly is one of the product's
 * own tools of the current major version, launch an activation tool from the common application
 * data folder, and read the machine name without throwing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal class LicensingTools
	{
		public static bool IsAppToolsLicensingMode
		{
			get
			{
				Assembly entryAssembly = Assembly.GetEntryAssembly();
				if( entryAssembly != null )
				{
					string publicKeyToken = AssemblyUtilities.GetPublicKeyToken( entryAssembly );
					AssemblyName name = entryAssembly.GetName();
					string name2 = name.Name;
					StringComparer instance = StringComparer.InvariantCultureIgnoreCase;
					// All three must hold: the expected public key token, a major version equal to
					// ProductConstants.MajorVersion, and one of four assembly names compared
					// ignoring case.
					return instance.Equals( "cc4967777c49a3ff" , publicKeyToken ) && name.Version.Major == ProductConstants.MajorVersion && ( instance.Equals( name2 , "ActiveReports.Viewer" ) || instance.Equals( name2 , "ActiveReports.DesignerClassic" ) || instance.Equals( name2 , "ActiveReports.WpfViewer" ) || instance.Equals( name2 , "ActiveReports.Designer" ) );
				}
				return false;
			}
		}

		public static bool RunActivateTool()
		{
			string programDataToolPath = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ) , "GrapeCity" , "gclm" , "gclm.exe" );
			// Returns false without starting anything when the tool file is absent; exceptions
			// from Process.Start propagate to the caller.
			if( !File.Exists( programDataToolPath ) )
				return false;

			Process.Start( programDataToolPath );
			return true;
		}

		internal static string GetMachineName()
		{
			// Stays empty when Environment.MachineName throws, and ShouldShowDialog then skips its
			// machine comparison.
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
