/*
 * Handles licensing for web components, with the required feature fixed per instance by the
 * constructor. Unlike LicenseBase, errors throw a LicenseException instead of ending a process.
 * End-application and error messages are wrapped in Strings2.Exception_WebLicenseMessage together
 * with the major version.
 */
using System;
using System.ComponentModel;

using GrapeCity.Licenses;
using GrapeCity.ActiveReports.Licensing;
using GrapeCity.ActiveReports.Licensing.Resources;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
    /// <summary>
    /// 	Web用レポートデザイナーのライセンス管理クラス
    /// </summary>
    internal class WebLicense : ProductAboutBox
    {
        internal override Features2 FeatureRequired
        {
            get;
        }

        public WebLicense(Features2 a)
        {
            FeatureRequired = a;
        }

        internal override void ShowDesignTimeLicenseDialog(Type a, LicenseInfo b, object c)
        {
            LicenseDialogHost.ShowDialog(ShowAboutBox, a, b, null, c);
        }

        internal override string GetEndApplicationMessage(LicenseInfo a, Type b)
        {
            string text = base.GetEndApplicationMessage(a, b);
            // A null or empty base message is returned unchanged. Otherwise it becomes format
            // argument 0, and the major version becomes argument 1.
            return string.IsNullOrEmpty(text) ? text : string.Format(Strings2.Exception_WebLicenseMessage, text, ProductIdentityFallback.MajorVersion);
        }

        internal override void OnError(LicenseUsageMode a, Type b)
        {
            string webErrorCodeMessage = GetWebErrorCodeMessage();
            // Throwing here leaves the hosting process running, and the caller sees a
            // LicenseException for type b.
            throw new LicenseException(b, null, webErrorCodeMessage);
        }

        private static string GetWebErrorCodeMessage()
        {
            string errorCodeMessage = Strings2.ErrorCodeMessage;
            return string.IsNullOrEmpty(errorCodeMessage) ? errorCodeMessage : string.Format(Strings2.Exception_WebLicenseMessage, errorCodeMessage, ProductIdentityFallback.MajorVersion);
        }
        internal override LicenseInfo GetRunTimeLicense(Type a)
        {
            LicenseInfo runTimeLicense = base.GetRunTimeLicense(a);
            // A null runtime license falls back to the design-time lookup.
            return runTimeLicense ?? GetDesignTimeLicense(a);
        }
    }
}
