/*
 * Draws a label unit as one line of text naming the label format it refers to. WinFormDraw looks
 * up the unit's type in the label setup and calls GetDrawData, which matches the unit's property
 * values against m_aLabelFormatList to find a format number and name. The resulting string goes to
 * the inherited WinFormDrawText with no font, font type or orientation values.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.ScaleDb
{
    public class SlpLabelCombineUnit : SlpLabelUnit
    {
        // Constructor
        public SlpLabelCombineUnit()
        {
        }

        public SlpLabelCombineUnit(int nUnitType, int nPrintId, SlpSetupLabel setup)
            : base(nUnitType, nPrintId, setup)
        {
        }

        public override bool WinFormDraw(Graphics g, Object oValue, 
                                            float fScaleX,
                                            float fScaleY,
                                            int nLabelHeight)
        {
            int nLabelFormatNo = 0;
            String sLabelName = String.Empty;

            try
            {
                // If the setup has no unit type for m_nUnitType, nothing is drawn and false is
                // returned.
                SlpUnitType unitType = m_LabelSetup.GetUnitType(m_nUnitType);

                if (unitType == null)
                {
                    return false;
                }

                // Check up
                if (!GetDrawData(unitType, out nLabelFormatNo, out sLabelName))
                {
                    return false;
                }

                // Draw text
                String sDisplay = "Format: Unknown";

                // GetDrawData leaves the number at 0 when no format matched or the format list is
                // null, so the fallback text is kept; format 3 named Meat, for example, gives
                // "Label #3: Meat".
                if (nLabelFormatNo > 0)
                {
                    sDisplay = String.Format("Label #{0}: {1}", nLabelFormatNo, sLabelName);
                }

                WinFormDrawText(g, m_Rect, fScaleX, fScaleY, nLabelHeight,
                                null, null, null, 2, '\0', sDisplay);
            }
            catch (Exception e)
            {
                // Any exception during lookup or drawing is logged and reported as a failed draw
                // rather than passed on to the caller.
                SlpApp.theApp.m_EventLog.LogException(e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false as soon as any property id of the unit type is missing from the setup, and
        /// true otherwise, even when no format matched.
        /// </summary>
        public bool GetDrawData(SlpUnitType unitType,
                                out int nFormatNo,
                                out string sFormatName)
        {
            nFormatNo = 0;
            sFormatName = string.Empty;
            int nLabelFormatNo = 0;

            foreach (int nId in unitType.m_aProperties)
            {
                SlpField prop = m_LabelSetup.GetProperty(nId);

                if (prop != null)
                {
                    // Only the property whose field id is 73 supplies the format number; the other
                    // properties are only checked for existence.
                    if (prop.m_nId == 73)
                    {
                        nLabelFormatNo = m_UnitData.GetNumericValue(nId);

                        // lookup format details
                        if (m_aLabelFormatList != null)
                        {
                            foreach (SlpLabelFormat format in m_aLabelFormatList)
                            {
                                // The first format with an equal number wins. The break leaves
                                // only this inner search, so a later property with id 73 would
                                // search again and could replace the result.
                                if (format.m_Header.m_nFormatNo == nLabelFormatNo)
                                {
                                    nFormatNo =nLabelFormatNo;
                                    sFormatName = format.m_sLabelName;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }
    }
}
