/*
 * License provider for web components, whose required feature is set by the caller. It wraps
 * end-of-application and error messages in the web license format together with the major version.
 * On error it throws a LicenseException instead of ending the process. When no runtime license is
 * found, it falls back to the design-time license.
 */
using GrapeCity.ActiveReports.Licensing;
using GrapeCity.Licenses;
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
    internal class WebLicenseProvider : LicenseAboutBox
    {
        internal override Features FeatureRequired { get; }
        public WebLicenseProvider(Features feature)
        {
            this.FeatureRequired = feature;
        }

        internal override void ShowDesignTimeLicenseDialog(Type type, LicenseInfo license, object component)
        {
            LicenseDialog.ShowDialog(ShowAboutBox, type, license, null, component);
        }

        internal override string GetEndApplicationMessage(LicenseInfo info, Type type)
        {
            var message = base.GetEndApplicationMessage(info, type);
            // An empty or null message is returned unchanged, so no formatted text is built around
            // nothing.
            if (string.IsNullOrEmpty(message))
            {
                return message;
            }

            return string.Format(Strings.Exception_WebLicenseMessage, message, ProductDetails2.MajorVersion);
        }

        internal override void OnError(LicenseUsageMode usageMode, Type type)
        {
            var errorCodeMessage = GetWebErrorCodeMessage();
            // Throwing hands the failure to the caller as an exception instead of closing the
            // process, as the desktop providers do.
            throw new LicenseException(type, null, errorCodeMessage);
        }

        private static string GetWebErrorCodeMessage()
        {
            var message = Strings.ErrorCodeMessage;
            if (string.IsNullOrEmpty(message))
            {
                return message;
            }

            return string.Format(Strings.Exception_WebLicenseMessage, message, ProductDetails2.MajorVersion);
        }
        internal override LicenseInfo GetRunTimeLicense(Type type)
        {
            var license = base.GetRunTimeLicense(type);
            // Any runtime license found is used first. Only a null result triggers the design-time
            // lookup below.
            if (license != null)
            {
                return license;
            }

            // Web版はライセンス認証を済ませてある場合は実行時の動作を許可。
            return this.GetDesignTimeLicense(type);
        }
    }
}
