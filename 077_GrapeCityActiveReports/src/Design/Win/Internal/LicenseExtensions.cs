using System.ComponentModel;
using GrapeCity.Licenses;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class LicenseExtensions
	{
		public static bool IsLicensed(this License a, Features b)
		{
			ProductLicense2 license = a as ProductLicense2;
			// Null, non-ProductLicense2, missing, invalid or expired licenses give false before
			// any flag is checked.
			if (license?.Info?.Expired == false && (license?.Info?.Exist == true && license?.Info?.Valid == true))
			{
				return license.Info.Features.HasFlag(b);
			}
			return false;
		}
	}
}
