/*
 * Picks the default RDL report skeleton for a new report by the user's measurement system. Metric
 * gives a 16cm wide report with a 5cm body height, and otherwise it is 6.5in wide with a 2in body
 * height. The constructor decides once and caches the answer in _isMetric, and DefaultRdlFormat
 * returns the matching format string, whose {0} placeholder sits just before the closing Report
 * tag for String.Format to fill. Metric is assumed when not on Windows NT or when the native
 * lookup throws.
 */
namespace GrapeCity.ActiveReports.Internal
{
	using System;
	using System.Drawing.Design;
	using System.Runtime.CompilerServices;
	using System.Text;
	using GrapeCity.ActiveReports.Export;
	using GrapeCity.ActiveReports.SectionReportModel;
	using GrapeCity.ActiveReports.Web;
	using GrapeCity.ActiveReports.Web.Design;
	using GrapeCity.ActiveReports.Web.Viewer;
	using Microsoft.VisualStudio.Shell.Design;

	internal sealed class RdlTemplateProvider
	{
		private readonly bool _isMetric;

		private const int
			LOCALE_IMEASURE = 13;

		private const string
			defaultRdlFormatInch = "<Report xmlns=\"http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition\">\r\n\t<Width>6.5in</Width>\r\n\t<Body>\r\n\t\t<Height>2in</Height>\r\n\t</Body>\r\n{0}</Report>",
			defaultRdlFormatCm = "<Report xmlns=\"http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition\">\r\n\t<Width>16cm</Width>\r\n\t<Body>\r\n\t\t<Height>5cm</Height>\r\n\t</Body>\r\n{0}</Report>"
		;

		[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetLocaleInfo")]
		public static extern int GetLocaleInfo(uint a, uint b, [System.Runtime.InteropServices.Out] StringBuilder c, int d);

		[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetUserDefaultLCID")]
		public static extern uint GetUserDefaultLCID();

		internal RdlTemplateProvider()
		{
			// This check comes before any P/Invoke, so kernel32 is never called on other
			// platforms.
			if (System.Environment.OSVersion.Platform != System.PlatformID.Win32NT)
			{
				_isMetric = true;
				return;
			}

			try
			{
				// Any exception from the native calls, such as a missing kernel32 entry point,
				// falls back to metric.
				_isMetric = IsMetricSystem();
			}
			catch
			{
				_isMetric = true;
			}
		}

		internal string DefaultRdlFormat
		{
			get
			{
				return _isMetric ? defaultRdlFormatCm : defaultRdlFormatInch;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static bool IsMetricSystem()
		{
			uint uLCID = GetUserDefaultLCID();
			StringBuilder lpLCData = new StringBuilder(10);

			// A zero return means GetLocaleInfo failed, and the current .NET RegionInfo decides
			// instead. Otherwise the locale's measure value "0" means metric and any other value
			// means inches.
			if (GetLocaleInfo(uLCID, LOCALE_IMEASURE, lpLCData, lpLCData.Capacity) == 0)
				return System.Globalization.RegionInfo.CurrentRegion.IsMetric;
			return lpLCData.ToString() == "0";
		}
	}
}
