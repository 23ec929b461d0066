/*
 * Web licence host whose required feature is chosen per instance when it is constructed. If no
 * runtime licence is found, the lookup falls back to the design-time licence. Both the
 * end-application text and licence errors are wrapped in a web message template together with the
 * major version, and an empty or null base message is returned without wrapping.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.Licenses;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal class WebLicense : AboutBoxHostBase
	{

		internal override Features FeatureRequired
		{
			get;
		}

		public WebLicense(Features requiredFeature)
		{
			FeatureRequired = requiredFeature;
		}

		internal override void ShowDesignTimeLicenseDialog(Type type, LicenseInfo license, object instance)
		{
			LicenseDialog.ShowDialog(this.ShowAboutBox, type, license, null, instance);
		}

		internal override string GetEndApplicationMessage(
			LicenseInfo license,
			Type type)
		{
			string s = base.GetEndApplicationMessage(license, type);
			if (string.IsNullOrEmpty(s))
			{
				return s;
			}
			return string.Format(GrapeCity.ActiveReports.Licensing.Strings.Exception_WebLicenseMessage, s, ProductMetadata.MajorVersion);
		}

		internal override void OnError(LicenseUsageMode usageMode, Type type)
		{
			string errorCode = GetWebErrorCodeMessage();
			// Always throws, so a failed web licence check reaches the caller as a
			// LicenseException carrying the formatted message.
			throw new LicenseException(type, null, errorCode);
		}

		private static string GetWebErrorCodeMessage()
		{
			string s = GrapeCity.ActiveReports.Licensing.Strings.ErrorCodeMessage;
			if (string.IsNullOrEmpty(s))
			{
				return s;
			}
			return string.Format(GrapeCity.ActiveReports.Licensing.Strings.Exception_WebLicenseMessage, s, ProductMetadata.MajorVersion);
		}

		internal override LicenseInfo GetRunTimeLicense(Type type)
		{
			var license = base.GetRunTimeLicense(type);
			if (license != null)
			{
				return license;
			}
			return GetDesignTimeLicense(type);
		}
	}

}
