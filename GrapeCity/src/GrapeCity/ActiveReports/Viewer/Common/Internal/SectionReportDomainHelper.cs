/*
 * Creates a separate AppDomain whose application base and private bin path are the given
 * directory, reusing the current domain's configuration file and evidence and granting an
 * unrestricted permission set.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal static class SectionReportDomainHelper
	{
		public static AppDomain SetupDomain(string path)
		{
			var setup = new AppDomainSetup();
			setup.ApplicationName = "ActiveReports";
			setup.ApplicationBase = setup.PrivateBinPath = path;
			setup.ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
			// The domain name embeds the current tick count in hexadecimal.
			return AppDomain.CreateDomain(
				string.Format("SectionReport Domain: {0:x}", DateTime.Now.Ticks),
				new Evidence(AppDomain.CurrentDomain.Evidence),
				setup,
				new PermissionSet(PermissionState.Unrestricted));
		}
	}
}
