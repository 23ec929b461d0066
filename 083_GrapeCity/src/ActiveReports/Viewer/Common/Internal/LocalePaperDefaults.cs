/*
 * Supplies default page height and width from the current Windows user's locale paper size, read
 * through kernel32 on each property access. Paper codes 5, 8 and 9 get their own sizes in inches;
 * any other code, or a failed read, falls back to 8.5in by 11in.
 */
using ARPageSize = GrapeCity.ActiveReports.PageReportModel.Length;
using System.Runtime.InteropServices;
using System.Text;

// ReSharper disable once CheckNamespace
namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal static class LocalePaperDefaults
    {
        private const uint LOCALE_IPAPERSIZE = 0x100A;

        [DllImport("kernel32.dll")]
        private static extern uint GetUserDefaultLCID();

        [DllImport("kernel32.dll")]
        private static extern int GetLocaleInfo(
            uint Locale,
            uint LCType,
            [Out] StringBuilder lpLCData,
            int cchData);

        /// <summary>
        /// GetLocaleInfo returns the number of characters written including the terminating null,
        /// so the last one is cut before parsing; a zero result or unparsable text leaves the code
        /// at 1, which takes the default branch below.
        /// </summary>
        private static int LocalePaperSize
        {
            get
            {
                uint localeID = GetUserDefaultLCID();
                // Ten characters is the buffer length passed to the call; a value that does not
                // fit makes the call return zero, which falls back to 1.
                var stringBuilder = new StringBuilder(10);

                var maxLength = GetLocaleInfo(localeID, LOCALE_IPAPERSIZE, stringBuilder, stringBuilder.Capacity);

                int size = 1;
                if (maxLength > 0)
                {
                    if (!int.TryParse(stringBuilder.ToString().Substring(0, maxLength - 1), out size))
                    {
                        size = 1;
                    }
                }

                return size;
            }
        }

        /// <summary>
        /// Height and width switch on the same codes and must be kept in step; each one runs its
        /// own locale query.
        /// </summary>
        public static ARPageSize PageDefaultHeight
        {
            get
            {
                var paperSize = LocalePaperSize;
                string height;
                switch (paperSize)
                {
                    case 5: // DMPAPER_LEGAL 
                        height = "14in";
                        break;
                    case 8: // DMPAPER_A3:
                        height = "16.5in";
                        break;
                    case 9: // DMPAPER_A4:
                        height = "11.7in";
                        break;
                    default: // DMPAPER_LETTER, DMPAPER_TABLOID:
                        height = "11in";
                        break;
                }
                return new ARPageSize(height);
            }
        }

        public static ARPageSize PageDefaultWidth
        {
            get
            {
                var paperSize = LocalePaperSize;
                string width;
                switch (paperSize)
                {
                    case 5: // DMPAPER_LEGAL 
                        width = "8.5in";
                        break;
                    case 8: // DMPAPER_A3:
                        width = "11.7in";
                        break;
                    case 9: // DMPAPER_A4:
                        width = "8.3in";
                        break;
                    default: // DMPAPER_LETTER, DMPAPER_TABLOID:
                        width = "8.5in";
                        break;
                }
                return new ARPageSize(width);
            }
        }
    }
}
