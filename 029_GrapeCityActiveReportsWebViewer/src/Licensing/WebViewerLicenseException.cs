/*
 * Defines the exception thrown by the licensing checks. It is built only through three factories,
 * and each pairs a code with a fixed message. The code is kept both in the public Code field and,
 * as its name, in Data["ErrorCode"], the same key ViewerException uses.
 */
using System;

namespace GrapeCity.ActiveReports.Web.Viewer.Licensing
{
    [Serializable]
    internal class WebViewerLicenseException : Exception
    {
        /// <summary>
        /// Error code enumeration.
        /// </summary>
        public enum Codes
        {
            TrialExpired,
            ProfessionalRequired,
            NoLicense
        }

        private WebViewerLicenseException(Codes code, string message) : base(message)
        {
            Code = code;
            Data["ErrorCode"] = Code.ToString();
        }

        /// <summary>
        /// The error code.
        /// </summary>
        public readonly Codes Code;

        public static Exception NoLicense() => new WebViewerLicenseException(Codes.NoLicense, "No license");

        public static Exception TrialExpired() => new WebViewerLicenseException(Codes.TrialExpired, "Trial period has been expired.");

        /// <summary>
        /// A missing viewer feature is reported with the ProfessionalRequired code.
        /// </summary>
        public static Exception NoFeature() => new WebViewerLicenseException(Codes.ProfessionalRequired, "Professional license required.");
    }
}
