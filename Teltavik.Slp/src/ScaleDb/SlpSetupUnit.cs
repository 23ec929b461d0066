/*
 * Three label units (a barcode unit, a calendar-date unit and a Julian-date unit) read their
 * settings from the label setup and report a minimum size. Each unit's GetDrawData walks the unit
 * type's property list and asks the setup for each property's field. It copies the matching
 * numeric value into out parameters, and for the barcode also into member fields. SetMinSize calls
 * GetDrawData first and then sizes from those results, so the barcode fields it reads are fresh
 * only after that call. The date units also build a placeholder pattern such as "MM/DD/YY", which
 * they both measure and pass to WinFormDrawText.
 */
using Teltavik.Slp.Setup;
using System;
using System.Windows.Forms;
using System.Drawing;
using SD = System.Drawing;
using IO = System.IO;
using System.Drawing.Imaging;

namespace Teltavik.Slp.ScaleDb
{
	/// <summary>
	/// A barcode unit whose minimum width is estimated from the symbology, digit count, check
	/// digit, magnification and margins.
	/// </summary>
	public class SlpBarcodeUnit : SlpLabelUnit
	{
		public enum BarcodeType
		{
			// Bar code types
			JAN = '0',			// EAN/JAN
			CODE39 = '1',		// Code39
			CODE128C = '2',		// Code128
			ITF = '3',			// ITF
			MATRIX2of5 = '4',	// Matrix2of5
			NW7 = '5',			// NW-7
			UPC = '6',			// UPC-A, UPC-E
			QR = '7',			// QR Code
			CODE128A = '8',		// Code128A
			CODE128B = '9',		// Code128B
			RSS14 = ':',		// RSS-14
			RSS14_Stacked = ';',	// RSS-14 Stacked
			RSS14_StackedOmnidirectional = '<',	// RSS-14 Stacked omnidirectional
			RSS14_Limited = '=',	// RSS-14 Limited
			RSS14_Expanded = '>',	// RSS-14 Expanded
			DataMatrix = 'r',	// Data Matrix
			// Named by Teltavik.Slp.SlpAdvanceTools (010)
			BarcodeTypeEAN13,
			BarcodeTypeJAN13,
			Bleeding,
			CodeAustralia,
			ESL_SigBar,
			One_D_39,
			One_D_EAN13,
			One_D_ITF,
			One_D_UPC_A,
			One_D_UPC_E,
			PDF417,
			QRCode,
			RSS,
			Two_D_PDF,
			Two_D_RSS,
			Two_D_VATY,
			UserDefine,
		}
		public enum QRCodeModel
		{
			Model1 = 0,
			Model2 = 1,
			Micro = 2,
			// Named by Teltavik.Slp.SlpAdvanceTools (010)
			Automatic,
		}
		public BarcodeType m_BarcodeType = BarcodeType.JAN;
		public int m_nBarCodeUnit;
		public int m_nRotate;
		public bool m_bIsPrintOCR;
		public int m_fBarHeight = 200;
		public int m_fBarWidth = 200;
		public int m_nCode128Digi;
		public float m_nZoomX = 1.0f;
		public float m_nZoomY = 1.0f;
		public int m_nBarMagnification = 2;
		public QRCodeModel m_nQRCodeModel;
		public int m_nCodeRange;
		public int m_nCD;
		public int m_nPrintFunc1;
		public int m_nStartCharacter;
		public int m_nStopCharacter;

		public SlpBarcodeUnit()
		{
		}

		/// <summary>
		/// A unit type number that equals one of the BarcodeType codes selects that symbology; for
		/// example 48 ('0') gives JAN. Any other number keeps the JAN default.
		/// </summary>
		public SlpBarcodeUnit(int nUnitType, int nPrintId, SlpSetupLabel setup)
			: base(nUnitType, nPrintId, setup)
		{
			if (Enum.IsDefined(typeof(BarcodeType),nUnitType))
				m_BarcodeType = (BarcodeType)nUnitType;
		}
		/// <summary>
		/// The estimate is a module or dot count times the setup's per-dot scale times ten, plus
		/// margins. Only Width is filled in the returned Size, while the height goes into
		/// m_MinSize. QR and Data Matrix are made square.
		/// </summary>
		public override System.Drawing.Size SetMinSize(SlpUnitType unitType)
		{
			int nOrientation;
			int nLMargin;
			int nRMargin;
			int nBcHeight;
			bool bOCR;
			Size size = new Size();

			float fMilli = 0.0f;
			// These models use a fixed scale of 0.125 whatever the setup reports. A 90 or 270
			// degree orientation below then replaces it with the Y scale.
			float fMilliperDot = m_LabelSetup.XmmPerDot;
			if (m_LabelSetup.m_nModel == SlpScaleModel.UNI9 ||
				m_LabelSetup.m_nModel == SlpScaleModel.WMAI ||
				m_LabelSetup.m_nModel == SlpScaleModel.UNI8 ||
				m_LabelSetup.m_nModel == SlpScaleModel.UNI10 ||
				(m_LabelSetup.m_nModel == SlpScaleModel.WMMICRO) ||
				m_LabelSetup.m_nModel == SlpScaleModel.IZ7000)
				fMilliperDot = 0.125f;
			else
				fMilliperDot = m_LabelSetup.XmmPerDot;
			// GetDrawData refreshes m_nCD, m_nCode128Digi, m_nBarMagnification and the start/stop
			// fields, so it must run before the switch reads them.
			if (GetDrawData(unitType, out nOrientation, out nLMargin, out nRMargin, out nBcHeight, out bOCR))
			{
				if (nOrientation == (int)Orientation.Orient90 || nOrientation == (int)Orientation.Orient270)
				{
					fMilliperDot = m_LabelSetup.YmmPerDot;
				}
				int nDigi = m_nCode128Digi;
				int nEdgeLineWidth = 2;
				int nLineWidth = 5;
				int nCheckDigitOn = 0;
				if ((m_nCD == 1) || (m_nCD == 2))      // 0:Non 1:Plus 2:Always
					nCheckDigitOn = 1;
				int nPrintFunc = 0;
				if (m_nPrintFunc1 == 1)
					nPrintFunc = 1;
				switch (m_BarcodeType)
				{
					// With a scale of 0.125, an 8-digit symbol is 134 * 1.25 = 167.5 plus the
					// right margin, and any other digit count is 190 * 1.25 = 237.5. OCR text adds
					// 24 in both cases, and the left margin is added after the switch.
					case BarcodeType.JAN:
						if (m_nCode128Digi == 8)
						{
							fMilli = (134.0f * fMilliperDot * 10.0f) + nRMargin;
							if (bOCR)
								fMilli += 24;
						}
						else
						{
							fMilli = (190.0f * fMilliperDot * 10.0f);
							if (bOCR)
								fMilli += 24;
						}
						break;
					case BarcodeType.CODE39:
						// Example: 10 digits, no check digit, magnification 2 and scale 0.125
						// gives (27 * 12 + 11 * 2) * 2 * 1.25 = 346 * 2.5 = 865.
						if (m_nCD > 0)
							nDigi++;
						fMilli = m_nBarMagnification * fMilliperDot * 10.0f *
									((nEdgeLineWidth * 6 + nLineWidth * 3) * (nDigi + 2) + (nDigi + 1) * nEdgeLineWidth);
						break;
					case BarcodeType.ITF:
						// With a check digit, an even count gains 2 and an odd count gains 1, so
						// 12 becomes 14 and 11 becomes 12. Without one, only an odd count gains
						// 1.
						if (m_nCD > 0)
						{
							if ((nDigi % 0x0002) == 0)
								nDigi += 2;
							else
								nDigi++;
						}
						else
						{
							if ((nDigi % 0x0002) != 0)
								nDigi++;
						}
						// Example: 12 digits with a check digit becomes 14, so (8 + 16 * 14 + 9) *
						// 2 * 1.25 = 241 * 2.5 = 602.5.
						fMilli = m_nBarMagnification * fMilliperDot * 10.0f *
									(nEdgeLineWidth * 4 + (nEdgeLineWidth * 3 + nLineWidth * 2) * nDigi + (nEdgeLineWidth * 2 + nLineWidth));
						break;
					case BarcodeType.CODE128C:
						// Code128C packs two digits per symbol character, so the integer division
						// rounds the count down. Example: 10 digits with a check digit gives (12 /
						// 2) + 3 = 9 characters, and 5 * (22 * 9 + 4) / 4 = 252.5 at magnification
						// 2 and scale 0.125.
						fMilli = m_nBarMagnification * 2 * fMilliperDot * 10.0f *
									(22 * (((m_nCode128Digi + 1 + nCheckDigitOn) / 2) + 2 + 1 + nPrintFunc) + 4) / 4;
						break;
					case BarcodeType.CODE128A:
					case BarcodeType.CODE128B:
						// Code A and B use one symbol character per digit. Example: 10 digits with
						// a check digit gives 14 characters, and 5 * (22 * 14 + 4) / 4 = 390.
						fMilli = m_nBarMagnification * 2 * fMilliperDot * 10.0f *
									(22 * (m_nCode128Digi + 1 + nCheckDigitOn + 2 + nPrintFunc) + 4) / 4;
						break;
					case BarcodeType.RSS14:
						fMilli = 96 * m_nBarMagnification * fMilliperDot * 10.0f;
						break;
					case BarcodeType.RSS14_Stacked:
					case BarcodeType.RSS14_StackedOmnidirectional:
						fMilli = 52 * m_nBarMagnification * fMilliperDot * 10.0f;
						break;
					case BarcodeType.RSS14_Limited:
						fMilli = 74 * m_nBarMagnification * fMilliperDot * 10.0f;
						break;
					case BarcodeType.RSS14_Expanded:
						fMilli = 200 * m_nBarMagnification * fMilliperDot * 10.0f;
						break;
					case BarcodeType.NW7:
						if (m_nCD > 0)
							nDigi++;
						int nStartStop = 0;
						// A start or stop character of 0xff counts as absent, so it adds neither a
						// character nor a gap.
						if (m_nStartCharacter != 0xff)
							nStartStop++;
						if (m_nStopCharacter != 0xff)
							nStartStop++;
						// Example: 6 digits with both start and stop set gives (20 * 8 + 7 * 2) *
						// 2 * 1.25 = 174 * 2.5 = 435.
						fMilli = m_nBarMagnification * fMilliperDot * 10.0f *
									((nEdgeLineWidth * 5 + nLineWidth * 2) * (nDigi + nStartStop) +
									(nDigi + nStartStop - 1) * nEdgeLineWidth);
						break;
					case BarcodeType.QR:
						fMilli = 50.0f * fMilliperDot * 10.0f;
						break;
					case BarcodeType.DataMatrix:
						fMilli = 50.0f * fMilliperDot * 10.0f;
						break;
					default:
						fMilli = 190.0f * fMilliperDot * 10.0f;
						break;
				}
				// The left margin is added for every symbology. The right margin is added only in
				// the 8-digit JAN branch.
				fMilli += (nLMargin);
			}
			else
				fMilli = 218.0f;
			m_MinSize.Height = 30;
			size.Height = 0;
			m_MinSize.Width = size.Width = (int)fMilli;
			if (m_BarcodeType == BarcodeType.QR || m_BarcodeType == BarcodeType.DataMatrix)
				m_MinSize.Height = m_MinSize.Width;
			return size;
		}
		/// <summary>
		/// Returns false at the first property the setup does not know. Out values then keep their
		/// zero/false defaults, but fields assigned from earlier properties stay changed.
		/// </summary>
		public bool GetDrawData(SlpUnitType unitType,
			out int nOrientation,
			out int nLMargin,
			out int nRMargin,
			out int nBcHeight,
			out bool bOCR)
		{
			bOCR = false;
			nOrientation = 0;
			nLMargin = 0;
			nRMargin = 0;
			nBcHeight = 0;
			int nQRCodeModel = 0;
			foreach (int nProperty in unitType.m_aProperties)
			{
				SlpField field = m_LabelSetup.GetProperty(nProperty);
				if (field == null)
					return false;
				switch ((SlpLabelProp)field.m_nId)
				{
					case SlpLabelProp.OCR:
						// OCR is honoured only for JAN. Every other type forces it off, both in
						// the out value and in m_bIsPrintOCR.
						if (m_BarcodeType == BarcodeType.JAN)
						{
							bOCR = (m_UnitData.GetNumericValue(nProperty) == 1) ? true : false;
							m_bIsPrintOCR = bOCR;
						}
						else
						{
							bOCR = false;
							m_bIsPrintOCR = bOCR;
						}
						break;
					case SlpLabelProp.Orientation:
						nOrientation = m_UnitData.GetNumericValue(nProperty);
						break;
					case SlpLabelProp.LMargin:
						nLMargin = m_UnitData.GetNumericValue(nProperty);
						break;
					case SlpLabelProp.RMargin:
						nRMargin = m_UnitData.GetNumericValue(nProperty);
						break;
					case SlpLabelProp.BcHeight:
						nBcHeight = m_UnitData.GetNumericValue(nProperty);
						break;
					case SlpLabelProp.QR_CodeModel:
						nQRCodeModel = m_UnitData.GetNumericValue(nProperty);
						// A model number outside the enum leaves m_nQRCodeModel unchanged.
						if (!Enum.IsDefined(typeof(QRCodeModel), nQRCodeModel))
							break;
						m_nQRCodeModel = (QRCodeModel)nQRCodeModel;
						break;
					case SlpLabelProp.BarMag:
						m_nBarMagnification = m_UnitData.GetNumericValue(nProperty);
						break;
					case SlpLabelProp.BarCodeRange:
						m_nCodeRange = m_UnitData.GetNumericValue(nProperty);
						break;
					case SlpLabelProp.CD:
						m_nCD = m_UnitData.GetNumericValue(nProperty);
						break;
					case SlpLabelProp.PrintFnc1:
						m_nPrintFunc1 = m_UnitData.GetNumericValue(nProperty);
						break;
					case SlpLabelProp.StartCharacter:
						m_nStartCharacter = m_UnitData.GetNumericValue(nProperty);
						break;
					case SlpLabelProp.StopCharacter:
						m_nStopCharacter = m_UnitData.GetNumericValue(nProperty);
						break;
					case SlpLabelProp.Code128Digits:
						m_nCode128Digi = m_UnitData.GetNumericValue(nProperty);
						break;
				}
			}
			return true;
		}
	}
	/// <summary>
	/// A calendar-date unit whose text is a pattern of format letters and a delimiter. It is sized
	/// from the font metrics and drawn with the font width cut to nine tenths.
	/// </summary>
	public class SlpDateUnit : SlpLabelUnit
	{
		public SlpDateUnit()
		{
		}
		public SlpDateUnit(int nUnitType, int nPrintId, SlpSetupLabel setup)
			: base(nUnitType, nPrintId, setup)
		{
		}
		/// <summary>
		/// Builds sText from the DateFormat name, the DateSymbol flag, the TimeFlag delimiter and
		/// NumDigits. Font, justification and orientation are passed through unchanged.
		/// </summary>
		public bool GetDrawData(SlpUnitType unitType,
			out SlpFontValue fontValue,
			out SlpFontTypeValue fontTypeValue,
			out SlpFieldValue justifyValue,
			out SlpOrientValue orientValue,
			out int nNumDigits,
			out int nPitch,
			out char cDelimiter,
			out string sText)
		{
			SlpFieldValue fieldValue;
			SlpFieldValue dateFormat = null;
			SlpFieldValue dateSymbol = null;
			bool bSymbol;
			int nTimeFlag;
			int nDay;
			int nMonth;
			const int c_nTimeFlags = 7;
			// TimeFlag indexes this table. A value of 7 or more leaves the '/' default.
			char[] tc_ParseChar = new char[c_nTimeFlags] { ',', '.', ':', '/', ' ', '-', '-' };

			fontValue = null;
			fontTypeValue = null;
			justifyValue = null;
			orientValue = null;
			nNumDigits = 0;
			nPitch = 0;
			cDelimiter = '/';
			sText = "";

			foreach (int nProperty in unitType.m_aProperties)
			{
				SlpField field = m_LabelSetup.GetProperty(nProperty);
				if (field == null)
					return false;
				switch ((SlpLabelProp)field.m_nId)
				{
					case SlpLabelProp.FontSize:
						fieldValue = field.GetValue(m_UnitData.GetNumericValue(nProperty));
						if (!(fieldValue is SlpFontValue))
							break;
						fontValue = (SlpFontValue)fieldValue;
						break;
					case SlpLabelProp.FontType:
						fieldValue = field.GetValue(m_UnitData.GetNumericValue(nProperty));
						if (!(fieldValue is SlpFontTypeValue))
							break;
						fontTypeValue = (SlpFontTypeValue)fieldValue;
						break;
					case SlpLabelProp.Justify:
						justifyValue = field.GetValue(m_UnitData.GetNumericValue(nProperty));
						break;
					case SlpLabelProp.Orientation:
						fieldValue = field.GetValue(m_UnitData.GetNumericValue(nProperty));
						if (!(fieldValue is SlpOrientValue))
							break;
						orientValue = (SlpOrientValue)fieldValue;
						break;
					case SlpLabelProp.DateFormat:
						dateFormat = field.GetValue(m_UnitData.GetNumericValue(nProperty));
						break;
					case SlpLabelProp.DateSymbol:
						dateSymbol = field.GetValue(m_UnitData.GetNumericValue(nProperty));
						break;
					case SlpLabelProp.TimeFlag:
						nTimeFlag = m_UnitData.GetNumericValue(nProperty);
						if (nTimeFlag >= c_nTimeFlags)
							break;
						cDelimiter = tc_ParseChar[nTimeFlag];
						break;
					case SlpLabelProp.NumDigits:
						nNumDigits = m_UnitData.GetNumericValue(nProperty);
						break;
					case SlpLabelProp.Pitch:
						nPitch = m_UnitData.GetNumericValue(nProperty);
						break;
				}
			}
			string sDateFormat = "";
			if (dateFormat != null)
				sDateFormat = dateFormat.m_sName;
			// Every branch below reads three characters of the format name, so a missing name or
			// one shorter than 3 falls back to "MDY".
			if (sDateFormat.Length < 3)
				sDateFormat = "MDY";
			if (dateSymbol != null)
				bSymbol = (dateSymbol.m_nValue == 1);
			else
				bSymbol = false;
			sText = "";
			// Fewer than 6 digits drops the year and puts the delimiter only after the first kept
			// part. With "MDY" and '/' this gives "MM/DD", or "MMM/DD" when the symbol flag asks
			// for a three-letter month.
			if (nNumDigits < 6)
			{
				for (nDay = 0, nMonth = 0; nDay < 3; nDay++)
				{
					if (sDateFormat.Substring(nDay, 1) != "Y" && sDateFormat.Substring(nDay, 1) != "y")
					{
						sText += sDateFormat.Substring(nDay, 1);
						sText += sDateFormat.Substring(nDay, 1);
						if (bSymbol)
						{
							if (sDateFormat.Substring(nDay, 1) == "M" || sDateFormat.Substring(nDay, 1) == "m")
								sText += sDateFormat.Substring(nDay, 1);
						}
						if (nMonth == 0)
							sText += cDelimiter;
						nMonth++;
					}
				}
			}
			else if (nNumDigits < 8)
			{
				for (nDay = 0; nDay < 3; nDay++)
				{
					sText += sDateFormat.Substring(nDay, 1);
					sText += sDateFormat.Substring(nDay, 1);
					if (bSymbol)
					{
						if (sDateFormat.Substring(nDay, 1) == "M" || sDateFormat.Substring(nDay, 1) == "m")
							sText += sDateFormat.Substring(nDay, 1);
					}
					if (nDay < 2)
						sText += cDelimiter;
				}
			}
			else
			{
				for (nDay = 0; nDay < 3; nDay++)
				{
					sText += sDateFormat.Substring(nDay, 1);
					sText += sDateFormat.Substring(nDay, 1);
					if (sDateFormat.Substring(nDay, 1) == "Y" || sDateFormat.Substring(nDay, 1) == "y")
					{
						sText += sDateFormat.Substring(nDay, 1);
						sText += sDateFormat.Substring(nDay, 1);
					}
					else if (bSymbol)
					{
						if (sDateFormat.Substring(nDay, 1) == "M" || sDateFormat.Substring(nDay, 1) == "m")
							sText += sDateFormat.Substring(nDay, 1);
					}
					if (nDay < 2)
						sText += cDelimiter;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns a zero size when GetDrawData fails or no font size is set.
		/// </summary>
		public override System.Drawing.Size SetMinSize(SlpUnitType unitType)
		{
			m_MinSize.Width = m_MinSize.Height = 0;
			SlpFontValue fontValue;
			SlpFontTypeValue fontType;
			SlpFieldValue fvJustify;
			SlpOrientValue orientValue;
			int nNumDigits;
			int nPitch;
			char cDelimiter;
			string sText;
			if (GetDrawData(unitType, out fontValue, out fontType, out fvJustify, out orientValue,
				out nNumDigits, out nPitch, out cDelimiter, out sText))
			{
				if (fontValue != null)
				{
					int nWidth = fontValue.m_nWidth;
					// A bold font widens every character by one.
					if (fontType != null && fontType.m_bBold)
						nWidth++;

					float fScaleX = m_LabelSetup.XmmPerDot;
					float fScaleY = m_LabelSetup.YmmPerDot;
					if (orientValue != null)
					{
						// On a rotated label the text runs along the other axis, so the two scales
						// swap.
						if (orientValue.m_nOrientation == Orientation.Orient90 || orientValue.m_nOrientation == Orientation.Orient270)
						{
							fScaleX = m_LabelSetup.YmmPerDot;
							fScaleY = m_LabelSetup.XmmPerDot;
						}
					}
					double dweight = nPitch;
					// Pitch is converted to dots and truncated toward zero.
					nPitch = (int)(dweight / (10.0 * fScaleX));
					int nTextEnd = sText.Length;
					dweight = 0.0;
					// Delimiters take a third of the character width (integer division) plus the
					// pitch, and other characters take the full width plus the pitch. Example:
					// "MM/DD" at width 10 and pitch 0 gives 4 * 10 + 3 = 43, and 43 * 1.25 + 1
					// truncates to 54 at scale 0.125.
					for (int i = 0; i < nTextEnd; i++)
					{
						if (IsDelimiter(sText.Substring(i, 1)))
							dweight += ((nWidth / 3)) + nPitch;
						else
							dweight += nWidth + nPitch;
					}
					dweight += nPitch;
					m_MinSize.Width = (int)(dweight * 10.0 * fScaleX + 1.0);
					m_MinSize.Height = (int)(fontValue.m_nHeight * 10.0 * fScaleY + 1.0);
				}
			}
			return m_MinSize;
		}
		/// <summary>
		/// Only the first five punctuation characters count as narrow. A '-' or '+' delimiter is
		/// measured as a full-width character.
		/// </summary>
		public static bool IsDelimiter(string sDelimiter)
		{
			char[] tszDelimiters = { ',', '.', ':', '/', ' ' };
			for (int i = 0; i < 5; i++)
			{
				if (sDelimiter == tszDelimiters[i].ToString())
					return true;
			}
			return false;
		}
		/// <summary>
		/// Returns false when the unit type, the draw data or the font size is missing. Any
		/// exception is logged to the application event log and also returns false.
		/// </summary>
		public override bool WinFormDraw(Graphics g, object oValue, float fScaleX, float fScaleY, int nLabelHeight)
		{
			try
			{
				SlpFontValue fontValue;
				SlpFontTypeValue fontType;
				SlpFieldValue fvJustify;
				SlpOrientValue orientValue;
				int nNumDigits;
				int nPitch;
				char cDelimiter;
				SlpUnitType unitType = m_LabelSetup.GetUnitType(m_nUnitType);
				string sText = "";
				if (unitType == null)
					return false;
				if (!GetDrawData(unitType, out fontValue, out fontType, out fvJustify, out orientValue,
					out nNumDigits, out nPitch, out cDelimiter, out sText))
					return false;
				if (fontValue == null)
					return false;
				// The width is reduced on a new SlpFontValue filled by Copy, not on the value the
				// setup returned. Integer arithmetic turns width 10 into 9 and width 7 into 6.
				SlpFontValue fonttemp = new SlpFontValue();
				fonttemp.Copy(fontValue);
				fonttemp.m_nWidth = fonttemp.m_nWidth * 9 / 10;
				WinFormDrawText(g, m_Rect, fScaleX, fScaleY, nLabelHeight, fonttemp, fontType, orientValue, nPitch, cDelimiter, sText);
			}
			catch (System.Exception exce)
			{
				SlpApp.theApp.m_EventLog.LogException(exce);
				return false;
			}
			return true;
		}

	}
	/// <summary>
	/// A Julian-date unit whose text is "999", optionally followed by a delimiter and a two- or
	/// four-letter year. It is sized and drawn like the calendar-date unit.
	/// </summary>
	public class SlpJulianDateUnit : SlpLabelUnit
	{
		public SlpJulianDateUnit()
		{
		}
		public SlpJulianDateUnit(int nUnitType, int nPrintId, SlpSetupLabel setup)
			: base(nUnitType, nPrintId, setup)
		{
		}
		public bool GetDrawData(SlpUnitType unitType,
			out SlpFontValue fontValue,
			out SlpFontTypeValue fontTypeValue,
			out SlpFieldValue justifyValue,
			out SlpOrientValue orientValue,
			out int nNumDigits,
			out int nPitch,
			out char cDelimiter,
			out string sText)
		{
			SlpFieldValue fieldValue;
			SlpFieldValue dateFormat = null;
			int nTimeFlag;
			const int c_nTimeFlags = 7;
			// Index 5 here is '+', which means no delimiter at all.
			char[] tc_ParseChar = new char[c_nTimeFlags] { ',', '.', ':', '/', ' ', '+', '-' };

			fontValue = null;
			fontTypeValue = null;
			justifyValue = null;
			orientValue = null;
			nNumDigits = 0;
			nPitch = 0;
			cDelimiter = '/';
			sText = "";

			foreach (int nProperty in unitType.m_aProperties)
			{
				SlpField field = m_LabelSetup.GetProperty(nProperty);
				if (field == null)
					return false;
				switch ((SlpLabelProp)field.m_nId)
				{
					case SlpLabelProp.FontSize:
						fieldValue = field.GetValue(m_UnitData.GetNumericValue(nProperty));
						if (!(fieldValue is SlpFontValue))
							break;
						fontValue = (SlpFontValue)fieldValue;
						break;
					case SlpLabelProp.FontType:
						fieldValue = field.GetValue(m_UnitData.GetNumericValue(nProperty));
						if (!(fieldValue is SlpFontTypeValue))
							break;
						fontTypeValue = (SlpFontTypeValue)fieldValue;
						break;
					case SlpLabelProp.Justify:
						justifyValue = field.GetValue(m_UnitData.GetNumericValue(nProperty));
						break;
					case SlpLabelProp.Orientation:
						fieldValue = field.GetValue(m_UnitData.GetNumericValue(nProperty));
						if (!(fieldValue is SlpOrientValue))
							break;
						orientValue = (SlpOrientValue)fieldValue;
						break;
					case SlpLabelProp.DateFormat:
						dateFormat = field.GetValue(m_UnitData.GetNumericValue(nProperty));
						break;
					case SlpLabelProp.TimeFlag:
						nTimeFlag = m_UnitData.GetNumericValue(nProperty);
						if (nTimeFlag >= c_nTimeFlags)
							break;
						cDelimiter = tc_ParseChar[nTimeFlag];
						break;
					case SlpLabelProp.NumDigits:
						nNumDigits = m_UnitData.GetNumericValue(nProperty);
						break;
					case SlpLabelProp.Pitch:
						nPitch = m_UnitData.GetNumericValue(nProperty);
						break;
				}
			}
			string sDelimiter = "";
			// With '+' the year follows the day number directly, for example "999YY".
			if (cDelimiter != '+')
				sDelimiter = Convert.ToString(cDelimiter);
			sText = "999";
			if (dateFormat != null)
			{
				// Format 1 gives "999/YY" and format 2 gives "999/YYYY" with the default
				// delimiter. Any other value, or no DateFormat property, leaves "999".
				switch (dateFormat.m_nValue)
				{
					case 1:
						sText += sDelimiter;
						sText += "YY";
						break;
					case 2:
						sText += sDelimiter;
						sText += "YYYY";
						break;
					default:
						sText = "999";
						break;
				}
			}
			return true;
		}

		/// <summary>
		/// Example: "999/YY" at width 10 and pitch 0 measures 5 * 10 + 3 = 53 before scaling.
		/// </summary>
		public override System.Drawing.Size SetMinSize(SlpUnitType unitType)
		{
			m_MinSize.Width = m_MinSize.Height = 0;
			SlpFontValue fontValue;
			SlpFontTypeValue fontType;
			SlpFieldValue fvJustify;
			SlpOrientValue orientValue;
			int nNumDigits;
			int nPitch;
			char cDelimiter;
			string sText;
			if (GetDrawData(unitType, out fontValue, out fontType, out fvJustify, out orientValue,
				out nNumDigits, out nPitch, out cDelimiter, out sText))
			{
				if (fontValue != null)
				{
					int nWidth = fontValue.m_nWidth;
					if (fontType != null && fontType.m_bBold)
						nWidth++;

					float fScaleX = m_LabelSetup.XmmPerDot;
					float fScaleY = m_LabelSetup.YmmPerDot;
					if (orientValue != null)
					{
						if (orientValue.m_nOrientation == Orientation.Orient90 || orientValue.m_nOrientation == Orientation.Orient270)
						{
							fScaleX = m_LabelSetup.YmmPerDot;
							fScaleY = m_LabelSetup.XmmPerDot;
						}
					}
					double dweight = nPitch;
					nPitch = (int)(dweight / (10.0 * fScaleX));
					int nTextEnd = sText.Length;
					dweight = 0.0;
					for (int i = 0; i < nTextEnd; i++)
					{
						if (IsDelimiter(sText.Substring(i, 1)))
							dweight += ((nWidth / 3)) + nPitch;
						else
							dweight += nWidth + nPitch;
					}
					dweight += nPitch;
					m_MinSize.Width = (int)(dweight * 10.0 * fScaleX + 1.0);
					m_MinSize.Height = (int)(fontValue.m_nHeight * 10.0 * fScaleY + 1.0);
				}
			}
			return m_MinSize;
		}
		/// <summary>
		/// Same narrow set as the calendar-date unit. A '-' delimiter is measured at full width.
		/// </summary>
		public static bool IsDelimiter(string sDelimiter)
		{
			char[] tszDelimiters = { ',', '.', ':', '/', ' ' };
			for (int i = 0; i < 5; i++)
			{
				if (sDelimiter == tszDelimiters[i].ToString())
					return true;
			}
			return false;
		}
		public override bool WinFormDraw(Graphics g, object oValue, float fScaleX, float fScaleY, int nLabelHeight)
		{
			try
			{
				SlpFontValue fontValue;
				SlpFontTypeValue fontType;
				SlpFieldValue fvJustify;
				SlpOrientValue orientValue;
				int nNumDigits;
				int nPitch;
				char cDelimiter;
				SlpUnitType unitType = m_LabelSetup.GetUnitType(m_nUnitType);
				string sText = "";
				if (unitType == null)
					return false;
				if (!GetDrawData(unitType, out fontValue, out fontType, out fvJustify, out orientValue,
					out nNumDigits, out nPitch, out cDelimiter, out sText))
					return false;
				if (fontValue == null)
					return false;
				// Shrinks a copy of the font to nine tenths of its width, as the calendar-date
				// unit does, before drawing.
				SlpFontValue fonttemp = new SlpFontValue();
				fonttemp.Copy(fontValue);
				fonttemp.m_nWidth = fonttemp.m_nWidth * 9 / 10;
				WinFormDrawText(g, m_Rect, fScaleX, fScaleY, nLabelHeight, fonttemp, fontType, orientValue, nPitch, cDelimiter, sText);
			}
			catch (System.Exception exce)
			{
				SlpApp.theApp.m_EventLog.LogException(exce);
				return false;
			}
			return true;
		}

	}
}
