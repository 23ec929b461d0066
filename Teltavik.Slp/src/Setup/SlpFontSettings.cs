/*
 * Holds the scale font setup for printing and translates font codes between printer families. The
 * lists and settings are written and read through SlpArchive, with newer fields guarded by version
 * checks. Lookups search m_aScaleFonts, mostly among enabled fonts only. When no font matches,
 * they fall back to a default font or code, and they throw when no font can be found at all.
 * AddFont and Compact keep each font's m_nId equal to its list position, which GetFont relies on.
 * The current country version, read from SlpApp.theApp, changes the bold-font mapping and the
 * proportional flag given to new fonts.
 */
using System;
using System.Collections.Generic;

namespace Teltavik.Slp.Setup
{
    /// <summary>
    /// The ISlpSetupItem contract is met by SlpSerialize; the rest of the class queries and
    /// maintains m_aScaleFonts.
    /// </summary>
    [Serializable]
    public class SlpFontSettings : ISlpSetupItem
    {
        /// <summary>
        /// List of scale fonts. Only fonts with the enabled flag set are
        /// used for general receipt printing (the complete list is used
        /// for printing headers, footers, traceability, messages, etc.).
        /// </summary>
        public SlpArrayList m_aScaleFonts = new SlpArrayList();

        /// <summary>
        /// Font attribute indicators. These indicate which scale fonts are
        /// used to provide each attribute. Values are:
        ///        0: non-standard font, associated with a scale font
        ///        1: standard Normal font
        /// </summary>
        public SlpArrayList m_aScaleFontAttributes = new SlpArrayList();

        /// <summary>
        /// Line spacing in pixels. (only for laser printers)
        /// </summary>
        public int m_nLineSpacing;

        /// <summary>
        /// Fonts to use for displaying PLU descriptions.
        /// These are scale font id numbers for each PLU line. There are 10 elements:
        /// 0-2: Line 1 fonts, Normal, Bold, Double High
        /// 3-5: Line 2 fonts, Normal, Bold, Double High
        /// 6-8: Line 3 fonts, Normal, Bold, Double High
        /// 9: Special font apart from the 9 above.
        /// </summary>
        public SlpArrayList m_aPluLineFonts = new SlpArrayList();
        public bool m_bUsePluDefLineFonts;    /* Alternately, with this option enabled, the 
                                               * SlpPlu can override the default fonts.
                                               */

        /// <summary>
        /// Font id to use for printing store name in the header and the footer.
        /// </summary>
        public int m_nDefStoreNameFont;
        /// <summary>
        /// Font id to use for printing store address in the header and the footer.
        /// </summary>
        public int m_nDefStoreAddrFont;

        /// <summary>
        /// PLU name should always be printed in bold font.
        /// </summary>
        public bool m_bPluDefaultBold;

        /// <summary>
        /// Receipt description font.
        /// </summary>
        public int m_nReceiptDescFont;

        /// <summary>
        /// The following are specially numbered messages which can be
        /// displayed on the printer, not during printing. The fonts to
        /// use for displaying these messages are stored here.
        /// These are scale font id numbers for each message id 0-31.
        /// Use -1 to indicate no font override is provided.
        /// </summary>
        public SlpArrayList m_aMsgFonts = new SlpArrayList();
        /// <summary>
        /// All lists start empty through their field initialisers. Until fonts are added or loaded,
        /// every lookup that needs a fallback font throws.
        /// </summary>
        public SlpFontSettings()
        {

        }
        public void SlpSerialize(SlpArchive ar)
        {
            // The same method both writes and reads, since every field is passed by ref. The order
            // of the calls below therefore fixes the stream layout, so new fields belong at the
            // end behind a new version check.
            int nVersion = ar.CheckVersion(103);
            m_aScaleFonts.SlpSerialize(ar);
            m_aScaleFontAttributes.SlpSerialize(ar);
            m_aPluLineFonts.SlpSerialize(ar);
            m_aMsgFonts.SlpSerialize(ar);
            ar.SerializeBoolean(ref m_bUsePluDefLineFonts);
            ar.SerializeInt32(ref m_nLineSpacing);
            // Archives at version 100 stop after the line spacing. For example, a version 101
            // archive reads the two store fonts but leaves m_bPluDefaultBold and
            // m_nReceiptDescFont at whatever values they held before the call.
            if (nVersion > 100)
            {
                ar.SerializeInt32(ref m_nDefStoreNameFont);
                ar.SerializeInt32(ref m_nDefStoreAddrFont);
            }
            if (nVersion > 101)
            {
                ar.SerializeBoolean(ref m_bPluDefaultBold);
            }
            if (nVersion > 102)
            {
                ar.SerializeInt32(ref m_nReceiptDescFont);
            }
        }
        /// <summary>
        /// The font id is used directly as an index into m_aScaleFonts. An id that is out of range,
        /// or whose slot is null, falls back to the first non-null font, whether or not it is
        /// enabled.
        /// </summary>
        public SlpScaleFont GetFont(int nFontId)
        {
            SlpScaleFont cFont = null;
            if (0 <= nFontId && nFontId < m_aScaleFonts.Count)
            {
                cFont = (SlpScaleFont)m_aScaleFonts[nFontId];
            }
            if (cFont == null)
            {
                // The assignment happens in the increment part, so the loop stores
                // m_aScaleFonts[i] and stops at the first non-null one. With five fonts,
                // GetFont(12) returns the font at index 0 if that slot is non-null.
                for (int i = 0; cFont == null && i < m_aScaleFonts.Count; cFont = (SlpScaleFont)m_aScaleFonts[i], i++)
                {
                    /*Empty block*/
                }
            }
            if (cFont == null)
            {
                throw new Exception("No scale fonts are defined");
            }
            return cFont;
        }
        /// <summary>
        /// The lookup goes through FindAc4000Font, so an unmatched code uses the first enabled
        /// font's ID-ENQ code. A code of 0 yields the character '0'.
        /// </summary>
        public byte GetIdEnqFontCode(byte nAc4000FontCode)
        {
            SlpScaleFont cFont = this.FindAc4000Font((int)nAc4000FontCode);
            if (cFont == null || cFont.m_cIdEnqCode == 0)
            {
                return (byte)'0';
            }
            // Both branches give back the stored character's own value as a byte, so '7' yields
            // 0x37 and 'B' yields 0x42.
            if ('0' <= cFont.m_cIdEnqCode && cFont.m_cIdEnqCode <= '9')
            {
                return (byte)('0' + (cFont.m_cIdEnqCode - '0'));
            }
            return (byte)('A' + (cFont.m_cIdEnqCode - 'A'));
        }

        /// <summary>
        /// Maps a receipt item font type number to an ID-ENQ type character. Types 21 and any
        /// unlisted value map to 0.
        /// </summary>
        public byte GetIdEnqFontTypeCode(byte nAc4000FontTypeCode)
        {
            switch (nAc4000FontTypeCode)
            {
                case 2/*RCPT_ITEM_FONT*/:
                    return (byte)'1'/*FONT_TYPE_STANDARD*/;
                case 6/*RCPT_ITEM_FONT_BOLD*/:
                    // In the China country version, bold is sent as the standard type. Together
                    // with FindIdEnqFontTypeCode, a round trip then turns both 2 and 6 into 6.
                    if (SlpApp.theApp.theSetup.m_GeneralSettings.
                        m_nCountryVersion == SlpCountryVersion.China)
                        return (byte)'1'/*FONT_TYPE_STANDARD*/;
                    return (byte)'2' /*FONT_TYPE_BOLD*/;
                case 7/*RCPT_ITEM_FONT_DBLHIGH*/:
                    return (byte)'3'/*FONT_TYPE_DBLHIGH*/;
                case 19/*RCPT_ITEM_FONT_ORNATE*/:
                    return (byte)'4' /*FONT_TYPE_ORNATE*/;
                case 21/*RCPT_ITEM_FONT_UPRIGHT_ITALICS*/:
                    return 0;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Reverse of GetIdEnqFontTypeCode, turning a type character back into a receipt item font
        /// type number. Unknown characters map to 0.
        /// </summary>
        public byte FindIdEnqFontTypeCode(byte nAc4000FontTypeCode)
        {
            switch (nAc4000FontTypeCode)
            {
                case (byte)'1':  // FONT_TYPE_STANDARD
                    // Mirrors the China rule in GetIdEnqFontTypeCode, so the standard type is read
                    // back as bold there.
                    if (SlpApp.theApp.theSetup.m_GeneralSettings.
                        m_nCountryVersion == SlpCountryVersion.China)
                        return 6;   // RCPT_ITEM_FONT_BOLD
                    return 2;   // RCPT_ITEM_FONT
                case (byte)'2':  // FONT_TYPE_BOLD
                    return 6 /*RCPT_ITEM_FONT_BOLD*/;
                case (byte)'3':  // FONT_TYPE_DBLHIGH
                    return 7 /*RCPT_ITEM_FONT_DBLHIGH*/;
                case (byte)'4':  // FONT_TYPE_ORNATE
                    return 19 /*RCPT_ITEM_FONT_ORNATE*/;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// An Ac4000 code with no exact match resolves to the first enabled font. The fallback 3 is
        /// used only when the chosen font has no AstraXt code, meaning its code is 0.
        /// </summary>
        public byte GetAstraXtFontCode(byte nAc4000FontCode)
        {
            SlpScaleFont cFont = this.FindAc4000Font((int)nAc4000FontCode);
            if (cFont == null || cFont.m_nAstraXtCode == 0)
            {
                return 3;
            }
            return (byte)cFont.m_nAstraXtCode;
        }
        /// <summary>
        /// Same pattern as GetAstraXtFontCode, but the fallback code is 13 when the chosen font's
        /// Sr2000 code is 0.
        /// </summary>
        public byte GetSr2000FontCode(byte nAc4000FontCode)
        {
            SlpScaleFont cFont = this.FindAc4000Font((int)nAc4000FontCode);
            if (cFont == null || cFont.m_nSr2000Code == 0)
            {
                return 13;
            }
            return (byte)cFont.m_nSr2000Code;
        }
        /// <summary>
        /// Same pattern, using the Uni7 code with a fallback of 13.
        /// </summary>
        public byte GetUni7FontCode(byte nAc4000FontCode)
        {
            SlpScaleFont cFont = this.FindAc4000Font((int)nAc4000FontCode);
            if (cFont == null || cFont.m_nUni7Code == 0)
            {
                return 13;
            }
            return (byte)cFont.m_nUni7Code;
        }
        /// <summary>
        /// Same pattern, using the Wpl5000 code with a fallback of 13.
        /// </summary>
        public byte GetWpl5000FontCode(byte nAc4000FontCode)
        {
            SlpScaleFont cFont = this.FindAc4000Font((int)nAc4000FontCode);
            if (cFont == null || cFont.m_nWpl5000Code == 0)
            {
                return 13;
            }
            return (byte)cFont.m_nWpl5000Code;
        }
        /// <summary>
        /// Same pattern, using the Net4 code with a fallback of 13.
        /// </summary>
        public byte GetNet4FontCode(byte nAc4000FontCode)
        {
            SlpScaleFont cFont = this.FindAc4000Font((int)nAc4000FontCode);
            if (cFont == null || cFont.m_nNet4Code == 0)
            {
                return 13;
            }
            return (byte)cFont.m_nNet4Code;
        }

        /// <summary>
        /// Unlike the other Find methods, this one searches disabled fonts too. The first font with
        /// a matching code wins, and a disabled match is replaced by the nearest enabled font from
        /// FindClosestFont. With no match, the first non-null font in the list is returned even if
        /// it is disabled.
        /// </summary>
        public SlpScaleFont FindIdEnqFont(byte nIdEnqCode)
        {
            char cIdEnqCode = (char)nIdEnqCode;
            SlpScaleFont cFirstScale = null;
            foreach (SlpScaleFont scale in m_aScaleFonts)
            {
                // A null first entry leaves cFirstScale null, so the next entry takes its place.
                // The fallback is therefore the first non-null font.
                if (cFirstScale == null)
                {
                    cFirstScale = scale;
                }
                if (scale != null && scale.m_cIdEnqCode == cIdEnqCode)
                {
                    if (scale.m_bIsEnabled)
                    {
                        return scale;
                    }
                    return FindClosestFont(scale);
                }
            }
            if (cFirstScale == null)
            {
                throw new Exception("No scale fonts are defined");
            }
            return cFirstScale;
        }
        /// <summary>
        /// Prefers an enabled font of equal or smaller character width, and only then a larger one.
        /// If no font is enabled, the requested font comes back unchanged.
        /// </summary>
        public SlpScaleFont FindClosestFont(SlpScaleFont oldScaleFont)
        {
            /* Find the biggest font which is smaller than the requested font
             */
            int nClosestXBelow = int.MaxValue;
            SlpScaleFont scaleBelow = null;
            if (oldScaleFont.m_bIsEnabled)
                return oldScaleFont;
            foreach (SlpScaleFont scale in m_aScaleFonts)
            {
                if (scale.m_bIsEnabled)
                {
                    // For a requested width of 12 with enabled widths 8, 10 and 14, the
                    // differences are 4 and 2, so the width-10 font is chosen. The strict
                    // comparison keeps the earlier font when two have the same width.
                    if (scale.m_nCharX <= oldScaleFont.m_nCharX)
                    {
                        if (oldScaleFont.m_nCharX - scale.m_nCharX < nClosestXBelow)
                        {
                            nClosestXBelow = oldScaleFont.m_nCharX - scale.m_nCharX;
                            scaleBelow = scale;
                        }
                    }
                }
            }
            if (scaleBelow != null)
            {
                return scaleBelow;
            }

            /* Find the smallest font which is bigger than the requested font
             */
            int nClosestXAbove = int.MaxValue;
            SlpScaleFont scaleAbove = null;
            // This loop runs only when every enabled font is wider than the request, so picking
            // the smallest width gives the nearest larger font. For example, with widths 14 and 16
            // the width-14 font is chosen.
            foreach (SlpScaleFont scale in m_aScaleFonts)
            {
                if (scale.m_bIsEnabled)
                {
                    if (scale.m_nCharX < nClosestXAbove)
                    {
                        nClosestXAbove = scale.m_nCharX;
                        scaleAbove = scale;
                    }
                }
            }
            if (scaleAbove != null)
            {
                return scaleAbove;
            }
            /* Failed 
             */
            return oldScaleFont;
        }
        /// <summary>
        /// Only enabled fonts count, both for the match and for the fallback. The first enabled
        /// font in list order is returned when no code matches, and the method throws when no font
        /// is enabled.
        /// </summary>
        public SlpScaleFont FindAstraXtFont(int nCode)
        {
            SlpScaleFont cFirstScale = null;
            foreach (SlpScaleFont scale in m_aScaleFonts)
            {
                if (scale.m_bIsEnabled)
                {
                    if (cFirstScale == null)
                    {
                        cFirstScale = scale;
                    }
                    if (scale != null && scale.m_nAstraXtCode == nCode)
                    {
                        return scale;
                    }
                }
            }
            if (cFirstScale == null)
            {
                throw new Exception("No scale fonts are defined");
            }
            return cFirstScale;
        }
        /// <summary>
        /// Same search as FindAstraXtFont, keyed on m_nSr2000Code.
        /// </summary>
        public SlpScaleFont FindSr2000Font(int nCode)
        {
            SlpScaleFont cFirstScale = null;
            foreach (SlpScaleFont scale in m_aScaleFonts)
            {
                if (scale.m_bIsEnabled)
                {
                    if (cFirstScale == null)
                    {
                        cFirstScale = scale;
                    }
                    if (scale != null && scale.m_nSr2000Code == nCode)
                    {
                        return scale;
                    }
                }
            }
            if (cFirstScale == null)
            {
                throw new Exception("No scale fonts are defined");
            }
            return cFirstScale;
        }
        /// <summary>
        /// Same search as FindAstraXtFont, keyed on m_nUni7Code.
        /// </summary>
        public SlpScaleFont FindUni7Font(int nCode)
        {
            SlpScaleFont cFirstScale = null;
            foreach (SlpScaleFont scale in m_aScaleFonts)
            {
                if (scale.m_bIsEnabled)
                {
                    if (cFirstScale == null)
                    {
                        cFirstScale = scale;
                    }
                    if (scale != null && scale.m_nUni7Code == nCode)
                    {
                        return scale;
                    }
                }
            }
            if (cFirstScale == null)
            {
                throw new Exception("No scale fonts are defined");
            }
            return cFirstScale;
        }
        /// <summary>
        /// Same search as FindAstraXtFont, keyed on m_nWpl5000Code.
        /// </summary>
        public SlpScaleFont FindWpl5000Font(int nCode)
        {
            SlpScaleFont cFirstScale = null;
            foreach (SlpScaleFont scale in m_aScaleFonts)
            {
                if (scale.m_bIsEnabled)
                {
                    if (cFirstScale == null)
                    {
                        cFirstScale = scale;
                    }
                    if (scale != null && scale.m_nWpl5000Code == nCode)
                    {
                        return scale;
                    }
                }
            }
            if (cFirstScale == null)
            {
                throw new Exception("No scale fonts are defined");
            }
            return cFirstScale;
        }
        /// <summary>
        /// Same search as FindAstraXtFont, keyed on m_nNet4Code.
        /// </summary>
        public SlpScaleFont FindNet4Font(int nCode)
        {
            SlpScaleFont cFirstScale = null;
            foreach (SlpScaleFont scale in m_aScaleFonts)
            {
                if (scale.m_bIsEnabled)
                {
                    if (cFirstScale == null)
                    {
                        cFirstScale = scale;
                    }
                    if (scale != null && scale.m_nNet4Code == nCode)
                    {
                        return scale;
                    }
                }
            }
            if (cFirstScale == null)
            {
                throw new Exception("No scale fonts are defined");
            }
            return cFirstScale;
        }
        /// <summary>
        /// Same search as FindAstraXtFont, keyed on m_nAc4000Code. Every Get*FontCode method
        /// resolves its input through this method.
        /// </summary>
        public SlpScaleFont FindAc4000Font(int nCode)
        {
            SlpScaleFont cFirstScale = null;
            foreach (SlpScaleFont scale in m_aScaleFonts)
            {
                if (scale.m_bIsEnabled)
                {
                    if (cFirstScale == null)
                    {
                        cFirstScale = scale;
                    }
                    if (scale != null && scale.m_nAc4000Code == nCode)
                    {
                        return scale;
                    }
                }
            }
            if (cFirstScale == null)
            {
                throw new Exception("No scale fonts are defined");
            }
            return cFirstScale;
        }
        /// <summary>
        /// The attribute's numeric value indexes m_aScaleFontAttributes, and values past the end of
        /// the list count as not permitted. Each entry is cast to bool, so the list must hold
        /// boolean values.
        /// </summary>
        public bool IsFontAttributePermitted(SlpFontAttribute nFontAttribute)
        {
            return ((int)nFontAttribute < m_aScaleFontAttributes.Count)
                   && (bool)m_aScaleFontAttributes[(int)nFontAttribute];
        }
        /// <summary>
        /// Changes the font that is passed in. Its id and sequence number become the current count,
        /// which is the index it takes once added. For example, a font added to a list of three
        /// fonts gets id 3.
        /// </summary>
        public void AddFont(SlpScaleFont scaleFont)
        {
            scaleFont.m_nId = m_aScaleFonts.Count;
            scaleFont.m_nSeqNo = scaleFont.m_nId;
            // The display width includes the gap between characters, so a width of 10 with spacing
            // 2 gives 12.
            scaleFont.m_nCharDispX = scaleFont.m_nCharX + scaleFont.m_nCharSpacing;
            scaleFont.m_nCharDispY = scaleFont.m_nCharY;
            // Overwrites any value the caller set: fonts are marked proportional only in the
            // Thailand country version.
            scaleFont.m_bIsProportional = SlpApp.theApp.theSetup.m_GeneralSettings.
                                     m_nCountryVersion == SlpCountryVersion.Thailand;
            m_aScaleFonts.Add(scaleFont);
        }
        /// <summary>
        /// GetFont treats an id as a list position, so this renumbering restores that match once
        /// the list order has changed. m_nSeqNo is left as it was.
        /// </summary>
        public void Compact()
        {
            /* Re-number all the fonts.
             */
            for (int i = 0; i < m_aScaleFonts.Count; i++)
                ((SlpScaleFont)m_aScaleFonts[i]).m_nId = i;
        }
    }
}
