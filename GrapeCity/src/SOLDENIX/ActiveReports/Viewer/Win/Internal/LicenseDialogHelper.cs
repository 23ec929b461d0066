/*
 * Turns a LicenseInfo into what the license dialog shows: the icon kind, the title, a header and a
 * body text, and the label of an optional web link. The header and body methods test the same
 * facts in the same order: usage mode first, then missing, invalid, trial and expired, and last
 * the professional flag. The first test that matches picks a resource string, filled in with the
 * type name, the product name, a newline or the days left. A license that matches no test throws
 * InvalidOperationException, so callers may ask for these texts only when a dialog is actually
 * due.
 */
using GrapeCity.Licenses;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using GrapeCity.ActiveReports.Licensing.Resources;
	using GrapeCity.Common;

	static class LicenseDialogHelper
	{
		/// <summary>
		/// Computed once, when the class is first used, by formatting the product-name resource
		/// with the executing assembly's major version taken from ProductDetails2.
		/// </summary>
		private static readonly string ProductName = string.Format(
			GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.About_ProductName,
			ProductDetails2.MajorVersion);

		/// <summary>
		/// Error covers empty, missing and invalid licenses. Warning is returned only for an
		/// expired trial. Every other case, including a trial that is still running, gets Info.
		/// </summary>
		public static LicenseDialogKind GetDialogKind(LicenseInfo info)
		{
			if (info.IsEmpty || !info.Exist || !info.Valid)
			{
				return LicenseDialogKind.Error;
			}
			// 超期试用版
			if (info.IsTrial && info.Expired)
			{
				return LicenseDialogKind.Warning;
			}
			return LicenseDialogKind.Info;
		}
		
		/// <summary>
		/// Only the trial flag matters here: an expired trial still gets the trial title.
		/// </summary>
		public static string GetDialogTitle(LicenseInfo info)
		{
			if (info.IsTrial)
			{
				return GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.TrialVersion;
			}
			return GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.DialogText;
		}

		/// <summary>
		/// Convenience overload that uses Environment.NewLine; the other overload lets the caller
		/// choose the line separator.
		/// </summary>
		public static string GetDialogHeaderText(Type type, LicenseInfo info)
			=> GetDialogHeaderText(type, info, Environment.NewLine);

	    public static string GetDialogHeaderText(Type type, LicenseInfo info, string newLine)
        {
            // The simple name without namespace, so a type Ns.Sub.ViewerControl contributes
            // "ViewerControl".
            string licenseName = type.Name;
	        // The design-time branch never tests IsEmpty: an empty info has Exist false, so it
	        // lands in the not-exist case.
	        if (info.UsageMode == LicenseUsageMode.Designtime)
            {
                if (!info.Exist)
                {
                    return string.Format(
                        GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.DesignNotExistHeader,
                        LicenseDialogHelper.ProductName,
                        newLine
                    );
                }
                else if (!info.Valid)
                {
                    return string.Format(
                        GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.DesignInvalidHeader,
                        licenseName,
                        newLine
                        );
                }
                else if (info.IsTrial)
                {
                    if (info.Expired)
                    {
                        return string.Format(
	                        GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.DesignTrialExpiredHeader,
	                        LicenseDialogHelper.ProductName,
	                        newLine
                        );
                    }
                    else
                    {
                        // DaysLeft is the third format argument, so it fills placeholder {2}; with
                        // 12 days left the header shows 12.
                        return string.Format(
	                        GrapeCity.ActiveReports.Licensing.Resources.LicenseResource
		                        .DesignTrialNotExpiredHeader,
	                        LicenseDialogHelper.ProductName,
	                        newLine,
	                        info.DaysLeft
                        );
                    }
                }
                else if (!info.IsPRO)
                {
                    return string.Format(
	                    GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.DesignTrialNeverExpiredHeader,
	                    LicenseDialogHelper.ProductName,
	                    licenseName,
	                    newLine
	                );
                }
            }
            else
            {
	            // At run time IsEmpty is tested first, so an info built from the usage mode alone
	            // gets the no-license header instead of the not-exist one.
	            if (info.IsEmpty)
	            {
		            // Format is called with no arguments; it still turns doubled braces into
		            // single ones, and a placeholder in the resource would throw FormatException.
		            return string.Format(GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.RunNoLicenseHeader);
	            }
	            else
	            {
		            if (!info.Exist)
		            {
			            return string.Format(
				            GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.RunNotExistHeader,
				            LicenseDialogHelper.ProductName,
				            licenseName,
				            newLine);
		            }
		            else if (!info.Valid)
		            {
			            return string.Format(
				            GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.RunInvalidHeader,
				            licenseName,
				            newLine);
		            }
		            else if (info.IsTrial)
		            {
			            if (info.Expired)
			            {
				            return string.Format(
					            GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.RunTrialExpiredHeader,
					            newLine);
			            }
			            else
			            {
				            return string.Format(
					            GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.RunTrialNotExpiredHeader,
					            newLine,
					            info.DaysLeft);
			            }
		            }
		            else if (!info.IsPRO)
		            {
			            return string.Format(
				            GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.RunTrialNeverExpiredHeader,
				            newLine);
		            }
	            }
            }

            // Reached in either mode only by a license that exists, is valid, is not a trial and
            // carries the Professional feature. Expiry plays no part in this outcome.
            throw new InvalidOperationException();
        }

        public static string GetDialogBodyText(Type type, LicenseInfo info, out LicenseDialogWebLinkTarget webLinkTarget)
			=> GetDialogBodyText(type, info, Environment.NewLine, out webLinkTarget);

        /// <summary>
        /// Return the body text of the license dialog box.
        /// </summary>
        /// <param name="newLine">If the text contains a newline, use the newline characters specified in newLine when joining the lines.</param>
        /// <param name="webLinkTarget">
        /// If the value is not None, display the WebLink Label on the License Dialog box.
        /// </param>
        public static string GetDialogBodyText(Type type, LicenseInfo info, string newLine, out LicenseDialogWebLinkTarget webLinkTarget)
        {
	        // Set to None first, so every return leaves a defined value. Only the design-time
	        // trial and non-professional branches change it, always to GotoWebShop; run-time texts
	        // never come with a link.
	        webLinkTarget = LicenseDialogWebLinkTarget.None;

            string licenseName = type.Name;
            if (info.UsageMode == LicenseUsageMode.Designtime)
            {
                if (!info.Exist)
                {
                    return string.Format(GrapeCity.ActiveReports.Licensing.Resources.LicenseResource
                        .DesignNotExistBody);
                }

                if (!info.Valid)
                {
                    return string.Format(
                        GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.DesignInvalidBody);
                }

                if (info.IsTrial)
                {
                    if (!info.Expired)
                    {
                        webLinkTarget = LicenseDialogWebLinkTarget.GotoWebShop;
                        return string.Format(
                            GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.DesignTrialNotExpiredBodyShop,
                            info.DaysLeft);
                    }
                    else
                    {
                        webLinkTarget = LicenseDialogWebLinkTarget.GotoWebShop;
                        // The sales and support contacts fill {0} and {1}, and the three newLine
                        // copies fill {2} to {4}.
                        return string.Format(GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.DesignTrialExpiredBody,
                            AboutResources.ActiveReportsSalesEmail,
                            AboutResources.ActiveReportsSupportEmail,
                            newLine, newLine, newLine);
                    }
                }
                else if (!info.IsPRO)
                {
                    webLinkTarget = LicenseDialogWebLinkTarget.GotoWebShop;
                    return string.Format(
	                    GrapeCity.ActiveReports.Licensing.Resources.LicenseResource
		                    .DesignTrialNeverExpiredBody);
                }
            }
            else
            {
                if (info.IsEmpty)
                {
                    // type.Name is the same value as licenseName.
                    return string.Format(GrapeCity.ActiveReports.Licensing.Resources.LicenseResource
                        .RunNoLicenseBody, type.Name);
                }
                if (!info.Exist)
                {
                    return string.Format(GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.RunNotExistBody,
                        licenseName);
                }

                if (!info.Valid)
                {
                    return string.Format(GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.RunInvalidBody,
                        licenseName);
                }

                if (info.IsTrial)
                {
                    if (!info.Expired)
                    {
                        return string.Format(GrapeCity.ActiveReports.Licensing.Resources.LicenseResource
                            .RunTrialNotExpiredBody, licenseName);
                    }

                    return string.Format(GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.RunTrialExpiredBody,
                        licenseName);
                }
                else if (!info.IsPRO)
                {
                    return string.Format(
	                    GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.RunTrialNeverExpiredBody,
	                    licenseName);
                }
            }

            // Same dead end as the header: a valid, non-trial license with the Professional
            // feature has no body text.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Only the three named targets have a label; None or any other value throws.
        /// GetDialogBodyText produces only GotoWebShop, so the FAQ and activation cases are never
        /// reached from it.
        /// </summary>
        public static string GetDialogWebLinkText(LicenseDialogWebLinkTarget webLinkTarget)
        {
	        switch (webLinkTarget)
	        {
				case LicenseDialogWebLinkTarget.GotoWebFAQ:
		        {
			        return GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.DesignLinkFAQ;
		        }
				case LicenseDialogWebLinkTarget.GotoWebActivation:
                {
                    return GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.DesignLinkActivation;
                }
				case LicenseDialogWebLinkTarget.GotoWebShop:
                {
                    return GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.DesignLinkShop;
                }
	        }

	        throw new InvalidOperationException();
        }
	}
}
