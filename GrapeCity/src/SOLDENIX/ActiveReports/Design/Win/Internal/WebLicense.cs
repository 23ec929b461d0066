/*
 * Provider for web features; the required feature is chosen per instance. Base end-application
 * messages and the error-code message are wrapped in Exception_WebLicenseMessage with the major
 * version. Errors throw a LicenseException carrying that text. A run-time lookup that returns null
 * falls back to the design-time license.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.Licenses;
using GrapeCity.ActiveReports.Licensing;

using Features1 = GrapeCity.Licenses.Features;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class WebLicense : AboutBoxLicenseProvider
	{
		internal override Features1 FeatureRequired { get; }

		/// <summary>
		/// The feature is fixed at construction and never changes afterwards.
		/// </summary>
		public WebLicense(Features1 featureRequired)
		{
			FeatureRequired = featureRequired;
		}

		internal override void ShowDesignTimeLicenseDialog(Type type, LicenseInfo licenseService, Object additional)
		{
			LicenseDialog.ShowDialog(new Action<Type>(ShowAboutBox), type, licenseService, null, additional);
		}

		internal override string GetEndApplicationMessage(LicenseInfo licenseService, Type type)
		{
			string ret = base.GetEndApplicationMessage(licenseService, type);
			// A null or empty base message is returned unchanged, so no empty wrapper text is
			// produced.
			if (string.IsNullOrEmpty(ret))
				return ret;
			return string.Format(Strings1.Exception_WebLicenseMessage, ret, ProductMetadata.MajorVersion);
		}

		internal override void OnError(LicenseUsageMode usageMode, Type type)
		{
			var errorMessage = GetWebErrorCodeMessage();
			// Always throws, whatever the usage mode.
			throw new LicenseException(type, null, errorMessage);
		}

		private static string GetWebErrorCodeMessage()
		{
			string ret = Strings1.ErrorCodeMessage;
			if (string.IsNullOrEmpty(ret))
				return ret;
			return string.Format(Strings1.Exception_WebLicenseMessage, ret, ProductMetadata.MajorVersion);
		}

		internal override LicenseInfo GetRunTimeLicense(Type type)
		{
			// Only a null run-time result triggers the design-time lookup.
			var ret = base.GetRunTimeLicense(type);
			if (ret != null)
				return ret;
			return GetDesignTimeLicense(type);
		}
	}
}
