/*
 * Picks the kind, title, header and body of a license dialog from a GcLicenseInfo, filling
 * resource format strings with the product name, the component type's name, line breaks and days
 * left. The header and body methods test the same states in the same order, so a state yields a
 * matching header and body pair. States that no branch matches end in InvalidOperationException.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Licensing.Tools;
using GrapeCity.Licenses;

namespace GrapeCity.ActiveReports.Licensing.Resources
{
	[SuppressMessage("Microsoft.Design", "CA1052:StaticHolderTypesShouldBeSealed", Justification = "Generated code.")]
	internal static class LicenseDialogResource
	{
		/// <summary>
		/// Built once when the type initializes, by putting the major version into the
		/// About_ProductName format. Every method below then reuses that one string.
		/// </summary>
		private static readonly string ProductName = string.Format(Resources.LicenseResource.About_ProductName, global::AssemblyInfo.MajorVersion);

		public static LicenseDialogKind GetDialogKind(GcLicenseInfo licenseInfo)
		{
			// Error checks come first, so an invalid license is an Error even if it is also an
			// expired trial.
			if (licenseInfo.IsEmpty == true
				|| licenseInfo.Exist == false
				|| licenseInfo.Valid == false)
			{
				return LicenseDialogKind.Error;
			}

			// Example: a valid, existing trial with Expired true is a Warning. The same trial with
			// Expired false falls through to Info, as does a valid PRO license.
			if (licenseInfo.IsStandard == true
				|| (licenseInfo.IsTrial == true && licenseInfo.Expired == true)
				|| (licenseInfo.IsSubscription == true && licenseInfo.Expired == true))
			{
				return LicenseDialogKind.Warning;
			}

			return LicenseDialogKind.Info;
		}

		public static string GetDialogTitle(GcLicenseInfo licenseInfo)
		{
			// Only the trial flag matters here. An expired trial still gets the trial title.
			if (licenseInfo.IsTrial)
			{
				return Resources.LicenseResource.TrialVersion;
			}

			return Resources.LicenseResource.DialogText;
		}

		/// <summary>
		/// Uses Environment.NewLine as the line break; the other overload lets the caller choose
		/// it.
		/// </summary>
		public static string GetDialogHeaderText(Type componentType, GcLicenseInfo licenseInfo)
		{
			return GetDialogHeaderText(componentType, licenseInfo, Environment.NewLine);
		}

		public static string GetDialogHeaderText(Type componentType, GcLicenseInfo licenseInfo, string newLine)
		{
			// The requested component name.
			var componentName = componentType.Name;

			// The design-time branch never tests IsEmpty. The run-time branch tests it first.
			if (licenseInfo.UsageMode == LicenseUsageMode.Designtime)
			{
				if (licenseInfo.Exist == false)
				{
					return string.Format(Resources.LicenseResource.DesignNotExistHeader, ProductName, newLine);
				}

				if (licenseInfo.Valid == false)
				{
					return string.Format(Resources.LicenseResource.DesignInvalidHeader, componentName, newLine);
				}

				// A valid design-time license that is not a trial, is not an expired subscription
				// and has IsPRO true matches no branch and reaches the throw.
				if (licenseInfo.IsTrial == false)
				{
					if (licenseInfo.IsSubscription == true && licenseInfo.Expired == true)
					{
						return string.Format(Resources.LicenseResource.DesignSubscriptionExpiredHeader, componentName, newLine);
					}

					if (licenseInfo.IsPRO == false)
					{
						return string.Format(Resources.LicenseResource.DesignTrialNeverExpiredHeader, ProductName, componentName, newLine);
					}
				}
				else
				{
					if (licenseInfo.Expired == false)
					{
						// DaysLeft is the third format argument, after ProductName and newLine.
						return string.Format(
							Resources.LicenseResource.DesignTrialNotExpiredHeader,
							ProductName,
							newLine,
							licenseInfo.DaysLeft // The number of days after which the trial expires.
							);
					}

					return string.Format(Resources.LicenseResource.DesignTrialExpiredHeader, ProductName, newLine);
				}
			}
			else
			{
				if (licenseInfo.IsEmpty == true)
				{
					return string.Format(Resources.LicenseResource.RunNoLicenseHeader);
				}

				if (licenseInfo.Exist == false)
				{
					return string.Format(Resources.LicenseResource.RunNotExistHeader, ProductName, componentName, newLine);
				}

				if (licenseInfo.Valid == false)
				{
					return string.Format(Resources.LicenseResource.RunInvalidHeader, componentName, newLine);
				}

				// Unlike design time, run time has no subscription-expired case; a valid non-trial
				// license with IsPRO true reaches the throw.
				if (licenseInfo.IsTrial == false)
				{
					if (licenseInfo.IsPRO == false)
					{
						return string.Format(Resources.LicenseResource.RunTrialNeverExpiredHeader, newLine);
					}
				}
				else
				{
					if (licenseInfo.Expired == false)
					{
						return string.Format(
							Resources.LicenseResource.RunTrialNotExpiredHeader,
							newLine,
							licenseInfo.DaysLeft // The number of days after which the trial expires.
							);
					}

					return string.Format(Resources.LicenseResource.RunTrialExpiredHeader, newLine);
				}
			}

			// Reached only by states that no branch above handles.
			throw new InvalidOperationException();
		}

		public static string GetDialogBodyText(Type componentType, GcLicenseInfo licenseInfo)
		{
			var componentName = componentType.Name;
			// The body has no newLine parameter, so its line breaks always come from
			// Environment.NewLine.
			var newLine = Environment.NewLine;

			if (licenseInfo.UsageMode == LicenseUsageMode.Designtime)
			{
				if (licenseInfo.Exist == false)
				{
					return string.Format(Resources.LicenseResource.DesignNotExistBody);
				}

				if (licenseInfo.Valid == false)
				{
					return string.Format(Resources.LicenseResource.DesignInvalidBody);
				}

				if (licenseInfo.IsTrial == false)
				{
					if (licenseInfo.IsSubscription &&
						licenseInfo.Expired)
					{
						// newLine is passed twice so the format string can use line breaks at two
						// different argument positions.
						return string.Format(Resources.LicenseResource.DesignSubscriptionExpiredBody, ProductName, newLine, newLine);
					}

					if (licenseInfo.IsPRO == false)
					{
						return string.Format(Resources.LicenseResource.DesignTrialNeverExpiredBody, ProductName, componentType.Name);
					}
				}
				else
				{
					if (licenseInfo.Expired == false)
					{
						return string.Format(
							Resources.LicenseResource.DesignTrialNotExpiredBodyShop,
							licenseInfo.DaysLeft // The number of days after which the trial expires.
							);
					}

					// Three line-break arguments follow the two fixed contact strings.
					return string.Format(Resources.LicenseResource.DesignTrialExpiredBody,
						"sales@vendor.example", "engagement@vendor.example",
						newLine, newLine, newLine);
				}
			}
			else
			{
				if (licenseInfo.IsEmpty == true)
				{
					// The run-time body checks states in the same order as the run-time header,
					// starting with an empty license.
					return string.Format(Resources.LicenseResource.RunNoLicenseBody, componentType.Name);
				}

				if (licenseInfo.Exist == false)
				{
					return string.Format(Resources.LicenseResource.RunNotExistBody,
						componentName // Component name.
						);
				}

				if (licenseInfo.Valid == false)
				{
					return string.Format(Resources.LicenseResource.RunInvalidBody,
						componentName // Component name.
						);
				}

				if (licenseInfo.IsTrial == false)
				{
					if (licenseInfo.IsPRO == false)
					{
						return string.Format(Resources.LicenseResource.RunTrialNeverExpiredBody,
							componentName // Component name.
							);
					}
				}
				else
				{
					if (licenseInfo.Expired == false)
					{
						return string.Format(Resources.LicenseResource.RunTrialNotExpiredBody,
							componentName // Component name.
							);
					}

					return string.Format(Resources.LicenseResource.RunTrialExpiredBody, componentName);
				}
			}

			// Matches the header's throw: a valid, non-trial license with IsPRO true has no body
			// text.
			throw new InvalidOperationException();
		}
	}
}
