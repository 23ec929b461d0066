using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;

namespace GrapeCity.ActiveReports.Serializer
{
	[Obfuscation( Feature = "renaming", Exclude = true  )]
	internal static class SectionReportDomainHelper
    {
        // guard the single 'host assembly missing' note against being re-posted on every preview run
        private static bool _installDirWarningLogged;

		/// <summary>
		/// The build output folder is both the domain base and the probing path. The assembly's own
		/// .config is used when present, otherwise the host's config. The domain runs with
		/// unrestricted permissions.
		/// </summary>
		public static PreviewDomain SetupDomain( string path, string assemblyPath)
        {
            var ad = new AppDomainSetup();
            ad.ApplicationName = "ActiveReports";                        
            ad.ApplicationBase = ad.PrivateBinPath = path;
            string localConfig = assemblyPath + ".config";
            ad.ConfigurationFile = File.Exists(localConfig) ? localConfig : AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;         
            // The tick count in hex keeps domain names distinct between previews.
            AppDomain domain =  AppDomain.CreateDomain(string.Format("SectionReport Domain: {0:x}", DateTime.Now.Ticks), 
                new Evidence(AppDomain.CurrentDomain.Evidence), ad, new PermissionSet(PermissionState.Unrestricted) );
            return new PreviewDomain( domain, InstallVsixAssemblyResolver( domain ) );
        }

		/// <summary>
		/// Installs the VSIX install-folder resolver into the preview domain.
		/// </summary>
		private static bool InstallVsixAssemblyResolver( AppDomain domain )
		{
			// the package publishes its install folder as a host AppDomain property.
			string vsixDir = AppDomain.CurrentDomain.GetData( "SOLDENIX.ActiveReports.VsixInstallDir" ) as string;
			// Without the folder the preview still runs, only without the resolver. The static
			// flag posts the warning once per host process.
			if( vsixDir == null || !Directory.Exists( vsixDir ) )
			{
				// without the host folder the resolver could only look in the preview folder,
				// which cannot have any effect on resolution there.
				if( !_installDirWarningLogged )
				{
					_installDirWarningLogged = true;
					ActivityLogWriter.Write( "The ActiveReports package did not publish its install folder; VSIX-only dependencies (e.g. data providers) are not resolved in the code-based report preview.", true );
				}
				return false;
			}

			// An install failure is logged, and the preview goes on without the resolver.
			try
			{
				VsixAssemblyResolver.InstallIn( domain, vsixDir );
				return true;
			}
			catch( Exception ex )
			{
				ActivityLogWriter.Write( string.Format( "Cannot install the VSIX assembly resolver in the preview domain: {0}", ex ) );
				return false;
			}
		}
    }
}
