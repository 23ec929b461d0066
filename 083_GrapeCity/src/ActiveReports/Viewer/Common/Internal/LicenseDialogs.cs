/*
 * Maps a license state to the kind, title, header and body text of a license dialog. Each text is
 * built by choosing a resource format string and filling it with the product name, the component
 * type name, line breaks, contact constants or the remaining days. Header and body text use the
 * same branch order, split first by design-time versus run-time use, so one license state selects
 * matching header and body templates.
 */
using System;

#nullable enable
namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	using GrapeCity.ActiveReports.Licensing.Resources;

	internal static class LicenseDialogs
	{
		/// <summary>
		/// Error takes precedence: an empty, missing or invalid license is an Error even if it is
		/// also standard or expired. A standard license, or an expired trial or subscription, is a
		/// Warning, and all remaining states give Info.
		/// </summary>
		public static LicenseDialogKind GetDialogKind(LicenseInfo licenseInfo)
		{
			if (licenseInfo.IsEmpty || !licenseInfo.Exist || !licenseInfo.Valid)
				return LicenseDialogKind.Error;
			else if (licenseInfo.IsStandard || (licenseInfo.IsTrial && licenseInfo.Expired) ||
				(licenseInfo.IsSubscription && licenseInfo.Expired))
				return LicenseDialogKind.Warning;
			return LicenseDialogKind.Info;
		}

		public static string GetDialogTitle(LicenseInfo licenseInfo)
		{
			if (licenseInfo.IsTrial)
				return LicenseResource.TrialVersion;
			return LicenseResource.DialogText;
		}

		/// <summary>
		/// Computed once, when the class is first used, by inserting the major version into the
		/// product-name template; it is shared by the header and body texts.
		/// </summary>
		private static readonly string ProductName = string.Format(LicenseResource.About_ProductName, ProductVersionInfo.MajorVersion);

		public static string GetDialogHeaderText(Type componentType, LicenseInfo licenseInfo) => GetDialogHeaderText(componentType, licenseInfo, Environment.NewLine);

		/// <summary>
		/// The first matching condition decides, so at design time a missing license wins over an
		/// invalid one. Only the unexpired trial templates also receive DaysLeft. Run time checks
		/// IsEmpty first and has no subscription branch, so a valid, expired PRO subscription falls
		/// through to the throw.
		/// </summary>
		public static string GetDialogHeaderText(Type componentType, LicenseInfo licenseInfo, string newLine)
		{
			string componentName = componentType.Name;
			if (licenseInfo.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime)
			{
				if (!licenseInfo.Exist)
					return string.Format(LicenseResource.DesignNotExistHeader, ProductName, newLine);
				else if (!licenseInfo.Valid)
					return string.Format(LicenseResource.DesignInvalidHeader, componentName, newLine);
				else if (licenseInfo.IsTrial)
				{
					if (licenseInfo.Expired)
						return string.Format(LicenseResource.DesignTrialExpiredHeader, ProductName, newLine);
					return string.Format(LicenseResource.DesignTrialNotExpiredHeader, ProductName, newLine, licenseInfo.DaysLeft);
				}
				else if (licenseInfo.IsSubscription && licenseInfo.Expired)
					return string.Format(LicenseResource.DesignSubscriptionExpiredHeader, componentName, newLine);
				else if (!licenseInfo.IsPRO)
					return string.Format(LicenseResource.DesignTrialNeverExpiredHeader, ProductName, componentName, newLine);
			}
			else
			{
				if (licenseInfo.IsEmpty)
					return string.Format(LicenseResource.RunNoLicenseHeader);
				else if (!licenseInfo.Exist)
					return string.Format(LicenseResource.RunNotExistHeader, ProductName, componentName, newLine);
				else if (!licenseInfo.Valid)
					return string.Format(LicenseResource.RunInvalidHeader, componentName, newLine);
				else if (licenseInfo.IsTrial)
				{
					if (licenseInfo.Expired)
						return string.Format(LicenseResource.RunTrialExpiredHeader, newLine);
					return string.Format(LicenseResource.RunTrialNotExpiredHeader, newLine, licenseInfo.DaysLeft);
				}
				else if (!licenseInfo.IsPRO)
					return string.Format(LicenseResource.RunTrialNeverExpiredHeader, newLine);
			}
			// Reached when no branch matches, for example a valid, non-trial PRO license, so
			// callers must only request header text for states that have a template.
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Mirrors the header's branch order. For an expired design-time trial, the body receives
		/// the sales and support contact constants plus three line breaks.
		/// </summary>
		public static string GetDialogBodyText(Type componentType, LicenseInfo licenseInfo)
		{
			var componentName = componentType.Name;
			string NL = Environment.NewLine;

			if (licenseInfo.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime)
			{
				if (!licenseInfo.Exist)
					return string.Format(LicenseResource.DesignNotExistBody);
				else if (!licenseInfo.Valid)
					return string.Format(LicenseResource.DesignInvalidBody);
				else if (licenseInfo.IsTrial)
				{
					if (licenseInfo.Expired)
						return string.Format(LicenseResource.DesignTrialExpiredBody, LicenseAssets.ActiveReportsSalesEmail, LicenseAssets.ActiveReportsSupportEmail, NL, NL, NL);
					return string.Format(LicenseResource.DesignTrialNotExpiredBodyShop, licenseInfo.DaysLeft);
				}
				else if (licenseInfo.IsSubscription && licenseInfo.Expired)
					return string.Format(LicenseResource.DesignSubscriptionExpiredBody, ProductName, NL, NL);
				else if (!licenseInfo.IsPRO)
					return string.Format(LicenseResource.DesignTrialNeverExpiredBody, ProductName, componentType.Name);
			}
			else
			{
				if (licenseInfo.IsEmpty)
					return string.Format(LicenseResource.RunNoLicenseBody, componentType.Name);
				else if (!licenseInfo.Exist)
					return string.Format(LicenseResource.RunNotExistBody, componentName);
				else if (!licenseInfo.Valid)
					return string.Format(LicenseResource.RunInvalidBody, componentName);
				else if (licenseInfo.IsTrial)
				{
					if (licenseInfo.Expired)
						return string.Format(LicenseResource.RunTrialExpiredBody, componentName);
					return string.Format(LicenseResource.RunTrialNotExpiredBody, componentName);
				}
				else if (!licenseInfo.IsPRO)
					return string.Format(LicenseResource.RunTrialNeverExpiredBody, componentName);
			}
			// As with the header, states that have no body template, such as a valid non-expired
			// PRO license, end here.
			throw new InvalidOperationException();
		}

	}
}
