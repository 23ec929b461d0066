using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
	internal static class LicenseKeyPrefixes
	{
		public const string EnPerpetual = "ARP";
		public const string EnSubscription = "ARS";

		/// <summary>
		/// "ARPJ" also starts with "ARP", so a prefix test must check JPPerpetual before
		/// EnPerpetual.
		/// </summary>
		public const string JPPerpetual = "ARPJ";

		public const string CNPerpetual = "ARZ";

	}
}
