/*
 * Helpers for description bitmaps: key building and parsing, a font factory and a feature check.
 * Keys pair a two-letter prefix, CM for PLU descriptions and EM for extra messages, with a PLU
 * number. IsDescBitmapData accepts a key only when bitmap creation is switched on and the default
 * scale model is UNI7.
 */
using System;
using System.Drawing;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.Utils
{
    public class DescBitmapUtil
    {
        public const int DEFAULT_FONT_SIZE = 20;
        public const string PLU_KEY_PREFIX = "CM";
        public const string EXTRAMSG_KEY_PREFIX = "EM";

        /// <summary>
        /// Both the CreateBitmapCharData setting and the UNI7 default scale model are required;
        /// either one alone returns false.
        /// </summary>
        public static bool IsCreateBitmap()
        {
            return SlpUtils.GetSetting(SlpSettingId.CreateBitmapCharData) &&
                   SlpApp.theApp.theSetup.m_GeneralSettings.m_nDefaultScaleModel == SlpScaleModel.UNI7;
        }

        public static bool IsPluKey(string sKey)
        {
            return sKey.StartsWith(PLU_KEY_PREFIX);
        }

        public static bool IsExtraMsgKey(string sKey)
        {
            return sKey.StartsWith(EXTRAMSG_KEY_PREFIX);
        }

        public static bool IsDescBitmapData(string sKey)
        {
            return IsCreateBitmap() && (IsPluKey(sKey) || IsExtraMsgKey(sKey));
        }

        /// <summary>
        /// D6 zero-pads to at least six digits: 123 gives "CM000123", while 1234567 keeps all seven
        /// digits.
        /// </summary>
        public static string GetPluKey(long nPluNo)
        {
            return string.Format("CM{0:D6}", nPluNo);
        }

        public static string GetExtraMsgKey(long nPluNo)
        {
            return string.Format("EM{0:D6}", nPluNo);
        }

        /// <summary>
        /// Every CM and EM occurrence is stripped before parsing, so "EM000123" gives 123. A
        /// non-numeric remainder or a value beyond int range throws.
        /// </summary>
        public static int GetPluNoFromKey(string sKey)
        {
            return int.Parse(sKey.Replace(PLU_KEY_PREFIX, "").Replace(EXTRAMSG_KEY_PREFIX, ""));
        }

        /// <summary>
        /// A size of zero selects the default of 20. The caller disposes the returned Font.
        /// </summary>
        public static Font GetFont(int nFontSize)
        {
            int nSize = nFontSize;
            if (nSize == 0)
            {
                nSize = DEFAULT_FONT_SIZE;
            }
            return new Font("Arial", (float)nSize);
        }
    }
}
