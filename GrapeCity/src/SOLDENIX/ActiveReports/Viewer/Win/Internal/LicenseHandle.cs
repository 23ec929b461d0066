/*
 * Wraps a LicenseInfo as a ComponentModel License whose key is the info's license text; disposing
 * does nothing.
 */
namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	using System.ComponentModel;

	internal class LicenseHandle : License
	{
		public LicenseHandle(LicenseInfo info)
		{
			this.Info = info;
		}

		public override string LicenseKey => this.Info.LicenseText;

		public LicenseInfo Info { get; }

		public override void Dispose()
		{
		}
	}
}
