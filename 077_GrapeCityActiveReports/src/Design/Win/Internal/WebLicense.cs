/*
 * A license type for a feature chosen at construction. It derives from AboutBoxLicenseBase, so it
 * inherits none of WinFormsLicenseBase's overrides. It reports errors by throwing a
 * LicenseException, wraps end-of-application messages with the major version, and falls back to
 * the design-time license at run time.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.Licenses;
using GrapeCity.ActiveReports.Licensing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class WebLicense : AboutBoxLicenseBase
    {
        internal override Features FeatureRequired { get; }

        public WebLicense(Features feature)
        {
            this.FeatureRequired = feature;
        }

        internal override void ShowDesignTimeLicenseDialog(Type componentType, LicenseInfo license, object instance)
        {
            LicenseDialog.ShowDialog(new Action<Type>(ShowAboutBox), componentType, license, null, instance);
        }

        internal override string GetEndApplicationMessage(LicenseInfo license, Type componentType)
        {
            // A null or empty base message passes through unchanged. Otherwise it becomes argument
            // 0 of Exception_WebLicenseMessage, with the major version as argument 1.
            string originalMessage = base.GetEndApplicationMessage(license, componentType);
            if(string.IsNullOrEmpty(originalMessage))
            {
                return originalMessage;
            } 

            return string.Format(Strings.Exception_WebLicenseMessage, originalMessage, ProductInfo.MajorVersion);
        }

        internal override void OnError(LicenseUsageMode mode, Type type)
        {
            string message = GetWebErrorCodeMessage();
            var ex = new LicenseException(type, null, message);
            // Always throws, with the wrapped error-code message and no inner exception.
            throw ex;
        }

        private static string GetWebErrorCodeMessage()
        {
            string message = Strings.ErrorCodeMessage;
            if(string.IsNullOrEmpty(message))
            {
                return message;
            }

            return string.Format(Strings.Exception_WebLicenseMessage, message, ProductInfo.MajorVersion);
        }

        internal override LicenseInfo GetRunTimeLicense(Type type)
        {
            LicenseInfo license = base.GetRunTimeLicense(type);
            if(license != null)
            {
                return license;
            }

            // Only a null run-time result triggers the design-time lookup.
            return GetDesignTimeLicense(type);
        }
    }
}
