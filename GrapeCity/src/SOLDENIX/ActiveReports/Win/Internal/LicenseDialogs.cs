/*
 * Turns a LicenseInfo into the parts of a license dialog: a severity kind, a title, header text,
 * body text, and an optional web link with its caption. Header and body use the same decision
 * order. They split first by design-time versus other usage modes, then by existence, validity,
 * trial state and expiry. The body also reports, through an out parameter, which link the dialog
 * should offer. All text comes from LicenseResource format strings.
 */
using GrapeCity.ActiveReports.Licensing.Resources;
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Win.Internal
{
    internal static class LicenseDialogs
    {
        /// <summary>
        /// Error outranks the other kinds, so an empty, missing or invalid license is Error even if
        /// it is also an expired trial. Only an expired trial gives Warning, and everything else is
        /// Info.
        /// </summary>
        public static LicenseDialogKind GetDialogKind(LicenseInfo info)
        {
            if (info.IsEmpty || !info.Exist || !info.Valid)
                return LicenseDialogKind.Error;
            if (info.IsTrial && info.Expired)
                return LicenseDialogKind.Warning;
            return LicenseDialogKind.Info;
        }

        public static string GetDialogTitle(LicenseInfo info)
        {
            if (info.IsTrial)
                return LicenseResource.TrialVersion;
            return LicenseResource.DialogText;
        }

        public static string GetDialogHeaderText(Type componentType, LicenseInfo info)
            => GetDialogHeaderText(componentType, info, Environment.NewLine);

        /// <summary>
        /// The first matching check wins, so a missing license that is also invalid is reported as
        /// missing. newLine is passed to the format strings so callers can choose their line break.
        /// </summary>
        public static string GetDialogHeaderText(Type componentType, LicenseInfo info, string newLine)
        {
            var componentName = componentType.Name;
            // Only Designtime takes this branch, and every other usage mode gets run-time texts.
            // There is no IsEmpty check here, so an empty info is judged by Exist and Valid.
            if (info.UsageMode == LicenseUsageMode.Designtime)
            {
                if (!info.Exist)
                    return string.Format(LicenseResource.DesignNotExistHeader, ProductName, newLine);
                if (!info.Valid)
                    return string.Format(LicenseResource.DesignInvalidHeader, componentName, newLine);
                // A valid non-trial license yields a header only when IsPRO is false; otherwise it
                // leaves the chain and reaches the throw.
                if (!info.IsTrial)
                {
                    if (!info.IsPRO)
                        return string.Format(LicenseResource.DesignTrialNeverExpiredHeader, ProductName, componentName, newLine);
                }
                else if (!info.Expired)
                    return string.Format(LicenseResource.DesignTrialNotExpiredHeader, ProductName, newLine, info.DaysLeft);
                else return string.Format(LicenseResource.DesignTrialExpiredHeader, ProductName, newLine);
            }
            else
            {
                // At run time emptiness is checked before existence, and its header takes no
                // format arguments.
                if (info.IsEmpty)
                    return string.Format(LicenseResource.RunNoLicenseHeader);
                if (!info.Exist)
                    return string.Format(LicenseResource.RunNotExistHeader, ProductName, componentName, newLine);
                if (!info.Valid)
                    return string.Format(LicenseResource.RunInvalidHeader, componentName, newLine);
                if (!info.IsTrial)
                {
                    if (!info.IsPRO)
                        return string.Format(LicenseResource.RunTrialNeverExpiredHeader, newLine);
                }
                else if (!info.Expired)
                    return string.Format(LicenseResource.RunTrialNotExpiredHeader, newLine, info.DaysLeft);
                else return string.Format(LicenseResource.RunTrialExpiredHeader, newLine);
            }

            // Reached only when no branch returned, which means a valid, existing, non-trial
            // license with IsPRO true.
            throw new InvalidOperationException();
        }

        public static string GetDialogBodyText(Type componentType, LicenseInfo info, out LicenseDialogWebLinkTarget linkTarget)
            => GetDialogBodyText(componentType, info, Environment.NewLine, out linkTarget);

        public static string GetDialogBodyText(Type componentType, LicenseInfo info, string newLine, out LicenseDialogWebLinkTarget linkTarget)
        {
            // This is the default for every path that picks no link. Only the design-time trial
            // and non-PRO paths change it, so run-time bodies always report None.
            linkTarget = LicenseDialogWebLinkTarget.None;
            var componentName = componentType.Name;
            if (info.UsageMode == LicenseUsageMode.Designtime)
            {
                if (!info.Exist)
                    return string.Format(LicenseResource.DesignNotExistBody);
                if (!info.Valid)
                    return string.Format(LicenseResource.DesignInvalidBody);
                if (!info.IsTrial)
                {
                    if (!info.IsPRO)
                    {
                        linkTarget = LicenseDialogWebLinkTarget.GotoWebShop;
                        return string.Format(LicenseResource.DesignTrialNeverExpiredBody);
                    }
                }
                else if (!info.Expired)
                {
                    linkTarget = LicenseDialogWebLinkTarget.GotoWebShop;
                    return string.Format(LicenseResource.DesignTrialNotExpiredBodyShop, info.DaysLeft);
                }
                else
                {
                    linkTarget = LicenseDialogWebLinkTarget.GotoWebShop;
                    // Five format arguments are passed: two contact strings followed by three
                    // copies of newLine.
                    return string.Format(LicenseResource.DesignTrialExpiredBody, "sales@vendor.example", "support@vendor.example", newLine, newLine, newLine);
                }
            }
            else
            {
                if (info.IsEmpty)
                    return string.Format(LicenseResource.RunNoLicenseBody, componentType.Name);
                if (!info.Exist)
                    return string.Format(LicenseResource.RunNotExistBody, componentName);
                if (!info.Valid)
                    return string.Format(LicenseResource.RunInvalidBody, componentName);
                if (!info.IsTrial)
                {
                    if (!info.IsPRO)
                        return string.Format(LicenseResource.RunTrialNeverExpiredBody, componentName);
                }
                else if (!info.Expired)
                    return string.Format(LicenseResource.RunTrialNotExpiredBody, componentName);
                else
                    return string.Format(LicenseResource.RunTrialExpiredBody, componentName);
            }

            throw new InvalidOperationException();
        }

        public static string GetDialogWebLinkText(LicenseDialogWebLinkTarget linkTarget)
        {
            switch (linkTarget)
            {
                case LicenseDialogWebLinkTarget.GotoWebFAQ:
                    return LicenseResource.DesignLinkFAQ;
                case LicenseDialogWebLinkTarget.GotoWebActivation:
                    return LicenseResource.DesignLinkActivation;
                case LicenseDialogWebLinkTarget.GotoWebShop:
                    return LicenseResource.DesignLinkShop;
                default:
                    // None, the value GetDialogBodyText leaves when no link applies, has no
                    // caption and ends up here.
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Built once, on first use of the class, from the major version. The design-time headers
        /// and the run-time missing-license header insert it.
        /// </summary>
        static readonly string ProductName = string.Format(LicenseResource.About_ProductName, ProductMetadata.MajorVersion);
    }
}
