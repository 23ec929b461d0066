/*
 * Converts between a scale's byte buffers and the application's numbers and strings. It covers
 * fixed-width binary integers (byte order chosen by scale model), nibble-packed digits, ASCII
 * number fields, comma-separated quoted fields, and item descriptions. In memory a description
 * holds control codes as four-character text escapes such as "\x0d", and font changes as a pair of
 * such escapes. The Read*Description methods turn a quoted or length-prefixed byte field into that
 * text form, mapping model font codes to Ac4000 codes through the font settings. The
 * Write*Description methods turn it back into a model's byte layout, count scale characters
 * against nMaxLen and report overflow. Many methods read the shared setup in
 * SlpApp.theApp.theSetup (country, customer code, numbered settings), and ref offsets are advanced
 * so that calls can be chained over one buffer.
 */
using System;
using System.Globalization;
using System.Text;
using Teltavik.Slp;

namespace Teltavik.Slp.Utils
{
    /// <summary>
    /// Every member is static, and the only fields are two constants, so each call depends only on
    /// its arguments and on the shared setup reached through SlpApp.theApp.theSetup. Methods that
    /// take a byte array and a ref offset work in place. They leave the offset just past what they
    /// read or wrote, so a caller can run several of them one after another over one buffer.
    /// </summary>
    public class SlpConvert
    {
        /// <summary>
        /// Carriage return and line feed as char constants. The field readers in this class compare
        /// bytes against the '\r' and '\n' literals directly rather than through these.
        /// </summary>
        public const char m_chrCR = '\r';
        public const char m_chrLF = '\n';

        /// <summary>
        /// True when the text holds a \x14 or \x0d font escape followed by one of the listed font
        /// codes. The patterns are verbatim strings, so this looks for the backslash-x text form,
        /// not for raw control characters.
        /// </summary>
        public static bool IsIncludeDoubleByteFont(string sVal)
        {
            // Both the "\x0dG" and "\x0d\x47" spellings are listed, because either form can appear
            // in the stored text.
            string ch77 = @"\x0d\x05";
            string ch78 = @"\x0d\x06";
            string ch9c = @"\x0d\x0e";
            string chb4 = @"\x0d\x0f";
            string chbe = @"\x0dG";
            string chc3 = @"\x0d\x47";
            string chf0 = @"\x0d\x0c";
            string chf5 = @"\x0d\x7b";
            // The search is case-sensitive on the stored text, so only the lowercase spelling
            // matches: "\x14\x0e" is found, but "\x14\x0E" and "\X14\x0e" are not. A null sVal
            // makes this first IndexOf throw, because nothing before it checks for null.
            if (sVal.IndexOf(@"\x14\x05") >= 0)
                return true;
            if (sVal.IndexOf(@"\x14\x06") >= 0)
                return true;
            if (sVal.IndexOf(@"\x14\x0e") >= 0)
                return true;
            if (sVal.IndexOf(@"\x14\x0f") >= 0)
                return true;
            if (sVal.IndexOf(@"\x14G") >= 0)
                return true;
            if (sVal.IndexOf(@"\x14\x47") >= 0)
                return true;
            if (sVal.IndexOf(@"\x14\x0c") >= 0)
                return true;
            if (sVal.IndexOf(@"\x14\x7b") >= 0)
                return true;
            // The same eight font codes are then searched for after a \x0d escape. Get1252String
            // tests this same set of codes byte by byte on the lowercase text the description
            // readers produce, so the two lists describe one rule and have to be kept in step.
            if (sVal.IndexOf(ch77) >= 0)
                return true;
            if (sVal.IndexOf(ch78) >= 0)
                return true;
            if (sVal.IndexOf(ch9c) >= 0)
                return true;
            if (sVal.IndexOf(chb4) >= 0)
                return true;
            if (sVal.IndexOf(chbe) >= 0)
                return true;
            if (sVal.IndexOf(chc3) >= 0)
                return true;
            if (sVal.IndexOf(chf0) >= 0)
                return true;
            if (sVal.IndexOf(chf5) >= 0)
                return true;
            // Reached only when none of the sixteen patterns occurs; an empty string always ends
            // here.
            return false;
        }
        /// <summary>
        /// Remaps bytes in place between the scale's layout (read) and the code page 1252 layout
        /// (write). The range is from nOffset up to but not including nSize, so nSize is an end
        /// index, not a count. Bytes outside the table pass through unchanged.
        /// </summary>
        public static bool CovertCodePage1252(ref byte[] bts, int nOffset, int nSize, bool isRead)
        {
            // The only exception the loops can raise is an index outside bts, for example an nSize
            // larger than bts.Length. The catch turns it into false, but the bytes before the
            // failing index have already been rewritten. A null array fails in the same way.
            try
            {
                // The read table sends 0x80..0x9f to higher codes and the write table sends those
                // codes back, so a read followed by a write restores the original bytes.
                if (isRead)
                {
                    // Example, read direction: bts = {0x41, 0x80, 0x9f} with nOffset 0 and nSize 3
                    // becomes {0x41, 0xc0, 0xfc}. Bytes below 0x80 and from 0xa0 up are not
                    // touched. An nOffset at or past nSize changes nothing and still returns true.
                    for (int i = nOffset; i < nSize; i++)
                    {
                        switch (bts[i])
                        {
                            // The targets are not consecutive (0xc0, 0xc2, 0xc4, 0xc7, ...), so
                            // the mapping cannot be computed by adding a fixed amount and is
                            // written out case by case, one case per source byte from 0x80 to
                            // 0x9f.
                            case 0x80:
                                bts[i] = 0xc0;
                                break;
                            case 0x81:
                                bts[i] = 0xc2;
                                break;
                            case 0x82:
                                bts[i] = 0xc4;
                                break;
                            case 0x83:
                                bts[i] = 0xc7;
                                break;
                            case 0x84:
                                bts[i] = 0xc8;
                                break;
                            case 0x85:
                                bts[i] = 0xc9;
                                break;
                            case 0x86:
                                bts[i] = 0xca;
                                break;
                            case 0x87:
                                bts[i] = 0xcb;
                                break;
                            case 0x88:
                                bts[i] = 0xce;
                                break;
                            case 0x89:
                                bts[i] = 0xcf;
                                break;
                            case 0x8a:
                                bts[i] = 0xd2;
                                break;
                            case 0x8b:
                                bts[i] = 0xd4;
                                break;
                            case 0x8c:
                                bts[i] = 0xd6;
                                break;
                            case 0x8d:
                                bts[i] = 0xd9;
                                break;
                            case 0x8e:
                                bts[i] = 0xdb;
                                break;
                            case 0x8f:
                                bts[i] = 0xdc;
                                break;
                            case 0x90:
                                bts[i] = 0xe0;
                                break;
                            case 0x91:
                                bts[i] = 0xe2;
                                break;
                            case 0x92:
                                bts[i] = 0xe4;
                                break;
                            case 0x93:
                                bts[i] = 0xe7;
                                break;
                            case 0x94:
                                bts[i] = 0xe8;
                                break;
                            case 0x95:
                                bts[i] = 0xe9;
                                break;
                            case 0x96:
                                bts[i] = 0xea;
                                break;
                            case 0x97:
                                bts[i] = 0xeb;
                                break;
                            case 0x98:
                                bts[i] = 0xee;
                                break;
                            case 0x99:
                                bts[i] = 0xef;
                                break;
                            case 0x9a:
                                bts[i] = 0xf2;
                                break;
                            case 0x9b:
                                bts[i] = 0xf4;
                                break;
                            case 0x9c:
                                bts[i] = 0xf6;
                                break;
                            case 0x9d:
                                bts[i] = 0xf9;
                                break;
                            case 0x9e:
                                bts[i] = 0xfb;
                                break;
                            case 0x9f:
                                bts[i] = 0xfc;
                                break;
                            default:
                                break;
                        }
                    }
                }
                else
                {
                    // Write direction: the inverse table, keyed by the 32 read targets. Example:
                    // {0x41, 0xc0, 0xfc} becomes {0x41, 0x80, 0x9f}. A byte in the 0xc0..0xfc
                    // range that is not a read target, such as 0xc1, stays as it is, and so do
                    // bytes 0x80..0x9f.
                    for (int i = nOffset; i < nSize; i++)
                    {
                        switch (bts[i])
                        {
                            case 0xc0:
                                bts[i] = 0x80;
                                break;
                            case 0xc2:
                                bts[i] = 0x81;
                                break;
                            case 0xc4:
                                bts[i] = 0x82;
                                break;
                            case 0xc7:
                                bts[i] = 0x83;
                                break;
                            case 0xc8:
                                bts[i] = 0x84;
                                break;
                            case 0xc9:
                                bts[i] = 0x85;
                                break;
                            case 0xca:
                                bts[i] = 0x86;
                                break;
                            case 0xcb:
                                bts[i] = 0x87;
                                break;
                            case 0xce:
                                bts[i] = 0x88;
                                break;
                            case 0xcf:
                                bts[i] = 0x89;
                                break;
                            case 0xd2:
                                bts[i] = 0x8a;
                                break;
                            case 0xd4:
                                bts[i] = 0x8b;
                                break;
                            case 0xd6:
                                bts[i] = 0x8c;
                                break;
                            case 0xd9:
                                bts[i] = 0x8d;
                                break;
                            case 0xdb:
                                bts[i] = 0x8e;
                                break;
                            case 0xdc:
                                bts[i] = 0x8f;
                                break;
                            case 0xe0:
                                bts[i] = 0x90;
                                break;
                            case 0xe2:
                                bts[i] = 0x91;
                                break;
                            case 0xe4:
                                bts[i] = 0x92;
                                break;
                            case 0xe7:
                                bts[i] = 0x93;
                                break;
                            case 0xe8:
                                bts[i] = 0x94;
                                break;
                            case 0xe9:
                                bts[i] = 0x95;
                                break;
                            case 0xea:
                                bts[i] = 0x96;
                                break;
                            case 0xeb:
                                bts[i] = 0x97;
                                break;
                            case 0xee:
                                bts[i] = 0x98;
                                break;
                            case 0xef:
                                bts[i] = 0x99;
                                break;
                            case 0xf2:
                                bts[i] = 0x9a;
                                break;
                            case 0xf4:
                                bts[i] = 0x9b;
                                break;
                            case 0xf6:
                                bts[i] = 0x9c;
                                break;
                            case 0xf9:
                                bts[i] = 0x9d;
                                break;
                            case 0xfb:
                                bts[i] = 0x9e;
                                break;
                            case 0xfc:
                                bts[i] = 0x9f;
                                break;
                            default:
                                break;
                        }
                    }
                }
                // Reached after the chosen loop finishes. True says only that no index was out of
                // range, not that any byte was changed.
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Whole-array variant. It only changes bytes when the country is Canada and the customer
        /// code is "CHINESE". Otherwise the array is left as it is and true is still returned.
        /// </summary>
        public static bool CovertCodePage1252(ref byte[] bts, bool isRead)
        {
            // The gate reads the global setup on every call. If theApp, theSetup or the customer
            // code is null, the exception is caught below and false is returned, although no byte
            // has been touched.
            try
            {
                // ToUpper makes the customer code check case-insensitive. A null customer code
                // throws here, and the catch turns that into false.
                if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.Canada &&
                SlpApp.theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "CHINESE")
                {
                    // Inside the gate the loops use the same tables as the range variant over
                    // indexes 0 to bts.Length - 1. For a non-null array this equals calling the
                    // range variant with nOffset 0 and nSize bts.Length.
                    if (isRead)
                    {
                        // Example: when the gate is met, {0x80, 0x20, 0x9f} read becomes {0xc0,
                        // 0x20, 0xfc}. Under any other setup the same array comes back unchanged.
                        for (int i = 0; i < bts.Length; i++)
                        {
                            switch (bts[i])
                            {
                                case 0x80:
                                    bts[i] = 0xc0;
                                    break;
                                case 0x81:
                                    bts[i] = 0xc2;
                                    break;
                                case 0x82:
                                    bts[i] = 0xc4;
                                    break;
                                case 0x83:
                                    bts[i] = 0xc7;
                                    break;
                                case 0x84:
                                    bts[i] = 0xc8;
                                    break;
                                case 0x85:
                                    bts[i] = 0xc9;
                                    break;
                                case 0x86:
                                    bts[i] = 0xca;
                                    break;
                                case 0x87:
                                    bts[i] = 0xcb;
                                    break;
                                case 0x88:
                                    bts[i] = 0xce;
                                    break;
                                case 0x89:
                                    bts[i] = 0xcf;
                                    break;
                                case 0x8a:
                                    bts[i] = 0xd2;
                                    break;
                                case 0x8b:
                                    bts[i] = 0xd4;
                                    break;
                                case 0x8c:
                                    bts[i] = 0xd6;
                                    break;
                                case 0x8d:
                                    bts[i] = 0xd9;
                                    break;
                                case 0x8e:
                                    bts[i] = 0xdb;
                                    break;
                                case 0x8f:
                                    bts[i] = 0xdc;
                                    break;
                                case 0x90:
                                    bts[i] = 0xe0;
                                    break;
                                case 0x91:
                                    bts[i] = 0xe2;
                                    break;
                                case 0x92:
                                    bts[i] = 0xe4;
                                    break;
                                case 0x93:
                                    bts[i] = 0xe7;
                                    break;
                                case 0x94:
                                    bts[i] = 0xe8;
                                    break;
                                case 0x95:
                                    bts[i] = 0xe9;
                                    break;
                                case 0x96:
                                    bts[i] = 0xea;
                                    break;
                                case 0x97:
                                    bts[i] = 0xeb;
                                    break;
                                case 0x98:
                                    bts[i] = 0xee;
                                    break;
                                case 0x99:
                                    bts[i] = 0xef;
                                    break;
                                case 0x9a:
                                    bts[i] = 0xf2;
                                    break;
                                case 0x9b:
                                    bts[i] = 0xf4;
                                    break;
                                case 0x9c:
                                    bts[i] = 0xf6;
                                    break;
                                case 0x9d:
                                    bts[i] = 0xf9;
                                    break;
                                case 0x9e:
                                    bts[i] = 0xfb;
                                    break;
                                case 0x9f:
                                    bts[i] = 0xfc;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // Write loop over the whole array, reversing the read table: 0xc0 goes
                        // back to 0x80, and so on through 0xfc, which goes back to 0x9f.
                        for (int i = 0; i < bts.Length; i++)
                        {
                            switch (bts[i])
                            {
                                case 0xc0:
                                    bts[i] = 0x80;
                                    break;
                                case 0xc2:
                                    bts[i] = 0x81;
                                    break;
                                case 0xc4:
                                    bts[i] = 0x82;
                                    break;
                                case 0xc7:
                                    bts[i] = 0x83;
                                    break;
                                case 0xc8:
                                    bts[i] = 0x84;
                                    break;
                                case 0xc9:
                                    bts[i] = 0x85;
                                    break;
                                case 0xca:
                                    bts[i] = 0x86;
                                    break;
                                case 0xcb:
                                    bts[i] = 0x87;
                                    break;
                                case 0xce:
                                    bts[i] = 0x88;
                                    break;
                                case 0xcf:
                                    bts[i] = 0x89;
                                    break;
                                case 0xd2:
                                    bts[i] = 0x8a;
                                    break;
                                case 0xd4:
                                    bts[i] = 0x8b;
                                    break;
                                case 0xd6:
                                    bts[i] = 0x8c;
                                    break;
                                case 0xd9:
                                    bts[i] = 0x8d;
                                    break;
                                case 0xdb:
                                    bts[i] = 0x8e;
                                    break;
                                case 0xdc:
                                    bts[i] = 0x8f;
                                    break;
                                case 0xe0:
                                    bts[i] = 0x90;
                                    break;
                                case 0xe2:
                                    bts[i] = 0x91;
                                    break;
                                case 0xe4:
                                    bts[i] = 0x92;
                                    break;
                                case 0xe7:
                                    bts[i] = 0x93;
                                    break;
                                case 0xe8:
                                    bts[i] = 0x94;
                                    break;
                                case 0xe9:
                                    bts[i] = 0x95;
                                    break;
                                case 0xea:
                                    bts[i] = 0x96;
                                    break;
                                case 0xeb:
                                    bts[i] = 0x97;
                                    break;
                                case 0xee:
                                    bts[i] = 0x98;
                                    break;
                                case 0xef:
                                    bts[i] = 0x99;
                                    break;
                                case 0xf2:
                                    bts[i] = 0x9a;
                                    break;
                                case 0xf4:
                                    bts[i] = 0x9b;
                                    break;
                                case 0xf6:
                                    bts[i] = 0x9c;
                                    break;
                                case 0xf9:
                                    bts[i] = 0x9d;
                                    break;
                                case 0xfb:
                                    bts[i] = 0x9e;
                                    break;
                                case 0xfc:
                                    bts[i] = 0x9f;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
                // True both when the bytes were remapped and when the gate skipped them, so the
                // result does not tell a caller which of the two happened.
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Swaps two byte values between the scale layout and the encoding's layout over the whole
        /// array: 0xa4 &lt;-&gt; 0x80 and 0xb7 &lt;-&gt; 0x95. A return of false means the current
        /// setup opted out and the array is untouched.
        /// </summary>
        public static bool ConvertUni7EuroSymbol(ref byte[] bts, bool isRead)
        {

            // The checks below read SlpApp.theApp.theSetup on every call. Any exception there,
            // such as a null customer code reaching ToUpper, lands in the catch and gives false,
            // the same result as an opt-out.
            try
            {
                // These countries and customer codes keep the bytes as they are, so the method
                // returns before the loop.
                if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.Thailand
                    || SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.Taiwan
                    || SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.HongKong
                    || SlpApp.theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "KOREAN"
                    || SlpApp.theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "CHINESE"
                    || SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.China
                    || SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.Greece
                    || SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.Vietnam )
                {
                    return false;
                }

                // EastEurope also opts out of the whole-array variant.
                if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.EastEurope )
                {
                    return false;
                }
                // Finland opts out only together with the "SCALEDTA" customer code.
                if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.Finland
                    && SlpApp.theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "SCALEDTA")
                {
                    return false;
                }
                // Example, read: {0xa4, 0x41, 0xb7} becomes {0x80, 0x41, 0x95}. Any byte other
                // than the two listed passes through.
                if (isRead)
                {
                    // Each position is tested against both values in turn. The first swap cannot
                    // feed the second, because 0x80 is never 0xb7.
                    for (int i = 0; i < bts.Length; i++)
                    {
                        if (bts[i] == 0xa4)
                        {
                            bts[i] = 0x80;
                        }

                        if (bts[i] == 0xb7)
                        {
                            bts[i] = 0x95;
                        }
                    }
                }
                else
                {
                    // Write direction: the reverse swap, so a read followed by a write restores
                    // the original bytes.
                    for (int i = 0; i < bts.Length; i++)
                    {
                        // Example, write: {0x80, 0x41, 0x95} becomes {0xa4, 0x41, 0xb7}. The
                        // second test sees the result of the first, which cannot interfere because
                        // 0xa4 is not 0x95.
                        if (bts[i] == 0x80)
                        {
                            bts[i] = 0xa4;
                        }
                        if (bts[i] == 0x95)
                        {
                            bts[i] = 0xb7;
                        }

                    }
                }
                // True means the setup did not opt out and the swap ran over every byte of the
                // array.
                return true;
            }
            catch
            {
                // Reached for a null array as well as for a failing setup lookup, so false does
                // not always mean an opt-out.
                return false;
            }
        }

        /// <summary>
        /// Range variant of the same swap. It covers indexes nOffset up to but not including nSize.
        /// Its opt-out list is the one written below and does not include EastEurope.
        /// </summary>
        public static bool ConvertUni7EuroSymbol(ref byte[] bts, int nOffset, int nSize, bool isRead)
        {

            // Exceptions from the setup lookup, or from an nSize past the end of bts, are caught
            // below and give false, the same value an opt-out returns.
            try
            {
                if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.Thailand
                    || SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.Taiwan
                    || SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.HongKong
                    || SlpApp.theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "KOREAN"
                    || SlpApp.theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "CHINESE"
                    || SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.China
                    || SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.Greece
                    || SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.Vietnam)
                {
                    return false;
                }
                // Finland alone does not opt out; only its pairing with that customer code does.
                // The code is compared case-insensitively through ToUpper.
                if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.Finland
                    && SlpApp.theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "SCALEDTA")
                {
                    return false;
                }
                if (isRead)
                {
                    // nSize is an end index: with nOffset 2 and nSize 5, indexes 2, 3 and 4 are
                    // visited. An nSize above bts.Length throws inside the loop, and the catch
                    // returns false after the earlier bytes were already swapped.
                    for (int i = nOffset; i < nSize; i++)
                    {
                        if (bts[i] == 0xa4)
                        {
                            bts[i] = 0x80;
                        }

                        if (bts[i] == 0xb7)
                        {
                            bts[i] = 0x95;
                        }

                    }
                }
                else
                {
                    // Write swap over the same half-open range: 0x80 goes to 0xa4 and 0x95 to
                    // 0xb7.
                    for (int i = nOffset; i < nSize; i++)
                    {
                        if (bts[i] == 0x80)
                        {
                            bts[i] = 0xa4;
                        }
                        if (bts[i] == 0x95)
                        {
                            bts[i] = 0xb7;
                        }
                    }
                }
                // True after the swap ran. False from an opt-out and false from an exception
                // cannot be told apart.
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Formats a decimal string for display without superfluous zeros, for example "2.00" -&gt;
        /// "2" and "1.50" -&gt; "1.5". Text that does not parse is returned unchanged.
        /// </summary>
        public static string GetDecString(string sText)
        {
            decimal dResult;
            // TryParse uses the current culture. A null or unparseable text is returned exactly as
            // given, so the result can be null.
            if (!Decimal.TryParse(sText, out dResult))
            {
                return sText;
            }

            // Parsing and formatting use the current culture, so the separator to split or trim on
            // has to come from the same culture.
            char cDecimalPtChar = GetDecPtChar();

            // Parsed again with the same culture, so dValue holds the same value as dResult.
            decimal dValue = Convert.ToDecimal(sText);
            // A decimal keeps the scale of the text it was parsed from, so "1.50" formats back as
            // "1.50" and the trailing zeros have to be removed by hand below. Group separators are
            // not kept: "1,234.50" in an English culture formats as "1234.50".
            string sString = Convert.ToString(dValue);
            // Math.Floor rounds toward negative infinity. For -2.5 it gives -3, the difference 0.5
            // is not zero, and the fractional branch runs. For -2.00 the difference is 0 and the
            // whole-number branch runs.
            decimal nTemp = Math.Floor(dValue);

            // Whole values: everything after the separator is dropped.
            if ((dValue - nTemp) == 0)
            {
                // Example: "2.00" gives "2" and "-2.00" gives "-2". A value with no separator at
                // all, such as "7", splits into one piece and is unchanged.
                sString = sString.Split(cDecimalPtChar)[0];
            }
            else
            {
                // Fractional values: trailing zeros are trimmed. The loop stops at the first
                // non-zero digit, so the separator is never reached.
                while (sString.Substring(sString.Length - 1, 1) == "0")
                {
                    // Example: "0.250" gives "0.25". This branch only runs when the fraction is
                    // not zero, so at least one non-zero digit after the separator stops the loop
                    // before the string empties.
                    sString = sString.Substring(0, sString.Length - 1);
                }
            }
            // The result never contains group separators, whatever the input had.
            return sString;
        }

        /// <summary>
        /// Finds the culture's decimal separator by test-parsing "1.5" and then "1,5". If neither
        /// parses to about 1.5, '.' is returned.
        /// </summary>
        public static char GetDecPtChar()
        {
            // Records whether the last test parse gave a value close to 1.5.
            bool nRetVal = true;

            try
            {
                // Convert.ToDecimal uses the current culture. Where '.' is the decimal separator
                // this gives 1.5 and '.' is returned at once.
                double dTest = Convert.ToDouble(Convert.ToDecimal("1.5"));
                // The range check allows for a culture where '.' is a group separator, in which
                // case "1.5" parses as 15 and is rejected.
                nRetVal = (1.4 < dTest && dTest < 1.6);
            }
            catch
            {
                // A parse failure, for example in a culture that rejects '.', moves on to the ','
                // test.
                nRetVal = false;
            }

            if (nRetVal)
            {
                return '.';
            }

            try
            {
                // Second try: where ',' is the decimal separator, "1,5" parses as 1.5 and ',' is
                // returned.
                double dTest = Convert.ToDouble(Convert.ToDecimal("1,5"));
                nRetVal = (1.4 < dTest && dTest < 1.6);
            }
            catch
            {
                nRetVal = false;
            }

            if (nRetVal)
            {
                return ',';
            }

            // Fallback when neither text parsed to about 1.5, so callers always get '.' or ','.
            // Both tests run again on every call, so a change of the current culture takes effect
            // immediately.
            return '.';
        }

        // The "BCD" format is different from the genuine BCD .
        public static bool Num2Bcd(byte[] aDest, int nValue, int nOffset, int nLen)
        {
            // Packs a number into nLen decimal digits, two digits per byte and right-aligned.
            // Digits are taken from the units upward and placed from the last byte of the field
            // toward the first. The field spans (nLen + 1) / 2 bytes starting at nOffset.
            int i;

            // A zero length cannot hold any digits, so nothing is written.
            if (nLen == 0) return false;
            // The bytes are cleared first because odd digits are added with += onto the byte that
            // the even digit set.
            for (i = 0; i < (nLen + 1) / 2; i++)
                aDest[nOffset + i] = 0;
            // j starts at the last byte of the field. It moves one byte left after every second
            // digit.
            int j = (nLen - 1) / 2;
            // The loop stops when nLen digits are written or no digits remain. Example, nLen 4 and
            // nValue 1234: 2 bytes and j = 1. Digit 4 sets aDest[1] = 0x04, digit 3 adds 0x30 to
            // give 0x34 and j becomes 0. Digit 2 sets aDest[0] = 0x02, and digit 1 adds 0x10 to
            // give 0x12. Result: 12 34.
            for (i = nLen; i > 0 && nValue > 0; nValue /= 10, i--)
            {
                // (nLen - i) counts the digits already written. Even means this digit is the low
                // nibble of a fresh byte, and odd means it is the high nibble of that same byte.
                // Example, nLen 3 and nValue 123: aDest[1] becomes 0x03, then 0x23, then aDest[0]
                // = 0x01, giving 01 23.
                if (((nLen - i) % 2) == 0)
                {
                    aDest[nOffset + j] = (byte)(nValue % 10);
                }
                else
                {
                    aDest[nOffset + j] += (byte)(16 * (byte)(nValue % 10));
                    j--;
                }
            }
            // True only when every digit fitted. With nLen 2 and nValue 123 the bytes hold 23 and
            // false is returned. Zero returns true with the field all zeros. A negative value
            // skips the loop, leaves zeros and returns false. A short value is zero-filled on the
            // left: 5 with nLen 4 gives 00 05.
            return (nValue == 0);
        }

        // The "BCD" format is different from the genuine BCD .
        public static int Bcd2Num(byte[] aSrc, ref int nOffset, int nLen)
        {
            // Inverse of Num2Bcd. It reads (nLen + 1) / 2 bytes from the last to the first, taking
            // the low nibble and then the high nibble of each. The place value is multiplied by 10
            // after every nibble.
            int nVal = 0;
            int i;
            int nTimes = 1;
            int nStrLen = ((nLen + 1) / 2);

            // Example, bytes 12 34 with nLen 4: 0x34 gives 4 * 1 + 3 * 10 = 34, then 0x12 adds 2 *
            // 100 + 1 * 1000, so the result is 1234. For an odd nLen the spare high nibble of the
            // first byte is still read and weighted, so it has to be 0 for the value to match: 01
            // 23 with nLen 3 gives 123.
            for (i = nStrLen - 1; i >= 0; i--)
            {
                // % 0x10 and / 0x10 split the byte into its low and high nibbles. A nibble above 9
                // is not rejected; it is just weighted, so a low nibble of 0xa adds 10 at that
                // place.
                nVal = nVal + ((aSrc[nOffset + i] % 0x10) * nTimes);
                nTimes = nTimes * 10;
                nVal = nVal + ((aSrc[nOffset + i] / 0x10) * nTimes);
                nTimes = nTimes * 10;
            }
            // Advances by the number of bytes, not digits: nLen 5 moves nOffset by 3.
            nOffset += nStrLen;
            return nVal;
        }
        /// <summary>
        /// Picks the 2-byte integer layout by model: little-endian for AC4000XT, AstraXT and China
        /// BC4000, big-endian for all others. Each reader advances nOffset by 2.
        /// </summary>
        public static int Bins2Num(Setup.SlpScaleModel nModel, byte[] aSrc, ref int nOffset)
        {
            // SlpUtils.IsChinaBc4000 is only called when the model is neither AC4000XT nor
            // AstraXT, because || stops at the first true test.
            if (nModel == Setup.SlpScaleModel.AC4000XT || nModel == Setup.SlpScaleModel.AstraXT || SlpUtils.IsChinaBc4000(nModel))
            {
                // Little-endian: bytes 2C 01 give 300. The helper advances nOffset by 2 through
                // the ref.
                return SlpConvert.As2Num(aSrc, ref nOffset);
            }
            else
            {
                // Big-endian: bytes 01 2C give 300.
                return SlpConvert.Ns2Num(aSrc, ref nOffset);
            }
        }

        /// <summary>
        /// 4-byte counterpart of Bins2Num, with the same model split.
        /// </summary>
        public static int Binl2Num(Setup.SlpScaleModel nModel, byte[] aSrc, ref int nOffset)
        {
            if (nModel == Setup.SlpScaleModel.AC4000XT || nModel == Setup.SlpScaleModel.AstraXT || SlpUtils.IsChinaBc4000(nModel))
            {
                // Little-endian 4 bytes: 2C 01 00 00 give 300. The big-endian path reads 00 00 01
                // 2C for the same value.
                return SlpConvert.Al2Num(aSrc, ref nOffset);
            }
            else
            {
                return SlpConvert.Nl2Num(aSrc, ref nOffset);
            }
        }

        /// <summary>
        /// Writes 2 bytes at nOffset. nOffset is a value parameter here and is not advanced.
        /// </summary>
        public static bool Num2Bins(Setup.SlpScaleModel nModel, byte[] aSrc, int nValue, int nOffset)
        {
            // The writers take nOffset by value, unlike Bins2Num and Binl2Num. A caller writing
            // fields one after another adds 2 or 4 to its own offset.
            if (nModel == Setup.SlpScaleModel.AC4000XT || nModel == Setup.SlpScaleModel.AstraXT || SlpUtils.IsChinaBc4000(nModel))
            {
                // 300 is written as 2C 01 here and as 01 2C by Num2ns.
                return SlpConvert.Num2As(aSrc, nValue, nOffset);
            }
            else
            {
                return SlpConvert.Num2ns(aSrc, nValue, nOffset);
            }
        }
        /// <summary>
        /// Writes 4 bytes at nOffset without advancing it.
        /// </summary>
        public static bool Num2Binl(Setup.SlpScaleModel nModel, byte[] aSrc, int nValue, int nOffset)
        {
            if (nModel == Setup.SlpScaleModel.AC4000XT || nModel == Setup.SlpScaleModel.AstraXT || SlpUtils.IsChinaBc4000(nModel))
            {
                // 300 is written as 2C 01 00 00 here and as 00 00 01 2C by Num2nl.
                return SlpConvert.Num2Al(aSrc, nValue, nOffset);
            }
            else
            {
                return SlpConvert.Num2nl(aSrc, nValue, nOffset);
            }
        }

        /// <summary>
        /// Big-endian 2 bytes: 0x1234 -&gt; 0x12 0x34. Only the low 16 bits survive.
        /// </summary>
        public static bool Num2ns(byte[] aDest, int nValue, int nOffset)
        {
            // Example: 300 / 256 = 1 and 300 % 256 = 44, so the bytes are 01 2C. The byte cast
            // keeps only the low 8 bits of the quotient, so 70000 gives 11 70.
            aDest[nOffset] = (byte)(nValue / 256);
            aDest[nOffset + 1] = (byte)((nValue) % 256);
            // Always true. An array too short for the 2 bytes throws IndexOutOfRangeException
            // instead of returning false.
            return true;
        }

        /// <summary>
        /// Big-endian 4 bytes, computed by repeated division: 0x01020304 -&gt; 01 02 03 04.
        /// </summary>
        public static bool Num2nl(byte[] aDest, int nValue, int nOffset)
        {
            // Each step subtracts what was already written, so the next division sees only the
            // lower bytes. Trace for 0x01020304 (16909060): 16909060 / 16777216 = 1, leaving
            // 131844; / 65536 = 2, leaving 772; / 256 = 3; % 256 = 4.
            aDest[nOffset + 0] = (byte)(nValue / 16777216);
            nValue -= 16777216 * (nValue / 16777216);
            aDest[nOffset + 1] = (byte)(nValue / 65536);
            nValue -= 65536 * (nValue / 65536);
            aDest[nOffset + 2] = (byte)(nValue / 256);
            aDest[nOffset + 3] = (byte)((nValue) % 256);
            return true;
        }

        /// <summary>
        /// Reads big-endian 2 bytes and advances nOffset by 2. The result is always 0..65535.
        /// </summary>
        public static int Ns2Num(byte[] aSrc, ref int nOffset)
        {
            // Bytes 01 2C give 1 * 256 + 44 = 300. The offset moves whether or not the caller uses
            // the value, so calling this also steps over a 2-byte field.
            int nValue = Convert.ToInt32(aSrc[nOffset]) * 256 + aSrc[nOffset + 1];
            nOffset += 2;
            return nValue;
        }

        /// <summary>
        /// Reads big-endian 4 bytes. A first byte of 0x80 or more wraps into a negative int;
        /// Nl2Long keeps such values positive.
        /// </summary>
        public static int Nl2Num(byte[] aSrc, ref int nOffset)
        {
            // Example: 00 00 01 2C gives 300 and 7F FF FF FF gives int.MaxValue. The multipliers
            // are the powers of 256 written in decimal.
            int nValue = Convert.ToInt32(aSrc[nOffset]) * 16777216 +
                   Convert.ToInt32(aSrc[nOffset + 1]) * 65536 +
                   Convert.ToInt32(aSrc[nOffset + 2]) * 256 + aSrc[nOffset + 3];
            nOffset += 4;
            return nValue;
        }
        /// <summary>
        /// Same layout as Nl2Num but computed in long, so 0xFFFFFFFF reads as 4294967295.
        /// </summary>
        public static long Nl2Long(byte[] aSrc, ref int nOffset)
        {
            // The casts make every product a long, so 80 00 00 00 reads as 2147483648 and not as a
            // negative number.
            long nValue = (long)Convert.ToInt64(aSrc[nOffset]) * 16777216 +
                   (long)Convert.ToInt64(aSrc[nOffset + 1]) * 65536 +
                   (long)Convert.ToInt64(aSrc[nOffset + 2]) * 256 + aSrc[nOffset + 3];
            nOffset += 4;
            return nValue;
        }
        /////////////////////////////////////////////////////////////////////////////
        //
        // API
        // Long2nl
        //
        // Input :
        // byte[] aDest;         -- Destination array
        // int nValue;           -- The number as an integer
        // int nOffset;          -- The destination offset
        // Output :
        // true for success
        //
        // Note :
        //
        /////////////////////////////////////////////////////////////////////////////
        public static bool Long2nl(byte[] aDest, long nValue, int nOffset)
        {
            // Inverse of Nl2Long for 0..4294967295. Trace for 4294967295: / 16777216 = 255,
            // leaving 16777215; / 65536 = 255, leaving 65535; / 256 = 255; % 256 = 255, so all
            // four bytes are FF.
            aDest[nOffset + 0] = (byte)(nValue / 16777216);
            nValue -= 16777216 * (nValue / 16777216);
            aDest[nOffset + 1] = (byte)(nValue / 65536);
            nValue -= 65536 * (nValue / 65536);
            aDest[nOffset + 2] = (byte)(nValue / 256);
            aDest[nOffset + 3] = (byte)((nValue) % 256);
            return true;
        }

        //------------ Additional set from here  ------
        public static bool Num2As(byte[] aDest, int nValue, int nOffset)
        {
            // Little-endian 2 bytes, low byte first: 300 is written as 2C 01. nOffset is passed by
            // value and is not advanced.
            aDest[nOffset + 0] = (byte)(nValue % 256);
            aDest[nOffset + 1] = (byte)(nValue / 256);
            return true;
        }

        /// <summary>
        /// Little-endian 4 bytes: 0x01020304 -&gt; 04 03 02 01.
        /// </summary>
        public static bool Num2Al(byte[] aDest, int nValue, int nOffset)
        {
            // Same arithmetic as Num2nl with the indexes reversed, so the highest byte lands at
            // nOffset + 3.
            aDest[nOffset + 3] = (byte)(nValue / 16777216);
            nValue -= 16777216 * (nValue / 16777216);
            aDest[nOffset + 2] = (byte)(nValue / 65536);
            nValue -= 65536 * (nValue / 65536);
            aDest[nOffset + 1] = (byte)(nValue / 256);
            aDest[nOffset + 0] = (byte)((nValue) % 256);
            return true;
        }

        /// <summary>
        /// Reads little-endian 2 bytes and advances nOffset by 2.
        /// </summary>
        public static int As2Num(byte[] aSrc, ref int nOffset)
        {
            // The byte at nOffset + 1 is the high byte: 2C 01 gives 1 * 256 + 44 = 300.
            int nValue = Convert.ToInt32(aSrc[nOffset + 1]) * 256 + aSrc[nOffset + 0];
            nOffset += 2;
            return nValue;

        }

        /// <summary>
        /// Reads little-endian 4 bytes and advances nOffset by 4.
        /// </summary>
        public static int Al2Num(byte[] aSrc, ref int nOffset)
        {
            // Highest byte at nOffset + 3: 04 03 02 01 gives 0x01020304. As in Nl2Num, a top byte
            // of 0x80 or more gives a negative int.
            int nValue = Convert.ToInt32(aSrc[nOffset + 3]) * 16777216 +
                   Convert.ToInt32(aSrc[nOffset + 2]) * 65536 +
                   Convert.ToInt32(aSrc[nOffset + 1]) * 256 + aSrc[nOffset + 0];
            nOffset += 4;
            return nValue;
        }

        ///////////////////////////////////////////////////////////////////////////
        // API
        // ASCII to string
        //
        // Input :
        // byte[] aSrc;         -- Source array
        // int nOffset;         -- The source array offset
        // int nLen;            -- The destination string length
        // Output :
        // string -- The destination string
        //
        // Note :
        //
        ///////////////////////////////////////////////////////////////////////////
        public static string Ascii2String(Encoding encoding, byte[] aSrc, ref int nOffset, int nLen)
        {
            // A field that runs past the buffer gives "" and leaves nOffset unchanged.
            if ((nOffset + nLen) > aSrc.Length)
            {
                return "";
            }

            int nStrLen = 0;
            int i;
            // The empty loop body only advances i. It stops at the first NUL or after nLen bytes,
            // so nStrLen is the text length without padding. Example: nLen 6 over 41 42 43 00 00
            // 00 gives nStrLen 3.
            for (i = 0; ((i < nLen) && (aSrc[nOffset + i] != 0)); i++)
            {
            }
            nStrLen = i;
            // GetCharCount sizes the char array for exactly the bytes being decoded, which for a
            // multi-byte encoding can be fewer chars than bytes.
            char[] chStr = new char[encoding.GetCharCount(aSrc, nOffset, nStrLen)];
            encoding.GetChars(aSrc, nOffset, nStrLen, chStr, 0);
            string sDestStr = new string(chStr);
            // The offset moves by the whole field, NUL padding included, so the next field starts
            // at the right place. The example above gives "ABC" and moves nOffset by 6.
            nOffset += nLen;
            return sDestStr;
        }
        ///////////////////////////////////////////////////////////////////////////
        // API
        // ASCII to number
        //
        // Input :
        // byte[] aSrc;         -- Source array
        // int nOffset;         -- The source array offset
        // int nLen;            -- The destination string length
        // Output :
        // int -- The destination number
        ///////////////////////////////////////////////////////////////////////////
        public static int Ascii2Num(Encoding encoding, byte[] aSrc, ref int nOffset, int nLen)
        {
            // Only the start of the field is checked. A field that starts inside the buffer but
            // ends past it makes GetCharCount throw; that call is outside the try, so the
            // exception reaches the caller with nOffset unchanged.
            if (nOffset >= aSrc.Length)
            {
                return 0;
            }

            char[] chStr = new char[encoding.GetCharCount(aSrc, nOffset, nLen)];
            encoding.GetChars(aSrc, nOffset, nLen, chStr, 0);
            string sSrcString = new string(chStr);

            int nValue = 0;
            try
            {
                // Convert.ToInt32 uses the current culture and allows surrounding spaces and a
                // leading sign, so " 42" gives 42 and "-7" gives -7. Text such as "4 2" or an
                // empty string fails, and the catch gives 0.
                nValue = Convert.ToInt32(sSrcString);
            }
            catch
            {
                nValue = 0;
            }

            // The offset moves by nLen even when the parse failed, so a bad field is skipped
            // rather than read again.
            nOffset += nLen;
            return nValue;
        }


        /// <summary>
        /// Right-aligns the number in nLen characters and pads with cFiller: 42, nLen=5, '0' -&gt;
        /// "00042". Text longer than nLen is cut from the right. nOffset advances by the bytes
        /// actually written.
        /// </summary>
        public static bool Num2Ascii(Encoding encoding, byte[] aDest, int nValue, char cFiller, ref int nOffset, int nLen)
        {
            // The composite format {0,nLen} right-aligns the number in a field at least nLen wide,
            // padding with spaces. Example: 42 with nLen 5 gives "   42".
            string sString = String.Format("{0," + nLen.ToString() + "}", nValue);
            if (cFiller != ' ')
            {
                // A filler of ' ' keeps the spaces. Any other filler replaces each of them, so '0'
                // turns "   42" into "00042".
                sString = sString.Replace(' ', cFiller);
            }
            if (sString.Length > nLen)
            {
                // Alignment is only a minimum width, so a wider number is cut here and keeps its
                // leftmost characters: 123456 with nLen 4 gives "1234".
                sString = sString.Substring(0, nLen);
            }
            // GetBytes returns the number of bytes written, which for a single-byte encoding
            // equals the string length, at most nLen. A destination without room makes GetBytes
            // throw ArgumentException.
            nOffset += encoding.GetBytes(sString, 0, sString.Length, aDest, nOffset);
            return true;
        }

        /// <summary>
        /// Writes the number left-aligned with no padding. nOffset always advances by nLen, and any
        /// bytes between the digits and nLen keep their old content.
        /// </summary>
        public static bool Num2Ascii2(Encoding encoding, byte[] aDest, int nValue, char cFiller, ref int nOffset, int nLen)
        {
            // No padding is applied. An int's ToString contains no spaces, so the filler replace
            // below has nothing to act on.
            string sString = nValue.ToString();
            if (cFiller != ' ')
            {
                sString = sString.Replace(' ', cFiller);
            }
            if (sString.Length > nLen)
            {
                sString = sString.Substring(0, nLen);
            }
            // The byte count written is not used. Example: 42 with nLen 5 writes "42" and moves
            // nOffset by 5. The three bytes after the digits keep their old contents, so any
            // padding there must already be in the buffer.
            encoding.GetBytes(sString, 0, sString.Length, aDest, nOffset);
            nOffset += nLen;
            return true;
        }
        /// <summary>
        /// Uses the zero-padded "D" format, so the filler only matters if the formatted text
        /// contains spaces.
        /// </summary>
        public static bool Num2Ascii3(Encoding encoding, byte[] aDest, int nValue, char cFiller, ref int nOffset, int nLen)
        {
            // The D format pads with zeros to at least nLen digits: 42 with nLen 5 gives "00042".
            // A number with more digits than nLen is cut from the right as in Num2Ascii: 123456
            // with nLen 4 gives "1234".
            string sString = String.Format("{0:D" + nLen.ToString() + "}", nValue);
            if (cFiller != ' ')
            {
                sString = sString.Replace(' ', cFiller);
            }
            if (sString.Length > nLen)
            {
                sString = sString.Substring(0, nLen);
            }
            // nOffset moves by the bytes written, which equals nLen whenever the formatted text
            // was at least nLen characters long.
            nOffset += encoding.GetBytes(sString, 0, sString.Length, aDest, nOffset);
            return true;
        }
        /// <summary>
        /// Returns a new nLen-byte ASCII array with the zero-padded number, for example 7, nLen=3
        /// -&gt; "007".
        /// </summary>
        public static byte[] Num2Ascii4(int nValue, int nLen)
        {
            // Always ASCII, whatever encoding callers use elsewhere.
            Encoding encoding = Encoding.ASCII;
            // Example: 7 with nLen 3 gives "007"; 12345 with nLen 3 gives "12345", and the cut
            // below leaves "123".
            string sString = String.Format("{0:D" + nLen.ToString() + "}", nValue);
            if (sString.Length > nLen)
            {
                sString = sString.Substring(0, nLen);
            }

            // The array is exactly nLen bytes. The D format never gives fewer than nLen
            // characters, so the whole array is filled. nLen 0 gives an empty array.
            byte[] bytes = new byte[nLen];
            encoding.GetBytes(sString, 0, sString.Length, bytes, 0);
            return bytes;
        }

        /// <summary>
        /// Appends a numeric field followed by a comma, for example 42 -&gt; "42,".
        /// </summary>
        public static void AddEmzFieldString(Encoding encoding, byte[] aDest, int nValue, ref int nOffset)
        {
            // The int is formatted with the default format, which adds no group separators. -5
            // becomes "-5," and moves nOffset by 3 in a single-byte encoding.
            string s = String.Format("{0},", nValue);
            nOffset += encoding.GetBytes(s, 0, s.Length, aDest, nOffset);
        }

        /// <summary>
        /// Appends a quoted field followed by a comma. The value is written as given, between the
        /// quotes.
        /// </summary>
        public static void AddEmzFieldString(Encoding encoding, byte[] aDest, string sValue, ref int nOffset)
        {
            // Example: Milk is written as "Milk" in quotes followed by a comma, 7 bytes in a
            // single-byte encoding. The readers in this class turn a doubled quote inside a field
            // into one quote.
            string s = String.Format("\"{0}\",", sValue);
            nOffset += encoding.GetBytes(s, 0, s.Length, aDest, nOffset);
        }

        public static bool ReadEmzStringField(Encoding encoding, byte[] aSrc, ref int nOffset, ref string sValue)
        {
            // With bCheckSplit false, a CR that ends the field moves nOffset by one byte only, so
            // a following LF is left for the next read.
            return ReadEmzStringField(encoding, aSrc, ref nOffset, ref sValue, false);
        }

        /// <summary>
        /// Reads a quoted field that starts at nOffset. A doubled quote "" inside the field stands
        /// for one quote. On success nOffset moves past the following comma, or past a CR LF when
        /// bCheckSplit is set.
        /// </summary>
        public static bool ReadEmzStringField(Encoding encoding, byte[] aSrc, ref int nOffset, ref string sValue, bool bCheckSplit)
        {
            int i, nEnd;

            // Bounds for every scan below. nOffset itself must lie inside the array; otherwise the
            // first-byte test throws.
            int nLength = aSrc.Length;
            // The field must begin with a quote; otherwise false is returned and nOffset is not
            // changed.
            if (aSrc[nOffset] != (byte)'"')
                return false;

            bool isQuoteEnd = false;
            // Scanning starts just after the opening quote.
            i = nOffset + 1;

            // A quote followed by another quote is an escaped quote, so the scan jumps over both
            // and keeps looking for the closing quote.
            while (!isQuoteEnd)
            {
                // Runs to the next quote or to the end of the buffer.
                while ((i < nLength) && (aSrc[i] != (byte)'"'))
                    i++;
                // This test also ends the scan when no quote was found. In that case i is nLength,
                // nEnd becomes nLength, and the content check below fails. Example, buffer
                // ["Ab""c",5] from offset 0: the quote at 3 is followed by another, so i jumps to
                // 5. The quote at 6 is followed by ',' and is the closing one.
                if (((i + 1) >= nLength) || (aSrc[i + 1] != (byte)'"'))
                {
                    isQuoteEnd = true;
                }
                else
                {
                    i += 2;
                }
            }
            // nEnd is the index of the closing quote. The content runs from nOffset + 1 to nEnd -
            // 1, so in the example it is Ab""c.
            nEnd = i;
            if (bCheckSplit)
            {
                // From the closing quote the scan moves to the next comma, CR or LF, stopping at
                // the last byte at the latest. In the example i stops at 7, the comma. Both
                // branches scan the same way; bCheckSplit only changes how a CR is stepped over.
                while (i < nLength - 1 && aSrc[i] != ',' && aSrc[i] != '\r' && aSrc[i] != '\n')
                    i++;
            }
            else
            {
                while (i < nLength - 1 && aSrc[i] != ',' && aSrc[i] != '\r' && aSrc[i] != '\n')
                    i++;
            }

            // At least one content byte is needed between the quotes. An empty "" field returns
            // false but still moves nOffset to the next field.
            if ((nEnd < nLength) && (nEnd >= nOffset + 2))
            {
                // Decodes only the bytes between the quotes. The doubled quotes are still present
                // at this point.
                char[] chDescription = new char[encoding.GetCharCount(aSrc, nOffset + 1, nEnd - nOffset - 1)];
                encoding.GetChars(aSrc, nOffset + 1, nEnd - nOffset - 1, chDescription, 0);
                if ((bCheckSplit) && (aSrc[i] == '\r'))
                {
                    // The extra step skips the LF of a CR LF pair.
                    nOffset = i + 2;
                }
                else
                {
                    // Moves past the comma: in the example nOffset becomes 8, the byte '5'.
                    nOffset = i + 1;
                }
                sValue = new string(chDescription);
                // Collapsing after decoding gives Ab"c for the example. sValue is assigned only on
                // this path; on a false return it keeps whatever the caller passed in.
                sValue = sValue.Replace("\"\"", "\"");
                return true;
            }
            else
            {
                // Example, buffer ["",X]: nEnd is 1, which is less than nOffset + 2, so false is
                // returned and nOffset moves to 3, the X. With no closing quote, i is nLength and
                // nOffset stays where it was.
                if (i < nLength)
                {
                    if ((bCheckSplit) && (aSrc[i] == '\r'))
                        nOffset = i + 2;
                    else
                        nOffset = i + 1;
                }
            }
            // False for an empty or unterminated field. In the empty case the caller can still go
            // on from the updated nOffset.
            return false;
        }
        /// <summary>
        /// Like Ascii2String but decodes with GetString. The text stops at the first NUL, and
        /// nOffset advances by the full nLen.
        /// </summary>
        public static string ReadUTF8String(Encoding encoding, byte[] aSrc, ref int nOffset, int nLen)
        {
            // Same bounds rule as Ascii2String: a field past the end gives "" and leaves nOffset
            // alone.
            if ((nOffset + nLen) > aSrc.Length)
            {
                return "";
            }

            int nStrLen = 0;
            int i;
            // Stops at the first NUL. For UTF-8, nLen counts bytes, so a 10-byte field may hold
            // fewer than 10 characters.
            for (i = 0; ((i < nLen) && (aSrc[nOffset + i] != 0)); i++)
            {
            }
            nStrLen = i;

            char[] chStr = new char[encoding.GetCharCount(aSrc, nOffset, nStrLen)];
            // GetString decodes exactly the bytes before the NUL, so the result has no trailing
            // NUL characters.
            string sSrcStr = encoding.GetString(aSrc, nOffset, nStrLen);
            // Advances by the whole field, padding included.
            nOffset += nLen;
            return sSrcStr;
        }
        /// <summary>
        /// Quoted-field reader with the same "" escape rule as ReadEmzStringField. It only stops at
        /// a comma, never at a line break.
        /// </summary>
        public static bool ReadUTF8StringField(Encoding encoding, byte[] aSrc, ref int nOffset, ref string sValue)
        {
            int i, nEnd;

            int nLength = aSrc.Length;
            // Same entry rule as ReadEmzStringField: without a quote at nOffset, false is returned
            // and nothing changes.
            if (aSrc[nOffset] != (byte)'"')
                return false;

            bool isQuoteEnd = false;
            i = nOffset + 1;

            // Same closing-quote search, with a doubled quote counted as an escaped quote.
            while (!isQuoteEnd)
            {
                while ((i < nLength) && (aSrc[i] != (byte)'"'))
                    i++;
                if (((i + 1) >= nLength) || (aSrc[i + 1] != (byte)'"'))
                {
                    isQuoteEnd = true;
                }
                else
                {
                    i += 2;
                }
            }
            nEnd = i;
            // This scan stops only at a comma and may run up to nLength. Example, a 3-byte buffer
            // ["A"] with no comma: nEnd is 2, i runs to 3, and nOffset becomes 4.
            while (i < nLength && aSrc[i] != ',')
                i++;


            // At least one content byte is needed, as in ReadEmzStringField. An empty quoted field
            // returns false and moves past the next comma.
            if ((nEnd < nLength) && (nEnd >= nOffset + 2))
            {
                char[] chDescription = new char[encoding.GetCharCount(aSrc, nOffset + 1, nEnd - nOffset - 1)];
                encoding.GetChars(aSrc, nOffset + 1, nEnd - nOffset - 1, chDescription, 0);
                // Moves just past the comma; this reader has no CR LF handling.
                nOffset = i + 1;
                sValue = new string(chDescription);
                sValue = sValue.Replace("\"\"", "\"");
                return true;
            }
            else
            {
                if (i < nLength)
                    nOffset = i + 1;
            }
            return false;
        }
        /// <summary>
        /// Reads an unquoted number up to the next comma. A field with no terminating comma, or an
        /// empty field, gives 0 and false. Text that is not a number throws from Convert.ToInt32.
        /// </summary>
        public static bool ReadEmzNumField(Encoding encoding, byte[] aSrc, ref int nOffset, ref int nValue)
        {
            int i;
            int nLength = aSrc.Length;

            // The scan starts at nOffset itself, so the field has no quotes. Example, "12,34": i
            // stops at 2, "12" gives 12, and nOffset becomes 3.
            i = nOffset;
            while ((i < nLength) && (aSrc[i] != (byte)','))
                i++;

            // i < nLength means a comma was found, and i > nOffset means the field is not empty.
            // The last field of a buffer has no comma and takes the false path; ReadEmzNumField2
            // reads such a field.
            if ((i < nLength) && (i > nOffset))
            {
                char[] chNumber = new char[encoding.GetCharCount(aSrc, nOffset, i - nOffset)];
                encoding.GetChars(aSrc, nOffset, i - nOffset, chNumber, 0);
                nOffset = i + 1;
                string sNumber = new string(chNumber);
                // Convert.ToInt32 allows surrounding spaces and a sign, so " -7" gives -7. Text
                // such as "7.5" throws FormatException out of this method after nOffset was
                // already moved.
                nValue = Convert.ToInt32(sNumber);
                return true;
            }
            else
            {
                // An empty field, a lone comma, still moves past its comma and gives 0 with false.
                // Without a comma, nOffset stays put.
                if (i < nLength)
                    nOffset = i + 1;
                nValue = 0;
            }
            return false;
        }

        /// <summary>
        /// Like ReadEmzNumField, but a CR or LF also ends the field, so the last field on a line
        /// can be read.
        /// </summary>
        public static bool ReadEmzNumField2(Encoding encoding, byte[] aSrc, ref int nOffset, ref int nValue)
        {
            int i;
            int nLength = aSrc.Length;

            i = nOffset;
            // CR and LF also end the field, so the last number on a line can be read. Example,
            // "5\r\n6": i stops at the CR and the value is 5.
            while ((i < nLength) && (aSrc[i] != (byte)',' && aSrc[i] != '\r' && aSrc[i] != '\n'))
                i++;

            if ((i < nLength) && (i > nOffset))
            {
                char[] chNumber = new char[encoding.GetCharCount(aSrc, nOffset, i - nOffset)];
                encoding.GetChars(aSrc, nOffset, i - nOffset, chNumber, 0);
                // A CR is taken as the start of a CR LF pair and both bytes are skipped, so in the
                // example nOffset becomes 3, the '6'. A bare LF moves nOffset by one.
                if (aSrc[i] == '\r')
                    nOffset = i + 2;
                else
                    nOffset = i + 1;
                string sNumber = new string(chNumber);
                nValue = Convert.ToInt32(sNumber);
                return true;
            }
            else
            {
                if (i < nLength)
                {
                    if (aSrc[i] == '\r')
                        nOffset = i + 2;
                    else
                        nOffset = i + 1;
                }

                // The last field of the buffer, with no terminator, is still parsed, and nOffset
                // moves to the end of the buffer.
                if (i == nLength) // no Ending with \r
                {
                    // Example, continuing at offset 3 of that 4-byte buffer: i reaches 4, "6"
                    // gives 6, and nOffset becomes 4. If nOffset is already at the end, the text
                    // is empty and Convert.ToInt32 throws FormatException.
                    char[] chNumber = new char[encoding.GetCharCount(aSrc, nOffset, i - nOffset)];
                    encoding.GetChars(aSrc, nOffset, i - nOffset, chNumber, 0);
                    string sNumber = new string(chNumber);
                    nValue = Convert.ToInt32(sNumber);
                    nOffset = nLength;
                    return true;
                }
            }
            // Reached for an empty field ended by a comma, CR or LF, after nOffset moved past the
            // terminator.
            return false;
        }

        /// <summary>
        /// True only for a non-empty string of ASCII digits. Signs, separators and spaces make it
        /// false.
        /// </summary>
        public static bool IsNumeric(string str)
        {
            // A null str is not handled: str == "" is false for null, and str.Length then throws
            // NullReferenceException.
            if (str == "")
                return false;

            char[] cDigit = new char[str.Length];
            // Example: "0123" is true; "-1", "1.5", " 1" and digits outside the ASCII range are
            // false.
            cDigit = str.ToCharArray();
            for (int i = 0; i < cDigit.Length; i++)
            {
                if (cDigit[i] < '0' || cDigit[i] > '9')
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the raw text up to the next comma without parsing it. An empty field or a
        /// missing comma gives "" and false.
        /// </summary>
        public static bool ReadEmzNumStringField(Encoding encoding, byte[] aSrc, ref int nOffset, ref string sValue)
        {
            int i;
            int nLength = aSrc.Length;

            // Same scan as ReadEmzNumField: the field runs from nOffset to the next comma.
            i = nOffset;
            while ((i < nLength) && (aSrc[i] != (byte)','))
                i++;

            if ((i < nLength) && (i > nOffset))
            {
                char[] chNumber = new char[encoding.GetCharCount(aSrc, nOffset, i - nOffset)];
                encoding.GetChars(aSrc, nOffset, i - nOffset, chNumber, 0);
                nOffset = i + 1;
                // The raw text, with any spaces or sign, is returned as it is. Example, "abc,def":
                // sValue is "abc" and nOffset becomes 4.
                sValue = new string(chNumber);
                return true;
            }
            else
            {
                if (i < nLength)
                    nOffset = i + 1;
                // sValue is cleared on failure, unlike ReadEmzStringField, which leaves it as
                // passed.
                sValue = "";
                return false;
            }
        }
        /// <summary>
        /// Skips to just after the next comma. If there is no comma, nOffset stays where it was.
        /// </summary>
        public static void SkipEmzField(Encoding encoding, byte[] aSrc, ref int nOffset)
        {
            int i;
            int nLength = aSrc.Length;

            i = nOffset;
            // Example, "12,34" at offset 0: nOffset becomes 3. The encoding parameter is not used,
            // because the scan works on raw bytes.
            while ((i < nLength) && (aSrc[i] != (byte)','))
                i++;

            if (i < nLength)
            {
                nOffset = i + 1;
            }
        }

        /// <summary>
        /// Parses with the current culture. Text that does not parse gives DateTime.MinValue
        /// instead of throwing.
        /// </summary>
        public static DateTime String2DateTime(string sText)
        {
            try
            {
                // Convert.ToDateTime uses the current culture, so the order of day and month in
                // the text is read according to that culture. A null text gives DateTime.MinValue
                // from Convert.ToDateTime itself, without reaching the catch.
                return Convert.ToDateTime(sText);
            }
            catch
            {
                return DateTime.MinValue;
            }
        }
        /// <summary>
        /// Turns a display value into a fixed-point integer with nDecPtDigits implied decimals:
        /// "12.345" with 2 digits -&gt; 1234. Extra decimals are truncated, not rounded. bResult is
        /// false, and 0 is returned, when the text does not parse or the value does not fit.
        /// </summary>
        public static int String2Int(string sText, int nDecPtDigits, out bool bResult)
        {
            int nValue = 0;
            bResult = true;
            try
            {
                // With no implied decimals the text must be a whole number: "12.5" throws
                // FormatException, and the catch gives 0 with bResult false.
                if (nDecPtDigits <= 0)
                {
                    nValue = Convert.ToInt32(sText);
                }
                else
                {
                    // Parsed with the current culture, whose decimal character GetDecPtChar then
                    // finds.
                    decimal dTest = Convert.ToDecimal(sText);
                    char cDecimalPtChar = GetDecPtChar();
                    // Input without a separator is taken as already scaled, so "1234" with 2
                    // digits stays 1234.
                    if (sText.IndexOf(cDecimalPtChar) >= 0)
                    {
                        int i;
                        int nOffset = 1;
                        // nOffset becomes 10 to the power nDecPtDigits: 2 digits gives 100.
                        for (i = 0; i < nDecPtDigits; i++)
                        {
                            nOffset *= 10;
                        }

                        // The integer part is scaled first. Example "12.345" with 2 digits:
                        // (int)12.345 = 12, giving 1200.
                        nValue = ((int)dTest) * nOffset;

                        // Removing the integer part leaves 0.345, and 0.345 * 100 = 34.5, which
                        // the int cast cuts to 34, so the result is 1234. Negative values behave
                        // in the same way: "-1.25" gives -100 + (-25) = -125.
                        dTest -= (int)dTest;
                        nValue += ((int)(dTest * nOffset));
                    }
                    else
                    {
                        nValue = (int)dTest; // Whole 값만 유효한 Format임.
                    }
                }
            }
            catch (Exception e)
            {
                // Every exception, including OverflowException for values beyond the int range,
                // ends with 0 and bResult false.
                if (e.GetType() == typeof(System.FormatException)) // Number가 유효하지 않으면 0 으로 Display한다.
                {
                    nValue = 0;
                }
                else
                {
                    nValue = 0;
                }

                bResult = false;
            }
            // 0 is also the failure value, so callers must check bResult to tell a real 0 from an
            // error.
            return nValue;
        }

        /// <summary>
        /// Inverse of String2Int: 1205 with 2 digits -&gt; "12.05". The fraction is padded with
        /// spaces and then the spaces are turned into '0'.
        /// </summary>
        public static string Int2String(int nValue, int nDecPtDigits)
        {
            // With no implied decimals the plain integer text is returned.
            if (nDecPtDigits <= 0)
            {
                return nValue.ToString();
            }
            else
            {
                char cDecPtChar = GetDecPtChar();

                int i;
                int nOffset = 1;
                // nOffset becomes 10 to the power nDecPtDigits.
                for (i = 0; i < nDecPtDigits; i++)
                {
                    nOffset *= 10;
                }
                // The integer part comes from nValue / nOffset, and the fraction from the absolute
                // remainder, right-aligned in nDecPtDigits places and zero-filled. Example 1205
                // with 2 digits: 12, '.', " 5" gives "12.05". An integer part of 0 loses its sign,
                // so the minus is added by hand: -5 gives "-0.05", while -1205 gives "-12.05"
                // because -12 keeps its own sign.
                return String.Format("{0}{1}{2}{3," + nDecPtDigits.ToString() + "}", (nValue < 0 && nValue / nOffset == 0) ? "-" : "", nValue / nOffset, cDecPtChar, Math.Abs(nValue) % nOffset).Replace(' ', '0');
            }
        }
        /// <summary>
        /// Inserts the culture's currency group separator every three integer digits: 1234567 with
        /// 2 digits -&gt; "12,345.67" when the separator is ','.
        /// </summary>
        public static string Int2StringWithDigitSeparator(int nValue, int nDecPtDigits)
        {
            // Uses the same separator as Int2String, so the split below finds the decimal part.
            char cDecPtChar = GetDecPtChar();
            string sResult = Int2String(nValue, nDecPtDigits);
            string[] sResultSplit = sResult.Split(cDecPtChar);
            // Three or fewer integer characters, a minus included, need no separator and are
            // returned as Int2String gave them. -123 is returned unchanged by the loop as well.
            if (sResultSplit[0].Length > 3)
            {
                if (sResult.IndexOf(cDecPtChar) >= 0)
                {
                    // Keeps the separator and the decimals; the integer digits are then put in
                    // front one at a time.
                    sResult = sResult.Substring(sResult.IndexOf(cDecPtChar));
                }
                else
                {
                    sResult = String.Empty;
                }

                // Digits are added from the right. No separator is placed directly after a leading
                // minus sign.
                for (int i = 0; i < sResultSplit[0].Length; i++)
                {
                    // Trace for 1234567 with 2 digits: the integer part "12345" is rebuilt from
                    // the right as 5, 45, 345. At i = 3 the separator is added before 2, then 1
                    // follows, giving "12,345.67". For "-123456" the test at i = 6 sees the minus
                    // and adds no separator, giving "-123,456".
                    if (i > 0 && i % 3 == 0 && sResultSplit[0].Substring(sResultSplit[0].Length - (i + 1), 1) != "-")
                    {
                        // The group separator comes from the currency settings of the current
                        // culture, while the decimal character comes from GetDecPtChar.
                        sResult = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyGroupSeparator + sResult;
                    }

                    sResult = sResultSplit[0].Substring(sResultSplit[0].Length - (i + 1), 1) + sResult;
                }
            }

            return sResult;

        }
        /// <summary>
        /// Reads two ASCII hex digits in either case: "4F" -&gt; 0x4F (79). Any other character
        /// throws.
        /// </summary>
        public static byte AsciiHex2Num(byte[] aAscii, int nOffset)
        {
            byte n1;
            // High digit first. '0'..'9' (0x30..0x39) subtract 0x30, 'A'..'F' subtract 0x37, and
            // 'a'..'f' subtract 0x57, each giving 0..15 before the multiplication by 16.
            if ((0x30 <= aAscii[nOffset]) && (aAscii[nOffset] <= 0x39))
            {
                // Example "4F": '4' gives 4 * 16 = 64.
                n1 = (byte)((aAscii[nOffset] - 0x30) * 16);
            }
            else if ((0x41 <= aAscii[nOffset]) && (aAscii[nOffset] <= 0x46))
            {
                n1 = (byte)((aAscii[nOffset] - 0x37) * 16);
            }
            else if ((0x61 <= aAscii[nOffset]) && (aAscii[nOffset] <= 0x66))
            {
                n1 = (byte)((aAscii[nOffset] - 0x57) * 16);
            }
            else
            {
                // A plain Exception, not FormatException, is thrown for any other byte. A byte
                // array too short for two digits throws IndexOutOfRangeException instead.
                throw new Exception("Invalid Ascii hex to integer conversion");
            }

            if ((0x30 <= aAscii[nOffset + 1]) && (aAscii[nOffset + 1] <= 0x39))
            {
                // 'F' gives 0x46 - 0x37 = 15, so "4F" is 79. The result always fits in a byte: at
                // most 15 * 16 + 15 = 255.
                n1 += (byte)(aAscii[nOffset + 1] - 0x30);
            }
            else if ((0x41 <= aAscii[nOffset + 1]) && (aAscii[nOffset + 1] <= 0x46))
            {
                n1 += (byte)(aAscii[nOffset + 1] - 0x37);
            }
            else if ((0x61 <= aAscii[nOffset + 1]) && (aAscii[nOffset + 1] <= 0x66))
            {
                n1 += (byte)(aAscii[nOffset + 1] - 0x57);
            }
            else
            {
                throw new Exception("Invalid Ascii hex to integer conversion");
            }
            return n1;
        }

        /// <summary>
        /// Char-array version of AsciiHex2Num, with the same rules.
        /// </summary>
        public static byte Hex2Num(char[] aHex, int nOffset)
        {
            byte n1;
            // Same rules written with char literals: 'a' counts as 10 + 0, so "a0" gives 160.
            if (('0' <= aHex[nOffset]) && (aHex[nOffset] <= '9'))
            {
                n1 = (byte)((aHex[nOffset] - '0') * 16);
            }
            else if (('a' <= aHex[nOffset]) && (aHex[nOffset] <= 'f'))
            {
                n1 = (byte)((10 + (aHex[nOffset] - 'a')) * 16);
            }
            else if (('A' <= aHex[nOffset]) && (aHex[nOffset] <= 'F'))
            {
                n1 = (byte)((10 + (aHex[nOffset] - 'A')) * 16);
            }
            else
            {
                throw new Exception("Invalid hex to integer conversion");
            }

            if (('0' <= aHex[nOffset + 1]) && (aHex[nOffset + 1] <= '9'))
            {
                n1 += (byte)(aHex[nOffset + 1] - '0');
            }
            else if (('a' <= aHex[nOffset + 1]) && (aHex[nOffset + 1] <= 'f'))
            {
                n1 += (byte)(10 + (aHex[nOffset + 1] - 'a'));
            }
            else if (('A' <= aHex[nOffset + 1]) && (aHex[nOffset + 1] <= 'F'))
            {
                n1 += (byte)(10 + (aHex[nOffset + 1] - 'A'));
            }
            else
            {
                throw new Exception("Invalid Ascii hex to integer conversion");
            }
            return n1;
        }
        /// <summary>
        /// Bytes are read from index 0 up to nLen; nOffset is neither read nor advanced. Example:
        /// 01 02 -&gt; "0102" -&gt; 258. A value too large for a long is caught and gives 0.
        /// </summary>
        public static long Hex2Num(byte[] aSrc, ref int nOffset, int nLen)
        {
            long nValue = 0;
            string sValue = "";
            try
            {
                // Each byte becomes two uppercase hex digits, so 01 02 builds "0102".
                for (int i = 0; i < nLen; i++)
                {
                    var s = ((int)(aSrc[i])).ToString("X");
                    // ToString("X") drops the leading zero of values below 0x10, so a '0' is added
                    // back to keep two digits per byte.
                    if (s.Length == 1)
                    {
                        s = "0" + s;
                    }
                    sValue = sValue + s;
                }
                // With base 16, Convert.ToInt64 reads 16 digits as a two's complement value, so 8
                // bytes starting at 0x80 or above give a negative long. Nine or more bytes
                // overflow, and the catch leaves 0. nLen 0 also ends as 0.
                nValue = Convert.ToInt64(sValue, 16);
            }
            catch
            {
            }

            return nValue;
        }

        /// <summary>
        /// Decodes a quoted description into the backslash-x text form. nOffset points at the
        /// opening quote. Control escapes are kept as text with their hex letters lowercased. A raw
        /// byte after \x0d or \x14 becomes its own escape. The result buffer is sized at twice the
        /// remaining input plus 10, because a single raw byte can grow to a 4-byte escape.
        /// </summary>
        public static bool ReadAc4000Description(Encoding encoding, byte[] aSrc, ref int nOffset, out string sValue)
        {
            int i, j;
            byte[] sDest = new byte[10 + ((aSrc.Length - nOffset) * 2)];
            int nDestLen = 0;

            // The out value is set first, so it is assigned on every return path.
            sValue = "";
            // The byte at nOffset is taken to be the opening quote; it is not checked.
            i = nOffset + 1;
            // j is the loop limit: the end of the buffer until the closing quote is found.
            j = aSrc.Length;
            // A leading \x14 is rewritten to \x0d in the caller's buffer itself, so the text
            // always starts with a font change.
            if (i + 5 < aSrc.Length && aSrc[i] == 0x5c && (aSrc[i + 1] == 0x58 || aSrc[i + 1] == 0x78) && aSrc[i + 2] == 0x31 && aSrc[i + 3] == 0x34)      // 0x34 = '4'
            {
                // '1' '4' becomes '0' 'd', turning a leading "\x14" into "\x0d" in the caller's
                // array itself, so a later read of the same buffer sees the changed bytes.
                aSrc[i + 2] = 0x30;
                aSrc[i + 3] = 0x64;
            }

            while (i < j)
            {
                // A doubled quote is an escaped quote and yields one quote byte.
                if (aSrc[i] == 0x22 && aSrc[i + 1] == 0x22)
                {
                    // One quote is written for the doubled pair, and both input bytes are skipped.
                    sDest[nDestLen] = aSrc[i];
                    i += 2;
                    nDestLen++;
                }
                else if (aSrc[i] == 0x22)
                {
                    // The closing quote limits the loop (j), and i runs on to the comma so that
                    // nOffset can move past it.
                    j = i;
                    // After this, i is at the comma or the buffer end and j holds the quote's
                    // index, so i >= j and the main loop ends.
                    while ((i < aSrc.Length) && (aSrc[i] != ','))
                    {
                        i++;
                    }
                }
                else
                {
                    // The i + 5 bound makes sure the four escape bytes can be read.
                    if (i + 5 < aSrc.Length && aSrc[i] == 0x5c)    // '\'
                    {
                        if (aSrc[i + 1] == 0x58 || aSrc[i + 1] == 0x78)    // 'X' 'x'
                        {
                            if (aSrc[i + 2] == 0x30)        // '0'
                            {
                                if (aSrc[i + 3] == 0x44 || aSrc[i + 3] == 0x64)    // 'D' 'd'
                                {
                                    // The escape is always written in lowercase, whatever case the
                                    // input used: "\X0D" becomes "\x0d". i moves past the four
                                    // escape bytes.
                                    sDest[nDestLen] = 0x5c;
                                    sDest[nDestLen + 1] = 0x78;
                                    sDest[nDestLen + 2] = 0x30;
                                    sDest[nDestLen + 3] = 0x64;
                                    i += 4;
                                    nDestLen += 4;
                                    // When a full escape follows, it is copied with its letters
                                    // lowercased byte by byte: "\X0E" is written as "\x0e".
                                    if (SlpDescTextUtils.IsControlChar(aSrc, i))
                                    {
                                        for (int k = 0; k < 4; k++)
                                        {
                                            if (0x41 <= aSrc[i + k] && aSrc[i + k] <= 0x5a)         // 'A' ~ 'Z'
                                            {
                                                sDest[nDestLen + k] = (byte)(aSrc[i + k] + 0x20);
                                            }
                                            else
                                            {
                                                sDest[nDestLen + k] = aSrc[i + k];
                                            }
                                        }
                                        i += 4;
                                        nDestLen += 4;
                                        continue;
                                    }
                                    else
                                    {
                                        // When a raw byte follows instead, it becomes an escape
                                        // with lowercase hex digits: byte 0x05 gives "\x05", and
                                        // byte 0xAB gives "\xab" (high nibble 10 becomes 'a', low
                                        // nibble 11 becomes 'b').
                                        sDest[nDestLen] = 0x5c;
                                        sDest[nDestLen + 1] = 0x78;
                                        byte nCode;
                                        nCode = (byte)(aSrc[i] / 0x10);
                                        if (nCode < 10)
                                        {
                                            sDest[nDestLen + 2] = (byte)(0x30 + nCode);
                                        }
                                        else
                                        {
                                            sDest[nDestLen + 2] = (byte)(0x61 + nCode - 10);
                                        }
                                        nCode = (byte)(aSrc[i] % 0x10);
                                        if (nCode < 10)
                                        {
                                            sDest[nDestLen + 3] = (byte)(0x30 + nCode);
                                        }
                                        else
                                        {
                                            sDest[nDestLen + 3] = (byte)(0x61 + nCode - 10);
                                        }
                                        // Only one raw byte was consumed, so i moves by 1 while
                                        // the output grows by 4.
                                        i += 1;
                                        nDestLen += 4;
                                        continue;
                                    }
                                }
                            }
                        }
                    }

                    // Reached when the previous test did not match, including "\x0" followed by
                    // something other than d. A "\x14" is handled here in the same way as "\x0d"
                    // above.
                    if (i + 5 < aSrc.Length && aSrc[i] == 0x5c)        // '\'
                    {
                        if (aSrc[i + 1] == 0x58 || aSrc[i + 1] == 0x78)        // 'X' 'x'
                        {
                            if (aSrc[i + 2] == 0x31 && aSrc[i + 3] == 0x34)    // 0x34 = '4'
                            {
                                sDest[nDestLen] = 0x5c;
                                sDest[nDestLen + 1] = 0x78;
                                sDest[nDestLen + 2] = 0x31;
                                sDest[nDestLen + 3] = 0x34;
                                i += 4;
                                nDestLen += 4;
                                // Same follow-up rules as after "\x0d": a following escape is
                                // copied lowercased, and a raw byte becomes a four-byte escape.
                                if (SlpDescTextUtils.IsControlChar(aSrc, i))
                                {
                                    for (int k = 0; k < 4; k++)
                                    {
                                        if (0x41 <= aSrc[i + k] && aSrc[i + k] <= 0x5a)             // 'A' ~ 'Z'
                                        {
                                            sDest[nDestLen + k] = (byte)(aSrc[i + k] + 0x20);
                                        }
                                        else
                                        {
                                            sDest[nDestLen + k] = aSrc[i + k];
                                        }
                                    }
                                    i += 4;
                                    nDestLen += 4;
                                    continue;
                                }
                                else
                                {
                                    sDest[nDestLen] = 0x5c;

                                    sDest[nDestLen + 1] = 0x78;

                                    byte nCode;
                                    nCode = (byte)(aSrc[i] / 0x10);
                                    if (nCode < 10)
                                    {
                                        sDest[nDestLen + 2] = (byte)(0x30 + nCode);
                                    }
                                    else
                                    {
                                        sDest[nDestLen + 2] = (byte)(0x61 + nCode - 10);
                                    }
                                    nCode = (byte)(aSrc[i] % 0x10);
                                    if (nCode < 10)
                                    {
                                        sDest[nDestLen + 3] = (byte)(0x30 + nCode);
                                    }
                                    else
                                    {
                                        sDest[nDestLen + 3] = (byte)(0x61 + nCode - 10);
                                    }
                                    i += 1;
                                    nDestLen += 4;
                                    continue;
                                }
                            }
                        }
                    }

                    // Any other byte is copied unchanged, including parts of multi-byte characters
                    // and backslashes that do not start a known escape.
                    sDest[nDestLen] = aSrc[i];
                    i += 1;
                    nDestLen += 1;
                }
            }

            // Fewer than three content bytes, or no closing quote, gives the default PLU font
            // string instead. This method returns true in both cases.
            if ((j < aSrc.Length) && (j > (nOffset + 3)))
            {
                // The whole converted buffer is decoded with the given encoding in one call.
                char[] chDescription = new char[encoding.GetCharCount(sDest, 0, nDestLen)];
                encoding.GetChars(sDest, 0, nDestLen, chDescription, 0);
                // i is at the comma after the closing quote, so nOffset moves just past it.
                // Example: a quoted ABC followed by a comma at offset 0 leaves nOffset at 6.
                nOffset = i + 1;
                sValue = new string(chDescription);
                return true;
            }

            // Also taken when no closing quote was found. i is then aSrc.Length, and nOffset
            // becomes aSrc.Length + 1.
            sValue = SlpDescTextUtils.GetScaleFontString(SlpDescTextUtils.GetDefaultFont(Setup.SlpDataTableId.PLU, 1));
            nOffset = i + 1;
            return true;
        }

        /// <summary>
        /// Same parsing as ReadAc4000Description, but the bytes are decoded with Get1252String, per
        /// font segment.
        /// </summary>
        public static bool ReadAc4000Description2(Encoding encoding, byte[] aSrc, ref int nOffset, out string sValue)
        {
            int i, j;
            // Buffer size, quote handling and escape rewriting are the same as in
            // ReadAc4000Description; only the final decode differs.
            byte[] sDest = new byte[10 + ((aSrc.Length - nOffset) * 2)];
            int nDestLen = 0;

            sValue = "";
            i = nOffset + 1;
            j = aSrc.Length;
            // Rewrites a leading "\x14" to "\x0d" in the caller's buffer, as the other description
            // readers do.
            if (i + 5 < aSrc.Length && aSrc[i] == 0x5c && (aSrc[i + 1] == 0x58 || aSrc[i + 1] == 0x78) && aSrc[i + 2] == 0x31 && aSrc[i + 3] == 0x34)      // 0x34 = '4'
            {
                aSrc[i + 2] = 0x30;
                aSrc[i + 3] = 0x64;
            }

            while (i < j)
            {
                // A doubled quote yields one quote byte in sDest.
                if (aSrc[i] == 0x22 && aSrc[i + 1] == 0x22)
                {
                    sDest[nDestLen] = aSrc[i];
                    i += 2;
                    nDestLen++;
                }
                else if (aSrc[i] == 0x22)
                {
                    // Closing quote found: j stops the main loop, and i moves on to the comma.
                    j = i;
                    while ((i < aSrc.Length) && (aSrc[i] != ','))
                    {
                        i++;
                    }
                }
                else
                {
                    if (i + 5 < aSrc.Length && aSrc[i] == 0x5c)    // '\'
                    {
                        if (aSrc[i + 1] == 0x58 || aSrc[i + 1] == 0x78)    // 'X' 'x'
                        {
                            if (aSrc[i + 2] == 0x30)        // '0'
                            {
                                if (aSrc[i + 3] == 0x44 || aSrc[i + 3] == 0x64)    // 'D' 'd'
                                {
                                    sDest[nDestLen] = 0x5c;
                                    sDest[nDestLen + 1] = 0x78;
                                    sDest[nDestLen + 2] = 0x30;
                                    sDest[nDestLen + 3] = 0x64;
                                    i += 4;
                                    nDestLen += 4;
                                    // The escape after "\x0d" is lowercased here. Get1252String
                                    // looks for the lowercase "\x0d" form and the lowercase font
                                    // codes when it splits and classifies segments.
                                    if (SlpDescTextUtils.IsControlChar(aSrc, i))
                                    {
                                        for (int k = 0; k < 4; k++)
                                        {
                                            if (0x41 <= aSrc[i + k] && aSrc[i + k] <= 0x5a)         // 'A' ~ 'Z'
                                            {
                                                sDest[nDestLen + k] = (byte)(aSrc[i + k] + 0x20);
                                            }
                                            else
                                            {
                                                sDest[nDestLen + k] = aSrc[i + k];
                                            }
                                        }
                                        i += 4;
                                        nDestLen += 4;
                                        continue;
                                    }
                                    else
                                    {
                                        // A raw byte after "\x0d" is written as a lowercase
                                        // escape, so the font test in Get1252String can match its
                                        // digits.
                                        sDest[nDestLen] = 0x5c;
                                        sDest[nDestLen + 1] = 0x78;
                                        byte nCode;
                                        nCode = (byte)(aSrc[i] / 0x10);
                                        if (nCode < 10)
                                        {
                                            sDest[nDestLen + 2] = (byte)(0x30 + nCode);
                                        }
                                        else
                                        {
                                            sDest[nDestLen + 2] = (byte)(0x61 + nCode - 10);
                                        }
                                        nCode = (byte)(aSrc[i] % 0x10);
                                        if (nCode < 10)
                                        {
                                            sDest[nDestLen + 3] = (byte)(0x30 + nCode);
                                        }
                                        else
                                        {
                                            sDest[nDestLen + 3] = (byte)(0x61 + nCode - 10);
                                        }
                                        i += 1;
                                        nDestLen += 4;
                                        continue;
                                    }
                                }
                            }
                        }
                    }

                    // The "\x14" handling mirrors the "\x0d" block. Get1252String does not split
                    // at "\x14", so such a font change stays inside the segment it appears in.
                    if (i + 5 < aSrc.Length && aSrc[i] == 0x5c)        // '\'
                    {
                        if (aSrc[i + 1] == 0x58 || aSrc[i + 1] == 0x78)        // 'X' 'x'
                        {
                            if (aSrc[i + 2] == 0x31 && aSrc[i + 3] == 0x34)    // 0x34 = '4'
                            {
                                sDest[nDestLen] = 0x5c;
                                sDest[nDestLen + 1] = 0x78;
                                sDest[nDestLen + 2] = 0x31;
                                sDest[nDestLen + 3] = 0x34;
                                i += 4;
                                nDestLen += 4;
                                if (SlpDescTextUtils.IsControlChar(aSrc, i))
                                {
                                    for (int k = 0; k < 4; k++)
                                    {
                                        if (0x41 <= aSrc[i + k] && aSrc[i + k] <= 0x5a)             // 'A' ~ 'Z'
                                        {
                                            sDest[nDestLen + k] = (byte)(aSrc[i + k] + 0x20);
                                        }
                                        else
                                        {
                                            sDest[nDestLen + k] = aSrc[i + k];
                                        }
                                    }
                                    i += 4;
                                    nDestLen += 4;
                                    continue;
                                }
                                else
                                {
                                    sDest[nDestLen] = 0x5c;

                                    sDest[nDestLen + 1] = 0x78;

                                    byte nCode;
                                    nCode = (byte)(aSrc[i] / 0x10);
                                    if (nCode < 10)
                                    {
                                        sDest[nDestLen + 2] = (byte)(0x30 + nCode);
                                    }
                                    else
                                    {
                                        sDest[nDestLen + 2] = (byte)(0x61 + nCode - 10);
                                    }
                                    nCode = (byte)(aSrc[i] % 0x10);
                                    if (nCode < 10)
                                    {
                                        sDest[nDestLen + 3] = (byte)(0x30 + nCode);
                                    }
                                    else
                                    {
                                        sDest[nDestLen + 3] = (byte)(0x61 + nCode - 10);
                                    }
                                    i += 1;
                                    nDestLen += 4;
                                    continue;
                                }
                            }
                        }
                    }

                    // Plain bytes are copied. Get1252String decides for each segment whether they
                    // are decoded with the given encoding or remapped to code page 1252.
                    sDest[nDestLen] = aSrc[i];
                    i += 1;
                    nDestLen += 1;
                }
            }

            // Same acceptance rule: a closing quote and at least three content bytes.
            if ((j < aSrc.Length) && (j > (nOffset + 3)))
            {
                // Get1252String may rewrite sDest in place, which affects nothing else because
                // sDest is local.
                sValue = Get1252String(sDest, nDestLen, encoding);
                nOffset = i + 1;
                return true;
            }
            // Fallback to the default PLU font string, with nOffset moved past the comma as on the
            // success path.
            sValue = SlpDescTextUtils.GetScaleFontString(SlpDescTextUtils.GetDefaultFont(Setup.SlpDataTableId.PLU, 1));
            nOffset = i + 1;
            return true;
        }

        /// <summary>
        /// Splits the bytes at each \x0d escape that does not directly follow another \x0d. A
        /// segment whose font escape matches the font codes in IsIncludeDoubleByteFont is decoded
        /// with the given encoding; any other segment is remapped with CovertCodePage1252 and
        /// decoded as code page 1252. The remap changes bts itself.
        /// </summary>
        public static string Get1252String(byte[] bts, int nCount, Encoding encoding)
        {
            // Start index of the segment being collected; the first segment starts at 0.
            int nPtCheck = 0;
            // Trace for the 20 bytes "\x0d\x05AB\x0d\x03CD": at i = 10 the second "\x0d" is found,
            // and the 4 bytes before it are not an escape, so bytes 0 to 9 form a segment. Its
            // font escape "\x05" is in the list, so it is decoded with the given encoding. After
            // the loop, bytes 10 to 19 carry "\x03", which is not in the list, so they are
            // remapped and decoded as code page 1252.
            string reVal = "";
            // Starting at 1 skips the \x0d that opens the description, so the first segment runs
            // from 0 to the next \x0d.
            for (int i = 1; i < nCount - 4; i++)
            {
                // Matches only the lowercase form backslash, 'x', '0', 'd', which the description
                // readers always write.
                if (bts[i] == 0x5c && bts[i + 1] == 0x78 && bts[i + 2] == 0x30 && bts[i + 3] == 0x64)
                {
                    // A "\x0d" directly after another "\x0d" is the font code of that pair and
                    // does not start a new segment.
                    if (!(i - 4 >= 0 && bts[i - 4] == 0x5c && bts[i - 3] == 0x78 && bts[i - 2] == 0x30 && bts[i - 1] == 0x64))
                    {
                        // Because nPtCheck is below i, this length test also keeps the reads at
                        // nPtCheck + 4 to nPtCheck + 7 inside the array.
                        if (i > nPtCheck && bts.Length >= (i + 7))
                        {
                            string desc = "";
                            // nPtCheck points at a segment's \x0d escape, so bytes +4..+7 are the
                            // font escape that follows it.
                            if ((bts[nPtCheck + 4] == 0x5c && bts[nPtCheck + 5] == 0x78 && bts[nPtCheck + 6] == 0x30 && (bts[nPtCheck + 7] == 0x35 || bts[nPtCheck + 7] == 0x36 || bts[nPtCheck + 7] == 0x63 || bts[nPtCheck + 7] == 0x65 || bts[nPtCheck + 7] == 0x66)) ||
                                (bts[nPtCheck + 4] == 0x5c && bts[nPtCheck + 5] == 0x78 && bts[nPtCheck + 6] == 0x34 && bts[nPtCheck + 7] == 0x37) || (bts[nPtCheck + 4] == 0x5c && bts[nPtCheck + 5] == 0x78 && bts[nPtCheck + 6] == 0x37 && bts[nPtCheck + 7] == 0x62))
                            {
                                // The segment from nPtCheck up to, but not including, i is decoded
                                // with the caller's encoding.
                                char[] chValue = new char[encoding.GetCharCount(bts, nPtCheck, i - nPtCheck)];
                                encoding.GetChars(bts, nPtCheck, i - nPtCheck, chValue, 0);
                                desc = new string(chValue);
                                reVal += desc;
                            }
                            else
                            {
                                Encoding encoding1252 = Encoding.GetEncoding(1252);
                                // Read-direction remap over the same range, applied to bts itself,
                                // before decoding as code page 1252.
                                SlpConvert.CovertCodePage1252(ref bts, nPtCheck, i, true);
                                char[] chValue = new char[encoding1252.GetCharCount(bts, nPtCheck, i - nPtCheck)];
                                encoding1252.GetChars(bts, nPtCheck, i - nPtCheck, chValue, 0);
                                desc = new string(chValue);
                                reVal += desc;
                            }
                            // The next segment starts at the "\x0d" just found.
                            nPtCheck = i;
                        }
                    }
                }
            }
            // nPtCheck still 0 means there was no split, and the whole buffer is one segment.
            if (nPtCheck == 0)
            {
                // No split was found, so the font escape at bytes 4 to 7 decides how the whole
                // buffer is decoded.
                if ((bts[nPtCheck + 4] == 0x5c && bts[nPtCheck + 5] == 0x78 && bts[nPtCheck + 6] == 0x30 && (bts[nPtCheck + 7] == 0x35 || bts[nPtCheck + 7] == 0x36 || bts[nPtCheck + 7] == 0x63 || bts[nPtCheck + 7] == 0x65 || bts[nPtCheck + 7] == 0x66)) ||
                        (bts[nPtCheck + 4] == 0x5c && bts[nPtCheck + 5] == 0x78 && bts[nPtCheck + 6] == 0x34 && bts[nPtCheck + 7] == 0x37) || (bts[nPtCheck + 4] == 0x5c && bts[nPtCheck + 5] == 0x78 && bts[nPtCheck + 6] == 0x37 && bts[nPtCheck + 7] == 0x62))
                {
                    char[] chValue = new char[encoding.GetCharCount(bts, 0, nCount)];
                    encoding.GetChars(bts, 0, nCount, chValue, 0);
                    reVal = new string(chValue);
                }
                else
                {
                    Encoding encoding1252 = Encoding.GetEncoding(1252);
                    // The whole-buffer remap rewrites bts for every byte up to nCount.
                    SlpConvert.CovertCodePage1252(ref bts, 0, nCount, true);
                    char[] chValue = new char[encoding1252.GetCharCount(bts, 0, nCount)];
                    encoding1252.GetChars(bts, 0, nCount, chValue, 0);
                    reVal = new string(chValue);
                }
            }
            else//마지막글자인식못함
            {
                // The text after the last split is decoded here, because the loop only emits a
                // segment when it finds the next \x0d.
                string desc = "";

                // The last segment runs from the final split point to nCount.
                if ((bts[nPtCheck + 4] == 0x5c && bts[nPtCheck + 5] == 0x78 && bts[nPtCheck + 6] == 0x30 && (bts[nPtCheck + 7] == 0x35 || bts[nPtCheck + 7] == 0x36 || bts[nPtCheck + 7] == 0x63 || bts[nPtCheck + 7] == 0x65 || bts[nPtCheck + 7] == 0x66)) ||
                        (bts[nPtCheck + 4] == 0x5c && bts[nPtCheck + 5] == 0x78 && bts[nPtCheck + 6] == 0x34 && bts[nPtCheck + 7] == 0x37) || (bts[nPtCheck + 4] == 0x5c && bts[nPtCheck + 5] == 0x78 && bts[nPtCheck + 6] == 0x37 && bts[nPtCheck + 7] == 0x62))
                {
                    char[] chValue = new char[encoding.GetCharCount(bts, nPtCheck, nCount - nPtCheck)];
                    encoding.GetChars(bts, nPtCheck, nCount - nPtCheck, chValue, 0);
                    desc = new string(chValue);
                    reVal += desc;
                }
                else
                {
                    Encoding encoding1252 = Encoding.GetEncoding(1252);
                    SlpConvert.CovertCodePage1252(ref bts, nPtCheck, nCount, true);
                    char[] chValue = new char[encoding1252.GetCharCount(bts, nPtCheck, nCount - nPtCheck)];
                    encoding1252.GetChars(bts, nPtCheck, nCount - nPtCheck, chValue, 0);
                    desc = new string(chValue);
                    reVal += desc;
                }
            }

            // Segments are joined in order; the escapes stay as text in the result.
            return reVal;
        }

        /// <summary>
        /// Same parsing as ReadAc4000Description. In addition, each font code after \x0d or \x14 is
        /// translated from the Sr2000 numbering to the Ac4000 numbering. Returns false only when
        /// there is no closing quote.
        /// </summary>
        public static bool ReadSr2000Description(Encoding encoding, byte[] aSrc, ref int nOffset, out string sValue)
        {
            int i, j;
            byte[] sDest = new byte[10 + ((aSrc.Length - nOffset) * 2)];
            int nDestLen = 0;
            // Scratch space for the two ASCII hex digits of a translated font code.
            byte[] chTemp = new byte[4];
            sValue = "";
            i = nOffset + 1;
            j = aSrc.Length;
            // A leading "\x14" becomes "\x0d" in the caller's buffer first.
            if (i + 5 < aSrc.Length && aSrc[i] == 0x5c && (aSrc[i + 1] == 0x58 || aSrc[i + 1] == 0x78) && aSrc[i + 2] == 0x31 && aSrc[i + 3] == 0x34)      // 0x34 = '4'
            {
                aSrc[i + 2] = 0x30;
                aSrc[i + 3] = 0x64;
            }

            while (i < j)
            {
                // A doubled quote gives one quote byte.
                if (aSrc[i] == 0x22 && aSrc[i + 1] == 0x22)
                {
                    sDest[nDestLen] = aSrc[i];
                    i += 2;
                    nDestLen++;
                }
                else if (aSrc[i] == 0x22)
                {
                    // Closing quote: j stops the loop and i moves on to the comma.
                    j = i;
                    while ((i < aSrc.Length) && (aSrc[i] != ','))
                    {
                        i++;
                    }
                }
                else
                {
                    if (i + 5 < aSrc.Length && aSrc[i] == 0x5c)    // '\'
                    {
                        if (aSrc[i + 1] == 0x58 || aSrc[i + 1] == 0x78)    // 'X' 'x'
                        {
                            if (aSrc[i + 2] == 0x30)        // '0'
                            {
                                if (aSrc[i + 3] == 0x44 || aSrc[i + 3] == 0x64)    // 'D' 'd'
                                {
                                    sDest[nDestLen] = 0x5c;
                                    sDest[nDestLen + 1] = 0x78;
                                    sDest[nDestLen + 2] = 0x30;
                                    sDest[nDestLen + 3] = 0x64;
                                    i += 4;
                                    nDestLen += 4;
                                    // The follow-up escape is copied with lowercased letters, and
                                    // its code is then translated.
                                    if (SlpDescTextUtils.IsControlChar(aSrc, i))
                                    {
                                        for (int k = 0; k < 4; k++)
                                        {
                                            if (0x41 <= aSrc[i + k] && aSrc[i + k] <= 0x5a)         // 'A' ~ 'Z'
                                            {
                                                sDest[nDestLen + k] = (byte)(aSrc[i + k] + 0x20);
                                            }
                                            else
                                            {
                                                sDest[nDestLen + k] = aSrc[i + k];
                                            }
                                        }
                                        // The hex digits just written are read back, mapped
                                        // through the font settings, and overwritten with the
                                        // mapped code.
                                        byte nFnt = (byte)SlpApp.theApp.theSetup.m_ScaleFontSettings.FindSr2000Font(AsciiHex2Num(sDest, nDestLen + 2)).m_nAc4000Code;
                                        // x2 gives two lowercase hex digits with a leading zero: a
                                        // translated code of 14 becomes "0e", which overwrites the
                                        // digits at nDestLen + 2 and nDestLen + 3.
                                        string reTemp = nFnt.ToString("x2");
                                        encoding.GetBytes(reTemp, 0, 2, chTemp, 0);
                                        sDest[nDestLen + 2] = chTemp[0];
                                        sDest[nDestLen + 3] = chTemp[1];
                                        // The "\x" of the follow-up escape stays as copied; only
                                        // its two digits change.
                                        i += 4;
                                        nDestLen += 4;
                                        continue;
                                    }
                                    else
                                    {
                                        sDest[nDestLen] = 0x5c;
                                        sDest[nDestLen + 1] = 0x78;
                                        byte nCode;
                                        // A raw byte is first written as hex digits, which are
                                        // then read back and translated exactly as an escape's
                                        // digits would be.
                                        nCode = (byte)(aSrc[i] / 0x10);
                                        if (nCode < 10)
                                        {
                                            sDest[nDestLen + 2] = (byte)(0x30 + nCode);
                                        }
                                        else
                                        {
                                            sDest[nDestLen + 2] = (byte)(0x61 + nCode - 10);
                                        }
                                        nCode = (byte)(aSrc[i] % 0x10);
                                        if (nCode < 10)
                                        {
                                            sDest[nDestLen + 3] = (byte)(0x30 + nCode);
                                        }
                                        else
                                        {
                                            sDest[nDestLen + 3] = (byte)(0x61 + nCode - 10);
                                        }
                                        // Example: raw byte 0x05 is written as "\x05".
                                        // FindSr2000Font(5) supplies the Ac4000 code, and its two
                                        // lowercase digits replace "05".
                                        byte nFnt = (byte)SlpApp.theApp.theSetup.m_ScaleFontSettings.FindSr2000Font(AsciiHex2Num(sDest, nDestLen + 2)).m_nAc4000Code;
                                        string reTemp = nFnt.ToString("x2");
                                        encoding.GetBytes(reTemp, 0, 2, chTemp, 0);
                                        sDest[nDestLen + 2] = chTemp[0];
                                        sDest[nDestLen + 3] = chTemp[1];
                                        i += 1;
                                        nDestLen += 4;
                                        continue;
                                    }
                                }
                            }
                        }
                    }

                    if (i + 5 < aSrc.Length && aSrc[i] == 0x5c)        // '\'
                    {
                        if (aSrc[i + 1] == 0x58 || aSrc[i + 1] == 0x78)        // 'X' 'x'
                        {
                            // A "\x14" font change also goes through FindSr2000Font.
                            if (aSrc[i + 2] == 0x31 && aSrc[i + 3] == 0x34)    // 0x34 = '4'
                            {
                                sDest[nDestLen] = 0x5c;
                                sDest[nDestLen + 1] = 0x78;
                                sDest[nDestLen + 2] = 0x31;
                                sDest[nDestLen + 3] = 0x34;
                                i += 4;
                                nDestLen += 4;
                                if (SlpDescTextUtils.IsControlChar(aSrc, i))
                                {
                                    for (int k = 0; k < 4; k++)
                                    {
                                        if (0x41 <= aSrc[i + k] && aSrc[i + k] <= 0x5a)             // 'A' ~ 'Z'
                                        {
                                            sDest[nDestLen + k] = (byte)(aSrc[i + k] + 0x20);
                                        }
                                        else
                                        {
                                            sDest[nDestLen + k] = aSrc[i + k];
                                        }
                                    }
                                    // Same translation for the code that follows "\x14".
                                    byte nFnt = (byte)SlpApp.theApp.theSetup.m_ScaleFontSettings.FindSr2000Font(AsciiHex2Num(sDest, nDestLen + 2)).m_nAc4000Code;
                                    string reTemp = nFnt.ToString("x2");
                                    encoding.GetBytes(reTemp, 0, 2, chTemp, 0);
                                    sDest[nDestLen + 2] = chTemp[0];
                                    sDest[nDestLen + 3] = chTemp[1];
                                    i += 4;
                                    nDestLen += 4;
                                    continue;
                                }
                                else
                                {
                                    sDest[nDestLen] = 0x5c;

                                    sDest[nDestLen + 1] = 0x78;

                                    byte nCode;
                                    nCode = (byte)(aSrc[i] / 0x10);
                                    if (nCode < 10)
                                    {
                                        sDest[nDestLen + 2] = (byte)(0x30 + nCode);
                                    }
                                    else
                                    {
                                        sDest[nDestLen + 2] = (byte)(0x61 + nCode - 10);
                                    }
                                    nCode = (byte)(aSrc[i] % 0x10);
                                    if (nCode < 10)
                                    {
                                        sDest[nDestLen + 3] = (byte)(0x30 + nCode);
                                    }
                                    else
                                    {
                                        sDest[nDestLen + 3] = (byte)(0x61 + nCode - 10);
                                    }
                                    byte nFnt = (byte)SlpApp.theApp.theSetup.m_ScaleFontSettings.FindSr2000Font(AsciiHex2Num(sDest, nDestLen + 2)).m_nAc4000Code;
                                    string reTemp = nFnt.ToString("x2");
                                    encoding.GetBytes(reTemp, 0, 2, chTemp, 0);
                                    sDest[nDestLen + 2] = chTemp[0];
                                    sDest[nDestLen + 3] = chTemp[1];
                                    i += 1;
                                    nDestLen += 4;
                                    continue;
                                }
                            }
                        }
                    }

                    // Other bytes are copied unchanged.
                    sDest[nDestLen] = aSrc[i];
                    i += 1;
                    nDestLen += 1;
                }
            }

            // Success needs a closing quote and at least three content bytes.
            if ((j < aSrc.Length) && (j > (nOffset + 3)))
            {
                char[] chDescription = new char[encoding.GetCharCount(sDest, 0, nDestLen)];
                encoding.GetChars(sDest, 0, nDestLen, chDescription, 0);
                nOffset = i + 1;
                sValue = new string(chDescription);
                return true;
            }
            else if ((j < aSrc.Length))
            {
                // A closing quote with fewer content bytes still returns true, with the default
                // PLU font string.
                sValue = SlpDescTextUtils.GetScaleFontString(SlpDescTextUtils.GetDefaultFont(Setup.SlpDataTableId.PLU, 1));
                nOffset = i + 1;
                return true;
            }
            // Without a closing quote, false is returned, nOffset is not moved, and sValue stays
            // empty.
            return false;
        }
        /// <summary>
        /// Turns a quoted Net4 description with tags into backslash-x escapes. Empty text or a lone
        /// "&lt;BR/&gt;" gives "\r\r".
        /// </summary>
        public static string ReadNet4Description(string sOriginDesc)
        {
            // The exact two-character text of an empty quoted field becomes empty before any other
            // step.
            if (sOriginDesc == "\"\"")
            {
                sOriginDesc = "";
            }

            // Doubled quotes are parked under a marker so that stripping the field quotes does not
            // remove them.
            string sNewDesc = sOriginDesc.Replace("\"\"", "@DoubleQuoteToSingle@");
            // Removes every remaining quote, including those around tag attributes, so a quoted
            // code in a FNT tag loses its quotes: <FNT CD="0e"/> becomes <FNT CD=0e/>.
            sNewDesc = sNewDesc.Replace("\"", "");
            // Example: the field "a ""b"" c" becomes a "b" c.
            sNewDesc = sNewDesc.Replace("@DoubleQuoteToSingle@", "\"");

            // The returned line breaks are real CR characters, not the "\x0d" text form.
            if (sNewDesc.Trim() == "" || sNewDesc == "<BR/>")
            {
                return "\r\r";
            }

            // Each style tag becomes a four-character escape in text form: <B/> gives "\x02", <I/>
            // "\x07", <R/> "\x06", <U/> "\x13" and <F/> "\x15". WriteNet4Description reverses this
            // mapping.
            sNewDesc = sNewDesc.Replace("<B/>", @"\x02");
            sNewDesc = sNewDesc.Replace("<I/>", @"\x07");
            sNewDesc = sNewDesc.Replace("<R/>", @"\x06");
            sNewDesc = sNewDesc.Replace("<U/>", @"\x13");
            sNewDesc = sNewDesc.Replace("<F/>", @"\x15");
            string sfntCode = "";
            // After the quotes are stripped the tag reads <FNT CD=xx/>, which is 12 characters.
            // The two hex digits at position 8 are mapped to the Ac4000 font code.
            while (sNewDesc.IndexOf("<FNT CD=") != -1)
            {
                // Example: <FNT CD=0E/> gives sDesc "0E", which is 14 as a number.
                // FindNet4Font(14).m_nAc4000Code is then written as "\x14\x" plus two lowercase
                // hex digits.
                sfntCode = sNewDesc.Substring(sNewDesc.IndexOf("<FNT CD="), 12);
                string sDesc = sfntCode.Substring(8, 2);
                int n = Convert.ToInt32(sDesc, 16);
                n = SlpApp.theApp.theSetup.m_ScaleFontSettings.FindNet4Font(n).m_nAc4000Code;
                sDesc = n.ToString("x2");
                sDesc = "\\x14\\x" + sDesc;
                // Replace changes every copy of the same tag at once, so the loop runs once per
                // distinct tag.
                sNewDesc = sNewDesc.Replace(sfntCode, sDesc);
            }

            // <NLF ...> tags become \x0d font escapes, mapped in the same way.
            while (sNewDesc.IndexOf("<NLF CD=") != -1)
            {
                sfntCode = sNewDesc.Substring(sNewDesc.IndexOf("<NLF CD="), 12);
                // The code is read 8 characters after the tag start, as for FNT, and the result is
                // a "\x0d" font pair.
                string sDesc = sNewDesc.Substring(sNewDesc.IndexOf("<NLF CD=") + 8, 2);
                int n = Convert.ToInt32(sDesc, 16);
                n = SlpApp.theApp.theSetup.m_ScaleFontSettings.FindNet4Font(n).m_nAc4000Code;
                sDesc = n.ToString("x2");
                sDesc = "\\x0d\\x" + sDesc;
                sNewDesc = sNewDesc.Replace(sfntCode, sDesc);
            }

            // Text outside the tags is returned unchanged, apart from the quote handling.
            return sNewDesc;
        }



        /// <summary>
        /// Wraps each CRLF-separated line in an NLF tag with font nFnt. Each line costs 5 bytes
        /// plus its UTF-8 length against nMaxLen. nDescLen counts tag characters plus line bytes,
        /// and the last line that fits only partly is counted up to the byte limit. Failures give
        /// "".
        /// </summary>
        public static string WriteNet4Description(string sOriginDesc, int nFnt, int nMaxLen, out int nDescLen)
        {
            nDescLen = 0;
            int nTotalByte = 0;
            string s = "";
            try
            {
                // Lines are split on CR LF only, so a lone CR or LF stays inside a line. A null
                // text throws here, and the catch returns "".
                string[] names = sOriginDesc.Split(new string[] { "\r\n" },
                                                   StringSplitOptions.None);
                StringBuilder sb = new StringBuilder();
                // The tag's code is "FA06" followed by nFnt as two uppercase hex digits.
                string sReplace = "<NLF CD=\"FA06" + nFnt.ToString("X").PadLeft(2, '0') + "\"/>";
                for (int i = 0; i < names.Length; ++i)
                {
                    // Each line is appended before the length checks, so the returned text holds
                    // every line up to and including the one that stopped the loop, uncut.
                    sb.Append(sReplace + names[i]);
                    // Scratch buffer for measuring the UTF-8 length. A line longer than nMaxLen *
                    // 5 bytes makes GetBytes throw, and the method then returns "".
                    byte[] bytes = new byte[nMaxLen * 5];
                    int bytelen = UTF8Encoding.UTF8.GetBytes(names[i], 0, names[i].Length, bytes, 0);
                    if (nTotalByte + 5 > nMaxLen)
                    {
                        if (i == 0)
                        {
                            // If not even the first tag fits, nDescLen is set to nMaxLen.
                            nDescLen = nMaxLen;
                        }
                        break;
                    }

                    if ((nTotalByte + 5 + bytelen) > nMaxLen)  //残りのbyte　Data IDなし
                    {
                        // Continuing the example: the second line needs 11 + 5 + 6 = 22, which is
                        // more than 20, so only 20 - 16 = 4 of its bytes are counted, and nDescLen
                        // becomes 24 + 18 + 4 = 46.
                        nDescLen += sReplace.Length + (nMaxLen - (nTotalByte + 5));
                        break;
                    }
                    // A line that fits counts its UTF-8 bytes plus the tag's characters.
                    nDescLen += bytelen + sReplace.Length;  // Data ID
                    nTotalByte += 5 + bytelen;
                }

                s = sb.ToString();
            }
            catch (Exception)
            {

            }
            // On success, the joined tagged lines; after an exception, "".
            return s;
        }

        /// <summary>
        /// Converts backslash-x text to Net4 tags. When nMaxLen &gt; 0, the text is cut to nMaxLen
        /// UTF-8 bytes first. Errors are swallowed and give the text built so far.
        /// </summary>
        public static string WriteNet4Description(string sOriginDesc, int nMaxLen)
        {
            string sNewDesc = "";
            string tempS = "";
            // Two CR characters mark a "\x0d" font pair while the text is being measured.
            string strA = ((char)0x0d).ToString() + ((char)0x0d).ToString();
            // Two LF characters mark a "\x14" font pair in the same way.
            string strB = ((char)0x0a).ToString() + ((char)0x0a).ToString();
            byte[] reC = null;
            byte num;
            try
            {
                // Empty text or a lone \x0d becomes the line-break tag.
                if (sOriginDesc.Trim() == "" || sOriginDesc == "\\x0d")
                {
                    return "<BR/>";
                }

                // change Font to hex
                // \x140e --> ^D0E
                if (nMaxLen > 0)
                {
                    // Each 8-character font escape, such as "\x14\x0e", is replaced by a double LF
                    // plus one char holding the Net4 code, so that it counts as few bytes while
                    // the length is cut.
                    while (sOriginDesc.IndexOf("\\x14") != -1)
                    {
                        // Takes the 8-character pair, such as "\x14\x0e". AsciiHex2Num at index 6
                        // reads the code digits "0e", giving 14, and GetNet4FontCode maps it. A
                        // pair cut short at the end makes Substring throw, and the catch returns
                        // what was built so far.
                        tempS = sOriginDesc.Substring(sOriginDesc.IndexOf("\\x14"), 8);
                        reC = Encoding.UTF8.GetBytes(tempS);
                        num = SlpApp.theApp.theSetup.m_ScaleFontSettings.GetNet4FontCode(SlpConvert.AsciiHex2Num(reC, 6));
                        // Example: "ab\x14\x0ecd" becomes "ab", two LF characters, one character
                        // holding the Net4 code, then "cd".
                        sNewDesc = sNewDesc + sOriginDesc.Substring(0, sOriginDesc.IndexOf("\\x14")) + strB + ((char)num).ToString();
                        // Drops everything up to the end of the processed pair, and the loop
                        // repeats on the rest.
                        sOriginDesc = sOriginDesc.Substring(sOriginDesc.IndexOf("\\x14") + 8, sOriginDesc.Length - sOriginDesc.IndexOf("\\x14") - 8);
                    }
                    sNewDesc += sOriginDesc;
                    //\xfa\x060e --> ^F0E
                    sOriginDesc = sNewDesc;
                    sNewDesc = "";
                    // \x0d escapes get a double CR marker in the same way.
                    while (sOriginDesc.IndexOf("\\x0d") != -1)
                    {
                        // Same reduction for "\x0d" pairs, with two CR characters as the marker.
                        tempS = sOriginDesc.Substring(sOriginDesc.IndexOf("\\x0d"), 8);
                        reC = Encoding.UTF8.GetBytes(tempS);
                        num = SlpApp.theApp.theSetup.m_ScaleFontSettings.GetNet4FontCode(SlpConvert.AsciiHex2Num(reC, 6));
                        sNewDesc = sNewDesc + sOriginDesc.Substring(0, sOriginDesc.IndexOf("\\x0d")) + strA + ((char)num).ToString();
                        sOriginDesc = sOriginDesc.Substring(sOriginDesc.IndexOf("\\x0d") + 8, sOriginDesc.Length - sOriginDesc.IndexOf("\\x0d") - 8);
                    }
                    sNewDesc += sOriginDesc;

                    // Style escapes become single chars 0x1b..0x1f so that each costs one byte
                    // during the cut. They are turned into tags only afterwards.
                    sNewDesc = sNewDesc.Replace("\\x02", ((char)0x1f).ToString());
                    sNewDesc = sNewDesc.Replace("\\x07", ((char)0x1e).ToString());
                    sNewDesc = sNewDesc.Replace("\\x06", ((char)0x1d).ToString());
                    sNewDesc = sNewDesc.Replace("\\x13", ((char)0x1c).ToString());
                    sNewDesc = sNewDesc.Replace("\\x15", ((char)0x1b).ToString());
                    // The length is measured in UTF-8 bytes. A marker code character of 0x80 or
                    // more takes two bytes here.
                    reC = Encoding.UTF8.GetBytes(sNewDesc);
                    if (reC.Length > nMaxLen)
                    {
                        // Walks back from the limit to a cut point that does not split a CR or LF
                        // marker or a multi-byte UTF-8 character.
                        for (int i = nMaxLen - 1; i >= 0; i--)
                        {
                            // A cut point is accepted only where neither byte i nor byte i - 1 is
                            // a CR or LF, so a marker pair is not cut in half.
                            if (reC[i] != 0x0d && reC[i - 1] != 0x0d && reC[i] != 0x0a && reC[i - 1] != 0x0a)
                            {
                                sNewDesc = Encoding.UTF8.GetString(reC, 0, i + 1);
                                // If decoding one more byte changes the character count, byte i +
                                // 1 starts a new character. Cutting after byte i then does not
                                // split a multi-byte character, and the loop stops with that text.
                                if (Encoding.UTF8.GetString(reC, 0, i + 2).Length != sNewDesc.Length)
                                {
                                    break;
                                }
                                // Otherwise the last character is dropped, and the walk continues
                                // one byte lower.
                                sNewDesc = sNewDesc.Remove(sNewDesc.Length - 1);
                            }
                        }
                    }
                    // Quotes are doubled before the tags are added, so that the quotes inside the
                    // tags stay single.
                    sNewDesc = sNewDesc.Replace("\"", "\"\"");
                    sOriginDesc = sNewDesc;
                    sNewDesc = "";
                    // Turns each LF marker and its code character into an FNT tag with the code as
                    // two lowercase hex digits: code 14 becomes <FNT CD="0e"/>.
                    while (sOriginDesc.IndexOf(strB) != -1)
                    {
                        sNewDesc += sOriginDesc.Substring(0, sOriginDesc.IndexOf(strB));
                        // The char after the two marker chars is the Net4 font code.
                        num = (byte)sOriginDesc.Substring(sOriginDesc.IndexOf(strB) + 2, 1)[0];
                        sNewDesc = sNewDesc + "<FNT CD=\"" + ((byte)num).ToString("x2") + "\"/>";

                        // Skips the two marker characters and the code character.
                        sOriginDesc = sOriginDesc.Substring(sOriginDesc.IndexOf(strB) + 3, sOriginDesc.Length - sOriginDesc.IndexOf(strB) - 3);
                    }
                    sNewDesc += sOriginDesc;
                    sOriginDesc = sNewDesc;
                    sNewDesc = "";
                    // Same for the CR markers, which become NLF tags.
                    while (sOriginDesc.IndexOf(strA) != -1)
                    {
                        sNewDesc += sOriginDesc.Substring(0, sOriginDesc.IndexOf(strA));
                        num = (byte)sOriginDesc.Substring(sOriginDesc.IndexOf(strA) + 2, 1)[0];
                        sNewDesc = sNewDesc + "<NLF CD=\"" + ((byte)num).ToString("x2") + "\"/>";

                        sOriginDesc = sOriginDesc.Substring(sOriginDesc.IndexOf(strA) + 3, sOriginDesc.Length - sOriginDesc.IndexOf(strA) - 3);
                    }
                    sNewDesc += sOriginDesc;

                    //\x02 \x07 \x06 \x13 \x15
                    sNewDesc = sNewDesc.Replace(((char)0x1f).ToString(), "<B/>");
                    sNewDesc = sNewDesc.Replace(((char)0x1e).ToString(), "<I/>");
                    sNewDesc = sNewDesc.Replace(((char)0x1d).ToString(), "<R/>");
                    sNewDesc = sNewDesc.Replace(((char)0x1c).ToString(), "<U/>");
                    sNewDesc = sNewDesc.Replace(((char)0x1b).ToString(), "<F/>");
                }
                else //for add item
                {
                    // Without a byte limit, the text is assumed to start with an 8-character font
                    // escape. It becomes the leading NLF tag.
                    sOriginDesc = sOriginDesc.Replace("\"", "\"\"");
                    // The first 8 characters must be a font pair such as "\x0d\x05". Shorter text
                    // makes Substring throw, and the method returns "" from the catch.
                    string tempD = sOriginDesc.Substring(0, 8);
                    reC = Encoding.UTF8.GetBytes(tempD);
                    // Its code, read from characters 6 and 7, becomes the leading NLF tag.
                    num = SlpApp.theApp.theSetup.m_ScaleFontSettings.GetNet4FontCode(SlpConvert.AsciiHex2Num(reC, 6));
                    string numS = num.ToString("x2");
                    sNewDesc += "<NLF CD=\"" + numS + "\"/>";
                    //change Font to hex
                    // \x140e --> ^D0E
                    sOriginDesc = sOriginDesc.Substring(8, sOriginDesc.Length - 8);
                    string tS1 = "";
                    while (sOriginDesc.IndexOf("\\x14") != -1)
                    {
                        // Each "\x14" pair becomes an FNT tag. Replace swaps every copy of the
                        // same pair at once.
                        tempD = sOriginDesc.Substring(sOriginDesc.IndexOf("\\x14"), 8);
                        reC = Encoding.UTF8.GetBytes(tempD);
                        num = SlpApp.theApp.theSetup.m_ScaleFontSettings.GetNet4FontCode(SlpConvert.AsciiHex2Num(reC, 6));
                        numS = num.ToString("x2");
                        sOriginDesc = sOriginDesc.Replace(tempD, "<FNT CD=\"" + numS + "\"/>");
                    }
                    //\xfa\x060e --> ^F0E
                    while (sOriginDesc.IndexOf("\\x0d") != -1)
                    {
                        tS1 = sOriginDesc.Substring(0, sOriginDesc.IndexOf("\\x0d"));
                        sNewDesc += tS1;

                        // Each later "\x0d" pair becomes an NLF tag; the text before it is copied
                        // first.
                        tempD = sOriginDesc.Substring(sOriginDesc.IndexOf("\\x0d"), 8);
                        reC = Encoding.UTF8.GetBytes(tempD);
                        num = SlpApp.theApp.theSetup.m_ScaleFontSettings.GetNet4FontCode(SlpConvert.AsciiHex2Num(reC, 6));
                        numS = num.ToString("x2");
                        sNewDesc += "<NLF CD=\"" + numS + "\"/>";
                        sOriginDesc = sOriginDesc.Substring(sOriginDesc.IndexOf("\\x0d") + 8, sOriginDesc.Length - sOriginDesc.IndexOf("\\x0d") - 8);
                    }
                    sNewDesc += sOriginDesc;
                    //\x02 \x07 \x06 \x13 \x15
                    sNewDesc = sNewDesc.Replace("\\x02", "<B/>");
                    sNewDesc = sNewDesc.Replace("\\x07", "<I/>");
                    sNewDesc = sNewDesc.Replace("\\x06", "<R/>");
                    sNewDesc = sNewDesc.Replace("\\x13", "<U/>");
                    sNewDesc = sNewDesc.Replace("\\x15", "<F/>");
                }
            }
            catch
            {

            }
            // After an exception this is the text built so far, which may be empty.
            return sNewDesc;
        }
        /// <summary>
        /// Same parsing as ReadSr2000Description, but the \x0d font codes are mapped through the
        /// Wpl5000 font table. The \x14 codes still use the Sr2000 table.
        /// </summary>
        public static bool ReadWPL5000Description(Encoding encoding, byte[] aSrc, ref int nOffset, out string sValue)
        {
            int i, j;
            // Parsing, quote handling and the success and fallback rules match
            // ReadSr2000Description; only the table for "\x0d" codes differs.
            byte[] sDest = new byte[10 + ((aSrc.Length - nOffset) * 2)];
            int nDestLen = 0;
            byte[] chTemp = new byte[4];
            sValue = "";
            i = nOffset + 1;
            j = aSrc.Length;
            // A leading "\x14" becomes "\x0d" in the caller's buffer.
            if (i + 5 < aSrc.Length && aSrc[i] == 0x5c && (aSrc[i + 1] == 0x58 || aSrc[i + 1] == 0x78) && aSrc[i + 2] == 0x31 && aSrc[i + 3] == 0x34)      // 0x34 = '4'
            {
                aSrc[i + 2] = 0x30;
                aSrc[i + 3] = 0x64;
            }

            while (i < j)
            {
                if (aSrc[i] == 0x22 && aSrc[i + 1] == 0x22)
                {
                    sDest[nDestLen] = aSrc[i];
                    i += 2;
                    nDestLen++;
                }
                else if (aSrc[i] == 0x22)
                {
                    // Closing quote: j stops the loop and i moves on to the comma.
                    j = i;
                    while ((i < aSrc.Length) && (aSrc[i] != ','))
                    {
                        i++;
                    }
                }
                else
                {
                    if (i + 5 < aSrc.Length && aSrc[i] == 0x5c)    // '\'
                    {
                        if (aSrc[i + 1] == 0x58 || aSrc[i + 1] == 0x78)    // 'X' 'x'
                        {
                            if (aSrc[i + 2] == 0x30)        // '0'
                            {
                                if (aSrc[i + 3] == 0x44 || aSrc[i + 3] == 0x64)    // 'D' 'd'
                                {
                                    sDest[nDestLen] = 0x5c;
                                    sDest[nDestLen + 1] = 0x78;
                                    sDest[nDestLen + 2] = 0x30;
                                    sDest[nDestLen + 3] = 0x64;
                                    i += 4;
                                    nDestLen += 4;
                                    if (SlpDescTextUtils.IsControlChar(aSrc, i))
                                    {
                                        for (int k = 0; k < 4; k++)
                                        {
                                            if (0x41 <= aSrc[i + k] && aSrc[i + k] <= 0x5a)         // 'A' ~ 'Z'
                                            {
                                                sDest[nDestLen + k] = (byte)(aSrc[i + k] + 0x20);
                                            }
                                            else
                                            {
                                                sDest[nDestLen + k] = aSrc[i + k];
                                            }
                                        }
                                        // The code after "\x0d" is translated through
                                        // FindWpl5000Font.
                                        byte nFnt = (byte)SlpApp.theApp.theSetup.m_ScaleFontSettings.FindWpl5000Font(AsciiHex2Num(sDest, nDestLen + 2)).m_nAc4000Code;
                                        string reTemp = nFnt.ToString("x2");
                                        encoding.GetBytes(reTemp, 0, 2, chTemp, 0);
                                        sDest[nDestLen + 2] = chTemp[0];
                                        sDest[nDestLen + 3] = chTemp[1];
                                        i += 4;
                                        nDestLen += 4;
                                        continue;
                                    }
                                    else
                                    {
                                        sDest[nDestLen] = 0x5c;
                                        sDest[nDestLen + 1] = 0x78;
                                        byte nCode;
                                        nCode = (byte)(aSrc[i] / 0x10);
                                        if (nCode < 10)
                                        {
                                            sDest[nDestLen + 2] = (byte)(0x30 + nCode);
                                        }
                                        else
                                        {
                                            sDest[nDestLen + 2] = (byte)(0x61 + nCode - 10);
                                        }
                                        nCode = (byte)(aSrc[i] % 0x10);
                                        if (nCode < 10)
                                        {
                                            sDest[nDestLen + 3] = (byte)(0x30 + nCode);
                                        }
                                        else
                                        {
                                            sDest[nDestLen + 3] = (byte)(0x61 + nCode - 10);
                                        }
                                        // A raw byte after "\x0d" is written as hex digits and
                                        // then translated through the Wpl5000 table.
                                        byte nFnt = (byte)SlpApp.theApp.theSetup.m_ScaleFontSettings.FindWpl5000Font(AsciiHex2Num(sDest, nDestLen + 2)).m_nAc4000Code;
                                        string reTemp = nFnt.ToString("x2");
                                        encoding.GetBytes(reTemp, 0, 2, chTemp, 0);
                                        sDest[nDestLen + 2] = chTemp[0];
                                        sDest[nDestLen + 3] = chTemp[1];
                                        i += 1;
                                        nDestLen += 4;
                                        continue;
                                    }
                                }
                            }
                        }
                    }

                    if (i + 5 < aSrc.Length && aSrc[i] == 0x5c)        // '\'
                    {
                        if (aSrc[i + 1] == 0x58 || aSrc[i + 1] == 0x78)        // 'X' 'x'
                        {
                            if (aSrc[i + 2] == 0x31 && aSrc[i + 3] == 0x34)    // 0x34 = '4'
                            {
                                sDest[nDestLen] = 0x5c;
                                sDest[nDestLen + 1] = 0x78;
                                sDest[nDestLen + 2] = 0x31;
                                sDest[nDestLen + 3] = 0x34;
                                i += 4;
                                nDestLen += 4;
                                if (SlpDescTextUtils.IsControlChar(aSrc, i))
                                {
                                    for (int k = 0; k < 4; k++)
                                    {
                                        if (0x41 <= aSrc[i + k] && aSrc[i + k] <= 0x5a)             // 'A' ~ 'Z'
                                        {
                                            sDest[nDestLen + k] = (byte)(aSrc[i + k] + 0x20);
                                        }
                                        else
                                        {
                                            sDest[nDestLen + k] = aSrc[i + k];
                                        }
                                    }
                                    // Example: in a text holding both "\x0d\x05" and "\x14\x05",
                                    // the 05 is looked up in two different tables, Wpl5000 for the
                                    // first and Sr2000 for this one.
                                    byte nFnt = (byte)SlpApp.theApp.theSetup.m_ScaleFontSettings.FindSr2000Font(AsciiHex2Num(sDest, nDestLen + 2)).m_nAc4000Code;
                                    string reTemp = nFnt.ToString("x2");
                                    encoding.GetBytes(reTemp, 0, 2, chTemp, 0);
                                    sDest[nDestLen + 2] = chTemp[0];
                                    sDest[nDestLen + 3] = chTemp[1];
                                    i += 4;
                                    nDestLen += 4;
                                    continue;
                                }
                                else
                                {
                                    sDest[nDestLen] = 0x5c;

                                    sDest[nDestLen + 1] = 0x78;

                                    byte nCode;
                                    nCode = (byte)(aSrc[i] / 0x10);
                                    if (nCode < 10)
                                    {
                                        sDest[nDestLen + 2] = (byte)(0x30 + nCode);
                                    }
                                    else
                                    {
                                        sDest[nDestLen + 2] = (byte)(0x61 + nCode - 10);
                                    }
                                    nCode = (byte)(aSrc[i] % 0x10);
                                    if (nCode < 10)
                                    {
                                        sDest[nDestLen + 3] = (byte)(0x30 + nCode);
                                    }
                                    else
                                    {
                                        sDest[nDestLen + 3] = (byte)(0x61 + nCode - 10);
                                    }
                                    byte nFnt = (byte)SlpApp.theApp.theSetup.m_ScaleFontSettings.FindSr2000Font(AsciiHex2Num(sDest, nDestLen + 2)).m_nAc4000Code;
                                    string reTemp = nFnt.ToString("x2");
                                    encoding.GetBytes(reTemp, 0, 2, chTemp, 0);
                                    sDest[nDestLen + 2] = chTemp[0];
                                    sDest[nDestLen + 3] = chTemp[1];
                                    i += 1;
                                    nDestLen += 4;
                                    continue;
                                }
                            }
                        }
                    }

                    // Plain bytes are copied.
                    sDest[nDestLen] = aSrc[i];
                    i += 1;
                    nDestLen += 1;
                }
            }

            // Needs a closing quote and at least three content bytes.
            if ((j < aSrc.Length) && (j > (nOffset + 3)))
            {
                char[] chDescription = new char[encoding.GetCharCount(sDest, 0, nDestLen)];
                encoding.GetChars(sDest, 0, nDestLen, chDescription, 0);
                nOffset = i + 1;
                sValue = new string(chDescription);
                return true;
            }
            else if ((j < aSrc.Length))
            {
                sValue = SlpDescTextUtils.GetScaleFontString(SlpDescTextUtils.GetDefaultFont(Setup.SlpDataTableId.PLU, 1));
                nOffset = i + 1;
                return true;
            }
            // No closing quote: false, with nOffset unchanged.
            return false;
        }
        /// <summary>
        /// Sr2000 parsing with per-segment decoding by Get1252String.
        /// </summary>
        public static bool ReadSr2000Description2(Encoding encoding, byte[] aSrc, ref int nOffset, out string sValue)
        {
            int i, j;
            // Same parsing and font translation as ReadSr2000Description; the result is decoded
            // through Get1252String.
            byte[] sDest = new byte[10 + ((aSrc.Length - nOffset) * 2)];
            int nDestLen = 0;
            byte[] chTemp = new byte[4];
            sValue = "";
            i = nOffset + 1;
            j = aSrc.Length;
            // A leading "\x14" becomes "\x0d" in the caller's buffer, as in ReadSr2000Description.
            if (i + 5 < aSrc.Length && aSrc[i] == 0x5c && (aSrc[i + 1] == 0x58 || aSrc[i + 1] == 0x78) && aSrc[i + 2] == 0x31 && aSrc[i + 3] == 0x34)      // 0x34 = '4'
            {
                aSrc[i + 2] = 0x30;
                aSrc[i + 3] = 0x64;
            }

            while (i < j)
            {
                if (aSrc[i] == 0x22 && aSrc[i + 1] == 0x22)
                {
                    sDest[nDestLen] = aSrc[i];
                    i += 2;
                    nDestLen++;
                }
                else if (aSrc[i] == 0x22)
                {
                    // Closing quote: j ends the loop and i moves to the comma.
                    j = i;
                    while ((i < aSrc.Length) && (aSrc[i] != ','))
                    {
                        i++;
                    }
                }
                else
                {
                    if (i + 5 < aSrc.Length && aSrc[i] == 0x5c)    // '\'
                    {
                        if (aSrc[i + 1] == 0x58 || aSrc[i + 1] == 0x78)    // 'X' 'x'
                        {
                            if (aSrc[i + 2] == 0x30)        // '0'
                            {
                                if (aSrc[i + 3] == 0x44 || aSrc[i + 3] == 0x64)    // 'D' 'd'
                                {
                                    sDest[nDestLen] = 0x5c;
                                    sDest[nDestLen + 1] = 0x78;
                                    sDest[nDestLen + 2] = 0x30;
                                    sDest[nDestLen + 3] = 0x64;
                                    i += 4;
                                    nDestLen += 4;
                                    if (SlpDescTextUtils.IsControlChar(aSrc, i))
                                    {
                                        for (int k = 0; k < 4; k++)
                                        {
                                            if (0x41 <= aSrc[i + k] && aSrc[i + k] <= 0x5a)         // 'A' ~ 'Z'
                                            {
                                                sDest[nDestLen + k] = (byte)(aSrc[i + k] + 0x20);
                                            }
                                            else
                                            {
                                                sDest[nDestLen + k] = aSrc[i + k];
                                            }
                                        }
                                        // The translated code replaces the digits, so
                                        // Get1252String later sees the Ac4000 code when it picks
                                        // the decoding of each segment.
                                        byte nFnt = (byte)SlpApp.theApp.theSetup.m_ScaleFontSettings.FindSr2000Font(AsciiHex2Num(sDest, nDestLen + 2)).m_nAc4000Code;
                                        string reTemp = nFnt.ToString("x2");
                                        encoding.GetBytes(reTemp, 0, 2, chTemp, 0);
                                        sDest[nDestLen + 2] = chTemp[0];
                                        sDest[nDestLen + 3] = chTemp[1];
                                        i += 4;
                                        nDestLen += 4;
                                        continue;
                                    }
                                    else
                                    {
                                        sDest[nDestLen] = 0x5c;
                                        sDest[nDestLen + 1] = 0x78;
                                        byte nCode;
                                        nCode = (byte)(aSrc[i] / 0x10);
                                        if (nCode < 10)
                                        {
                                            sDest[nDestLen + 2] = (byte)(0x30 + nCode);
                                        }
                                        else
                                        {
                                            sDest[nDestLen + 2] = (byte)(0x61 + nCode - 10);
                                        }
                                        nCode = (byte)(aSrc[i] % 0x10);
                                        if (nCode < 10)
                                        {
                                            sDest[nDestLen + 3] = (byte)(0x30 + nCode);
                                        }
                                        else
                                        {
                                            sDest[nDestLen + 3] = (byte)(0x61 + nCode - 10);
                                        }
                                        // Raw code byte: written as hex, then translated the same
                                        // way.
                                        byte nFnt = (byte)SlpApp.theApp.theSetup.m_ScaleFontSettings.FindSr2000Font(AsciiHex2Num(sDest, nDestLen + 2)).m_nAc4000Code;
                                        string reTemp = nFnt.ToString("x2");
                                        encoding.GetBytes(reTemp, 0, 2, chTemp, 0);
                                        sDest[nDestLen + 2] = chTemp[0];
                                        sDest[nDestLen + 3] = chTemp[1];
                                        i += 1;
                                        nDestLen += 4;
                                        continue;
                                    }
                                }
                            }
                        }
                    }

                    if (i + 5 < aSrc.Length && aSrc[i] == 0x5c)        // '\'
                    {
                        if (aSrc[i + 1] == 0x58 || aSrc[i + 1] == 0x78)        // 'X' 'x'
                        {
                            if (aSrc[i + 2] == 0x31 && aSrc[i + 3] == 0x34)    // 0x34 = '4'
                            {
                                sDest[nDestLen] = 0x5c;
                                sDest[nDestLen + 1] = 0x78;
                                sDest[nDestLen + 2] = 0x31;
                                sDest[nDestLen + 3] = 0x34;
                                i += 4;
                                nDestLen += 4;
                                if (SlpDescTextUtils.IsControlChar(aSrc, i))
                                {
                                    for (int k = 0; k < 4; k++)
                                    {
                                        if (0x41 <= aSrc[i + k] && aSrc[i + k] <= 0x5a)             // 'A' ~ 'Z'
                                        {
                                            sDest[nDestLen + k] = (byte)(aSrc[i + k] + 0x20);
                                        }
                                        else
                                        {
                                            sDest[nDestLen + k] = aSrc[i + k];
                                        }
                                    }
                                    byte nFnt = (byte)SlpApp.theApp.theSetup.m_ScaleFontSettings.FindSr2000Font(AsciiHex2Num(sDest, nDestLen + 2)).m_nAc4000Code;
                                    string reTemp = nFnt.ToString("x2");
                                    encoding.GetBytes(reTemp, 0, 2, chTemp, 0);
                                    sDest[nDestLen + 2] = chTemp[0];
                                    sDest[nDestLen + 3] = chTemp[1];
                                    i += 4;
                                    nDestLen += 4;
                                    continue;
                                }
                                else
                                {
                                    sDest[nDestLen] = 0x5c;

                                    sDest[nDestLen + 1] = 0x78;

                                    byte nCode;
                                    nCode = (byte)(aSrc[i] / 0x10);
                                    if (nCode < 10)
                                    {
                                        sDest[nDestLen + 2] = (byte)(0x30 + nCode);
                                    }
                                    else
                                    {
                                        sDest[nDestLen + 2] = (byte)(0x61 + nCode - 10);
                                    }
                                    nCode = (byte)(aSrc[i] % 0x10);
                                    if (nCode < 10)
                                    {
                                        sDest[nDestLen + 3] = (byte)(0x30 + nCode);
                                    }
                                    else
                                    {
                                        sDest[nDestLen + 3] = (byte)(0x61 + nCode - 10);
                                    }
                                    byte nFnt = (byte)SlpApp.theApp.theSetup.m_ScaleFontSettings.FindSr2000Font(AsciiHex2Num(sDest, nDestLen + 2)).m_nAc4000Code;
                                    string reTemp = nFnt.ToString("x2");
                                    encoding.GetBytes(reTemp, 0, 2, chTemp, 0);
                                    sDest[nDestLen + 2] = chTemp[0];
                                    sDest[nDestLen + 3] = chTemp[1];
                                    i += 1;
                                    nDestLen += 4;
                                    continue;
                                }
                            }
                        }
                    }

                    // Plain bytes are copied and decoded later, per segment.
                    sDest[nDestLen] = aSrc[i];
                    i += 1;
                    nDestLen += 1;
                }
            }

            // Same acceptance rule as the other readers.
            if ((j < aSrc.Length) && (j > (nOffset + 3)))
            {
                // Segments are decoded separately. sDest is local, so the remap that Get1252String
                // applies does not affect the caller's buffer.
                sValue = Get1252String(sDest, nDestLen, encoding);
                nOffset = i + 1;
                return true;
            }
            else if ((j < aSrc.Length))
            {
                // Closing quote with fewer than three content bytes: the default PLU font string
                // and true.
                sValue = SlpDescTextUtils.GetScaleFontString(SlpDescTextUtils.GetDefaultFont(Setup.SlpDataTableId.PLU, 1));
                nOffset = i + 1;
                return true;
            }
            // No closing quote: false with nOffset unchanged.
            return false;
        }

        /// <summary>
        /// Uni7 parsing with the Uni7 font table. For Greece the bytes are decoded by
        /// GetGreeceDescription.
        /// </summary>
        public static bool ReadUni7Description(Encoding encoding, byte[] aSrc, ref int nOffset, out string sValue)
        {
            int i, j;
            // Same parsing as ReadSr2000Description with the Uni7 font table; the final decode
            // depends on the country.
            byte[] sDest = new byte[10 + ((aSrc.Length - nOffset) * 2)];
            int nDestLen = 0;
            byte[] chTemp = new byte[4];
            sValue = "";
            i = nOffset + 1;
            j = aSrc.Length;
            // A leading "\x14" becomes "\x0d" in the caller's buffer.
            if (i + 5 < aSrc.Length && aSrc[i] == 0x5c && (aSrc[i + 1] == 0x58 || aSrc[i + 1] == 0x78) && aSrc[i + 2] == 0x31 && aSrc[i + 3] == 0x34)      // 0x34 = '4'
            {
                aSrc[i + 2] = 0x30;
                aSrc[i + 3] = 0x64;
            }

            while (i < j)
            {
                if (aSrc[i] == 0x22 && aSrc[i + 1] == 0x22)
                {
                    sDest[nDestLen] = aSrc[i];
                    i += 2;
                    nDestLen++;
                }
                else if (aSrc[i] == 0x22)
                {
                    // Closing quote: j stops the loop and i moves on to the comma.
                    j = i;
                    while ((i < aSrc.Length) && (aSrc[i] != ','))
                    {
                        i++;
                    }
                }
                else
                {
                    if (i + 5 < aSrc.Length && aSrc[i] == 0x5c)    // '\'
                    {
                        if (aSrc[i + 1] == 0x58 || aSrc[i + 1] == 0x78)    // 'X' 'x'
                        {
                            if (aSrc[i + 2] == 0x30)        // '0'
                            {
                                if (aSrc[i + 3] == 0x44 || aSrc[i + 3] == 0x64)    // 'D' 'd'
                                {
                                    sDest[nDestLen] = 0x5c;
                                    sDest[nDestLen + 1] = 0x78;
                                    sDest[nDestLen + 2] = 0x30;
                                    sDest[nDestLen + 3] = 0x64;
                                    i += 4;
                                    nDestLen += 4;
                                    if (SlpDescTextUtils.IsControlChar(aSrc, i))
                                    {
                                        for (int k = 0; k < 4; k++)
                                        {
                                            if (0x41 <= aSrc[i + k] && aSrc[i + k] <= 0x5a)         // 'A' ~ 'Z'
                                            {
                                                sDest[nDestLen + k] = (byte)(aSrc[i + k] + 0x20);
                                            }
                                            else
                                            {
                                                sDest[nDestLen + k] = aSrc[i + k];
                                            }
                                        }
                                        // The code after "\x0d" is translated through
                                        // FindUni7Font.
                                        byte nFnt = (byte)SlpApp.theApp.theSetup.m_ScaleFontSettings.FindUni7Font(AsciiHex2Num(sDest, nDestLen + 2)).m_nAc4000Code;
                                        string reTemp = nFnt.ToString("x2");
                                        encoding.GetBytes(reTemp, 0, 2, chTemp, 0);
                                        sDest[nDestLen + 2] = chTemp[0];
                                        sDest[nDestLen + 3] = chTemp[1];
                                        i += 4;
                                        nDestLen += 4;
                                        continue;
                                    }
                                    else
                                    {
                                        sDest[nDestLen] = 0x5c;
                                        sDest[nDestLen + 1] = 0x78;
                                        byte nCode;
                                        nCode = (byte)(aSrc[i] / 0x10);
                                        if (nCode < 10)
                                        {
                                            sDest[nDestLen + 2] = (byte)(0x30 + nCode);
                                        }
                                        else
                                        {
                                            sDest[nDestLen + 2] = (byte)(0x61 + nCode - 10);
                                        }
                                        nCode = (byte)(aSrc[i] % 0x10);
                                        if (nCode < 10)
                                        {
                                            sDest[nDestLen + 3] = (byte)(0x30 + nCode);
                                        }
                                        else
                                        {
                                            sDest[nDestLen + 3] = (byte)(0x61 + nCode - 10);
                                        }
                                        // A raw code byte is written as hex and then translated
                                        // the same way.
                                        byte nFnt = (byte)SlpApp.theApp.theSetup.m_ScaleFontSettings.FindUni7Font(AsciiHex2Num(sDest, nDestLen + 2)).m_nAc4000Code;
                                        string reTemp = nFnt.ToString("x2");
                                        encoding.GetBytes(reTemp, 0, 2, chTemp, 0);
                                        sDest[nDestLen + 2] = chTemp[0];
                                        sDest[nDestLen + 3] = chTemp[1];
                                        i += 1;
                                        nDestLen += 4;
                                        continue;
                                    }
                                }
                            }
                        }
                    }

                    if (i + 5 < aSrc.Length && aSrc[i] == 0x5c)        // '\'
                    {
                        if (aSrc[i + 1] == 0x58 || aSrc[i + 1] == 0x78)        // 'X' 'x'
                        {
                            if (aSrc[i + 2] == 0x31 && aSrc[i + 3] == 0x34)    // 0x34 = '4'
                            {
                                sDest[nDestLen] = 0x5c;
                                sDest[nDestLen + 1] = 0x78;
                                sDest[nDestLen + 2] = 0x31;
                                sDest[nDestLen + 3] = 0x34;
                                i += 4;
                                nDestLen += 4;
                                if (SlpDescTextUtils.IsControlChar(aSrc, i))
                                {
                                    for (int k = 0; k < 4; k++)
                                    {
                                        if (0x41 <= aSrc[i + k] && aSrc[i + k] <= 0x5a)             // 'A' ~ 'Z'
                                        {
                                            sDest[nDestLen + k] = (byte)(aSrc[i + k] + 0x20);
                                        }
                                        else
                                        {
                                            sDest[nDestLen + k] = aSrc[i + k];
                                        }
                                    }
                                    // The "\x14" code also uses the Uni7 table, unlike
                                    // ReadWPL5000Description.
                                    byte nFnt = (byte)SlpApp.theApp.theSetup.m_ScaleFontSettings.FindUni7Font(AsciiHex2Num(sDest, nDestLen + 2)).m_nAc4000Code;
                                    string reTemp = nFnt.ToString("x2");
                                    encoding.GetBytes(reTemp, 0, 2, chTemp, 0);
                                    sDest[nDestLen + 2] = chTemp[0];
                                    sDest[nDestLen + 3] = chTemp[1];
                                    i += 4;
                                    nDestLen += 4;
                                    continue;
                                }
                                else
                                {
                                    sDest[nDestLen] = 0x5c;

                                    sDest[nDestLen + 1] = 0x78;

                                    byte nCode;
                                    nCode = (byte)(aSrc[i] / 0x10);
                                    if (nCode < 10)
                                    {
                                        sDest[nDestLen + 2] = (byte)(0x30 + nCode);
                                    }
                                    else
                                    {
                                        sDest[nDestLen + 2] = (byte)(0x61 + nCode - 10);
                                    }
                                    nCode = (byte)(aSrc[i] % 0x10);
                                    if (nCode < 10)
                                    {
                                        sDest[nDestLen + 3] = (byte)(0x30 + nCode);
                                    }
                                    else
                                    {
                                        sDest[nDestLen + 3] = (byte)(0x61 + nCode - 10);
                                    }
                                    // Raw byte after "\x14": hex first, then Uni7 translation.
                                    byte nFnt = (byte)SlpApp.theApp.theSetup.m_ScaleFontSettings.FindUni7Font(AsciiHex2Num(sDest, nDestLen + 2)).m_nAc4000Code;
                                    string reTemp = nFnt.ToString("x2");
                                    encoding.GetBytes(reTemp, 0, 2, chTemp, 0);
                                    sDest[nDestLen + 2] = chTemp[0];
                                    sDest[nDestLen + 3] = chTemp[1];
                                    i += 1;
                                    nDestLen += 4;
                                    continue;
                                }
                            }
                        }
                    }

                    // Plain bytes are copied unchanged.
                    sDest[nDestLen] = aSrc[i];
                    i += 1;
                    nDestLen += 1;
                }
            }

            if ((j < aSrc.Length) && (j > (nOffset + 3)))
            {
                // For Greece, the bytes go through GetGreeceDescription one at a time instead of
                // one decode call.
                if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.Greece)
                {
                    sValue = GetGreeceDescription(encoding, sDest, nDestLen);
                    nOffset = i + 1;
                }
                else
                {
                    // Other countries decode the whole buffer with the given encoding.
                    char[] chDescription = new char[encoding.GetCharCount(sDest, 0, nDestLen)];
                    encoding.GetChars(sDest, 0, nDestLen, chDescription, 0);
                    nOffset = i + 1;
                    sValue = new string(chDescription);
                }
                return true;
            }
            else if ((j < aSrc.Length))
            {
                // Closing quote with fewer than three content bytes: default PLU font string and
                // true.
                sValue = SlpDescTextUtils.GetScaleFontString(SlpDescTextUtils.GetDefaultFont(Setup.SlpDataTableId.PLU, 1));
                nOffset = i + 1;
                return true;
            }
            // No closing quote: false with nOffset unchanged.
            return false;
        }


        /// <summary>
        /// Decodes one byte at a time. The five listed byte values are remapped where needed and
        /// decoded with the Greece encoding; all other bytes use the given encoding.
        /// </summary>
        private static string GetGreeceDescription(Encoding encoding, byte[] aSlpBytes, int nLength)
        {
            char cGreeceDescription;
            // A one-byte buffer reused for every byte.
            byte[] GreeceDescByte = new byte[1];
            string description = "";
            for (int iDescIndex = 0; iDescIndex < nLength; iDescIndex++)
            {
                GreeceDescByte[0] = aSlpBytes[iDescIndex];
                // 0xA4 is remapped to 0x80, 0xA1 to 0x91 and 0xA2 to 0x92, while 0xB4 and 0xB7
                // keep their value. These are the five byte values that WriteGreeceCode produces
                // for its five mapped code points.
                if ((aSlpBytes[iDescIndex] == 0xA4) || (aSlpBytes[iDescIndex] == 0xB4) || (aSlpBytes[iDescIndex] == 0xA1) || (aSlpBytes[iDescIndex] == 0xB7) || (aSlpBytes[iDescIndex] == 0xA2))
                {
                    if (aSlpBytes[iDescIndex] == 0xA4)
                    {
                        GreeceDescByte[0] = 0x80;
                    }
                    else if (aSlpBytes[iDescIndex] == 0xA1)
                    {
                        GreeceDescByte[0] = 0x91;
                    }
                    else if (aSlpBytes[iDescIndex] == 0xA2)
                    {
                        GreeceDescByte[0] = 0x92;
                    }
                    // The Greece encoding from SlpDescTextUtils decodes these bytes, and the first
                    // decoded char is used.
                    cGreeceDescription = SlpDescTextUtils.GetEncoding(Setup.SlpCountryVersion.Greece).GetChars(GreeceDescByte)[0];
                }
                else
                {
                    // Every other byte is decoded alone with the caller's encoding, and the first
                    // decoded char is used. Escapes in text form pass through as their ASCII
                    // characters.
                    cGreeceDescription = encoding.GetChars(GreeceDescByte)[0];
                }
                // One char is appended per input byte.
                description += cGreeceDescription.ToString();
            }
            return description;
        }

        /// <summary>
        /// Uni7 parsing with per-segment decoding by Get1252String.
        /// </summary>
        public static bool ReadUni7Description2(Encoding encoding, byte[] aSrc, ref int nOffset, out string sValue)
        {
            int i, j;
            byte[] sDest = new byte[10 + ((aSrc.Length - nOffset) * 2)];
            int nDestLen = 0;
            byte[] chTemp = new byte[4];
            sValue = "";
            i = nOffset + 1;
            j = aSrc.Length;
            if (i + 5 < aSrc.Length && aSrc[i] == 0x5c && (aSrc[i + 1] == 0x58 || aSrc[i + 1] == 0x78) && aSrc[i + 2] == 0x31 && aSrc[i + 3] == 0x34)      // 0x34 = '4'
            {
                aSrc[i + 2] = 0x30;
                aSrc[i + 3] = 0x64;
            }

            while (i < j)
            {
                if (aSrc[i] == 0x22 && aSrc[i + 1] == 0x22)
                {
                    sDest[nDestLen] = aSrc[i];
                    i += 2;
                    nDestLen++;
                }
                else if (aSrc[i] == 0x22)
                {
                    j = i;
                    while ((i < aSrc.Length) && (aSrc[i] != ','))
                    {
                        i++;
                    }
                }
                else
                {
                    if (i + 5 < aSrc.Length && aSrc[i] == 0x5c)    // '\'
                    {
                        if (aSrc[i + 1] == 0x58 || aSrc[i + 1] == 0x78)    // 'X' 'x'
                        {
                            if (aSrc[i + 2] == 0x30)        // '0'
                            {
                                if (aSrc[i + 3] == 0x44 || aSrc[i + 3] == 0x64)    // 'D' 'd'
                                {
                                    sDest[nDestLen] = 0x5c;
                                    sDest[nDestLen + 1] = 0x78;
                                    sDest[nDestLen + 2] = 0x30;
                                    sDest[nDestLen + 3] = 0x64;
                                    i += 4;
                                    nDestLen += 4;
                                    if (SlpDescTextUtils.IsControlChar(aSrc, i))
                                    {
                                        for (int k = 0; k < 4; k++)
                                        {
                                            if (0x41 <= aSrc[i + k] && aSrc[i + k] <= 0x5a)         // 'A' ~ 'Z'
                                            {
                                                sDest[nDestLen + k] = (byte)(aSrc[i + k] + 0x20);
                                            }
                                            else
                                            {
                                                sDest[nDestLen + k] = aSrc[i + k];
                                            }
                                        }
                                        byte nFnt = (byte)SlpApp.theApp.theSetup.m_ScaleFontSettings.FindUni7Font(AsciiHex2Num(sDest, nDestLen + 2)).m_nAc4000Code;
                                        string reTemp = nFnt.ToString("x2");
                                        encoding.GetBytes(reTemp, 0, 2, chTemp, 0);
                                        sDest[nDestLen + 2] = chTemp[0];
                                        sDest[nDestLen + 3] = chTemp[1];
                                        i += 4;
                                        nDestLen += 4;
                                        continue;
                                    }
                                    else
                                    {
                                        sDest[nDestLen] = 0x5c;
                                        sDest[nDestLen + 1] = 0x78;
                                        byte nCode;
                                        nCode = (byte)(aSrc[i] / 0x10);
                                        if (nCode < 10)
                                        {
                                            sDest[nDestLen + 2] = (byte)(0x30 + nCode);
                                        }
                                        else
                                        {
                                            sDest[nDestLen + 2] = (byte)(0x61 + nCode - 10);
                                        }
                                        nCode = (byte)(aSrc[i] % 0x10);
                                        if (nCode < 10)
                                        {
                                            sDest[nDestLen + 3] = (byte)(0x30 + nCode);
                                        }
                                        else
                                        {
                                            sDest[nDestLen + 3] = (byte)(0x61 + nCode - 10);
                                        }
                                        byte nFnt = (byte)SlpApp.theApp.theSetup.m_ScaleFontSettings.FindUni7Font(AsciiHex2Num(sDest, nDestLen + 2)).m_nAc4000Code;
                                        string reTemp = nFnt.ToString("x2");
                                        encoding.GetBytes(reTemp, 0, 2, chTemp, 0);
                                        sDest[nDestLen + 2] = chTemp[0];
                                        sDest[nDestLen + 3] = chTemp[1];
                                        i += 1;
                                        nDestLen += 4;
                                        continue;
                                    }
                                }
                            }
                        }
                    }

                    if (i + 5 < aSrc.Length && aSrc[i] == 0x5c)        // '\'
                    {
                        if (aSrc[i + 1] == 0x58 || aSrc[i + 1] == 0x78)        // 'X' 'x'
                        {
                            if (aSrc[i + 2] == 0x31 && aSrc[i + 3] == 0x34)    // 0x34 = '4'
                            {
                                sDest[nDestLen] = 0x5c;
                                sDest[nDestLen + 1] = 0x78;
                                sDest[nDestLen + 2] = 0x31;
                                sDest[nDestLen + 3] = 0x34;
                                i += 4;
                                nDestLen += 4;
                                if (SlpDescTextUtils.IsControlChar(aSrc, i))
                                {
                                    for (int k = 0; k < 4; k++)
                                    {
                                        if (0x41 <= aSrc[i + k] && aSrc[i + k] <= 0x5a)             // 'A' ~ 'Z'
                                        {
                                            sDest[nDestLen + k] = (byte)(aSrc[i + k] + 0x20);
                                        }
                                        else
                                        {
                                            sDest[nDestLen + k] = aSrc[i + k];
                                        }
                                    }
                                    byte nFnt = (byte)SlpApp.theApp.theSetup.m_ScaleFontSettings.FindUni7Font(AsciiHex2Num(sDest, nDestLen + 2)).m_nAc4000Code;
                                    string reTemp = nFnt.ToString("x2");
                                    encoding.GetBytes(reTemp, 0, 2, chTemp, 0);
                                    sDest[nDestLen + 2] = chTemp[0];
                                    sDest[nDestLen + 3] = chTemp[1];
                                    i += 4;
                                    nDestLen += 4;
                                    continue;
                                }
                                else
                                {
                                    sDest[nDestLen] = 0x5c;

                                    sDest[nDestLen + 1] = 0x78;

                                    byte nCode;
                                    nCode = (byte)(aSrc[i] / 0x10);
                                    if (nCode < 10)
                                    {
                                        sDest[nDestLen + 2] = (byte)(0x30 + nCode);
                                    }
                                    else
                                    {
                                        sDest[nDestLen + 2] = (byte)(0x61 + nCode - 10);
                                    }
                                    nCode = (byte)(aSrc[i] % 0x10);
                                    if (nCode < 10)
                                    {
                                        sDest[nDestLen + 3] = (byte)(0x30 + nCode);
                                    }
                                    else
                                    {
                                        sDest[nDestLen + 3] = (byte)(0x61 + nCode - 10);
                                    }
                                    byte nFnt = (byte)SlpApp.theApp.theSetup.m_ScaleFontSettings.FindUni7Font(AsciiHex2Num(sDest, nDestLen + 2)).m_nAc4000Code;
                                    string reTemp = nFnt.ToString("x2");
                                    encoding.GetBytes(reTemp, 0, 2, chTemp, 0);
                                    sDest[nDestLen + 2] = chTemp[0];
                                    sDest[nDestLen + 3] = chTemp[1];
                                    i += 1;
                                    nDestLen += 4;
                                    continue;
                                }
                            }
                        }
                    }

                    sDest[nDestLen] = aSrc[i];
                    i += 1;
                    nDestLen += 1;
                }
            }

            if ((j < aSrc.Length) && (j > (nOffset + 3)))
            {
                sValue = Get1252String(sDest, nDestLen, encoding);
                nOffset = i + 1;
                return true;
            }
            else if ((j < aSrc.Length))
            {
                sValue = SlpDescTextUtils.GetScaleFontString(SlpDescTextUtils.GetDefaultFont(Setup.SlpDataTableId.PLU, 1));
                nOffset = i + 1;
                return true;
            }
            return false;
        }

        /// <summary>
        /// For Thailand, bytes 160..255 are removed. For every other country the array is copied
        /// unchanged.
        /// </summary>
        public static byte[] FilterDescByCountry(byte[] aDescription)
        {
            int desLen = aDescription.Length;
            int nLen = 0;
            int iPos = 0;
            byte[] retBytes = null;
            // Scratch array as large as the input; the filter can only make it shorter.
            byte[] tmpBytes = new byte[desLen];
            if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.Thailand)
            {
                while (iPos < desLen)
                {
                    // The upper bound is always true for a byte, so every byte from 160 (0xA0) up
                    // is dropped. Example: {0x41, 0xA1, 0x42} becomes {0x41, 0x42}.
                    if (aDescription[iPos] >= 160 && aDescription[iPos] <= 255)
                    {
                        iPos++;
                        continue;
                    }
                    tmpBytes[nLen] = aDescription[iPos];
                    nLen++;
                    iPos++;
                }
            }
            else
            {
                // Other countries get a copy, never the same array.
                Array.Copy(aDescription, 0, tmpBytes, 0, desLen);
                nLen = desLen;
            }

            retBytes = new byte[nLen];
            // Trimmed to the bytes kept.
            Array.Copy(tmpBytes, 0, retBytes, 0, nLen);

            return retBytes;
        }
        /// <summary>
        /// Splits at backslashes and regroups the pieces into strings that start with an escape.
        /// aCtrlCodeLen holds the escape bytes of each group, at 4 per escape. The array is sized
        /// to the number of pieces, so entries can stay null.
        /// </summary>
        public static string[] SplitDesc(string sDesc, out int[] aCtrlCodeLen)
        {
            char split = '\\';
            // The pieces after the first begin with the text that followed a backslash. A bare
            // escape such as "\x0d" leaves the piece "x0d", exactly 3 characters; a longer piece
            // is an escape followed by more text. Consecutive backslashes give empty pieces, which
            // are skipped.
            string[] arr = sDesc.Split(split);
            int arrLen = arr.Length;
            // Groups fill from index 0; unused trailing entries stay null with length 0.
            string[] desArr = new string[arrLen];
            aCtrlCodeLen = new int[arrLen];
            int n = 0;
            int k = 0;
            bool isSplit = false;
            for (int i = 0; i < arr.Length; i++)
            {
                if (i == 0)
                {
                    // Text before the first backslash is not an escape.
                    desArr[n] = arr[i];
                    continue;
                }
                if (arr[i].Length > 0)
                {
                    // Trace "ab\x0d\x05cd": the pieces are "ab", "x0d" and "x05cd". "ab" starts
                    // group 0. "x0d" is short and adds 4 escape bytes. "x05cd" is long: it is
                    // added, brings the count to 8, and closes the group. The result is group 0
                    // "ab\x0d\x05cd" with 8 escape bytes and null entries after it.
                    if (arr[i].Length > 3)
                    {
                        desArr[n] += "\\" + arr[i];
                        // Once a group already holds two escapes, the following short pieces are
                        // joined to it, and k counts how many still belong there.
                        if (aCtrlCodeLen[n] >= 8)
                        {
                            aCtrlCodeLen[n] += 4;
                            k = (aCtrlCodeLen[n] / 4) - 2;
                            isSplit = true;
                        }
                        else
                        {
                            // A long piece closes the group unless the group already held two
                            // escapes; n moves on to the next group.
                            aCtrlCodeLen[n] += 4;
                            n++;
                        }
                    }
                    else
                    {
                        // Inside a run started by the long-piece case, short pieces join the same
                        // group until k reaches 0.
                        if (isSplit == true)
                        {
                            aCtrlCodeLen[n] += 4;
                            desArr[n] += "\\" + arr[i];
                            k--;
                            if (k == 0)
                            {
                                n++;
                                isSplit = false;
                            }
                        }
                        else
                        {
                            // Outside such a run, another bare escape simply joins the current
                            // group.
                            desArr[n] += "\\" + arr[i];
                            aCtrlCodeLen[n] += 4;
                        }
                    }
                }
            }

            // Trace "\x0d\x05ab\x0d\x06cd": groups "\x0d\x05ab" and "\x0d\x06cd", each with 8
            // escape bytes, followed by three null entries.
            return desArr;
        }
        /// <summary>
        /// Thailand byte conversion. Each group is filtered with FilterDescByCountry, and a group
        /// whose bytes are no longer than its escape bytes (no text) is dropped.
        /// </summary>
        public static byte[] GetBytesThailand(Encoding encoding, string sValue)
        {
            byte[] retBytes;
            int totalLen = 0;
            int i = 0;
            int[] ctrlCodeLen = null;

            int iSrcLen = 0;
            string[] sSplit = SplitDesc(sValue, out ctrlCodeLen);
            // Counts the groups SplitDesc filled.
            for (i = 0; i < sSplit.Length; i++)
            {
                if (sSplit[i] != null)
                    iSrcLen++;
            }

            if (sSplit.Length == 1)
            {
                // No backslash at all: the whole text is encoded and filtered at once.
                retBytes = SlpConvert.FilterDescByCountry(encoding.GetBytes(sValue));
            }
            else if (iSrcLen == 1)
            {
                // A single group holds the whole text, so it is encoded and filtered without the
                // drop test.
                retBytes = SlpConvert.FilterDescByCountry(encoding.GetBytes(sSplit[0]));
            }
            else
            {
                for (i = 0; i < sSplit.Length; i++)
                {
                    if (sSplit[i] != null)
                    {
                        byte[] tmp = SlpConvert.FilterDescByCountry(encoding.GetBytes(sSplit[i]));
                        // A group is kept only if its filtered bytes outnumber its escape bytes.
                        // Example: "\x0d\x05" alone is 8 bytes with 8 escape bytes and is dropped;
                        // "\x0d\x05ab" is 10 bytes and is kept.
                        if (tmp.Length > ctrlCodeLen[i])
                        {
                            totalLen += tmp.Length;
                        }
                    }
                }
                // The first pass only sizes the result; the second pass encodes and filters each
                // group again and copies it.
                retBytes = new byte[totalLen];

                int rn = 0;
                for (i = 0; i < sSplit.Length; i++)
                {
                    if (sSplit[i] != null)
                    {
                        byte[] tmp = SlpConvert.FilterDescByCountry(encoding.GetBytes(sSplit[i]));
                        if (tmp.Length > ctrlCodeLen[i])
                        {
                            Array.Copy(tmp, 0, retBytes, rn, tmp.Length);
                            rn += tmp.Length;
                        }

                    }
                }
            }

            return retBytes;
        }
        /// <summary>
        /// Maps hiragana (0x3041..0x3093) and katakana (0x30a1..0x30f6) to fixed two-byte codes,
        /// and encodes everything else normally. Example: 0x3041 -&gt; C6 E7, 0x3059 -&gt; C7 40.
        /// It stops before a character that would reach the last byte of the length-byte buffer.
        /// </summary>
        public static byte[] WriteTWUnicode(string sValue, Encoding encoding, int length)
        {
            int desLen = sValue.Length;
            // Output scratch of length bytes; because of the stop test below, at most length - 1
            // of them are used.
            byte[] tmp = new byte[length];
            byte[] retUnicode;
            int unicodelen = 0;
            for (int i = 0; i < desLen; i++)
            {
                char cUnicode = sValue[i];
                if ((cUnicode >= 0x3041 && cUnicode <= 0x3093) || (cUnicode >= 0x30a1 && cUnicode <= 0x30f6))
                {
                    retUnicode = new byte[2];
                    int iIndex = 0;
                    // Trace: 0x3041 gives C6 E7, and 0x3058 gives C6 FE (0xe7 + 23).
                    if (cUnicode >= 0x3041 && cUnicode <= 0x3058)
                    {
                        iIndex = cUnicode - 0x3041;
                        retUnicode[0] = 0xc6;
                        retUnicode[1] = Convert.ToByte(0xe7 + iIndex);
                    }
                    else if (cUnicode > 0x3058 && cUnicode <= 0x3093)
                    {
                        // 0x3059 gives C7 40, up to 0x3093, which gives C7 7A (0x40 + 58).
                        iIndex = cUnicode - 0x3059;
                        retUnicode[0] = 0xc7;
                        retUnicode[1] = Convert.ToByte(0x40 + iIndex);
                    }
                    else if (cUnicode >= 0x30a1 && cUnicode <= 0x30a4)
                    {
                        iIndex = cUnicode - 0x30a1;
                        retUnicode[0] = 0xc7;
                        retUnicode[1] = Convert.ToByte(0x7B + iIndex);
                    }
                    else
                    {
                        iIndex = cUnicode - 0x30a5;
                        retUnicode[0] = 0xc7;
                        retUnicode[1] = Convert.ToByte(0xa1 + iIndex);
                    }

                }
                else
                {
                    retUnicode = encoding.GetBytes(cUnicode.ToString());
                }

                if (tmp.Length <= (unicodelen + retUnicode.Length))
                {
                    break;
                }
                foreach (byte by in retUnicode)
                {
                    tmp[unicodelen] = by;
                    unicodelen++;
                }
            }
            retUnicode = new byte[unicodelen];

            for (int i = 0; i < unicodelen; i++)
            {
                retUnicode[i] = tmp[i];
            }

            return retUnicode;
        }
        /// <summary>
        /// Maps five code points (0x2022, 0x2018, 0x2019, 0x20ac, 0xF008) to single bytes and
        /// encodes everything else normally. The result is copied into a buffer of at least `length` bytes.
        /// </summary>
        public static byte[] WriteGreeceCode(string sValue, Encoding encoding, int length)
        {
            int desLen = sValue.Length;
            byte[] tmp = new byte[Math.Max(length, encoding.GetMaxByteCount(desLen))];
            byte[] retUnicode;
            int unicodelen = 0;
            for (int i = 0; i < desLen; i++)
            {
                char cGreece = sValue[i];
                if (cGreece == 0x2022)
                {
                    retUnicode = new byte[1];
                    retUnicode[0] = 0xb7;
                }
                else if (cGreece == 0x2018)
                {
                    retUnicode = new byte[1];
                    retUnicode[0] = 0xa1;
                }
                else if (cGreece == 0x2019)
                {
                    retUnicode = new byte[1];
                    retUnicode[0] = 0xa2;
                }
                else if (cGreece == 0x20ac)
                {
                    retUnicode = new byte[1];
                    retUnicode[0] = 0xa4;
                }
                else if (cGreece == 0xF008)
                {
                    retUnicode = new byte[1];
                    retUnicode[0] = 0xb4;
                }
                else
                {
                    retUnicode = encoding.GetBytes(cGreece.ToString());
                }
                foreach (byte by in retUnicode)
                {
                    tmp[unicodelen] = by;
                    unicodelen++;
                }
            }
            retUnicode = new byte[unicodelen];

            for (int i = 0; i < unicodelen; i++)
            {
                retUnicode[i] = tmp[i];
            }

            return retUnicode;
        }
        /// <summary>
        /// Encodes a description for Sr2000. Escapes stay as 4-byte text, except that the font code
        /// after a \x0d or \x14 is mapped to the Sr2000 numbering. A mapped code starting with hex
        /// digit 0 or 1, or equal to 7f, stays as text; any other code is written as one raw byte.
        /// nLen counts scale characters, not bytes. bOverflow is set when input remains.
        /// </summary>
        public static bool WriteSr2000Description(Encoding encoding, byte[] aDest, ref int nOffset, string sValue, int nMaxLen, out bool bOverflow)
        {
            sValue.ToCharArray();
            int i, j, nAsciiHexNum;
            int nLen = 0;
            bOverflow = false;
            byte[] chFnt = new byte[2];

            byte[] aSrc;
            int nSrcLen = 0;
            if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.Thailand && SlpApp.theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "VEEFOOD")
            {
                aSrc = SlpConvert.GetBytesThailand(encoding, sValue);
            }
            else if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.Taiwan && SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(26))
            {
                aSrc = SlpConvert.WriteTWUnicode(sValue, encoding, nMaxLen);
            }
            else
            {
                aSrc = encoding.GetBytes(sValue);
            }
            nSrcLen = aSrc.Length;
            i = j = 0;
            while ((i < nSrcLen) && ((nLen + 1) <= nMaxLen))
            {
                // The i + 8 bound keeps a pair of escapes from being read past the end.
                if (((i + 8) < nSrcLen) && SlpDescTextUtils.IsControlChar(aSrc, i))
                {
                    nAsciiHexNum = AsciiHex2Num(aSrc, i + 2);
                    if (nAsciiHexNum == 0x0d)
                    {
                        for (int k = 0; k < 4; k++)
                        {
                            aDest[nOffset + j + k] = aSrc[i + k];
                        }
                        i += 4;
                        j += 4;
                        byte nFnt = SlpApp.theApp.theSetup.m_ScaleFontSettings.GetSr2000FontCode(AsciiHex2Num(aSrc, i + 2));
                        string reTemp = nFnt.ToString("x2");
                        encoding.GetBytes(reTemp, 0, 2, chFnt, 0);
                        // The mapped code is written back into aSrc, so the text check below sees
                        // the new digits.
                        aSrc[i + 2] = chFnt[0];
                        aSrc[i + 3] = chFnt[1];
                        if (aSrc[i + 2] == 0x30 || aSrc[i + 2] == 0x31 || (aSrc[i + 2] == 0x37 && (aSrc[i + 3] == 0x46 || aSrc[i + 3] == 0x66)))
                        {
                            for (int k = 0; k < 4; k++)
                            {
                                aDest[nOffset + j + k] = aSrc[i + k];
                            }
                            i += 4;
                            j += 4;
                        }
                        else
                        {
                            aDest[nOffset + j] = AsciiHex2Num(aSrc, i + 2);
                            i += 4;
                            j++;
                        }

                        // A font pair counts as 2 scale characters whatever its byte length.
                        nLen += 2;
                    }
                    else if (nAsciiHexNum == 0x14)
                    {
                        for (int k = 0; k < 4; k++)
                        {
                            aDest[nOffset + j + k] = aSrc[i + k];
                        }
                        i += 4;
                        j += 4;
                        byte nFnt = SlpApp.theApp.theSetup.m_ScaleFontSettings.GetSr2000FontCode(AsciiHex2Num(aSrc, i + 2));
                        string reTemp = nFnt.ToString("x2");
                        encoding.GetBytes(reTemp, 0, 2, chFnt, 0);
                        aSrc[i + 2] = chFnt[0];
                        aSrc[i + 3] = chFnt[1];
                        if (aSrc[i + 2] == 0x30 || aSrc[i + 2] == 0x31 || (aSrc[i + 2] == 0x37 && (aSrc[i + 3] == 0x46 || aSrc[i + 3] == 0x66)))
                        {
                            for (int k = 0; k < 4; k++)
                            {
                                aDest[nOffset + j + k] = aSrc[i + k];
                            }
                            i += 4;
                            j += 4;
                        }
                        else
                        {
                            aDest[nOffset + j] = AsciiHex2Num(aSrc, i + 2);
                            i += 4;
                            j++;
                        }
                        nLen += 2;
                    }
                    else
                    {
                        for (int k = 0; k < 4; k++)
                        {
                            aDest[nOffset + j + k] = aSrc[i + k];
                        }
                        i += 4;
                        j += 4;
                        nLen++;
                    }
                }
                else if (SlpDescTextUtils.ChLen(aSrc[i]) == 2)
                {
                    aDest[nOffset + j] = aSrc[i];
                    aDest[nOffset + j + 1] = aSrc[i + 1];
                    i += 2;
                    j += 2;
                    nLen += 2;
                }
                else
                {
                    aDest[nOffset + j] = aSrc[i];
                    i += 1;
                    j += 1;
                    nLen++;
                }
            }
            nOffset += j;
            if (i < nSrcLen)
            {
                bOverflow = true;
            }
            return true;
        }

        /// <summary>
        /// Like WriteSr2000Description, but the loop stops one character earlier and double-byte
        /// characters get no special handling.
        /// </summary>
        public static bool WriteSr2000Description2(Encoding encoding, byte[] aDest, ref int nOffset, string sValue, int nMaxLen, out bool bOverflow)
        {
            sValue.ToCharArray();
            int i, j, nAsciiHexNum;
            int nLen = 0;
            bOverflow = false;
            byte[] chFnt = new byte[2];

            byte[] aSrc;


            int nSrcLen = 0;
            if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.Thailand && SlpApp.theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "VEEFOOD")
            {
                aSrc = SlpConvert.GetBytesThailand(encoding, sValue);
            }
            else if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.Taiwan && SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(26))
            {
                aSrc = SlpConvert.WriteTWUnicode(sValue, encoding, nMaxLen);
            }
            else
            {
                aSrc = encoding.GetBytes(sValue);
            }
            nSrcLen = aSrc.Length;
            i = j = 0;
            while ((i < nSrcLen) && ((nLen + 1) < nMaxLen))
            {
                if (((i + 8) < nSrcLen) && SlpDescTextUtils.IsControlChar(aSrc, i))
                {
                    nAsciiHexNum = AsciiHex2Num(aSrc, i + 2);
                    if (nAsciiHexNum == 0x0d)
                    {
                        for (int k = 0; k < 4; k++)
                        {
                            aDest[nOffset + j + k] = aSrc[i + k];
                        }
                        i += 4;
                        j += 4;
                        byte nFnt = SlpApp.theApp.theSetup.m_ScaleFontSettings.GetSr2000FontCode(AsciiHex2Num(aSrc, i + 2));
                        string reTemp = nFnt.ToString("x2");
                        encoding.GetBytes(reTemp, 0, 2, chFnt, 0);
                        aSrc[i + 2] = chFnt[0];
                        aSrc[i + 3] = chFnt[1];
                        if (aSrc[i + 2] == 0x30 || aSrc[i + 2] == 0x31 || (aSrc[i + 2] == 0x37 && (aSrc[i + 3] == 0x46 || aSrc[i + 3] == 0x66)))
                        {
                            for (int k = 0; k < 4; k++)
                            {
                                aDest[nOffset + j + k] = aSrc[i + k];
                            }
                            i += 4;
                            j += 4;
                        }
                        else
                        {
                            aDest[nOffset + j] = AsciiHex2Num(aSrc, i + 2);
                            i += 4;
                            j++;
                        }

                        nLen += 2;
                    }
                    else if (nAsciiHexNum == 0x14)
                    {
                        for (int k = 0; k < 4; k++)
                        {
                            aDest[nOffset + j + k] = aSrc[i + k];
                        }
                        i += 4;
                        j += 4;
                        byte nFnt = SlpApp.theApp.theSetup.m_ScaleFontSettings.GetSr2000FontCode(AsciiHex2Num(aSrc, i + 2));
                        string reTemp = nFnt.ToString("x2");
                        encoding.GetBytes(reTemp, 0, 2, chFnt, 0);
                        aSrc[i + 2] = chFnt[0];
                        aSrc[i + 3] = chFnt[1];
                        if (aSrc[i + 2] == 0x30 || aSrc[i + 2] == 0x31 || (aSrc[i + 2] == 0x37 && (aSrc[i + 3] == 0x46 || aSrc[i + 3] == 0x66)))
                        {
                            for (int k = 0; k < 4; k++)
                            {
                                aDest[nOffset + j + k] = aSrc[i + k];
                            }
                            i += 4;
                            j += 4;
                        }
                        else
                        {
                            aDest[nOffset + j] = AsciiHex2Num(aSrc, i + 2);
                            i += 4;
                            j++;
                        }
                        nLen += 2;
                    }
                    else
                    {
                        for (int k = 0; k < 4; k++)
                        {
                            aDest[nOffset + j + k] = aSrc[i + k];
                        }
                        i += 4;
                        j += 4;
                        nLen++;
                    }
                }
                else
                {
                    aDest[nOffset + j] = aSrc[i];
                    i += 1;
                    j += 1;
                    nLen++;
                }
            }
            nOffset += j;
            if (i < nSrcLen)
            {
                bOverflow = true;
            }
            return true;
        }
        /// <summary>
        /// Wpl5000 version. It uses the Wpl5000 font map and allows nLen to reach nMaxLen exactly.
        /// </summary>
        public static bool WriteWPL5000Description(Encoding encoding, byte[] aDest, ref int nOffset, string sValue, int nMaxLen, out bool bOverflow)
        {
            sValue.ToCharArray();
            int i, j, nAsciiHexNum;
            int nLen = 0;
            bOverflow = false;
            byte[] chFnt = new byte[2];

            byte[] aSrc;
            int nSrcLen = 0;
            if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.Thailand && SlpApp.theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "VEEFOOD")
            {
                aSrc = SlpConvert.GetBytesThailand(encoding, sValue);
            }
            else
            {
                aSrc = encoding.GetBytes(sValue);
            }
            nSrcLen = aSrc.Length;
            i = j = 0;
            while ((i < nSrcLen) && (nLen < nMaxLen))
            {
                if (((i + 8) < nSrcLen) && SlpDescTextUtils.IsControlChar(aSrc, i))
                {
                    nAsciiHexNum = AsciiHex2Num(aSrc, i + 2);
                    if (nAsciiHexNum == 0x0d)
                    {
                        for (int k = 0; k < 4; k++)
                        {
                            aDest[nOffset + j + k] = aSrc[i + k];
                        }
                        i += 4;
                        j += 4;
                        byte nFnt = SlpApp.theApp.theSetup.m_ScaleFontSettings.GetWpl5000FontCode(AsciiHex2Num(aSrc, i + 2));
                        string reTemp = nFnt.ToString("x2");
                        encoding.GetBytes(reTemp, 0, 2, chFnt, 0);
                        aSrc[i + 2] = chFnt[0];
                        aSrc[i + 3] = chFnt[1];
                        if (aSrc[i + 2] == 0x30 || aSrc[i + 2] == 0x31 || (aSrc[i + 2] == 0x37 && (aSrc[i + 3] == 0x46 || aSrc[i + 3] == 0x66)))
                        {
                            for (int k = 0; k < 4; k++)
                            {
                                aDest[nOffset + j + k] = aSrc[i + k];
                            }
                            i += 4;
                            j += 4;
                        }
                        else
                        {
                            aDest[nOffset + j] = AsciiHex2Num(aSrc, i + 2);
                            i += 4;
                            j++;
                        }

                        nLen += 2;
                    }
                    else if (nAsciiHexNum == 0x14)
                    {
                        for (int k = 0; k < 4; k++)
                        {
                            aDest[nOffset + j + k] = aSrc[i + k];
                        }
                        i += 4;
                        j += 4;
                        byte nFnt = SlpApp.theApp.theSetup.m_ScaleFontSettings.GetWpl5000FontCode(AsciiHex2Num(aSrc, i + 2));
                        string reTemp = nFnt.ToString("x2");
                        encoding.GetBytes(reTemp, 0, 2, chFnt, 0);
                        aSrc[i + 2] = chFnt[0];
                        aSrc[i + 3] = chFnt[1];
                        if (aSrc[i + 2] == 0x30 || aSrc[i + 2] == 0x31 || (aSrc[i + 2] == 0x37 && (aSrc[i + 3] == 0x46 || aSrc[i + 3] == 0x66)))
                        {
                            for (int k = 0; k < 4; k++)
                            {
                                aDest[nOffset + j + k] = aSrc[i + k];
                            }
                            i += 4;
                            j += 4;
                        }
                        else
                        {
                            aDest[nOffset + j] = AsciiHex2Num(aSrc, i + 2);
                            i += 4;
                            j++;
                        }
                        nLen += 2;
                    }
                    else
                    {
                        for (int k = 0; k < 4; k++)
                        {
                            aDest[nOffset + j + k] = aSrc[i + k];
                        }
                        i += 4;
                        j += 4;
                        nLen++;
                    }
                }
                else if (SlpDescTextUtils.ChLen(aSrc[i]) == 2)
                {
                    aDest[nOffset + j] = aSrc[i];
                    aDest[nOffset + j + 1] = aSrc[i + 1];
                    i += 2;
                    j += 2;
                    nLen += 2;
                }
                else
                {
                    aDest[nOffset + j] = aSrc[i];
                    i += 1;
                    j += 1;
                    nLen++;
                }
            }
            nOffset += j;
            if (i < nSrcLen)
            {
                bOverflow = true;
            }
            return true;
        }
        /// <summary>
        /// Uni7 version. Greece with code page 28597 goes through WriteGreeceCode.
        /// </summary>
        public static bool WriteUni7Description(Encoding encoding, byte[] aDest, ref int nOffset, string sValue, int nMaxLen, out bool bOverflow)
        {
            sValue.ToCharArray();
            int i, j, nAsciiHexNum;
            int nLen = 0;
            bOverflow = false;
            byte[] chFnt = new byte[2];

            byte[] aSrc;
            int nSrcLen = 0;
            if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.Thailand && SlpApp.theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "VEEFOOD")
            {
                aSrc = SlpConvert.GetBytesThailand(encoding, sValue);
            }
            else if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.Greece && encoding.CodePage == 28597)
            {
                aSrc = SlpConvert.WriteGreeceCode(sValue, encoding, nMaxLen);
            }
            else if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.Taiwan && SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(26))
            {
                aSrc = SlpConvert.WriteTWUnicode(sValue, encoding, nMaxLen);
            }
            else
            {
                aSrc = encoding.GetBytes(sValue);
            }
            nSrcLen = aSrc.Length;
            i = j = 0;
            while ((i < nSrcLen) && ((nLen + 1) <= nMaxLen))
            {
                if (((i + 8) < nSrcLen) && SlpDescTextUtils.IsControlChar(aSrc, i))
                {
                    nAsciiHexNum = AsciiHex2Num(aSrc, i + 2);
                    if (nAsciiHexNum == 0x0d)
                    {
                        for (int k = 0; k < 4; k++)
                        {
                            aDest[nOffset + j + k] = aSrc[i + k];
                        }
                        i += 4;
                        j += 4;
                        byte nFnt = SlpApp.theApp.theSetup.m_ScaleFontSettings.GetUni7FontCode(AsciiHex2Num(aSrc, i + 2));
                        string reTemp = nFnt.ToString("x2");
                        encoding.GetBytes(reTemp, 0, 2, chFnt, 0);
                        aSrc[i + 2] = chFnt[0];
                        aSrc[i + 3] = chFnt[1];
                        if (aSrc[i + 2] == 0x30 || aSrc[i + 2] == 0x31 || (aSrc[i + 2] == 0x37 && (aSrc[i + 3] == 0x46 || aSrc[i + 3] == 0x66)))
                        {
                            for (int k = 0; k < 4; k++)
                            {
                                aDest[nOffset + j + k] = aSrc[i + k];
                            }
                            i += 4;
                            j += 4;
                        }
                        else
                        {
                            aDest[nOffset + j] = AsciiHex2Num(aSrc, i + 2);
                            i += 4;
                            j++;
                        }

                        nLen += 2;
                    }
                    else if (nAsciiHexNum == 0x14)
                    {
                        for (int k = 0; k < 4; k++)
                        {
                            aDest[nOffset + j + k] = aSrc[i + k];
                        }
                        i += 4;
                        j += 4;
                        byte nFnt = SlpApp.theApp.theSetup.m_ScaleFontSettings.GetUni7FontCode(AsciiHex2Num(aSrc, i + 2));
                        string reTemp = nFnt.ToString("x2");
                        encoding.GetBytes(reTemp, 0, 2, chFnt, 0);
                        aSrc[i + 2] = chFnt[0];
                        aSrc[i + 3] = chFnt[1];
                        if (aSrc[i + 2] == 0x30 || aSrc[i + 2] == 0x31 || (aSrc[i + 2] == 0x37 && (aSrc[i + 3] == 0x46 || aSrc[i + 3] == 0x66)))
                        {
                            for (int k = 0; k < 4; k++)
                            {
                                aDest[nOffset + j + k] = aSrc[i + k];
                            }
                            i += 4;
                            j += 4;
                        }
                        else
                        {
                            aDest[nOffset + j] = AsciiHex2Num(aSrc, i + 2);
                            i += 4;
                            j++;
                        }
                        nLen += 2;
                    }
                    else
                    {
                        for (int k = 0; k < 4; k++)
                        {
                            aDest[nOffset + j + k] = aSrc[i + k];
                        }
                        i += 4;
                        j += 4;
                        nLen++;
                    }
                }
                else if (SlpDescTextUtils.ChLen(aSrc[i]) == 2)
                {
                    // With setting 36, a lead byte of 224 or more takes 3 bytes and other lead
                    // bytes take 2. The write stops rather than split a sequence at the limit.
                    if (SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(36)) //Spanish G/S 3.19
                    {
                        if (aSrc[i] >= 224)
                        {
                            if (nMaxLen < (nLen + 3))
                            {
                                break;
                            }
                            else
                            {
                                aDest[nOffset + j] = aSrc[i];
                                aDest[nOffset + j + 1] = aSrc[i + 1];
                                aDest[nOffset + j + 2] = aSrc[i + 2];
                                i += 3;
                                j += 3;
                                nLen += 3;
                            }
                        }
                        else
                        {
                            if (nMaxLen < (nLen + 2))
                            {
                                break;
                            }
                            else
                            {
                                aDest[nOffset + j] = aSrc[i];
                                aDest[nOffset + j + 1] = aSrc[i + 1];
                                i += 2;
                                j += 2;
                                nLen += 2;
                            }
                        }
                    }
                    else
                    {
                        aDest[nOffset + j] = aSrc[i];
                        aDest[nOffset + j + 1] = aSrc[i + 1];
                        i += 2;
                        j += 2;
                        nLen += 2;
                    }
                }
                else
                {
                    if (SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(36)) //Spanish G/S 3.19
                    {
                        if (aSrc[i] >= 224)
                        {
                            if (nMaxLen < (nLen + 3))
                            {
                                break;
                            }
                            else
                            {
                                aDest[nOffset + j] = aSrc[i];
                                aDest[nOffset + j + 1] = aSrc[i + 1];
                                aDest[nOffset + j + 2] = aSrc[i + 2];
                                i += 3;
                                j += 3;
                                nLen += 3;
                            }
                        }
                        else if (aSrc[i] >= 128)
                        {
                            if (nMaxLen < (nLen + 2))
                            {
                                break;
                            }
                            else
                            {
                                aDest[nOffset + j] = aSrc[i];
                                aDest[nOffset + j + 1] = aSrc[i + 1];
                                i += 2;
                                j += 2;
                                nLen += 2;
                            }
                        }
                        else
                        {
                            aDest[nOffset + j] = aSrc[i];
                            i += 1;
                            j += 1;
                            nLen++;
                        }
                    }
                    else
                    {
                        aDest[nOffset + j] = aSrc[i];
                        i += 1;
                        j += 1;
                        nLen++;
                    }
                }
            }
            nOffset += j;
            if (i < nSrcLen)
            {
                bOverflow = true;
            }
            return true;
        }

        /// <summary>
        /// Uni7 version without double-byte handling, and without the Greece path.
        /// </summary>
        public static bool WriteUni7Description2(Encoding encoding, byte[] aDest, ref int nOffset, string sValue, int nMaxLen, out bool bOverflow)
        {
            sValue.ToCharArray();
            int i, j, nAsciiHexNum;
            int nLen = 0;
            bOverflow = false;
            byte[] chFnt = new byte[2];

            byte[] aSrc;
            int nSrcLen = 0;
            if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.Thailand && SlpApp.theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "VEEFOOD")
            {
                aSrc = SlpConvert.GetBytesThailand(encoding, sValue);
            }
            else if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.Taiwan && SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(26))
            {
                aSrc = SlpConvert.WriteTWUnicode(sValue, encoding, nMaxLen);
            }
            else
            {
                aSrc = encoding.GetBytes(sValue);
            }
            nSrcLen = aSrc.Length;
            i = j = 0;
            while ((i < nSrcLen) && ((nLen + 1) <= nMaxLen))
            {
                if (((i + 8) < nSrcLen) && SlpDescTextUtils.IsControlChar(aSrc, i))
                {
                    nAsciiHexNum = AsciiHex2Num(aSrc, i + 2);
                    if (nAsciiHexNum == 0x0d)
                    {
                        for (int k = 0; k < 4; k++)
                        {
                            aDest[nOffset + j + k] = aSrc[i + k];
                        }
                        i += 4;
                        j += 4;
                        byte nFnt = SlpApp.theApp.theSetup.m_ScaleFontSettings.GetUni7FontCode(AsciiHex2Num(aSrc, i + 2));
                        string reTemp = nFnt.ToString("x2");
                        encoding.GetBytes(reTemp, 0, 2, chFnt, 0);
                        aSrc[i + 2] = chFnt[0];
                        aSrc[i + 3] = chFnt[1];
                        if (aSrc[i + 2] == 0x30 || aSrc[i + 2] == 0x31 || (aSrc[i + 2] == 0x37 && (aSrc[i + 3] == 0x46 || aSrc[i + 3] == 0x66)))
                        {
                            for (int k = 0; k < 4; k++)
                            {
                                aDest[nOffset + j + k] = aSrc[i + k];
                            }
                            i += 4;
                            j += 4;
                        }
                        else
                        {
                            aDest[nOffset + j] = AsciiHex2Num(aSrc, i + 2);
                            i += 4;
                            j++;
                        }

                        nLen += 2;
                    }
                    else if (nAsciiHexNum == 0x14)
                    {
                        for (int k = 0; k < 4; k++)
                        {
                            aDest[nOffset + j + k] = aSrc[i + k];
                        }
                        i += 4;
                        j += 4;
                        byte nFnt = SlpApp.theApp.theSetup.m_ScaleFontSettings.GetUni7FontCode(AsciiHex2Num(aSrc, i + 2));
                        string reTemp = nFnt.ToString("x2");
                        encoding.GetBytes(reTemp, 0, 2, chFnt, 0);
                        aSrc[i + 2] = chFnt[0];
                        aSrc[i + 3] = chFnt[1];
                        if (aSrc[i + 2] == 0x30 || aSrc[i + 2] == 0x31 || (aSrc[i + 2] == 0x37 && (aSrc[i + 3] == 0x46 || aSrc[i + 3] == 0x66)))
                        {
                            for (int k = 0; k < 4; k++)
                            {
                                aDest[nOffset + j + k] = aSrc[i + k];
                            }
                            i += 4;
                            j += 4;
                        }
                        else
                        {
                            aDest[nOffset + j] = AsciiHex2Num(aSrc, i + 2);
                            i += 4;
                            j++;
                        }
                        nLen += 2;
                    }
                    else
                    {
                        for (int k = 0; k < 4; k++)
                        {
                            aDest[nOffset + j + k] = aSrc[i + k];
                        }
                        i += 4;
                        j += 4;
                        nLen++;
                    }
                }
                else
                {
                    aDest[nOffset + j] = aSrc[i];
                    i += 1;
                    j += 1;
                    nLen++;
                }
            }
            nOffset += j;
            if (i < nSrcLen)
            {
                bOverflow = true;
            }
            return true;
        }
        ///////////////////////////////////////////////////////////////////////////
        // API
        // Write Description
        //
        // Input :
        // byte[] aDest;	-- Destination array
        // int nOffset;		-- The destination array offset
        // string sValue;	-- The source description
        // int nMaxLen;		-- The maximum destination description length
        // Output :
        // bool bOverflow;	-- True if the string did not fit into the destination
        // Note :
        //
        ///////////////////////////////////////////////////////////////////////////
        public static bool WriteAc4000Description(Encoding encoding, byte[] aDest, ref int nOffset, string sValue, int nMaxLen, out bool bOverflow)
        {
            sValue.ToCharArray();
            int i, j, nAsciiHexNum;
            int nLen = 0;
            bOverflow = false;

            byte[] aSrc;
            if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.Taiwan && SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(26))
            {
                aSrc = SlpConvert.WriteTWUnicode(sValue, encoding, nMaxLen);
            }
            else
            {
                aSrc = encoding.GetBytes(sValue);
            }
            int nSrcLen = aSrc.Length;
            i = j = 0;
            while ((i < nSrcLen) && ((nLen + 1) < nMaxLen))
            {
                if (((i + 8) < nSrcLen) && SlpDescTextUtils.IsControlChar(aSrc, i))
                {
                    nAsciiHexNum = AsciiHex2Num(aSrc, i + 2);
                    if (nAsciiHexNum == 0x0d)
                    {
                        for (int k = 0; k < 4; k++)
                        {
                            aDest[nOffset + j + k] = aSrc[i + k];
                        }
                        i += 4;
                        j += 4;
                        // The code sits 4 bytes past the \x0d escape, and its first hex digit
                        // selects text or raw output.
                        if (aSrc[i + 2] == 0x30 || aSrc[i + 2] == 0x31 || (aSrc[i + 2] == 0x37 && (aSrc[i + 3] == 0x46 || aSrc[i + 3] == 0x66)))
                        {
                            for (int k = 0; k < 4; k++)
                            {
                                aDest[nOffset + j + k] = aSrc[i + k];
                            }
                            i += 4;
                            j += 4;
                        }
                        else if (aSrc[i + 2] == 0x41 || aSrc[i + 2] == 0x61)
                        {
                            aSrc[i + 2] = 0x30;
                            for (int k = 0; k < 4; k++)
                            {
                                aDest[nOffset + j + k] = aSrc[i + k];
                            }
                            i += 4;
                            j += 4;
                        }

                        else if (aSrc[i + 2] == 0x41 || aSrc[i + 2] == 0x61 || aSrc[i + 2] == 0x42 || aSrc[i + 2] == 0x62)
                        {
                            aDest[nOffset + j] = (byte)(AsciiHex2Num(aSrc, i + 2) + 0x40);
                            i += 4;
                            j += 1;
                        }
                        else
                        {
                            aDest[nOffset + j] = AsciiHex2Num(aSrc, i + 2);
                            i += 4;
                            j++;
                        }
                        nLen += 2;
                    }
                    else if (nAsciiHexNum == 0x14)
                    {
                        for (int k = 0; k < 4; k++)
                        {
                            aDest[nOffset + j + k] = aSrc[i + k];
                        }
                        i += 4;
                        j += 4;
                        if (aSrc[i + 2] == 0x30 || aSrc[i + 2] == 0x31 || (aSrc[i + 2] == 0x37 && (aSrc[i + 3] == 0x46 || aSrc[i + 3] == 0x66)))
                        {
                            for (int k = 0; k < 4; k++)
                            {
                                aDest[nOffset + j + k] = aSrc[i + k];
                            }
                            i += 4;
                            j += 4;
                        }
                        else if (aSrc[i + 2] == 0x41 || aSrc[i + 2] == 0x61)
                        {
                            aSrc[i + 2] = 0x30;
                            for (int k = 0; k < 4; k++)
                            {
                                aDest[nOffset + j + k] = aSrc[i + k];
                            }
                            i += 4;
                            j += 4;
                        }
                        else if (aSrc[i + 2] == 0x41 || aSrc[i + 2] == 0x61 || aSrc[i + 2] == 0x42 || aSrc[i + 2] == 0x62)
                        {
                            aDest[nOffset + j] = (byte)(AsciiHex2Num(aSrc, i + 2) + 0x40);
                            i += 4;
                            j += 1;
                        }
                        else
                        {
                            aDest[nOffset + j] = AsciiHex2Num(aSrc, i + 2);
                            i += 4;
                            j++;
                        }
                        nLen += 2;
                    }
                    else if (nAsciiHexNum == 0x16 || nAsciiHexNum == 0x17)
                    {
                        i += 12;
                    }
                    else
                    {
                        for (int k = 0; k < 4; k++)
                        {
                            aDest[nOffset + j + k] = aSrc[i + k];
                        }
                        i += 4;
                        j += 4;
                        nLen++;
                    }
                }
                else if (SlpDescTextUtils.ChLen(aSrc[i]) == 2)
                {
                    aDest[nOffset + j] = aSrc[i];
                    aDest[nOffset + j + 1] = aSrc[i + 1];
                    i += 2;
                    j += 2;
                    nLen += 2;
                }
                else
                {
                    aDest[nOffset + j] = aSrc[i];
                    i += 1;
                    j += 1;
                    nLen++;
                }
            }
            nOffset += j;
            if (i < nSrcLen)
            {
                bOverflow = true;
            }
            return true;
        }

        /// <summary>
        /// Ac4000 version without double-byte handling.
        /// </summary>
        public static bool WriteAc4000Description2(Encoding encoding, byte[] aDest, ref int nOffset, string sValue, int nMaxLen, out bool bOverflow)
        {
            sValue.ToCharArray();
            int i, j, nAsciiHexNum;
            int nLen = 0;
            bOverflow = false;

            byte[] aSrc;
            if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.Taiwan && SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(26))
            {
                aSrc = SlpConvert.WriteTWUnicode(sValue, encoding, nMaxLen);
            }
            else
            {
                aSrc = encoding.GetBytes(sValue);
            }
            int nSrcLen = aSrc.Length;
            i = j = 0;
            while ((i < nSrcLen) && ((nLen + 1) < nMaxLen))
            {
                if (((i + 8) < nSrcLen) && SlpDescTextUtils.IsControlChar(aSrc, i))
                {
                    nAsciiHexNum = AsciiHex2Num(aSrc, i + 2);
                    if (nAsciiHexNum == 0x0d)
                    {
                        for (int k = 0; k < 4; k++)
                        {
                            aDest[nOffset + j + k] = aSrc[i + k];
                        }
                        i += 4;
                        j += 4;
                        if (aSrc[i + 2] == 0x30 || aSrc[i + 2] == 0x31 || (aSrc[i + 2] == 0x37 && (aSrc[i + 3] == 0x46 || aSrc[i + 3] == 0x66)))
                        {
                            for (int k = 0; k < 4; k++)
                            {
                                aDest[nOffset + j + k] = aSrc[i + k];
                            }
                            i += 4;
                            j += 4;
                        }
                        else if (aSrc[i + 2] == 0x41 || aSrc[i + 2] == 0x61)
                        {
                            aSrc[i + 2] = 0x30;
                            for (int k = 0; k < 4; k++)
                            {
                                aDest[nOffset + j + k] = aSrc[i + k];
                            }
                            i += 4;
                            j += 4;
                        }

                        else if (aSrc[i + 2] == 0x41 || aSrc[i + 2] == 0x61 || aSrc[i + 2] == 0x42 || aSrc[i + 2] == 0x62)
                        {
                            aDest[nOffset + j] = (byte)(AsciiHex2Num(aSrc, i + 2) + 0x40);
                            i += 4;
                            j += 1;
                        }
                        else
                        {
                            aDest[nOffset + j] = AsciiHex2Num(aSrc, i + 2);
                            i += 4;
                            j++;
                        }
                        nLen += 2;
                    }
                    else if (nAsciiHexNum == 0x14)
                    {
                        for (int k = 0; k < 4; k++)
                        {
                            aDest[nOffset + j + k] = aSrc[i + k];
                        }
                        i += 4;
                        j += 4;
                        if (aSrc[i + 2] == 0x30 || aSrc[i + 2] == 0x31 || (aSrc[i + 2] == 0x37 && (aSrc[i + 3] == 0x46 || aSrc[i + 3] == 0x66)))
                        {
                            for (int k = 0; k < 4; k++)
                            {
                                aDest[nOffset + j + k] = aSrc[i + k];
                            }
                            i += 4;
                            j += 4;
                        }
                        else if (aSrc[i + 2] == 0x41 || aSrc[i + 2] == 0x61)
                        {
                            aSrc[i + 2] = 0x30;
                            for (int k = 0; k < 4; k++)
                            {
                                aDest[nOffset + j + k] = aSrc[i + k];
                            }
                            i += 4;
                            j += 4;
                        }
                        else if (aSrc[i + 2] == 0x41 || aSrc[i + 2] == 0x61 || aSrc[i + 2] == 0x42 || aSrc[i + 2] == 0x62)
                        {
                            aDest[nOffset + j] = (byte)(AsciiHex2Num(aSrc, i + 2) + 0x40);
                            i += 4;
                            j += 1;
                        }
                        else
                        {
                            aDest[nOffset + j] = AsciiHex2Num(aSrc, i + 2);
                            i += 4;
                            j++;
                        }
                        nLen += 2;
                    }
                    else if (nAsciiHexNum == 0x16 || nAsciiHexNum == 0x17)
                    {
                        i += 12;
                    }
                    else
                    {
                        for (int k = 0; k < 4; k++)
                        {
                            aDest[nOffset + j + k] = aSrc[i + k];
                        }
                        i += 4;
                        j += 4;
                        nLen++;
                    }
                }
                else
                {
                    aDest[nOffset + j] = aSrc[i];
                    i += 1;
                    j += 1;
                    nLen++;
                }
            }
            nOffset += j;
            if (i < nSrcLen)
            {
                bOverflow = true;
            }
            return true;
        }

        /// <summary>
        /// Net4 version. It uses the Uni7 font map, and also has the Greece and Taiwan byte paths.
        /// </summary>
        public static bool WriteNet4Description(Encoding encoding, byte[] aDest, ref int nOffset, string sValue, int nMaxLen, out bool bOverflow)
        {
            sValue.ToCharArray();
            int i, j, nAsciiHexNum;
            int nLen = 0;
            bOverflow = false;
            byte[] chFnt = new byte[2];

            byte[] aSrc;
            int nSrcLen = 0;
            if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.Thailand && SlpApp.theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "VEEFOOD")
            {
                aSrc = SlpConvert.GetBytesThailand(encoding, sValue);
            }
            else if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.Greece && encoding.CodePage == 28597)
            {
                aSrc = SlpConvert.WriteGreeceCode(sValue, encoding, nMaxLen);
            }
            else if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.Taiwan && SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(26))
            {
                aSrc = SlpConvert.WriteTWUnicode(sValue, encoding, nMaxLen);
            }
            else
            {
                aSrc = encoding.GetBytes(sValue);
            }
            nSrcLen = aSrc.Length;
            i = j = 0;
            while ((i < nSrcLen) && ((nLen + 1) <= nMaxLen))
            {
                if (((i + 8) < nSrcLen) && SlpDescTextUtils.IsControlChar(aSrc, i))
                {
                    nAsciiHexNum = AsciiHex2Num(aSrc, i + 2);
                    if (nAsciiHexNum == 0x0d)
                    {
                        for (int k = 0; k < 4; k++)
                        {
                            aDest[nOffset + j + k] = aSrc[i + k];
                        }
                        i += 4;
                        j += 4;
                        byte nFnt = SlpApp.theApp.theSetup.m_ScaleFontSettings.GetUni7FontCode(AsciiHex2Num(aSrc, i + 2));
                        string reTemp = nFnt.ToString("x2");
                        encoding.GetBytes(reTemp, 0, 2, chFnt, 0);
                        aSrc[i + 2] = chFnt[0];
                        aSrc[i + 3] = chFnt[1];
                        if (aSrc[i + 2] == 0x30 || aSrc[i + 2] == 0x31 || (aSrc[i + 2] == 0x37 && (aSrc[i + 3] == 0x46 || aSrc[i + 3] == 0x66)))
                        {
                            for (int k = 0; k < 4; k++)
                            {
                                aDest[nOffset + j + k] = aSrc[i + k];
                            }
                            i += 4;
                            j += 4;
                        }
                        else
                        {
                            aDest[nOffset + j] = AsciiHex2Num(aSrc, i + 2);
                            i += 4;
                            j++;
                        }

                        nLen += 2;
                    }
                    else if (nAsciiHexNum == 0x14)
                    {
                        for (int k = 0; k < 4; k++)
                        {
                            aDest[nOffset + j + k] = aSrc[i + k];
                        }
                        i += 4;
                        j += 4;
                        byte nFnt = SlpApp.theApp.theSetup.m_ScaleFontSettings.GetUni7FontCode(AsciiHex2Num(aSrc, i + 2));
                        string reTemp = nFnt.ToString("x2");
                        encoding.GetBytes(reTemp, 0, 2, chFnt, 0);
                        aSrc[i + 2] = chFnt[0];
                        aSrc[i + 3] = chFnt[1];
                        if (aSrc[i + 2] == 0x30 || aSrc[i + 2] == 0x31 || (aSrc[i + 2] == 0x37 && (aSrc[i + 3] == 0x46 || aSrc[i + 3] == 0x66)))
                        {
                            for (int k = 0; k < 4; k++)
                            {
                                aDest[nOffset + j + k] = aSrc[i + k];
                            }
                            i += 4;
                            j += 4;
                        }
                        else
                        {
                            aDest[nOffset + j] = AsciiHex2Num(aSrc, i + 2);
                            i += 4;
                            j++;
                        }
                        nLen += 2;
                    }
                    else
                    {
                        for (int k = 0; k < 4; k++)
                        {
                            aDest[nOffset + j + k] = aSrc[i + k];
                        }
                        i += 4;
                        j += 4;
                        nLen++;
                    }
                }
                else if (SlpDescTextUtils.ChLen(aSrc[i]) == 2)
                {
                    if (SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(36)) //Spanish G/S 3.19
                    {
                        if (aSrc[i] >= 224)
                        {
                            if (nMaxLen < (nLen + 3))
                            {
                                break;
                            }
                            else
                            {
                                aDest[nOffset + j] = aSrc[i];
                                aDest[nOffset + j + 1] = aSrc[i + 1];
                                aDest[nOffset + j + 2] = aSrc[i + 2];
                                i += 3;
                                j += 3;
                                nLen += 3;
                            }

                        }
                        else
                        {
                            if (nMaxLen < (nLen + 2))
                            {
                                break;
                            }
                            else
                            {
                                aDest[nOffset + j] = aSrc[i];
                                aDest[nOffset + j + 1] = aSrc[i + 1];
                                i += 2;
                                j += 2;
                                nLen += 2;
                            }
                        }
                    }
                    else
                    {
                        aDest[nOffset + j] = aSrc[i];
                        aDest[nOffset + j + 1] = aSrc[i + 1];
                        i += 2;
                        j += 2;
                        nLen += 2;
                    }
                }
                else
                {
                    if (SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(36)) //Spanish G/S 3.19
                    {
                        if (aSrc[i] >= 224)
                        {
                            if (nMaxLen < (nLen + 3))
                            {
                                break;
                            }
                            else
                            {
                                aDest[nOffset + j] = aSrc[i];
                                aDest[nOffset + j + 1] = aSrc[i + 1];
                                aDest[nOffset + j + 2] = aSrc[i + 2];
                                i += 3;
                                j += 3;
                                nLen += 3;
                            }
                        }
                        else if (aSrc[i] >= 128)
                        {
                            if (nMaxLen < (nLen + 2))
                            {
                                break;
                            }
                            else
                            {
                                aDest[nOffset + j] = aSrc[i];
                                aDest[nOffset + j + 1] = aSrc[i + 1];
                                i += 2;
                                j += 2;
                                nLen += 2;
                            }
                        }
                        else
                        {
                            aDest[nOffset + j] = aSrc[i];
                            i += 1;
                            j += 1;
                            nLen++;
                        }
                    }
                    else
                    {
                        aDest[nOffset + j] = aSrc[i];
                        i += 1;
                        j += 1;
                        nLen++;
                    }
                }
            }
            nOffset += j;
            if (i < nSrcLen)
            {
                bOverflow = true;
            }
            return true;
        }
        /// <summary>
        /// Reads a 2-byte little-endian length, then up to that many bytes (stopping at NUL), as
        /// backslash-x text. After the length, nOffset is not moved any further.
        /// </summary>
        public static bool ReadAstraXtDescription(Encoding encoding, byte[] aSrc, ref int nOffset, out string sValue)
        {
            int i, j;
            string s;

            int nLen = As2Num(aSrc, ref nOffset);   // Increase nOffset by 2.

            if (nLen > aSrc.Length - nOffset)
            {
                sValue = "";
                return false;
            }
            byte[] sDest = new byte[10 + (nLen * 4)];
            byte[] ch = new byte[4];
            j = 0;
            for (i = 0; ((i < nLen) && (aSrc[nOffset + i] != 0)); i++)
            {
                // A 0x0d byte plus the next byte becomes two escapes, with the font mapped from
                // AstraXt to Ac4000. A 0x0d as the last byte is dropped.
                if (aSrc[nOffset + i] == 0x0d)      // 0x0d == Font Control
                {
                    if (i + 1 < nLen)
                    {
                        sDest[j + 0] = 0x5c;
                        sDest[j + 1] = 0x78;
                        sDest[j + 2] = 0x30;
                        sDest[j + 3] = 0x64;
                        j += 4;
                        i++;
                        byte nFnt = (byte)SlpApp.theApp.theSetup.m_ScaleFontSettings.FindAstraXtFont(aSrc[nOffset + i]).m_nAc4000Code;
                        s = nFnt.ToString("x2");
                        encoding.GetBytes(s, 0, 2, ch, 0);
                        sDest[j + 0] = 0x5c;
                        sDest[j + 1] = 0x78;
                        sDest[j + 2] = ch[0];
                        sDest[j + 3] = ch[1];
                        j += 4;
                    }
                    else
                    {
                        i++;
                    }
                }
                else if (aSrc[nOffset + i] < 32)
                {
                    s = aSrc[nOffset + i].ToString("x2");
                    encoding.GetBytes(s, 0, 2, ch, 0);
                    sDest[j + 0] = 0x5c;
                    sDest[j + 1] = 0x78;
                    sDest[j + 2] = ch[0];
                    sDest[j + 3] = ch[1];
                    j += 4;
                }
                else
                {
                    sDest[j] = aSrc[nOffset + i];
                    j++;
                }
            }

            char[] chDescription = new char[encoding.GetCharCount(sDest, 0, j)];
            encoding.GetChars(sDest, 0, j, chDescription, 0);
            sValue = new string(chDescription);

            return true;
        }
        /// <summary>
        /// Fixed-length field: the text stops at the first NUL, and nOffset advances by the full
        /// nLen. A field past the end of the buffer gives "" and false.
        /// </summary>
        public static bool ReadAstraXtField(Encoding encoding, byte[] aSrc, ref int nOffset, int nLen, out string sValue)
        {
            if (nLen > aSrc.Length - nOffset)
            {
                sValue = "";
                return false;
            }

            int i, j;
            byte[] sDest = new byte[nLen + 1];
            j = 0;
            for (i = 0; ((i < nLen) && (aSrc[nOffset + i] != 0)); i++)
            {
                sDest[j] = aSrc[nOffset + i];
                j++;
            }

            char[] chDescription = new char[encoding.GetCharCount(sDest, 0, j)];
            encoding.GetChars(sDest, 0, j, chDescription, 0);
            sValue = new string(chDescription);
            nOffset += nLen;

            return true;
        }

        /// <summary>
        /// Uses the encoding of the configured country.
        /// </summary>
        public static string GetFullChar(string sValue)
        {
            Encoding encoding = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
            return GetFullChar(sValue, encoding);
        }

        /// <summary>
        /// Converts single-byte characters to their double-byte (full-width) forms for code pages
        /// 936, 950 and 949. Example: in 936, 'A' (0x41) -&gt; A3 C1. Escapes are copied unchanged,
        /// either 8 characters for a pair or 4 for a single escape. Any exception returns the input
        /// unchanged.
        /// </summary>
        public static string GetFullChar(string sValue, Encoding encoding)
        {
            try
            {
                string s = "";
                int nOffset = 0;
                while (nOffset < sValue.Length)
                {
                    if (nOffset <= (sValue.Length - 2) && sValue.Substring(nOffset, 2) == "\\x")
                    {
                        if (nOffset <= sValue.Length - 6 && sValue.Substring(nOffset + 4, 2) == "\\x")
                        {
                            s += sValue.Substring(nOffset, 8);
                            nOffset += 8;
                        }
                        else
                        {
                            s += sValue.Substring(nOffset, 4);
                            nOffset += 4;
                        }
                    }
                    else
                    {
                        string sDesc = sValue.Substring(nOffset, 1);
                        byte[] btFull = encoding.GetBytes(sDesc);
                        if (btFull.Length > 1)
                        {
                            s += encoding.GetString(btFull);
                        }
                        else
                        {
                            if (encoding.CodePage == 936)
                            {
                                byte[] byt = new byte[2];
                                byt[0] = 0xa3;
                                byt[1] = (byte)(btFull[0] + 0x80);
                                if (btFull[0] == 0x20)
                                {
                                    byt[0] = 0xa1;
                                    byt[1] = 0xa1;
                                }
                                s += encoding.GetString(byt);
                            }
                            else if (encoding.CodePage == 950)
                            {
                                if (btFull[0] == 0x20)
                                    s += "\u3000";
                                else if (btFull[0] > 0x20 && btFull[0] < 0x7f && encoding.GetBytes(((char)(btFull[0] + 0xFEE0)).ToString()).Length == 2)
                                    s += ((char)(btFull[0] + 0xFEE0)).ToString();
                                else
                                    s += sDesc;
                            }

                            if (encoding.CodePage == 949)
                            {
                                byte[] byt = new byte[2];
                                // In 949 a space maps to A1 A1. Other characters take lead byte A3
                                // and add 0x80.
                                if (btFull[0] == 0x20)
                                {
                                    byt[0] = 0xa1;
                                    byt[1] = (byte)(btFull[0] + 0x81);
                                }
                                else
                                {
                                    byt[0] = 0xa3;
                                    byt[1] = (byte)(btFull[0] + 0x80);
                                }

                                s += encoding.GetString(byt);
                            }
                        }
                        nOffset++;
                    }
                }

                return s;
            }
            catch
            {
                return sValue;
            }
        }


        ///////////////////////////////////////////////////////////////////////////
        // API
        // Write Description
        //
        // Input :
        // byte[] aDest;	-- Destination array
        // int nOffset;		-- The destination array offset
        // string sValue;	-- The source description
        // int nMaxLen;		-- The maximum destination description length
        // Output :
        // bool bOverflow;	-- True if the string did not fit into the destination
        // Note :
        //
        ///////////////////////////////////////////////////////////////////////////
        public static bool WriteAstraXtFldTtlDescription(Encoding encoding, byte[] aDest, ref int nOffset, string sValue, int nMaxLen, out bool bOverflow, Setup.SlpScaleModel nModel)
        {
            int i;
            int nLenPt = nOffset;
            byte nAsciiHexNum;
            bool isOutOfBuffer = false;
            bOverflow = false;

            byte[] aSrc;
            if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.Taiwan && SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(26))
            {
                aSrc = SlpConvert.WriteTWUnicode(sValue, encoding, nMaxLen);
            }
            else
            {
                aSrc = encoding.GetBytes(sValue);
            }
            int nSrcLen = aSrc.Length;

            int nTempMaxLen = nMaxLen;
            if ((nTempMaxLen % 2) == 1)
            {
                nTempMaxLen--;
            }
            nTempMaxLen--;

            // The 2 length bytes are reserved now and filled in at the end, once the size is
            // known.
            nOffset += 2;   // 2 bytes for descLen

            i = 0;
            while ((isOutOfBuffer == false) && (i < nSrcLen) && ((nOffset + SlpDescTextUtils.ChLen(aSrc[i]) - nLenPt) <= nTempMaxLen))
            {
                if (SlpDescTextUtils.IsControlChar(aSrc, i))
                {
                    nAsciiHexNum = AsciiHex2Num(aSrc, i + 2);
                    i += 4;
                    if (nAsciiHexNum == 0x0d)                   // Font Control
                    {
                        // A font change needs 2 bytes. If they do not fit, the loop ends without a
                        // partial code.
                        if (nOffset + 2 - nLenPt < (nTempMaxLen))
                        {
                            aDest[nOffset] = nAsciiHexNum;      // 0x0d == Font Control
                            nOffset += 1;
                            if (SlpDescTextUtils.IsControlChar(aSrc, i))
                            {
                                aDest[nOffset] = SlpApp.theApp.theSetup.m_ScaleFontSettings.GetAstraXtFontCode(AsciiHex2Num(aSrc, i + 2));
                                i += 4;
                            }
                            else
                            {
                                aDest[nOffset] = SlpApp.theApp.theSetup.m_ScaleFontSettings.GetAstraXtFontCode(aSrc[i]);
                                i += 1;
                            }
                            nOffset += 1;
                        }
                        else
                        {
                            isOutOfBuffer = true;
                        }
                    }

                    else if (nAsciiHexNum == 0x14)                   // Free Character
                    {
                        if (SlpDescTextUtils.IsControlChar(aSrc, i))
                        {
                            i += 4;
                        }
                        else
                        {
                            i += 1;
                        }
                    }

                    else if (nAsciiHexNum == 0x16 || nAsciiHexNum == 0x17)                   // Free Character
                    {
                        if (SlpDescTextUtils.IsControlChar(aSrc, i))
                        {
                            i += 4;
                        }
                        else
                        {
                            i += 1;
                        }

                        if (SlpDescTextUtils.IsControlChar(aSrc, i))
                        {
                            i += 4;
                        }
                        else
                        {
                            i += 1;
                        }
                    }
                    else if (nAsciiHexNum != 0x15)
                    {
                        aDest[nOffset] = nAsciiHexNum;
                        nOffset += 1;
                    }

                }
                else if (SlpDescTextUtils.ChLen(aSrc[i]) == 2)
                {
                    aDest[nOffset] = aSrc[i];
                    aDest[nOffset + 1] = aSrc[i + 1];
                    nOffset += 2;
                    i += 2;
                }
                else
                {
                    aDest[nOffset] = aSrc[i];
                    nOffset += 1;
                    i += 1;
                }
            }
            if (i < nSrcLen)
            {
                bOverflow = true;
            }

            aDest[nOffset] = 0;

            int nDescLen = nOffset - (nLenPt + 2);

            // The data length must be even, so one pad 0 is added when needed.
            if (((nOffset - nLenPt) % 2) == 1) // restriction that data length should be even.
            {
                nOffset += 1;
                aDest[nOffset] = 0;
            }

            // The title area is 46 bytes, or 54 for BC4000 in Thailand. The zero padding is
            // written past nOffset, but nOffset is not advanced over it.
            int nMaxFldBufferSize = 46;
            // Country variation logic
            // For Thailand, BC4000 get length 3 digit
            if ((SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.Thailand) && (nModel == Setup.SlpScaleModel.BC4000))
            {
                nMaxFldBufferSize = 54;
            }

            if (nSrcLen < nMaxFldBufferSize)
            {
                for (int k = 1; k <= nMaxFldBufferSize - nSrcLen; k++)    // as default length of field title
                {
                    aDest[nOffset + k] = 0;
                }
            }

            // BC4000 in Thailand stores the computed length. All other cases store the fixed 46.
            if ((SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.Thailand) && (nModel == Setup.SlpScaleModel.BC4000))
            {
                Num2As(aDest, nDescLen, nLenPt);
            }
            else
            {
                Num2As(aDest, 46, nLenPt);
            }

            return true;
        }
        ///////////////////////////////////////////////////////////////////////////
        // API
        // Write Description
        //
        // Input :
        // byte[] aDest;	-- Destination array
        // int nOffset;		-- The destination array offset
        // string sValue;	-- The source description
        // int nMaxLen;		-- The maximum destination description length
        // Output :
        // bool bOverflow;	-- True if the string did not fit into the destination
        // Note :
        //
        ///////////////////////////////////////////////////////////////////////////
        public static bool WriteAstraXtDescription(Encoding encoding, byte[] aDest, ref int nOffset, string sValue, int nMaxLen, out bool bOverflow)
        {
            int i;
            int nLenPt = nOffset;
            byte nAsciiHexNum;
            int nLastFontCode = -1;
            bool isOutOfBuffer = false;
            bOverflow = false;

            byte[] aSrc;
            if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.Taiwan && SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(26))
            {
                aSrc = SlpConvert.WriteTWUnicode(sValue, encoding, nMaxLen);
            }
            else
            {
                aSrc = encoding.GetBytes(sValue);
            }

            int nSrcLen = aSrc.Length;

            int nTempMaxLen = nMaxLen;
            if ((nTempMaxLen % 2) == 1)
            {
                nTempMaxLen--;
            }
            nTempMaxLen--;

            nOffset += 2;   // 2 bytes for descLen

            i = 0;
            while ((isOutOfBuffer == false) && (i < nSrcLen) && ((nOffset + SlpDescTextUtils.ChLen(aSrc[i]) - nLenPt) <= nTempMaxLen))
            {
                if (SlpDescTextUtils.IsControlChar(aSrc, i))
                {
                    nAsciiHexNum = AsciiHex2Num(aSrc, i + 2);
                    i += 4;
                    if (nAsciiHexNum == 0x0d)                   // Font Control
                    {
                        if (nOffset + 2 - nLenPt < (nTempMaxLen))
                        {
                            aDest[nOffset] = nAsciiHexNum;      // 0x0d == Font Control
                            nOffset += 1;
                            if (SlpDescTextUtils.IsControlChar(aSrc, i))
                            {
                                aDest[nOffset] = SlpApp.theApp.theSetup.m_ScaleFontSettings.GetAstraXtFontCode(AsciiHex2Num(aSrc, i + 2));
                                i += 4;
                            }
                            else
                            {
                                aDest[nOffset] = SlpApp.theApp.theSetup.m_ScaleFontSettings.GetAstraXtFontCode(aSrc[i]);
                                i += 1;
                            }
                            // The last font is remembered for the Baltic rule below.
                            nLastFontCode = aDest[nOffset];
                            nOffset += 1;
                        }
                        else
                        {
                            isOutOfBuffer = true;
                        }
                    }

                    else if (nAsciiHexNum == 0x14)                   // Free Character
                    {
                        if (SlpDescTextUtils.IsControlChar(aSrc, i))
                        {
                            i += 4;
                        }
                        else
                        {
                            i += 1;
                        }
                    }

                    else if (nAsciiHexNum == 0x16 || nAsciiHexNum == 0x17)                   // Free Character
                    {
                        if (SlpDescTextUtils.IsControlChar(aSrc, i))
                        {
                            i += 4;
                        }
                        else
                        {
                            i += 1;
                        }

                        if (SlpDescTextUtils.IsControlChar(aSrc, i))
                        {
                            i += 4;
                        }
                        else
                        {
                            i += 1;
                        }
                    }

                    else if (nAsciiHexNum != 0x15 && !(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.Baltic &&
                        nLastFontCode == 1 && nAsciiHexNum == 7))
                    {
                        aDest[nOffset] = nAsciiHexNum;
                        nOffset += 1;
                    }

                }
                else if (SlpDescTextUtils.ChLen(aSrc[i]) == 2)
                {
                    aDest[nOffset] = aSrc[i];
                    aDest[nOffset + 1] = aSrc[i + 1];
                    nOffset += 2;
                    i += 2;
                }
                else
                {
                    aDest[nOffset] = aSrc[i];
                    nOffset += 1;
                    i += 1;
                }
            }
            if (i < nSrcLen)
            {
                bOverflow = true;
            }

            aDest[nOffset] = 0;
            if (((nOffset - nLenPt) % 2) == 1) // restriction that data length should be even.
            {
                nOffset += 1;
                aDest[nOffset] = 0;
            }
            Num2As(aDest, nOffset - (nLenPt + 2), nLenPt);

            return true;
        }

        ///////////////////////////////////////////////////////////////////////////
        // API
        // Write Field String
        //
        // Input :
        // byte[] aDest;	-- Destination array
        // int nOffset;		-- The destination array offset
        // string sValue;	-- The source string
        // int nMaxLen;		-- The maximum destination string length
        // Output :
        // bool bOverflow;	-- True if the string did not fit into the destination
        // Note :
        //
        ///////////////////////////////////////////////////////////////////////////
        public static bool WriteAstraXtField(Encoding encoding, byte[] aDest, ref int nOffset, string sValue, int nMaxLen, out bool bOverflow)
        {
            bOverflow = false;

            if (nMaxLen > aDest.Length - nOffset)
            {
                bOverflow = true;
            }

            if (nMaxLen >= sValue.Length)
            {
                encoding.GetBytes(sValue, 0, sValue.Length, aDest, nOffset);
            }
            else
            {
                encoding.GetBytes(sValue, 0, nMaxLen, aDest, nOffset);
            }
            nOffset += nMaxLen;

            return true;
        }

        /// <summary>
        /// BC4000 layout, the same as AstraXt, except that only the first font change is written
        /// and later ones are skipped. Escapes other than 0x0d, 0x14, 0x16 and 0x17 are dropped.
        /// </summary>
        public static bool WriteBc4000Description(Encoding encoding, byte[] aDest, ref int nOffset, string sValue, int nMaxLen, out bool bOverflow)
        {
            int i;
            int nLenPt = nOffset;
            byte nAsciiHexNum;
            bool isOutOfBuffer = false, isRBtFnt = true;
            bOverflow = false;

            byte[] aSrc;
            if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == Setup.SlpCountryVersion.Taiwan && SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(26))
            {
                aSrc = SlpConvert.WriteTWUnicode(sValue, encoding, nMaxLen);
            }
            else
            {
                aSrc = encoding.GetBytes(sValue);
            }
            int nSrcLen = aSrc.Length;
            int nTempMaxLen = nMaxLen;
            if ((nTempMaxLen % 2) == 1)
            {
                nTempMaxLen--;
            }
            nTempMaxLen--;
            nOffset += 2;   // 2 bytes for descLen

            i = 0;
            while ((isOutOfBuffer == false) && (i < nSrcLen) && ((nOffset + SlpDescTextUtils.ChLen(aSrc[i]) - nLenPt) <= nTempMaxLen))
            {
                if (SlpDescTextUtils.IsControlChar(aSrc, i))
                {
                    nAsciiHexNum = AsciiHex2Num(aSrc, i + 2);
                    i += 4;
                    if (nAsciiHexNum == 0x0d)                   // Font Control
                    {
                        if (!isRBtFnt)
                        {
                            if (SlpDescTextUtils.IsControlChar(aSrc, i))
                            {
                                i += 4;
                            }
                            else
                            {
                                i += 1;
                            }
                            continue;
                        }
                        if (nOffset + 2 - nLenPt < (nTempMaxLen))
                        {
                            aDest[nOffset] = nAsciiHexNum;      // 0x0d == Font Control
                            nOffset += 1;
                            if (SlpDescTextUtils.IsControlChar(aSrc, i))
                            {
                                aDest[nOffset] = SlpApp.theApp.theSetup.m_ScaleFontSettings.GetAstraXtFontCode(AsciiHex2Num(aSrc, i + 2));
                                i += 4;
                            }
                            else
                            {
                                aDest[nOffset] = SlpApp.theApp.theSetup.m_ScaleFontSettings.GetAstraXtFontCode(aSrc[i]);
                                i += 1;
                            }
                            nOffset += 1;
                            isRBtFnt = false;
                        }
                        else
                        {
                            isOutOfBuffer = true;
                        }
                    }

                    else if (nAsciiHexNum == 0x14)                   // Free Character
                    {
                        if (SlpDescTextUtils.IsControlChar(aSrc, i))
                        {
                            i += 4;
                        }
                        else
                        {
                            i += 1;
                        }
                    }

                    else if (nAsciiHexNum == 0x16 || nAsciiHexNum == 0x17)                   // Free Character
                    {
                        if (SlpDescTextUtils.IsControlChar(aSrc, i))
                        {
                            i += 4;
                        }
                        else
                        {
                            i += 1;
                        }

                        if (SlpDescTextUtils.IsControlChar(aSrc, i))
                        {
                            i += 4;
                        }
                        else
                        {
                            i += 1;
                        }
                    }

                }
                else if (SlpDescTextUtils.ChLen(aSrc[i]) == 2)
                {
                    aDest[nOffset] = aSrc[i];
                    aDest[nOffset + 1] = aSrc[i + 1];
                    nOffset += 2;
                    i += 2;
                }
                else
                {
                    aDest[nOffset] = aSrc[i];
                    nOffset += 1;
                    i += 1;
                }
            }
            if (i < nSrcLen)
            {
                bOverflow = true;
            }

            aDest[nOffset] = 0;
            if (((nOffset - nLenPt) % 2) == 1) // restriction that data length should be even.
            {
                nOffset += 1;
                aDest[nOffset] = 0;
            }
            Num2As(aDest, nOffset - (nLenPt + 2), nLenPt);

            return true;
        }
        ///////////////////////////////////////////////////////////////////////////
        // API
        // ReadIdEnqDescription
        //
        // Input :
        // byte[] aSrc;			-- Source array
        // int nOffset;			-- The source array offset
        // int nLen;			-- The maximum source string length
        // Output :
        // string sValue;		-- The destination description
        // Note :
        //
        ///////////////////////////////////////////////////////////////////////////
        public static bool ReadIdEnqDescription(Encoding encoding, byte[] aSrc, ref int nOffset, int nLen, out string sValue)
        {
            int i, j;
            byte[] sDest = new byte[10 + (nLen * 4)];
            byte[] chTemp = new byte[4];
            byte nTempFntCode = 0;

            j = 0;
            for (i = 0; ((i < nLen) && (aSrc[nOffset + i] != 0)); i++)
            {
                if (aSrc[nOffset + i] == 0x1B)    // 'ESC'
                {
                    if ((aSrc[nOffset + i + 1] == 0x43) || (aSrc[nOffset + i + 1] == 0x44))
                    {
                        // An ESC sequence without its 3 bytes in range is skipped.
                        if (i + 3 <= nLen)
                        {
                            if (aSrc[nOffset + i + 1] == 0x43)
                            {
                                sDest[j + 0] = 0x5c;
                                sDest[j + 1] = 0x78;
                                sDest[j + 2] = 0x30;
                                sDest[j + 3] = 0x64;
                                j += 4;
                            }
                            i += 2;
                            if (aSrc[nOffset + i - 1] == 0x43)
                            {
                                nTempFntCode = (byte)SlpApp.theApp.theSetup.m_ScaleFontSettings.FindIdEnqFont(aSrc[nOffset + i]).m_nAc4000Code;
                            }
                            else
                            {
                                nTempFntCode = SlpApp.theApp.theSetup.m_ScaleFontSettings.FindIdEnqFontTypeCode(aSrc[nOffset + i]);
                            }




                            string reTemp = nTempFntCode.ToString("x2");
                            encoding.GetBytes(reTemp, 0, 2, chTemp, 0);
                            sDest[j + 0] = 0x5c;
                            sDest[j + 1] = 0x78;
                            sDest[j + 2] = chTemp[0];
                            sDest[j + 3] = chTemp[1];
                            j += 4;

                            continue;
                        }
                        else
                        {
                            i += 3;
                            continue;
                        }
                    }
                }
                sDest[j] = aSrc[nOffset + i];
                j++;
            }

            char[] chDescription = new char[encoding.GetCharCount(sDest, 0, j)];
            encoding.GetChars(sDest, 0, j, chDescription, 0);
            sValue = new string(chDescription);

            return true;
        }

        ///////////////////////////////////////////////////////////////////////////
        // API
        // Write Description
        //
        // Input :
        // byte[] aDest;	-- Destination array
        // int nOffset;		-- The destination array offset
        // string sValue;	-- The source description
        // int nMaxLen;		-- The maximum destination description length
        // Output :
        // bool bOverflow;	-- True if the string did not fit into the destination
        // Note :
        //
        ///////////////////////////////////////////////////////////////////////////
        public static bool WriteIdEnqDescription(Encoding encoding, byte[] aDest, ref int nOffset, string sValue, int nMaxLen, out bool bOverflow)
        {
            int i = 0;
            int nLenPt = nOffset;
            byte nAsciiHexNum;
            bool isOutOfBuffer = false;
            bOverflow = false;

            byte[] aSrc = encoding.GetBytes(sValue);
            while ((isOutOfBuffer == false) && (i < aSrc.Length) && ((nOffset + SlpDescTextUtils.ChLen(aSrc[i]) - nLenPt) <= nMaxLen))
            {
                if (SlpDescTextUtils.IsControlChar(aSrc, i))
                {
                    nAsciiHexNum = AsciiHex2Num(aSrc, i + 2);
                    i += 4;
                    if (nAsciiHexNum == 0x0d)                   // Font Control
                    {
                        if (SlpDescTextUtils.IsControlChar(aSrc, i))
                        {
                            nAsciiHexNum = AsciiHex2Num(aSrc, i + 2);
                            i += 4;
                        }
                        else
                        {
                            nAsciiHexNum = aSrc[i];
                            i += 1;
                        }
                        if ((nOffset - nLenPt + 3) < nMaxLen)
                        {
                            aDest[nOffset] = 0x1b;  // 'ESC'
                            aDest[nOffset + 1] = 0x43;      // 'C'
                            aDest[nOffset + 2] = SlpApp.theApp.theSetup.m_ScaleFontSettings.GetIdEnqFontCode(nAsciiHexNum);
                            nOffset += 3;
                        }
                        else
                        {
                            isOutOfBuffer = true;
                        }
                    }

                    else if (nAsciiHexNum == 0x14)                   // Free Character
                    {
                        if (SlpDescTextUtils.IsControlChar(aSrc, i))
                        {
                            i += 4;
                        }
                        else
                        {
                            i += 1;
                        }
                    }

                    else if (nAsciiHexNum == 0x16 || nAsciiHexNum == 0x17)                   // Free Character
                    {
                        if (SlpDescTextUtils.IsControlChar(aSrc, i))
                        {
                            i += 4;
                        }
                        else
                        {
                            i += 1;
                        }

                        if (SlpDescTextUtils.IsControlChar(aSrc, i))
                        {
                            i += 4;
                        }
                        else
                        {
                            i += 1;
                        }
                    }
                    else
                    {
                        byte nTempFntCode = SlpApp.theApp.theSetup.m_ScaleFontSettings.GetIdEnqFontTypeCode(nAsciiHexNum);
                        if (nTempFntCode != 0)
                        {
                            if ((nOffset - nLenPt + 3) < nMaxLen)
                            {
                                aDest[nOffset] = 0x1b;      // 'ESC'
                                aDest[nOffset + 1] = 0x44;  // 'D'
                                aDest[nOffset + 2] = nTempFntCode;
                                nOffset += 3;
                            }
                            else
                            {
                                isOutOfBuffer = true;
                            }
                        }
                    }
                }
                else if (SlpDescTextUtils.ChLen(aSrc[i]) == 2)
                {
                    aDest[nOffset] = aSrc[i];
                    aDest[nOffset + 1] = aSrc[i + 1];
                    nOffset += 2;
                    i += 2;
                }
                else
                {
                    aDest[nOffset] = aSrc[i];
                    nOffset += 1;
                    i += 1;
                }
            }
            if (i < aSrc.Length)
            {
                bOverflow = true;
            }

            return true;
        }

        /// <summary>
        /// Counts each 4-byte escape as one unit and each other byte as one.
        /// </summary>
        public static int EmzScaleDataLength(Encoding encoding, string sValue)
        {
            int i;
            int nDestLen = 0;
            byte[] aSrc = encoding.GetBytes(sValue);

            i = 0;
            while (i < aSrc.Length)
            {
                if (SlpDescTextUtils.IsControlChar(aSrc, i))
                {
                    i += 4;
                }
                else
                {
                    i += 1;
                }
                nDestLen++;
            }
            return nDestLen;
        }
        /// <summary>
        /// Scale length of a description. An escape pair costs 3 on the listed models and 2
        /// elsewhere. A single escape costs 3 on AC3000 and MSCU4 and 1 elsewhere.
        /// </summary>
        public static int GetScaleDescTextLength(Encoding encoding, string sDescText, Setup.SlpScaleModel scaleModel)
        {
            int nLen = 0;
            byte[] aSrc = encoding.GetBytes(sDescText);

            int i = 0;
            while (i < aSrc.Length)
            {
                if (SlpDescTextUtils.IsControlChar(aSrc, i))
                {
                    i += 4;
                    if (SlpDescTextUtils.IsControlChar(aSrc, i))
                    {
                        i += 4;
                        switch (scaleModel)
                        {
                            case Setup.SlpScaleModel.AC3000:
                            case Setup.SlpScaleModel.MSCU4:
                            case Setup.SlpScaleModel.WMAI:
                            case Setup.SlpScaleModel.UNI9:
                            case Setup.SlpScaleModel.UNI8:
                            case Setup.SlpScaleModel.UNI10:
                            case Setup.SlpScaleModel.WMMICRO:
                                nLen += 3;
                                break;
                            default:
                                nLen += 2;
                                break;
                        }
                    }
                    else
                    {
                        switch (scaleModel)
                        {
                            case Setup.SlpScaleModel.AC3000:
                            case Setup.SlpScaleModel.MSCU4:
                                nLen += 3;
                                break;
                            default:
                                nLen += 1;
                                break;
                        }
                    }
                }
                else
                {
                    i += 1;
                    nLen++;
                }
            }
            return nLen;
        }

        /// <summary>
        /// Converts ASCII symbols, digits and letters to full-width Big5 characters. This happens
        /// only for Taiwan, HongKong or the "CHINESE" customer, and only when setting 0x1b is on.
        /// An error leaves ss unchanged.
        /// </summary>
        public static void ConvertToBig5(ref string ss)
        {
            if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion != Setup.SlpCountryVersion.Taiwan &&
                SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion != Setup.SlpCountryVersion.HongKong &&
                SlpApp.theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper() != "CHINESE")
                return;
            if (!SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(0x1b))
                return;

            string str = "";
            if (ss == "")
                return;

            byte[] bytes = new byte[2];

            byte[,] big5Sym1 = { 
                   {0xa1, 0x49},   // Symble ' !'
                   {0xa1, 0xb2},   // Symbol '"'
                   {0xa1, 0xad},   // Symbol '#'
                   {0xa2, 0x43},   // Symbol '$'
                   {0xa1, 0xc1},   // Symbol '%'
                   {0xa1, 0xae},   // Symbol '&'
                   {0xa1, 0x41},   // Symbol '''
                   {0xa1, 0x7d},   // Symbol '('
                   {0xa1, 0x7e},   // Symbol ')'
                   {0xa1, 0xaf},   // Symbol '*'
                   {0xa1, 0xcf},   // Symbol '+'
                   {0xa1, 0x4d},   // Symbol ','
                   {0xa1, 0xdf},   // Symbol '-'
                   {0xa1, 0x4f},   // Symbol '.'
                   {0xa2, 0x41}    // Symbol '/'
                                  };

            byte[,] big5Sym2 = { 
                     {0xa1, 0x52},   // Symbol ':'
                     {0xa1, 0x51},   // Symbol ';'
                     {0xa1, 0xd5},   // Symbol '<'
                     {0xa1, 0xd7},   // Symbol '='
                     {0xa1, 0xd6},   // Symbol '>'
                     {0xa1, 0x48},   // Symbol '?'
                                  };
            byte[,] big5Sym3 = { 
                     {0xa1, 0xa3},   // Symbol '@'
                     {0xa2, 0x42},   // Symbol '['
                     {0xa1, 0xa4},   // Symbol '\'
                     {0xa1, 0x73},   // Symbol ']'
                     {0xa1, 0x5a},   // Symbol '_'
                     {0xa1, 0x42},   // Symbol '`'
                                  };
            byte[,] big5Sym4 = { 
                     {0xa1, 0xa1},   // Symbol '{'
                     {0xa1, 0x57},   // Symbol '|'
                     {0xa1, 0xa2},   // Symbol '}'
                     {0xa1, 0xe3},   // Symbol '~'
                                  };
            byte[,] big5Sym5 = { 
                     {0xa2, 0xaf},   // Symbol '0'
                     {0xa2, 0xb0},   // Symbol '1'
                     {0xa2, 0xb1},   // Symbol '2'
                     {0xa2, 0xb2},   // Symbol '3'
                     {0xa2, 0xb3},   // Symbol '4'
                     {0xa2, 0xb4},   // Symbol '5'
                     {0xa2, 0xb5},   // Symbol '6'
                     {0xa2, 0xb6},   // Symbol '7'
                     {0xa2, 0xb7},   // Symbol '8'
                     {0xa2, 0xb8},   // Symbol '9'
                                  };

            try
            {
                Encoding bg = Encoding.GetEncoding(950);
                int icount = ss.Length;
                for (int i = 0; i < icount; ++i)
                {
                    string t;
                    char c = ss[i];
                    t = new string(c, 1);
                    if (c > 32 && c <= 47) //!－／ 				
                    {
                        bytes[0] = big5Sym1[c - 33, 0];
                        bytes[1] = big5Sym1[c - 33, 1];
                        t = new string(bg.GetChars(bytes));
                    }

                    if (c >= '0' && c <= '9') //０－９ 				
                    {
                        bytes[0] = big5Sym5[c - 48, 0];
                        bytes[1] = big5Sym5[c - 48, 1];
                        t = new string(bg.GetChars(bytes));
                    }
                    if (c >= 58 && c <= 63)//：－？ 			
                    {
                        bytes[0] = big5Sym2[c - 58, 0];
                        bytes[1] = big5Sym2[c - 58, 1];
                        t = new string(bg.GetChars(bytes));
                    }

                    if (c >= 91 && c <= 96)//［－｀
                    {
                        bytes[0] = big5Sym3[c - 91, 0];
                        bytes[1] = big5Sym3[c - 91, 1];
                        t = new string(bg.GetChars(bytes));
                    }
                    if (c >= 123 && c <= 126)//｛－～ 		
                    {
                        bytes[0] = 0xa1;
                        bytes[1] = big5Sym4[c - 123, 1];
                        t = new string(bg.GetChars(bytes));
                    }

                    // 0xcf + 25 = 0xe8 covers A..Z in one row.
                    if ((c > 64) && (c <= 90)) //Ａ－Ｚ 	
                    {
                        bytes[0] = 0xa2;
                        bytes[1] = (byte)(0xcf + (c - 65));
                        t = new string(bg.GetChars(bytes));
                    }

                    // Lowercase letters are split because 0xe9 + 21 = 0xfe ends the a2 row; w..z
                    // continue at a3 40.
                    if (c >= 97 && c <= 118) //ａ－ｖ 		
                    {
                        bytes[0] = 0xa2;
                        bytes[1] = (byte)(0xe9 + (c - 97));
                        t = new string(bg.GetChars(bytes));
                    }

                    if (c >= 119 && c <= 122) // ｗ－ｚ	
                    {
                        bytes[0] = 0xa3;
                        bytes[1] = (byte)(0x40 + (c - 119));
                        t = new string(bg.GetChars(bytes));
                    }
                    if (c == 64) //＠
                    {
                        bytes[0] = 0xa2;
                        bytes[1] = 0x49;
                        t = new string(bg.GetChars(bytes));
                    }
                    if (c == 32)
                    {
                        bytes[0] = 0xa1;
                        bytes[1] = 0x40;
                        t = new string(bg.GetChars(bytes));
                    }
                    str += t;
                }
                ss = str;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Single-character version of ConvertToBig5, with the same conditions and tables.
        /// </summary>
        public static void ConvertToBig5(ref char ss)
        {
            if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion != Setup.SlpCountryVersion.Taiwan &&
             SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion != Setup.SlpCountryVersion.HongKong &&
             SlpApp.theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper() != "CHINESE")
                return;
            if (!SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(0x1b))
                return;

            byte[] bytes = new byte[2];

            byte[,] big5Sym1 = { 
                   {0xa1, 0x49},   // Symbol ' !'
                   {0xa1, 0xb2},   // Symbol '"'
                   {0xa1, 0xad},   // Symbol '#'
                   {0xa2, 0x43},   // Symbol '$'
                   {0xa1, 0xc1},   // Symbol '%'
                   {0xa1, 0xae},   // Symbol '&'
                   {0xa1, 0x41},   // Symbol '''
                   {0xa1, 0x7d},   // Symbol '('
                   {0xa1, 0x7e},   // Symbol ')'
                   {0xa1, 0xaf},   // Symbol '*'
                   {0xa1, 0xcf},   // Symbol '+'
                   {0xa1, 0x4d},   // Symbol ','
                   {0xa1, 0xdf},   // Symbol '-'
                   {0xa1, 0x4f},   // Symbol '.'
                   {0xa2, 0x41}    // Symbol '/'
                                  };

            byte[,] big5Sym2 = { 
                     {0xa1, 0x52},   // Symbol ':'
                     {0xa1, 0x51},   // Symbol ';'
                     {0xa1, 0xd5},   // Symbol '<'
                     {0xa1, 0xd7},   // Symbol '='
                     {0xa1, 0xd6},   // Symbol '>'
                     {0xa1, 0x48},   // Symbol '?'
                                  };
            byte[,] big5Sym3 = { 
                     {0xa1, 0xa3},   // Symbol '@'
                     {0xa2, 0x42},   // Symbol '['
                     {0xa1, 0xa4},   // Symbol '\'
                     {0xa1, 0x73},   // Symbol ']'
                     {0xa1, 0x5a},   // Symbol '_'
                     {0xa1, 0x42},   // Symbol '`'
                                  };
            byte[,] big5Sym4 = { 
                     {0xa1, 0xa1},   // Symbol '{'
                     {0xa1, 0x57},   // Symbol '|'
                     {0xa1, 0xa2},   // Symbol '}'
                     {0xa1, 0xe3},   // Symbol '~'
                                  };
            byte[,] big5Sym5 = { 
                     {0xa2, 0xaf},   // Symbol '0'
                     {0xa2, 0xb0},   // Symbol '1'
                     {0xa2, 0xb1},   // Symbol '2'
                     {0xa2, 0xb2},   // Symbol '3'
                     {0xa2, 0xb3},   // Symbol '4'
                     {0xa2, 0xb4},   // Symbol '5'
                     {0xa2, 0xb5},   // Symbol '6'
                     {0xa2, 0xb6},   // Symbol '7'
                     {0xa2, 0xb7},   // Symbol '8'
                     {0xa2, 0xb8},   // Symbol '9'
                                  };

            try
            {
                Encoding bg = Encoding.GetEncoding(950);
                char c = ss;
                if (ss > 32 && ss <= 47) //!－／ 				
                {
                    bytes[0] = big5Sym1[c - 33, 0];
                    bytes[1] = big5Sym1[c - 33, 1];
                    c = bg.GetChars(bytes)[0];
                }

                if (ss >= '0' && ss <= '9') //０－９ 				
                {
                    bytes[0] = big5Sym5[c - 48, 0];
                    bytes[1] = big5Sym5[c - 48, 1];
                    c = bg.GetChars(bytes)[0];
                }
                if (ss >= 58 && ss <= 63)//：－？ 			
                {
                    bytes[0] = big5Sym2[c - 58, 0];
                    bytes[1] = big5Sym2[c - 58, 1];
                    c = bg.GetChars(bytes)[0];
                }

                if (ss >= 91 && ss <= 96)//［－｀
                {
                    bytes[0] = big5Sym3[c - 91, 0];
                    bytes[1] = big5Sym3[c - 91, 1];
                    c = bg.GetChars(bytes)[0];
                }
                if (ss >= 123 && ss <= 126)//｛－～ 		
                {
                    bytes[0] = 0xa1;
                    bytes[1] = big5Sym4[c - 123, 1];
                    c = bg.GetChars(bytes)[0];
                }

                if ((ss > 64) && (ss <= 90)) //Ａ－Ｚ 	
                {
                    bytes[0] = 0xa2;
                    bytes[1] = (byte)(0xcf + (c - 65));
                    c = bg.GetChars(bytes)[0];
                }

                if (ss >= 97 && ss <= 118) //ａ－ｖ 		
                {
                    bytes[0] = 0xa2;
                    bytes[1] = (byte)(0xe9 + (c - 97));
                    c = bg.GetChars(bytes)[0];
                }

                if (ss >= 119 && ss <= 122) // ｗ－ｚ	
                {
                    bytes[0] = 0xa3;
                    bytes[1] = (byte)(0x40 + (c - 119));
                    c = bg.GetChars(bytes)[0];
                }
                if (ss == 64) //＠
                {
                    bytes[0] = 0xa2;
                    bytes[1] = 0x49;
                    c = bg.GetChars(bytes)[0];
                }
                if (ss == 32)
                {
                    bytes[0] = 0xa1;
                    bytes[1] = 0x40;
                    c = bg.GetChars(bytes)[0];
                }
                ss = c;
            }
            catch
            {
            }
        }

        /// <summary>
        /// The "u" format starts with yyyy-MM-dd. Dashes become slashes and the first 10 characters
        /// are kept, giving yyyy/MM/dd.
        /// </summary>
        public static string ConvertUTCStandardDateToYYYYMMDD(DateTime dt)
        {
            return Microsoft.VisualBasic.Strings.Left(dt.ToString("u").Replace("-","/"), 10);
        }

    }
}
