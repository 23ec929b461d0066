using System;
using System.ComponentModel;
using GrapeCity.Licenses;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Strings = GrapeCity.ActiveReports.Licensing.Strings;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Provider for the engine feature. In app-tools licensing mode it never throws or ends the
	/// process, and run-time checks read the design-time license instead.
	/// </summary>
	internal class EngineLicense : ProductLicenseProvider
	{
		internal override void EndApplication(LicenseUsageMode a, Type b, LicenseInfo2 c)
		{
			if (LicensingMode.IsAppToolsLicensingMode)
			{
				return;
			}
			base.EndApplication(a, b, c);
		}

		internal override void OnError(LicenseUsageMode a, Type b)
		{
			if (LicensingMode.IsAppToolsLicensingMode)
			{
				return;
			}
			base.OnError(a, b);
		}

		internal override LicenseInfo2 GetRunTimeLicense(Type a)
		{
			if (LicensingMode.IsAppToolsLicensingMode)
			{
				return GetDesignTimeLicense(a);
			}
			return base.GetRunTimeLicense(a);
		}

		public static bool IsLicensed(License a)
		{
			return LicenseExtensions.IsLicensed(a, Features.Engine);
		}

		public static bool IsProLicensed(License a)
		{
			return LicenseExtensions.IsLicensed(a, Features.EnginePro);
		}

		public static bool IsTrial(License a)
		{
			// Any license that is not a ProductLicense2, null included, counts as a trial.
			return !(a is ProductLicense2 license) || license.Info.IsTrial;
		}
	}
}
