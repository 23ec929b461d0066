/*
 * Short string codes that name license kinds. Being const, their values are compiled into every
 * caller.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal static class LicenseKinds
	{
		public const string EnPerpetual = "ARP";
		public const string EnSubscription = "ARS";
		public const string JPPerpetual = "ARPJ";
		public const string CNPerpetual = "ARZ";
	}
}
