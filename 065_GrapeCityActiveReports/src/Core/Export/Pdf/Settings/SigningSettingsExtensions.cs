using System.Collections.Specialized;
using GrapeCity.ActiveReports.Export.Pdf.Settings;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Documents.Pdf.Security;

namespace GrapeCity.ActiveReports.Core.Export.Pdf.Settings
{
	/// <summary>
	/// Reads the page PDF export's signing settings from a settings collection (PdfSettings.ApplySettings): the
	/// signing info and its stamp by their property names, the time stamp server from TimeStampServerUrl,
	/// TimeStampUserName and TimeStampPassword.
	/// </summary>
	public static class SigningSettingsExtensions
	{
		public static void SetSettings(this NameValueCollection settings, SigningInfo data)
		{
			if (settings != null && data != null)
				settings.ApplyTo(data, false, true);
		}

		public static void SetSettings(this NameValueCollection settings, SignatureStamp data)
		{
			if (settings != null && data != null)
				settings.ApplyTo(data, false, true);
		}

		/// <summary>No time stamp when no server is named.</summary>
		public static TimeStamp GetTimeStampSettings(this NameValueCollection settings)
		{
			var url = settings["TimeStampServerUrl"];
			return string.IsNullOrEmpty(url) ? null : new TimeStamp(url, settings["TimeStampUserName"], settings["TimeStampPassword"]);
		}
	}
}
