/*
 * Picks a default RDL report template in centimetres or inches depending on whether the user's
 * locale measures in metric. The constructor decides once: non-Windows platforms and any exception
 * from the Windows locale query fall back to metric. DefaultRdlFormat then returns the matching
 * template, whose {0} placeholder takes further elements before the closing Report tag.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace GrapeCity.ActiveReports.Internal
{
    internal sealed class RdlDefaultFormatProvider
    {
        private readonly bool _isMetric;
        private const int LOCALE_IMEASURE = 0xD;

        internal RdlDefaultFormatProvider()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                _isMetric = true;
                return;
            }
            try
            {
                _isMetric = IsMetricSystem();
            }
            catch
            {
                _isMetric = true;
            }
        }

        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        public static extern int GetLocaleInfo(uint Locale, uint LCType, [System.Runtime.InteropServices.Out] System.Text.StringBuilder lpLCData, int cchData);

        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        public static extern uint GetUserDefaultLCID();

        /// <summary>
        /// The inch template sets a 6.5in width and 2in body height; the metric one uses 16cm and
        /// 5cm.
        /// </summary>
        internal string DefaultRdlFormat
        {
            get
            {
                if (!_isMetric)
                    return defaultRdlFormatInch;
                return defaultRdlFormatCm;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsMetricSystem()
        {
            uint Locale = GetUserDefaultLCID();
            var sb = new System.Text.StringBuilder(10);
            // LOCALE_IMEASURE gives "0" for metric and "1" for US units; if the call returns 0
            // (failure), the current region's IsMetric decides instead.
            if (GetLocaleInfo(Locale, LOCALE_IMEASURE, sb, sb.Capacity) != 0)
                return sb.ToString() == "0";
            return RegionInfo.CurrentRegion.IsMetric;
        }
        private const string defaultRdlFormatInch = "<Report xmlns=\"http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition\">\r\n\t<Width>6.5in</Width>\r\n\t<Body>\r\n\t\t<Height>2in</Height>\r\n\t</Body>\r\n{0}</Report>";

        private const string defaultRdlFormatCm = "<Report xmlns=\"http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition\">\r\n\t<Width>16cm</Width>\r\n\t<Body>\r\n\t\t<Height>5cm</Height>\r\n\t</Body>\r\n{0}</Report>";
    }

}
