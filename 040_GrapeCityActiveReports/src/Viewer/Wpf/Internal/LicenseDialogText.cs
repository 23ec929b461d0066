/*
 * Maps a LicenseInfo2 to what a license dialog shows: a severity kind, a title, a header and a
 * body. Header and body walk ordered checks, split first by whether UsageMode is design time. Each
 * case picks a localized format string from LicenseResource and fills its numbered placeholders
 * with the product name, the component's type name, line breaks, days left or contact constants.
 * The first matching check wins, so branch order decides which message a license state gets, and a
 * state no branch matches throws InvalidOperationException.
 */
using System;
using GrapeCity.ActiveReports.Licensing.Resources;
#nullable enable

namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
    internal static class LicenseDialogText
    {
        /// <summary>
        /// Checks run in order: an empty, missing or invalid license is an Error. Otherwise a
        /// standard license, or an expired trial or subscription, is a Warning. Anything else is
        /// Info, so a non-standard trial that hasn't expired gives Info.
        /// </summary>
        public static LicenseDialogKind GetDialogKind(LicenseInfo2 licenseInfo)
        {
            if (licenseInfo.IsEmpty || !licenseInfo.Exist || !licenseInfo.Valid)
                return LicenseDialogKind.Error;
            if (licenseInfo.IsStandard ||
                (licenseInfo.IsTrial && licenseInfo.Expired) ||
                (licenseInfo.IsSubscription && licenseInfo.Expired))
                return LicenseDialogKind.Warning;
            return LicenseDialogKind.Info;
        }

        /// <summary>
        /// Formatted once during type initialization, so it keeps the culture in effect then, and
        /// later changes to LicenseResource.Culture don't reach it.
        /// </summary>
        private static readonly string ProductName = string.Format(LicenseResource.About_ProductName, ProductInfo2.MajorVersion);

        /// <summary>
        /// ライセンスマネージャのメッセージボックスのタイトルを取得します。
        /// </summary>
        /// <param name="licenseInfo">ライセンスに関する情報。</param>
        /// <returns>ライセンスマネージャのメッセージボックスのタイトル文字列。</returns>
        public static string GetDialogTitle(LicenseInfo2 licenseInfo)
        {
            // Any trial, expired or not, gets the trial title; every other license gets the
            // general dialog text.
            if (licenseInfo.IsTrial)
            {
                return LicenseResource.TrialVersion; // トライアル版
            }

            return LicenseResource.DialogText;
        }

        /// <summary>
        /// ライセンスマネージャのメッセージボックスのヘッダーテキストを取得します。
        /// </summary>
        /// <param name="componentType">コントロールの型。</param>
        /// <param name="licenseInfo">ライセンスに関する情報。</param>
        /// <returns>ヘッダーテキスト文字列。</returns>
        public static string GetDialogHeaderText(Type componentType, LicenseInfo2 licenseInfo)
            => GetDialogHeaderText(componentType, licenseInfo, Environment.NewLine);

        /// <summary>
        /// ライセンスマネージャのメッセージボックスのヘッダーテキストを取得します。
        /// </summary>
        /// <param name="componentType">コントロールの型。</param>
        /// <param name="licenseInfo">ライセンスに関する情報。</param>
        /// <param name="newLine">改行文字。</param>
        /// <returns>ヘッダーテキスト文字列。</returns>
        public static string GetDialogHeaderText(Type componentType, LicenseInfo2 licenseInfo, string newLine)
        {
            var typeName = componentType.Name;
            // Only design time takes this branch. Any other mode takes the run-time checks, which
            // start with IsEmpty and have no subscription case.
            if (licenseInfo.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime)
            {
                if (!licenseInfo.Exist)
                {
                    // The argument order sets the placeholder indices, so here {0} is the product
                    // name and {1} the line break. In the design-time unexpired trial header, {0}
                    // is the product name, {1} the line break and {2} the days left.
                    return string.Format(LicenseResource.DesignNotExistHeader, ProductName, newLine);
                }
                else if (!licenseInfo.Valid)
                {
                    return string.Format(LicenseResource.DesignInvalidHeader, typeName, newLine);
                }
                else if (licenseInfo.IsTrial)
                {
                    if (!licenseInfo.Expired)
                    {
                        return string.Format(LicenseResource.DesignTrialNotExpiredHeader, ProductName, newLine, licenseInfo.DaysLeft);
                    }
                    else
                    {
                        // Trial version expired
                        return string.Format(LicenseResource.DesignTrialExpiredHeader, ProductName, newLine);
                    }
                }
                else if (licenseInfo.IsSubscription && licenseInfo.Expired)
                {
                    return string.Format(LicenseResource.DesignSubscriptionExpiredHeader, typeName, newLine);
                }
                else if (!licenseInfo.IsPRO)
                {
                    // Reached by a valid, non-trial license that is neither an expired
                    // subscription nor PRO. A valid PRO license with no expired subscription falls
                    // through to the exception below.
                    return string.Format(LicenseResource.DesignTrialNeverExpiredHeader, ProductName, typeName, newLine);
                }
            }
            else
            {
                if (licenseInfo.IsEmpty)
                {
                    // With no arguments the resource text is still parsed as a format string, so
                    // any braces in it must be doubled or formatting fails with a FormatException.
                    return string.Format(LicenseResource.RunNoLicenseHeader);
                }
                else if (!licenseInfo.Exist)
                {
                    return string.Format(LicenseResource.RunNotExistHeader, ProductName, typeName, newLine);
                }
                else if (!licenseInfo.Valid)
                {
                    return string.Format(LicenseResource.RunInvalidHeader, typeName, newLine);
                }
                else if (licenseInfo.IsTrial)
                {
                    if (!licenseInfo.Expired)
                    {
                        // Here the line break is {0} and the days left {1}, unlike the design-time
                        // trial header.
                        return string.Format(LicenseResource.RunTrialNotExpiredHeader, newLine, licenseInfo.DaysLeft);
                    }
                    else
                    {
                        // Trial version expired
                        return string.Format(LicenseResource.RunTrialExpiredHeader, newLine);
                    }
                }
                else if (!licenseInfo.IsPRO)
                {
                    // At run time a valid PRO license that isn't a trial matches no branch,
                    // whatever its subscription state.
                    return string.Format(LicenseResource.RunTrialNeverExpiredHeader, newLine);
                }
            }
            // Reached for any state the branches above don't cover; the caller gets an
            // InvalidOperationException instead of a header.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// ライセンスマネージャのメッセージボックスの説明文を取得します。
        /// </summary>
        /// <param name="componentType">コントロールの型。</param>
        /// <param name="licenseInfo">ライセンスに関する情報。</param>
        /// <returns>説明文。</returns>
        public static string GetDialogBodyText(System.Type componentType, LicenseInfo2 licenseInfo)
        {
            // tp and componentType.Name hold the same value; both forms are used below.
            string tp = componentType.Name;
            string nl = Environment.NewLine;

            // These checks mirror the header's order in both modes, so every state that gets a
            // header gets a body, and the same states throw at the end.
            if (licenseInfo.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime)
            {
                if (!licenseInfo.Exist)
                {
                    return string.Format(LicenseResource.DesignNotExistBody);
                }
                else if (!licenseInfo.Valid)
                {
                    return string.Format(LicenseResource.DesignInvalidBody);
                }
                else if (licenseInfo.IsTrial)
                {
                    if (!licenseInfo.Expired)
                    {
                        return string.Format(LicenseResource.DesignTrialNotExpiredBodyShop, licenseInfo.DaysLeft);
                    }
                    else
                    {
                        // {0} and {1} receive the sales and support contact constants from
                        // LicenseAssets and {2} to {4} receive line breaks, so the resource text
                        // needs those placeholders in matching positions.
                        return string.Format(LicenseResource.DesignTrialExpiredBody, LicenseAssets.ActiveReportsSalesEmail, LicenseAssets.ActiveReportsSupportEmail, nl, nl, nl);
                    }
                }
                else if (licenseInfo.IsSubscription && licenseInfo.Expired)
                {
                    return string.Format(LicenseResource.DesignSubscriptionExpiredBody, ProductName, nl, nl);
                }
                else if (!licenseInfo.IsPRO)
                {
                    return string.Format(LicenseResource.DesignTrialNeverExpiredBody, ProductName, componentType.Name);
                }
            }
            else
            {
                if (licenseInfo.IsEmpty)
                {
                    return string.Format(LicenseResource.RunNoLicenseBody, componentType.Name);
                }
                else if (!licenseInfo.Exist)
                {
                    return string.Format(LicenseResource.RunNotExistBody, tp);
                }
                else if (!licenseInfo.Valid)
                {
                    return string.Format(LicenseResource.RunInvalidBody, tp);
                }
                else if (licenseInfo.IsTrial)
                {
                    if (!licenseInfo.Expired)
                    {
                        return string.Format(LicenseResource.RunTrialNotExpiredBody, tp);
                    }
                    else
                    {
                        // Trial version expired
                        return string.Format(LicenseResource.RunTrialExpiredBody, tp);
                    }
                }
                else if (!licenseInfo.IsPRO)
                {
                    return string.Format(LicenseResource.RunTrialNeverExpiredBody, tp);
                }
            }
            throw new InvalidOperationException();
        }
    }
}
