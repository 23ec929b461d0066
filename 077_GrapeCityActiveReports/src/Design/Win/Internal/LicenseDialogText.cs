/*
 * Turns a LicenseInfo into the parts of a license dialog: its severity, title, header, body and
 * the caption of an optional web link. Header and body follow the same decision ladder, split by
 * usage mode. Design time tests existence, validity, trial state and expiry, then non-PRO, while
 * run time tests emptiness first. The body method also reports which link goes with the text, and
 * the link-text method turns that target into a caption. States the ladder does not cover throw
 * InvalidOperationException.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Licensing.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class LicenseDialogText
    {
        /// <summary>
        /// Error wins for an empty, missing or invalid license, and Warning is only for an expired
        /// trial. Anything else, including an expired non-trial license, is Info.
        /// </summary>
        public static LicenseDialogKind GetDialogKind(LicenseInfo license)
        {
            if (license.IsEmpty || !license.Exist || !license.Valid)
            {
                return LicenseDialogKind.Error;
            }
            else
            {
                return license.IsTrial && license.Expired ? LicenseDialogKind.Warning : LicenseDialogKind.Info;
            }
        }

        /// <summary>
        /// Computed once, when the class is first used, from the About_ProductName resource and the
        /// major version.
        /// </summary>
        private static readonly string ProductName = string.Format(LicenseResource.About_ProductName, ProductInfo.MajorVersion);

        public static string GetDialogTitle(LicenseInfo license)
        {
            if (license.IsTrial)
            {
                return LicenseResource.TrialVersion;
            }
            else
            {
                return LicenseResource.DialogText;
            }
        }

        /// <summary>
        /// Uses the platform newline; the other overload lets callers supply their own break
        /// string.
        /// </summary>
        public static string GetDialogHeaderText(Type componentType, LicenseInfo license)
        {
            return GetDialogHeaderText(componentType, license, Environment.NewLine);
        }
        public static string GetDialogHeaderText(Type componentType, LicenseInfo license, string LineBreak)
        {
            string componentName = componentType.Name;

            // Design time has no IsEmpty test, so an empty license here is judged by Exist and
            // Valid alone.
            if (license.UsageMode == LicenseUsageMode.Designtime)
            {
                if (!license.Exist)
                {
                    return
                        string.Format(LicenseResource.DesignNotExistHeader, ProductName, LineBreak);
                }
                else if (!license.Valid)
                {
                    return
                        string.Format(LicenseResource.DesignInvalidHeader, componentName, LineBreak);
                }
                else if (license.IsTrial)
                {
                    if (!license.Expired)
                    {
                        // The format receives the product name, the break string and the days
                        // left, in that order; a trial with 10 days left fills the last slot with
                        // 10.
                        return
                            string.Format(LicenseResource.DesignTrialNotExpiredHeader, ProductName, LineBreak, license.DaysLeft);
                    }
                    else
                    {
                        return string.Format(LicenseResource.DesignTrialExpiredHeader, ProductName, LineBreak);
                    }
                }
                else if (!license.IsPRO)
                {
                    // Reached for an existing, valid, non-trial license that is not PRO.
                    return
                        string.Format(LicenseResource.DesignTrialNeverExpiredHeader, ProductName, componentName, LineBreak);
                }
            }
            else
            {
                // Run time checks IsEmpty before Exist, which gives a no-license message distinct
                // from the missing-license one.
                if (license.IsEmpty)
                {
                    return string.Format(LicenseResource.RunNoLicenseHeader);
                }
                else if (!license.Exist)
                {
                    return string.Format(LicenseResource.RunNotExistHeader, ProductName, componentName, LineBreak);
                }
                else if (!license.Valid)
                {
                    return
                        string.Format(LicenseResource.RunInvalidHeader, componentName, LineBreak);
                }
                else if (license.IsTrial)
                {
                    if (!license.Expired)
                    {
                        return string.Format(LicenseResource.RunTrialNotExpiredHeader, LineBreak, license.DaysLeft);
                    }
                    else
                    {
                        return string.Format(LicenseResource.RunTrialExpiredHeader, LineBreak);
                    }
                }
                else if (!license.IsPRO)
                {
                    return string.Format(LicenseResource.RunTrialNeverExpiredHeader, LineBreak);
                }
            }

            // An existing, valid, non-trial PRO license matches no branch, so callers must not ask
            // for header text in that state.
            throw new InvalidOperationException();
        }

        public static string GetDialogBodyText(Type componentType, LicenseInfo license, out LicenseDialogWebLinkTarget linkUrlType)
        {
            return GetDialogBodyText(componentType, license, Environment.NewLine, out linkUrlType);
        }

        public static string GetDialogBodyText(Type componentType, LicenseInfo license, string LineBreak, out LicenseDialogWebLinkTarget linkUrlType)
        {
            // Defaults to no link. Only the design-time trial and non-PRO branches set the shop
            // link, and run-time texts never carry one.
            linkUrlType = LicenseDialogWebLinkTarget.None;
            string componentName = componentType.Name;

            if (license.UsageMode == LicenseUsageMode.Designtime)
            {
                if (!license.Exist)
                {
                    return
                        string.Format(LicenseResource.DesignNotExistBody);
                }
                else if (!license.Valid)
                {
                    return
                        string.Format(LicenseResource.DesignInvalidBody);
                }
                else if (license.IsTrial)
                {
                    if (!license.Expired)
                    {
                        linkUrlType = LicenseDialogWebLinkTarget.GotoWebShop;
                        return
                            string.Format(LicenseResource.DesignTrialNotExpiredBodyShop, license.DaysLeft);
                    }
                    else
                    {
                        linkUrlType = LicenseDialogWebLinkTarget.GotoWebShop;
                        // The arguments fill in the sales and support addresses, then three break
                        // strings, so the resource decides where lines split.
                        return
                            string.Format(LicenseResource.DesignTrialExpiredBody, ProductResources.ActiveReportsSalesEmail, ProductResources.ActiveReportsSupportEmail, LineBreak, LineBreak, LineBreak);
                    }
                }
                else if (!license.IsPRO)
                {
                    linkUrlType = LicenseDialogWebLinkTarget.GotoWebShop;
                    return
                        string.Format(LicenseResource.DesignTrialNeverExpiredBody);
                }
            }
            else
            {
                if (license.IsEmpty)
                {
                    return string.Format(LicenseResource.RunNoLicenseBody, componentType.Name);
                }
                else if (!license.Exist)
                {
                    return
                        string.Format(LicenseResource.RunNotExistBody, componentName);
                }
                else if (!license.Valid)
                {
                    return
                        string.Format(LicenseResource.RunInvalidBody, componentName);
                }
                else if (license.IsTrial)
                {
                    if (!license.Expired)
                    {
                        return
                            string.Format(LicenseResource.RunTrialNotExpiredBody, componentName);
                    }
                    else
                    {
                        return string.Format(LicenseResource.RunTrialExpiredBody, componentName);
                    }
                }
                else if (!license.IsPRO)
                {
                    return string.Format(LicenseResource.RunTrialNeverExpiredBody, componentName);
                }
            }

            // The same uncovered state as in the header method: a valid, existing, non-trial PRO
            // license throws.
            throw new InvalidOperationException();
        }

        public static string GetDialogWebLinkText(LicenseDialogWebLinkTarget linkUrlType)
        {
            // None, like any unlisted value, throws, so callers must test the out value from
            // GetDialogBodyText for None before asking for a caption.
            switch (linkUrlType)
            {
                case LicenseDialogWebLinkTarget.GotoWebFAQ:
                    return LicenseResource.DesignLinkFAQ;
                case LicenseDialogWebLinkTarget.GotoWebActivation:
                    return LicenseResource.DesignLinkActivation;
                case LicenseDialogWebLinkTarget.GotoWebShop:
                    return LicenseResource.DesignLinkShop;
                default:
                    throw new InvalidOperationException();
            }
        }
    }
}
