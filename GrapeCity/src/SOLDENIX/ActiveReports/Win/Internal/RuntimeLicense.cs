/*
 * License that GetLicense returns: it wraps a LicenseInfo, exposes its license text as LicenseKey,
 * and holds nothing to dispose.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal class RuntimeLicense : License
	{
		public RuntimeLicense( LicenseInfo info )
		{
			Info = info;
		}

		public override string LicenseKey => Info.LicenseText;

		public override void Dispose()
		{
		}

		public LicenseInfo Info { get; }
	}
}
