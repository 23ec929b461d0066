/*
 * Creates a separate application domain rooted at the given folder, which is also its private
 * probing path. The domain shares the current configuration file and evidence and has an
 * unrestricted permission set. Its name includes the current tick count in hex, and callers unload
 * it themselves.
 */
using System;
using System.Globalization;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal static class SectionReportDomainHelper
	{
		public static AppDomain SetupDomain(string path)
		{
			AppDomainSetup domainSetup = new AppDomainSetup
			{
				ApplicationName = "ActiveReports",
				ApplicationBase = path,
				PrivateBinPath = path,
				ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile
			};

			return AppDomain.CreateDomain(
				string.Format(CultureInfo.InvariantCulture, "SectionReport Domain: {0:x}", DateTime.Now.Ticks),
				new Evidence(AppDomain.CurrentDomain.Evidence),
				domainSetup,
				new PermissionSet(PermissionState.Unrestricted));
		}
	}
}
