/*
 * Wraps a license info record as a component-model License whose key is that record's license
 * text; disposing it does nothing.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Internal
{
	internal class FeatureLicense : License
	{
		public LicenseInfo2 Info { get; }

		public FeatureLicense(LicenseInfo2 info)
		{
			Info = info;
		}

		public override string LicenseKey
		{
			get { return Info.LicenseText; }
		}

		public override void Dispose()
		{
		}
	}
}
