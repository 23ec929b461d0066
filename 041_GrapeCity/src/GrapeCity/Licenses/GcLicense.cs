using System.ComponentModel;

namespace GrapeCity.Licenses
{
	/// <summary>
	/// Licence contents wrapper
	/// </summary>
	internal class GcLicense : License
	{
		/// <summary>
		/// Only holds the info; LicenseKey is the display text, such as "Never Expired".
		/// </summary>
		public GcLicense(GcLicenseInfo licenseInfoInfo)
		{
			Info = licenseInfoInfo;
		}

		public override string LicenseKey => Info.LicenseText;

		/// <summary>
		/// Nothing is held that needs releasing.
		/// </summary>
		public override void Dispose()
		{
		}

		/// <summary>
		/// Contents info
		/// </summary>
		public GcLicenseInfo Info { get; }
	}
}
