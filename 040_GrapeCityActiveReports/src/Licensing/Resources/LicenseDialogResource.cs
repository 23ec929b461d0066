/*
 * Builds the kind, title, header and body text of the license dialog from a GcLicenseInfo by
 * formatting LicenseResource templates. Header and body follow the same decision order: usage mode
 * (design time or any other), then empty, missing or invalid, then trial or not, expiry and PRO
 * state, with each case choosing its own template and arguments. ProductName is formatted once
 * from the major version and shared by these templates. A non-trial PRO license matches no case
 * and ends in InvalidOperationException, unless it is an expired subscription at design time.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Licensing.Resources
{
    /// <summary>
    /// The text in License Dialog.
    /// </summary>
    internal static class LicenseDialogResource
    {
        /// <summary>
        /// Built once, when the class is first used, from the major version; it is passed to the
        /// templates that take the product name.
        /// </summary>
        private static readonly string ProductName = string.Format(LicenseResource.About_ProductName, AssemblyInfo.MajorVersion);

        // Title
        #region Dialog Title
        public static LicenseDialogKind GetDialogKind(Licenses.GcLicenseInfo licenseInfo)
        {
            // Checks run in order, so an empty, missing or invalid license is an Error before the
            // kind of license is considered.
            if (licenseInfo.IsEmpty
                || !licenseInfo.Exist
                || !licenseInfo.Valid)
            {
                return LicenseDialogKind.Error;
            }

            // Standard licenses, and trial or subscription licenses that have expired, give
            // Warning; every other valid license is Info. For example, a valid unexpired trial is
            // Info, and the same trial once expired is Warning.
            if (licenseInfo.IsStandard
                || (licenseInfo.IsTrial && licenseInfo.Expired)
                || (licenseInfo.IsSubscription && licenseInfo.Expired))
            {
                return LicenseDialogKind.Warning;
            }

            return LicenseDialogKind.Info;
        }



        /// <summary>
        /// Get the dialog title text.
        /// </summary>
        /// <param name="licenseInfo">The license information including DaysLeft,Expired etc.</param>
        /// <returns>The dialog title.</returns>
        public static string GetDialogTitle(
            Licenses.GcLicenseInfo licenseInfo)
        {
            // The title depends only on the trial flag and not on expiry or validity, so an
            // expired trial still gets the trial title.
            if (licenseInfo.IsTrial)
            {
                return LicenseResource.TrialVersion;
            }
            return LicenseResource.DialogText;
        }
        #endregion

        // Headers
        #region Dialog Header

        /// <summary>
        /// Get the dialog header text.
        /// </summary>
        /// <param name="componentType">The licensed type.DR.</param>
        /// <param name="licenseInfo">The license information including license kind,Exist,Valid,UsageMode, DaysLeft,Expired etc.</param>
        /// <returns>The dialog header text.</returns>
        /// <exception cref="System.InvalidOperationException">Reach by default, mean not support such condition.</exception>
        public static string GetDialogHeaderText(
            Type componentType,
            Licenses.GcLicenseInfo licenseInfo)
        {
            // Passes Environment.NewLine as the break placed into the templates; the
            // three-argument overload lets callers pass another break string.
            return GetDialogHeaderText(componentType, licenseInfo, Environment.NewLine);
        }

        /// <summary>
        /// Get the dialog header text.
        /// </summary>
        /// <param name="componentType">The licensed type.DR.</param>
        /// <param name="licenseInfo">The license information including license kind,Exist,Valid,UsageMode, DaysLeft,Expired etc.</param>
        /// <param name="newLine">The environment new line character kind.</param>
        /// <returns>The dialog header text.</returns>
        /// <exception cref="System.InvalidOperationException">Reach by default, mean not support such condition.</exception>
        public static string GetDialogHeaderText(
            Type componentType,
            Licenses.GcLicenseInfo licenseInfo,
            string newLine)
        {
            // componentType must not be null because its Name is read first, even in branches that
            // do not use it; only the simple name, without namespace, reaches the templates.
            string type = componentType.Name;

            // Any usage mode other than Designtime takes the run-time branch.
            if (licenseInfo.UsageMode == LicenseUsageMode.Designtime)
            {
                if (!licenseInfo.Exist)
                    return string.Format(LicenseResource.DesignNotExistHeader, ProductName, newLine);
                if (!licenseInfo.Valid)
                    return string.Format(LicenseResource.DesignInvalidHeader, type, newLine);

                // The expired-subscription test comes before the PRO test, so at design time an
                // expired PRO subscription still gets a header.
                if (!licenseInfo.IsTrial)
                {
                    if (licenseInfo.IsSubscription && licenseInfo.Expired)
                    {
                        return string.Format(LicenseResource.DesignSubscriptionExpiredHeader, type, newLine);
                    }

                    // Non-trial licenses that are not PRO use the never-expired template with the
                    // product name and type.
                    if (!licenseInfo.IsPRO)
                        return string.Format(LicenseResource.DesignTrialNeverExpiredHeader, ProductName, type, newLine);
                }
                else
                {
                    // The unexpired trial template receives DaysLeft as its third argument.
                    if (!licenseInfo.Expired)
                        return string.Format(LicenseResource.DesignTrialNotExpiredHeader,
                            ProductName, newLine, licenseInfo.DaysLeft);

                    return string.Format(LicenseResource.DesignTrialExpiredHeader,
                        ProductName, newLine);
                }
            }
            else
            {
                // Only run time checks IsEmpty, and before existence; this template takes no
                // arguments, so newLine is not used here.
                if (licenseInfo.IsEmpty)
                    return string.Format(LicenseResource.RunNoLicenseHeader);
                if (!licenseInfo.Exist)
                    return string.Format(LicenseResource.RunNotExistHeader, ProductName, type, newLine);
                if (!licenseInfo.Valid)
                    return string.Format(LicenseResource.RunInvalidHeader, type, newLine);

                // Run time has no subscription case, so a non-trial PRO license of any kind
                // reaches the throw.
                if (!licenseInfo.IsTrial)
                {
                    if (!licenseInfo.IsPRO)
                        return string.Format(LicenseResource.RunTrialNeverExpiredHeader,
                            newLine);
                }
                else
                {
                    if (!licenseInfo.Expired)
                        return string.Format(LicenseResource.RunTrialNotExpiredHeader,
                            newLine, licenseInfo.DaysLeft);
                    else
                        return string.Format(LicenseResource.RunTrialExpiredHeader,
                            newLine);
                }
            }

            // Reached only for non-trial PRO licenses that no branch above matches.
            throw new InvalidOperationException();
        }
        #endregion

        // Body text
        #region Dialog Body

        /// <summary>
        /// Get the dialog body text.
        /// </summary>
        /// <param name="componentType">The licensed type.DR.</param>
        /// <param name="licenseInfo">The license information including license kind,Exist,Valid,UsageMode, DaysLeft,Expired etc.</param>
        /// <returns>The dialog body text.</returns>
        /// <exception cref="System.InvalidOperationException">Reach by default, mean not support such condition.</exception>
        public static string GetDialogBodyText(
            Type componentType,
            Licenses.GcLicenseInfo licenseInfo)
        {
            string type = componentType.Name;
            // Body templates always get Environment.NewLine; unlike the header there is no
            // overload that changes it.
            string newLine = Environment.NewLine;

            if (licenseInfo.UsageMode == LicenseUsageMode.Designtime)
            {
                if (!licenseInfo.Exist)
                    return string.Format(LicenseResource.DesignNotExistBody);
                if (!licenseInfo.Valid)
                    return string.Format(LicenseResource.DesignInvalidBody);

                // Same order as the header: at design time an expired subscription is handled
                // before the PRO test.
                if (!licenseInfo.IsTrial)
                {
                    if (licenseInfo.IsSubscription && licenseInfo.Expired)
                    {
                        return string.Format(LicenseResource.DesignSubscriptionExpiredBody,
                            ProductName, newLine, newLine);
                    }
                    if (!licenseInfo.IsPRO)
                        return string.Format(LicenseResource.DesignTrialNeverExpiredBody,
                            ProductName, componentType.Name);
                }
                else
                {
                    // Unexpired trials use the shop variant, with DaysLeft as its only argument.
                    if (!licenseInfo.Expired)
                        return string.Format(LicenseResource.DesignTrialNotExpiredBodyShop,
                            licenseInfo.DaysLeft);
                    else
                        return string.Format(LicenseResource.DesignTrialExpiredBody,
                            "sales@company.example", "support@company.example", newLine, newLine, newLine);
                }
            }
            else
            {
                // As in the header, an empty license is checked before existence at run time only,
                // and its body names the component type.
                if (licenseInfo.IsEmpty)
                    return string.Format(LicenseResource.RunNoLicenseBody, componentType.Name);
                if (!licenseInfo.Exist)
                    return string.Format(LicenseResource.RunNotExistBody, type);
                if (!licenseInfo.Valid)
                    return string.Format(LicenseResource.RunInvalidBody, type);

                // Run-time bodies take only the type name, including the trial bodies, which do
                // not show DaysLeft.
                if (!licenseInfo.IsTrial)
                {
                    if (!licenseInfo.IsPRO)
                        return string.Format(LicenseResource.RunTrialNeverExpiredBody, type);
                }
                else
                {
                    if (!licenseInfo.Expired)
                        return string.Format(LicenseResource.RunTrialNotExpiredBody, type);
                    else
                        return string.Format(LicenseResource.RunTrialExpiredBody, type);
                }
            }

            // Reached for non-trial PRO licenses, as in GetDialogHeaderText.
            throw new InvalidOperationException();
        }


        #endregion
    }
}
