/*
 * Chooses the default page size template for new report definitions from whether the user's locale
 * measures in metric units. The constructor decides once. Off Windows, or if any OS call fails, it
 * assumes metric. On Windows it reads the user locale's measurement setting, falling back to the
 * current .NET region. DefaultRdlFormat then returns the centimetre or inch template, each ending
 * with a {0} placeholder just before the closing Report tag.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace GrapeCity.ActiveReports.ReportsCore
{
	internal sealed class CultureService
	{
		private readonly bool _isMetric;

		/// <summary>
		/// Windows locale information type for the measurement system.
		/// </summary>
		const int LOCALE_IMEASURE = 0x0000000D;
		const string defaultRdlFormatInch =
			"<Report xmlns=\"http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition\">\r\n" +
			"\t<Width>6.5in</Width>\r\n" +
			"\t<Body>\r\n" +
			"\t\t<Height>2in</Height>\r\n" +
			"\t</Body>\r\n" +
			"{0}</Report>";

		const string defaultRdlFormatCm =
			"<Report xmlns=\"http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition\">\r\n" +
			"\t<Width>16cm</Width>\r\n" +
			"\t<Body>\r\n" +
			"\t\t<Height>5cm</Height>\r\n" +
			"\t</Body>\r\n" +
			"{0}</Report>";

		internal CultureService()
		{
			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
				_isMetric = true;
			else
			{
				try { _isMetric = IsMetricSystem(); } catch { _isMetric = true; }
			}
		}



		internal string DefaultRdlFormat => _isMetric ? defaultRdlFormatCm : defaultRdlFormatInch;


		[DllImport("kernel32.dll")]
		// ReSharper disable once InconsistentNaming
		public static extern int GetLocaleInfo(uint Locale, uint LCType, [Out] StringBuilder lpLCData, int cchData);

		[DllImport("kernel32.dll")]
		// ReSharper disable once InconsistentNaming
		public static extern uint GetUserDefaultLCID();

		/// <summary>
		/// Kept as a separate non-inlined method so its P/Invoke calls run only inside the
		/// constructor's try block.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool IsMetricSystem()
		{
			var locale = GetUserDefaultLCID();
			var sb = new StringBuilder(10);
			// A zero return means the call failed, for example if the 10-character buffer was too
			// small; that case falls back to RegionInfo.
			var i = GetLocaleInfo(locale, LOCALE_IMEASURE, sb, sb.Capacity);
			if (i == 0)
			{
				return RegionInfo.CurrentRegion.IsMetric;
			}

			// Windows reports "0" for metric and "1" for U.S. units.
			return sb.ToString() == "0";
		}

	}
}
