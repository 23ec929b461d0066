/*
 * Describes a time field on a label. It reads the unit's font, font type, justification,
 * orientation, delimiter, digit count and pitch from the label setup, and uses them to size and
 * preview the field. GetDrawData returns the raw time flag and symbol values. FdpGetDrawData turns
 * them into a delimiter character and a placeholder pattern such as HH:MM:SS with an optional AM
 * marker. SetMinSize and WinFormDraw both call FdpGetDrawData: the first computes a minimum size
 * from font width and pitch, and the second draws the pattern through the inherited
 * WinFormDrawText.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Teltavik.Slp;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.ScaleDb
{
    public class SlpTimeUnit : SlpLabelUnit
    {
        // Constructor
        public SlpTimeUnit()
        {
        }

        public SlpTimeUnit(int nUnitType, int nPrintId, SlpSetupLabel setup)
            : base(nUnitType, nPrintId, setup)
        {
        }

        // Implementation
        public bool GetDrawData(
                        SlpUnitType unitType,
                        out SlpFontValue fontValue,
                        out SlpFontTypeValue fontTypeValue,
                        out SlpFieldValue justifyValue,
                        out SlpOrientValue orientValue,
                        out int nTimeFlag,
                        out int nTimeSymbol,
                        out int nPitch)
        {
            // Outputs start as null or zero, so a property the unit type lacks leaves that output
            // unset. The method returns false as soon as a property id is not found in the setup,
            // and true otherwise.
            fontValue = null;
            fontTypeValue = null;
            justifyValue = null;
            orientValue = null;
            nTimeFlag = 0;
            nTimeSymbol = 0;
            nPitch = 0;

            SlpFieldValue val;

            foreach (int nId in unitType.m_aProperties)
            {
                SlpField prop = m_LabelSetup.GetProperty(nId);

                if (prop == null)
                {
                    return false;
                }

                switch ((SlpLabelProp)prop.m_nId)
                {
                    case SlpLabelProp.FontSize:
                        val = prop.GetValue(m_UnitData.GetNumericValue(nId));

                        // A value of an unexpected class is ignored and fontValue stays null;
                        // Justify, by contrast, is passed on as whatever field value the property
                        // returns.
                        if (val is SlpFontValue)
                        {
                            fontValue = (SlpFontValue)val;
                        }
                        break;

                    case SlpLabelProp.FontType:
                        val = prop.GetValue(m_UnitData.GetNumericValue(nId));

                        if (val is SlpFontTypeValue)
                        {
                            fontTypeValue = (SlpFontTypeValue)val;
                        }
                        break;

                    case SlpLabelProp.Justify:
                        justifyValue = prop.GetValue(m_UnitData.GetNumericValue(nId));
                        break;

                    case SlpLabelProp.Orientation:
                        val = prop.GetValue(m_UnitData.GetNumericValue(nId));

                        if (val is SlpOrientValue)
                        {
                            orientValue = (SlpOrientValue)val;
                        }
                        break;

                    case SlpLabelProp.TimeFlag:
                        nTimeFlag = m_UnitData.GetNumericValue(nId);
                        break;

                    case SlpLabelProp.TimeSymbol:
                        nTimeSymbol = m_UnitData.GetNumericValue(nId);
                        break;

                    case SlpLabelProp.Pitch:
                        nPitch = m_UnitData.GetNumericValue(nId);
                        break;
                }
            }

            return true;
        }

        public bool FdpGetDrawData(
                        SlpUnitType unitType,
                        out SlpFontValue fontValue,
                        out SlpFontTypeValue fontTypeValue,
                        out SlpFieldValue justifyValue,
                        out SlpOrientValue orientValue,
                        out String sText,
                        out char cDelimiter,
                        out int nPitch)
        {
            // Works like GetDrawData, but turns the time flag into a delimiter and builds the
            // preview pattern in sText. It returns false on the first property id missing from the
            // setup.
            SlpFieldValue val;
            String strTimeSymbol = "";
            int nNumDigits = 0;
            int nTimeFlag = 0;
            int nTimeSymbol;
            // Indexed by the time flag: 0 gives a comma, 1 a period, 2 a colon, 3 a slash and 4 a
            // space.
            char[] sDelimiters =
                { ',', '.', ':', '/', ' ' };

            fontValue = null;
            fontTypeValue = null;
            justifyValue = null;
            orientValue = null;
            nPitch = 0;
            cDelimiter = ':' ;
            sText = "";

            foreach (int nId in unitType.m_aProperties)
            {
                SlpField prop = m_LabelSetup.GetProperty(nId);

                if (prop == null)
                {
                    return false;
                }

                switch ((SlpLabelProp)prop.m_nId)
                {
                    case SlpLabelProp.FontSize:
                        val = prop.GetValue(m_UnitData.GetNumericValue(nId));

                        if (val is SlpFontValue)
                        {
                            fontValue = (SlpFontValue)val;
                        }
                        break;

                    case SlpLabelProp.FontType:
                        val = prop.GetValue(m_UnitData.GetNumericValue(nId));

                        if (val is SlpFontTypeValue)
                        {
                            fontTypeValue = (SlpFontTypeValue)val;
                        }
                        break;

                    case SlpLabelProp.Justify:
                        justifyValue = prop.GetValue(m_UnitData.GetNumericValue(nId));
                        break;

                    case SlpLabelProp.Orientation:
                        val = prop.GetValue(m_UnitData.GetNumericValue(nId));

                        if (val is SlpOrientValue)
                        {
                            orientValue = (SlpOrientValue)val;
                        }
                        break;

                    case SlpLabelProp.TimeFlag:
                        nTimeFlag = m_UnitData.GetNumericValue(nId);

                        // A flag of 5 or more keeps the current delimiter, which starts as a
                        // colon.
                        if (nTimeFlag >= 5)
                        {
                            break;
                        }
                        cDelimiter = sDelimiters[nTimeFlag];
                        break;

                    case SlpLabelProp.TimeSymbol:
                        nTimeSymbol = m_UnitData.GetNumericValue(nId);

                        // Values 1, 129 and 130 select the AM marker; any other value leaves the
                        // marker empty.
                        switch (nTimeSymbol)
                        {
                            case 1:
                            case 129:
                            case 130:
                                strTimeSymbol = "AM";
                                break;
                        }
                        break;

                    case SlpLabelProp.NumDigits:
                        nNumDigits = m_UnitData.GetNumericValue(nId);
                        break;

                    case SlpLabelProp.Pitch:
                        nPitch = m_UnitData.GetNumericValue(nId);
                        break;
                }
            }

            // Hours are always present. Four or more digits add minutes and six or more add
            // seconds, so 6 digits with flag 2 give HH:MM:SS, while 2 digits give just HH.
            sText = "HH";

            if (nNumDigits >= 4)
            {
                sText += cDelimiter;
                sText += "MM";
            }

            if (nNumDigits >= 6)
            {
                sText += cDelimiter;
                sText += "SS";
            }

            // The IZ7000 model puts the marker before the time (AMHH:MM); all other models put it
            // after (HH:MMAM).
            if (m_LabelSetup.m_nModel == SlpScaleModel.IZ7000)
            {
                sText = strTimeSymbol + sText;
            }
            else
            {
                sText += strTimeSymbol;
            }

            return true;
        }

        /// <summary>
        /// Returns a zero size when FdpGetDrawData fails or no font size value is set. Otherwise
        /// the width comes from the per-character pitch of the preview pattern and the height from
        /// the font height.
        /// </summary>
        public override Size SetMinSize(SlpUnitType unitType)
        {
            m_MinSize.Width = m_MinSize.Height = 0;

            // Check up
            SlpFontValue fontValue;
            SlpFontTypeValue fontTypeValue;
            SlpFieldValue justifyValue;
            SlpOrientValue orientValue;

            String strTime;
            char cDelimiter;

            int nPitch;
            int nDelimPitch;
            int nMaximum;

            if (FdpGetDrawData(unitType, out fontValue, out fontTypeValue,
                                out justifyValue, out orientValue,
                                out strTime, out cDelimiter, out nPitch))
            {
                if (fontValue != null)
                {
                    nMaximum = fontValue.m_nWidth;

                    // Bold type widens every character by one unit.
                    if ((fontTypeValue != null) && (fontTypeValue.m_bBold))
                    {
                        nMaximum++;
                    }

                    // Adjusted width and height
                    float xmmPerDot = m_LabelSetup.XmmPerDot;
                    float ymmPerDot = m_LabelSetup.YmmPerDot;

                    if (orientValue != null)
                    {
                        // For a 90 or 270 degree rotation the two axis scales are swapped, so
                        // width and height are measured along the rotated axes.
                        if ((orientValue.m_nOrientation == Orientation.Orient90)
                            || (orientValue.m_nOrientation == Orientation.Orient270))
                        {
                            xmmPerDot = m_LabelSetup.YmmPerDot;
                            ymmPerDot = m_LabelSetup.XmmPerDot;
                        }
                    }

                    // Adjust pitch
                    nDelimPitch = (int)(nPitch / (10.0 * xmmPerDot));
                    // nDelimPitch above is nPitch divided by 10 × xmmPerDot and truncated; pitch 3
                    // with 0.125, for example, gives 2.4, which becomes 2.
                    int nLength = strTime.Length;

                    // Calculate Pitch
                    double nTotalPitch = 0;

                    // Each character counts nMaximum plus nDelimPitch, while a character that
                    // SlpDateUnit.IsDelimiter accepts counts only nMaximum / 3 (integer division)
                    // plus nDelimPitch. For example, nMaximum 12, nDelimPitch 2 and a
                    // five-character pattern with one delimiter give 4 × 14 + 6 = 62. Adding 2 for
                    // the right space gives 64, and with xmmPerDot 0.125 the width is (int)(64 ×
                    // 1.25 + 1) = 81.
                    for (int i = 0; i < nLength; i++)
                    {
                        if (SlpDateUnit.IsDelimiter(strTime.Substring(i, 1)))
                        {
                            nTotalPitch += (nMaximum / 3) + nDelimPitch;
                        }
                        else
                        {
                            nTotalPitch += nMaximum + nDelimPitch;
                        }
                    }

                    // Add right space
                    nTotalPitch += nDelimPitch;

                    m_MinSize.Width = (int)(nTotalPitch * 10.0 * xmmPerDot + 1);
                    m_MinSize.Height = (int)(fontValue.m_nHeight * 10.0 * ymmPerDot + 1);
                }
            }

            return m_MinSize;
        }

        /// <summary>
        /// Draws the preview pattern. It returns false if the unit type is unknown, FdpGetDrawData
        /// fails or no font size value was found, and it logs and swallows any exception.
        /// </summary>
        public override bool WinFormDraw(Graphics g, Object oValue,
                                    float fScaleX,
                                    float fScaleY,
                                    int nLabelHeight)
        {
            try
            {
                SlpUnitType unitType = m_LabelSetup.GetUnitType(m_nUnitType);

                String strTimeSymbol = "";

                if (unitType == null)
                {
                    return false;
                }

                // Check up
                SlpFontValue fontValue;
                SlpFontTypeValue fontTypeValue;
                SlpFieldValue justifyValue;
                SlpOrientValue orientValue;
                char cDelimiter;

                int nNumDigits;

                if (!FdpGetDrawData(unitType, out fontValue, out fontTypeValue,
                                    out justifyValue, out orientValue,
                                    out strTimeSymbol, out cDelimiter, out nNumDigits)
                    || (fontValue == null))
                {
                    return false;
                }

                // Draw text
                SlpFontValue drawFont = new SlpFontValue();
                // The width is reduced on a new object, so fontValue keeps its own width; integer
                // arithmetic turns 20 into 18 and 7 into 6.
                drawFont.Copy(fontValue);
                drawFont.m_nWidth = drawFont.m_nWidth * 9 / 10;

                // nNumDigits carries the value FdpGetDrawData returned as nPitch, and
                // strTimeSymbol holds the whole preview pattern, not only the marker.
                WinFormDrawText(g, m_Rect, fScaleX, fScaleY, nLabelHeight,
                                    drawFont, fontTypeValue,
                                    orientValue, nNumDigits, cDelimiter, strTimeSymbol);
            }
            catch (Exception e)
            {
                SlpApp.theApp.m_EventLog.LogException(e);
                return false;
            }

            return true;
        }
    }
}
