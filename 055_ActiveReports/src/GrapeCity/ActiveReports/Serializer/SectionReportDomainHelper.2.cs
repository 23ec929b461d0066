/*
 * Creates a separate AppDomain whose application base and private bin path are both the given
 * folder. It reuses the current domain's configuration file and evidence and grants an
 * unrestricted permission set. The domain name includes the current tick count in hexadecimal to
 * keep names distinct.
 */
using System;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;

namespace GrapeCity.ActiveReports.Serializer
{
	[Obfuscation(Feature = "renaming", Exclude = true)]
	internal static class SectionReportDomainHelper
	{
		public static AppDomain SetupDomain(string path)
		{
			var domainSetup = new AppDomainSetup();
			domainSetup.ApplicationName = "ActiveReports";
			domainSetup.ApplicationBase = domainSetup.PrivateBinPath = path;
			domainSetup.ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;

			return AppDomain.CreateDomain(
				string.Format("SectionReport Domain: {0:x}", DateTime.Now.Ticks),
				new Evidence(AppDomain.CurrentDomain.Evidence),
				domainSetup,
				new PermissionSet(PermissionState.Unrestricted));
		}
	}
}
