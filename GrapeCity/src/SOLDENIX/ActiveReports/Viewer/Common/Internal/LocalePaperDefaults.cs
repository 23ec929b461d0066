/*
 * Supplies a default page width and height from the paper size setting of the current Windows user
 * locale, read through kernel32 calls. Each property queries the locale again. Codes 5, 8 and 9
 * map to fixed inch sizes, and any other code or a failed query falls back to 8.5 by 11 inches.
 */
using System.Runtime.InteropServices;
using System.Text;
using Length = GrapeCity.ActiveReports.PageReportModel.Length;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal static class LocalePaperDefaults
    {
        // constants for locale identifier
        private const uint LOCALE_IPAPERSIZE = 0x100A; // paper size

        // OS API declarations
        [DllImport("kernel32.dll", EntryPoint = "GetUserDefaultLCID")]
        static extern uint GetUserDefaultLCID();
        [DllImport("kernel32.dll", EntryPoint = "GetLocaleInfo")]
        static extern int GetLocaleInfo(uint Locale, uint LCType, [Out] StringBuilder lpLCData, int cchData);


        public static Length PageDefaultHeight
        {
            get { return new Length(GetDefaultHeight());}
        }

        public static Length PageDefaultWidth
        {
            get { return new Length(GetDefaultWidth());}
        }

        private static int LocalePaperSize
        {
            get
            {
                uint localeId = GetUserDefaultLCID();
                // initialize a string builder.  10 chars should be plenty for this 1-3 digit integer
                StringBuilder sb = new StringBuilder(10);
                // The return value counts the characters written, including the terminating null.
                // It is 0 on failure, which keeps the Letter default.
                int ret = GetLocaleInfo(localeId, LOCALE_IPAPERSIZE, sb, sb.Capacity);
                int result = 1; // default to Letter
                if (ret > 0)
                {
                    // remove the null character appended to the end of the return value.
                    if (!int.TryParse(sb.ToString().Substring(0, ret - 1), out result))
                    {
                        // Reached when the text before the null is empty or not an integer, for
                        // example when ret is 1 and the substring is empty.
                        result = 1;
                    }
                }
                return result;
            }
        }

        private static string GetDefaultHeight()
        {
            int localePaperSize = LocalePaperSize;
            // For example, a locale reporting 9 yields 11.7in here and 8.3in from GetDefaultWidth.
            switch (localePaperSize)
            {
                case 5: //Legal
                    return "14in";
                case 8: //A3
                    return "16.5in";
                case 9: //A4
                    return "11.7in";
                default:
                    return "11in";
            }
        }

        private static string GetDefaultWidth()
        {
            int localePaperSize = LocalePaperSize;
            switch (localePaperSize)
            {
                case 5: //Legal
                    return "8.5in";
                case 8: //A3
                    return "11.7in";
                case 9: //A4
                    return "8.3in";
                default:
                    return "8.5in";
            }
        }
    }
}
